namespace jp.sytelio.free.tugame
{
    /// <summary>
    /// Static GL buffer-object wrappers called from the buffer and primitive classes.
    /// </summary>
    public class TUOGLBase
    {
        public static void BindBuffer(uint target, uint buffer)
        {
            Module1.glBindBuffer(target, buffer);
        }

        unsafe public static void BufferData(uint target, int size, void* data, uint usage)
        {
            Module1.glBufferData(target, (System.IntPtr)size, data, usage);
        }

        unsafe public static uint GenBuffer()
        {
            uint ui = 0;
            Module1.glGenBuffers(1, &ui);
            return ui;
        }
    }
}
