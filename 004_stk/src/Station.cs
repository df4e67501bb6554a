/*
 * Keeps the station table as parallel static arrays indexed by slot: m_y of -1 marks a free slot,
 * and size() is the length of m_y. Stations come from form buildings placed along rails or from
 * station buildings, through add, addFoBuild and addStBuild; each building's mesh cells go into
 * the m_my/m_mx/m_mi lookup, so cell searches return the owning station. Removing a building first
 * looks up its station, then moves that station to another of its buildings through changeStation
 * or frees the slot, and renewMesh rebuilds the lookup from scratch. Each station also has an
 * 18-byte name generated from a 16x16 grid of place names, a waiting-traveler list, and a two-day
 * record of its best-rated train that nextDay rolls over.
 */
using jp.sytelio.free;
using jp.sytelio.free.stk;
using TUJ = nstu.TUJLib;
using J_String = nsj.String; using dratanix;

internal unsafe class Station
{
    /// <summary>
    /// Upper bound on slot indices for add; resize itself does not check it.
    /// </summary>
    public static int m_max;
    /// <summary>
    /// Mesh row of each station, with -1 marking a free slot; size() is this array's length, so
    /// every other per-station array is resized to match it.
    /// </summary>
    public static short[] m_y;
    public static short[] m_x;
    public static int[] m_PDH;
    public static int[] m_PDO;
    /// <summary>
    /// A negative value marks the station as a yard (see isYard); add sets it to -1 for yards and 0
    /// otherwise.
    /// </summary>
    public static int[] m_PLM;
    public static int[] m_PTM;
    /// <summary>
    /// Names packed as 18 bytes per slot, so station n occupies bytes n*18 to n*18+17.
    /// </summary>
    public static sbyte[] m_sName;
    public static WaitingRide[] m_wrT;
    /// <summary>
    /// Cached character form of each name, built lazily by getNameCA; every setName overload resets
    /// the entry to null so the cache cannot go stale.
    /// </summary>
    public static char[][] m_wcjName;
    /// <summary>
    /// Mesh lookup table of three parallel arrays: cell row, cell column and owning station index.
    /// setMesh updates an existing cell rather than appending, so each cell appears once when
    /// entries are added only through setMesh.
    /// </summary>
    public static int[] m_my;
    public static int[] m_mx;
    public static int[] m_mi;
    /// <summary>
    /// The A set holds the previous day's best train record and the B set the current day's;
    /// nextDay copies B into A.
    /// </summary>
    public static int[] m_iBadAN;
    public static int[] m_iBadAR;
    public static int[] m_iBadAT;
    public static int[] m_iBadBN;
    public static int[] m_iBadBR;
    public static int[] m_iBadBT;
    /// <summary>
    /// Shared output buffers that getInfoA and getInfoB overwrite and return on every call, so a
    /// caller must copy the contents before the next call.
    /// </summary>
    public static char[] s_wa6;
    public static char[] s_wa10;
    /// <summary>
    /// 256 place names laid out as a 16x16 grid over the map, read by setNameAuto.
    /// </summary>
    public static string[] m_sPlaceName;
    /// <summary>
    /// Eight name affixes: setNameAuto puts indices 0 to 4 before a place name and indices 5 to 7
    /// after it.
    /// </summary>
    public static string[] m_sPlaceAdd;
    
	public static int add(byte yard, int y, int x)
    {
        // Finds the first free slot; if none is free, i ends at size() and the arrays grow by one
        // below.
        int i = 0;
        while (i < size())
        {
            if (m_y[i] == -1)
                break;
            i++;
        }
        if (i >= m_max)
            return -1;
        // A valid station already on this exact cell is returned instead of creating a second one.
        int i1 = 0;
        while (i1 < size())
        {
            if (isValid(i1) != 0 && m_y[i1] == y && m_x[i1] == x)
                return i1;
            i1++;
        }
        if (i == size())
            resize(i + 1);
        m_y[i] = (short)y;
        m_x[i] = (short)x;
        // Defaults for a new station; a yard then overrides PLM to -1 and PDH to 0.
        m_PLM[i] = 0;
        m_PTM[i] = 0;
        m_PDH[i] = 100;
        m_PDO[i] = 0;
        if (yard != 0)
        {
            m_PLM[i] = -1;
            m_PDH[i] = 0;
        }
        // Must run after m_PLM is set, because setNameAuto checks isYard to decide whether to add
        // the yard suffix.
        setNameAuto(i, y, x);
        return i;
    }

	public static int addFoBuild(byte yard, int ri, int fz, int fy, int fx,
        int tz, int ty, int tx, int si, int fi, int gym)
    {
        // With no station given, reuses a station on the rail's cells or next to them, or creates
        // one at the rail's midpoint.
        if (si < 0)
            si = getStIndexNeighbor(yard, fz, fy, fx, tz, ty, tx);
        // Form.addFoBuild returns the new form building index or a negative value; setMeshFo
        // registers its cells and passes either value through.
        int i = setMeshFo(Form.addFoBuild(yard, si, fi, ri, fz, fy, fx, tz, ty, tx, gym));
        return i;
    }

	public static int addStBuild(byte yard, int my, int mx, int st, int gym)
    {
        if (st < 0)
        {
            st = add(yard, my, mx);
            if (st < 0)
                return -1;
        }
        int i1 = StBuild.add(my, mx, st, gym);
        if (i1 < 0)
            return i1;
        // If no station building stands on the station's current anchor cell, the station moves
        // onto this new building, so station buildings take priority over the position set by add.
        if (StBuild.searchIndex(m_y[st], m_x[st]) < 0)
        {
            m_y[st] = (short)my;
            m_x[st] = (short)mx;
        }
        int i = setMeshSB(i1);
        return i;
    }

