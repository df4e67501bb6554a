/*
 * Holds the terrain as static shared state: a per-tile type array m_aTyp of m_my by m_mx entries
 * and a per-corner height array m_aSLv of (m_my+1) by (m_mx+1) entries, both row-major, with m_ms
 * world units per tile. init must run before anything reads the arrays; extend grows both grids at
 * the bottom and right, and compress and decompress swap the arrays with packed copies in m_aTyC
 * and m_aSLC. Height queries interpolate corner values into heights at world positions, and road
 * queries turn road type codes into 4-way direction masks, entry points and headings.
 * setRoadCrossingFollow chains these to walk a road tile by tile and tag each tile in RoadCross
 * with a crossing id.
 */
#pragma warning disable 108, 114

using System;
using jp.sytelio.free.stk;
using TUJLib = nstu.TUJLib;

class Map : MapBase {
    /// <summary>
    /// World units per tile side; positions divide by it to get tile indices and multiply by it to
    /// get tile origins.
    /// </summary>
    public static int m_ms;
    /// <summary>
    /// Grid cell counts over the world extent for cell size m_gs, set by init_gs.
    /// </summary>
    public static int m_gy;
    public static int m_gx;
    public static int m_gs;
    public static int m_bms;
    /// <summary>
    /// Tile counts divided by 8 and rounded up, e.g. 20 tiles give 3.
    /// </summary>
    public static int m_puy;
    public static int m_pux;
    public static int m_rfy;
    public static int m_rfx;
    public static int m_rty;
    public static int m_rtx;
    /// <summary>
    /// Packed copies of m_aTyp and m_aSLv made by compress; held as empty arrays rather than null
    /// when unused.
    /// </summary>
    public static sbyte[] m_aTyC;
    /// <summary>
    /// Corner heights, one per grid point, (m_my+1)*(m_mx+1) entries in row-major order with stride
    /// m_mx+1.
    /// </summary>
    public static short[] m_aSLv;
    public static short[] m_aSLC;

    /// <summary>
    /// Allocates and resets a my by mx map with tile size ms and grid cell size gs, returning 1 on
    /// success or 0 when either array is still null afterwards. Old arrays are dropped and
    /// collected before the new ones are allocated, and every corner height starts at 80.
    /// </summary>
    public static byte init(int my, int mx, int ms, int gs) {
        m_aTyp = null; m_aSLv = null;
        System.GC.Collect();
        MapBase.init(my, mx);
        m_ms = ms; m_bms = 800 / ms;
        m_puy = (my + 7) / 8; m_pux = (mx + 7) / 8;
        init_gs(gs);
        m_aSLv = new short[(my + 1) * (mx + 1)];
        System.GC.Collect();
        if (m_aTyp == null || m_aSLv == null) {
            return 0;
        }
        if (m_aTyC == null) {
            m_aTyC = new sbyte[0];
        }
        if (m_aSLC == null) {
            m_aSLC = new short[0];
        }
        for (int i = (my + 1) * (mx + 1) - 1; i >= 0; i--) {
            m_aSLv[i] = 80;
        }
        return 1;
    }

    /// <summary>
    /// Recomputes grid counts from the current map size, e.g. 64 tiles of 100 units with gs 400
    /// give 6400/400+1 = 17; it has to run again whenever m_my, m_mx or m_ms change.
    /// </summary>
    public static void init_gs(int gs) {
        m_gs = gs;
        m_gy = (m_my * m_ms / gs) + 1; m_gx = (m_mx * m_ms / gs) + 1;
    }

    /// <summary>
    /// Sets type 0 on each tile whose four corner heights all equal -32768; the reads at bx+1 and
    /// by+1 stay within the (m_my+1) by (m_mx+1) corner grid.
    /// </summary>
    public static void checkTypSea() {
        for (int by = m_my - 1; by >= 0; by--) {
            for (int bx = m_mx - 1; bx >= 0; bx--) {
                if (getSLv(by, bx) == -32768 && getSLv(by, bx + 1) == -32768 && getSLv(by + 1, bx) == -32768 && getSLv(by + 1, bx + 1) == -32768) {
                    setTyp(by, bx, 0);
                }
            }
        }
    }

