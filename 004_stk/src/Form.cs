/*
 * Keeps a table of forms in parallel static arrays indexed by form slot: m_st holds each slot's
 * station (-1 marks a free slot), m_no a per-station number, m_DD a row of Sub.getDiaCount() dia
 * entries, and m_afb two build indices, one per endpoint. size() reads m_st.Length, so m_st must
 * exist before any other call, including init_ary. remove frees a slot in place and add reuses it,
 * so form indices stay stable. Most geometry, length and value queries are passed to FoBuild.
 * Build indices carry a flag in bit 0x4000 and the index in their low 14 bits.
 */
using TUJLib = nstu.TUJLib; using jp.sytelio.free.stk;
internal class Form {
    public static short[] m_st;
    public static sbyte[] m_no;
    public static sbyte[] m_DD;
    public static short[] m_afb;

    /// <summary>
    /// Allocates two endpoint entries per existing slot; m_st must already be sized, since size()
    /// reads it.
    /// </summary>
    public static void init_ary() {
        m_afb = new short[size() * 2];
    }

    /// <summary>
    /// Takes the first free slot, or grows every array by one when none is free, and fills it with
    /// defaults for the given station. Returns the slot, or -1 when st is -1.
    /// </summary>
    public static int add(int st) {
        if (st == -1) {
            return -1;
        }

        int i = 0;
        while (i < size() && isValid(i) != 0) {
            i++;
        }

        if (i == size()) {
            resize(i + 1);
        }

        m_st[i] = (short)st;

        // The new slot already counts as valid with m_no 0, so the loop yields one more than the
        // highest number at this station, and at least 1. With other forms numbered 0 and 2 it
        // gives 3.
        int number = 0;
        m_no[i] = 0;

        for (int j = 0; j < size(); ++j) {
            if (isValid(j) != 0 && m_st[j] == st) {
                if (number <= (int)m_no[j]) {
                    number = m_no[j] + 1;
                    continue;
                }
            }
        }

        m_no[i] = (sbyte)number;

        // Sets the default dia row: entries before fourHourEntries-1 get 2, that entry gets 34 and
        // the rest get 3. With s_sbDiaUnit 10, indices 0 to 22 get 2, index 23 gets 34 and the
        // rest get 3. Since 34 is at least 32, getStartDiaIndex finds this entry for a new form.
        // fourHourEntries must not exceed getDiaCount().
        int fourHourEntries = 240 / Sub.s_sbDiaUnit;

        for (int k = 0; k < fourHourEntries - 1; ++k) {
            m_DD[i * Sub.getDiaCount() + k] = 2;
        }

        m_DD[i * Sub.getDiaCount() + fourHourEntries - 1] = 34;

        for (int k = fourHourEntries; k < Sub.getDiaCount(); ++k) {
            m_DD[i * Sub.getDiaCount() + k] = 3;
        }

        // A reused slot may still hold old build indices, so both endpoints are cleared to -1.
        setFB(i, 0, -1);
        setFB(i, 1, -1);

        return i;
    }

    /// <summary>
    /// Picks the form for the new build: the given fo when non-negative, else the form at the from
    /// cell, else the one at the to cell, else a new form for st. The build is then handed to
    /// FoBuild.add.
    /// </summary>
    public static int addFoBuild(byte yard, int st, int fo, int ri, int fz, int fy, int fx, int tz, int ty, int tx, int gym) {
        if (st == -1) {
            return -1;
        }

        if (fo < 0) {
            fo = FoBuild.searchFoIndex(fz, fy, fx);
        }

        if (fo == -1) {
            fo = FoBuild.searchFoIndex(tz, ty, tx);
        }

        if (fo == -1) {
            fo = add(st);
        }

        return FoBuild.add(yard, fo, ri, fz, fy, fx, tz, ty, tx, gym);
    }

    /// <summary>
    /// Scans every slot, free or not.
    /// </summary>
    public static void changeStation(int f, int t) {
        for (int i = 0; i < size(); ++i) {
            if (m_st[i] == f) {
                m_st[i] = (short)t;
            }
        }
    }

    /// <summary>
    /// sba must hold at least getDiaCount() entries; pasteDia does the reverse copy.
    /// </summary>
    public static void copyDia(int n, sbyte[] sba) {
        for (int i = 0; i < Sub.getDiaCount(); ++i) {
            sba[i] = m_DD[n * Sub.getDiaCount() + i];
        }
    }