	public static int addRideWaiting(int n, int tr)
    {
        int[] ary = null;
        // Records the traveler at station n, then spreads travelers over the station's form
        // buildings by index modulo their count: with 3 form buildings, traveler 7 gets ary[1].
        // The station needs at least one form building.
        m_wrT[n].addTraveler(tr);
        ary = Form.getAllFoBuild_Station(n);
        int i = ary[tr % ary.Length];
        return i;
    }

	public static void delWaitingRide(int n, int tr)
    {
        m_wrT[n].delTraveler(tr);
    }

	public static int count()
    {
        // Each of the three counters scans every slot from the top down and skips free slots.
        int i1 = 0;
        int i = size() - 1;
        while (i >= 0)
        {
            if (isValid(i) != 0)
                i1++;
            i--;
        }
        return i1;
    }

	public static int countNoYard()
    {
        int i1 = 0;
        int i = size() - 1;
        while (i >= 0)
        {
            if (isValid(i) != 0 && isYard(i) == 0)
                i1++;
            i--;
        }
        return i1;
    }

	public static int countYard()
    {
        int i1 = 0;
        int i = size() - 1;
        while (i >= 0)
        {
            if (isValid(i) != 0 && isYard(i) != 0)
                i1++;
            i--;
        }
        return i1;
    }

	public static int[] getList()
    {
        int[] ary = null;
        ary = new int[0];
        int i = 0;
        while (i < size())
        {
            // Appends each valid station index together with its current waiting count;
            // TUJ.sortAry then orders the list, with the ordering set by that call's arguments.
            if (isValid(i) != 0)
                ary = TUJ.arrayadd(ary, i, getWaitingNum(i));
            i++;
        }
        int[] ary1 = TUJ.sortAry(ary, 2, 1, 1);
        return ary1;
    }

	public static int getGYM(int n)
    {
        int i;
		// Returns the smaller of the two values, taking station buildings and form buildings
		// together.
		if (StBuild.getGYM_si(n) < Form.getGYM_si(n))
            i = StBuild.getGYM_si(n);
        else
            i = Form.getGYM_si(n);
        return i;
    }

	public static int getValue(int n, int ym)
    {
        // Sum of station-building and form-building values for station n at ym.
        int i = StBuild.getValue_si(n, ym) + Form.getValue_si(n, ym);
        return i;
    }

	public static J_String getName(int my, int mx)
    {
        int[] ary = null;
        // Several stations can share a cell; only the first, lowest index is named, and null is
        // returned when none is there.
        ary = searchIndex_myx(my, mx);
        J_String jjs;
        if (ary.Length > 0)
            jjs = getName(ary[0]);
        else
            jjs = null;
        return jjs;
    }

	public static J_String getName(int n)
    {
        // 19 bytes: the 18 name bytes plus the terminator that getNamecp writes.
        sbyte* cp = stackalloc sbyte[19];
        J_String jjs = new J_String(getNamecp(cp, n));
        return jjs;
    }

	public static char[] getInfoA(int n)
    {
        s_wa6[0] = '評';
        // Score is (PDH + PDO) / 20, capped at 9999 to fit five places. A new non-yard station
        // (100 + 0) shows 5; a new yard (0 + 0) shows 0 and gets no '+' sign.
        int i = (m_PDH[n] + m_PDO[n]) / 20;
        if (i > 9999)
            i = 9999;
        // Writes the score into positions 1 to 5, padded with spaces, after the label character at
        // position 0.
        Sub.IntToWCAry(s_wa6, 1, i, 5, ' ');
        // Puts a '+' directly in front of the first digit, at 5 minus the digit count returned by
        // Sub.getKeta.
        if (i > 0)
            s_wa6[(5 - Sub.getKeta(i))] = '+';
        char[] ac = s_wa6;
        return ac;
    }

	public static char[] getInfoB(int n)
    {
        // Fixed layout "NN:NN RRR%": quotient and remainder of m_iBadAT by 60, each two digits
        // with zeros, then the previous day's rate in three places padded with spaces. For
        // example, 125 becomes "02:05".
        s_wa10[2] = ':';
        s_wa10[5] = ' ';
        s_wa10[9] = '%';
        Sub.IntToWCAry(s_wa10, 0, m_iBadAT[n] / 60, 2, '0');
        Sub.IntToWCAry(s_wa10, 3, m_iBadAT[n] % 60, 2, '0');
        Sub.IntToWCAry(s_wa10, 6, m_iBadAR[n], 3, ' ');
        char[] ac = s_wa10;
        return ac;
    }

	public static char[] getNameCA(int n)
    {
        if (m_wcjName[n] == null)
            m_wcjName[n] = getName(n).toCharArray();
        char[] ac = m_wcjName[n];
        return ac;
    }

	/// <summary>
	/// Copies exactly 18 bytes and writes a 0 at cp[18], so cp must hold at least 19 bytes; returns
	/// the same pointer.
	/// </summary>
	public static sbyte* getNamecp(sbyte* cp, int n)
    {
        int i = 0;
        while (i < 18)
        {
            cp[i] = m_sName[(n * 18 + i)];
            i++;
        }
        cp[18] = 0;
        sbyte* sp = cp;
        return sp;
    }

	public static J_String getName_Form(int n)
    {
        // Form.m_st maps form n to its station index.
        var jjs = getName(Form.m_st[n]);
        return jjs;
    }

	public static int[] getRYX(int i)
    {
        int[] ai = null;
        ai = new int[2];
        // Centre of the station's mesh cell in map units: cell 3 with m_ms 16 gives 3*16 + 8 = 56.
        ai[0] = m_y[i] * Map.m_ms + Map.m_ms / 2;
        ai[1] = m_x[i] * Map.m_ms + Map.m_ms / 2;
        int[] ai1 = ai;
        return ai1;
    }

