/*
 * Gives TUBuffer byte storage in a TUJBuffer<byte> and grows it by M_SIZE elements on demand. Its
 * typed field and the base's m_tujb always point at the same object.
 */
using System.Runtime.InteropServices;

namespace jp.sytelio.free.tugame
{
    public class TUByteBuffer : TUBuffer
    {
        public TUJBuffer<byte> m_tujbByte;
        public TUByteBuffer(
            int size,
            [MarshalAs(UnmanagedType.U1)] bool lim)
            : base(0x1400)
        {
            this.m_tujbByte = allocateDirect(size);
            this.m_tujb = this.m_tujbByte;
            // With lim the buffer starts empty (limit 0) for appending; otherwise, as in the next
            // constructor, the limit equals size.
            if (lim)
                this.limit(0);
        }
        public TUByteBuffer(
            int size)
            : base(0x1400)
        {
            this.m_tujbByte = allocateDirect(size);
            this.m_tujb = this.m_tujbByte;
        }
        public TUByteBuffer()
            : base(0x1400)
        {
            this.m_tujbByte = allocateDirect(TUBuffer.M_SIZE);
            this.m_tujb = this.m_tujbByte;
            this.limit(0);
        }
        public static TUJBuffer<byte> allocateDirect(
            int capacity)
        {
            return new TUJBuffer<byte>(new byte[capacity]);
        }
        public override void extendCapacity()
        {
            TUJBuffer<byte> tujb = null;
            // The copy keeps the old limit, so only the capacity changes, e.g. 4096 becomes 8192
            // with the same 4096 elements.
            tujb = allocateDirect(this.capacity() + TUBuffer.M_SIZE);
            this.m_tujbByte.position(0);
            tujb.put(this.m_tujbByte);
            this.m_tujbByte = tujb;
            this.m_tujb = tujb;
        }
        public override void put(
            int idx,
            byte val)
        {
            this.m_tujbByte.put(idx, val);
        }
    }
}
