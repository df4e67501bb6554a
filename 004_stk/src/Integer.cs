using J_String = nsj.String;
/// <summary>
/// java.lang.Integer's text parsing.
/// </summary>
internal class Integer {
	public static int parseInt(J_String s) { return parseInt(s, 10); }
	/// <summary>
	/// Throws FormatException on text that is not a number in that radix; a leading '-' negates in
	/// any radix, as in Java.
	/// </summary>
	public static int parseInt(J_String s, int radix) {
		string t = s._toString().Trim();
		return t.StartsWith("-") ? -System.Convert.ToInt32(t.Substring(1), radix) : System.Convert.ToInt32(t, radix);
	}
}
