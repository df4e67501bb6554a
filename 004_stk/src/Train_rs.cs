using jp.sytelio.free.stk;
using TUJLib = nstu.TUJLib;
/// <summary>
/// The cars of the trains, one record per car, chained head to tail. Each record has two points,
/// front (rs*2) and back (rs*2+1). A point's rail reference starts at the rail end the train is
/// heading for (bit 30 as in Rail), and its position is the distance in um from that end back to
/// the point, so it counts down while the train runs.
/// </summary>
internal class Train_rs
{
	public static short[] m_ac;		// [rs*2] car ahead, [rs*2+1] car behind; -1 none, -2 free record
	public static int[] m_ari;		// rail reference of each point
	public static int[] m_arp;		// distance (um) from the rail end ahead; -1 when not on the rail
	public static short[] m_gym;	// month the car was bought
	public static int[] m_az;
	public static int[] m_ay;
	public static int[] m_ax;
	public static int[][] s_ja4AS;	// hit polygon of each car, y,x of four corners (not saved)

	public static int s_rb;			// result of walk
	public static int s_rp;

	/// <summary>
	/// Adds rc cars chained behind prev and returns the first one.
	/// </summary>
	public static short add(int rc, int prev, int gym)
	{
		int i = 0;
		while (i < size() && m_ac[i * 2] != -2)
		{
			i++;
		}
		if (i == size())
		{
			resize(i + 1);
		}
		m_ac[i * 2] = (short)prev;
		m_ac[i * 2 + 1] = -1;
		m_gym[i] = (short)gym;
		m_ari[i * 2] = -1;
		m_ari[i * 2 + 1] = -1;
		m_arp[i * 2] = -1;
		m_arp[i * 2 + 1] = -1;
		getAS4()[i] = null;
		if (rc > 1)
		{
			//	◆配列が作り直されるので、先に後続を作る
			short n = add(rc - 1, i, gym);
			m_ac[i * 2 + 1] = n;
		}
		return (short)i;
	}

	/// <summary>
	/// The rail that follows rb in the running direction, in the same form as rb; -1 at a dead end.
	/// </summary>
	public static int getNextRail(int rb)
	{
		int r = Bunki.getRailConnect(rb ^ 0x40000000);
		return (r < 0) ? (-1) : (r ^ 0x40000000);
	}

	/// <summary>
	/// The rail behind rb (its end ahead is the end behind of rb); -1 when the track ends.
	/// </summary>
	public static int getBackRail(int rb)
	{
		return Bunki.getRailConnect(rb);
	}

	/// <summary>
	/// The rail after rb on the way to the rail ta that the point ahead is on: a connection that is
	/// ta itself, else the one the junction is set to.
	/// </summary>
	public static int getFollowRail(int rb, int ta)
	{
		for (int i = 0; i < 2; i++)
		{
			int r = Rail.getConnect(rb ^ 0x40000000, i);
			if (r >= 0 && (r ^ 0x40000000) == ta)
			{
				return ta;
			}
		}
		return getNextRail(rb);
	}

	/// <summary>
	/// Walks from distance rp on rb by d um backwards (d &lt; 0 forwards) and leaves the place in
	/// s_rb, s_rp. Returns 0 when the track ends first; the place then stays at that end.
	/// </summary>
	public static byte walk(int rb, long rp, long d)
	{
		rp += d;
		while (rp < 0)
		{
			int n = getNextRail(rb);
			if (n < 0)
			{
				s_rb = rb;
				s_rp = 0;
				return 0;
			}
			rb = n;
			rp += Rail.length_um(rb);
		}
		while (rp > Rail.length_um(rb))
		{
			int n = getBackRail(rb);
			if (n < 0)
			{
				s_rb = rb;
				s_rp = Rail.length_um(rb);
				return 0;
			}
			rp -= Rail.length_um(rb);
			rb = n;
		}
		s_rb = rb;
		s_rp = (int)rp;
		return 1;
	}

