/*
 * Collects geometry from TU3D objects into flat and per-color arrays, then builds a GroupEx from
 * them once and renders it at a stored offset. The addElement overloads choose between an explicit
 * ARGB color path, a texture path and a per-element color path. Each path appends vertex, color,
 * texture and normal data through the addVertex, addColor, addNormal and addTextureCoord helpers.
 * getGroup turns each array pair that is not null into PrimitiveEx objects through the
 * addPrimitive methods and addGroupPrimitive, and caches the result in m_gr. start clears that
 * cache and frees the display list, so data added after getGroup shows only after start runs
 * again.
 */
using System;
using dratanix;
using nstu;
using JObject = nsj.Object;
using JSystem = nsj.System;
using TUTexture = jp.sytelio.free.tugame.TUTexture;
internal class TU3DGroup : JObject, IDisposable {

    /// <summary>
    /// Built lazily by getGroup and reset to null by start; addGroupPrimitive adds to it, so it
    /// must be non-null when that method runs.
    /// </summary>
    public GroupEx m_gr;
    public float m_tx;
    public float m_ty;
    public float m_tz;
    public TUTexture m_tex;
    /// <summary>
    /// m_lv and m_lc receive two-vertex data from addElementC and become the type 2 batch in
    /// getGroup.
    /// </summary>
    public float[] m_lv;
    public int[] m_lc;
    /// <summary>
    /// Fields starting m_t get type 3 data and those starting m_q get type 4 data, which is 9 or 12
    /// floats per element. In these jagged lists, slot i belongs to entry i of the matching color
    /// list (m_tavv with m_tavc, m_tapv with m_tapc, m_tanv with m_tanc), and addPrimitiveA relies
    /// on that pairing.
    /// </summary>
    public float[][] m_tavv;
    public float[][] m_tapv;
    public float[][] m_tanv;
    public int[] m_tavc;
    public int[] m_tapc;
    public int[] m_tanc;
    public int[][] m_tavn;
    /// <summary>
    /// These flat arrays carry one color per element and are filled by addElementC.
    /// </summary>
    public float[] m_tcvv;
    public float[] m_tcpv;
    public float[] m_tcnv;
    public int[] m_tcvc;
    public int[] m_tcpc;
    public int[] m_tcnc;
    public int[] m_tcvn;
    /// <summary>
    /// These flat arrays carry texture coordinates instead of colors and are filled by addElementT.
    /// </summary>
    public float[] m_ttvv;
    public float[] m_ttpv;
    public float[] m_ttnv;
    public int[] m_ttvt;
    public int[] m_ttpt;
    public int[] m_ttnt;
    public int[] m_ttvn;
    public float[][] m_qavv;
    public float[][] m_qapv;
    public float[][] m_qanv;
    public int[] m_qavc;
    public int[] m_qapc;
    public int[] m_qanc;
    public int[][] m_qavn;
    public float[] m_qcvv;
    public float[] m_qcpv;
    public float[] m_qcnv;
    public int[] m_qcvc;
    public int[] m_qcpc;
    public int[] m_qcnc;
    public int[] m_qcvn;
    public float[] m_qtvv;
    public float[] m_qtpv;
    public float[] m_qtnv;
    public int[] m_qtvt;
    public int[] m_qtpt;
    public int[] m_qtnt;
    public int[] m_qtvn;
    /// <summary>
    /// Display-list id, where 0 means none.
    /// </summary>
    public uint m_uiDList;
    /// <summary>
    /// Copies only the texture and the translation; the geometry arrays of o are not taken.
    /// </summary>
    public TU3DGroup(TU3DGroup o) {
        m_tex = o.m_tex;
        start(o.m_tx, o.m_ty, o.m_tz);
    }

    public TU3DGroup(float x, float y, float z, TUTexture tex) {
        m_tex = tex;
        start(x, y, z);
    }

    /// <summary>
    /// m_tex stays null here, and addGroupPrimitive passes it to setTexture for textured data.
    /// </summary>
    public TU3DGroup(float x, float y, float z) {
        start(x, y, z);
    }

    private void releaseOnDispose() {
        deleteDList();
    }

    private void releaseOnFinalize() {
        deleteDList();
    }

