namespace nsj
{
	/// <summary>
	/// The members of String that the game (004) calls: C strings (sbyte*, Shift-JIS bytes ended by
	/// 0) in and out, byte-array slices, and .NET strings where a String is expected. The chars are
	/// text, as String(string) and the windows (TUW_Text) take them; the bytes are Shift-JIS, as
	/// getBytes (nstu.TULib) makes them.
	/// </summary>
	public partial class String
	{
		public unsafe String(sbyte* s)
		{
			op_Assign(s);
		}

		/// <summary>
		/// count Shift-JIS bytes of value from offset; count is clamped as in String(char[], int,
		/// int).
		/// </summary>
		public String(sbyte[] value, int offset, int count)
		{
			if (count > value.Length - offset)
			{
				count = value.Length - offset;
			}
			if (count < 0)
			{
				count = 0;
			}
			m_ca = nstu.TULib.s_sjis.GetChars((byte[])(global::System.Array)value, offset, count);
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public unsafe void op_Assign(sbyte* s)
		{
			int n = 0;
			while (s[n] != 0)
			{
				n++;
			}
			m_ca = new string(s, 0, n, nstu.TULib.s_sjis).ToCharArray();
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public void op_Assign(string s)
		{
			m_ca = s.ToCharArray();
		}

		public static implicit operator String(string s)
		{
			return new String(s);
		}

		public static String CreateString(String s)
		{
			return new String(s);
		}

		/// <summary>
		/// The text as a C string (Shift-JIS, ended by 0). The buffer is unmanaged and is kept until
		/// the next call on this String.
		/// </summary>
		public unsafe sbyte* _toCP()
		{
			if (m_pCP != global::System.IntPtr.Zero)
			{
				global::System.Runtime.InteropServices.Marshal.FreeHGlobal(m_pCP);
			}
			int n = 0;
			while (n < m_ca.Length && m_ca[n] != 0)
			{
				n++;
			}
			sbyte[] b = nstu.TULib.toSByteArray(new string(m_ca, 0, n));
			m_pCP = global::System.Runtime.InteropServices.Marshal.AllocHGlobal(b.Length + 1);
			sbyte* p = (sbyte*)m_pCP.ToPointer();
			for (int i = 0; i < b.Length; i++)
			{
				p[i] = b[i];
			}
			p[b.Length] = 0;
			return p;
		}
		private global::System.IntPtr m_pCP;
	}
}