	public static long getRYXq(int i)
    {
        long l;
        int j;
        int k = m_y[i] * Map.m_ms + Map.m_ms / 2;
        j = m_x[i] * Map.m_ms + Map.m_ms / 2;
        // Same centre point as getRYX, packed into one long by TUJ.toLong.
        l = TUJ.toLong(k, j);
        return l;
    }

	public static int getStIndexNeighbor(byte yard, int fz, int fy, int fx, int tz, int ty, int tx)
    {
        int[] ary = null;
        int i;
        int[] ary1 = null;
        // The z coordinates are not used; only the rail's cell path from Sub.getUseMeshRail,
        // widened by Sub.extendMesh9, is searched.
        ary = Sub.getUseMeshRail(fy, fx, ty, tx, 19);
        ary = Sub.extendMesh9(ary);
        for (i = 0; i < ary.Length; i += 2)
        {
            // The first cell in that list with a registered station decides the result, so the
            // list order picks between nearby stations.
            ary1 = searchStIndex_myx(ary[i], ary[i + 1]);
            if (ary1.Length > 0)
                return ary1[0];
        }
        // With no station nearby, a new one is placed at the rail midpoint in mesh units: fy 100
        // and ty 300 with m_ms 16 give 200/16 = 12.
        int j = add(yard, (fy + ty) / 2 / Map.m_ms, (fx + tx) / 2 / Map.m_ms);
        return j;
    }

	public static int[] getStList(int my, int mx, int len)
    {
        int[] ary = null;
        ary = new int[0];
        int i = size() - 1;
        while (i >= 0)
        {
            // Non-yard stations within Manhattan distance len of the cell; the list comes out in
            // descending index order because the scan runs from the top down.
            if (isValid(i) != 0 && isYard(i) == 0 && (double)FastMath.abs(my - m_y[i]) + (double)FastMath.abs(mx - m_x[i]) <= (float)len)
                ary = TUJ.aht(ary, i);
            i--;
        }
        return ary;
    }

	public static int getWaitingNum(int n)
    {
        int i = m_wrT[n].getNum();
        return i;
    }

	public static byte isOriginStBuild(int y, int x)
    {
        int[] ary = null;
        byte byte0;
        int i = 0;
        int[] ary1 = null;
        // Returns 1 only when the first station on this station-building cell is also the first
        // station whose anchor position is this cell, that is, when the station is anchored on
        // this building.
        ary = StBuild.searchStIndex(y, x);
        if (ary.Length == 0)
            byte0 = 0;
        else
        {
            i = ary[0];
            ary1 = searchIndex_myx(y, x);
            if (ary1.Length > 0 && i == ary1[0])
                return 1;
            else
                return 0;
        }
        return byte0;
    }

	public static byte isValid(int i)
    {
        byte byte0;
        // Checks range first, so out-of-range and negative indices count as free slots rather than
        // throwing.
        if (i < 0 || size() <= i)
            byte0 = 0;
        else if (m_y[i] != -1)
			byte0 = 1;
		else
			byte0 = 0;
        return byte0;
    }

	public static byte isYard(int n)
    {
        byte byte0;
        // Yards are marked only by a negative m_PLM.
        if (m_PLM[n] < 0)
			byte0 = 1;
		else
			byte0 = 0;
        byte byte1 = byte0;
        return byte1;
    }

	public static byte isYard_fi(int fi)
    {
        byte byte0 = Form.isYard(fi);
        return byte0;
    }

	public static void nextDay()
    {
        int i = 0;
        while (i < size())
        {
            // Moves today's best-train record into yesterday's slot and sets today's rate to -1,
            // so the first takeTrain call of the new day with any rate of 0 or more replaces it.
            m_iBadAN[i] = m_iBadBN[i];
            m_iBadAT[i] = m_iBadBT[i];
            m_iBadAR[i] = m_iBadBR[i];
            m_iBadBR[i] = -1;
            i++;
        }
    }

	/// <summary>
	/// Marks slot n free (m_y = -1). Returns 0 when n is not a valid station.
	/// </summary>
	public static byte remove(int n)
    {
        if (isValid(n) == 0)
            return 0;
        m_y[n] = -1;
        return 1;
    }

	public static int[] remove(int y, int x)
    {
        // Removes every station anchored on the cell and returns their indices.
        int[] ai = remove(searchIndex_myx(y, x));
        return ai;
    }

	/// <summary>
	/// Works on the caller's array in place: indices that could not be removed become -1 in it.
	/// </summary>
	public static int[] remove(int[] ai)
    {
        int i = ai.Length - 1;
        while (i >= 0)
        {
            if (remove(ai[i]) == 0)
                ai[i] = -1;
            i--;
        }
        return ai;
    }

	public static void remove_rail(int ri)
    {
        // Form.remove_rail returns the affected station index, which is then re-anchored or freed.
        checkStation(Form.remove_rail(ri));
    }

	public static void checkStation(int n)
    {
        var ai = new int[0];
        // Free slots are ignored.
        if (isValid(n) == 0)
            return;
        ai = searchIndex_myx(m_y[n], m_x[n]);
        // Only the first station on its own cell is relocated; other stations sharing that cell
        // are left in place.
        if (ai.Length == 0 || ai[0] == n)
            changeStation(n);
    }

	public static int removeFoBuild(int fz, int fy, int fx, int tz,
        int ty, int tx)
    {
        int j, i;
        // The station is looked up before the building is removed, because the lookup goes through
        // the building.
        int k = searchStIndex(fz, fy, fx);
        i = Form.removeFoBuild(fz, fy, fx, tz, ty, tx);
        checkStation(k);
        // After removal the mesh table is rebuilt entirely, so cells of the removed building no
        // longer map to the station.
        renewMesh();
        j = i;
        return j;
    }