    /// <summary>
    /// Zeroing the id after the delete makes a second call a no-op.
    /// </summary>
    public void deleteDList() {
        if (m_uiDList != 0u) {
            TUOGL._glDeleteLists((int)m_uiDList);
            m_uiDList = 0u;
        }
    }

    /// <summary>
    /// Does not clear the geometry arrays, so the next getGroup rebuilds from everything added so
    /// far.
    /// </summary>
    public void start(float x, float y, float z) {
        m_gr = null;
        m_tx = x;
        m_ty = y;
        m_tz = z;
        deleteDList();
    }

    /// <summary>
    /// Appends each of o's arrays to this group's matching array. m_gr is left as is, so a group
    /// that is already built does not show the merged data until start clears it.
    /// </summary>
    public void add(TU3DGroup o) {
        m_lv = TUJLib.arrayadd(m_lv, o.m_lv);
        m_lc = TUJLib.arrayadd(m_lc, o.m_lc);
        m_tavv = TUJLib.jagadd(m_tavv, o.m_tavv);
        m_tapv = TUJLib.jagadd(m_tapv, o.m_tapv);
        m_tanv = TUJLib.jagadd(m_tanv, o.m_tanv);
        m_tavc = TUJLib.arrayadd(m_tavc, o.m_tavc);
        m_tapc = TUJLib.arrayadd(m_tapc, o.m_tapc);
        m_tanc = TUJLib.arrayadd(m_tanc, o.m_tanc);
        m_tavn = TUJLib.jagadd(m_tavn, o.m_tavn);
        m_tcvv = TUJLib.arrayadd(m_tcvv, o.m_tcvv);
        m_tcpv = TUJLib.arrayadd(m_tcpv, o.m_tcpv);
        m_tcnv = TUJLib.arrayadd(m_tcnv, o.m_tcnv);
        m_tcvc = TUJLib.arrayadd(m_tcvc, o.m_tcvc);
        m_tcpc = TUJLib.arrayadd(m_tcpc, o.m_tcpc);
        m_tcnc = TUJLib.arrayadd(m_tcnc, o.m_tcnc);
        m_tcvn = TUJLib.arrayadd(m_tcvn, o.m_tcvn);
        m_ttvv = TUJLib.arrayadd(m_ttvv, o.m_ttvv);
        m_ttpv = TUJLib.arrayadd(m_ttpv, o.m_ttpv);
        m_ttnv = TUJLib.arrayadd(m_ttnv, o.m_ttnv);
        m_ttvt = TUJLib.arrayadd(m_ttvt, o.m_ttvt);
        m_ttpt = TUJLib.arrayadd(m_ttpt, o.m_ttpt);
        m_ttnt = TUJLib.arrayadd(m_ttnt, o.m_ttnt);
        m_ttvn = TUJLib.arrayadd(m_ttvn, o.m_ttvn);
        m_qavv = TUJLib.jagadd(m_qavv, o.m_qavv);
        m_qapv = TUJLib.jagadd(m_qapv, o.m_qapv);
        m_qanv = TUJLib.jagadd(m_qanv, o.m_qanv);
        m_qavc = TUJLib.arrayadd(m_qavc, o.m_qavc);
        m_qapc = TUJLib.arrayadd(m_qapc, o.m_qapc);
        m_qanc = TUJLib.arrayadd(m_qanc, o.m_qanc);
        m_qavn = TUJLib.jagadd(m_qavn, o.m_qavn);
        m_qcvv = TUJLib.arrayadd(m_qcvv, o.m_qcvv);
        m_qcpv = TUJLib.arrayadd(m_qcpv, o.m_qcpv);
        m_qcnv = TUJLib.arrayadd(m_qcnv, o.m_qcnv);
        m_qcvc = TUJLib.arrayadd(m_qcvc, o.m_qcvc);
        m_qcpc = TUJLib.arrayadd(m_qcpc, o.m_qcpc);
        m_qcnc = TUJLib.arrayadd(m_qcnc, o.m_qcnc);
        m_qcvn = TUJLib.arrayadd(m_qcvn, o.m_qcvn);
        m_qtvv = TUJLib.arrayadd(m_qtvv, o.m_qtvv);
        m_qtpv = TUJLib.arrayadd(m_qtpv, o.m_qtpv);
        m_qtnv = TUJLib.arrayadd(m_qtnv, o.m_qtnv);
        m_qtvt = TUJLib.arrayadd(m_qtvt, o.m_qtvt);
        m_qtpt = TUJLib.arrayadd(m_qtpt, o.m_qtpt);
        m_qtnt = TUJLib.arrayadd(m_qtnt, o.m_qtnt);
        m_qtvn = TUJLib.arrayadd(m_qtvn, o.m_qtvn);
    }

