namespace nsj
{
	/// <summary>
	/// Byte buffer over a managed array. Multi-byte accessors follow order(); a new buffer is
	/// big-endian, as in Java. asFloatBuffer and asShortBuffer hand the memory over to a typed
	/// array that the view and this buffer then share, so writes through either show in both; the
	/// view reads in native order, the order GL reads (every caller sets nativeOrder first), and
	/// starts at byte 0.
	/// </summary>
	public partial class ByteBuffer : Buffer
	{
		// sbyte[] until a view takes the memory over, then the view's float[] or short[].
		private global::System.Array m_a;
		private byte m_bBig;
		private global::System.Runtime.InteropServices.GCHandle m_gch;

		public ByteBuffer(int capacity)
		{
			m_a = new sbyte[capacity];
			m_cap = capacity;
			m_lim = capacity;
			m_bBig = 1;
		}

		public ByteBuffer(sbyte[] sba)
		{
			m_a = sba;
			m_cap = sba.Length;
			m_lim = m_cap;
			m_bBig = 1;
		}

		public static ByteBuffer allocate(int capacity)
		{
			ByteBuffer buffer = new ByteBuffer(capacity);
			return buffer;
		}

		public static ByteBuffer allocateDirect(int capacity)
		{
			ByteBuffer buffer = new ByteBuffer(capacity);
			return buffer;
		}

		public static ByteBuffer wrap(sbyte[] sba)
		{
			ByteBuffer buffer = new ByteBuffer(sba);
			return buffer;
		}

		/// <summary>
		/// nativeOrder is little-endian on the machines this runs on.
		/// </summary>
		public ByteBuffer order(ByteOrder bo)
		{
			if (bo == ByteOrder.BIG_ENDIAN || (bo != ByteOrder.LITTLE_ENDIAN && !global::System.BitConverter.IsLittleEndian))
			{
				m_bBig = 1;
			}
			else
			{
				m_bBig = 0;
			}
			ByteBuffer result = this;
			return result;
		}

		/// <summary>
		/// The bytes themselves while no view has taken the memory over; after that a copy.
		/// </summary>
		public sbyte[] _array()
		{
			sbyte[] sba = m_a as sbyte[];
			if (sba == null)
			{
				sba = new sbyte[m_cap];
				global::System.Buffer.BlockCopy(m_a, 0, sba, 0, m_cap);
			}
			return sba;
		}

		public sbyte get(int index)
		{
			sbyte[] sba = m_a as sbyte[];
			if (sba != null)
			{
				return sba[index];
			}
			return (sbyte)global::System.Buffer.GetByte(m_a, index);
		}

		public sbyte get()
		{
			sbyte value = get(m_pos);
			m_pos = m_pos + 1;
			return value;
		}

		public ByteBuffer put(int index, sbyte b)
		{
			sbyte[] sba = m_a as sbyte[];
			if (sba != null)
			{
				sba[index] = b;
			}
			else
			{
				global::System.Buffer.SetByte(m_a, index, (byte)b);
			}
			ByteBuffer result = this;
			return result;
		}

		public ByteBuffer put(sbyte b)
		{
			put(m_pos, b);
			m_pos = m_pos + 1;
			ByteBuffer result = this;
			return result;
		}

		/// <summary>
		/// Like its siblings, this copies the source from its position to its limit and advances
		/// only this buffer's position.
		/// </summary>
		public ByteBuffer put(ByteBuffer src)
		{
			int count = src.remaining();
			global::System.Buffer.BlockCopy(src.m_a, src.m_pos, m_a, m_pos, count);
			m_pos = m_pos + count;
			ByteBuffer result = this;
			return result;
		}

		public ByteBuffer put(sbyte[] src, int offset, int length)
		{
			global::System.Buffer.BlockCopy(src, offset, m_a, m_pos, length);
			m_pos = m_pos + length;
			ByteBuffer result = this;
			return result;
		}

		public int getInt(int index)
		{
			int b0 = get(index) & 0xff;
			int b1 = get(index + 1) & 0xff;
			int b2 = get(index + 2) & 0xff;
			int b3 = get(index + 3) & 0xff;
			if (m_bBig != 0)
			{
				return b0 << 24 | b1 << 16 | b2 << 8 | b3;
			}
			return b3 << 24 | b2 << 16 | b1 << 8 | b0;
		}

