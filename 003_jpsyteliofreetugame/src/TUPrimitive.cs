/*
 * Builds 2D triangle meshes, for example from greyscale images through createFromImage, and draws
 * them with per-vertex colours through TUGraphicsOGL. Vertices are kept as flat x,y pairs.
 * Alongside them the class may keep one alpha byte per vertex and a colour list of four bytes per
 * vertex, which createColor and setColor rebuild from the alphas for a chosen tint. The tinted
 * draw overload caches one colour list per ARGB value in m_dColor and swaps it in. Drawing happens
 * only when T is float.
 */
using System.Collections.Generic;

namespace jp.sytelio.free.tugame
{
    public class TUPrimitive<T>
    {
        List<T> m_tlVertex;
        
        /// <summary>
        /// One byte per vertex, created on the first addAlpha call; stays null when colours were
        /// given directly.
        /// </summary>
        List<byte> m_tlAlpha;
        /// <summary>
        /// Red, green, blue and alpha bytes for each vertex, in the order addColor writes them.
        /// </summary>
        List<byte> m_tlColor;

        bool m_bDicColor;
        Dictionary<uint, List<byte>> m_dColor;

        public TUPrimitive()
        {
            m_tlVertex = new List<T>();
            m_dColor = new Dictionary<uint, List<byte>>();
        }

        public void addAlpha(byte alpha)
        {
            if (m_tlAlpha == null)
            {
                m_tlAlpha = new List<byte>();
            }
            m_tlAlpha.Add(alpha);
        }

        public void addColor(uint argb)
        {
            if (m_tlColor == null)
            {
                m_tlColor = new List<byte>();
            }
            m_tlColor.Add((byte)((argb >> 16) & 0xff));
            m_tlColor.Add((byte)((argb >> 8) & 0xff));
            m_tlColor.Add((byte)(argb & 0xff));
            m_tlColor.Add((byte)(argb >> 24));
        }

        public void addTriangle2wh(int x, int y, T width, T height)
        {
            // Only float is handled, and for any other T no vertices are added. A zero width or
            // height becomes 1, so cell x=3 with width 2 spans 6 to 8, and with width 0 spans 3 to
            // 4.
            if (width.GetType() == typeof(float))
            {
                float fWidth = (float)((object)width), fHeight = (float)((object)height);
                if (fWidth == 0)
                {
                    fWidth = 1;
                }
                if (fHeight == 0)
                {
                    fHeight = 1;
                }
                this.addTriangle2((T)((object)((float)x * fWidth)), (T)((object)((float)y * fHeight)), (T)((object)((float)(x + 1) * fWidth)), (T)((object)((float)(y + 1) * fHeight)));
            }
        }

        public void addTriangle2(T x0, T y0, T x1, T y1)
        {
            // Six vertices make two triangles that share the diagonal from x0,y1 to x1,y0.
            this.addVertex(x0, y0);
            this.addVertex(x0, y1);
            this.addVertex(x1, y0);
            this.addVertex(x1, y0);
            this.addVertex(x0, y1);
            this.addVertex(x1, y1);
        }

        public void addVertex(T x, T y)
        {
            this.m_tlVertex.Add(x);
            this.m_tlVertex.Add(y);
        }

        public static TUPrimitive<T> createFromImage(byte[,] data, byte border)
        {
            T width = default(T), height = default(T);
            return TUPrimitive<T>.createFromImage(data, border, width, height);
        }

        public static TUPrimitive<T> createFromImage(byte[,] data, byte border, T width, T height)
        {
            // The short overloads pass default(T) sizes, which addTriangle2wh turns into 1 for
            // float, and argb 0, which selects the alpha path.
            return TUPrimitive<T>.createFromImage(data, border, width, height, 0);
        }

        public static TUPrimitive<T> createFromImage(byte[,] data, byte border, T width, T height, uint argb)
        {
            TUPrimitive<T> ptri = null;
            ptri = new TUPrimitive<T>();
            ptri.m_bDicColor = true;
            int x;
            for (int y = 0; y < data.GetLength(0); y++)
            {
                for (x = 0; x < data.GetLength(1); x++)
                {
                    uint di = data[y, x];
                    if (di > border)
                    {
                        ptri.addTriangle2wh(x, y, width, height);
                        for (int v = 0; v < 6; v++)
                        {
                            // With argb alpha 0, the pixel value itself is stored as alpha and no
                            // colour list exists until a tint is applied. Otherwise the alpha is
                            // scaled: argb 0x80FF0000 with a pixel of 128 gives 128*128/255 = 64.
                            // Each of the cell's six vertices gets the same entry.
                            uint a = argb >> 24, rgb = argb & 0xffffff;
                            if (a == 0)
                            {
                                ptri.addAlpha((byte)di);
                            }
                            else
                            {
                                ptri.addColor(rgb | (a * di / 0xff) << 24);
                            }
                        }
                    }
                }
            }
            return ptri;
        }