    /// <summary>
    /// Adds argb only if it is absent, so this method never adds a duplicate; a null list becomes a
    /// new one-element array.
    /// </summary>
    public int[] addColor(int[] a, int argb) {
        int i;
        int[] result;
        if (a == null) {
            a = new int[1];
            a[0] = argb;
            result = a;
        } else {
            for (i = a.Length - 1; i >= 0; i--) {
                if (a[i] == argb) {
                    return a;
                }
            }
            result = TUJLib.aht(a, argb);
        }
        return result;
    }

    /// <summary>
    /// Any non-zero argb takes addElementA, even with a zero alpha byte. An argb of 0 falls back to
    /// addElementT when t3.isTexture() is non-zero, and otherwise to addElementC. A fully zero
    /// color therefore cannot be chosen as an explicit color.
    /// </summary>
    public void addElement(TU3D t3, Byte nor, double z, double y, double x, double ha, double za, double sx, double sz, int argb) {
        if (argb != 0) {
            addElementA(t3, nor, z, y, x, ha, za, sx, sz, argb);
        } else if (t3.isTexture() != 0) {
            addElementT(t3, nor, z, y, x, ha, za, sx, sz);
        } else {
            addElementC(t3, nor, z, y, x, ha, za, sx, sz);
        }
    }

    public void addElement(TU3D t3, Byte nor, double z, double y, double x, double ha, double za, double sx, double sz) {
        addElement(t3, nor, z, y, x, ha, za, sx, sz, 0);
    }

    public void addElement(TU3D t3, Byte nor, double z, double y, double x, double ha, double za, double sx) {
        addElement(t3, nor, z, y, x, ha, za, sx, 1d);
    }

    /// <summary>
    /// za defaults to 0 and sx and sz to 1; the shorter overloads all end with argb 0, so they
    /// never take the explicit-color path.
    /// </summary>
    public void addElement(TU3D t3, Byte nor, double z, double y, double x, double ha) {
        addElement(t3, nor, z, y, x, ha, 0d, 1d, 1d);
    }

