/*
 * Provides cursor-based buffers over typed arrays. Buffer holds the shared state of capacity,
 * limit, position and mark. Each typed subclass keeps one array: relative get and put work at
 * m_pos and then advance it, while indexed get and put leave the position alone. The setters do
 * not check their values, so a position or limit out of range first shows up as an array index
 * error on the next access. allocate makes a zeroed array of the given size, and wrap keeps the
 * caller's array so that both see the same data.
 */
namespace nsj
{
	public abstract class Buffer : Object, dratanix.DirectBuffer
	{
		/// <summary>
		/// remaining() is m_lim - m_pos, and no setter keeps m_pos inside 0..m_lim.
		/// </summary>
		public int m_cap;
		public int m_lim;
		public int m_mark;
		public int m_pos;

		public int capacity()
		{
			int result = m_cap;
			return result;
		}

		/// <summary>
		/// Position goes back to 0 and limit back to capacity, ready for a new fill. The data and
		/// the mark are left as they are.
		/// </summary>
		public Buffer clear()
		{
			m_pos = 0;
			m_lim = m_cap;
			Buffer result = this;
			return result;
		}

		public byte hasRemaining()
		{
			byte result;
			if (remaining() > 0)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public Buffer mark()
		{
			m_mark = m_pos;
			Buffer result = this;
			return result;
		}

		public Buffer position(int newPosition)
		{
			m_pos = newPosition;
			Buffer result = this;
			return result;
		}

		public int position()
		{
			int result = m_pos;
			return result;
		}

		public Buffer limit(int newLimit)
		{
			m_lim = newLimit;
			Buffer result = this;
			return result;
		}

		public int limit()
		{
			int result = m_lim;
			return result;
		}

		public int remaining()
		{
			// For example, limit 10 and position 4 give 6. A position past the limit gives a
			// negative count, which hasRemaining treats as empty.
			int result = m_lim - m_pos;
			return result;
		}

		public Buffer reset()
		{
			// m_mark starts at 0, so reset without an earlier mark() returns to the start.
			m_pos = m_mark;
			Buffer result = this;
			return result;
		}

		/// <summary>
		/// This is a no-op at this level and is virtual so subclasses can replace it, as setSegment
		/// is.
		/// </summary>
		public virtual void clearSegment()
		{
		}

		public abstract unsafe void* _getPtr();

		/// <summary>
		/// This is virtual so subclasses can report another size; here it is the capacity.
		/// </summary>
		public virtual int length()
		{
			int result = m_cap;
			return result;
		}

		public virtual void setSegment(int offset, int length)
		{
		}
	}

	public partial class CharBuffer : Buffer
	{
		private char[] m_wca;

		public static CharBuffer allocate(int capacity)
		{
			CharBuffer buffer = new CharBuffer(capacity);
			return buffer;
		}

		public char[] _array()
		{
			char[] result = m_wca;
			return result;
		}