	/// <summary>
	/// Moves the train ti by dist um. The front car crosses onto the next rail through the game's
	/// MainCanvas.moveRail (Train.moveRail, and the followed train's status) when the canvas runs
	/// this world (Sub holds its arrays), else Train.moveRail; the other points follow the rails
	/// the point ahead of them took. Blocks that no point is in any more are freed. Returns 0 when the whole distance was run, 1 when the
	/// train stopped short at a dead end or an occupied block.
	/// </summary>
	public static int advance(int dist, int ti, int reRs, int specLen)
	{
		int rs = Train.getRS(ti);
		int f = rs * 2;
		int ret = 0;
		int[] left = new int[0];
		m_arp[f] -= dist;
		while (m_arp[f] <= 0)
		{
			int n = getNextRail(m_ari[f]);
			int o = m_ari[f];
			if (n < 0 || (CanvasEx.s_ce is MainCanvas mc && Sub.s_la == mc.m_la ? mc.moveRail(ti, n ^ 0x40000000) : Train.moveRail(ti, n)) == 0)
			{
				//	◆手前で停止
				dist -= 1 - m_arp[f];
				m_arp[f] = 1;
				ret = 1;
				break;
			}
			left = TUJLib.aht(left, o);
		}
		int ta = m_ari[f];
		for (int r = rs; r != -1; r = m_ac[r * 2 + 1])
		{
			for (int i = r * 2; i <= r * 2 + 1; i++)
			{
				if (i == f)
				{
					continue;
				}
				m_arp[i] -= dist;
				while (m_arp[i] < 0)
				{
					int n = getFollowRail(m_ari[i], ta);
					if (n < 0)
					{
						m_arp[i] = 0;
						break;
					}
					left = TUJLib.aht(left, m_ari[i]);
					m_ari[i] = n;
					m_arp[i] += Rail.length_um(n);
				}
				ta = m_ari[i];
			}
		}
		//	◆閉塞解放
		for (int j = 0; j < left.Length; j++)
		{
			int hs = Rail.getHS(left[j]);
			if (hs < 0 || Heisoku.m_ti[hs] != ti || isUseHeisoku(rs, hs) != 0)
			{
				continue;
			}
			Heisoku.m_ti[hs] = -1;
			Heisoku.renewSignal(hs);
		}
		renewRZYX(rs);
		return ret;
	}

	/// <summary>
	/// 1 when a point of the cars from rs is on a rail of block hs.
	/// </summary>
	public static byte isUseHeisoku(int rs, int hs)
	{
		for (int r = rs; r != -1; r = m_ac[r * 2 + 1])
		{
			if (Rail.getHS(m_ari[r * 2]) == hs || Rail.getHS(m_ari[r * 2 + 1]) == hs)
			{
				return 1;
			}
		}
		return 0;
	}

	/// <summary>
	/// Puts the front of car rs onto rail rb, carrying over the distance it ran past the end of its
	/// rail, and takes rb's block for train ti; the front's place is renewed there (the game's
	/// moveRail reads it). Returns 0 and moves nothing when another train holds that block.
	/// </summary>
	public static byte moveRail(int ti, int rs, int rb)
	{
		int hs = Rail.getHS(rb);
		if (hs >= 0 && Heisoku.m_ti[hs] >= 0 && Heisoku.m_ti[hs] != ti)
		{
			return 0;
		}
		m_ari[rs * 2] = rb;
		m_arp[rs * 2] += Rail.length_um(rb);
		renewRZYX(rs);
		if (hs >= 0 && Heisoku.m_ti[hs] != ti)
		{
			Heisoku.m_ti[hs] = (short)ti;
			Heisoku.renewSignal(hs);
		}
		return 1;
	}

	/// <summary>
	/// Lays the cars from rs on the track: the front (center 0) or the middle (center 1) of the
	/// train at y,x on rail rb, each car len cm long, the cars behind following the track back.
	/// Points that find no track are left off the rail (position -1).
	/// </summary>
	public static void setTrain(int rs, int len, int rb, int y, int x, byte center)
	{
		long p = Rail.getPos_um_ryx(rb, y, x);
		long l = (long)len * 103680L;
		if (center != 0)
		{
			p -= l * getCount(rs) / 2;
		}
		byte ok = walk(rb, p, 0);
		for (int r = rs; r != -1; r = m_ac[r * 2 + 1])
		{
			for (int i = r * 2; i <= r * 2 + 1; i++)
			{
				m_ari[i] = s_rb;
				m_arp[i] = (ok != 0) ? s_rp : (-1);
				if (i == r * 2 && ok != 0)
				{
					ok = walk(s_rb, s_rp, l);
				}
			}
		}
		renewRZYX(rs);
	}

	public static int getCount(int rs)
	{
		int n = 0;
		for (int r = rs; r != -1; r = m_ac[r * 2 + 1])
		{
			n++;
		}
		return n;
	}