    /// <summary>
    /// v only tests whether t3 has data for that type and nor code, and addVertexJagf asks t3 for
    /// the same array again. With nor set, codes -2 and -1 feed the lists that getGroup builds with
    /// params 0x300 and 0x200. With nor clear, code -3 feeds the param 0 lists, and code 0 always
    /// does.
    /// </summary>
    public void addElementA(TU3D t3, Byte nor, double z, double y, double x, double ha, double za, double sx, double sz, int argb) {
        float[] v = null;
        int i;
        int pos1;
        int pos2;
        int w;
        int pos5;
        int pos4;
        if (nor != 0) {
            v = t3.getVertexArrayf(3, -2, z, y, x, ha, za, sx, sz);
            if (v != null) {
                // Adding the color first and looking it up second keeps the slot index in step
                // with the color list.
                m_tavc = addColor(m_tavc, argb);
                pos1 = getColorIndex(m_tavc, argb);
                m_tavv = addVertexJagf(3, m_tavv, pos1, t3, -2, z, y, x, ha, za, sx, sz);
                // Only the -2 data gets normals, which matches the 0x300 param that getGroup gives
                // m_tavv.
                m_tavn = addNormalVJag(3, m_tavn, pos1, t3, ha);
            }
            v = t3.getVertexArrayf(3, -1, z, y, x, ha, za, sx, sz);
            if (v != null) {
                m_tapc = addColor(m_tapc, argb);
                int pos3 = getColorIndex(m_tapc, argb);
                m_tapv = addVertexJagf(3, m_tapv, pos3, t3, -1, z, y, x, ha, za, sx, sz);
            }
            v = t3.getVertexArrayf(4, -2, z, y, x, ha, za, sx, sz);
            if (v != null) {
                m_qavc = addColor(m_qavc, argb);
                pos2 = getColorIndex(m_qavc, argb);
                m_qavv = addVertexJagf(4, m_qavv, pos2, t3, -2, z, y, x, ha, za, sx, sz);
                m_qavn = addNormalVJag(4, m_qavn, pos2, t3, ha);
            }
            v = t3.getVertexArrayf(4, -1, z, y, x, ha, za, sx, sz);
            if (v != null) {
                m_qapc = addColor(m_qapc, argb);
                int pos = getColorIndex(m_qapc, argb);
                m_qapv = addVertexJagf(4, m_qapv, pos, t3, -1, z, y, x, ha, za, sx, sz);
            }
        } else {
            v = t3.getVertexArrayf(3, -3, z, y, x, ha, za, sx, sz);
            if (v != null) {
                m_tanc = addColor(m_tanc, argb);
                w = getColorIndex(m_tanc, argb);
                m_tanv = addVertexJagf(3, m_tanv, w, t3, -3, z, y, x, ha, za, sx, sz);
            }
            v = t3.getVertexArrayf(4, -3, z, y, x, ha, za, sx, sz);
            if (v != null) {
                m_qanc = addColor(m_qanc, argb);
                pos5 = getColorIndex(m_qanc, argb);
                m_qanv = addVertexJagf(4, m_qanv, pos5, t3, -3, z, y, x, ha, za, sx, sz);
            }
        }
        // Code 0 data is added whatever nor is, into the same lists as code -3.
        v = t3.getVertexArrayf(3, 0, z, y, x, ha, za, sx, sz);
        if (v != null) {
            m_tanc = addColor(m_tanc, argb);
            pos4 = getColorIndex(m_tanc, argb);
            m_tanv = addVertexJagf(3, m_tanv, pos4, t3, 0, z, y, x, ha, za, sx, sz);
        }
        v = t3.getVertexArrayf(4, 0, z, y, x, ha, za, sx, sz);
        if (v != null) {
            m_qanc = addColor(m_qanc, argb);
            i = getColorIndex(m_qanc, argb);
            m_qanv = addVertexJagf(4, m_qanv, i, t3, 0, z, y, x, ha, za, sx, sz);
        }
    }

    /// <summary>
    /// Same layout as addElementA, but into flat arrays with colors from t3.getColorArray instead
    /// of one argb. The two-vertex data in m_lv and m_lc is added whatever nor is.
    /// </summary>
    public void addElementC(TU3D t3, Byte nor, double z, double y, double x, double ha, double za, double sx, double sz) {
        m_lv = addVertexArrayf(2, m_lv, t3, 0, z, y, x, ha, za, sx, sz);
        m_lc = addColorArray(2, m_lc, t3, 0);
        if (nor != 0) {
            m_tcvv = addVertexArrayf(3, m_tcvv, t3, -2, z, y, x, ha, za, sx, sz);
            m_tcvc = addColorArray(3, m_tcvc, t3, -2);
            m_tcvn = addNormalVArray(3, m_tcvn, t3, ha);
            m_tcpv = addVertexArrayf(3, m_tcpv, t3, -1, z, y, x, ha, za, sx, sz);
            m_tcpc = addColorArray(3, m_tcpc, t3, -1);
            m_qcvv = addVertexArrayf(4, m_qcvv, t3, -2, z, y, x, ha, za, sx, sz);
            m_qcvc = addColorArray(4, m_qcvc, t3, -2);
            m_qcvn = addNormalVArray(4, m_qcvn, t3, ha);
            m_qcpv = addVertexArrayf(4, m_qcpv, t3, -1, z, y, x, ha, za, sx, sz);
            m_qcpc = addColorArray(4, m_qcpc, t3, -1);
        } else {
            m_tcnv = addVertexArrayf(3, m_tcnv, t3, -3, z, y, x, ha, za, sx, sz);
            m_tcnc = addColorArray(3, m_tcnc, t3, -3);
            m_qcnv = addVertexArrayf(4, m_qcnv, t3, -3, z, y, x, ha, za, sx, sz);
            m_qcnc = addColorArray(4, m_qcnc, t3, -3);
        }
        m_tcnv = addVertexArrayf(3, m_tcnv, t3, 0, z, y, x, ha, za, sx, sz);
        m_tcnc = addColorArray(3, m_tcnc, t3, 0);
        m_qcnv = addVertexArrayf(4, m_qcnv, t3, 0, z, y, x, ha, za, sx, sz);
        m_qcnc = addColorArray(4, m_qcnc, t3, 0);
    }