		/// <summary>
		/// This is declared without override. Through a Buffer reference capacity() returns m_cap,
		/// but through a CharBuffer it returns the array length. The two differ once put(char[])
		/// swaps in an array of another size.
		/// </summary>
		public int capacity()
		{
			int result = m_wca.Length;
			return result;
		}

		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U2)]
		public char get(int index)
		{
			char result = m_wca[index];
			return result;
		}

		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U2)]
		public char get()
		{
			char result;
			// A relative read takes the slot at the position and then moves the position on by
			// one.
			char value = m_wca[m_pos];
			m_pos = m_pos + 1;
			result = value;
			return result;
		}

		public CharBuffer put(int index, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U2)] char l)
		{
			m_wca[index] = l;
			CharBuffer result = this;
			return result;
		}

		public CharBuffer put(CharBuffer src)
		{
			// The elements src has remaining, starting at src's position, are copied to this
			// buffer's position. Only this buffer's position advances, and src stays where it was.
			// For example, src at position 2 with limit 5 copies 3 elements.
			int count = src.remaining();
			System.arraycopy(src.m_wca, src.m_pos, m_wca, m_pos, count);
			m_pos = m_pos + count;
			CharBuffer result = this;
			return result;
		}

		public CharBuffer put(char[] src)
		{
			// The backing array is replaced instead of copied into, and position, limit and
			// capacity keep their old values.
			m_wca = src;
			CharBuffer result = this;
			return result;
		}

		public CharBuffer put(int s)
		{
			// The int is narrowed to a char, keeping its low 16 bits: 65601 becomes 65 ('A').
			m_wca[m_pos] = (char)s;
			m_pos = m_pos + 1;
			CharBuffer result = this;
			return result;
		}

		public static CharBuffer wrap(char[] wca)
		{
			// wrap keeps wca itself, so writes through the buffer change the caller's array.
			CharBuffer buffer = new CharBuffer(wca);
			return buffer;
		}

		public CharBuffer(int capacity)
		{
			// A new array is zero-filled, and position and mark start at 0.
			m_wca = new char[capacity];
			m_cap = capacity;
			m_lim = capacity;
		}

		public CharBuffer(char[] wca)
		{
			m_wca = wca;
			m_cap = wca.Length;
			m_lim = m_cap;
		}
	}

	public partial class DoubleBuffer : Buffer
	{
		private double[] m_da;

		public static DoubleBuffer allocate(int capacity)
		{
			DoubleBuffer buffer = new DoubleBuffer(capacity);
			return buffer;
		}

		public double get(int index)
		{
			double result = m_da[index];
			return result;
		}

		public double get()
		{
			double result;
			double value = m_da[m_pos];
			m_pos = m_pos + 1;
			result = value;
			return result;
		}

		public DoubleBuffer put(int index, double f)
		{
			m_da[index] = f;
			DoubleBuffer result = this;
			return result;
		}

		public DoubleBuffer put(DoubleBuffer src)
		{
			int count = src.remaining();
			System.arraycopy(src.m_da, src.m_pos, m_da, m_pos, count);
			m_pos = m_pos + count;
			DoubleBuffer result = this;
			return result;
		}

		public DoubleBuffer put(double[] da)
		{
			// Unlike CharBuffer.put(char[]), this copies the whole array in at the position and
			// advances by its length.
			System.arraycopy(da, 0, m_da, m_pos, da.Length);
			m_pos = m_pos + da.Length;
			DoubleBuffer result = this;
			return result;
		}

		public DoubleBuffer put(double f)
		{
			m_da[m_pos] = f;
			m_pos = m_pos + 1;
			DoubleBuffer result = this;
			return result;
		}

		public static DoubleBuffer wrap(double[] da)
		{
			DoubleBuffer buffer = new DoubleBuffer(da);
			return buffer;
		}

		public DoubleBuffer(int capacity)
		{
			m_da = new double[capacity];
			m_cap = capacity;
			m_lim = capacity;
		}

		public DoubleBuffer(double[] da)
		{
			m_da = da;
			m_cap = da.Length;
			m_lim = m_cap;
		}
	}

	public partial class FloatBuffer : Buffer
	{
		private float[] m_fa;

		public static FloatBuffer allocate(int capacity)
		{
			FloatBuffer buffer = new FloatBuffer(capacity);
			return buffer;
		}

		public float get(int index)
		{
			float result = m_fa[index];
			return result;
		}

		public float get()
		{
			float result;
			float value = m_fa[m_pos];
			m_pos = m_pos + 1;
			result = value;
			return result;
		}

		public FloatBuffer put(int index, float f)
		{
			m_fa[index] = f;
			FloatBuffer result = this;
			return result;
		}

		public FloatBuffer put(FloatBuffer src)
		{
			int count = src.remaining();
			System.arraycopy(src.m_fa, src.m_pos, m_fa, m_pos, count);
			m_pos = m_pos + count;
			FloatBuffer result = this;
			return result;
		}

		public FloatBuffer put(float[] src, int offset, int length)
		{
			// length elements are copied from src starting at offset, and the position advances by
			// length.
			System.arraycopy(src, offset, m_fa, m_pos, length);
			m_pos = m_pos + length;
			FloatBuffer result = this;
			return result;
		}

		public FloatBuffer put(float[] fa)
		{
			System.arraycopy(fa, 0, m_fa, m_pos, fa.Length);
			m_pos = m_pos + fa.Length;
			FloatBuffer result = this;
			return result;
		}

		public FloatBuffer put(float f)
		{
			m_fa[m_pos] = f;
			m_pos = m_pos + 1;
			FloatBuffer result = this;
			return result;
		}

		public static FloatBuffer wrap(float[] fa)
		{
			FloatBuffer buffer = new FloatBuffer(fa);
			return buffer;
		}

		public FloatBuffer(int capacity)
		{
			m_fa = new float[capacity];
			m_cap = capacity;
			m_lim = capacity;
		}

		public FloatBuffer(float[] fa)
		{
			m_fa = fa;
			m_cap = fa.Length;
			m_lim = m_cap;
		}
	}

	public partial class IntBuffer : Buffer
	{
		private int[] m_ia;

		public static IntBuffer allocate(int capacity)
		{
			IntBuffer buffer = new IntBuffer(capacity);
			return buffer;
		}

		public int[] _array()
		{
			int[] result = m_ia;
			return result;
		}

		/// <summary>
		/// Like CharBuffer.capacity, this gives the array length, not m_cap.
		/// </summary>
		public int capacity()
		{
			int result = m_ia.Length;
			return result;
		}

		public int get(int index)
		{
			int result = m_ia[index];
			return result;
		}

		public int get()
		{
			int value = m_ia[m_pos];
			m_pos = m_pos + 1;
			int result = value;
			return result;
		}

		public IntBuffer put(int index, int i)
		{
			m_ia[index] = i;
			IntBuffer result = this;
			return result;
		}

		public IntBuffer put(IntBuffer src)
		{
			int count = src.remaining();
			System.arraycopy(src.m_ia, src.m_pos, m_ia, m_pos, count);
			m_pos = m_pos + count;
			IntBuffer result = this;
			return result;
		}

		public IntBuffer put(int[] src)
		{
			// src is swapped in as the backing array, as CharBuffer.put(char[]) does.
			m_ia = src;
			IntBuffer result = this;
			return result;
		}

		public IntBuffer put(int s)
		{
			m_ia[m_pos] = s;
			m_pos = m_pos + 1;
			IntBuffer result = this;
			return result;
		}

		public static IntBuffer wrap(int[] ia)
		{
			IntBuffer buffer = new IntBuffer(ia);
			return buffer;
		}

		public IntBuffer(int capacity)
		{
			m_ia = new int[capacity];
			m_cap = capacity;
			m_lim = capacity;
		}

		public IntBuffer(int[] ia)
		{
			m_ia = ia;
			m_cap = ia.Length;
			m_lim = m_cap;
		}
	}

	public partial class LongBuffer : Buffer
	{
		private long[] m_la;

		public static LongBuffer allocate(int capacity)
		{
			LongBuffer buffer = new LongBuffer(capacity);
			return buffer;
		}

		public long[] _array()
		{
			long[] result = m_la;
			return result;
		}

		public int capacity()
		{
			int result = m_la.Length;
			return result;
		}

		public long get(int index)
		{
			long result = m_la[index];
			return result;
		}

		public long get()
		{
			long value = m_la[m_pos];
			m_pos = m_pos + 1;
			long result = value;
			return result;
		}

		public LongBuffer put(int index, long l)
		{
			m_la[index] = l;
			LongBuffer result = this;
			return result;
		}

		public LongBuffer put(LongBuffer src)
		{
			int count = src.remaining();
			System.arraycopy(src.m_la, src.m_pos, m_la, m_pos, count);
			m_pos = m_pos + count;
			LongBuffer result = this;
			return result;
		}

		public LongBuffer put(long[] src)
		{
			m_la = src;
			LongBuffer result = this;
			return result;
		}

		public LongBuffer put(int s)
		{
			// The int widens to long without any loss.
			m_la[m_pos] = s;
			m_pos = m_pos + 1;
			LongBuffer result = this;
			return result;
		}

		public static LongBuffer wrap(long[] la)
		{
			LongBuffer buffer = new LongBuffer(la);
			return buffer;
		}

		public LongBuffer(int capacity)
		{
			m_la = new long[capacity];
			m_cap = capacity;
			m_lim = capacity;
		}

		public LongBuffer(long[] la)
		{
			m_la = la;
			m_cap = la.Length;
			m_lim = m_cap;
		}
	}

	public partial class ShortBuffer : Buffer
	{
		private short[] m_sa;

		public static ShortBuffer allocate(int capacity)
		{
			ShortBuffer buffer = new ShortBuffer(capacity);
			return buffer;
		}

		public short[] _array()
		{
			short[] result = m_sa;
			return result;
		}

		public int capacity()
		{
			int result = m_sa.Length;
			return result;
		}

		public short get(int index)
		{
			short result = m_sa[index];
			return result;
		}

		public short get()
		{
			short result;
			short value = m_sa[m_pos];
			m_pos = m_pos + 1;
			result = value;
			return result;
		}

		public ShortBuffer put(int index, short s)
		{
			m_sa[index] = s;
			ShortBuffer result = this;
			return result;
		}

		public ShortBuffer put(ShortBuffer src)
		{
			int count = src.remaining();
			System.arraycopy(src.m_sa, src.m_pos, m_sa, m_pos, count);
			m_pos = m_pos + count;
			ShortBuffer result = this;
			return result;
		}

		public ShortBuffer put(short[] src, int offset, int length)
		{
			System.arraycopy(src, offset, m_sa, m_pos, length);
			m_pos = m_pos + length;
			ShortBuffer result = this;
			return result;
		}

		public ShortBuffer put(short[] src)
		{
			// This swaps the array, while put(short[], int, int) copies into the current one.
			m_sa = src;
			ShortBuffer result = this;
			return result;
		}

		public ShortBuffer put(short s)
		{
			m_sa[m_pos] = s;
			m_pos = m_pos + 1;
			ShortBuffer result = this;
			return result;
		}

		public static ShortBuffer wrap(short[] sa)
		{
			ShortBuffer buffer = new ShortBuffer(sa);
			return buffer;
		}

		public ShortBuffer(int capacity)
		{
			m_sa = new short[capacity];
			m_cap = capacity;
			m_lim = capacity;
		}

		public ShortBuffer(short[] sa)
		{
			m_sa = sa;
			m_cap = sa.Length;
			m_lim = m_cap;
		}
	}
}