    /// <summary>
    /// Stores packed copies of both arrays while leaving the working arrays in place; decompress
    /// depends on this having run.
    /// </summary>
    public static void compress() {
        System.GC.Collect();
        m_aTyC = TUJLib.compressSB(m_aTyp);
        System.GC.Collect();
        m_aSLC = TUJLib.compressSW(m_aSLv);
    }

    /// <summary>
    /// Rebuilds the working arrays from the packed copies, then empties the packed copies, so
    /// compress must run again before the next decompress.
    /// </summary>
    public static void decompress() {
        m_aTyp = null; m_aSLv = null;
        System.GC.Collect();
        m_aTyp = TUJLib.decompressSB(m_aTyC);
        m_aSLv = TUJLib.decompressSW(m_aSLC);
        freeCompressArea();
    }

    /// <summary>
    /// Spread between the highest and lowest of the tile's four corner heights.
    /// </summary>
    public static int diffMZ(int my, int mx) {
        int n = getMZMax(my, mx) - getMZMin(my, mx);
        return n;
    }

    /// <summary>
    /// Grows the map by dy rows at the bottom and dx columns at the right, keeping existing tile
    /// and corner data at the same row and column. Rows are copied one by one because the stride
    /// changes: with mx 4 growing to 6, tile (1,2) moves from index 6 to index 8.
    /// </summary>
    public static void extend(int dy, int dx) {
        int old_my = m_my, old_mx = m_mx;
        int new_my, new_mx;
        new_my = old_my + dy;
        new_mx = old_mx + dx;
        sbyte[] new_aTyp = null;
        short[] new_ma = null;
        new_aTyp = new sbyte[new_my * new_mx];
        new_ma = new short[(new_my + 1) * (new_mx + 1)];
        for (int by = 0; by < m_my; by++) {
            for (int bx = 0; bx < m_mx; bx++) {
                new_aTyp[by * new_mx + bx] = m_aTyp[by * m_mx + bx];
            }
        }
        for (int by = 0; by <= m_my; by++) {
            for (int bx = 0; bx <= m_mx; bx++) {
                new_ma[by * (new_mx + 1) + bx] = m_aSLv[by * (m_mx + 1) + bx];
            }
        }
        // New tiles to the right and below get type 5 and new corners get height 80.
        for (int by = 0; by < m_my; by++) {
            for (int bx = m_mx; bx < new_mx; bx++) {
                new_aTyp[by * new_mx + bx] = 5;
            }
        }
        for (int by = m_my; by < new_my; by++) {
            for (int bx = 0; bx < new_mx; bx++) {
                new_aTyp[by * new_mx + bx] = 5;
            }
        }
        for (int by = 0; by <= m_my; by++) {
            for (int bx = m_mx + 1; bx <= new_mx; bx++) {
                new_ma[by * (new_mx + 1) + bx] = 80;
            }
        }
        for (int by = m_my + 1; by <= new_my; by++) {
            for (int bx = 0; bx <= new_mx; bx++) {
                new_ma[by * (new_mx + 1) + bx] = 80;
            }
        }
        // Size and derived counts change only after all copying, because the loops above read the
        // old m_my and m_mx.
        m_my = new_my;
        m_mx = new_mx;
        m_puy = (new_my + 7) / 8;
        m_pux = (new_mx + 7) / 8;
        m_aTyp = new_aTyp;
        m_aSLv = new_ma;
        init_gs(m_gs);
    }

    public static void freeCompressArea() {
        m_aTyC = new sbyte[0]; m_aSLC = new short[0];
        System.GC.Collect();
    }

    /// <summary>
    /// Product m_my*m_mx*m_ms divided by 10, computed in long so large maps do not overflow int;
    /// 100 by 100 tiles with m_ms 100 give 100000.
    /// </summary>
    public static long getArea() {
        long n = (long) m_my * (long) m_mx * m_ms / 10;
        return n;
    }

