/*
 * Collects triangles in flat buffers and turns them into a Group of Primitives, merging pairs of
 * triangles that form quads. Each triangle takes nine position floats, nine normal floats, six
 * texture-coordinate floats and four colour bytes, and the optional streams exist only when the
 * constructor asks for them. put appends triangles; createGroup then reads the buffers twice from
 * the start, once for lone triangles and once for quads, and each pass emits Primitives of up to
 * 255 faces. isQuad, count and the skip methods use the buffer positions as a shared cursor, so
 * all streams must advance in step.
 */
using nstu;
using nsj;
using System;

namespace dratanix
{
    #pragma warning disable 108

    public class TU3DBuf : nsj.Object
    {
        public nsj.FloatBuffer m_bv;
        public nsj.FloatBuffer m_bn; // or null
        public nsj.FloatBuffer m_bt; // or null
        public nsj.ByteBuffer  m_bc; // or null
        /// <summary>
        /// Built by getGroup on first use and then reused.
        /// </summary>
        public Group m_gr = null;

        /// <summary>
        /// size is the number of triangles each stream can hold; a zero flag leaves that stream
        /// null, and every reader checks for null.
        /// </summary>
        public TU3DBuf(int size, byte no, byte tc, byte co)
        {
            m_bv = nsj.FloatBuffer.allocate(size*3*3);
            if (no != 0){
                m_bn = nsj.FloatBuffer.allocate(size*3*3);
            }
            if (tc != 0){
                m_bt = nsj.FloatBuffer.allocate(size*3*2);
            }
            if (co != 0){
                m_bc = nsj.ByteBuffer.allocate(size*4);
            }
        }

        /// <summary>
        /// Walks m_bv from its current position to its limit, stepping 18 floats over each quad
        /// pair and 9 over each lone triangle, then restores the position with mark and reset. A
        /// non-zero quads returns the quad count, otherwise the triangle count.
        /// </summary>
        public int count(byte quads)
        {
            int ret;
            int t = 0;
            int q = 0;
            m_bv.mark();
            while (m_bv.hasRemaining() != 0){
                if (isQuad()!=0){
                    m_bv.position(m_bv.position()+3*3*2);
                    q++;
                }else{
                    m_bv.position(m_bv.position()+3*3);
                    t++;
                }
            }
            m_bv.reset();
            if (quads!=0){
                ret = q;
            }else{
                ret = t;
            }
            return ret;
        }

        /// <summary>
        /// Only the ma of the first call is used; later calls and later puts leave the cached group
        /// unchanged.
        /// </summary>
        public Group getGroup(float ma)
        {
            if (m_gr == null){
                m_gr = createGroup(ma);
            }
            return m_gr;
        }

        /// <summary>
        /// Two triangles at the cursor form a quad when the second's first vertex equals the
        /// first's third and its second equals the first's second, so they share the edge from v1
        /// to v2. Only positions are compared. With nine or fewer floats left there is no second
        /// triangle, so the answer is 0.
        /// </summary>
        public byte isQuad()
        {
            byte ret;
            if (m_bv.remaining()<=3*3){
                ret = 0;
            }else{
                int p = m_bv.position();
                if (m_bv.@get(p+0+3) != m_bv.@get(p+0+(3*4))){
                    ret = 0;
                }else if (m_bv.@get(p+1+3) != m_bv.@get(p+1+(3*4))){
                    ret = 0;
                }else if (m_bv.@get(p+2+3) != m_bv.@get(p+2+(3*4))){
                    ret = 0;
                }else if (m_bv.@get(p+0+6) != m_bv.@get(p+0+9)){
                    ret = 0;
                }else if (m_bv.@get(p+1+6) != m_bv.@get(p+1+9)){
                    ret = 0;
                }else if (m_bv.@get(p+2+6) != m_bv.@get(p+2+9)){
                    ret = 0;
                }else{
                    ret = 1;
                }
            }
            return ret;
        }

