using System;
using System.Runtime.InteropServices;
using System.Text;

namespace nstu
{
	/// <summary>
	/// Native-side helpers. Text bytes are Shift-JIS, the encoding of the game's data; a
	/// char* for drawing is an ANSI string, as Marshal.StringToHGlobalAnsi makes it.
	/// </summary>
	public class TULib : nsj.Object
	{
		public static Encoding s_sjis = Encoding.GetEncoding(932);

		/// <summary>
		/// A char up to 0xFF stays one byte as it is; a wider char is encoded in Shift-JIS.
		/// </summary>
		public static sbyte[] toSByteArray(string s)
		{
			int i, n;
			sbyte[] sba = new sbyte[s.Length * 2];
			n = 0;
			for (i = 0; i < s.Length; i++)
			{
				if (s[i] <= 0xFF)
				{
					sba[n++] = (sbyte)s[i];
				}
				else
				{
					byte[] ba = s_sjis.GetBytes(s.Substring(i, 1));
					for (int j = 0; j < ba.Length; j++)
					{
						sba[n++] = (sbyte)ba[j];
					}
				}
			}
			Array.Resize(ref sba, n);
			return sba;
		}

		/// <summary>
		/// The text as an ANSI string in native memory. One buffer is reused, so the pointer holds
		/// until the next call.
		/// </summary>
		public static unsafe sbyte* toPointerChar(string s)
		{
			if (s_p != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(s_p);
			}
			s_p = Marshal.StringToHGlobalAnsi(s);
			sbyte* p = (sbyte*)s_p;
			return p;
		}

		private static IntPtr s_p;

		public static unsafe sbyte* toPointerChar(char[] text, int index, int count)
		{
			sbyte* p = toPointerChar(new string(text, index, count));
			return p;
		}

		public static int pow_2(int n)
		{
			int i = 1 << n;
			return i;
		}

		/// <summary>
		/// The smallest power of two not below n: 5 gives 8, 8 gives 8.
		/// </summary>
		public static int toPow2(int n)
		{
			int i = 1;
			while (i < n)
			{
				i <<= 1;
			}
			return i;
		}

		/// <summary>
		/// A relative name is a file in the data folder beside the program (Connector.s_sDataDir).
		/// </summary>
		public static unsafe void* CreateFileA(string name, uint dwDesiredAccess, uint dwCreationDisposition)
		{
			if (!System.IO.Path.IsPathRooted(name))
			{
				name = nsj.Connector.s_sDataDir + name;
			}
			void* h = global::Module1.CreateFileA(name, dwDesiredAccess, 3, null, dwCreationDisposition, 0x80, null);
			return h;
		}

		public static unsafe void* loadBitmap(string path)
		{
			void* h = global::Module1.LoadImageA(null, path, 0, 0, 0, 0x10);
			return h;
		}
	}
}