    /// <summary>
    /// Packs RoadCross slots 0 and 1 of the tile into one long.
    /// </summary>
    public static long getCrossingShortest(int my, int mx) {
        long n = TUJLib.toLong(RoadCross.get(my, mx, 0), RoadCross.get(my, mx, 1));
        return n;
    }

    /// <summary>
    /// Highest corner height among the four orthogonal neighbours of corner (sy,sx) that lie on the
    /// corner grid, or -32768 if none do.
    /// </summary>
    public static int getNeighborHigh(int sy, int sx) {
        int high_b = -32768;
        if (isSYX(sy - 1, sx) != 0) {
            high_b = (high_b > getZ(sy - 1, sx)) ? high_b : (int) getZ(sy - 1, sx);
        }
        if (isSYX(sy + 1, sx) != 0) {
            high_b = (high_b > getZ(sy + 1, sx)) ? high_b : (int) getZ(sy + 1, sx);
        }
        if (isSYX(sy, sx - 1) != 0) {
            high_b = (high_b > getZ(sy, sx - 1)) ? high_b : (int) getZ(sy, sx - 1);
        }
        if (isSYX(sy, sx + 1) != 0) {
            high_b = (high_b > getZ(sy, sx + 1)) ? high_b : (int) getZ(sy, sx + 1);
        }
        int n = high_b;
        return n;
    }

    /// <summary>
    /// First road neighbour in the fixed order my-1, mx+1, my+1, mx-1, returned as 0, 90, 180 or
    /// 270, or -1 when none; isRoad treats off-map tiles as non-road.
    /// </summary>
    public static int getRoadAngle(int my, int mx) {
        int n;
        if (isRoad(my - 1, mx) != 0) {
            n = 0;
        } else if (isRoad(my, mx + 1) != 0) {
            n = 90;
        } else if (isRoad(my + 1, mx) != 0) {
            n = 180;
        } else if (isRoad(my, mx - 1) != 0) {
            n = 270;
        } else {
            n = -1;
        }
        return n;
    }

    /// <summary>
    /// Maps the tile's type to 0, 45 or 90; every other type, road or not, falls through to 135.
    /// </summary>
    public static int getRoadD(int my, int mx) {
        int typ = getTyp(my, mx);
        int n;
        if (typ == 16 || typ == 58) {
            n = 0;
        } else if (typ == 20 || typ == 62 || typ == 17 || typ == 59) {
            n = 45;
        } else if (typ == 21 || typ == 63) {
            n = 90;
        } else {
            n = 135;
        }
        return n;
    }

