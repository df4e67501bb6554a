/*
 * Manages block sections: each block has a state in m_ti and a list of rail indices in m_jri. It
 * splits blocks at points with two rail ends and merges them when an antenna is erased, keeping
 * antennas and signals in step. It recomputes signal states from which blocks hold a train. Every
 * change to the blocks sets m_bCreateRI to 0, and getRI, which getConnectNum and the signal code
 * call, rebuilds m_jri from Rail before reading it. Rail, Antenna, FoBuild and Bunki are updated
 * together, for example when rails are added or removed.
 */
using TUJLib = nstu.TUJLib;
using System; using System.Collections.Generic; internal class Heisoku {
	/// <summary>
	/// -3 is a free or removed slot, -1 is a block with no train, -2 is used only inside delTrain,
	/// and values of 0 or more are train numbers.
	/// </summary>
	public static short[]	m_ti = null;		// 列車番号
	/// <summary>
	/// Per block, the rail indices from Rail.getHeisokuBoth; it goes stale whenever m_bCreateRI is
	/// 0.
	/// </summary>
	public static int[][]	m_jri = null;
	public static byte		m_bCreateRI = 0;

	/// <summary>
	/// Reuses the lowest slot that isValid rejects, or grows by one; resize fills new m_ti slots
	/// with -3.
	/// </summary>
	public static short add() {
		short	n;
		for(n = 0; n < size() && isValid(n) != 0; n++);
		if(n == size()) resize(n + 1);
		m_ti[n] = -1;
		m_bCreateRI = 0;
		return n;
	}
	public static int addFoBuild(byte yard, int fz, int fy, int fx, int tz, int ty, int tx, int si, int fi, int gym) {
		int		fo;
		// Splits the rails at both end points first, so Rail.getIndex can find a rail running
		// between exactly those points.
		Rail.division(fz, fy, fx);
		Rail.division(tz, ty, tx);
		fo = Station.addFoBuild(yard, Rail.getIndex(fz, fy, fx, tz, ty, tx), fz, fy, fx, tz, ty, tx, si, fi, gym);
		if(fo < 0) return fo;
		int	fri = FoBuild.m_fo[fo];
		int[]	rzyx = Form.getRZYX(fri);
		Rail.renewFormRIRP(fri);
		// rzyx holds flat z, y, x triples gathered before and after renewFormRIRP, so points of
		// both the old and the new form are rechecked.
		rzyx = TUJLib.arrayadd(rzyx, Form.getRZYX(fri));
		checkSignalAntennaHeisoku(rzyx);
		return fo;
	}
	public static int addSignalAntennaHeisoku(int z, int y, int x, int t) {
		int		hs = Rail.getHS(z, y, x);
		if(Antenna.setType(division(z, y, x), t) != 0) return hs;
		return -1;
	}
	public static void checkSignalAntennaHeisoku(int z, int y, int x) {
		int		si = Antenna.searchIndex(z, y, x);
		// ntyp is the antenna type the point needs now and si the antenna stored there; the
		// branches below bring the stored antenna, signals and blocks into line with ntyp.
		int		ntyp = Rail.investigateAntenna(z, y, x);
		if(si < 0 && ntyp < 0) {
			Rail.eraseSignalAntenna(z, y, x);
		} else {
			int		otyp = Antenna.getType(si);
			if(otyp == ntyp) {
				Rail.setSignalAdd(z, y, x);
			} else if(si < 0 && ntyp >= 0) {
				addSignalAntennaHeisoku(z, y, x, ntyp);
			} else if(si >= 0 && ntyp < 0) {
				eraseSignalAntennaHeisoku(z, y, x);
			} else {
				Antenna.setType(si, ntyp);
				// Type 0 keeps the antenna but drops the signal; other types add the signal back.
				if(ntyp == 0) {
					Rail.removeSignal(z, y, x);
				} else {
					Rail.setSignalAdd(z, y, x);
				}
			}
		}
	}
	public static void checkSignalAntennaHeisoku(int[] zyx) {
		if(zyx == null) return;
		for(int i = 0; i < zyx.Length; i += 3) checkSignalAntennaHeisoku(zyx[i], zyx[i + 1], zyx[i + 2]);
	}
	public static void checkSignalAntennaHeisoku_rail(int ri) {
		if(Rail.isValid(ri) == 0) return;
		checkSignalAntennaHeisoku(Rail.m_iFZ[ri], Rail.m_iFY[ri], Rail.m_iFX[ri]);
		checkSignalAntennaHeisoku(Rail.m_iTZ[ri], Rail.m_iTY[ri], Rail.m_iTX[ri]);
	}
	public static int count() {
		int		n = 0;
		for(int i = size() - 1; i >= 0; i--) if(isValid(i) != 0) n++;
		return n;
	}
	public static void eraseSignalAntennaHeisoku(int z, int y, int x) {
		// Stops when the point still needs an antenna or nothing was erased; otherwise the blocks
		// meeting there are joined and both ends of the rail Rail.merge returns are rechecked.
		if(Rail.investigateAntenna(z, y, x) >= 0) return;	// 標識消せない
		if(Rail.eraseSignalAntenna(z, y, x) == 0) return;
		merge(z, y, x);
		checkSignalAntennaHeisoku_rail(
								Rail.merge(z, y, x));
	}
	public static int getSI(int i, int j) {
		return Rail.getSignal(getRI(i, j));
	}
	public static int getTI_ri(int ri) { return m_ti[Rail.m_iHS[ri]]; }
	public static byte isHaichi_ri(int ri) { return (byte)(getTI_ri(ri) < 0 ? 1 : 0); }
	public static void merge(int rf, int rt) { remove(Rail.mergeHeisoku(rf, rt)); }
	/// <summary>
	/// Joins every rail end at the point into the block of the first end ha[0], and removes the
	/// block that Rail.mergeHeisoku returns.
	/// </summary>
	public static void merge(int z, int y, int x) {
		int[]	ha = null;
		ha = Rail.getAll_StartEnd(z, y, x);
		if(ha == null) return;
		for(int i = 1; i < ha.Length; i++) {
			if(Rail.getHS(ha[0]) != Rail.getHS(ha[i])) merge(ha[i], ha[0]);
		}
	}
	public static void renewForm(int fo) {
		Rail.renewFormRIRP(fo);
		division(Rail.getPosRZYX_um_Form(fo, 0));
		division(Rail.getPosRZYX_um_Form(fo, 1));
	}
	/// <summary>
	/// Gives a fresh block to each valid rail still marked -1 in m_iHS, for example after
	/// removeFoBuild.
	/// </summary>
	public static void checkRail() {
		for(int ri = 0; ri < Rail.size(); ri++) {
			if(Rail.isValid(ri) == 0) continue;
			if(Rail.m_iHS[ri] != -1) continue;
			Rail.changeHeisokuOne(ri, add());
		}
	}
	public static int addRail(int typ, int spd, int fz, int fy, int fx, int tz, int ty, int tx) {
		int		ri = Rail.add(typ, spd, fz, fy, fx, tz, ty, tx);
		if(ri < 0) return -1;
		fz = Rail.m_iFZ[ri];
		fy = Rail.m_iFY[ri];
		fx = Rail.m_iFX[ri];
		tz = Rail.m_iTZ[ri];
		ty = Rail.m_iTY[ri];
		tx = Rail.m_iTX[ri];
		// A new rail with no block gets its own block and type-0 antennas at both ends; ri ^
		// 0x40000000 is the form used for the to end when adding its signal.
		if(Rail.m_iHS[ri] == -1) {
			Rail.m_iHS[ri] = add();
			Antenna.add(0, fz, fy, fx);
			Antenna.add(0, tz, ty, tx);
		}
		if(Antenna.getType(fz, fy, fx) > 0) {
			Rail.addSignal(ri);
			m_bCreateRI = 0;
		}
		if(Antenna.getType(tz, ty, tx) > 0) {
			Rail.addSignal(ri ^ 0x40000000);
			m_bCreateRI = 0;
		}
		return ri;
	}
	public static int removeFoBuild(int fz, int fy, int fx, int tz, int ty, int tx) {
		int		i = FoBuild.searchIndex(fz, fy, fx, tz, ty, tx);
		if(i < 0) return 0;
		// The length and the stored end points are read before Rail.removeFoBuild runs, so the
		// checks below use the values the record held before removal; returns 0 when no record
		// matches.
		int	fn = FoBuild.getFormTotalLength(FoBuild.m_fo[i]);
		int		fiz = FoBuild.m_fz[i];
		int		fiy = FoBuild.m_fy[i];
		int		fix = FoBuild.m_fx[i];
		int		tiz = FoBuild.m_tz[i];
		int		tiy = FoBuild.m_ty[i];
		int		tix = FoBuild.m_tx[i];

		Rail.removeFoBuild(fz, fy, fx, tz, ty, tx);
		checkSignalAntennaHeisoku(fz, fy, fx);
		checkSignalAntennaHeisoku(tz, ty, tx);
		checkSignalAntennaHeisoku(fiz, fiy, fix);
		checkSignalAntennaHeisoku(tiz, tiy, tix);
		checkRail();
		return fn;
	}
	public static byte removeFoBuild_rail(int ri) {
		byte	r = Rail.removeFoBuild_rail(ri);
		return r;
	}
	public static void removeRail(int ri) {
		// FoBuild links and Bunki records on the rail go first; the points Rail.erase returns are
		// then rechecked for antennas.
		removeFoBuild_rail(ri);
		FoBuild.remove_rail(ri);
		Bunki.remove_rail(ri);
		checkSignalAntennaHeisoku(Rail.erase(ri));
	}

	public static void delTrain(int ti) {
		// Two passes: all blocks of the train are freed before any signal is renewed, so
		// renewSignal never sees a neighbouring block of the same train still occupied.
		for(int hs = size() - 1; hs >= 0; hs--)
			if(m_ti[hs] == ti) m_ti[hs] = -2;
		for(int hs = size() - 1; hs >= 0; hs--) {
			if(m_ti[hs] == -2) {
				m_ti[hs] = -1;
				renewSignal(hs);
			}
		}
	}
	/// <summary>
	/// Splits the block at a point with two rail ends, e.g. rails A and B in one block: an antenna
	/// of type 1 is added, B moves to a new block and both get signals. If the ends are already in
	/// different blocks, the existing antenna's index is returned. When no end is found, the rail
	/// is split at the point first.
	/// </summary>
	public static int division(int z, int y, int x) {
		int[]	ri = null;
		ri = Rail.getAll_StartEnd(z, y, x);
		if(ri == null) {
			Rail.division(z, y, x);
			ri = Rail.getAll_StartEnd(z, y, x);
		}
		// No rail, or one or three rail ends at a point, do not split a block.
		if(ri == null || ri.Length == 1 || ri.Length == 3) return -1;
		if(Rail.getHS(ri[0]) != Rail.getHS(ri[1])) {
			return Antenna.searchIndex(z, y, x);
		}
		int		fi = Antenna.add(1, z, y, x);
		Rail.changeHeisokuOne(ri[1], add());
		Rail.addSignal(ri[0]);
		Rail.addSignal(ri[1]);
		m_bCreateRI = 0;
		return fi;
	}
	public static int division(int[] zyx) {
		if(zyx == null) return -1;
		int		n = division(zyx[0], zyx[1], zyx[2]);
		return n;
	}
	public static void erase_Rail(int rn) {
		remove(Rail.eraseHeisoku(rn));
	}
	public static int getSpd(int i) {
		return Rail.getSpd(getRI(i, 0));
	}
	public static int getSignalType(int i) {
		return (getSpd(i) <= 9 ? 0 : 1);
	}
	public static int getTI_Rail(int rn) { return m_ti[Rail.m_iHS[rn]]; }
	/// <summary>
	/// Returns 0 where three rail ends meet, 1 where two ends belong to different blocks, and -1
	/// otherwise.
	/// </summary>
	public static int searchAntenna(int z, int y, int x) {
		int[]	ha = Rail.getAll_StartEnd(z, y, x);
		if(ha == null || ha.Length == 1) return -1;
		if(ha.Length == 3) return 0;
		if(Rail.m_iHS[ha[0]] != Rail.m_iHS[ha[1]]) return 1;
		return -1;
	}

	public static void setTI_Rail(int rn, int v) { m_ti[Rail.m_iHS[rn]] = (short)v; }
	public static byte isValid(int n) { return (byte)(n < 0 || n >= size() || m_ti[n] == -3 ? 0 : 1); }
	public static byte remove(int n) {
		if(n < 0 || n >= size()) return 0;
		// Only marks the slot -3; add reuses it, and m_bCreateRI = 0 forces m_jri to be rebuilt.
		m_ti[n] = -3;
		m_bCreateRI = 0;
		return 1;
	}
	public static void renewSignal(int n) {
		renewSignal_main(n);
		for(int i = 0; i < getConnectNum(n); i++) renewSignal_main(getConnect(n, i));
	}
	/// <summary>
	/// A block with a train sets all its signals to 0; a free block sets them to 5 and, when its
	/// first rail's speed is above 9, sets to 1 those that lead to a missing or occupied neighbour.
	/// </summary>
	public static void renewSignal_main(int n) {
		if(isValid(n) == 0) return;
		if(m_ti[n] >= 0) {
			setSignalSt(n, 0);
		} else {
			setSignalSt(n, 5);
			if(getSignalType(n) > 0) renewSignalConnect(n);
		}
	}
	public static void renewSignalConnect(int n, int i) {
		int		cn = getConnectNum(n);
		// A block with a single rail sets its signal to 1 at once.
		if(cn == 1) {
			setSignalSt(n, 1);
			return;
		}
		for(int j = cn - 1; j >= 0; j--) {
			if(i == j) continue;
			int		cri = getRailConnect(n, i);
			if(cri < 0 || m_ti[Rail.getHS(cri)] >= 0) setSignalSt(n, j, 1);
		}
	}
	public static void renewSignalConnect(int n) {
		for(int i = getConnectNum(n) - 1; i >= 0; i--) renewSignalConnect(n, i);
	}
	public static int getConnect(int n, int i) { return Rail.getHS(getRailConnect(n, i)); }
	/// <summary>
	/// Builds the lists first when they are stale (as getRI does). Returns -1 when block n has no
	/// list, so loops over it run zero times.
	/// </summary>
	public static int getConnectNum(int n) { getRI(n, 0); return (m_jri == null || m_jri.Length <= n || m_jri[n] == null ? -1 : m_jri[n].Length); }
	/// <summary>
	/// Toggles bit 0x40000000 on the block's i-th rail and asks Bunki which rail continues past
	/// that point.
	/// </summary>
	public static int getRailConnect(int n, int i) { return Bunki.getRailConnect(getRI(n, i) ^ 0x40000000); }
	public static int getRI(int i, int j) {
		// Rebuilds all lists at most once per change; the flag is set before renewRail.
		if(m_bCreateRI == 0) {
			m_bCreateRI = 1;
			renewRail();
		}
		// Negative results tell the cases apart: -4 no table, -3 block past the table, -2 no list
		// for the block, -1 index past the list.
		if(m_jri == null) return -4;
		if(m_jri.Length <= i) return -3;
		if(m_jri[i] == null) return -2;
		if(m_jri[i].Length <= j) return -1;
		return m_jri[i][j];
	}
	public static void renewRail(int i) {
		m_jri[i] = Rail.getHeisokuBoth(i);
	}
	public static void renewRail() {
		// Only valid blocks get a list; others stay null, so getRI returns -2 for them.
		m_jri = new int[size()][];
		for(int i = size() - 1; i >= 0; i--) if(isValid(i) != 0) renewRail(i);
	}
	public static void resize(int n) {
		m_ti = TUJLib.arrayresize(m_ti, n, -3);
		m_jri = TUJLib.jagresize(m_jri, n);
	}
	public static void setSignalSt(int i, int j, int v) { Signal.setSt(getSI(i, j), v); }
	public static void setSignalSt(int i, int v) {
		for(int j = getConnectNum(i) - 1; j >= 0; j--) setSignalSt(i, j, v);
	}
	public static int size() { return (m_ti == null ? 0 : m_ti.Length); }
}