	/// <summary>
	/// Takes (v 1) or frees (v 0) the blocks under the cars of train ti. Returns 0 when a block is
	/// held by another train.
	/// </summary>
	public static byte setHeisoku(int ti, int rs, int v)
	{
		for (int r = rs; r != -1; r = m_ac[r * 2 + 1])
		{
			for (int i = r * 2; i <= r * 2 + 1; i++)
			{
				int hs = Rail.getHS(m_ari[i]);
				if (hs < 0 || m_arp[i] < 0)
				{
					continue;
				}
				if (v != 0)
				{
					if (Heisoku.m_ti[hs] >= 0 && Heisoku.m_ti[hs] != ti)
					{
						return 0;
					}
					Heisoku.m_ti[hs] = (short)ti;
				}
				else if (Heisoku.m_ti[hs] == ti)
				{
					Heisoku.m_ti[hs] = -1;
				}
				Heisoku.renewSignal(hs);
			}
		}
		return 1;
	}

	/// <summary>
	/// Recomputes the z,y,x of every point from its rail and position. Returns 0 when a point is
	/// off the rail or its rail is gone.
	/// </summary>
	public static byte renewRZYX(int rs)
	{
		byte b = 1;
		for (int r = rs; r != -1; r = m_ac[r * 2 + 1])
		{
			for (int i = r * 2; i <= r * 2 + 1; i++)
			{
				if (m_arp[i] < 0 || m_ari[i] < 0 || Rail.isValid(m_ari[i] & 0x3FFFFFFF) == 0 || m_arp[i] > Rail.length_um(m_ari[i]))
				{
					b = 0;
					continue;
				}
				int[] zyx = Rail.getPosRZYX_um(m_ari[i], m_arp[i]);
				m_az[i] = zyx[0];
				m_ay[i] = zyx[1];
				m_ax[i] = zyx[2];
			}
		}
		return b;
	}

	public static void setNonPlacement(int rs)
	{
		for (int r = rs; r != -1; r = m_ac[r * 2 + 1])
		{
			m_arp[r * 2] = -1;
			m_arp[r * 2 + 1] = -1;
			getAS4()[r] = null;
		}
	}

	public static void remove(int rs)
	{
		int r = rs;
		while (r != -1)
		{
			int n = m_ac[r * 2 + 1];
			m_ac[r * 2] = -2;
			m_ac[r * 2 + 1] = -2;
			getAS4()[r] = null;
			r = n;
		}
	}

	/// <summary>
	/// Turns the train round: the last car becomes the first, each car's front and back swap and
	/// every point is measured from the other end of its rail. Returns the new first car.
	/// </summary>
	public static int reverse(int rs, int ti, int len)
	{
		int head = rs;
		int r = rs;
		while (r != -1)
		{
			int n = m_ac[r * 2 + 1];
			m_ac[r * 2 + 1] = m_ac[r * 2];
			m_ac[r * 2] = (short)n;
			int a = m_ari[r * 2];
			m_ari[r * 2] = m_ari[r * 2 + 1] ^ 0x40000000;
			m_ari[r * 2 + 1] = a ^ 0x40000000;
			int p = m_arp[r * 2];
			m_arp[r * 2] = (m_arp[r * 2 + 1] < 0) ? (-1) : (Rail.length_um(m_ari[r * 2]) - m_arp[r * 2 + 1]);
			m_arp[r * 2 + 1] = (p < 0) ? (-1) : (Rail.length_um(m_ari[r * 2 + 1]) - p);
			head = r;
			r = n;
		}
		renewRZYX(head);
		return head;
	}

	/// <summary>
	/// Position of point p of the cars from rs on its rail in um from the rail end ahead; -1 off
	/// the rail.
	/// </summary>
	public static int getRailPos(int rs, int p)
	{
		int i = getPI(rs, p);
		return (i < 0) ? (-1) : m_arp[i];
	}

	/// <summary>
	/// The speed limit of the rail under the front of the cars: it changes only where the front
	/// crosses onto another rail, where a step of Train.researchNextCount ends.
	/// </summary>
	public static int getRailMaxSP_km(int rs)
	{
		return (m_ari[rs * 2] >= 0) ? Rail.getMaxSP_km(m_ari[rs * 2]) : int.MaxValue;
	}

