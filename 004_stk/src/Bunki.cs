/*
 * Keeps a registry of records at rail points (z, y, x) in parallel static arrays, with one setting
 * per diagram for each record. A free slot is marked by -1 in m_y, so removed slots are reused.
 * isSet decides whether a point can take a record; add fills the slot and computes a map cell
 * beside the point. getRailConnect reads the bit-0 setting of the record at a rail's end, for the
 * current diagram, to choose which of that rail's two connections continues. init must run first
 * because it sets the arrays through resize(0).
 */
using TUJLib = nstu.TUJLib; using jp.sytelio.free.stk; using dratanix;
using System; using System.Collections.Generic; internal class Bunki {
	public static int		m_max = 0;
	public static int		m_dtSignal = 0;

	/// <summary>
	/// Flat table with Sub.getDiaCount() entries per record: record i, diagram dt is at i *
	/// getDiaCount() + dt, so with 4 diagrams record 2, diagram 1 is entry 9.
	/// </summary>
	public static sbyte[]	m_sbaDia = null;
	public static short[]	m_z = null;
	/// <summary>
	/// Also the slot marker: -1 means free, for isValid, addIndex and remove.
	/// </summary>
	public static int[]		m_y = null;
	public static int[]		m_x = null;
	/// <summary>
	/// Map-cell coordinates that add derives; searchIndexM and searchIndex_myx look records up by
	/// them.
	/// </summary>
	public static short[]	m_my = null;
	public static short[]	m_mx = null;
	public static int[]		m_ri = null;

	public static int add(int z, int y, int x, float d) {
		int		i = addIndex();
		if(i < 0) return -1;
		m_z[i] = (short)z;		m_y[i] = y;		m_x[i] = x;
		for(int dt = 0; dt < Sub.getDiaCount(); dt++) m_sbaDia[i * Sub.getDiaCount() + dt] = 0;

		int[]	rzyxA = Rail.getAll_RZYX(z, y, x);
		float	da = d;
		float	d1 = Rail.getAngleYX360(rzyxA[0], y, x);
		float	d2 = Rail.getAngleYX360(rzyxA[1], y, x);
		float	d1_ = d1, d2_ = d2;
		// Angles are folded into 0..180 so either direction along a line compares equal, e.g. d =
		// 270 and rail angles 90 and 0 give da = 90 and d1_ = 90, so d becomes the other rail's
		// angle, 0.
		if(da >= 180) da -= 180;
		if(d1_ >= 180) d1_ -= 180;
		if(d2_ >= 180) d2_ -= 180;
		if(d1_ == da) {
			d = d2;
		} else if(d2_ == da) {
			d = d1;
		}
		
		// Moves half a cell (Map.m_ms / 2) from (y, x) along d and divides by the cell size, so
		// with d = 0 the cell is the one east of the point.
		m_my[i] = (short)((double)( y + FastMath.sin(d) * Map.m_ms / 2) / Map.m_ms);
		m_mx[i] = (short)((double)( x + FastMath.cos(d) * Map.m_ms / 2) / Map.m_ms);

		return i;
	}
	/// <summary>
	/// Takes the lowest free slot, or grows the arrays by one; returns -1 once m_max slots are all
	/// in use.
	/// </summary>
	public static int addIndex() {
		int		i;
		for(i = 0; i < size() && m_y[i] != -1; i++);
		if(i == size()) {
			// Returns -1 when full.
			if(i == m_max) return -1;
			resize(i + 1);
		}
		return i;
	}
	public static void copyDia(int n, sbyte[] sba) {
		for(int dt = 0; dt < Sub.getDiaCount(); dt++)
			sba[dt] = m_sbaDia[n * Sub.getDiaCount() + dt];
	}
	public static int count() {
		int		n = 0;
		for(int i = size() - 1; i >= 0; i--) if(isValid(i) != 0) n++;
		return n;
	}
	/// <summary>
	/// Returns -1 when the rail has no first connection, the first connection when there is no
	/// second one or the record at the rail's end is straight, and otherwise the second connection.
	/// </summary>
	public static int getRailConnect(int ri) {
		if(ri < 0) return -1;
		int		r0 = Rail.getConnect(ri, 0);
		if(r0 < 0) return -1;
		int		r1 = Rail.getConnect(ri, 1);
		if(r1 < 0) return r0;
		if(isStraight_rail(ri) != 0) return r0;
		return r1;
	}
	public static int getDia(int n, int dt) {
		if(n < 0) return -1;
		return m_sbaDia[n * Sub.getDiaCount() + dt];
	}
	public static void init(int m) {
		m_max = m;
		m_dtSignal = -1;
		resize(0);
	}
	public static byte isElevated(int n) {
		return (byte)(m_z[n] != 0 ? 1 : 0);
	}
	/// <summary>
	/// Returns 1 only when no record is at the point, the point lies on at least one rail that does
	/// not simply end there, no rail contains both (y, x) and (w, v), no rail has an FoBuild, and
	/// at least one rail's angle differs from d by more than 0 and at most 47.
	/// </summary>
	public static byte isSet(int z, int y, int x, float d, int w, int v) {
		int[]		rri;
		if(searchIndex(z, y, x) >= 0) return 0;
		rri = Rail.getAll_RZYX(z, y, x);
		if(rri.Length == 0) return 0;		// 未接続なら設置できない
		if(rri.Length == 1 && (Rail.isStart(rri[0], z, y, x) != 0 || Rail.isEnd(rri[0], z, y, x) != 0))
			return 0;							// 終端では未設置でも設置できない
		byte	b = 0;
		for(int i = 0; i < rri.Length; i++) {
			float	f = TUJLib.diffAngle90f(d, Rail.getAngleYX360f(rri[i], y, x));
			b |= (byte)(f > 0 && f <= 47 ? 1: 0);	// 同一線路上からの設置なのでない
			if(Rail.isPointOnLine(rri[i], z, y, x) != 0 && Rail.isPointOnLine(rri[i], z, w, v) != 0)
				return 0;								// アタッチ角度が同じ
			if(FoBuild.searchIndex_rail(rri[i]) >= 0) return 0;
		}
		return b == 0 ? (byte)0 : (byte)1;
	}
	public static byte isStraight_rail(int ri) {
		// With no record at the rail's end, s is -1, getDia returns -1, bit 0 is set and the
		// result is 0, not straight.
		int		s = searchIndexRZYX(Rail.getEndZYX(ri));
		return isStraight(s);
	}
	public static byte isStraight(int n, int t) {
		// Bit 0 clear means straight, so a setting of 2 is straight and 3 is not.
		return (byte)((getDia(n, t) & 1) == 0 ? 1 : 0);
	}
	public static byte isStraight(int i) {
		return isStraight(i, Sub.getDiaIndex());
	}
	public static byte isValid(int i) {
		return (byte)(size() <= i || i < 0 || m_y[i] == -1 ? 0 : 1);
	}

	public static void pasteDia(int n, sbyte[] sba) {
		for(int dt = 0; dt < Sub.getDiaCount(); dt++)
			m_sbaDia[n * Sub.getDiaCount() + dt] = sba[dt];
	}
	/// <summary>
	/// Only marks the slot free; array lengths stay the same, and addIndex reuses the slot.
	/// </summary>
	public static byte remove(int z, int y, int x) {
		for(int i = size() - 1; i >= 0; i--)
			if(isValid(i) != 0 && m_z[i] == z && m_y[i] == y && m_x[i] == x) {
				m_y[i] = -1;
				return 1;
			}
		return 0;
	}
	public static void remove_rail(int ri) {
		remove(Rail.m_iFZ[ri], Rail.m_iFY[ri], Rail.m_iFX[ri]);
		remove(Rail.m_iTZ[ri], Rail.m_iTY[ri], Rail.m_iTX[ri]);
	}
	public static void renewRI(int n) {
		if(isValid(n) != 0) m_ri[n] = Rail.searchIndexBunkiJoin(m_z[n], m_y[n], m_x[n]);
	}
	public static void renewRI() {
		for(int i = size() - 1; i >= 0; i--) renewRI(i);
	}
	public static void renewSignal(int dt) {
		// Repeated calls for the same diagram return at once; init sets -1 so the first call with
		// any diagram index runs the loop.
		if(m_dtSignal == dt) return;
		m_dtSignal = dt;
		for(int i = size() - 1; i >= 0; i--) {
			int		d = getDia(i, dt);
			if((d & 2) == 0) continue;	// 信号線でない
		}
	}
	public static void resize(int i) {
		m_sbaDia = TUJLib.arrayresize(m_sbaDia, i * Sub.getDiaCount());
		m_z		= TUJLib.arrayresize(m_z, i);
		// m_y gets -1 as its extra argument, the free-slot marker, unlike the other arrays.
		m_y		= TUJLib.arrayresize(m_y, i, -1);
		m_x		= TUJLib.arrayresize(m_x, i);
		m_my	= TUJLib.arrayresize(m_my, i);
		m_mx	= TUJLib.arrayresize(m_mx, i);
		m_ri	= TUJLib.arrayresize(m_ri, i);
	}
	public static int[] searchIndex(int y, int x) {
		int[]	r = new int[0];
		for(int i = 0; i < size(); i++) if(m_y[i] == y && m_x[i] == x) r = TUJLib.arrayadd(r, i);
		return r;
	}
	public static int searchIndex(int z, int y, int x) {
		for(int i = 0; i < size(); i++)
			if(m_z[i] == z && m_y[i] == y && m_x[i] == x) return i;
		return -1;
	}
	public static int searchIndex(int y, int x, byte be) {
		for(int i = 0; i < size(); i++)
			if(isElevated(i) == be && m_y[i] == y && m_x[i] == x) return i;
		return -1;
	}
	public static int[] searchIndex(int[] yx) {
		int[]	i = searchIndex(yx[0], yx[1]);
		return i;
	}
	public static int searchIndexRZYX(int[] zyx) {
		int	i = searchIndex(zyx[0], zyx[1], zyx[2]);
		return i;
	}
	public static int searchIndexM(int my, int mx) {
		for(int i = 0; i < size(); i++) if(isValid(i) != 0 && m_my[i] == my && m_mx[i] == mx) return i;
		return -1;
	}
	public static int[] searchIndex_myx(int my, int mx) {
		int[]	ans = new int[0];
		// Scans from the top, so the indices come out in descending order.
		for(int i = size() - 1; i >= 0; i--)
			if(isValid(i) != 0 && m_my[i] == my && m_mx[i] == mx) ans = TUJLib.arrayadd(ans, i);
		return ans;
	}
	public static void setStat(int n, int v, byte b) {
	}
	public static int size() { return m_y.Length; }
}
