using System;

namespace jp.sytelio.free.tugame
{
    /// <summary>
    /// The untyped view of TUJBuffer that TUBuffer works through.
    /// </summary>
    public interface ITUJBuffer
    {
        IConvertible get(int idx);
        unsafe void* ptr();
        int capacity();
        int limit();
        void limit(int idx);
        void position(int idx);
    }
}
