/// <summary>
/// Roads that grow out from station buildings: the station building that owns each (m_sb, -1
/// for a free slot), the road's tip cell (m_my, m_mx) and its heading (m_vy, m_vx).
/// </summary>
internal class RoadExtend
{
	public static short[] m_sb = new short[0];
	public static short[] m_my = new short[0];
	public static short[] m_mx = new short[0];
	public static sbyte[] m_vy = new sbyte[0];
	public static sbyte[] m_vx = new sbyte[0];

	public static int add(int sb, int my, int mx, int vy, int vx)
	{
		int i;
		for (i = 0; i < size() && isValid(i) != 0; i++)
		{
		}
		if (i == size())
		{
			resize(i + 1);
		}
		m_sb[i] = (short)sb;
		m_my[i] = (short)my;
		m_mx[i] = (short)mx;
		m_vy[i] = (sbyte)vy;
		m_vx[i] = (sbyte)vx;
		return i;
	}

	/// <summary>
	/// The tip moves one cell along the heading.
	/// </summary>
	public static void advance(int i)
	{
		m_my[i] = (short)(m_my[i] + m_vy[i]);
		m_mx[i] = (short)(m_mx[i] + m_vx[i]);
	}

	public static void erase(int i)
	{
		m_sb[i] = -1;
	}

	/// <summary>
	/// Ends the roads whose tip is on cell my,mx.
	/// </summary>
	public static void erase(int my, int mx)
	{
		for (int i = 0; i < size(); i++)
		{
			if (isValid(i) != 0 && m_my[i] == my && m_mx[i] == mx)
			{
				erase(i);
			}
		}
	}

	/// <summary>
	/// Ends the roads of station building sb.
	/// </summary>
	public static void removeStBuild(int sb)
	{
		for (int i = 0; i < size(); i++)
		{
			if (isValid(i) != 0 && m_sb[i] == sb)
			{
				erase(i);
			}
		}
	}

	public static byte isValid(int i)
	{
		return (byte)((i >= 0 && i < size() && m_sb[i] >= 0) ? 1 : 0);
	}

	public static void resize(int n)
	{
		m_sb = nstu.TUJLib.arrayresize(m_sb, n, (short)-1);
		m_my = nstu.TUJLib.arrayresize(m_my, n);
		m_mx = nstu.TUJLib.arrayresize(m_mx, n);
		m_vy = nstu.TUJLib.arrayresize(m_vy, n);
		m_vx = nstu.TUJLib.arrayresize(m_vx, n);
	}

	public static int size()
	{
		return m_sb.Length;
	}
}