	public static int removeFoBuild_rail(int ri)
    {
        int i, j;
        // As in removeFoBuild, the station index is taken before removal; a negative result from
        // Form skips the station check and the mesh rebuild.
        int k = searchStIndex_rail(ri);
        j = Form.removeFoBuild_rail(ri);
        if (j < 0)
        {
            i = j;
        }
        else
        {
            checkStation(k);
            renewMesh();
            i = j;
        }
        return i;
    }

	public static int removeStBuild(int y, int x)
    {
        int[] ai = null;
        int j;
        // Station lookup before removal, as above; the station is moved or freed only if it is
        // anchored on the removed building's cell.
        ai = StBuild.searchStIndex(y, x);
        int i = StBuild.remove(y, x);
        if (ai.Length > 0 && m_y[ai[0]] == y && m_x[ai[0]] == x)
            changeStation(ai[0]);
        renewMesh();
        j = i;
        return j;
    }

	public static void renewMesh()
    {
        // Clears the table, then registers form buildings first and station buildings second.
        // Because setMesh overwrites a cell's station, a station building wins a shared cell, and
        // within each loop lower indices win since they are written last.
        m_my = null;
        m_mx = null;
        m_mi = null;
        renewMeshFo();
        renewMeshSB();
    }

	public static void renewMeshFo()
    {
        int i = FoBuild.size() - 1;
        while (i >= 0)
        {
            if (FoBuild.isValid(i) != 0)
                setMeshFo(i);
            i--;
        }
    }

	public static void renewMeshSB()
    {
        int i = StBuild.size() - 1;
        while (i >= 0)
        {
            if (StBuild.isValid(i) != 0)
                setMeshSB(i);
            i--;
        }
    }

	public static int searchMesh(int my, int mx)
    {
        int j, i;
        // An empty table, null after renewMesh, yields -1.
        if (m_my == null)
        {
            j = -1;
        }
        else
        {
            i = m_my.Length - 1;
            while (i >= 0)
            {
                if (m_my[i] == my && m_mx[i] == mx)
                {
                    j = i;
                    return j;
                }
                i--;
            }
            j = -1;
        }
        return j;
    }

	public static void setMesh(int[] myx, int mi)
    {
		if (myx == null)
            return;
        // myx holds row and column pairs; the walk goes from the last pair down to the first.
        int i = myx.Length - 2;
        while (i >= 0)
        {
            setMesh(myx[i], myx[i + 1], mi);
            i -= 2;
        }
    }

	public static void setMesh(int my, int mx, int mi)
    {
        // Updates the station of an existing cell; a new cell is appended to all three arrays
        // together so they stay the same length.
        if (setMesh(searchMesh(my, mx), mi) != 0)
            return;
        m_my = TUJ.aht(m_my, my);
        m_mx = TUJ.aht(m_mx, mx);
        m_mi = TUJ.aht(m_mi, mi);
    }

	public static byte setMesh(int i, int mi)
    {
        byte byte0;
        // A -1 from searchMesh stops the check at i < 0, so m_mi is not read while the table is
        // still null.
        if (i < 0 || i >= m_mi.Length)
        {
            byte0 = 0;
        }
        else
        {
            m_mi[i] = mi;
            byte0 = 1;
        }
        return byte0;
    }

	public static int setMeshFo(int fbi)
    {
        // A failed build index is passed back unchanged so callers see the error code.
        if (fbi < 0)
            return fbi;
        // All cells used by the form building map to the station of its form.
        setMesh(FoBuild.getUseMesh(fbi), Form.m_st[FoBuild.m_fo[fbi]]);
        int i = fbi;
        return i;
    }

	public static int setMeshSB(int sbi)
    {
        var stbuild1 = (StBuild)null;
        // A station building covers a single cell.
        stbuild1 = StBuild.obj[sbi];
        setMesh(stbuild1.m_my, stbuild1.m_mx, stbuild1.m_st);
        int i = sbi;
        return i;
    }

	public static void takeTrain(int si, int ti, int hm, int rate)
    {
        // Keeps the highest-rated train of the day; a tie does not replace the earlier record.
        // After nextDay, a rate of 0 replaces the -1.
        if (m_iBadBR[si] < rate)
        {
            m_iBadBN[si] = ti;
            m_iBadBT[si] = hm;
            m_iBadBR[si] = rate;
        }
    }

	public static void changeStation(int n)
    {
        int[] ary = null;
        // Re-anchors on the station's station building if it has one.
        int i = StBuild.searchStation(n);
        if (i != -1)
        {
            m_y[n] = StBuild.obj[i].m_my;
            m_x[n] = StBuild.obj[i].m_mx;
        }
        else
        {
            ary = Form.searchFoBuild_Station(n);
            if (ary != null)
            {
                // Otherwise uses the centre of its first form building, turned into a cell by
                // truncating division: a centre of 200 with m_ms 16 gives cell 12.
                m_y[n] = (short)(int)((double)FoBuild.getCY(ary[0]) / (float)Map.m_ms);
                m_x[n] = (short)(int)((double)FoBuild.getCX(ary[0]) / (float)Map.m_ms);
            }
            else
            {
                // With no building left, the slot is freed.
                remove(n);
            }
        }
    }

	public static void clearWaitingRide()
    {
        // Brings the waiting lists and the other auxiliary arrays to size() first, so each slot
        // has a WaitingRide to clear.
        resize();
        int i = size() - 1;
        while (i >= 0)
        {
            m_wrT[i].clearTraveler();
            i--;
        }
    }