		public ByteBuffer putInt(int index, int value)
		{
			if (m_bBig != 0)
			{
				put(index, (sbyte)(value >> 24));
				put(index + 1, (sbyte)(value >> 16));
				put(index + 2, (sbyte)(value >> 8));
				put(index + 3, (sbyte)value);
			}
			else
			{
				put(index, (sbyte)value);
				put(index + 1, (sbyte)(value >> 8));
				put(index + 2, (sbyte)(value >> 16));
				put(index + 3, (sbyte)(value >> 24));
			}
			ByteBuffer result = this;
			return result;
		}

		public ByteBuffer putShort(int index, short value)
		{
			if (m_bBig != 0)
			{
				put(index, (sbyte)(value >> 8));
				put(index + 1, (sbyte)value);
			}
			else
			{
				put(index, (sbyte)value);
				put(index + 1, (sbyte)(value >> 8));
			}
			ByteBuffer result = this;
			return result;
		}

		public FloatBuffer asFloatBuffer()
		{
			float[] fa = new float[m_cap / 4];
			_handOver(fa);
			FloatBuffer buffer = new FloatBuffer(fa);
			return buffer;
		}

		public ShortBuffer asShortBuffer()
		{
			short[] sa = new short[m_cap / 2];
			_handOver(sa);
			ShortBuffer buffer = new ShortBuffer(sa);
			return buffer;
		}

		/// <summary>
		/// Moves the bytes into the view's array, which holds them from then on.
		/// </summary>
		private void _handOver(global::System.Array a)
		{
			global::System.Buffer.BlockCopy(m_a, 0, a, 0, global::System.Buffer.ByteLength(a));
			m_a = a;
		}

		public override unsafe void* _getPtr()
		{
			void* p = _pin(ref m_gch, m_a);
			return p;
		}

		~ByteBuffer()
		{
			_unpin(ref m_gch);
		}

		/// <summary>
		/// Pins a, so the address stays put while GL reads it, and releases the pin of an array the
		/// buffer no longer uses. The pin lasts until the buffer is collected.
		/// </summary>
		internal static unsafe void* _pin(ref global::System.Runtime.InteropServices.GCHandle gch, global::System.Array a)
		{
			if (!gch.IsAllocated || gch.Target != a)
			{
				_unpin(ref gch);
				gch = global::System.Runtime.InteropServices.GCHandle.Alloc(a, global::System.Runtime.InteropServices.GCHandleType.Pinned);
			}
			void* p = gch.AddrOfPinnedObject().ToPointer();
			return p;
		}

		internal static void _unpin(ref global::System.Runtime.InteropServices.GCHandle gch)
		{
			if (gch.IsAllocated)
			{
				gch.Free();
			}
		}
	}

	public partial class CharBuffer
	{
		private global::System.Runtime.InteropServices.GCHandle m_gch;

		public override unsafe void* _getPtr()
		{
			void* p = ByteBuffer._pin(ref m_gch, m_wca);
			return p;
		}

		~CharBuffer()
		{
			ByteBuffer._unpin(ref m_gch);
		}
	}

	public partial class DoubleBuffer
	{
		private global::System.Runtime.InteropServices.GCHandle m_gch;

		public override unsafe void* _getPtr()
		{
			void* p = ByteBuffer._pin(ref m_gch, m_da);
			return p;
		}

		~DoubleBuffer()
		{
			ByteBuffer._unpin(ref m_gch);
		}
	}

	public partial class FloatBuffer
	{
		private global::System.Runtime.InteropServices.GCHandle m_gch;

		public override unsafe void* _getPtr()
		{
			void* p = ByteBuffer._pin(ref m_gch, m_fa);
			return p;
		}

		~FloatBuffer()
		{
			ByteBuffer._unpin(ref m_gch);
		}
	}

	public partial class IntBuffer
	{
		private global::System.Runtime.InteropServices.GCHandle m_gch;

		public override unsafe void* _getPtr()
		{
			void* p = ByteBuffer._pin(ref m_gch, m_ia);
			return p;
		}

		~IntBuffer()
		{
			ByteBuffer._unpin(ref m_gch);
		}
	}

	public partial class LongBuffer
	{
		private global::System.Runtime.InteropServices.GCHandle m_gch;

		public override unsafe void* _getPtr()
		{
			void* p = ByteBuffer._pin(ref m_gch, m_la);
			return p;
		}

		~LongBuffer()
		{
			ByteBuffer._unpin(ref m_gch);
		}
	}

	public partial class ShortBuffer
	{
		private global::System.Runtime.InteropServices.GCHandle m_gch;

		public override unsafe void* _getPtr()
		{
			void* p = ByteBuffer._pin(ref m_gch, m_sa);
			return p;
		}

		~ShortBuffer()
		{
			ByteBuffer._unpin(ref m_gch);
		}
	}
}