    /// <summary>
    /// Mirrors addElementC, with texture coordinates from t3 in place of colors and no two-vertex
    /// part.
    /// </summary>
    public void addElementT(TU3D t3, Byte nor, double z, double y, double x, double ha, double za, double sx, double sz) {
        if (nor != 0) {
            m_ttvv = addVertexArrayf(3, m_ttvv, t3, -2, z, y, x, ha, za, sx, sz);
            m_ttvt = addTextureCoordArray(3, m_ttvt, t3, -2);
            m_ttvn = addNormalVArray(3, m_ttvn, t3, ha);
            m_ttpv = addVertexArrayf(3, m_ttpv, t3, -1, z, y, x, ha, za, sx, sz);
            m_ttpt = addTextureCoordArray(3, m_ttpt, t3, -1);
            m_qtvv = addVertexArrayf(4, m_qtvv, t3, -2, z, y, x, ha, za, sx, sz);
            m_qtvt = addTextureCoordArray(4, m_qtvt, t3, -2);
            m_qtvn = addNormalVArray(4, m_qtvn, t3, ha);
            m_qtpv = addVertexArrayf(4, m_qtpv, t3, -1, z, y, x, ha, za, sx, sz);
            m_qtpt = addTextureCoordArray(4, m_qtpt, t3, -1);
        } else {
            m_ttnv = addVertexArrayf(3, m_ttnv, t3, -3, z, y, x, ha, za, sx, sz);
            m_ttnt = addTextureCoordArray(3, m_ttnt, t3, -3);
            m_qtnv = addVertexArrayf(4, m_qtnv, t3, -3, z, y, x, ha, za, sx, sz);
            m_qtnt = addTextureCoordArray(4, m_qtnt, t3, -3);
        }
        m_ttnv = addVertexArrayf(3, m_ttnv, t3, 0, z, y, x, ha, za, sx, sz);
        m_ttnt = addTextureCoordArray(3, m_ttnt, t3, 0);
        m_qtnv = addVertexArrayf(4, m_qtnv, t3, 0, z, y, x, ha, za, sx, sz);
        m_qtnt = addTextureCoordArray(4, m_qtnt, t3, 0);
    }

    public float[] addVertexArrayf(int type, float[] v, TU3D t3, int nor, double z, double y, double x, double ha, double za, double sx, double sz) {
        float[] result;
        result = TUJLib.arrayadd(v, t3.getVertexArrayf(type, nor, z, y, x, ha, za, sx, sz));
        return result;
    }

    public int[] addVertexArrayi(int type, int[] v, TU3D t3, Byte nor, double z, double y, double x, double ha, double za, double sx, double sz) {
        int[] result;
        result = TUJLib.arrayadd(v, t3.getVertexArrayi(type, nor, z, y, x, ha, za, sx, sz));
        return result;
    }

    /// <summary>
    /// Resizes v through TUJLib.jagresize to idx + 1 slots when it is null or too short, then
    /// appends to slot idx. Example: a v of length 2 with idx 3 requests four slots, and the data
    /// goes to slot 3.
    /// </summary>
    public float[][] addVertexJagf(int type, float[][] v, int idx, TU3D t3, int nor, double z, double y, double x, double ha, double za, double sx, double sz) {
        float[][] result;
        if (v == null || v.Length <= idx) {
            v = TUJLib.jagresize(v, idx + 1);
        }
        v[idx] = addVertexArrayf(type, v[idx], t3, nor, z, y, x, ha, za, sx, sz);
        result = v;
        return result;
    }

    public int[] addColorArray(int type, int[] a, TU3D t3, int nor) {
        int[] result;
        result = TUJLib.arrayadd(a, t3.getColorArray(type, nor));
        return result;
    }

    public int[] addNormalVArray(int type, int[] a, TU3D t3, double ha) {
        int[] result;
        result = TUJLib.arrayadd(a, t3.getNormalVArray(type, ha));
        return result;
    }