	public static void resize(int i)
    {
        // Resizes every per-station array to i slots; the name buffer takes 18 bytes per slot.
        m_y = TUJ.arrayresize(m_y, i);
        m_x = TUJ.arrayresize(m_x, i);
        m_PDH = TUJ.ahv(m_PDH, i);
        m_PDO = TUJ.ahv(m_PDO, i);
        m_PLM = TUJ.ahv(m_PLM, i);
        m_PTM = TUJ.ahv(m_PTM, i);
        m_sName = TUJ.arrayresize(m_sName, i * 18);
        m_wrT = arrayresize(m_wrT, i);
        m_wcjName = TUJ.jagresize(m_wcjName, i);
        m_iBadAN = TUJ.arrayresize(m_iBadAN, i);
        m_iBadAR = TUJ.arrayresize(m_iBadAR, i);
        m_iBadAT = TUJ.arrayresize(m_iBadAT, i);
        m_iBadBN = TUJ.arrayresize(m_iBadBN, i);
        m_iBadBR = TUJ.arrayresize(m_iBadBR, i);
        m_iBadBT = TUJ.arrayresize(m_iBadBT, i);
    }

	public static void resize()
    {
        // Resizes only the auxiliary arrays that lag behind size(). The six record arrays are
        // checked through m_iBadAN alone and resized together.
        if (m_wrT == null || m_wrT.Length != size())
            m_wrT = arrayresize(m_wrT, size());
        if (m_wcjName == null || m_wcjName.Length != size())
            m_wcjName = TUJ.jagresize(m_wcjName, size());
        if (m_iBadAN == null || m_iBadAN.Length != size())
        {
            m_iBadAN = TUJ.arrayresize(m_iBadAN, size());
            m_iBadAR = TUJ.arrayresize(m_iBadAR, size());
            m_iBadAT = TUJ.arrayresize(m_iBadAT, size());
            m_iBadBN = TUJ.arrayresize(m_iBadBN, size());
            m_iBadBR = TUJ.arrayresize(m_iBadBR, size());
            m_iBadBT = TUJ.arrayresize(m_iBadBT, size());
        }
    }

	public static WaitingRide[] arrayresize(WaitingRide[] src, int length)
    {
		int i, l;
        WaitingRide[] waitingridea = null;
        waitingridea = new WaitingRide[length];
        int j = 0;
        // Keeps the first min(old, new) entries; with 3 old entries and length 5, entries 0 to 2
        // are kept and 3 and 4 get new WaitingRide objects, so no slot is left null.
        if (src != null)
        {
            int k;
            if (src.Length < length)
                k = src.Length;
            else
                k = length;
            j = k;
            for (i = 0; i < j; i++)
                waitingridea[i] = src[i];

        }
        for (l = j; l < length; l++)
            waitingridea[l] = new WaitingRide();

        WaitingRide[] waitingridea1 = waitingridea;
        return waitingridea1;
    }

	/// <summary>
	/// Exact match on station anchor positions, not on mesh cells covered by buildings; results
	/// come in ascending index order.
	/// </summary>
	public static int[] searchIndex_myx(int my, int mx)
    {
        int i;
        int[] ai = null;
        ai = new int[0];
        for (i = 0; i < size(); i++)
        {
            if (isValid(i) == 0)
                continue;
            if (m_y[i] == my && m_x[i] == mx)
                ai = TUJ.aht(ai, i);
        }
        int[] ai1 = ai;
        return ai1;
    }

	public static int searchIndex_Name(J_String s)
    {
        int j, i;
        for (i = size() - 1; i >= 0; i--)
        {
            // Compares up to 18 bytes of the stored name with the given string and returns the
            // highest matching index, or -1.
            if (isValid(i) != 0 && TUJ.m_strncmp(m_sName, i * 18, s.getBytes(), 0, 18) == 0)
            {
                j = i;
                return j;
            }
        }
        j = -1;
        return j;
    }

	public static int searchStIndex(int z, int y, int x)
    {
        int j;
        // A station building at the point takes priority; otherwise the station of the form
        // building found there is returned.
        int i = StBuild.searchStIndex(z, y, x);
        if (i >= 0)
            j = i;
        else
            j = Form.getSt(FoBuild.searchFoIndex(z, y, x));
        return j;
    }

	public static int[] searchStIndex_gyx(int gy, int gx)
    {
        // Station-building results come first, then form-building results; the same station can
        // appear in both.
        int[] ai = TUJ.aht(StBuild.searchStIndex_gyx(gy, gx), Form.searchStIndex_gyx(gy, gx));
        return ai;
    }

	public static int[] searchStIndex_myx(int[] myx)
    {
        int i;
        int[] ai = null;
        ai = new int[0];
        // Looks up each row and column pair, last pair first, and concatenates the results.
        for (i = myx.Length - 2; i >= 0; i -= 2)
            ai = TUJ.arrayadd(ai, searchStIndex_myx(myx[i], myx[i + 1]));

        int[] ai1 = ai;
        return ai1;
    }

	public static int[] searchStIndex_myx(int my, int mx)
    {
        int i;
        int[] ai = null;
        ai = new int[0];
        int[] ai1;
        if (m_mi == null)
        {
            ai1 = ai;
        }
        else
        {
            // Searches the mesh table, not the anchor positions, so any cell covered by a
            // station's buildings matches; with one entry per cell there is at most one result.
            for (i = m_mi.Length - 1; i >= 0; i--)
                if (m_my[i] == my && m_mx[i] == mx)
                    ai = TUJ.aht(ai, m_mi[i]);

            ai1 = ai;
        }
        return ai1;
    }

	/// <summary>
	/// Single-result form of the mesh lookup, returning -1 when the table is empty or the cell is
	/// missing.
	/// </summary>
	public static int searchStIndex_myx_0(int my, int mx)
    {
        int j, i;
        if (m_mi == null)
        {
            j = -1;
        }
        else
        {
            i = m_mi.Length - 1;
            while (i >= 0)
            {
                if (m_my[i] == my && m_mx[i] == mx)
                {
                    j = m_mi[i];
                    return j;
                }
                i--;
            }
            j = -1;
        }
        return j;
    }

