/*
 * Thin wrappers over OpenGL vertex-array drawing and texture-name handling, all calling through
 * Module1.
 */
namespace jp.sytelio.free.tugame
{
    public class TUOGL
    {
        unsafe public static void drawArrays(uint mode, int count, int size, uint type, void* pointer)
        {
            // A stride of 0 means the vertices are tightly packed with size components each; count
            // vertices are drawn starting at index 0.
            Module1.glVertexPointer(size, type, 0, pointer);
            Module1.glDrawArrays(mode, 0, count);
        }

        unsafe public static void drawElements(uint mode, int count, uint etype, void* indices, int size, uint vtype, void* pointer)
        {
            Module1.glVertexPointer(size, vtype, 0, pointer);
            Module1.glDrawElements(mode, count, etype, indices);
        }

        unsafe public static uint GenTexture()
        {
            uint ui = 0;
            // Generates exactly one texture name into a local and returns it; DeleteTexture frees
            // one name the same way.
            Module1.glGenTextures(1, &ui);
            return ui;
        }

        unsafe public static void DeleteTexture(uint id)
        {
            Module1.glDeleteTextures(1, &id);
        }

        /// <summary>
        /// Multiplies the current matrix by a frustum width by height wide at the near plane,
        /// centred on the view axis.
        /// </summary>
        public static void Frustum(double width, double height, double zNear, double zFar)
        {
            Module1.glFrustum(-width / 2, width / 2, -height / 2, height / 2, zNear, zFar);
        }
    }
}