    /// <summary>
    /// Same growth rule as addVertexJagf, through TUJLib.ahx, for the per-color normal lists.
    /// </summary>
    public int[][] addNormalVJag(int type, int[][] a, int idx, TU3D t3, double ha) {
        int[][] result;
        if (a == null || a.Length <= idx) {
            a = TUJLib.ahx(a, idx + 1);
        }
        a[idx] = addNormalVArray(type, a[idx], t3, ha);
        result = a;
        return result;
    }

    public int[] addTextureCoordArray(int type, int[] a, TU3D t3, int nor) {
        int[] result;
        result = TUJLib.arrayadd(a, t3.getTextureCoordArray(type, nor));
        return result;
    }

    /// <summary>
    /// Splits n elements into PrimitiveEx objects of at most 32767 elements each. There are n /
    /// 32767 full passes, and the pass where i5 equals pos1 takes the remainder n % 32767. Example:
    /// n = 40000 gives 32767 elements from element 0, then 7233 from element 32767.
    /// </summary>
    public void addGroupPrimitive(int type, int param, int n, float[] ve, int[] tc, int[] co, int argb, int[] no) {
        PrimitiveEx primitiveEx;
        int di;
        int fi;
        int pos;
        int i5;
        int i6;
        primitiveEx = null;
        // di is the number of vertices per element (2, or 3 or 4 by type). Offsets are the element
        // index times di times 3 floats for vertices, 2 values for texture coordinates and 3 for
        // normals.
        di = 2;
        if (type == 3) {
            di = 3;
        }
        if (type == 4) {
            di = 4;
        }
        int l = di;

        int pos1 = n / 32767;
        for (i5 = 0; i5 <= pos1; i5++) {
            int count;
            if (i5 == pos1) {
                count = n % 32767;
            } else {
                count = 32767;
            }
            i6 = count;
            pos = i5 * 32767;
            primitiveEx = new PrimitiveEx(type, param, i6);
            primitiveEx.setVertexArray(ve, pos * l * 3, i6 * l * 3);
            // One coloring source is used, in this order: texture coordinates, then one color per
            // element from co (offset pos, not scaled by di), then the single argb.
            if (tc != null) {
                JSystem.arraycopy(tc, pos * di * 2, primitiveEx.getTextureCoordArray(), 0, i6 * di * 2);
                primitiveEx.setTexture(m_tex);
            } else if (co != null) {
                JSystem.arraycopy(co, pos, primitiveEx.getColorArray(), 0, i6);
            } else {
                // Only the low 24 bits become the color, and the top byte decides blending. If fi
                // is 128, blend mode 32 is set with transparency 128 * 100 / 255, about 50.2; an
                // fi of 0 gives blend mode 0.
                primitiveEx.getColorArray()[0] = argb & 16777215;
                fi = TUJLib.toUnsigned((SByte)(argb >> 24));
                if (fi == 0) {
                    primitiveEx.setBlendMode(0);
                } else {
                    primitiveEx.setBlendMode(32);
                    primitiveEx.setTransparency((float)((float)fi * 100d / 255d));
                }
            }
            // Both bits of 0x300 set copies the given normals, three floats per vertex. Otherwise,
            // 0x200 set computes face normals through TU3D.createNormalArrayFace, and with
            // neither, no normals are set.
            if ((param & 0x300) == 768) {
                JSystem.arraycopy(no, pos * di * 3, primitiveEx.getNormalArray(), 0, i6 * di * 3);
            } else if ((param & 0x200) == 512) {
                TU3D.createNormalArrayFace(primitiveEx);
            }
            // m_gr must already exist, which getGroup arranges before it calls the addPrimitive
            // methods.
            m_gr.addElement(primitiveEx);
        }
    }
	
	/// <summary>
	/// One color per element, so co.Length is the element count; nothing is added when either array
	/// is null.
	/// </summary>
	public void addPrimitiveC(int type, int param, float[] ve, int[] co, int[] no) {
		if (ve == null || co == null) {
			return;
		}
		addGroupPrimitive(type,param | 0x800,co.Length,ve,null,co,0,no);
	}

