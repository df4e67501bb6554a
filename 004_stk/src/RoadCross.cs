using jp.sytelio.free.stk;
/// <summary>
/// For every road tile, the crossing reached along each of its two directions (slot 0 for
/// directions below 180 degrees, slot 1 for the rest); -1 where none is set. An instance is a tile
/// picked by rnd.
/// </summary>
internal class RoadCross {
	public static int[]	s_ci = null;
	public int	m_my;
	public int	m_mx;

	public RoadCross(int my, int mx) { m_my = my;	m_mx = mx; }
	/// <summary>
	/// Sized to the map that Sub.init set; every slot starts at -1.
	/// </summary>
	public static void init() {
		s_ci = new int[Sub.s_iMY * Sub.s_iMX * 2];
		for(int i = s_ci.Length - 1; i >= 0; i--) s_ci[i] = -1;
	}
	public static int get(int my, int mx, int slot) {
		if(Map.isMYX(my, mx) == 0) return -1;
		return s_ci[(my * Sub.s_iMX + mx) * 2 + slot];
	}
	public static void set(int my, int mx, int slot, int ci) {
		if(Map.isMYX(my, mx) == 0) return;
		s_ci[(my * Sub.s_iMX + mx) * 2 + slot] = ci;
	}
	/// <summary>
	/// A road tile chosen at random, or null when the map has none.
	/// </summary>
	public static RoadCross rnd() {
		int		n = 0;
		for(int i = MapBase.m_my * MapBase.m_mx - 1; i >= 0; i--) if(Map.isRoad(MapBase.m_aTyp[i]) != 0) n++;
		if(n == 0) return null;
		n = Sub.RND_get(n);
		for(int i = MapBase.m_my * MapBase.m_mx - 1; i >= 0; i--)
			if(Map.isRoad(MapBase.m_aTyp[i]) != 0 && n-- == 0) return new RoadCross(i / MapBase.m_mx, i % MapBase.m_mx);
		return null;
	}
}