    public static int count() {
        int validCount = 0;
        for (int i = size() - 1; i >= 0; --i) {
            if (isValid(i) != 0) {
                validCount++;
            }
        }

        return validCount;
    }

    /// <summary>
    /// Unlike searchFoBuild_Station, gathers the builds of every valid form at the station, not
    /// just the first.
    /// </summary>
    public static int[] getAllFoBuild_Station(int st) {
        int[] builds = new int[0];
        int[] forms = getAll_Station(st);
        for (int i = forms.Length - 1; i >= 0; --i) {
            builds = TUJLib.arrayadd(builds, FoBuild.getAll_Form(forms[i]));
        }

        return builds;
    }

    public static int[] getAll_Station(int st) {
        int[] forms = new int[0];
        for (int i = size() - 1; i >= 0; --i) {
            if (isValid(i) != 0 && m_st[i] == st) {
                forms = TUJLib.aht(forms, i);
            }
        }

        return forms;
    }

    /// <summary>
    /// Returns the build that contains the midpoint of the form's length, found by walking from
    /// endpoint 0.
    /// </summary>
    public static int getCenterFB(int n) {
        return getFB_um(n, getLength_um(n) / 2L);
    }

    public static int getCenterRI(int n) {
        return FoBuild.getRI(getCenterFB(n));
    }

    public static long getCenterUM(int n) {
        // Walks the chain of builds from endpoint 0, subtracting each build's length, until the
        // remaining half-length fits inside the current build. The result is the offset into that
        // build, not into the whole form. The previous build is passed as prev so that getNeighbor
        // moves forward.
        long remaining = getLength_um(n) / 2L;
        int fb = getFB(n, 0);
        int prev = -1;
        long buildLength;

        while (true) {
            buildLength = FoBuild.getLength_um(fb);
            if (remaining <= buildLength) {
                break;
            }

            remaining -= buildLength;
            int neighbor = FoBuild.getNeighbor(fb, prev);
            prev = fb;
            fb = neighbor;
        }

        return remaining;
    }

    public static int getFB_um(int n, long um) {
        return FoBuild.getFB_um(getFB(n, 0), um);
    }

    /// <summary>
    /// Reading past the end grows the arrays first, so an unknown slot reads its new default entry
    /// instead of throwing.
    /// </summary>
    public static sbyte getDD(int n, int t) {
        if (size() <= n) {
            resize(n + 1);
        }

        return m_DD[n * Sub.getDiaCount() + t];
    }

    /// <summary>
    /// Joins the coordinates of both endpoint builds, endpoint 0 first.
    /// </summary>
    public static int[] getRZYX(int n) {
        return TUJLib.arrayadd(FoBuild.getRZYX(getFB(n, 0)), FoBuild.getRZYX(getFB(n, 1)));
    }

    public static int getGYM(int n) {
        return FoBuild.getGYM_fi(n);
    }

    /// <summary>
    /// Returns the smallest FoBuild.getGYM_fi over valid forms at station si, or int.MaxValue when
    /// none match.
    /// </summary>
    public static int getGYM_si(int si) {
        int lowest = int.MaxValue;
        for (int i = 0; i < size(); i++) {
            if (isValid(i) != 0 && m_st[i] == si && (int)FoBuild.getGYM_fi(i) < lowest) {
                lowest = FoBuild.getGYM_fi(i);
            }
        }

        return lowest;
    }

    public static int getLength(int n) {
        return FoBuild.getFormTotalLength(n);
    }

    public static long getLength_um(int n) {
        return FoBuild.getFormTotalLength_um(n);
    }

    /// <summary>
    /// p selects endpoint 0 or 1; a free or out-of-range slot returns -1.
    /// </summary>
    public static int getFB(int n, int p) {
        if (isValid(n) == 0) {
            return -1;
        }

        return m_afb[n * 2 + p];
    }

    /// <summary>
    /// Returns the rail of endpoint p with the build's 0x4000 flag moved to bit 30: 0x4000 times
    /// 65536 is 0x40000000. The low 14 bits of fb are the build index.
    /// </summary>
    public static int getRI(int n, int p) {
        int fb = getFB(n, p);
        if (fb < 0) {
            return -1;
        }

        return FoBuild.getRI(fb & 0x3FFF) ^ ((fb & 0x4000) * 65536);
    }