	/// <summary>
	/// The element count comes from the vertex array: 12 floats per element for type 4, 9
	/// otherwise.
	/// </summary>
	public void addPrimitiveT(int type, int param, float[] ve, int[] tc, int[] no) {
		if (ve == null || tc == null) {
			return;
		}
		int pos1;
		if (type == 4) {
			pos1 = 12;
		} else {
			pos1 = 9;
		}
		int n = ve.Length / pos1;
		addGroupPrimitive(type,param | 0x3010,n,ve,tc,null,0,no);
	}

	/// <summary>
	/// One batch per color: slot i of ve and of no belongs to argb[i] and is drawn in that single
	/// color. When no is null, each batch gets no normals.
	/// </summary>
	public void addPrimitiveA(int type, int param, float[][] ve, int[] argb, int[][] no) {
		int i;
        int[] nor = null;
		if (ve == null || argb == null) {
			return;
		}
		for (i = 0; i < argb.Length; i++) {
			int pos1;
			if (type == 4) {
				pos1 = 12;
			} else {
				pos1 = 9;
			}
			int n = ve[i].Length / pos1;
			nor = null;
			if (no != null) {
				nor = no[i];
			}
			addGroupPrimitive(type, param | 1024, n, ve[i], null, null, argb[i], nor);
		}
	}

    /// <summary>
    /// Scans from the end, so with duplicate entries the last one is returned; returns -1 when argb
    /// is absent.
    /// </summary>
    public int getColorIndex(int[] a, int argb) {
        int i;
        for (i = a.Length - 1; i >= 0; i--) {
            if (a[i] == argb) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Builds only once, and later calls return the cached group until start sets m_gr to null.
    /// Batches go in this order: per-element-color arrays, then textured arrays, then single-color
    /// lists, each by params 0x300, 0x200, then 0.
    /// </summary>
    public GroupEx getGroup() {
        GroupEx result;
        if (m_gr == null) {
            m_gr = new GroupEx();
            addPrimitiveC(2,0,m_lv,m_lc,null);
            addPrimitiveC(3,0x300,m_tcvv,m_tcvc,m_tcvn);
            addPrimitiveC(3,0x200,m_tcpv,m_tcpc,null);
            addPrimitiveC(3,0,m_tcnv,m_tcnc,null);
            addPrimitiveC(4,0x300,m_qcvv,m_qcvc,m_qcvn);
            addPrimitiveC(4,0x200,m_qcpv,m_qcpc,null);
            addPrimitiveC(4,0,m_qcnv,m_qcnc,null);
            addPrimitiveT(3,0x300,m_ttvv,m_ttvt,m_ttvn);
            addPrimitiveT(3,0x200,m_ttpv,m_ttpt,null);
            addPrimitiveT(3,0,m_ttnv,m_ttnt,null);
            addPrimitiveT(4,0x300,m_qtvv,m_qtvt,m_qtvn);
            addPrimitiveT(4,0x200,m_qtpv,m_qtpt,null);
            addPrimitiveT(4,0,m_qtnv,m_qtnt,null);
            addPrimitiveA(3,0x300,m_tavv,m_tavc,m_tavn);
            addPrimitiveA(3,0x200,m_tapv,m_tapc,null);
            addPrimitiveA(3,0,m_tanv,m_tanc,null);
            addPrimitiveA(4,0x300,m_qavv,m_qavc,m_qavn);
            addPrimitiveA(4,0x200,m_qapv,m_qapc,null);
            addPrimitiveA(4,0,m_qanv,m_qanc,null);
        }
        result = m_gr;
        return result;
    }

    /// <summary>
    /// A fresh Transform per call translates by m_tx, m_ty, m_tz, and the first call also builds
    /// the group. Always returns 0.
    /// </summary>
    public Byte render(GraphicsOGL go) {
        Transform tmpT = null;
        tmpT = new Transform();
        tmpT.translate(m_tx, m_ty, m_tz);
        Graphics3Dlib.renderObject3D(go,getGroup(),tmpT);
        return 0;
    }

    /// <summary>
    /// Both branches only free the display list through deleteDList.
    /// </summary>
    protected virtual void Dispose(bool a) {
        if (a) {
            releaseOnDispose();
        } else {
            releaseOnFinalize();
        }
    }

    /// <summary>
    /// Frees the display list now and tells the GC not to finalize this object.
    /// </summary>
    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
	
}
