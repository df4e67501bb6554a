/*
 * Wraps a char buffer used as text for OpenGL drawing and measures it with the shared TUFont size.
 * Characters at or above U+0100 count as full width and the rest as half width. set(int, bool)
 * writes a decimal number into the buffer and ends it with a NUL when it is shorter than the
 * array, and getLength stops at that NUL.
 */
using System;

using System.Runtime.InteropServices;	// MarshalAs

namespace jp.sytelio.free.tugame
{
	// OpenGLで文字列を描画したいときなどに使うクラス
	public class TUCharArray : TU2DSize
	{
		protected char[] m_ca;

		public
		TUCharArray(string s)
		{
			set(s);
		}
		
		public
		TUCharArray(char[] ca)
		{
			m_ca = ca;
		}
		
		public
		TUCharArray(int size)
		{
			m_ca = new char[size];
		}

		public virtual float
		getHeight()
		{
			return TUFont.s_o.getSize();
		}
	
		public float
		getWidth(int off, float size)
		{
			return isZenkaku(m_ca[off]) ? size : (float)(size / 2);
		}
		public virtual float
		getWidth(int off)
		{
			return getWidth(off, getHeight());
		}
	
		public virtual float
		getWidth()
		{
			return (float)getLength() * TUFont.s_o.getSize() / 2;
		}
	
		public int
		getLength()
		{
			int len= 0;
			// Counts in half-width units: "A１" gives 1 + 2 = 3.
			for(int i=0; i<m_ca.Length && m_ca[i] != 0; ++i, ++len)
			{
				if(isZenkaku(m_ca[i])){ ++len; }
			}
			return len;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool
		isZenkaku([MarshalAs(UnmanagedType.U2)]char c)
		{
			return c >= 0x100 ? true : false;
		}

		public int length()
		{
			return m_ca.Length;
		}
	
		// valに数値を文字列に変換してセットする
		// set, valの桁数
		public int
		set(int val, [MarshalAs(UnmanagedType.U1)]bool zen)
		{
			int i, j, len;
			int start;
			bool issub=false;
			
			if(val < 0){
				val = -val;
				issub = true;
			}
			
			// Chooses the base for the digits: fullwidth digits from U+FF10, or ASCII '0'.
			start = zen ? 0xFF10 : 0x30;
			
			// Digits are written right to left from the array end and then moved to the front. For
			// length 5 and -42, '2' goes to slot 4, '4' to slot 3 and '-' to slot 2; len is 3,
			// they are copied to slots 0 to 2, and slot 3 gets NUL. An array too short for the
			// digits throws IndexOutOfRangeException.
			for(i = m_ca.Length;;)
			{
				m_ca[--i] = (char)(start + (val % 10));
				val /= 10;
				if(val <= 0)
				{
					break;
				}
			}
			
			if(issub){
				if(zen)
				{
					m_ca[--i] = '\uFF0D';
				} else {
					m_ca[--i] = '-';
				}
			}
			
			len = m_ca.Length - i;
			for(j=0; j<len; ++j)
			{
				m_ca[j] = m_ca[i + j];
			}
			
			if(len < m_ca.Length)
			{
				m_ca[len] = '\0';
			}
			
			return len;
		}
	
		public int
		set(float val)
		{
			string buff = null;
			
			buff = "" + val;
			
			for(int i=0; i<buff.Length; ++i)
			{
				m_ca[i] = buff[i];
			}
			
			return buff.Length;
		}

		public void
		set(IConvertible n, [MarshalAs(UnmanagedType.U1)]bool zen)
		{
			if(n != null)
				set((int)n.ToInt64(null), zen);
		}

		public void
		set(string s)
		{
			m_ca = s.ToCharArray();
		}

		[return: MarshalAs(UnmanagedType.U2)]
		public static char
		toZenkaku([MarshalAs(UnmanagedType.U2)]char c)
		{
			if(!isZenkaku(c)){
				// Adds 0xFEE0 to any character below U+0100, so '1' (0x31) becomes '１' (0xFF11)
				// and 'A' becomes 'Ａ'.
				c += (char)(0xFF11 - 0x31);
			}
			return c;
		}
	
		public static char[]
		toZenkaku(char[] ca)
		{
			for(int i=0; i<ca.Length; ++i)
			{
				ca[i] = toZenkaku(ca[i]);
			}
			
			return ca;
		}
	
		public static char[]
		toZenkaku(string s)
		{
			return toZenkaku(s.ToCharArray());
		}
	}
}