        /// <summary>
        /// Each pass rewinds every present stream to 0 because createPrimitive leaves the cursors
        /// where it stopped. A null from createPrimitive means no faces of that kind remain, and it
        /// ends the pass.
        /// </summary>
        public Group createGroup(float ma)
        {
            Group ret = null; 
            Primitive p = null; 

            ret = new Group();
            p = null;
            m_bv.position(0);
            if (m_bn != null){
                m_bn.position(0);
            }
            if (m_bt != null){
                m_bt.position(0);
            }
            if (m_bc != null){
                m_bc.position(0);
            }
            do{
                p = createPrimitive(ma, 0);
                if (p != null){
                    ret.addElement(p);
                }
            }while(p != null);
            m_bv.position(0);
            if (m_bn != null){
                m_bn.position(0);
            }
            if (m_bt != null){
                m_bt.position(0);
            }
            if (m_bc != null){
                m_bc.position(0);
            }
            do{
                p = createPrimitive(ma, 1);
                if (p != null){
                    ret.addElement(p);
                }
            }while(p != null);
            return ret;
        }

        public Primitive createPrimitive(float ma, byte quads)
        {
            Primitive ret = null; 
            int[] va = null; 
            int[] na = null; 
            int[] ta = null; 
            int co;
            int vc;
            int n;
            byte rev;

            int[] ca = null;
            // Counts faces of the wanted kind left from the cursor, capped at 255 per Primitive;
            // 600 triangles become Primitives of 255, 255 and 90.
            if (count(quads)<255){
                n = count(quads);
            }else{
                n = 255;
            }
            vc = n;
            if (vc == 0){
                ret = null;
            }else{
                // Attribute flags are OR-ed in only for the streams that exist.
                co = 0;
                if (m_bn != null){
                    co|=768;
                }
                if (m_bt != null){
                    co|=12288;
                }
                if (m_bc != null){
                    co|=2048;
                }
                // n is reused, first as vertices per face and then as the face index in the loop.
                n = 3;
                if (quads!=0){
                    n = 4;
                }
                ret = new Primitive(n, co, vc);
                va = ret.getVertexArray();
                na = ret.getNormalArray();
                ta = ret.getTextureCoordArray();
                ca = ret.getColorArray();
                for (n = 0; n < vc; ){
                    // A face of the other kind is skipped whole: while collecting triangles a quad
                    // pair of six vertices is skipped, and while collecting quads a single
                    // triangle of three.
                    if (isQuad() != quads){
                        if (quads == 0){
                            rev = 1;
                        }else{
                            rev = 0;
                        }
                        skipBuffer(rev);
                        continue;
                    }
                    // Quad vertex order is t1v0, t1v1, t2v2, t1v2. The first triangle fills slots
                    // 0, 1 and 3, the second triangle's two shared vertices are skipped, and its
                    // third vertex goes to slot 2. Normals and texture coordinates below use the
                    // same slot order.
                    if (quads!=0){
                        setVertex(va, n*12+0, ma);
                        setVertex(va, n*12+3, ma);
                        setVertex(va, n*12+9, ma);
                        skipVertex(3*2);
                        setVertex(va, n*12+6, ma);
                    }else{
                        setVertex(va, n*9+0, ma);
                        setVertex(va, n*9+3, ma);
                        setVertex(va, n*9+6, ma);
                    }
                    if (m_bn != null){
                        if (quads!=0){
                            setNormal(na, n*12+0);
                            setNormal(na, n*12+3);
                            setNormal(na, n*12+9);
                            skipNormal(3*2);
                            setNormal(na, n*12+6);
                        }else{
                            setNormal(na, n*9+0);
                            setNormal(na, n*9+3);
                            setNormal(na, n*9+6);
                        }
                    }
                    if (m_bt != null){
                        if (quads!=0){
                            setTexCoord(ta, n*8+0);
                            setTexCoord(ta, n*8+2);
                            setTexCoord(ta, n*8+6);
                            skipTexCoord(2*2);
                            setTexCoord(ta, n*8+4);
                        }else{
                            setTexCoord(ta, n*6+0);
                            setTexCoord(ta, n*6+2);
                            setTexCoord(ta, n*6+4);
                        }
                    }
                    if (m_bc != null){
                        // One colour per face, built little-endian from four bytes. Because
                        // setColor stores b, g, r, a, the result holds a in the top byte, then r,
                        // g and b. For a quad, the second triangle's colour bytes are skipped.
                        ca[n] = TUJLib.toUnsigned((sbyte)m_bc.@get())
                              | TUJLib.toUnsigned((sbyte)m_bc.@get())<<8
                              | TUJLib.toUnsigned((sbyte)m_bc.@get())<<16
                              | TUJLib.toUnsigned((sbyte)m_bc.@get())<<24;
                        if (quads!=0){
                            skipColor(4);
                        }
                    }
                    n++;
                }
            }
            return ret;
        }

