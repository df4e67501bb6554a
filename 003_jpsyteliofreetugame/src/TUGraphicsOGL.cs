/*
 * Static OpenGL drawing helpers built on Module1 calls, covering rectangles, lines, boxes, bit and
 * byte images, colours, lights, fog, projection and texture filtering. Shapes become float vertex
 * arrays that go through drawArraysf, which applies the shared magnification s_fMag and hands the
 * array to TUOGL.drawArrays. fillRect is the building block that the rectangle, image and textured
 * paths reuse. Colours travel as packed ARGB uints and are split into 0..1 floats by toFloat, and
 * setColor records the last colour in s_uiARGB for the untinted drawByteImage overload.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace jp.sytelio.free.tugame
{
    public partial class TUGraphicsOGL
    {
        public static void drawByteImage(byte[,] data, float x, float y, float width, float height, uint argb)
        {
            // Each data cell becomes one rectangle of width/columns by height/rows, so a 16 by 16
            // image drawn 32 wide gives 2-unit cells. The cell value scales alpha: with alpha 1, a
            // cell of 128 is drawn at 128/255, about 0.5, and zero cells are skipped.
            float fWidth = width / data.GetLength(1), fHeight = height / data.GetLength(0);
            float r = TUGraphicsOGL.toFloat(argb, 2);
            float g = TUGraphicsOGL.toFloat(argb, 1);
            float b = TUGraphicsOGL.toFloat(argb, 0);
            float a = TUGraphicsOGL.toFloat(argb, 3);
            for (int iy = 0; iy < data.GetLength(0); iy++)
            {
                for (int ix = 0; ix < data.GetLength(1); ix++)
                {
                    if (data[iy, ix] != 0)
                    {
                        Module1.glColor4f(r, g, b, a * data[iy, ix] / 0xff);
                        TUGraphicsOGL.fillRect(x + ix * fWidth, y + iy * fHeight, fWidth, fHeight);
                    }
                }
            }
        }

        public static void drawByteImage(byte[,] data, float x, float y, float width, float height)
        {
            TUGraphicsOGL.drawByteImage(data, x, y, width, height, TUGraphicsOGL.s_uiARGB);
        }

        unsafe public static IntPtr createContextHWnd(IntPtr ipHWnd)
        {
            HWND__* hWnd = (HWND__*)ipHWnd.ToPointer();
            // The device context is borrowed only for the call to createContextHDC and is released
            // before returning.
            HDC__* hDC = Module1.GetDC(hWnd);
            IntPtr ipRet = TUGraphicsOGL.createContextHDC((IntPtr)hDC);
            Module1.ReleaseDC(hWnd, hDC);
            return ipRet;
        }

        unsafe public static void drawArrays<T>(uint mode, int size, T[] vertex, byte[] color)
        {
            // Only float vertices are drawn, and for any other element type the call does nothing.
            // Colours are passed on as bytes, with no normals.
            if (vertex[0].GetType() == typeof(float))
            {
                TUGraphicsOGL.drawArraysfColor<byte>(mode, size, (float[])((object)vertex), null, color);
            }
        }

        unsafe public static void drawArraysf<T>(uint mode, int size, float[] vertex, float[] normal, float[] texture, T[] color)
        {
            // Texture coordinates take precedence; the colour-material path is chosen only when
            // both normals and colours are given.
            if (texture != null)
            {
                TUGraphicsOGL.drawArraysfTexture(mode, size, vertex, normal, texture);
            }
            else if (normal != null && color != null)
            {
                TUGraphicsOGL.drawArraysfColorMaterial(mode, size, vertex, normal, color);
            }
            else
            {
                TUGraphicsOGL.drawArraysfColor(mode, size, vertex, normal, color);
            }
        }

        unsafe public static void drawArraysf(uint mode, int size, float[] pointer)
        {
            // Scaling writes back into the caller's array, so the same array drawn twice with a
            // magnification of 2 ends up scaled by 4.
            if (TUGraphicsOGL.s_fMag != 1)
            {
                for (int i = 0; i < pointer.Length; i++)
                {
                    pointer[i] = pointer[i] * TUGraphicsOGL.s_fMag;
                }
            }
            Module1.glEnableClientState(OpenGL.GL_VERTEX_ARRAY);
            fixed (float* fp = pointer)
            {
                // The vertex count is the array length divided by components per vertex, so 8
                // floats of size 2 give 4 vertices.
                TUOGL.drawArrays(mode, pointer.Length / size, size, OpenGL.GL_FLOAT, fp);
            }
            Module1.glDisableClientState(OpenGL.GL_VERTEX_ARRAY);
        }

        unsafe public static void drawArraysi(uint mode, int size, int[] pointer)
        {
            if (TUGraphicsOGL.s_fMag != 1)
            {
                for (int i = 0; i < pointer.Length; i++)
                {
                    // Scaled integers are truncated by the cast, so 3 at magnification 1.5 becomes
                    // 4.
                    pointer[i] = (int)(pointer[i] * TUGraphicsOGL.s_fMag);
                }
            }
            Module1.glEnableClientState(OpenGL.GL_VERTEX_ARRAY);
            fixed (int* ip = pointer)
            {
                TUOGL.drawArrays(mode, pointer.Length / size, size, OpenGL.GL_INT, ip);
            }
            Module1.glDisableClientState(OpenGL.GL_VERTEX_ARRAY);
        }

        unsafe public static void drawArraysfColorMaterial<T>(uint mode, int size, float[] vertex, float[] normal, T[] color)
        {
            // While this is enabled, per-vertex colours feed the ambient and diffuse material of
            // both faces; it is switched off again after the draw.
            Module1.glEnable(OpenGL.GL_COLOR_MATERIAL);
            Module1.glColorMaterial(OpenGL.GL_FRONT_AND_BACK, OpenGL.GL_AMBIENT_AND_DIFFUSE);
            TUGraphicsOGL.drawArraysfColor(mode, size, vertex, normal, color);
            Module1.glDisable(OpenGL.GL_COLOR_MATERIAL);
        }

        public static void drawBitImage(float x, float y, uint[] data, int w, int h, float ax, float ay)
        {
            for (int i = 0; i < h; i++)
            {
                // Row i of data is placed at y + i*ay.
                TUGraphicsOGL.drawBitImage(x, y + i * ay, data[i], w, h, ax, ay);
            }
        }

        public static void drawBitImage(float x, float y, uint data, int w, int h, float ax, float ay)
        {
            // Bits are read from bit w-1 down to bit 0, left to right, so w=4 with data 0b1010
            // fills the first and third cells. With w=32 this matches the layout produced by
            // getFontImageBit.
            for (int i = w - 1; 0 <= i; i--)
            {
                if ((data & (1 << i)) != 0)
                {
                    TUGraphicsOGL.fillRect(x, y, ax, ay);
                }
                x = x + ax;
            }
        }

        unsafe public static void drawLine(float x1, float y1, float x2, float y2)
        {
            float[] fa = new float[4];
            fa[0] = x1;
            fa[1] = y1;
            fa[2] = x2;
            fa[3] = y2;

            // Two vertices of two components each.
            TUGraphicsOGL.drawArraysf(1/*OPENGL.GL_LINES*/, 2, fa);
        }

        public static void drawRect(float x, float y, float width, float height, float stroke)
        {
            // The top and bottom bars span the full width and the side bars fill the space between
            // them, so a 10 by 10 box with stroke 1 gets sides at x=0 and x=9, each 8 high.
            TUGraphicsOGL.fillRect(x, y, width, stroke);
            TUGraphicsOGL.fillRect(x, y + stroke, stroke, height - stroke * 2);
            TUGraphicsOGL.fillRect(x + width - stroke, y + stroke, stroke, height - stroke * 2);
            TUGraphicsOGL.fillRect(x, y + height - stroke, width, stroke);
        }

        public static void drawRect(float x, float y, float width, float height)
        {
            drawRect(x, y, width, height, 1);
        }

        public static void fillCube(float cx, float cy, float cz, float size, int normal)
        {
            TUGraphicsOGL.fillRectangularParallelepiped(cx, cy, cz, size, size, size, normal);
        }

        public static void fillCube(float cx, float cy, float cz, float size)
        {
            TUGraphicsOGL.fillRectangularParallelepiped(cx, cy, cz, size, size, size, 0);
        }

        unsafe public static void fillRect(float x, float y, float width, float height, float* tex)
        {
            // tex is read as two floats per vertex for the four corners fillRect emits, in the
            // same order. The filter in s_fTextureFilter is applied to the bound texture on each
            // call.
            TUGraphicsOGL.TextureFilter(TUGraphicsOGL.s_fTextureFilter);
            Module1.glEnableClientState(OpenGL.GL_TEXTURE_COORD_ARRAY);
            Module1.glTexCoordPointer(2, OpenGL.GL_FLOAT, 0, tex);
            TUGraphicsOGL.fillRect(x, y, width, height);
            Module1.glDisableClientState(OpenGL.GL_TEXTURE_COORD_ARRAY);
        }

        unsafe public static void fillRect(float x, float y, float width, float height)
        {
            float[] fa = new float[8];
            // Negative sizes are flipped so the rectangle extends back from the given point: x=10
            // with width -4 becomes x=6 with width 4.
            if (width < 0)
            {
                width = -width;
                x -= width;
            }
            if (height < 0)
            {
                height = -height;
                y -= height;
            }
            // The corner order (x,y+h), (x,y), (x+w,y+h), (x+w,y) lets the triangle strip cover
            // the rectangle with two triangles.
            fa[0] = x;
            fa[1] = y + height;
            fa[2] = x;
            fa[3] = y;
            fa[4] = x + width;
            fa[5] = y + height;
            fa[6] = x + width;
            fa[7] = y;

            TUGraphicsOGL.drawArraysf(OpenGL.GL_TRIANGLE_STRIP, 2, fa);
        }

        unsafe public static void fillRectX(float x, float y0, float z0, float y1, float z1)
        {
            float[] v = new float[12];
            // The four corners of the quad lie in the plane at x and are visited in order around
            // its edge.
            v[0] = x; v[1] = y0; v[2] = z0;
            v[3] = x; v[4] = y1; v[5] = z0;
            v[6] = x; v[7] = y1; v[8] = z1;
            v[9] = x; v[10] = y0; v[11] = z1;
            TUGraphicsOGL.drawArraysf(OpenGL.GL_QUADS, 3, v);
        }

        unsafe public static void fillRectY(float y, float x0, float z0, float x1, float z1)
        {
            float[] v = new float[12];
            v[0] = x0; v[1] = y; v[2] = z0;
            v[3] = x1; v[4] = y; v[5] = z0;
            v[6] = x1; v[7] = y; v[8] = z1;
            v[9] = x0; v[10] = y; v[11] = z1;
            TUGraphicsOGL.drawArraysf(OpenGL.GL_QUADS, 3, v);
        }

        unsafe public static void fillRectZ(float z, float x0, float y0, float x1, float y1)
        {
            float[] v = new float[12];
            v[0] = x0; v[1] = y0; v[2] = z;
            v[3] = x1; v[4] = y0; v[5] = z;
            v[6] = x1; v[7] = y1; v[8] = z;
            v[9] = x0; v[10] = y1; v[11] = z;
            TUGraphicsOGL.drawArraysf(OpenGL.GL_QUADS, 3, v);
        }

        public static void fillRectangularParallelepiped(TURect tur, float cz, float height, int normal)
        {
            TUPoint3D tp0 = new TUPoint3D(), tp1 = new TUPoint3D();
            tp0.x = tur.x;
            tp0.y = tur.y;
            // cz is the centre height, so the box spans cz-height/2 to cz+height/2 between the two
            // corner points.
            tp0.z = cz - height / 2;
            tp1.x = tur.x + tur.width;
            tp1.y = tur.y + tur.height;
            tp1.z = cz + height / 2;
            TUGraphicsOGL.fillRectangularParallelepiped(tp0, tp1, normal);
        }

        public static void fillRectangularParallelepiped(float cx, float cy, float cz, float width, float depth, float height, int normal)
        {
            TURect trRect = new TURect();
            // Centre and sizes become a rectangle anchored at its low corner: centre (0,0,0) with
            // size 2 gives x=-1, y=-1 and z from -1 to 1.
            trRect.x = cx - width / 2;
            trRect.y = cy - depth / 2;
            trRect.width = width;
            trRect.height = depth;

            TUGraphicsOGL.fillRectangularParallelepiped(trRect, cz, height, normal);
        }

        public static void fillRectangularParallelepipedPlaneNormal(TUPoint3D p0, TUPoint3D p1)
        {
            // Lighting is turned on for the six faces and left off afterwards, whatever its state
            // was before. Each face gets an outward unit normal, in the order -x, -y, -z, then +x,
            // +y, +z.
            Module1.glEnable(OpenGL.GL_LIGHTING);
            Module1.glNormal3f(-1, 0, 0);
            TUGraphicsOGL.fillRectX(p0.x, p1.y, p0.z, p0.y, p1.z);
            Module1.glNormal3f(0, -1, 0);
            TUGraphicsOGL.fillRectY(p0.y, p0.x, p0.z, p1.x, p1.z);
            Module1.glNormal3f(0, 0, -1);
            TUGraphicsOGL.fillRectZ(p0.z, p1.x, p1.y, p0.x, p0.y);
            Module1.glNormal3f(1, 0, 0);
            TUGraphicsOGL.fillRectX(p1.x, p0.y, p0.z, p1.y, p1.z);
            Module1.glNormal3f(0, 1, 0);
            TUGraphicsOGL.fillRectY(p1.y, p0.x, p1.z, p1.x, p0.z);
            Module1.glNormal3f(0, 0, 1);
            TUGraphicsOGL.fillRectZ(p1.z, p0.x, p0.y, p1.x, p1.y);
            Module1.glDisable(OpenGL.GL_LIGHTING);
        }

        /// <summary>
        /// Holds the last colour given to setColor(uint), opaque white by default, and the
        /// drawByteImage overload without a colour uses it. setColorRGB does not change it.
        /// </summary>
        public static uint s_uiARGB = 0xffffffff;

        public static void setColor(int rgb, int a)
        {
            // rgb should fit in 24 bits because any higher bits are ORed into alpha; a=0x80 with
            // rgb=0xFF0000 gives 0x80FF0000.
            TUGraphicsOGL.setColor((uint)((a << 24) | rgb));
        }

        public static void setColor(uint argb)
        {
            TUGraphicsOGL.s_uiARGB = argb;
            Module1.glColor4f(TUGraphicsOGL.toFloat(argb, 2), TUGraphicsOGL.toFloat(argb, 1), TUGraphicsOGL.toFloat(argb, 0), TUGraphicsOGL.toFloat(argb, 3));
        }

        public static void setColorRGB(int rgb)
        {
            Module1.glColor3f(TUGraphicsOGL.toFloat((uint)rgb, 2), TUGraphicsOGL.toFloat((uint)rgb, 1), TUGraphicsOGL.toFloat((uint)rgb, 0));
        }

        unsafe public static void setFogLinear(float start, float end, float* color)
        {
            Module1.glFogi(OpenGL.GL_FOG_MODE, OpenGL.GL_LINEAR);
            Module1.glFogf(OpenGL.GL_FOG_START, start);
            Module1.glFogf(OpenGL.GL_FOG_END, end);
            Module1.glFogfv(OpenGL.GL_FOG_COLOR, color);
            Module1.glHint(OpenGL.GL_FOG_HINT, OpenGL.GL_NICEST);
            // Fog stays enabled after this call. color is read as four floats, which toFloatPtr
            // can fill from an ARGB value.
            Module1.glEnable(OpenGL.GL_FOG);
        }

        public static void setLightAmbient(uint light, float[] @params)
        {
            TUGraphicsOGL.glLightfv(light, OpenGL.GL_AMBIENT, @params);
        }

        public static void setLightAmbient(uint light, uint argb, float intensity)
        {
            float[] fa = new float[4];
            // Intensity scales alpha as well as the colour channels.
            fa[0] = TUGraphicsOGL.toFloat(argb, 2) * intensity;
            fa[1] = TUGraphicsOGL.toFloat(argb, 1) * intensity;
            fa[2] = TUGraphicsOGL.toFloat(argb, 0) * intensity;
            fa[3] = TUGraphicsOGL.toFloat(argb, 3) * intensity;
            TUGraphicsOGL.setLightAmbient(light, fa);
        }

        public static void setLightDiffuse(uint light, float[] @params)
        {
            TUGraphicsOGL.glLightfv(light, OpenGL.GL_DIFFUSE, @params);
        }

        public static void setLightDirectional(uint light, uint argb, float intensity, float x, float y, float z)
        {
            float[] fa = new float[4];
            fa[0] = TUGraphicsOGL.toFloat(argb, 2) * intensity;
            fa[1] = TUGraphicsOGL.toFloat(argb, 1) * intensity;
            fa[2] = TUGraphicsOGL.toFloat(argb, 0) * intensity;
            fa[3] = TUGraphicsOGL.toFloat(argb, 3) * intensity;
            TUGraphicsOGL.setLightDiffuse(light, fa);
            fa[0] = x;
            fa[1] = y;
            fa[2] = z;
            // A w of 0 makes the position a direction in OpenGL, so this sets up a directional
            // light along x, y, z.
            fa[3] = 0;
            TUGraphicsOGL.setLightPosition(light, fa);
        }

        public static void setLightPosition(uint light, float[] @params)
        {
            TUGraphicsOGL.glLightfv(light, OpenGL.GL_POSITION, @params);
        }

        /// <summary>
        /// Shared magnification applied by drawArraysf and drawArraysi to every vertex component; 1
        /// means no scaling.
        /// </summary>
        public static float s_fMag = 1;

        public static float setMag(float m)
        {
            // The previous value is returned so a caller can restore it after drawing.
            float fRet = TUGraphicsOGL.s_fMag;
            TUGraphicsOGL.s_fMag = m;
            return fRet;
        }

        public static void setPerspectiveView(double left, double right, double bottom, double top, double zNear, double zFar)
        {
            Module1.glMatrixMode(OpenGL.GL_PROJECTION);
            Module1.glLoadIdentity();
            Module1.glFrustum(left, right, bottom, top, zNear, zFar);
            Module1.glMatrixMode(OpenGL.GL_MODELVIEW);
            // Both the projection and modelview matrices are reset, and modelview is left as the
            // current matrix mode.
            Module1.glLoadIdentity();
        }

        public static void setParallelView(double left, double right, double bottom, double top, double zNear, double zFar)
        {
            Module1.glMatrixMode(OpenGL.GL_PROJECTION);
            Module1.glLoadIdentity();
            Module1.glOrtho(left, right, bottom, top, zNear, zFar);
            Module1.glMatrixMode(OpenGL.GL_MODELVIEW);
            Module1.glLoadIdentity();
        }

        /// <summary>
        /// Filter passed to TextureFilter by the textured fillRect; it starts as linear.
        /// </summary>
        public static float s_fTextureFilter = OpenGL.GL_LINEAR;

        public static void TextureFilter(float param)
        {
            // Affects the texture currently bound to GL_TEXTURE_2D, for both minification and
            // magnification.
            Module1.glTexParameterf(OpenGL.GL_TEXTURE_2D, OpenGL.GL_TEXTURE_MIN_FILTER, param);
            Module1.glTexParameterf(OpenGL.GL_TEXTURE_2D, OpenGL.GL_TEXTURE_MAG_FILTER, param);
        }

        unsafe public static byte[] copyData(System.Drawing.Bitmap bmp)
        {
            byte[] ba = null;
            BitmapData bd = null;
            // The loop body returns on its first pass.
            for (; ; )
            {
                Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
                // The lock converts to 32-bit ARGB whatever the bitmap's own format, so each pixel
                // is 4 bytes (blue, green, red, alpha in memory on little-endian systems) and
                // width*height*4 covers the whole image.
                bd = bmp.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite,
                  System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                IntPtr p = bd.Scan0;

                int len = bmp.Width * bmp.Height * 4;
                ba = new byte[len];
                System.Runtime.InteropServices.Marshal.Copy(p, ba, 0, len);

                bmp.UnlockBits(bd);

                return ba;
            }
        }

        public static float toFloat(uint src, int pos)
        {
            // pos selects a byte, from 0 for blue up to 3 for alpha in ARGB, scaled to 0..1; for
            // example, 0x80 gives 128/255, about 0.502.
            src >>= pos * 8;
            src &= 0xff;
            float f = (float)((double)src / 0xff);
            return f;
        }

        /// <summary>
        /// Writes red, green, blue and alpha into four floats at fp and returns fp, so it can be
        /// passed straight on, for example to setFogLinear.
        /// </summary>
        unsafe public static float* toFloatPtr(float* fp, uint argb)
        {
            *fp = TUGraphicsOGL.toFloat(argb, 2);
            *(fp + 1) = TUGraphicsOGL.toFloat(argb, 1);
            *(fp + 2) = TUGraphicsOGL.toFloat(argb, 0);
            *(fp + 3) = TUGraphicsOGL.toFloat(argb, 3);
            return fp;
        }

        unsafe public static uint toARGB(byte* ucp)
        {
            // Bytes are read as red, green, blue, alpha, so {0x11, 0x22, 0x33, 0x44} packs to
            // 0x44112233.
            uint ui = *(ucp + 2);
            ui |= (uint)*(ucp + 1) << 8;
            ui |= (uint)*ucp << 16;
            ui |= (uint)*(ucp + 3) << 24;
            return ui;
        }
    }
}
