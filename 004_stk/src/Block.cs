using jp.sytelio.free.stk;

/// <summary>
/// Land blocks: the house and office points built in each (m_swaHP, m_swaOP) and eight trip
/// slots per block for trips that start from its houses (m_swaDH) and from its offices
/// (m_swaDO), each side with the slot it is at (m_sbaIH, m_sbaIO). A slot holds a Destination,
/// -1 for none, or below -1 a back-off count that departH/departO count up. The save file keeps
/// m_sbC (slot positions), m_swC (points) and m_swLVC (land values) compressed; restore rebuilds
/// the tables from them.
/// </summary>
internal class Block : BlockBase
{
	public static short[] m_swaHP = new short[0];
	public static short[] m_swaOP = new short[0];
	public static short[] m_swaDH = new short[0];
	public static short[] m_swaDO = new short[0];
	public static sbyte[] m_sbaIH = new sbyte[0];
	public static sbyte[] m_sbaIO = new sbyte[0];
	public static sbyte[] m_sbC = new sbyte[0];
	public static short[] m_swC = new short[0];
	public static short[] m_swLVC = new short[0];
	public static object[] s_oaC = new object[3];	// the saved forms compress last wrote

	public static void init(int n)
	{
		BlockBase.init(n);
		m_swaHP = new short[n];
		m_swaOP = new short[n];
		m_swaDH = nstu.TUJLib.arrayresize(new short[0], n * 8, (short)-1);
		m_swaDO = nstu.TUJLib.arrayresize(new short[0], n * 8, (short)-1);
		m_sbaIH = new sbyte[n];
		m_sbaIO = new sbyte[n];
		compress();
	}

	public static int size()
	{
		return m_swaHP.Length;
	}

	/// <summary>
	/// Writes the saved forms from the tables.
	/// </summary>
	public static void compress()
	{
		int n = size();
		sbyte[] ix = new sbyte[n * 2];
		short[] p = new short[n * 2];
		System.Array.Copy(m_sbaIH, 0, ix, 0, n);
		System.Array.Copy(m_sbaIO, 0, ix, n, n);
		System.Array.Copy(m_swaHP, 0, p, 0, n);
		System.Array.Copy(m_swaOP, 0, p, n, n);
		m_sbC = nstu.TUJLib.compressSB(ix);
		m_swC = nstu.TUJLib.compressSW(p);
		m_swLVC = nstu.TUJLib.compressSW(m_swaLV);
		s_oaC = new object[] { m_sbC, m_swC, m_swLVC };
	}

	/// <summary>
	/// Rebuilds the tables from the saved forms when a load has put others in their place; the
	/// trip slots start empty, to be filled again by Destination.renewBlockDestiantion.
	/// </summary>
	public static void restore()
	{
		if (s_oaC[0] == m_sbC && s_oaC[1] == m_swC && s_oaC[2] == m_swLVC)
		{
			return;
		}
		short[] p = nstu.TUJLib.decompressSW(m_swC);
		int n = p.Length / 2;
		short[] lv = nstu.TUJLib.decompressSW(m_swLVC);
		sbyte[] ix = nstu.TUJLib.decompressSB(m_sbC);
		init(n);
		for (int i = 0; i < n; i++)
		{
			m_swaHP[i] = p[i];
			m_swaOP[i] = p[n + i];
			m_swaLV[i] = (i < lv.Length) ? lv[i] : (short)0;
			m_sbaIH[i] = (i < ix.Length) ? ix[i] : (sbyte)0;
			m_sbaIO[i] = (n + i < ix.Length) ? ix[n + i] : (sbyte)0;
		}
		compress();
	}

	public static int toIndex(int by, int bx)
	{
		if (by < 0 || by >= Sub.m_iBY || bx < 0 || bx >= Sub.m_iBX)
		{
			return -1;
		}
		return by * Sub.m_iBX + bx;
	}

	public static void addHP(int by, int bx, int v)
	{
		int i = toIndex(by, bx);
		if (i >= 0)
		{
			m_swaHP[i] = (short)(m_swaHP[i] + v);
			compress();
		}
	}

	public static void addOP(int by, int bx, int v)
	{
		int i = toIndex(by, bx);
		if (i >= 0)
		{
			m_swaOP[i] = (short)(m_swaOP[i] + v);
			compress();
		}
	}

	/// <summary>
	/// Room left for houses in the block: its land value less the house points built; negative
	/// when the block holds more than its land carries, -1 outside the map.
	/// </summary>
	public static int getHIn(int by, int bx)
	{
		int i = toIndex(by, bx);
		return (i < 0) ? (-1) : (getLandValue(i) - m_swaHP[i]);
	}

	public static int getOIn(int by, int bx)
	{
		int i = toIndex(by, bx);
		return (i < 0) ? (-1) : (getLandValue(i) - m_swaOP[i]);
	}

	public static byte isHouse(int bi)
	{
		return (byte)((m_swaHP[bi] >= m_swaOP[bi]) ? 1 : 0);
	}

	public static void orLandValue(int bi, int v)
	{
		setLandValue(bi, getLandValue(bi) | v);
		compress();
	}

	/// <summary>
	/// The trip in a random slot of block bi, from its houses (h 0) or offices (h 1); -1 when the
	/// slot holds none.
	/// </summary>
	public static int getDestination(int bi, int h)
	{
		short[] a = (h == 0) ? m_swaDH : m_swaDO;
		int d = a[bi * 8 + Sub.RND_get(8)];
		return (d < 0) ? (-1) : d;
	}

	/// <summary>
	/// Moves block bi's house side to its next slot and returns what the slot holds.
	/// </summary>
	public static int getDestinationH(int bi)
	{
		m_sbaIH[bi] = (sbyte)((m_sbaIH[bi] + 1) % 8);
		return m_swaDH[bi * 8 + m_sbaIH[bi]];
	}

	public static int getDestinationO(int bi)
	{
		m_sbaIO[bi] = (sbyte)((m_sbaIO[bi] + 1) % 8);
		return m_swaDO[bi * 8 + m_sbaIO[bi]];
	}

	public static int getDestinationIdxH(int bi)
	{
		return m_sbaIH[bi];
	}

	public static int getDestinationIdxO(int bi)
	{
		return m_sbaIO[bi];
	}

	public static void setDestinationH(int bi, int di)
	{
		m_swaDH[bi * 8 + m_sbaIH[bi]] = (short)di;
	}

	public static void setDestinationO(int bi, int di)
	{
		m_swaDO[bi * 8 + m_sbaIO[bi]] = (short)di;
	}

	/// <summary>
	/// Enters trip di in a free slot of block bi, on the house side (h 1) or the office side.
	/// </summary>
	public static void addDestination(int bi, int di, byte h)
	{
		short[] a = (h != 0) ? m_swaDH : m_swaDO;
		for (int i = 0; bi >= 0 && i < 8; i++)
		{
			if (a[bi * 8 + i] < 0)
			{
				a[bi * 8 + i] = (short)di;
				return;
			}
		}
	}

	/// <summary>
	/// Takes trip di out of every block.
	/// </summary>
	public static void delDestination(int di)
	{
		for (int bi = size() - 1; bi >= 0; bi--)
		{
			delDestination(bi, di);
		}
	}

	public static void delDestination(int bi, int di)
	{
		for (int i = 0; i < 8; i++)
		{
			if (m_swaDH[bi * 8 + i] == di)
			{
				m_swaDH[bi * 8 + i] = -1;
			}
			if (m_swaDO[bi * 8 + i] == di)
			{
				m_swaDO[bi * 8 + i] = -1;
			}
		}
	}
}
