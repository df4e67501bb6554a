/*
 * Supplies small runtime classes in namespace nsj: a disposable exception hierarchy, a number
 * formatter that inserts thousands commas, a char-array String, array-copy helpers and a
 * byte-order query. String keeps its text in m_ca, where the text ends at the first 0 slot and a
 * slot whose low byte is in 129–159 or 224–252 starts a character that takes two slots. length,
 * charAt, indexOf and substring all count characters this way, and _toIndex turns a character
 * index into a slot index. Every append builds a new array instead of writing into the old one. So
 * Strings that share an array through the copy constructor or op_Assign are not changed by each
 * other's appends.
 */
using System;

namespace nsj
{
	/// <summary>
	/// The root of the exception types. It derives from System.Exception, so instances are thrown
	/// and caught, and implements IDisposable. Each subclass chains its own
	/// release into the base Dispose.
	/// </summary>
	public class Exception : global::System.Exception, global::System.IDisposable
	{
		public Exception()
		{
		}

		private void release()
		{
		}

		/// <summary>
		/// This is the end of the dispose chain, because each subclass calls it last with the same
		/// flag. release runs here only when disposing is true, which is the case for an explicit
		/// Dispose().
		/// </summary>
		protected virtual void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				release();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// Dispose(true) has already run the whole release chain, so the runtime is told not to
			// run a finalizer for this object as well.
			global::System.GC.SuppressFinalize(this);
		}
	}

	public class IOException : Exception
	{
		public IOException()
		{
		}

		private void release()
		{
		}

		/// <summary>
		/// This level releases first, and base.Dispose sits in finally so the parent's release
		/// still runs if this one throws. EOFException, InterruptedException,
		/// ConnectionNotFoundException and FileNotFoundException repeat this shape, each handing on
		/// to its own base class.
		/// </summary>
		protected override void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					release();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				// With disposing false nothing at this level is released, and the flag just passes
				// down to Exception.
				base.Dispose(false);
			}
		}
	}

	public class EOFException : IOException
	{
		public EOFException()
		{
		}

		private void release()
		{
		}

		protected override void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					release();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}

	public class InterruptedException : Exception
	{
		public InterruptedException()
		{
		}

		private void release()
		{
		}

		protected override void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					release();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}

	public class ConnectionNotFoundException : IOException
	{
		public ConnectionNotFoundException()
		{
		}

		private void release()
		{
		}

		protected override void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					release();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}

	public class FileNotFoundException : IOException
	{
		public FileNotFoundException()
		{
		}

		private void release()
		{
		}

		protected override void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					release();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}

	public class Object
	{
		public Object()
		{
		}
	}

	public class NumberFormat : Object
	{
		/// <summary>
		/// This is one shared instance, and getNumberInstance hands out this same object on every
		/// call. format reads no fields, so callers sharing it do not affect each other.
		/// </summary>
		public static NumberFormat s_nf = new NumberFormat();

		public static NumberFormat getNumberInstance()
		{
			NumberFormat instance = s_nf;
			return instance;
		}

		/// <summary>
		/// A comma follows a digit whenever the number of digits still to come is a nonzero
		/// multiple of three. Tracing 1234567: six digits remain after '1' and three remain after
		/// '4', which gives "1,234,567".
		/// </summary>
		public string format(long number)
		{
			string result = null;
			string digits = null;

			result = "";
			digits = "" + number;
			int length = digits.Length;
			for (int remaining = length; remaining > 0; remaining--)
			{
				result = result + digits[length - remaining];
				// The '-' test stops a comma from landing right after the sign. For -123456 the
				// sign is followed by six digits, so without this test the result would be
				// "-,123,456".
				if (remaining != 1 && (remaining - 1) % 3 == 0 && digits[length - remaining] != '-')
				{
					result = result + ",";
				}
			}
			return result;
		}

		public NumberFormat()
		{
		}
	}

	public partial class String : Object
	{
		/// <summary>
		/// These are the character slots. A 0 slot ends the text early, and appends can leave 0
		/// slots at the tail because they size the array for both full arrays.
		/// </summary>
		public char[] m_ca;

		/// <summary>
		/// count is first clamped to the slots left after offset, and a negative result then gives
		/// an empty array. substring(int) relies on this by passing 65535. For example, an array of
		/// 10 slots with offset 4 and count 65535 gives 6 slots.
		/// </summary>
		public String(char[] value, int offset, int count)
		{
			int available;
			if (count < value.Length - offset)
			{
				available = count;
			}
			else
			{
				available = value.Length - offset;
			}
			count = available;
			int size;
			if (0 > count)
			{
				size = 0;
			}
			else
			{
				size = count;
			}
			m_ca = new char[size];
			for (int i = 0; i < count; i++)
			{
				m_ca[i] = value[offset + i];
			}
		}

		public String(string s)
		{
			m_ca = s.ToCharArray();
		}

		/// <summary>
		/// The other String's array is shared, not copied, so writes through toCharArray() on
		/// either String show in both.
		/// </summary>
		public String(String obj)
		{
			m_ca = obj.m_ca;
		}

		/// <summary>
		/// The caller's array is kept as is, so later changes to it show through this String.
		/// </summary>
		public String(char[] value)
		{
			m_ca = value;
		}

		public unsafe String(char* s)
		{
			// new string(s) reads up to the first 0, which sets the array size; the copy loop
			// stops at the same 0.
			m_ca = new char[new string(s).Length];
			for (int i = 0; s[i] != 0; i++)
			{
				m_ca[i] = s[i];
			}
		}

		public String()
		{
			m_ca = new char[0];
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public unsafe void op_Assign(char* s)
		{
			m_ca = new char[new string(s).Length];
			for (int i = 0; s[i] != 0; i++)
			{
				m_ca[i] = s[i];
			}
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public void op_Assign(String obj)
		{
			m_ca = obj.m_ca;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public unsafe void op_AdditionAssignment(char* s)
		{
			addString(s);
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public void op_AdditionAssignment(string s)
		{
			addString(s);
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public void op_AdditionAssignment(String s)
		{
			int i;
			char[] buffer = null;

			// The buffer is sized for both full arrays, but each side is copied only up to its
			// first 0. Unused tail slots stay 0 and mark the end for length().
			buffer = new char[m_ca.Length + s.m_ca.Length];
			for (i = 0; i < m_ca.Length && m_ca[i] != 0; i++)
			{
				buffer[i] = m_ca[i];
			}
			for (int j = 0; j < s.m_ca.Length && s.m_ca[j] != 0; j++)
			{
				buffer[i] = s.m_ca[j];
				i = i + 1;
			}
			m_ca = buffer;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public void op_AdditionAssignment(long n)
		{
			// A number is appended as its decimal ToString() text, through addString(string).
			op_AdditionAssignment(n.ToString());
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public void op_AdditionAssignment(int n)
		{
			op_AdditionAssignment(n.ToString());
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public void op_AdditionAssignment(ushort wc)
		{
			// The ushort value becomes one 16-bit char slot and is not split into two.
			op_AdditionAssignment((char)wc);
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public void op_AdditionAssignment([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U2)] char c)
		{
			int i;
			char[] buffer = null;

			buffer = new char[m_ca.Length + 1];
			// The char goes after the text, at its first 0, not after any trailing zero slots.
			for (i = 0; i < m_ca.Length && m_ca[i] != 0; i++)
			{
				buffer[i] = m_ca[i];
			}
			buffer[i] = c;
			m_ca = buffer;
		}

		public void addString(string s)
		{
			string text = null;

			// The text ends at its first 0, so s goes there, as the char and String appends do.
			text = new string(m_ca).Split('\0')[0];
			text = text + s;
			// The new array is sized exactly to the text, so any zero tail left by earlier appends
			// is dropped here.
			m_ca = text.ToCharArray();
		}

		public unsafe void addString(char* s)
		{
			int i;
			char[] buffer = null;

			// new string(s) stops at the first 0 of s, so only its text is counted and copied.
			buffer = new char[m_ca.Length + new string(s).Length];
			for (i = 0; i < m_ca.Length && m_ca[i] != 0; i++)
			{
				buffer[i] = m_ca[i];
			}
			for (int j = 0; j < new string(s).Length; j++)
			{
				buffer[i] = s[j];
				i = i + 1;
			}
			m_ca = buffer;
		}

		/// <summary>
		/// An index at or past length() returns 0. A two-slot character comes back as one value:
		/// slots 130 and 160 give 130 &lt;&lt; 8 | 160 = 33440.
		/// </summary>
		public ushort charAt(int index)
		{
			int pos;
			ushort result;

			if (length() <= index)
			{
				result = 0;
			}
			else
			{
				pos = _toIndex(index);
				if (_isZenB(pos) != 0)
				{
					result = (ushort)(m_ca[pos] << 8 | m_ca[pos + 1]);
				}
				else
				{
					result = m_ca[pos];
				}
			}
			return result;
		}

		public sbyte[] getBytes()
		{
			// new string(m_ca) keeps every slot, including any 0 slots after the text.
			sbyte[] bytes = nstu.TULib.toSByteArray(new string(m_ca));
			return bytes;
		}

		public int indexOf(int ch, int fromIndex)
		{
			String pattern = null;

			pattern = new String("");
			pattern.op_AdditionAssignment((char)ch);
			int result = indexOf(pattern, fromIndex);
			return result;
		}

		public int indexOf(string str, int fromIndex)
		{
			String pattern = null;

			pattern = new String(str);
			int result = indexOf(pattern, fromIndex);
			return result;
		}

		public unsafe int indexOf(char* str, int fromIndex)
		{
			String pattern = null;

			pattern = new String(str);
			int result = indexOf(pattern, fromIndex);
			return result;
		}

		/// <summary>
		/// Each start from fromIndex is tried while the whole pattern still fits, that is while i
		/// &lt; length() - (patternLength - 1). For example, searching "abcab" for "ab" from 1
		/// tries starts 1, 2 and 3 and returns 3.
		/// </summary>
		public int indexOf(String str, int fromIndex)
		{
			int last = str.length() - 1;
			for (int i = fromIndex; i < length() - last; i++)
			{
				if (startsWith(str, i) != 0)
				{
					return i;
				}
			}
			return -1;
		}

		public int indexOf(string str)
		{
			int result = indexOf(str, 0);
			return result;
		}

		public int indexOf(char[] str)
		{
			int result = indexOf(new string(str));
			return result;
		}

		public unsafe int indexOf(char* str)
		{
			int result = indexOf(str, 0);
			return result;
		}

		public int indexOf(String str)
		{
			int result = indexOf(str, 0);
			return result;
		}

		public int lastIndexOf(int ch)
		{
			int i;
			// Counts characters as indexOf does. When nothing matches, the loop leaves i at -1, and
			// that value is what gets returned.
			for (i = length() - 1; i >= 0; i--)
			{
				if (charAt(i) == ch)
				{
					return i;
				}
			}
			return i;
		}

		/// <summary>
		/// Characters are counted, not slots: the loop stops at the first 0 and skips the second
		/// slot of a two-slot character. For example, the slots a, 130, 160, b, 0 give 3.
		/// </summary>
		public int length()
		{
			int count = 0;
			for (int i = 0; i < m_ca.Length; i++, count++)
			{
				if (m_ca[i] == 0)
				{
					break;
				}
				if (_isZenB(i) != 0)
				{
					i = i + 1;
				}
			}
			return count;
		}

		public byte startsWith(String prefix, int toffset)
		{
			// Both sides are compared by character (charAt), so the loop runs over the prefix's
			// character count.
			for (int i = 0; i < prefix.length(); i++)
			{
				if (charAt(toffset + i) != prefix.charAt(i))
				{
					return 0;
				}
			}
			return 1;
		}

		public byte startsWith(String prefix)
		{
			byte result = startsWith(prefix, 0);
			return result;
		}

		public String substring(int beginIndex, int endIndex)
		{
			String result = null;

			// Both character indices are turned into slot indices first, so a two-slot character
			// stays whole at either end.
			beginIndex = _toIndex(beginIndex);
			endIndex = _toIndex(endIndex);
			result = new String(m_ca, beginIndex, endIndex - beginIndex);
			return result;
		}

		public String substring(int beginIndex)
		{
			String result = null;

			result = new String(m_ca, _toIndex(beginIndex), 65535);
			return result;
		}

		/// <summary>
		/// This is the backing array itself, not a copy, so writes to it change this String.
		/// </summary>
		public char[] toCharArray()
		{
			char[] result = m_ca;
			return result;
		}

		/// <summary>
		/// The trimmed text goes into a fresh String that is handed back through result, and this
		/// String is left as it was.
		/// </summary>
		public void trim(ref String result)
		{
			String trimmed = null;

			trimmed = new String();
			trimmed.op_AdditionAssignment(_toString().Trim());
			result = new String(trimmed);
		}

		/// <summary>
		/// The walk covers n characters from slot 0, stepping two slots for each two-slot
		/// character. For example, the slots a, 130, 160, b give _toIndex(2) = 3.
		/// </summary>
		public int _toIndex(int n)
		{
			int index = 0;

			while (n-- != 0)
			{
				int zen = _isZenB(index);
				index = index + 1;
				if (zen != 0)
				{
					index = index + 1;
				}
			}
			return index;
		}

		public int _isZenB(int nb)
		{
			// The sbyte cast keeps only the char's low 8 bits, and _isZen reads them back as
			// unsigned.
			int result = _isZen((sbyte)m_ca[nb]);
			return result;
		}

		public int _isZenC(int n)
		{
			int result = _isZen((sbyte)m_ca[_toIndex(n)]);
			return result;
		}

		public int _isZen(sbyte c)
		{
			byte value = (byte)c;
			int result;

			// A low byte of 129–159 or 224–252 marks the first slot of a two-slot character.
			if (value >= 129 && value <= 159 || value >= 224 && value <= 252)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public string _toString()
		{
			string result = new string(m_ca);
			return result;
		}
	}

	public class System : Object
	{
		public static void arraycopy(nsj.String[] src, int src_position, nsj.String[] dst, int dst_position, int length)
		{
			// Array.Copy copies as if through a temporary when src and dst are the same array, so
			// overlapping ranges move correctly. The overloads differ only in element type.
			global::System.Array.Copy(src, src_position, dst, dst_position, length);
		}

		public static void arraycopy(Object[] src, int src_position, Object[] dst, int dst_position, int length)
		{
			global::System.Array.Copy(src, src_position, dst, dst_position, length);
		}

		public static void arraycopy(char[] src, int src_position, char[] dst, int dst_position, int length)
		{
			global::System.Array.Copy(src, src_position, dst, dst_position, length);
		}

		public static void arraycopy(global::System.ValueType[] src, int src_position, global::System.ValueType[] dst, int dst_position, int length)
		{
			global::System.Array.Copy(src, src_position, dst, dst_position, length);
		}

		public static void arraycopy(byte[] src, int src_position, byte[] dst, int dst_position, int length)
		{
			global::System.Array.Copy(src, src_position, dst, dst_position, length);
		}

		public static void arraycopy(double[] src, int src_position, double[] dst, int dst_position, int length)
		{
			global::System.Array.Copy(src, src_position, dst, dst_position, length);
		}

		public static void arraycopy(float[] src, int src_position, float[] dst, int dst_position, int length)
		{
			global::System.Array.Copy(src, src_position, dst, dst_position, length);
		}

		public static void arraycopy(uint[] src, int src_position, uint[] dst, int dst_position, int length)
		{
			global::System.Array.Copy(src, src_position, dst, dst_position, length);
		}

		public static void arraycopy(int[] src, int src_position, int[] dst, int dst_position, int length)
		{
			global::System.Array.Copy(src, src_position, dst, dst_position, length);
		}

		public static void arraycopy(long[] src, int src_position, long[] dst, int dst_position, int length)
		{
			global::System.Array.Copy(src, src_position, dst, dst_position, length);
		}

		public static void arraycopyInt(int[] src, int src_position, int[] dst, int dst_position, int length)
		{
			global::System.Array.Copy(src, src_position, dst, dst_position, length);
		}

		public static void arraycopy(short[] src, int src_position, short[] dst, int dst_position, int length)
		{
			global::System.Array.Copy(src, src_position, dst, dst_position, length);
		}

		public static void arraycopy(sbyte[] src, int src_position, sbyte[] dst, int dst_position, int length)
		{
			global::System.Array.Copy(src, src_position, dst, dst_position, length);
		}
	}

	public class ByteOrder : Object
	{
		/// <summary>
		/// ByteOrder holds no state, so these two values differ only by object identity.
		/// </summary>
		public static ByteOrder BIG_ENDIAN = new ByteOrder();
		public static ByteOrder LITTLE_ENDIAN = new ByteOrder();

		/// <summary>
		/// nativeOrder returns BIG_ENDIAN or LITTLE_ENDIAN, whichever this machine uses.
		/// </summary>
		public static ByteOrder nativeOrder()
		{
			ByteOrder result = global::System.BitConverter.IsLittleEndian ? LITTLE_ENDIAN : BIG_ENDIAN;
			return result;
		}
	}
}