	public static int searchStIndex_rail(int ri)
    {
        int i = Form.searchStIndex_rail(ri);
        return i;
    }

	public static void setName(int n, sbyte* s)
    {
		// Unlike the string overloads, this one ignores free slots.
		if (isValid(n) == 0)
            return;
        m_wcjName[n] = null;
        int i = 0;
        // Copies up to 18 bytes and stops after the terminator, so bytes after a shorter name stay
        // as they were.
        while (i < 18)
        {
            m_sName[(n * 18 + i)] = s[i];
            if (s[i] == 0)
                break;
            i++;
        }
    }

	public static void setName(int n, string s)
    {
        TUJ.toByteAryNull(m_sName, n * 18, s, 18);
        m_wcjName[n] = null;
    }

	public static void setName(int n, J_String s)
    {
        TUJ.toByteAryNull(m_sName, n * 18, s, 18);
        m_wcjName[n] = null;
    }

	public static void setNameAuto(int n, int y, int x)
    {
        J_String jjs = null;
        int i;
        int j;
        int k;
        int l;
        int i1;
        int j1;
        int k1;
        var ai = new int[0];
        // Picks a 16x16 grid region: k1 and j1 are the row and column bands. Rows are flipped, so
        // with m_my 256, y 200 gives k1 12 and, with j1 3, region (15-12)*16+3 = 51.
        k1 = y * 16 / global::jp.sytelio.free.stk.MapBase.m_my;
        j1 = x * 16 / global::jp.sytelio.free.stk.MapBase.m_mx;
        i = (15 - k1) * 16 + j1;
        jjs = new J_String();
        jjs.op_Assign(m_sPlaceName[i]);
        // The yard suffix is added only to this first candidate name.
        if (isYard(n) != 0)
            jjs += "操車場";
        if (searchIndex_Name(new J_String(jjs)) < 0)
        {
            setName(n, jjs);
        }
        else
        {
            // Offset from the centre of the region: with m_my 256 each band is 16 cells, so y 200
            // in band 12 gives 200 - 192 - 8 = 0.
            i1 = y - k1 * global::jp.sytelio.free.stk.MapBase.m_my / 16 - global::jp.sytelio.free.stk.MapBase.m_my / 32;
            l = x - j1 * global::jp.sytelio.free.stk.MapBase.m_mx / 16 - global::jp.sytelio.free.stk.MapBase.m_mx / 32;
            // The larger offset picks a vertical or horizontal direction character by its sign;
            // ties go to the horizontal pair.
            if (TUJ.abs(i1) > TUJ.abs(l))
            {
                if (i1 > 0)
                    jjs.op_Assign("北");
				else
					jjs.op_Assign("南");
            }
            else if (l > 0)
                jjs.op_Assign("東");
			else
				jjs.op_Assign("西");
            jjs += m_sPlaceName[i];
            if (searchIndex_Name(new J_String(jjs)) < 0)
            {
                setName(n, jjs);
                return;
            }
            // Tries the eight affixes in random order; indices below 5 go before the place name,
            // the rest after it.
            ai = Sub.RND_getAry(8);
			for (j = 0; j < 8; j++)
            {
                k = ai[j];
                if (k < 5)
                {
                    jjs.op_Assign(m_sPlaceAdd[k]);
                    jjs += m_sPlaceName[i];
                }
                else
                {
                    jjs.op_Assign(m_sPlaceName[i]);
                    jjs += m_sPlaceAdd[k];
                }
                if (searchIndex_Name(new J_String(jjs)) < 0)
                {
                    setName(n, jjs);
                    return;
                }
            }

            // Last resort with no upper limit: place name, counter and a fixed suffix, trying 1,
            // 2, 3 and so on until the name is unused.
            for (l = 1; ; l++)
            {
                jjs.op_Assign(m_sPlaceName[i]);
                jjs += l;
                jjs += "丁目";
                if (searchIndex_Name(new J_String(jjs)) < 0)
                {
                    setName(n, jjs);
                    break;
                }
            }
        }
    }
    
    public static void setYX(int n, int y, int x)
    {
		// Free slots are ignored so that a write cannot revive a slot.
		if (isValid(n) == 0)
            return;
        m_y[n] = (short)y;
        m_x[n] = (short)x;
    }

    public static int size()
    {
        // Slot count, including free slots.
        int i = m_y.Length;
        return i;
    }

