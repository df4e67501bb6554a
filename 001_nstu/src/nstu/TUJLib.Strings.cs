namespace nstu{
    public partial class TUJLib{
		/// <summary>
		/// Non-zero when the Shift-JIS bytes sba spell s.
		/// </summary>
		public static byte isEquals(string s,sbyte[] sba){
			return (byte)(s == TUJLib.toString(sba) ? 1 : 0);
		}
		/// <summary>
		/// Decodes Shift-JIS bytes, the encoding of the game's text files.
		/// </summary>
		public static string toString(sbyte[] sba){
			return TULib.s_sjis.GetString((byte[])(object)sba);
		}
    }
}