    /// <summary>
    /// Turns a road type into a 4-bit direction mask by subtracting the start of its range (53 or
    /// 11) and returns the lowest set bit at or above st, or -1. Type 16 gives mask 5 (binary
    /// 0101), so st 0 returns 0 and st 1 returns 2.
    /// </summary>
    public static int getRoadD4(int my, int mx, int st) {
        int typ = getTyp(my, mx);
        if (typ >= 53) {
            typ -= 53;
        } else {
            typ -= 11;
        }
        for (int i = st; i < 4; i++) {
            if ((typ & 1 << i) != 0) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Entry point for direction d4 on a 0 to 100 scale, as a new two-element array; any d4 other
    /// than 0, 1 or 2, including -1, takes the last branch and gives {0, 66}.
    /// </summary>
    public static int[] getRoadNext(int d4) {
        int[] ma = null;
        ma = new int[2];
        int[] n;
        if (d4 == 0) {
            ma[0] = 66;
            ma[1] = 100;
            n = ma;
        } else if (d4 == 1) {
            ma[0] = 100;
            ma[1] = 34;
            n = ma;
        } else if (d4 == 2) {
            ma[0] = 34;
            ma[1] = 0;
            n = ma;
        } else {
            ma[0] = 0;
            ma[1] = 66;
            n = ma;
        }
        return n;
    }

    /// <summary>
    /// Same lookup keyed by a unit step: (0,1) is 0, (1,0) is 1, (0,-1) is 2 and (-1,0) is 3; any
    /// other step, such as (0,0) or a diagonal, gives {50, 50}.
    /// </summary>
    public static int[] getRoadNext(int vy, int vx) {
        int[] n;
        int[] na = null;
        if (vy == 0 && vx == 1) {
            n = getRoadNext(0);
        } else if (vy == 1 && vx == 0) {
            n = getRoadNext(1);
        } else if (vy == 0 && vx == -1) {
            n = getRoadNext(2);
        } else if (vy == -1 && vx == 0) {
            n = getRoadNext(3);
        } else {
            na = new int[2];
            na[0] = 50;
            na[1] = 50;
            n = na;
        }
        return n;
    }

    /// <summary>
    /// Same pairs as getRoadNext, packed into a long by TUJLib.toLong instead of an array.
    /// </summary>
    public static long getRoadNextq(int d4) {
        long n;
        if (d4 == 0) {
            n = TUJLib.toLong(66, 100);
        } else if (d4 == 1) {
            n = TUJLib.toLong(100, 34);
        } else if (d4 == 2) {
            n = TUJLib.toLong(34, 0);
        } else {
            n = TUJLib.toLong(0, 66);
        }
        return n;
    }

    public static long getRoadNextq(int vy, int vx) {
        long n;
        if (vy == 0 && vx == 1) {
            n = getRoadNextq(0);
        } else if (vy == 1 && vx == 0) {
            n = getRoadNextq(1);
        } else if (vy == 0 && vx == -1) {
            n = getRoadNextq(2);
        } else if (vy == -1 && vx == 0) {
            n = getRoadNextq(3);
        } else {
            n = TUJLib.toLong(50, 50);
        }
        return n;
    }

    /// <summary>
    /// Keeps the tile's road axis rd or flips it by 180 depending on how far heading d is from it:
    /// integer division by 91 gives 0 for a difference of 0 to 90 and 1 for 91 to 181, so with rd
    /// 45 the result is 45 or 225.
    /// </summary>
    public static int getRoadNextD360(int my, int mx, int d) {
        int rd = getRoadD(my, mx);
        int n = rd + TUJLib.diffAngle360(d, rd) / 91 * 180;
        return n;
    }

    /// <summary>
    /// First neighbouring road direction, skipped once if it is the reverse of d4, (d4+2)&amp;3, so
    /// 1 reverses to 3; the search then resumes after it and may return -1.
    /// </summary>
    public static int getRoadNextD4(int my, int mx, int d4) {
        int nd = searchRoadNei4(my, mx, 0);
        if (nd == (d4 + 2 & 3)) {
            nd = searchRoadNei4(my, mx, nd + 1);
        }
        int n = nd;
        return n;
    }

    /// <summary>
    /// Picks a direction from 0 to 3 by tile type, using one type table when RoadCross slot 0
    /// already holds ci and another otherwise.
    /// </summary>
    public static int getRoadConnectD4(int my, int mx, int ci) {
        int typ = getTyp(my, mx);
        int n;
        if (RoadCross.get(my, mx, 0) == ci) {
            if (typ != 16 && typ != 58 && typ != 20 && typ != 62) {
                if (typ != 23 && typ != 65) {
                    n = 1;
                } else {
                    n = 2;
                }
            } else {
                n = 0;
            }
        } else {
            if (typ != 14 && typ != 56) {
                if (typ != 17 && typ != 59) {
                    if (typ != 16 && typ != 58) {
                        n = 3;
                    } else {
                        n = 2;
                    }
                } else {
                    n = 2;
                }
            } else {
                n = 0;
            }
        }
        return n;
    }

    /// <summary>
    /// Packed world-space point: the entry offset for the step from tile (my,mx) to neighbour
    /// (ty,tx), with my*m_ms and mx*m_ms applied to its two halves through TUJLib.addInt.
    /// </summary>
    public static long getRoadRTYX(int my, int mx, int ty, int tx) {
        long n = getRoadNextq(ty - my, tx - mx);
        n = TUJLib.addInt(n, 0, my * m_ms);
        n = TUJLib.addInt(n, 1, mx * m_ms);
        return n;
    }

    /// <summary>
    /// Same point with the direction given directly as d4.
    /// </summary>
    public static long getRoadRTYX(int my, int mx, int d4) {
        long n = getRoadNextq(d4);
        n = TUJLib.addInt(n, 0, my * m_ms);
        n = TUJLib.addInt(n, 1, mx * m_ms);
        return n;
    }

    /// <summary>
    /// Like getRoadNextD4 but reads directions from the tile's own type mask; if none remains, d4
    /// -1 reaches getRoadNextq's last branch and gives offsets (0, 66).
    /// </summary>
    public static long getRoadNextRYX(int my, int mx, int d4) {
        int nd = getRoadD4(my, mx, 0);
        if (nd == (d4 + 2 & 3)) {
            nd = getRoadD4(my, mx, nd + 1);
        }
        long n = getRoadRTYX(my, mx, nd);
        return n;
    }

    /// <summary>
    /// Reads a corner height with stride m_mx+1 and no bounds check; getZ below does the same.
    /// </summary>
    public static int getSLv(int gmy, int gmx) {
        int n = m_aSLv[gmy * (m_mx + 1) + gmx];
        return n;
    }

    public static int getRYMax() {
        int n = m_my * m_ms;
        return n;
    }

    public static int getRXMax() {
        int n = m_mx * m_ms;
        return n;
    }

    public static int getZ(int gy, int gx) {
        int n = m_aSLv[gy * (m_mx + 1) + gx];
        return n;
    }

    /// <summary>
    /// Height at world y along corner column gx, linearly interpolated between corner rows. With
    /// m_ms 100, y 250 and heights 80 at row 2 and 120 at row 3, ri is 50 and the result is
    /// 40*50/100+80 = 100.
    /// </summary>
    public static float getZ_RY(int y, int gx) {
        float f;
        float n2;
        // Exact corner rows are read directly, which also keeps y on the last row from reading row
        // gy0+1 beyond the grid.
        if (y % m_ms == 0) {
            n2 = getZ(y / m_ms, gx);
        } else {
            int gy0 = y / m_ms;
            float z0 = getZ(gy0, gx);
            float z1 = getZ(gy0 + 1, gx);
            int ri = y - gy0 * m_ms;
            f = z1 - z0;
            f = (float) ((double) f * ri / m_ms + z0);
            n2 = f;
        }
        return n2;
    }

    public static float getZ_RX(int gy, int x) {
        float f;
        float n2;
        if (x % m_ms == 0) {
            n2 = getZ(gy, x / m_ms);
        } else {
            int gx0 = x / m_ms;
            float z0 = getZ(gy, gx0);
            float z1 = getZ(gy, gx0 + 1);
            int ri = x - gx0 * m_ms;
            f = z1 - z0;
            f = (float) ((double) f * ri / m_ms + z0);
            n2 = f;
        }
        return n2;
    }

    /// <summary>
    /// Float variant: y and x are truncated to int before the edge interpolations, so at whole
    /// positions it matches the int overload.
    /// </summary>
    public static float getZ_RYX(float y, float x) {
        float f;
        float n2;
        // Positions outside 0..getRYMax() by 0..getRXMax() return -99999.
        if (y < 0 || y > getRYMax() || x < 0 || x > getRXMax()) {
            n2 = -99999;
        } else {
            int gy = (int) ((double) y / m_ms), gx = (int) ((double) x / m_ms);
            float z0 = getZ(gy, gx);
            float z1 = getZ_RY((int) y, gx);
            float z2 = getZ_RX(gy, (int) x);
            f = (float) (z0 + ((double) z1 - z0) + ((double) z2 - z0));
            n2 = f;
        }
        return n2;
    }

    /// <summary>
    /// Height at a world point from the tile's corner (gy,gx) height z0 plus the y slope and x
    /// slope along its edges, that is z1 + z2 - z0; z0 80, z1 100 and z2 90 give 110.
    /// </summary>
    public static float getZ_RYX(int y, int x) {
        float f;
        float n2;
        if (y < 0 || y > getRYMax() || x < 0 || x > getRXMax()) {
            n2 = -99999;
        } else {
            int gy = y / m_ms, gx = x / m_ms;
            float z0 = getZ(gy, gx);
            float z1 = getZ_RY(y, gx);
            float z2 = getZ_RX(gy, x);
            f = (float) (z0 + ((double) z1 - z0) + ((double) z2 - z0));
            n2 = f;
        }
        return n2;
    }

    /// <summary>
    /// Mean of the four corner heights, truncated by integer division: 80, 81, 81 and 81 give 80.
    /// </summary>
    public static int getMZ(int my, int mx) {
        int n = (m_aSLv[my * (m_mx + 1) + mx] + m_aSLv[my * (m_mx + 1) + mx + 1] + m_aSLv[(my + 1) * (m_mx + 1) + mx] + m_aSLv[(my + 1) * (m_mx + 1) + mx + 1]) / 4;
        return n;
    }

    /// <summary>
    /// Maximum of the four corner heights built from nested comparisons of the same reads; getMZMin
    /// mirrors it with less-than.
    /// </summary>
    public static int getMZMax(int my, int mx) {
        int e = (getZ(my + 1, mx) > getZ(my + 1, mx + 1)) ? getZ(my + 1, mx) : (int) getZ(my + 1, mx + 1);
        int d = (getZ(my, mx + 1) > e) ? getZ(my, mx + 1) : (int) ((getZ(my + 1, mx) > getZ(my + 1, mx + 1)) ? getZ(my + 1, mx) : (int) getZ(my + 1, mx + 1));
        int n = (getZ(my, mx) > d) ? getZ(my, mx) : (int) ((getZ(my, mx + 1) > ((getZ(my + 1, mx) > getZ(my + 1, mx + 1)) ? getZ(my + 1, mx) : (int) getZ(my + 1, mx + 1))) ? getZ(my, mx + 1) : (int) ((getZ(my + 1, mx) > getZ(my + 1, mx + 1)) ? getZ(my + 1, mx) : (int) getZ(my + 1, mx + 1)));
        return n;
    }

    public static int getMZMin(int my, int mx) {
        int e = (getZ(my + 1, mx) < getZ(my + 1, mx + 1)) ? getZ(my + 1, mx) : (int) getZ(my + 1, mx + 1);
        int d = (getZ(my, mx + 1) < e) ? getZ(my, mx + 1) : (int) ((getZ(my + 1, mx) < getZ(my + 1, mx + 1)) ? getZ(my + 1, mx) : (int) getZ(my + 1, mx + 1));
        int n = (getZ(my, mx) < d) ? getZ(my, mx) : (int) ((getZ(my, mx + 1) < ((getZ(my + 1, mx) < getZ(my + 1, mx + 1)) ? getZ(my + 1, mx) : (int) getZ(my + 1, mx + 1))) ? getZ(my, mx + 1) : (int) ((getZ(my + 1, mx) < getZ(my + 1, mx + 1)) ? getZ(my + 1, mx) : (int) getZ(my + 1, mx + 1)));
        return n;
    }

    /// <summary>
    /// Slope along direction (vy,vx): mh is the height sum of corner row my+1 minus that of row my,
    /// and mhx is column mx+1 minus column mx. Corners 80, 80, 100, 100 give mh 40 and mhx 0, so
    /// step (1,0) yields 40.
    /// </summary>
    public static float getZAngle(int my, int mx, float vy, float vx) {
        int rl = getZ(my, mx);
        int ru = getZ(my, mx + 1);
        int ld = getZ(my + 1, mx);
        int rd = getZ(my + 1, mx + 1);
        float n;
        int mh = ld + rd - (rl + ru);
        int mhx = ru + rd - (rl + ld);
        n = (float) (mh * (double) vy + mhx * (double) vx);
        return n;
    }

    /// <summary>
    /// Tile bounds 0 &lt;= my &lt; m_my and 0 &lt;= mx &lt; m_mx; isSYX below uses the inclusive
    /// corner bounds instead.
    /// </summary>
    public static byte isMYX(int my, int mx) {
        byte n;
        if (my >= 0 && my < m_my && mx >= 0 && mx < m_mx) {
            n = 1;
        } else {
            n = 0;
        }
        return n;
    }

    public static byte isSYX(int sy, int sx) {
        byte n;
        if (sy >= 0 && sy <= m_my && sx >= 0 && sx <= m_mx) {
            n = 1;
        } else {
            n = 0;
        }
        return n;
    }

    /// <summary>
    /// 1 only when all four corner heights of the tile are equal.
    /// </summary>
    public static byte isHorizontal(int my, int mx) {
        byte n;
        if (getZ(my, mx) == getZ(my, mx + 1) && getZ(my, mx + 1) == getZ(my + 1, mx) && getZ(my + 1, mx) == getZ(my + 1, mx + 1)) {
            n = 1;
        } else {
            n = 0;
        }
        return n;
    }

    public static byte isHouse(int my, int mx) {
        byte n = isHouse(getTyp(my, mx));
        return n;
    }

    /// <summary>
    /// Type range 28 to 39 inclusive; isOffice uses 40 to 51.
    /// </summary>
    public static byte isHouse(int type) {
        byte n;
        if (type >= 28 && type <= 39) {
            n = 1;
        } else {
            n = 0;
        }
        return n;
    }

    public static byte isOffice(int my, int mx) {
        byte n = isOffice(getTyp(my, mx));
        return n;
    }

    public static byte isOffice(int type) {
        byte n;
        if (type >= 40 && type <= 51) {
            n = 1;
        } else {
            n = 0;
        }
        return n;
    }

    /// <summary>
    /// Road types are the two 16-value ranges 11 to 26 and 53 to 68, matching the offsets getRoadD4
    /// subtracts.
    /// </summary>
    public static byte isRoad(int t) {
        byte n;
        if (t >= 11 && t <= 26 || t >= 53 && t <= 68) {
            n = 1;
        } else {
            n = 0;
        }
        return n;
    }

    /// <summary>
    /// Off-map tiles count as non-road, so neighbour searches may probe past the edge.
    /// </summary>
    public static byte isRoad(int my, int mx) {
        byte n;
        if (my < 0 || my >= m_my || mx < 0 || mx >= m_mx) {
            n = 0;
        } else {
            n = isRoad((int) m_aTyp[my * m_mx + mx]);
        }
        return n;
    }

    public static byte isRoadCross(int t) {
        if (t != 18 && t != 22 && t != 24 && t != 25 && t != 26 && t != 60 && t != 64 && t != 66 && t != 67 && t != 68) {
            return 0;
        } else {
            return 1;
        }
    }

    /// <summary>
    /// Callers must pass on-map coordinates; unlike isRoad, this overload and isRoadCurve's index
    /// m_aTyp directly.
    /// </summary>
    public static byte isRoadCross(int my, int mx) {
        byte n = isRoadCross((int) m_aTyp[my * m_mx + mx]);
        return n;
    }

    public static byte isRoadCurve(int t) {
        if (t != 14 && t != 17 && t != 23 && t != 20 && t != 56 && t != 59 && t != 65 && t != 62) {
            return 0;
        } else {
            return 1;
        }
    }

    public static byte isRoadCurve(int my, int mx) {
        byte n = isRoadCurve((int) m_aTyp[my * m_mx + mx]);
        return n;
    }

    public static byte isTrain(int t) {
        byte n;
        switch (t) {
            case 27:
            case 69:
            case 8:
            case 9:
            case 7:
                n = 1;
                break;
            default:
                n = 0;
                break;
        }
        return n;
    }

    /// <summary>
    /// Snaps to the even-aligned 2 by 2 block holding the tile and changes any type 5 in it to 4;
    /// tile (5,3) covers tiles (4,2) to (5,3).
    /// </summary>
    public static void removeTanbo(int my, int mx) {
        my = my / 2 * 2;
        mx = mx / 2 * 2;
        if (getTyp(my, mx) == 5) {
            setTyp(my, mx, 4);
        }
        if (getTyp(my, mx + 1) == 5) {
            setTyp(my, mx + 1, 4);
        }
        if (getTyp(my + 1, mx) == 5) {
            setTyp(my + 1, mx, 4);
        }
        if (getTyp(my + 1, mx + 1) == 5) {
            setTyp(my + 1, mx + 1, 4);
        }
    }

    /// <summary>
    /// World coordinate to tile index by integer division.
    /// </summary>
    public static int RtoM(int r) {
        int n = r / m_ms;
        return n;
    }

    /// <summary>
    /// Lowest direction i from d4 to 3 whose neighbour, offset by Sub.getVY4 and Sub.getVX4, is a
    /// road, or -1 if none.
    /// </summary>
    public static int searchRoadNei4(int my, int mx, int d4) {
        for (int i = d4; i < 4; i++) {
            if (isRoad(my + Sub.getVY4(i), mx + Sub.getVX4(i)) != 0) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Treats ma as (y, x) pairs and sets each to v, last pair first; with an odd length, ma[0] is
    /// left unused.
    /// </summary>
    public static void setTyp(int[] ma, int v) {
        for (int i = ma.Length - 2; i >= 0; i -= 2) {
            setTyp(ma[i], ma[i + 1], v);
        }
    }

    /// <summary>
    /// Writes are ignored when my or mx exceeds the corner grid's upper bound.
    /// </summary>
    public static void setSLv(int my, int mx, short v) {
        if (my <= m_my && mx <= m_mx) {
            m_aSLv[my * (m_mx + 1) + mx] = v;
        }
    }

    /// <summary>
    /// Blends v into the stored height as (old*bef + v*now)/(bef+now), truncated to short: old 80,
    /// v 120, bef 3 and now 1 give 90. With bef 0, v is written first, so the blend then finds the
    /// values equal and skips.
    /// </summary>
    public static void setSLvBlend(int my, int mx, short v, float bef, float now) {
        if (bef == 0) {
            setSLv(my, mx, v);
        }
        if (my <= m_my && mx <= m_mx) {
            float fv = m_aSLv[my * (m_mx + 1) + mx];
            if ((double) fv != (double) (float) v) {
                fv = (float) ((double) fv * bef);
                fv = (float) (fv + (double) v * now);
                fv = (float) (fv / ((double) bef + now));
                m_aSLv[my * (m_mx + 1) + mx] = (short) fv;
            }
        }
    }

    /// <summary>
    /// Stores ci in RoadCross slot d/180: headings 0 to 179 use slot 0 and 180 to 359 use slot 1.
    /// </summary>
    public static void setRoadCrossing(int my, int mx, int d, int ci) {
        RoadCross.set(my, mx, d / 180, ci);
    }

    /// <summary>
    /// Walks the road from tile (my,mx) in direction d4, one tile per step, tagging each tile with
    /// ci for its updated heading; the start tile itself is not tagged, and a negative ci does
    /// nothing.
    /// </summary>
    public static void setRoadCrossingFollow(int my, int mx, int d4, int ci) {
        if (ci < 0) {
            return;
        }
        int d;
        d = d4 * 90;
        // Each step derives the heading from the previous one and the next direction from the
        // previous d4, excluding the way back; the walk ends after tagging a crossing tile or a
        // tile with no onward road.
        while (true) {
            my = my + Sub.getVY4(d4);
            mx = mx + Sub.getVX4(d4);
            d = getRoadNextD360(my, mx, d);
            d4 = getRoadNextD4(my, mx, d4);
            setRoadCrossing(my, mx, d, ci);
            if (d4 < 0 || isRoadCross(my, mx) != 0) {
                break;
            }
        }
    }
}