    static Station()
    {
        s_wa6 = new char[6];
        s_wa10 = new char[10];
        // Exactly 256 names, one for each of the 16x16 regions used by setNameAuto.
        m_sPlaceName = new string[256];
        m_sPlaceAdd = new string[8];
        m_sPlaceName[0] = "佐久平";
        m_sPlaceName[1] = "軽井沢";
        m_sPlaceName[2] = "高崎";
        m_sPlaceName[3] = "本庄";
        m_sPlaceName[4] = "深谷";
        m_sPlaceName[5] = "熊谷";
        m_sPlaceName[6] = "行田";
        m_sPlaceName[7] = "羽生";
        m_sPlaceName[8] = "加須";
        m_sPlaceName[9] = "栗橋";
        m_sPlaceName[10] = "幸手";
        m_sPlaceName[11] = "古河";
        m_sPlaceName[12] = "小山";
        m_sPlaceName[13] = "下館";
        m_sPlaceName[14] = "友部";
        m_sPlaceName[15] = "水戸";
        m_sPlaceName[16] = "八千穂";
        m_sPlaceName[17] = "安中";
        m_sPlaceName[18] = "藤岡";
        m_sPlaceName[19] = "寄居";
        m_sPlaceName[20] = "小川町";
        m_sPlaceName[21] = "鴻巣";
        m_sPlaceName[22] = "北本";
        m_sPlaceName[23] = "騎西";
        m_sPlaceName[24] = "鷲宮";
        m_sPlaceName[25] = "久喜";
        m_sPlaceName[26] = "宮代";
        m_sPlaceName[27] = "杉戸";
        m_sPlaceName[28] = "坂東";
        m_sPlaceName[29] = "下妻";
        m_sPlaceName[30] = "石岡";
        m_sPlaceName[31] = "霞ヶ浦";
        m_sPlaceName[32] = "小海";
        m_sPlaceName[33] = "富岡";
        m_sPlaceName[34] = "長瀞";
        m_sPlaceName[35] = "越生";
        m_sPlaceName[36] = "坂戸";
        m_sPlaceName[37] = "鶴ヶ島";
        m_sPlaceName[38] = "川島";
        m_sPlaceName[39] = "桶川";
        m_sPlaceName[40] = "上尾";
        m_sPlaceName[41] = "蓮田";
        m_sPlaceName[42] = "春日部";
        m_sPlaceName[43] = "川間";
        m_sPlaceName[44] = "常総";
        m_sPlaceName[45] = "水街道";
        m_sPlaceName[46] = "つくば";
        m_sPlaceName[47] = "土浦";
        m_sPlaceName[48] = "海尻";
        m_sPlaceName[49] = "三峰口";
        m_sPlaceName[50] = "秩父";
        m_sPlaceName[51] = "高麗川";
        m_sPlaceName[52] = "高萩";
        m_sPlaceName[53] = "霞ヶ関";
        m_sPlaceName[54] = "川越";
        m_sPlaceName[55] = "指扇";
        m_sPlaceName[56] = "大宮";
        m_sPlaceName[57] = "岩槻";
        m_sPlaceName[58] = "越谷";
        m_sPlaceName[59] = "吉川";
        m_sPlaceName[60] = "野田";
        m_sPlaceName[61] = "守谷";
        m_sPlaceName[62] = "取手";
        m_sPlaceName[63] = "牛久";
        m_sPlaceName[64] = "野辺山";
        m_sPlaceName[65] = "奥多摩";
        m_sPlaceName[66] = "吾野";
        m_sPlaceName[67] = "飯能";
        m_sPlaceName[68] = "日高";
        m_sPlaceName[69] = "狭山";
        m_sPlaceName[70] = "富士見";
        m_sPlaceName[71] = "志木";
        m_sPlaceName[72] = "与野";
        m_sPlaceName[73] = "浦和";
        m_sPlaceName[74] = "草加";
        m_sPlaceName[75] = "三郷";
        m_sPlaceName[76] = "流山";
        m_sPlaceName[77] = "柏";
        m_sPlaceName[78] = "我孫子";
        m_sPlaceName[79] = "龍ヶ崎";
        m_sPlaceName[80] = "清里";
        m_sPlaceName[81] = "御嶽";
        m_sPlaceName[82] = "青梅";
        m_sPlaceName[83] = "瑞穂";
        m_sPlaceName[84] = "入間";
        m_sPlaceName[85] = "所沢";
        m_sPlaceName[86] = "新座";
        m_sPlaceName[87] = "朝霞";
        m_sPlaceName[88] = "戸田";
        m_sPlaceName[89] = "川口";
        m_sPlaceName[90] = "竹ノ塚";
        m_sPlaceName[91] = "八潮";
        m_sPlaceName[92] = "松戸";
        m_sPlaceName[93] = "逆井";
        m_sPlaceName[94] = "手賀";
        m_sPlaceName[95] = "利根";
        m_sPlaceName[96] = "小淵沢";
        m_sPlaceName[97] = "五日市";
        m_sPlaceName[98] = "羽村";
        m_sPlaceName[99] = "福生";
        m_sPlaceName[100] = "村山";
        m_sPlaceName[101] = "秋津";
        m_sPlaceName[102] = "清瀬";
        m_sPlaceName[103] = "和光";
        m_sPlaceName[104] = "板橋";
        m_sPlaceName[105] = "赤羽";
        m_sPlaceName[106] = "日暮里";
        m_sPlaceName[107] = "千住";
        m_sPlaceName[108] = "柴又";
        m_sPlaceName[109] = "鎌ヶ谷";
        m_sPlaceName[110] = "白井";
        m_sPlaceName[111] = "印西";
        m_sPlaceName[112] = "韮崎";
        m_sPlaceName[113] = "塩山";
        m_sPlaceName[114] = "秋川";
        m_sPlaceName[115] = "拝島";
        m_sPlaceName[116] = "大和";
        m_sPlaceName[117] = "小平";
        m_sPlaceName[118] = "久留米";
        m_sPlaceName[119] = "石神井";
        m_sPlaceName[120] = "練馬";
        m_sPlaceName[121] = "池袋";
        m_sPlaceName[122] = "上野";
        m_sPlaceName[123] = "押上";
        m_sPlaceName[124] = "小岩";
        m_sPlaceName[125] = "八幡";
        m_sPlaceName[126] = "八千代";
        m_sPlaceName[127] = "成田";
        m_sPlaceName[128] = "甲府";
        m_sPlaceName[129] = "山梨";
        m_sPlaceName[130] = "大月";
        m_sPlaceName[131] = "昭島";
        m_sPlaceName[132] = "立川";
        m_sPlaceName[133] = "国分寺";
        m_sPlaceName[134] = "小金井";
        m_sPlaceName[135] = "三鷹";
        m_sPlaceName[136] = "中野";
        m_sPlaceName[137] = "大久保";
        m_sPlaceName[138] = "秋葉原";
        m_sPlaceName[139] = "亀戸";
        m_sPlaceName[140] = "市川";
        m_sPlaceName[141] = "船橋";
        m_sPlaceName[142] = "勝田台";
        m_sPlaceName[143] = "佐倉";
        m_sPlaceName[144] = "花輪";
        m_sPlaceName[145] = "都留";
        m_sPlaceName[146] = "高尾";
        m_sPlaceName[147] = "八王子";
        m_sPlaceName[148] = "日野";
        m_sPlaceName[149] = "府中";
        m_sPlaceName[150] = "調布";
        m_sPlaceName[151] = "高井戸";
        m_sPlaceName[152] = "代々木";
        m_sPlaceName[153] = "新宿";
        m_sPlaceName[154] = "大手町";
        m_sPlaceName[155] = "日本橋";
        m_sPlaceName[156] = "大島";
        m_sPlaceName[157] = "行徳";
        m_sPlaceName[158] = "津田沼";
        m_sPlaceName[159] = "酒々井";
        m_sPlaceName[160] = "鰍沢口";
        m_sPlaceName[161] = "河口湖";
        m_sPlaceName[162] = "相模原";
        m_sPlaceName[163] = "橋本";
        m_sPlaceName[164] = "多摩";
        m_sPlaceName[165] = "稲城";
        m_sPlaceName[166] = "稲田堤";
        m_sPlaceName[167] = "狛江";
        m_sPlaceName[168] = "北沢";
        m_sPlaceName[169] = "渋谷";
        m_sPlaceName[170] = "浜松町";
        m_sPlaceName[171] = "豊洲";
        m_sPlaceName[172] = "葛西";
        m_sPlaceName[173] = "浦安";
        m_sPlaceName[174] = "習志野";
        m_sPlaceName[175] = "四街道";
        m_sPlaceName[176] = "身延";
        m_sPlaceName[177] = "御殿場";
        m_sPlaceName[178] = "愛川";
        m_sPlaceName[179] = "原当麻";
        m_sPlaceName[180] = "町田";
        m_sPlaceName[181] = "百合丘";
        m_sPlaceName[182] = "生田";
        m_sPlaceName[183] = "登戸";
        m_sPlaceName[184] = "大橋";
        m_sPlaceName[185] = "目黒";
        m_sPlaceName[186] = "品川";
        m_sPlaceName[187] = "有明";
        m_sPlaceName[188] = "木場";
        m_sPlaceName[189] = "舞浜";
        m_sPlaceName[190] = "幕張";
        m_sPlaceName[191] = "穴川";
        m_sPlaceName[192] = "内船";
        m_sPlaceName[193] = "松田";
        m_sPlaceName[194] = "秦野";
        m_sPlaceName[195] = "座間";
        m_sPlaceName[196] = "林間";
        m_sPlaceName[197] = "長津田";
        m_sPlaceName[198] = "青葉";
        m_sPlaceName[199] = "溝の口";
        m_sPlaceName[200] = "大岡山";
        m_sPlaceName[201] = "戸越";
        m_sPlaceName[202] = "大井";
        m_sPlaceName[203] = "天王洲";
        m_sPlaceName[204] = "青海";
        m_sPlaceName[205] = "稲毛";
        m_sPlaceName[206] = "千葉";
        m_sPlaceName[207] = "都賀";
        m_sPlaceName[208] = "富士";
        m_sPlaceName[209] = "国府津";
        m_sPlaceName[210] = "伊勢原";
        m_sPlaceName[211] = "海老名";
        m_sPlaceName[212] = "大和";
        m_sPlaceName[213] = "仁保川";
        m_sPlaceName[214] = "西谷";
        m_sPlaceName[215] = "中原";
        m_sPlaceName[216] = "小杉";
        m_sPlaceName[217] = "馬込";
        m_sPlaceName[218] = "鎌田";
        m_sPlaceName[219] = "昭和島";
        m_sPlaceName[220] = "羽田";
        m_sPlaceName[221] = "五井";
        m_sPlaceName[222] = "蘇我";
        m_sPlaceName[223] = "誉田";
        m_sPlaceName[224] = "三島";
        m_sPlaceName[225] = "熱海";
        m_sPlaceName[226] = "小田原";
        m_sPlaceName[227] = "厚木";
        m_sPlaceName[228] = "湘南台";
        m_sPlaceName[229] = "戸塚";
        m_sPlaceName[230] = "保土谷";
        m_sPlaceName[231] = "鴨居";
        m_sPlaceName[232] = "菊名";
        m_sPlaceName[233] = "尻手";
        m_sPlaceName[234] = "川崎";
        m_sPlaceName[235] = "大師";
        m_sPlaceName[236] = "浮島";
        m_sPlaceName[237] = "姉ヶ崎";
        m_sPlaceName[238] = "市原";
        m_sPlaceName[239] = "茂原";
        m_sPlaceName[240] = "沼津";
        m_sPlaceName[241] = "伊東";
        m_sPlaceName[242] = "平塚";
        m_sPlaceName[243] = "茅ヶ崎";
        m_sPlaceName[244] = "藤沢";
        m_sPlaceName[245] = "大船";
        m_sPlaceName[246] = "磯子";
        m_sPlaceName[247] = "横浜";
        m_sPlaceName[248] = "神奈川";
        m_sPlaceName[249] = "子安";
        m_sPlaceName[250] = "鶴見";
        m_sPlaceName[251] = "芝浦";
        m_sPlaceName[252] = "扇島";
        m_sPlaceName[253] = "木更津";
        m_sPlaceName[254] = "袖ヶ浦";
        m_sPlaceName[255] = "いすみ";
        m_sPlaceAdd[0] = "新";
        m_sPlaceAdd[1] = "上";
        m_sPlaceAdd[2] = "中";
        m_sPlaceAdd[3] = "下";
        m_sPlaceAdd[4] = "武蔵";
        m_sPlaceAdd[5] = "本町";
        m_sPlaceAdd[6] = "公園";
        m_sPlaceAdd[7] = "台";
    }
}
