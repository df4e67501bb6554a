using System;

namespace jp.sytelio.free.tugame
{
    /// <summary>
    /// Wraps a typed array with a limit and a position and exposes it through ITUJBuffer with boxed
    /// reads. The array length is the capacity and never changes. Growth means building a new
    /// TUJBuffer and copying in with put(TUJBuffer). ptr pins the array so native code can read it,
    /// and the finalizer releases that pin.
    /// </summary>
    public class TUJBuffer<T> : ITUJBuffer where T : IConvertible
    {
        public T[] m_ary;
        public int m_iLimit;
        public int m_iPosition;
        public TUJBuffer(
            T[] ary)
        {
            this.m_ary = ary;
            this.m_iLimit = ary.Length;
        }
        public int getGLType()
        {
            // Maps the element type to a type code, returning 0 for types other than float, byte
            // and int.
            if (typeof(T) == typeof(float))
                return 0x1406;
            else if (typeof(T) == typeof(byte))
                return 0x1401;
            else if (typeof(T) == typeof(int))
                return 0x1404;
            else
                Console.WriteLine("TUJBuffer#getGLType ERROR!!!!!!!!!!!!!!");
            return 0;
        }
        public virtual int capacity()
        {
            return this.m_ary.Length;
        }
        public virtual IConvertible get(
            int idx)
        {
            return this.m_ary[idx];
        }
        public virtual int limit()
        {
            return this.m_iLimit;
        }
        public virtual void limit(
            int idx)
        {
            this.m_iLimit = idx;
        }
        public virtual int position()
        {
            return this.m_iPosition;
        }
        public virtual void position(
            int idx)
        {
            this.m_iPosition = idx;
        }
        public void put(
            int idx,
            T val)
        {
            m_ary[idx] = val;
        }
        public void put(
            TUJBuffer<T> tujb)
        {
            // Copies the source's elements, from its position up to its limit, into this array at
            // this position, and the count copied becomes this limit. E.g. source position 0 and
            // limit 4096 give a limit of 4096.
            m_iLimit = tujb.limit() - tujb.position();
            Array.Copy(
                tujb.m_ary,
                tujb.position(),
                this.m_ary,
                this.m_iPosition,
                m_iLimit);
        }
        /// <summary>
        /// Pins the array on first use, so GL may read it at this address for the buffer's life.
        /// </summary>
        public unsafe void* ptr()
        {
            // The handle is kept in m_gch, so repeat calls return the same address without pinning
            // again.
            if (!this.m_gch.IsAllocated)
                this.m_gch = System.Runtime.InteropServices.GCHandle.Alloc(this.m_ary, System.Runtime.InteropServices.GCHandleType.Pinned);
            return this.m_gch.AddrOfPinnedObject().ToPointer();
        }
        private System.Runtime.InteropServices.GCHandle m_gch;
        ~TUJBuffer()
        {
            if (this.m_gch.IsAllocated)
                this.m_gch.Free();
        }
        public static TUJBuffer<T> wrap(
            T[] ary)
        {
            return new TUJBuffer<T>(ary);
        }
    }
}
