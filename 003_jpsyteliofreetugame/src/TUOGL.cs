namespace jp.sytelio.free.tugame
{
    public class TUOGL
    {
        /// <summary>
        /// Stride 0 means tightly packed; count is the number of vertices.
        /// </summary>
        unsafe public static void drawArrays(uint mode, int count, int size, uint type, void* pointer)
        {
            Module1.glVertexPointer(size, type, 0, pointer);
            Module1.glDrawArrays(mode, 0, count);
        }

        unsafe public static void drawElements(uint mode, int count, uint etype, void* indices, int size, uint vtype, void* pointer)
        {
            Module1.glVertexPointer(size, vtype, 0, pointer);
            Module1.glDrawElements(mode, count, etype, indices);
        }
    }
}