	/// <summary>
	/// Book value of the cars: each car at price, depreciated from its own month to ym.
	/// </summary>
	public static long getValueAll(int price, int rs, int ym)
	{
		long v = 0L;
		for (int r = rs; r != -1; r = m_ac[r * 2 + 1])
		{
			v += Sub.getAssets(price, 40, ym - m_gym[r]);
		}
		return v;
	}

	/// <summary>
	/// Index of point p (car p/2, front or back) of the cars from rs; -1 past the last car.
	/// </summary>
	public static int getPI(int rs, int p)
	{
		int r = getRSIndex(rs, p / 2);
		return (r < 0 || p < 0) ? (-1) : (r * 2 + p % 2);
	}

	public static int getRI(int rs, int p)
	{
		int i = getPI(rs, p);
		return (i < 0) ? (-1) : m_ari[i];
	}

	public static int getRP(int rs, int p)
	{
		int i = getPI(rs, p);
		return (i < 0) ? (-1) : m_arp[i];
	}

	/// <summary>
	/// Record of car n counted from rs; -1 past the last car.
	/// </summary>
	public static int getRSIndex(int rs, int n)
	{
		int r = rs;
		while (n > 0 && r != -1)
		{
			r = m_ac[r * 2 + 1];
			n--;
		}
		return (n < 0) ? (-1) : r;
	}

	/// <summary>
	/// First car of the chain that rs is in.
	/// </summary>
	public static int getSI(int rs)
	{
		if (rs < 0 || rs >= size() || m_ac[rs * 2] == -2)
		{
			return -1;
		}
		while (m_ac[rs * 2] >= 0)
		{
			rs = m_ac[rs * 2];
		}
		return rs;
	}

	public static int[] getRYX(int rs, int p)
	{
		int i = getPI(rs, p);
		return new int[] { m_ay[i], m_ax[i] };
	}

	public static float[] getRZYXf(int rs, int p)
	{
		int i = getPI(rs, p);
		return new float[] { (float)m_az[i], (float)m_ay[i], (float)m_ax[i] };
	}

	public static int getRZ(int rs, int p)
	{
		return m_az[getPI(rs, p)];
	}

	public static int getRY(int rs, int p)
	{
		return m_ay[getPI(rs, p)];
	}

	public static int getRX(int rs, int p)
	{
		return m_ax[getPI(rs, p)];
	}

	//	◆車両中心
	public static float getRCZf(int rs, int n)
	{
		int i = getPI(rs, n * 2);
		return (float)((m_az[i] + (float)m_az[i + 1]) / 2.0);
	}

	public static float getRCYf(int rs, int n)
	{
		int i = getPI(rs, n * 2);
		return (float)((m_ay[i] + (float)m_ay[i + 1]) / 2.0);
	}

	public static float getRCXf(int rs, int n)
	{
		int i = getPI(rs, n * 2);
		return (float)((m_ax[i] + (float)m_ax[i + 1]) / 2.0);
	}

	public static int getRCZ(int rs, int n)
	{
		return (int)getRCZf(rs, n);
	}

	public static int getRCY(int rs, int n)
	{
		return (int)getRCYf(rs, n);
	}

	public static int getRCX(int rs, int n)
	{
		return (int)getRCXf(rs, n);
	}

	public static int[] getRCYX(int rs, int n)
	{
		return new int[] { getRCY(rs, n), getRCX(rs, n) };
	}

	public static long getRCYXq(int rs, int n)
	{
		return TUJLib.toLong(getRCY(rs, n), getRCX(rs, n));
	}

	public static float[] getRCYXf(int rs, int n)
	{
		return new float[] { getRCYf(rs, n), getRCXf(rs, n) };
	}

	//	◆角度
	public static int getAngleYX360(int rs, int n)
	{
		return TUJLib.getAngleYX360(TUJLib.subVector(getRYX(rs, n * 2), getRYX(rs, n * 2 + 1)));
	}

	public static float getAngleYX360f(int rs, int n)
	{
		return TUJLib.getAngleYX360f(TUJLib.subVector(getRYX(rs, n * 2), getRYX(rs, n * 2 + 1)));
	}

	public static float getAngleZ(int rs, int n)
	{
		int i = getPI(rs, n * 2);
		return TUJLib.getAngle(m_az[i] - m_az[i + 1], TUJLib.getLength(m_ay[i], m_ax[i], m_ay[i + 1], m_ax[i + 1]));
	}

