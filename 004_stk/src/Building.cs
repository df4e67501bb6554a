using TUJLib = nstu.TUJLib;

/// <summary>
/// Houses (types 28-39) and offices (40-51) on map cells: type, cell, facing in quarter turns
/// (m_an3) and model variant (m_id). A slot whose type is -1 is free. Buildings the player owns
/// are listed in Property.m_bi.
/// </summary>
internal class Building : BaseBuild
{
	public static Building[] obj = new Building[0];
	public static int[] m_id = new int[0];
	public static int s_iNextH;		// round-robin positions of nextHouse / nextOffice
	public static int s_iNextO;
	public static System.Collections.Hashtable s_htDL = new System.Collections.Hashtable();	// lists by block and type

	public sbyte m_type;
	public short m_my;
	public short m_mx;
	public sbyte m_an3;
	public byte m_bOwner;

	public Building()
	{
	}

	public Building(int my, int mx, int t, int a)
	{
		m_type = (sbyte)t;
		m_my = (short)my;
		m_mx = (short)mx;
		m_an3 = (sbyte)a;
	}

	public override double getAngle()
	{
		return m_an3 * System.Math.PI / 2.0;
	}

	public override int getRCY()
	{
		return m_my * Map.m_ms + Map.m_ms / 2;
	}

	public override int getRCX()
	{
		return m_mx * Map.m_ms + Map.m_ms / 2;
	}

	/// <summary>
	/// A building facing the first road next to it (or 0 with none).
	/// </summary>
	public static int add(int my, int mx, int t, int id, int owner)
	{
		int d = Map.getRoadAngle(my, mx);
		return add_main(my, mx, t, id, owner, (d < 0) ? 0 : (d / 90));
	}

	/// <summary>
	/// Puts building type t with model id facing a quarter turns on cell my,mx, replacing any
	/// building there; an owner of 0 or more (the player's buildProp gives 0) makes it the player's,
	/// -1 (the city's) nobody's.
	/// </summary>
	public static int add_main(int my, int mx, int t, int id, int owner, int a)
	{
		remove(my, mx);
		int i;
		for (i = 0; i < size() && isValid(i) != 0; i++)
		{
		}
		if (i == size())
		{
			resize(i + 1);
		}
		obj[i] = new Building(my, mx, t, a);
		m_id[i] = id;
		if (owner >= 0)
		{
			obj[i].m_bOwner = 1;
			Property.m_bi = TUJLib.arrayresize(Property.m_bi, Property.size() + 1, (short)i);
		}
		clearDL();
		return i;
	}

	/// <summary>
	/// Removes the building on cell my,mx, and the player's title to it.
	/// </summary>
	public static void remove(int my, int mx)
	{
		int i = searchIndex_myx(my, mx);
		if (i < 0)
		{
			return;
		}
		obj[i].m_type = -1;
		obj[i].m_bOwner = 0;
		for (int j = 0; j < Property.size(); j++)
		{
			if (Property.m_bi[j] == i)
			{
				Property.m_bi[j] = -1;
			}
		}
		clearDL();
	}

	public static byte isOwner(int my, int mx)
	{
		int i = searchIndex_myx(my, mx);
		return (byte)((i >= 0 && obj[i].m_bOwner != 0) ? 1 : 0);
	}

	/// <summary>
	/// Marks the owned buildings again from Property, as after a load.
	/// </summary>
	public static void renewOwner()
	{
		for (int i = 0; i < size(); i++)
		{
			if (obj[i] != null)
			{
				obj[i].m_bOwner = 0;
			}
		}
		for (int j = 0; j < Property.size(); j++)
		{
			int i = Property.m_bi[j];
			if (isValid(i) != 0)
			{
				obj[i].m_bOwner = 1;
			}
		}
	}

	public static int searchIndex_myx(int my, int mx)
	{
		for (int i = 0; i < size(); i++)
		{
			if (isValid(i) != 0 && obj[i].m_my == my && obj[i].m_mx == mx)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// The next house after the one last given, going round; -1 when there is none.
	/// </summary>
	public static int nextHouse()
	{
		for (int n = 0; n < size(); n++)
		{
			s_iNextH = (s_iNextH + 1) % size();
			if (isValid(s_iNextH) != 0 && Map.isHouse(obj[s_iNextH].m_type) != 0)
			{
				return s_iNextH;
			}
		}
		return -1;
	}

	public static int nextOffice()
	{
		for (int n = 0; n < size(); n++)
		{
			s_iNextO = (s_iNextO + 1) % size();
			if (isValid(s_iNextO) != 0 && Map.isOffice(obj[s_iNextO].m_type) != 0)
			{
				return s_iNextO;
			}
		}
		return -1;
	}

	/// <summary>
	/// Buildings of type t in block by,bx (bs real units square) that are not on the cells of
	/// ex (y,x pairs), kept until clearDL.
	/// </summary>
	public static Vector getListBYX(int by, int bx, int bs, int[] ex, int t)
	{
		string k = by + "," + bx + "," + bs + "," + t + ":" + ((ex == null) ? "" : string.Join(",", ex));
		Vector v = (Vector)s_htDL[k];
		if (v != null)
		{
			return v;
		}
		v = new Vector();
		int fy = by * bs / Map.m_ms;
		int fx = bx * bs / Map.m_ms;
		int l = bs / Map.m_ms;
		for (int i = size() - 1; i >= 0; i--)
		{
			if (isValid(i) == 0 || obj[i].m_type != t)
			{
				continue;
			}
			if (fy <= obj[i].m_my && obj[i].m_my < fy + l && fx <= obj[i].m_mx && obj[i].m_mx < fx + l && TUJLib.searchIndex2(ex, obj[i].m_my, obj[i].m_mx) < 0)
			{
				v.addElement(obj[i]);
			}
		}
		s_htDL[k] = v;
		return v;
	}

	public static void clearDL()
	{
		s_htDL.Clear();
	}

	public static void init()
	{
		s_iNextH = 0;
		s_iNextO = 0;
		clearDL();
	}

	/// <summary>
	/// After a load: model ids for every building, and no lists kept.
	/// </summary>
	public static void init_ary()
	{
		m_id = TUJLib.arrayresize(m_id, size(), 0);
		clearDL();
	}

	public static byte isValid(int i)
	{
		return (byte)((i >= 0 && i < size() && obj[i] != null && obj[i].m_type >= 0) ? 1 : 0);
	}

	public static void resize(int n)
	{
		Building[] a = new Building[n];
		System.Array.Copy(obj, a, (n < obj.Length) ? n : obj.Length);
		obj = a;
		m_id = TUJLib.arrayresize(m_id, n, 0);
		clearDL();
	}

	public static int size()
	{
		return obj.Length;
	}

	public static void setAry(int n)
	{
		resize(n);
		for (int i = 0; i < n; i++)
		{
			obj[i] = new Building();
		}
	}

	public static void setAry_type(sbyte[] src)
	{
		for (int i = 0; i < src.Length; i++)
		{
			obj[i].m_type = src[i];
		}
	}

	public static void setAry_my(short[] src)
	{
		for (int i = 0; i < src.Length; i++)
		{
			obj[i].m_my = src[i];
		}
	}

	public static void setAry_mx(short[] src)
	{
		for (int i = 0; i < src.Length; i++)
		{
			obj[i].m_mx = src[i];
		}
	}

	public static void setAry_an3(sbyte[] src)
	{
		for (int i = 0; i < src.Length; i++)
		{
			obj[i].m_an3 = src[i];
		}
	}
}