        public void setNormal(int[] na, int idx)
        {
            int i;
            for (i=0; i<3; i++){
                // Components are scaled by 4096 and truncated to integers, then
                // Primitive.normalize is applied to the three.
                na[idx+i] = (int)(m_bn.@get()*4096.0);
            }
            Primitive.normalize(na, idx);
        }

        public void setTexCoord(int[] ta, int idx)
        {
            int i;
            for (i=0; i<2; i++){
                // Texture coordinates are truncated toward zero, so 3.9 becomes 3.
                ta[idx+i] = (int)m_bt.@get();
            }
        }

        public void setVertex(int[] va, int idx, float ma)
        {
            int i;
            for (i=0; i<3; i++){
                float f = (float)(m_bv.@get()*ma);
                // Scales by ma and rounds halves away from zero: 1.25 with ma 2 gives 3, and -1.25
                // gives -3.
                if (f<0){
                    va[idx+i] = (int)(f-0.5);
                }else{
                    va[idx+i] = (int)(f+0.5);
                }
            }
        }

        /// <summary>
        /// A non-zero quads skips a quad pair of six vertices, otherwise one triangle. Colours
        /// advance 4 bytes per triangle (n/3*4 gives 4 or 8), and every stream moves so the cursors
        /// stay aligned.
        /// </summary>
        public void skipBuffer(byte quads)
        {
            int n = 3;
            if (quads!=0){
                n = 6;
            }
            skipVertex(n*3);
            skipNormal(n*3);
            skipTexCoord(n*2);
            skipColor(n/3*4);
        }

        public void skipColor(int n)
        {
            if (m_bc != null){
                m_bc.position(m_bc.position()+n);
            }
        }

        public void skipNormal(int n)
        {
            if (m_bn != null){
                m_bn.position(m_bn.position()+n);
            }
        }

        public void skipTexCoord(int n)
        {
            if (m_bt != null){
                m_bt.position(m_bt.position()+n);
            }
        }

        public void skipVertex(int n)
        {
            m_bv.position(m_bv.position()+n);
        }

        /// <summary>
        /// Appends one triangle at each stream's cursor. ca, na and ta are written without checking
        /// that the stream exists, so pass null for any stream that was not allocated. Colours are
        /// stored as given. A non-zero rev stores positions, normals and texture coordinates in
        /// vertex order 1, 0, 2, which reverses the winding.
        /// </summary>
        public TU3DBuf put(float[] va, int vi, float[] na, int ni, float[] ta, int ti, sbyte[] ca, int ci, byte rev)
        {
            TU3DBuf ret;
            if (ca != null){
                m_bc.put(ca, ci, 4);
            }
            if (rev == 0){
                m_bv.put(va, vi, 3*3);
                if (na != null){
                    m_bn.put(na, ni, 3*3);
                }
                if (ta != null){
                    m_bt.put(ta, ti, 3*2);
                }
                ret = this;
            }else{
                m_bv.put(va, vi+3, 3);
                m_bv.put(va, vi, 3);
                m_bv.put(va, vi+6, 3);
                if (na != null){
                    m_bn.put(na, ni+3, 3);
                    m_bn.put(na, ni, 3);
                    m_bn.put(na, ni+6, 3);
                }
                if (ta != null){
                    m_bt.put(ta, ti+2, 2);
                    m_bt.put(ta, ti, 2);
                    m_bt.put(ta, ti+4, 2);
                }
                ret = this;
            }
            return ret;
        }

        /// <summary>
        /// Writes triangle n's colour at byte offset n*4 in b, g, r, a order without moving the
        /// cursor, so it can overwrite a colour already put.
        /// </summary>
        public void setColor(int n, int a, int r, int g, int b)
        {
            m_bc.put(n*4+0, (sbyte)b);
            m_bc.put(n*4+1, (sbyte)g);
            m_bc.put(n*4+2, (sbyte)r);
            m_bc.put(n*4+3, (sbyte)a);
        }
    }
}
