/*
 * Gives TUBuffer float storage that grows by M_SIZE. It adds in-place vector math on runs of three
 * floats: cross product, scaling, squaring, normalization and subtraction. These methods write
 * with put, so target indices must already be below the capacity, and they do not raise the limit.
 */
using System;
using System.Runtime.InteropServices;

namespace jp.sytelio.free.tugame
{
    public class TUFloatBuffer : TUBuffer
    {
        public TUJBuffer<float> m_tujbFloat;
        public TUFloatBuffer(
            int size,
            [MarshalAs(UnmanagedType.U1)] bool lim)
            : base(0x1406)
        {
            this.m_tujbFloat = allocateDirect(size);
            this.m_tujb = this.m_tujbFloat;
            if (lim)
                this.limit(0);
        }
        public TUFloatBuffer(
            int size)
            : base(0x1406)
        {
            this.m_tujbFloat = allocateDirect(size);
            this.m_tujb = this.m_tujbFloat;
        }
        public TUFloatBuffer(
            float[] ary)
            : base(0x1406)
        {
            // The array is stored, not copied, so writes land in the caller's array until a growth
            // replaces it. The limit is the array's length.
            this.m_tujbFloat = TUJBuffer<float>.wrap(ary);
            this.m_tujb = this.m_tujbFloat;
        }
        public TUFloatBuffer()
            : base(0x1406)
        {
            this.m_tujbFloat = allocateDirect(TUFloatBuffer.M_SIZE);
            this.m_tujb = this.m_tujbFloat;
            this.limit(0);
        }
        public static TUJBuffer<float> allocateDirect(
            int capacity)
        {
            return new TUJBuffer<float>(new float[capacity]);
        }
        public override void extendCapacity()
        {
            TUJBuffer<float> tujb = null;
            tujb = allocateDirect(this.capacity() + TUFloatBuffer.M_SIZE);
            this.m_tujbFloat.position(0);
            tujb.put(this.m_tujbFloat);
            this.m_tujbFloat = tujb;
            this.m_tujb = tujb;
        }
        public override void put(
            int idx,
            float val)
        {
            this.m_tujbFloat.put(idx, val);
        }
        // works only with 6 length.
        public void cross(
            int idx,
            int src)
        {
            float x1, y1, z1;
            float x2, y2, z2;
            float va, vb, vc;

            // Reads vectors a = src..src+2 and b = src+3..src+5 and writes a × b to idx..idx+2;
            // (1,0,0) and (0,1,0) give (0,0,1).
            x1 = (float)this.get(src);
            y1 = (float)this.get(src + 1);
            z1 = (float)this.get(src + 2);
            x2 = (float)this.get(src + 3);
            y2 = (float)this.get(src + 4);
            z2 = (float)this.get(src + 5);

            va = y1 * z2 - z1 * y2;
            vb = z1 * x2 - x1 * z2;
            vc = x1 * y2 - y1 * x2;
            this.put(idx, va);
            this.put(idx + 1, vb);
            this.put(idx + 2, vc);
        }
        public float pow2(
            int idx)
        {
            // Squares one element; normalize sums three of these.
            return (float)((float)this.get(idx) * (float)this.get(idx));
        }
        public void mul(
            int idx,
            float val,
            int len)
        {
            // Scales len consecutive elements, starting at idx, by val.
            while (len-- > 0)
            {
                int idx1 = idx;
                this.mul(idx1, val);
                ++idx;
            }
        }
        public void mul(
            int idx,
            float val)
        {
            this.put(idx, (float)((float)this.get(idx) * val));
        }
        public void normalize(
            int idx)
        {
            // Divides the three floats at idx by their length: (3,4,0) has length 5 and becomes
            // (0.6,0.8,0). A zero vector turns into NaN values.
            this.mul(idx, (float)(1.0 / (float)Math.Sqrt(
                (double)this.pow2(idx) +
                (double)this.pow2(idx + 1) +
                (double)this.pow2(idx + 2)
            )), 3);
        }
        public override void sub(
            int idx,
            float val)
        {
            // Subtracts in place; TUBuffer.sub calls this to form element-wise differences.
            this.put(idx, (float)((float)this.get(idx) - val));
        }
        public static TUFloatBuffer wrap(
            float[] ary)
        {
            return new TUFloatBuffer(ary);
        }
    }
}
