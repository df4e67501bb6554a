using nstu;
/// <summary>
/// Markers at points of the track where blocks end: type 0 at a rail end, 1 where a block is split,
/// 3 at a speed change or a signal the player set. A slot with type -1 is free.
/// </summary>
internal class Antenna {
	public static sbyte[]	m_t = null;
	public static short[]	m_z = null;
	public static int[]		m_y = null;
	public static int[]		m_x = null;

	/// <summary>
	/// A marker already at z,y,x takes type t and keeps its slot.
	/// </summary>
	public static int add(int t, int z, int y, int x) {
		int		i = searchIndex(z, y, x);
		if(i >= 0) {
			m_t[i] = (sbyte)t;
			return i;
		}
		for(i = 0; i < size() && isValid(i) != 0; i++);
		if(i == size()) resize(i + 1);
		m_t[i] = (sbyte)t;	m_z[i] = (short)z;	m_y[i] = y;	m_x[i] = x;
		return i;
	}
	/// <summary>
	/// Moves the marker at f to t. Returns its index, or -1 when f has none or t has one already.
	/// </summary>
	public static int move(int fz, int fy, int fx, int tz, int ty, int tx) {
		int		i = searchIndex(fz, fy, fx);
		if(i < 0 || searchIndex(tz, ty, tx) >= 0) return -1;
		m_z[i] = (short)tz;	m_y[i] = ty;	m_x[i] = tx;
		return i;
	}
	public static void remove(int z, int y, int x) {
		int		i = searchIndex(z, y, x);
		if(i >= 0) m_t[i] = -1;
	}
	public static void remove(int[] zyx) { remove(zyx[0], zyx[1], zyx[2]); }
	public static int searchIndex(int z, int y, int x) {
		for(int i = size() - 1; i >= 0; i--)
			if(isValid(i) != 0 && m_z[i] == z && m_y[i] == y && m_x[i] == x) return i;
		return -1;
	}
	public static int searchIndex(int[] zyx) { return searchIndex(zyx[0], zyx[1], zyx[2]); }
	public static int getType(int i) { return (isValid(i) != 0 ? m_t[i] : -1); }
	public static int getType(int z, int y, int x) { return getType(searchIndex(z, y, x)); }
	public static byte setType(int i, int t) {
		if(isValid(i) == 0) return 0;
		m_t[i] = (sbyte)t;
		return 1;
	}
	public static byte isValid(int i) { return (byte)(i < 0 || i >= size() || m_t[i] < 0 ? 0 : 1); }
	/// <summary>
	/// Follows the rail at the marker: 1 when it is an elevated one.
	/// </summary>
	public static byte isElevated(int i) {
		int[]	ra = Rail.getAll_RZYX(m_z[i], m_y[i], m_x[i]);
		return (ra.Length > 0 ? Rail.isElevated(ra[0]) : (byte)0);
	}
	public static void resize(int n) {
		m_t = TUJLib.arrayresize(m_t, n, -1);
		m_z = TUJLib.arrayresize(m_z, n);
		m_y = TUJLib.arrayresize(m_y, n);
		m_x = TUJLib.arrayresize(m_x, n);
	}
	public static int size() { return (m_t == null ? 0 : m_t.Length); }
}