	public static byte isElevated_st(int rs)
	{
		int r = m_ari[rs * 2];
		return (r < 0) ? (byte)0 : Rail.isElevated(r & 0x3FFFFFFF);
	}

	/// <summary>
	/// Cars with a point on map cell my,mx.
	/// </summary>
	public static int[] searchIndex_myx(int my, int mx)
	{
		int[] a = new int[0];
		for (int r = 0; r < size(); r++)
		{
			if (m_ac[r * 2] == -2)
			{
				continue;
			}
			for (int i = r * 2; i <= r * 2 + 1; i++)
			{
				if (m_arp[i] >= 0 && m_ay[i] / Map.m_ms == my && m_ax[i] / Map.m_ms == mx)
				{
					a = TUJLib.aht(a, r);
					break;
				}
			}
		}
		return a;
	}

	/// <summary>
	/// Cars whose hit polygon holds the screen point sy,sx.
	/// </summary>
	public static int[] searchIndex_syx(int sy, int sx)
	{
		int[] a = new int[0];
		for (int r = 0; r < size(); r++)
		{
			int[] q = getAS4()[r];
			if (m_ac[r * 2] == -2 || q == null)
			{
				continue;
			}
			//	◆各辺の同じ側にあれば内側
			int s = 0;
			int n = 0;
			for (int j = 0; j < 4; j++)
			{
				int k = (j + 1) % 4;
				long c = (long)(q[k * 2] - q[j * 2]) * (sx - q[j * 2 + 1]) - (long)(q[k * 2 + 1] - q[j * 2 + 1]) * (sy - q[j * 2]);
				s += (c > 0) ? 1 : 0;
				n += (c < 0) ? 1 : 0;
			}
			if (s == 0 || n == 0)
			{
				a = TUJLib.aht(a, r);
			}
		}
		return a;
	}

	public static void setAS4(int rs, int n, int[] syx)
	{
		int r = getRSIndex(rs, n);
		if (r >= 0)
		{
			getAS4()[r] = TUJLib.arrayresize(syx, 8);
		}
	}

	public static void eraseAS4(int rs, int n)
	{
		int r = getRSIndex(rs, n);
		if (r >= 0)
		{
			getAS4()[r] = null;
		}
	}

	/// <summary>
	/// Sets each car's polygon from its place on the map: the line between its points, widened
	/// by a quarter of the car length len (cm) to each side.
	/// </summary>
	public static void setAS4R(int rs, int len)
	{
		for (int r = rs; r != -1; r = m_ac[r * 2 + 1])
		{
			int i = r * 2;
			int l = TUJLib.getLength(m_ay[i], m_ax[i], m_ay[i + 1], m_ax[i + 1]);
			if (l <= 0)
			{
				getAS4()[r] = null;
				continue;
			}
			int w = len / 4;
			int dy = (m_ax[i] - m_ax[i + 1]) * w / l;
			int dx = (m_ay[i + 1] - m_ay[i]) * w / l;
			getAS4()[r] = new int[] { m_ay[i] + dy, m_ax[i] + dx, m_ay[i + 1] + dy, m_ax[i + 1] + dx, m_ay[i + 1] - dy, m_ax[i + 1] - dx, m_ay[i] - dy, m_ax[i] - dx };
		}
	}

	public static void eraseAS4R(int rs)
	{
		for (int r = rs; r != -1; r = m_ac[r * 2 + 1])
		{
			getAS4()[r] = null;
		}
	}

	public static void resize(int n)
	{
		m_ac = TUJLib.arrayresize(m_ac, n * 2, -2);
		m_ari = TUJLib.ahv(m_ari, n * 2);
		m_arp = TUJLib.ahv(m_arp, n * 2);
		m_gym = TUJLib.arrayresize(m_gym, n);
		m_az = TUJLib.ahv(m_az, n * 2);
		m_ay = TUJLib.ahv(m_ay, n * 2);
		m_ax = TUJLib.ahv(m_ax, n * 2);
		s_ja4AS = TUJLib.jagresize(s_ja4AS, n);
	}

	/// <summary>
	/// The polygon table, grown to the record count after a load has replaced the saved arrays.
	/// </summary>
	public static int[][] getAS4()
	{
		if (s_ja4AS == null || s_ja4AS.Length < size())
		{
			s_ja4AS = TUJLib.jagresize(s_ja4AS, size());
		}
		return s_ja4AS;
	}

	public static int size()
	{
		return (m_gym == null) ? 0 : m_gym.Length;
	}
}
