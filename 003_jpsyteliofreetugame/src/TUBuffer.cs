/*
 * Holds a growable typed element buffer and uploads it to a GL buffer object. Its storage is an
 * ITUJBuffer that a subclass supplies. Appends and indexed sets grow the limit through limit(int),
 * which calls the subclass's extendCapacity until the capacity fits, while put writes without
 * growing. The copy and subtract overloads pick float or byte by GLType and hand each element to
 * single-element virtual methods. The subclasses override those methods.
 */
using System;

namespace jp.sytelio.free.tugame
{
    public class TUBuffer
    {
        /// <summary>
        /// Growth step in elements: each subclass extendCapacity call adds this many.
        /// </summary>
        public static int M_SIZE = 0x1000;
        /// <summary>
        /// Element type code. 0x1406 selects the float paths and a 4-byte size, and 0x1400 selects
        /// the byte paths. With any other value the typed copy and subtract methods do nothing.
        /// </summary>
        public int GLType;
        public int GLBuffer;
        public int GLTarget;
        public ITUJBuffer m_tujb;
        public TUBuffer(int type)
        {
            this.GLType = type;
        }
        public IConvertible get(
            int idx)
        {
            return m_tujb.get(idx);
        }
        public unsafe void* ptr()
        {
            return m_tujb.ptr();
        }
        public void add(
            float val)
        {
            // Growing the limit first makes limit()-1 the new last slot, e.g. limit 5 becomes 6
            // and the value lands at index 5.
            this.limit(this.limit() + 1);
            this.put(this.limit() - 1, val);
        }
        public void add(
            byte val)
        {
            this.limit(this.limit() + 1);
            this.put(this.limit() - 1, val);
        }
        public void BindBuffer()
        {
            if (this.GLBuffer == 0)
                this.GenBuffer();
            TUOGLBase.BindBuffer((uint)this.GLTarget, (uint)this.GLBuffer);
        }
        public unsafe void BufferData(int target)
        {
            this.GLTarget = target;
            this.BindBuffer();
            // The byte count is elements times element size: 300 floats give 300*4 = 1200 bytes.
            TUOGLBase.BufferData((uint)this.GLTarget, this.limit() * size(), ptr(), 0x88E4u);
        }
        public int capacity()
        {
            return m_tujb.capacity();
        }
        public virtual void extendCapacity()
        {
        }
        public void GenBuffer()
        {
            this.GLBuffer = (int)TUOGLBase.GenBuffer();
            Console.WriteLine("TUBuffer#GenBuffer " + this.GLBuffer);
        }
        public void limit(
            int size)
        {
            // Each subclass extendCapacity adds M_SIZE, so a limit of 5000 on a 4096-element
            // buffer takes one call to reach 8192.
            while (this.capacity() < size)
                this.extendCapacity();
            m_tujb.limit(size);
            // Position goes back to 0 so a later copy out of this storage, as in extendCapacity,
            // starts at the first element.
            m_tujb.position(0);
        }
        public int limit()
        {
            return m_tujb.limit();
        }
        public virtual void put(
            int idx,
            TUBuffer tub,
            int bi,
            int len)
        {
            // Copies len elements from tub, starting at bi, into this buffer starting at idx,
            // without touching the limit. The set overload grows the limit first.
            while (len-- > 0)
            {
                int i = bi;
                this.put(idx, tub, i);
                ++idx;
                ++bi;
            }
        }
        public virtual void put(
            int idx,
            TUBuffer tub,
            int bi)
        {
            if (this.GLType == 0x1406)
            {
                // The cast unboxes, so tub must hold the same element type: a byte source copied
                // into a float buffer throws InvalidCastException.
                this.put(idx, (float)tub.get(bi));
            }
            if (this.GLType != 0x1400)
                return;
            this.put(idx, (byte)tub.get(bi));
        }
        public void put(
            int idx,
            int src,
            int len)
        {
            // Copies len elements inside this buffer from src to idx, in ascending order.
            while (len-- > 0)
            {
                if (this.GLType == 0x1406)
                {
                    IConvertible val2 = this.get(src);
                    ++src;
                    int idx2 = idx;
                    this.put(idx2, (float)val2);
                    ++idx;
                }
                if (this.GLType != 0x1400)
                    continue;
                IConvertible val1 = this.get(src);
                ++src;
                int idx1 = idx;
                this.put(idx1, (byte)val1);
                ++idx;
            }
        }
        public virtual void put(
            int idx,
            float val)
        {
        }
        public virtual void put(
            int idx,
            byte val)
        {
        }
        public virtual void set(
            int idx,
            TUBuffer tub,
            int bi,
            int len)
        {
            // Grows only when the range end passes the limit, e.g. limit 6 with idx 3 and len 6
            // raises it to 9.
            if (this.limit() < idx + len)
                this.limit(idx + len);
            this.put(idx, tub, bi, len);
        }
        public virtual void set(
            int idx,
            float val)
        {
            if (this.limit() <= idx)
                this.limit(idx + 1);
            this.put(idx, val);
        }
        public virtual void set(
            int idx,
            byte val)
        {
            if (this.limit() <= idx)
                this.limit(idx + 1);
            this.put(idx, val);
        }
        public int size()
        {
            if (this.GLType == 0x1406)
                return 4;
            else
                return 1;
        }
        public virtual void sub(
            int idx,
            TUBuffer tub,
            int bi,
            int len)
        {
            // Subtracts len elements of tub from this buffer in place. The single-element sub
            // overloads here do nothing, and only TUFloatBuffer overrides one of them, for floats.
            while (len-- > 0)
            {
                int i = bi;
                this.sub(idx, tub, i);
                ++idx;
                ++bi;
            }
        }
        public virtual void sub(
            int idx,
            TUBuffer tub,
            int bi)
        {
            if (this.GLType == 0x1406)
            {
                this.sub(idx, (float)tub.get(bi));
            }
            if (this.GLType != 0x1400)
                return;
            this.sub(idx, (byte)tub.get(bi));
        }
        public virtual void sub(
            int idx,
            byte val)
        {
        }
        public virtual void sub(
            int idx,
            float val)
        {
        }
    }
}
