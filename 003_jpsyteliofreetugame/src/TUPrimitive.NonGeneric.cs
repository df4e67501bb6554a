/*
 * Builds vertex data for a drawable shape and draws it through TUGraphicsOGL. Vertices, per-vertex
 * colors, alpha bytes, texture coordinates and normals sit in parallel buffers. Add methods
 * append, set methods write at a vertex index and grow the buffer, and put methods overwrite
 * values already present. Alpha-only shapes get their colors in draw(x, y, ax, ay, argb), which
 * builds one color buffer per argb through createColor and caches it. The draw overloads wrap
 * draw() in a pushed, translated and scaled matrix.
 */
using System.Collections.Generic;

namespace jp.sytelio.free.tugame
{
    public class TUPrimitive
    {
        public TUBuffer m_tlVertex;
        public TUBuffer m_tlAlpha;
        public TUBuffer m_tlColor;
        public TUFloatBuffer m_tlTexColor;
        public TUFloatBuffer m_tlNormal;
        public bool m_bNormal;
        public bool m_bTexture;
        public int m_iGLMode;
        public int m_iGLSize;
        public float m_fLineWidth;
        /// <summary>
        /// Color buffers already built by createColor, keyed by the argb passed to draw.
        /// </summary>
        public Dictionary<uint, TUBuffer> m_dColor;
        public TUPrimitive(
            TUBuffer tub)
        {
            this.m_tlVertex = tub;
            this.m_dColor = new Dictionary<uint, TUBuffer>();
            // Starts with mode 0x0004, a vertex size of 2 and normals turned on. draw() passes the
            // mode and size through unchanged.
            this.m_iGLMode = 0x0004;
            this.m_iGLSize = 2;
            this.m_bNormal = true;
        }
        public void addAlpha(
            byte alpha,
            int count)
        {
            // Runs count times; a count of 0 or less adds nothing.
            while (--count >= 0)
                addAlpha(alpha);
        }
        public void addAlpha(
            byte alpha)
        {
            if (this.m_tlAlpha == null)
                this.m_tlAlpha = new TUByteBuffer();
            // Alpha bytes are stored one per vertex and later turned into colors by createColor.
            this.m_tlAlpha.add(alpha);
        }
        public void addColor(
            uint argb,
            int count)
        {
            while (--count >= 0)
                addColor(argb);
        }
        public void addColor(
            uint argb)
        {
            if (this.m_tlColor == null)
                this.m_tlColor = new TUFloatBuffer();
            // Colors go in as four floats, taken from bytes 2, 1, 0 and then 3: 0xFF336699 stores
            // 0.2, 0.4, 0.6, 1.0.
            this.m_tlColor.add(TULib.toFloat(argb, 2));
            this.m_tlColor.add(TULib.toFloat(argb, 1));
            this.m_tlColor.add(TULib.toFloat(argb, 0));
            this.m_tlColor.add(TULib.toFloat(argb, 3));
        }
        public void addTexColor(
            short clr,
            int count)
        {
            while (--count >= 0)
                addTexColor(clr);
        }
        public void addTexColor(
            short clr)
        {
            if (this.m_tlTexColor == null)
                this.m_tlTexColor = new TUFloatBuffer();
            // Each texture color becomes two floats: the x and y values that TUGraphicsOGL derives
            // from clr.
            this.m_tlTexColor.add(TUGraphicsOGL.getTexColorX(clr));
            this.m_tlTexColor.add(TUGraphicsOGL.getTexColorY(clr));
        }
        public void addLine(
            float x0,
            float y0,
            float x1,
            float y1,
            uint argb)
        {
            this.addVertexColor(x0, y0, argb);
            this.addVertexColor(x1, y1, argb);
        }
        public void addLine(
            float x0,
            float y0,
            float x1,
            float y1)
        {
            this.addVertex(x0, y0);
            this.addVertex(x1, y1);
        }
        public void addMesh(
            int x,
            int y,
            float z,
            float width,
            float height,
            int mx,
            int my)
        {
            // (x, y) picks a block of mx by my cells: x 1 with mx 2 covers cell columns 2 and 3.
            for (int i = 0; i < my; ++i)
                for (int j = 0; j < mx; ++j)
                    addRectwh(x * mx + j, y * my + i, z, width, height);
        }
        public void addRect(
            float x0,
            float y0,
            float z0,
            float x1,
            float y1,
            float z1)
        {
            // The two corners not passed in get the mean z: z0 0 and z1 2 put z 1 at (x0, y1) and
            // (x1, y0). The six 3-float vertices form two triangles sharing the x0y0 to x1y1
            // diagonal, and putRectZ relies on this vertex order.
            float av = (float)((z0 + z1) / 2.0);
            this.addVertex(x0, y0, z0);
            this.addVertex(x1, y1, z1);
            this.addVertex(x0, y1, av);

            this.addVertex(x0, y0, z0);
            this.addVertex(x1, y0, av);
            this.addVertex(x1, y1, z1);
        }
        public void addRectwh(
            int x,
            int y,
            float z,
            float width,
            float height)
        {
            // Cell (x, y) spans x*width to (x+1)*width, so cell 2 with width 10 covers 20 to 30.
            this.addRect(
                x * width,
                y * height,
                z,
                (x + 1) * width,
                (y + 1) * height,
                z);
        }
        public void addTriangle2(
            float x0,
            float y0,
            float x1,
            float y1)
        {
            // Two triangles of three 2-float vertices meet along the x0y1 to x1y0 diagonal.
            this.addVertex(x0, y0);
            this.addVertex(x0, y1);
            this.addVertex(x1, y0);

            this.addVertex(x1, y0);
            this.addVertex(x0, y1);
            this.addVertex(x1, y1);
        }
        public void addTriangle2wh(
            int x,
            int y,
            float width,
            float height)
        {
            this.addTriangle2(
                x * width,
                y * height,
                (x + 1) * width,
                (y + 1) * height);
        }
        public void addVertex(
            float x,
            float y,
            float z)
        {
            this.m_tlVertex.add(x);
            this.m_tlVertex.add(y);
            this.m_tlVertex.add(z);
        }
        public void addVertex(
            float x,
            float y)
        {
            this.m_tlVertex.add(x);
            this.m_tlVertex.add(y);
        }
        public void addVertexColor(
            float x,
            float y,
            uint argb)
        {
            this.addVertex(x, y);
            this.addColor(argb);
        }
        public void BufferData()
        {
            // Each buffer is uploaded while bound to target 0x8892 and then unbound by binding 0.
            // Colors and alpha are not uploaded here.
            this.m_tlVertex.BufferData(0x8892);
            TUOGLBase.BindBuffer(0x8892u, 0u);
            if (m_tlNormal != null)
            {
                this.m_tlNormal.BufferData(0x8892);
                TUOGLBase.BindBuffer(0x8892u, 0u);
            }
            if (m_tlTexColor != null)
            {
                this.m_tlTexColor.BufferData(0x8892);
                TUOGLBase.BindBuffer(0x8892u, 0u);
            }
        }
        public void createColor(
            uint argb)
        {
            if (this.m_tlAlpha == null)
                return;
            // Without alpha data, m_tlColor is left as it is. Otherwise a new buffer sized for
            // four floats per alpha byte replaces m_tlColor, so any buffer already cached in
            // m_dColor stays intact.
            int i = this.m_tlAlpha.limit();
            this.m_tlColor = new TUFloatBuffer(i * 4, true);
            uint val2 = (uint)TULib.toBytei(argb, 3);
            uint val1 = argb & 0xFFFFFF;
            for (int j = 0; j < i; ++j)
            {
                // Each vertex alpha is scaled by the argb alpha: alpha 255 with argb 0x80FF0000
                // gives 255*128/255 = 128, so the color is 0x80FF0000.
                uint col = (uint)(((byte)m_tlAlpha.get(j)) * val2 / 255) << 24 | val1;
                addColor(col);
            }
        }
        public static TUPrimitive createFromImage(
            byte[,] data,
            byte border,
            float width,
            float height,
            uint argb)
        {
            TUPrimitive tup = null;
            tup = new TUPrimitive(new TUFloatBuffer());
            uint val2 = (uint)TULib.toBytei(argb, 3);
            uint val1 = argb & 0xFFFFFF;
            for (int i = 0; i < data.GetLength(0); ++i)
                for (int j = 0; j < data.GetLength(1); ++j)
                {
                    uint col = data[i, j];
                    // Only pixels above border produce geometry, six vertices each; row i becomes
                    // y and column j becomes x.
                    if (col <= border)
                        continue;
                    tup.addTriangle2wh(j, i, width, height);
                    // A zero argb alpha stores the pixel value as alpha for a later createColor.
                    // Otherwise the color is fixed now, e.g. pixel 200 with 0xFF00FF00 gives
                    // 0xC800FF00.
                    if (val2 == 0)
                        tup.addAlpha((byte)col, 6);
                    else
                        tup.addColor(val1 | ((col * val2 / 255) << 24), 6);
                }
            return tup;
        }
        public static TUPrimitive createFromImage(
            byte[,] data,
            byte border,
            float width,
            float height)
        {
            // Passing 0 selects the alpha path, so colors come later from draw(x, y, ax, ay,
            // argb).
            TUPrimitive tup = createFromImage(data, border,
                width, height, 0);
            return tup;
        }
        public void createNormal(
            int idx)
        {
            // Each triangle of three 3-float vertices takes 9 floats. The copy and subtract leave
            // v1 - v0 at j+3 and v2 - v1 at j+6. Their cross product, normalized, is written at j
            // and copied to j+3 and j+6, so all three vertices share one normal.
            int j = idx * 9;
            m_tlNormal.set(j + 3, m_tlVertex, j + 3, 6);
            m_tlNormal.sub(j + 3, m_tlVertex, j, 6);
            m_tlNormal.cross(j, j + 3);
            m_tlNormal.normalize(j);
            m_tlNormal.put(j + 3, j, 3);
            m_tlNormal.put(j + 6, j, 3);
        }
        public void createNormal()
        {
            // Only whole triangles are processed: 40 floats give 4 triangles, and the last 4
            // floats get no normal.
            int j = m_tlVertex.limit();
            if (m_tlNormal == null)
                m_tlNormal = new TUFloatBuffer(j);
            for (int i = 0; i < j / 9; ++i)
                createNormal(i);
        }
        public void draw(
            float x,
            float y,
            float ax,
            float ay,
            uint argb)
        {
            Module1.glPushMatrix();
            Module1.glTranslatef(x, y, 0);
            Module1.glScalef(ax, ay, 1);
            // The first draw with an argb builds and caches its colors. Later draws with it reuse
            // the cached buffer, even if the alpha data has changed since.
            if (!this.m_dColor.ContainsKey(argb))
            {
                createColor(argb);
                m_dColor.Add(argb, m_tlColor);
            }
            m_tlColor = m_dColor[argb];
            draw();
            Module1.glPopMatrix();
        }
        public void draw(
            float x,
            float y,
            float ax,
            float ay)
        {
            Module1.glPushMatrix();
            Module1.glTranslatef(x, y, 0);
            Module1.glScalef(ax, ay, 1);
            draw();
            Module1.glPopMatrix();
        }
        public void draw(
            float x,
            float y)
        {
            Module1.glPushMatrix();
            Module1.glTranslatef(x, y, 0);
            draw();
            Module1.glPopMatrix();
        }
        public void draw()
        {
            TUFloatBuffer tfb2 = null;
            TUFloatBuffer tfb = null;
            // A width of 0 leaves the current line width unchanged.
            if (this.m_fLineWidth != 0)
                Module1.glLineWidth(m_fLineWidth);
            tfb = null;
            // Texture data decides the path. Normals are passed only with m_bNormal, texture
            // coordinates only with m_bTexture, and colors are not passed.
            if (m_tlTexColor != null)
            {
                if (m_bNormal)
                    tfb = m_tlNormal;
                tfb2 = null;
                if (m_bTexture)
                    tfb2 = m_tlTexColor;
                TUGraphicsOGL.drawArraysfTexture(
                    (uint)this.m_iGLMode,
                    m_iGLSize,
                    m_tlVertex,
                    tfb,
                    tfb2);
                return;
            }

            // Normals take effect only when enabled and already built by createNormal; otherwise
            // the plain path draws vertices with colors.
            if (this.m_bNormal && m_tlNormal != null)
            {
                TUGraphicsOGL.drawArraysfColorMaterial(
                        (uint)this.m_iGLMode,
                        this.m_iGLSize,
                        m_tlVertex,
                        m_tlNormal,
                        m_tlColor);
                return;
            }

            else
            {
                TUGraphicsOGL.drawArrays(
                        (uint)this.m_iGLMode,
                        this.m_iGLSize,
                        m_tlVertex,
                        m_tlColor);
                return;
            }
        }
        public void putRectZ(
            int idx,
            float x0y0,
            float x1y0,
            float x0y1,
            float x1y1)
        {
            // Rect idx starts at float idx*18, six 3-float vertices, with z at offset 2 of each in
            // the order addRect writes. put does not grow the buffer, so the rect must already
            // exist.
            idx = idx * 6 * 3;
            this.m_tlVertex.put(idx + 2, x0y0);
            this.m_tlVertex.put(idx + 5, x1y1);
            this.m_tlVertex.put(idx + 8, x0y1);

            this.m_tlVertex.put(idx + 11, x0y0);
            this.m_tlVertex.put(idx + 14, x1y0);
            this.m_tlVertex.put(idx + 17, x1y1);
        }
        public void setColor(
            int idx,
            uint argb,
            int count)
        {
            while (count-- > 0)
            {
                int idx1 = idx;
                this.setColor(idx1, argb);
                ++idx;
            }
        }
        public void setColor(
            int idx,
            uint argb)
        {
            if (this.m_tlColor == null)
                this.m_tlColor = new TUFloatBuffer();
            // Vertex idx owns floats idx*4 to idx*4+3, and set grows the buffer so gaps can be
            // filled later.
            this.m_tlColor.set(idx * 4, TULib.toFloat(argb, 2));
            this.m_tlColor.set(idx * 4 + 1, TULib.toFloat(argb, 1));
            this.m_tlColor.set(idx * 4 + 2, TULib.toFloat(argb, 0));
            this.m_tlColor.set(idx * 4 + 3, TULib.toFloat(argb, 3));
        }
        public void setTexColor(
            int idx,
            short clr,
            int count)
        {
            while (count-- > 0)
            {
                int idx1 = idx;
                this.setTexColor(idx1, clr);
                ++idx;
            }
        }
        public void setTexColor(
            int idx,
            short clr)
        {
            if (this.m_tlTexColor == null)
                this.m_tlTexColor = new TUFloatBuffer();
            // Vertex idx owns texture floats idx*2 and idx*2+1.
            this.m_tlTexColor.set(
                idx * 2,
                TUGraphicsOGL.getTexColorX(clr));
            this.m_tlTexColor.set(
                idx * 2 + 1,
                TUGraphicsOGL.getTexColorY(clr));
        }
        public void setLine(
            int idx,
            float x0,
            float y0,
            float x1,
            float y1,
            uint argb)
        {
            // Line idx uses vertices idx*2 and idx*2+1.
            this.setVertex(idx * 2, x0, y0, argb);
            this.setVertex(idx * 2 + 1, x1, y1, argb);
        }
        public void setLineRect(
            int idx,
            float x,
            float y,
            float width,
            float height,
            uint argb)
        {
            float wx = (float)(x + width);
            float hx = (float)(y + height);
            // Rect idx uses lines idx*4 to idx*4+3. The top and bottom lines run half a line width
            // past each side, and the side lines run half a width past the top and bottom. With
            // line width 2, x 10 and width 20, the top line runs from 9 to 31.
            float half_w = (float)(this.m_fLineWidth / 2.0);
            this.setLine(
                idx * 4,
                (float)(x - half_w),
                y,
                (float)(wx + half_w),
                y,
                argb);
            this.setLine(
                idx * 4 + 1,
                x,
                (float)(y - half_w),
                x,
                (float)(hx + half_w),
                argb);
            this.setLine(
                idx * 4 + 2,
                wx,
                (float)(y - half_w),
                wx,
                (float)(hx + half_w),
                argb);
            this.setLine(
                idx * 4 + 3,
                (float)(x - half_w),
                hx,
                (float)(wx + half_w),
                hx,
                argb);
        }
        public void setVertex(
            int idx,
            float x,
            float y,
            uint argb)
        {
            this.setVertex(idx, x, y);
            this.setColor(idx, argb);
        }
        public void setVertex(
            int idx,
            float x,
            float y)
        {
            // Vertices here are two floats each, matching shapes built with the two-coordinate add
            // methods.
            this.m_tlVertex.set(idx * 2, x);
            this.m_tlVertex.set(idx * 2 + 1, y);
        }
    }
}