    public static int getSt(int n) {
        if (isValid(n) != 0) {
            return m_st[n];
        }

        return -1;
    }

    public static int getSt_fb(int fb) {
        return getSt(FoBuild.getFo(fb));
    }

    public static int getValue(int n, int ym) {
        return FoBuild.getValue_fi(n, ym);
    }

    /// <summary>
    /// Sums getValue over the slots whose station equals si; isValid is not checked.
    /// </summary>
    public static int getValue_si(int si, int ym) {
        int total = 0;
        for (int i = 0; i < size(); i++) {
            if (m_st[i] == si) {
                total += getValue(i, ym);
            }
        }

        return total;
    }

    /// <summary>
    /// Scans every dia index, starting at Sub.getDiaIndex() and wrapping. With a count of 24 and a
    /// current index of 20, it checks 20 to 23, then 0 to 19. Returns the first index whose entry
    /// is 32 or more, or -1.
    /// </summary>
    public static int getStartDiaIndex(int n) {
        int diaCount = Sub.getDiaCount();
        for (int i = 0; i < diaCount; i++) {
            int diaIndex = Sub.getDiaIndex();
            diaIndex += i;
            diaIndex %= diaCount;
            if (getDD(n, diaIndex) >= 32) {
                return diaIndex;
            }
        }

        return -1;
    }

    public static byte isHaichi(int n) {
        return (byte)((getStartDiaIndex(n) < 0) ? 0 : 1);
    }

    /// <summary>
    /// Masking with 0x3FFFFFFF drops the bit-30 flag that getRI adds, so either endpoint on rail ri
    /// matches.
    /// </summary>
    public static byte isUseRail(int n, int ri) {
        return (byte)((((getRI(n, 0) & 0x3FFFFFFF) != ri && (getRI(n, 1) & 0x3FFFFFFF) != ri) ? 0 : 1));
    }

    public static byte isYard(int i) {
        return FoBuild.isYard(getFB(i, 0) & 0x3FFF);
    }

    public static byte isValid(int i) {
        if (i < 0 || size() <= i) {
            return 0;
        }

        if (m_st[i] != -1) {
            return 1;
        }

        return 0;
    }

    public static void pasteDia(int n, sbyte[] sba) {
        for (int i = 0; i < Sub.getDiaCount(); ++i) {
            m_DD[n * Sub.getDiaCount() + i] = sba[i];
        }
    }

    /// <summary>
    /// Frees the slot by setting its station to -1 and returns the old station. The arrays keep
    /// their size, and add later reuses the slot.
    /// </summary>
    public static int remove(int n) {
        if (isValid(n) == 0) {
            return -1;
        }

        int result = m_st[n];
        m_st[n] = -1;
        return result;
    }

    /// <summary>
    /// When FoBuild's result has 0x4000 set, returns the station of the form in its low 14 bits,
    /// else -1. The form itself is not freed here.
    /// </summary>
    public static int remove_rail(int ri) {
        int fo = FoBuild.remove_rail(ri);
        if ((fo & 0x4000) == 0) {
            return -1;
        }

        return getSt(fo & 0x3FFF);
    }

    /// <summary>
    /// When FoBuild's result has 0x4000 set, the form in its low 14 bits is freed as well; the raw
    /// result is returned either way.
    /// </summary>
    public static int removeFoBuild(int fz, int fy, int fx, int tz, int ty, int tx) {
        int fo = FoBuild.remove(fz, fy, fx, tz, ty, tx);
        if ((fo & 0x4000) != 0) {
            remove(fo & 0x3FFF);
        }

        return fo;
    }

    public static int removeFoBuild_rail(int ri) {
        int fo = FoBuild.remove_rail(ri);
        // The fo >= 0 test matters because -1 has every bit set, including 0x4000.
        if (fo >= 0 && (fo & 0x4000) != 0) {
            remove(fo & 0x3FFF);
        }

        return fo;
    }