        public void draw()
        {
            if (this.m_tlVertex.Count == 0)
            {
                return;
            }
            byte[] ba = null;
            if (this.m_tlColor != null)
            {
                ba = this.m_tlColor.ToArray();
            }
            // Two components per vertex; with no colour list, null is passed.
            TUGraphicsOGL.drawArrays(0x0004, 2, this.m_tlVertex.ToArray(), ba);
        }

        public void draw(float x, float y)
        {
            Module1.glPushMatrix();
            Module1.glTranslatef(x, y, 0);

            this.draw();

            Module1.glPopMatrix();
        }

        public void draw(float x, float y, float ax, float ay)
        {
            Module1.glPushMatrix();
            Module1.glTranslatef(x, y, 0.0f);
            Module1.glScalef(ax, ay, 1);

            this.draw();

            Module1.glPopMatrix();
        }

        public void draw(float x, float y, float ax, float ay, uint argb)
        {
            Module1.glPushMatrix();
            Module1.glTranslatef(x, y, 0.0f);
            Module1.glScalef(ax, ay, 1);

            // The colour list for each tint is built once from the alphas and reused on later
            // draws with the same value. Without alphas, createColor keeps the current list, and
            // that list is what gets cached.
            if (this.m_dColor.ContainsKey(argb) == false)
            {
                this.createColor(argb);
                this.m_dColor.Add(argb, this.m_tlColor);
            }
            this.m_tlColor = this.m_dColor[argb];

            this.draw();

            Module1.glPopMatrix();
        }

        public List<T> getVertex()
        {
            return this.m_tlVertex;
        }

        public void createColor(uint argb)
        {
            if (this.m_tlAlpha == null)
            {
                return;
            }
            // Cleared so addColor starts a fresh list instead of appending to one that may be
            // cached. Alpha 0x80 with argb 0xFF00FF00 gives 0x80*255/255 = 0x80, so the colour is
            // 0x8000FF00.
            this.m_tlColor = null;
            uint ai = argb >> 24, rgb = argb & 0xffffff;
            for (int i = 0; i < this.m_tlAlpha.Count; i++)
            {
                uint color = this.m_tlAlpha[i] * ai / 0xff << 24 | rgb;
                this.addColor(color);
            }
        }

        /// <summary>
        /// Updates colours in place when they already exist; a list cached for a tint is copied first.
        /// </summary>
        public void setColor(uint argb)
        {
            if (this.m_tlAlpha == null)
            {
                return;
            }
            if (this.m_tlColor == null)
            {
                this.createColor(argb);
            }
            else
            {
                if (this.m_dColor.ContainsValue(this.m_tlColor))
                {
                    this.m_tlColor = new List<byte>(this.m_tlColor);
                }
                uint ai = argb >> 24, rgb = argb & 0xffffff;
                for (int i = 0; i < this.m_tlAlpha.Count; i++)
                {
                    uint color = this.m_tlAlpha[i] * ai / 0xff << 24 | rgb;
                    this.setColor(i, color);
                }
            }
        }

        public void setColor(int idx, uint argb)
        {
            // idx is a vertex index, and each vertex owns four bytes, so vertex 2 starts at byte
            // 8.
            idx = idx * 4;
            this.m_tlColor[idx] = (byte)((argb >> 16) & 0xff);
            idx += 1;
            this.m_tlColor[idx] = (byte)((argb >> 8) & 0xff);
            idx += 1;
            this.m_tlColor[idx] = (byte)(argb & 0xff);
            idx += 1;
            this.m_tlColor[idx] = (byte)(argb >> 24);
        }

        public void setVertex(List<T> tl)
        {
            // The given list is kept by reference, and getVertex returns that same live list.
            this.m_tlVertex = tl;
        }
    }
}
