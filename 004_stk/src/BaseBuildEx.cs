/*
 * Collects placement records for every map tile of a given type inside a rectangle, skipping
 * excluded tiles; each record holds the tile center in world units and an angle set by the parity
 * of the tile's row and column.
 */
using System;
using jp.sytelio.free.stk;
using TUJLib = nstu.TUJLib;

class BaseBuildEx : BaseBuild {
    public int m_ry;
    public int m_rx;
    public double m_an;

    public BaseBuildEx(int ry, int rx, double an) {
        m_ry = ry;
        m_rx = rx;
        m_an = an;
    }

    public override double getAngle() {
        double n = m_an;
        return n;
    }

    public override int getRCY() {
        int n = m_ry;
        return n;
    }

    public override int getRCX() {
        int n = m_rx;
        return n;
    }

    /// <summary>
    /// y, x, ly and lx are world units divided by Map.m_ms into tile indices, so with m_ms 100, y
    /// 250 and ly 300 rows 2 to 4 are scanned; a partial tile at the far edge is dropped by the
    /// division.
    /// </summary>
    public static Vector getList(int y, int x, int ly, int lx, int[] ex, int typ) {
        Vector v = null;
        int by, bx;
        double an;
        int sy = y / Map.m_ms, sx;
        sx = x / Map.m_ms;
        ly = ly / Map.m_ms;
        lx = lx / Map.m_ms;
        ly = ly + sy;
        lx = lx + sx;
        v = new Vector();
        for (by = sy; by < ly; by++) {
            for (bx = sx; bx < lx; bx++) {
                if (MapBase.getTyp(by, bx) != typ) {
                    continue;
                }
                if (TUJLib.searchIndex2(ex, by, bx) >= 0) {
                    continue;
                }
                // Degrees by parity: even row and even column give 0, even/odd 90, odd/odd 180,
                // odd/even 270, then converted to radians.
                an = (bx & 1) * 90;
                if ((by & 1) != 0) {
                    an = 270 - an;
                }
                an = an * Math.PI / 180;
                v.addElement(new BaseBuildEx(by * Map.m_ms + Map.m_ms / 2, bx * Map.m_ms + Map.m_ms / 2, an));
            }
        }
        Vector n = v;
        return n;
    }

    public static Vector getListBYX(int by, int bx, int bs, int[] ex, int typ) {
        Vector n = BaseBuildEx.getList(by * bs, bx * bs, bs, bs, ex, typ);
        return n;
    }
}
