using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace jp.sytelio.free.tugame
{
    /// <summary>
    /// The context, client-array, light, texture and pixel half of TUGraphicsOGL.
    /// </summary>
    public partial class TUGraphicsOGL
    {
        unsafe public static IntPtr createContextHDC(IntPtr ipHDC)
        {
            return (IntPtr)Module1.wglCreateContext((HDC__*)ipHDC.ToPointer());
        }

        /// <summary>
        /// Vertices of size components, optional normals, texture coordinates (2 per vertex) and
        /// RGBA colours of GL type ctype; count is the number of vertices.
        /// </summary>
        unsafe static void drawArraysfPtr(uint mode, int size, int count, void* vertex, void* normal, void* texture, uint ctype, void* color)
        {
            Module1.glEnableClientState(OpenGL.GL_VERTEX_ARRAY);
            Module1.glVertexPointer(size, OpenGL.GL_FLOAT, 0, vertex);
            if (normal != null)
            {
                Module1.glEnableClientState(0x8075u); // GL_NORMAL_ARRAY
                Module1.glNormalPointer(OpenGL.GL_FLOAT, 0, normal);
            }
            if (texture != null)
            {
                Module1.glEnable(OpenGL.GL_TEXTURE_2D);
                Module1.glEnableClientState(OpenGL.GL_TEXTURE_COORD_ARRAY);
                Module1.glTexCoordPointer(2, OpenGL.GL_FLOAT, 0, texture);
            }
            if (color != null)
            {
                Module1.glEnableClientState(0x8076u); // GL_COLOR_ARRAY
                Module1.glColorPointer(4, ctype, 0, color);
            }
            Module1.glDrawArrays(mode, 0, count);
            Module1.glDisableClientState(0x8076u);
            Module1.glDisableClientState(OpenGL.GL_TEXTURE_COORD_ARRAY);
            Module1.glDisableClientState(0x8075u);
            Module1.glDisableClientState(OpenGL.GL_VERTEX_ARRAY);
            if (texture != null)
            {
                Module1.glDisable(OpenGL.GL_TEXTURE_2D);
            }
        }

        /// <summary>
        /// Byte colours are taken as unsigned, float colours as 0..1; null normals or colours are
        /// left out, and then the current colour applies.
        /// </summary>
        unsafe public static void drawArraysfColor<T>(uint mode, int size, float[] vertex, float[] normal, T[] color)
        {
            GCHandle gh = color == null ? default(GCHandle) : GCHandle.Alloc(color, GCHandleType.Pinned);
            try
            {
                fixed (float* vp = vertex, np = normal)
                {
                    uint ctype = typeof(T) == typeof(byte) ? 0x1401u : 0x1406u; // GL_UNSIGNED_BYTE or GL_FLOAT
                    drawArraysfPtr(mode, size, vertex.Length / size, vp, np, null, ctype, color == null ? null : gh.AddrOfPinnedObject().ToPointer());
                }
            }
            finally
            {
                if (gh.IsAllocated) gh.Free();
            }
        }

        unsafe public static void drawArraysfTexture(uint mode, int size, float[] vertex, float[] normal, float[] texture)
        {
            TUGraphicsOGL.TextureFilter(TUGraphicsOGL.s_fTextureFilter);
            fixed (float* vp = vertex, np = normal, tp = texture)
            {
                drawArraysfPtr(mode, size, vertex.Length / size, vp, np, tp, 0, null);
            }
        }

        unsafe public static void drawArraysfTexture(uint mode, int size, TUBuffer vertex, TUBuffer normal, TUBuffer texture)
        {
            TUGraphicsOGL.TextureFilter(TUGraphicsOGL.s_fTextureFilter);
            drawArraysfPtr(mode, size, vertex.limit() / size, vertex.ptr(), normal == null ? null : normal.ptr(), texture == null ? null : texture.ptr(), 0, null);
        }

        unsafe public static void drawArraysfColorMaterial(uint mode, int size, TUBuffer vertex, TUBuffer normal, TUBuffer color)
        {
            Module1.glEnable(OpenGL.GL_COLOR_MATERIAL);
            Module1.glColorMaterial(OpenGL.GL_FRONT_AND_BACK, OpenGL.GL_AMBIENT_AND_DIFFUSE);
            drawArraysfPtr(mode, size, vertex.limit() / size, vertex.ptr(), normal.ptr(), null, color == null ? 0 : (uint)color.GLType, color == null ? null : color.ptr());
            Module1.glDisable(OpenGL.GL_COLOR_MATERIAL);
        }

        unsafe public static void drawArrays(uint mode, int size, TUBuffer vertex, TUBuffer color)
        {
            drawArraysfPtr(mode, size, vertex.limit() / size, vertex.ptr(), null, null, color == null ? 0 : (uint)color.GLType, color == null ? null : color.ptr());
        }

        /// <summary>
        /// normal 0 draws the six faces with no normals; otherwise each face gets its outward
        /// normal and lighting.
        /// </summary>
        public static void fillRectangularParallelepiped(TUPoint3D p0, TUPoint3D p1, int normal)
        {
            if (normal != 0)
            {
                TUGraphicsOGL.fillRectangularParallelepipedPlaneNormal(p0, p1);
                return;
            }
            TUGraphicsOGL.fillRectX(p0.x, p1.y, p0.z, p0.y, p1.z);
            TUGraphicsOGL.fillRectY(p0.y, p0.x, p0.z, p1.x, p1.z);
            TUGraphicsOGL.fillRectZ(p0.z, p1.x, p1.y, p0.x, p0.y);
            TUGraphicsOGL.fillRectX(p1.x, p0.y, p0.z, p1.y, p1.z);
            TUGraphicsOGL.fillRectY(p1.y, p0.x, p1.z, p1.x, p0.z);
            TUGraphicsOGL.fillRectZ(p1.z, p0.x, p0.y, p1.x, p1.y);
        }

        unsafe public static void glLightfv(uint light, uint pname, float[] @params)
        {
            fixed (float* fp = @params)
            {
                Module1.glLightfv(light, pname, fp);
            }
        }

        /// <summary>
        /// Texture colour clr is a cell of a 16x16 colour palette texture: the low 4 bits pick the
        /// column and the next 4 the row; the coordinate is the cell's centre.
        /// </summary>
        public static float getTexColorX(short clr)
        {
            return ((clr & 0xf) + 0.5f) / 16;
        }

        public static float getTexColorY(short clr)
        {
            return (((clr >> 4) & 0xf) + 0.5f) / 16;
        }

        /// <summary>
        /// Uploads the bitmap into the bound texture; its first row is texture row 0.
        /// </summary>
        unsafe public static void TexImage(Bitmap bmp)
        {
            byte[] ba = TUGraphicsOGL.copyData(bmp);
            fixed (byte* bp = ba)
            {
                // copyData gives 32bpp ARGB in memory order, i.e. B,G,R,A bytes.
                Module1.glTexImage2D(OpenGL.GL_TEXTURE_2D, 0, 0x1908, bmp.Width, bmp.Height, 0, 0x80E1u, 0x1401u, bp); // GL_RGBA from GL_BGRA bytes
            }
            TUGraphicsOGL.TextureFilter(TUGraphicsOGL.s_fTextureFilter);
        }

        /// <summary>
        /// Allocates an empty width x height texture, to be filled by CopyTexSubImage2D.
        /// </summary>
        unsafe public static void TexImage(int width, int height)
        {
            Module1.glTexImage2D(OpenGL.GL_TEXTURE_2D, 0, 0x1908, width, height, 0, 0x1908u, 0x1401u, null); // GL_RGBA, GL_UNSIGNED_BYTE
            TUGraphicsOGL.TextureFilter(TUGraphicsOGL.s_fTextureFilter);
        }

        /// <summary>
        /// Reads one pixel of the current framebuffer, counted from the bottom row, as ARGB.
        /// </summary>
        unsafe public static uint getPixel(int x, int y)
        {
            byte* bp = stackalloc byte[4];
            Module1.glReadPixels(x, y, 1, 1, 0x1908u, 0x1401u, bp); // GL_RGBA, GL_UNSIGNED_BYTE
            return TUGraphicsOGL.toARGB(bp);
        }

        /// <summary>
        /// Frustum of half-width wh and half-height hh at the near plane, centred on the view axis.
        /// </summary>
        public static void setPerspectiveView(double wh, double hh, double zNear, double zFar)
        {
            TUGraphicsOGL.setPerspectiveView(-wh, wh, -hh, hh, zNear, zFar);
        }
    }
}
