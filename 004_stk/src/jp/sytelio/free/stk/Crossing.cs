namespace jp.sytelio.free.stk
{
	/// <summary>
	/// Road crossings: their cells (m_my, m_mx) and, per direction d4 (0 east, 1 south, 2 west,
	/// 3 north), the crossing reached along the road that way (m_aNI, -1 none) and its distance in
	/// cells (m_aNT). A slot whose m_my is -1 is free.
	/// </summary>
	internal class Crossing
	{
		public static short[] m_my = new short[0];
		public static short[] m_mx = new short[0];
		public static short[] m_aNI = new short[0];
		public static short[] m_aNT = new short[0];

		public static int s_iEY;	// cell where follow ended
		public static int s_iEX;
		public static int s_iED;	// direction of its last step

		public static void init(int n)
		{
			m_my = new short[0];
			m_mx = new short[0];
			m_aNI = new short[0];
			m_aNT = new short[0];
			resize(n);
		}

		/// <summary>
		/// Registers the crossing at my,mx once and returns its index.
		/// </summary>
		public static int add(int my, int mx)
		{
			int i = searchIndex(my, mx);
			if (i >= 0)
			{
				return i;
			}
			for (i = 0; i < size() && m_my[i] != -1; i++)
			{
			}
			if (i == size())
			{
				resize(i + 1);
			}
			m_my[i] = (short)my;
			m_mx[i] = (short)mx;
			for (int d = 0; d < 4; d++)
			{
				m_aNI[i * 4 + d] = -1;
				m_aNT[i * 4 + d] = 0;
			}
			return i;
		}

		public static int searchIndex(int my, int mx)
		{
			for (int i = 0; i < size(); i++)
			{
				if (m_my[i] == my && m_mx[i] == mx)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Follows the road from cell my,mx in direction d4 to the next crossing or dead end, as
		/// Map.setRoadCrossingFollow walks it. Returns the cells walked (0 when no road leads that
		/// way) and leaves the last cell in s_iEY, s_iEX.
		/// </summary>
		public static int follow(int my, int mx, int d4)
		{
			int n = 0;
			while (d4 >= 0 && n < MapBase.m_my * MapBase.m_mx)
			{
				if (Map.isRoad(my + Sub.getVY4(d4), mx + Sub.getVX4(d4)) == 0)
				{
					break;
				}
				my += Sub.getVY4(d4);
				mx += Sub.getVX4(d4);
				s_iED = d4;
				n++;
				if (Map.isRoadCross(my, mx) != 0)
				{
					break;
				}
				d4 = Map.getRoadNextD4(my, mx, d4);
			}
			s_iEY = my;
			s_iEX = mx;
			return n;
		}

		/// <summary>
		/// Rebuilds the links between crossings from the map, and stamps on every road cell the
		/// crossing reached in each of its directions (RoadCross), walking back from the far end of
		/// each road that leaves a crossing. Cells that are no crossing any more are freed.
		/// </summary>
		public static void setRoadCrossingAll()
		{
			for (int i = 0; i < size(); i++)
			{
				if (m_my[i] != -1 && (Map.isRoad(m_my[i], m_mx[i]) == 0 || Map.isRoadCross(m_my[i], m_mx[i]) == 0))
				{
					m_my[i] = -1;
				}
			}
			for (int i = 0; i < size(); i++)
			{
				for (int d = 0; d < 4; d++)
				{
					m_aNI[i * 4 + d] = -1;
					m_aNT[i * 4 + d] = 0;
					if (m_my[i] == -1)
					{
						continue;
					}
					int n = follow(m_my[i], m_mx[i], d);
					if (n == 0)
					{
						continue;
					}
					int b = s_iED + 2 & 3;
					if (Map.isRoadCross(s_iEY, s_iEX) != 0)
					{
						int c = add(s_iEY, s_iEX);
						m_aNI[i * 4 + d] = (short)c;
						m_aNT[i * 4 + d] = (short)n;
					}
					else
					{
						//	◆行き止まり
						Map.setRoadCrossing(s_iEY, s_iEX, Map.getRoadNextD360(s_iEY, s_iEX, b * 90), i);
					}
					Map.setRoadCrossingFollow(s_iEY, s_iEX, b, i);
				}
			}
		}

		/// <summary>
		/// The crossings on the shortest road from road cell fy,fx to road cell ty,tx: entry 0 is
		/// the length in cells, then the crossings in order, and last the direction taken from the
		/// final crossing toward ty,tx. null when the road does not join them.
		/// </summary>
		public static int[] getViaList(int fy, int fx, int ty, int tx)
		{
			int n = size();
			int[] dist = new int[n];
			int[] prev = new int[n];
			byte[] done = new byte[n];
			for (int i = 0; i < n; i++)
			{
				dist[i] = int.MaxValue;
				prev[i] = -1;
			}
			//	◆出発点から最寄りの交差点
			int s = searchIndex(fy, fx);
			if (s >= 0)
			{
				dist[s] = 0;
			}
			else
			{
				for (int d = 0; d < 4; d++)
				{
					int l = follow(fy, fx, d);
					int c = searchIndex(s_iEY, s_iEX);
					if (l > 0 && c >= 0 && l < dist[c])
					{
						dist[c] = l;
					}
				}
			}
			//	◆最短経路
			while (true)
			{
				int u = -1;
				for (int i = 0; i < n; i++)
				{
					if (done[i] == 0 && dist[i] != int.MaxValue && (u < 0 || dist[i] < dist[u]))
					{
						u = i;
					}
				}
				if (u < 0)
				{
					break;
				}
				done[u] = 1;
				for (int d = 0; d < 4; d++)
				{
					int v = m_aNI[u * 4 + d];
					if (v >= 0 && dist[u] + m_aNT[u * 4 + d] < dist[v])
					{
						dist[v] = dist[u] + m_aNT[u * 4 + d];
						prev[v] = u;
					}
				}
			}
			//	◆到着点へ出る交差点と方向
			int e = -1;
			int ed = -1;
			int el = int.MaxValue;
			for (int i = 0; i < n; i++)
			{
				if (dist[i] == int.MaxValue)
				{
					continue;
				}
				for (int d = 0; d < 4; d++)
				{
					int l = getDistance(i, d, ty, tx);
					if (l >= 0 && dist[i] + l < el)
					{
						el = dist[i] + l;
						e = i;
						ed = d;
					}
				}
			}
			if (e < 0)
			{
				return null;
			}
			int[] a = new int[] { ed };
			for (int c = e; c >= 0; c = prev[c])
			{
				a = nstu.TUJLib.arrayadd(new int[] { c }, a);
			}
			return nstu.TUJLib.arrayadd(new int[] { el }, a);
		}

		/// <summary>
		/// Cells from crossing ci along direction d4 to cell ty,tx, or -1 when that road does not
		/// pass it.
		/// </summary>
		public static int getDistance(int ci, int d4, int ty, int tx)
		{
			int my = m_my[ci];
			int mx = m_mx[ci];
			int n = 0;
			while (d4 >= 0 && n < MapBase.m_my * MapBase.m_mx)
			{
				if (Map.isRoad(my + Sub.getVY4(d4), mx + Sub.getVX4(d4)) == 0)
				{
					return -1;
				}
				my += Sub.getVY4(d4);
				mx += Sub.getVX4(d4);
				n++;
				if (my == ty && mx == tx)
				{
					return n;
				}
				if (Map.isRoadCross(my, mx) != 0)
				{
					return -1;
				}
				d4 = Map.getRoadNextD4(my, mx, d4);
			}
			return -1;
		}

		/// <summary>
		/// Next point (real y,x) for a car on road cell my,mx heading for cell ty,tx: the edge of
		/// the cell on the way there. From a crossing it is the road that passes ty,tx; from other
		/// road cells ty,tx must be a crossing stamped on the cell. -1 when the car is at ty,tx or
		/// no road leads there from here.
		/// </summary>
		public static long getRoadNextRYX(int my, int mx, int ty, int tx)
		{
			if (my == ty && mx == tx)
			{
				return -1L;
			}
			int c = searchIndex(my, mx);
			if (c >= 0)
			{
				for (int d = 0; d < 4; d++)
				{
					if (getDistance(c, d, ty, tx) >= 0)
					{
						return Map.getRoadRTYX(my, mx, d);
					}
				}
				return -1L;
			}
			int ci = searchIndex(ty, tx);
			if (ci < 0 || (RoadCross.get(my, mx, 0) != ci && RoadCross.get(my, mx, 1) != ci))
			{
				return -1L;
			}
			return Map.getRoadRTYX(my, mx, Map.getRoadConnectD4(my, mx, ci));
		}

		/// <summary>
		/// New slots are free.
		/// </summary>
		public static void resize(int n)
		{
			m_my = nstu.TUJLib.arrayresize(m_my, n, (short)-1);
			m_mx = nstu.TUJLib.arrayresize(m_mx, n);
			m_aNI = nstu.TUJLib.arrayresize(m_aNI, n * 4, (short)-1);
			m_aNT = nstu.TUJLib.arrayresize(m_aNT, n * 4);
		}

		public static int size()
		{
			return m_my.Length;
		}
	}
}