    /// <summary>
    /// All four arrays follow the slot count: m_DD keeps getDiaCount() entries per slot and m_afb
    /// keeps two. m_st is given -1 for new slots, the value that marks them free.
    /// </summary>
    public static void resize(int i) {
        m_st = TUJLib.arrayresize(m_st, i, -1);
        m_no = TUJLib.arrayresize(m_no, i);
        m_DD = TUJLib.arrayresize(m_DD, i * Sub.getDiaCount(), 2);
        m_afb = TUJLib.arrayresize(m_afb, i * 2);
    }

    /// <summary>
    /// Flipping bit 30 looks for an endpoint on the same rail whose flag, as getRI reports it, is
    /// the opposite one; slot n is skipped. On a match the other endpoint's build index is
    /// returned, so the search steps across that form.
    /// </summary>
    public static int searchFoBuild(int rib, int n) {
        rib ^= 0x40000000;
        for (int i = size() - 1; i >= 0; --i) {
            if (isValid(i) == 0) {
                continue;
            }

            if (i == n) {
                continue;
            }

            if (getRI(i, 0) == rib) {
                return getFB(i, 1) & 0x3FFF;
            }

            if (getRI(i, 1) == rib) {
                return getFB(i, 0) & 0x3FFF;
            }
        }

        return -1;
    }

    public static int searchIndex_rib(int rib, int n) {
        return FoBuild.getFo(searchFoBuild(rib, n));
    }

    public static int searchIndex(int z, int y, int x) {
        return FoBuild.searchFoIndex(z, y, x);
    }

    public static int[] searchIndex(int y, int x) {
        return FoBuild.searchFoIndex(y, x);
    }

    /// <summary>
    /// myx holds (y, x) pairs, read from the last pair back.
    /// </summary>
    public static int[] searchIndex_myx(int[] myx) {
        int[] forms = new int[0];
        for (int i = myx.Length - 2; i >= 0; i -= 2) {
            forms = TUJLib.arrayadd(forms, searchIndex_myx(myx[i], myx[i + 1]));
        }

        return forms;
    }

    public static int[] searchIndex_myx(int my, int mx) {
        return FoBuild.searchFormIndex_myx(my, mx);
    }

    public static int[] searchIndex_gyx(int gy, int gx) {
        return FoBuild.searchFoIndex_gyx(gy, gx);
    }

    public static int[] searchIndex_ryx(int ry, int rx) {
        return FoBuild.searchFoIndex(ry, rx);
    }

    /// <summary>
    /// Returns the form index of the build on rail ri, taken from FoBuild.m_fo, or -1.
    /// </summary>
    public static int searchIndex_ri(int ri) {
        int fb = FoBuild.searchIndex_rail(ri);
        if (fb >= 0) {
            return FoBuild.m_fo[fb & 0x3FFF];
        }

        return -1;
    }

    /// <summary>
    /// Returns the builds of the lowest-indexed valid form at station sn only, or null rather than
    /// an empty array when none exists.
    /// </summary>
    public static int[] searchFoBuild_Station(int sn) {
        for (int i = 0; i < size(); i++) {
            if (isValid(i) != 0 && m_st[i] == sn) {
                return FoBuild.getAll_Form(i);
            }
        }

        return null;
    }

    public static int searchStIndex(int y, int x) {
        return getSt(searchIndex(-1, y, x));
    }

    /// <summary>
    /// Overwrites the found form indices in place with their stations before the repeat removal.
    /// </summary>
    public static int[] searchStIndex_myx(int my, int mx) {
        int[] array = searchIndex_myx(my, mx);
        for (int i = array.Length - 1; i >= 0; i--) {
            array[i] = m_st[array[i]];
        }

        return TUJLib.eraseRepeat(array);
    }

    /// <summary>
    /// Returns the station of the first form found at that point, or -1.
    /// </summary>
    public static int searchStIndex_gyx(int gy, int gx) {
        int[] forms = searchIndex_gyx(gy, gx);
        if (forms.Length == 0) {
            return -1;
        }

        return m_st[forms[0]];
    }

    public static int searchStIndex_rail(int ri) {
        return getSt(FoBuild.searchForm_rail(ri));
    }

    /// <summary>
    /// The value is stored as short, so v must fit in 16 bits.
    /// </summary>
    public static void setFB(int n, int p, int v) {
        m_afb[n * 2 + p] = (short)v;
    }

    public static int size() {
        return m_st.Length;
    }
}
