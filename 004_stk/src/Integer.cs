using J_String = nsj.String;
/// <summary>
/// java.lang.Integer's text parsing.
/// </summary>
internal class Integer {
	public static int parseInt(J_String s) { return parseInt(s, 10); }
	/// <summary>
	/// Throws FormatException on text that is not a number in that radix.
	/// </summary>
	public static int parseInt(J_String s, int radix) { return System.Convert.ToInt32(s._toString().Trim(), radix); }
}
