namespace jp.sytelio.free.stk
{
	/// <summary>
	/// Trip plans of travelers and cars: from y,x and to y,x (map cells, four shorts in m_swaP)
	/// and up to eight legs (Transfer indexes, eight shorts in m_swaT, -1 ends them). A slot whose
	/// from y is -1 is free. m_swaC is m_swaT compressed for the save file.
	/// </summary>
	internal class Destination
	{
		public static short[] m_swaP = new short[0];
		public static short[] m_swaT = new short[0];
		public static short[] m_swaC = new short[0];
		public static int m_max;

		/// <summary>
		/// Adds a trip over the legs ta (a negative entry ends them). Returns its index, or -2 when
		/// the table is full.
		/// </summary>
		public static int add(int fy, int fx, int ty, int tx, int[] ta)
		{
			checkT();
			int i;
			for (i = 0; i < size() && m_swaP[i * 4] != -1; i++)
			{
			}
			if (i == size())
			{
				if (i >= m_max)
				{
					return -2;
				}
				resize(i + 1);
			}
			m_swaP[i * 4] = (short)fy;
			m_swaP[i * 4 + 1] = (short)fx;
			m_swaP[i * 4 + 2] = (short)ty;
			m_swaP[i * 4 + 3] = (short)tx;
			int j;
			for (j = 0; j < 8 && j < ta.Length && ta[j] >= 0; j++)
			{
				m_swaT[i * 8 + j] = (short)ta[j];
			}
			for (; j < 8; j++)
			{
				m_swaT[i * 8 + j] = -1;
			}
			m_swaC = nstu.TUJLib.compressSW(m_swaT);
			return i;
		}

		/// <summary>
		/// Frees trip di and its legs.
		/// </summary>
		public static void del(int di)
		{
			if (isValid(di) == 0)
			{
				return;
			}
			for (int j = 0; j < 8 && m_swaT[di * 8 + j] >= 0; j++)
			{
				Transfer.remove(m_swaT[di * 8 + j]);
			}
			m_swaP[di * 4] = -1;
			m_swaC = nstu.TUJLib.compressSW(m_swaT);
		}

		public static void removeTransfer(int ti)
		{
			Transfer.remove(ti);
		}

		/// <summary>
		/// Frees the trips that use any of the legs ta (already freed) with their other legs, and
		/// returns the trips.
		/// </summary>
		public static int[] remove_Transfer(int[] ta)
		{
			int[] a = new int[0];
			checkT();
			for (int i = 0; i < size(); i++)
			{
				if (isValid(i) == 0)
				{
					continue;
				}
				for (int j = 0; j < 8 && m_swaT[i * 8 + j] >= 0; j++)
				{
					if (nstu.TUJLib.searchIndexColumn(ta, 1, 0, m_swaT[i * 8 + j]) >= 0)
					{
						del(i);
						a = nstu.TUJLib.aht(a, i);
						break;
					}
				}
			}
			return a;
		}

		public static int getTI(int di, int dti)
		{
			checkT();
			if (isValid(di) == 0 || dti < 0 || dti >= 8)
			{
				return -1;
			}
			return m_swaT[di * 8 + dti];
		}

		/// <summary>
		/// The last leg of trip di.
		/// </summary>
		public static int getTIEnd(int di)
		{
			int t = -1;
			for (int j = 0; j < 8 && getTI(di, j) >= 0; j++)
			{
				t = getTI(di, j);
			}
			return t;
		}

		public static byte isEndTransfer(int di, int dti)
		{
			return (byte)((getTI(di, dti) < 0) ? 1 : 0);
		}

		public static int getTransferTyp(int di, int dti)
		{
			int t = getTI(di, dti);
			return (t < 0) ? (-1) : Transfer.m_typ[t];
		}

		public static byte isTrain(int di, int dti)
		{
			return (byte)((getTransferTyp(di, dti) == 6) ? 1 : 0);
		}

		/// <summary>
		/// 1 when any leg of trip di goes by train.
		/// </summary>
		public static byte isTrain(int di)
		{
			for (int j = 0; j < 8; j++)
			{
				if (isTrain(di, j) != 0)
				{
					return 1;
				}
			}
			return 0;
		}

		/// <summary>
		/// Step tri of leg dti: a Route index, or a station + 16384 on a train leg; negative when
		/// there is none.
		/// </summary>
		public static int getRoute(int di, int dti, int tri)
		{
			return Transfer.getRI(getTI(di, dti), tri);
		}

		public static int getRouteEnd(int di, int dti)
		{
			return Transfer.getRIEnd(getTI(di, dti));
		}

		public static byte isEndRoute(int di, int dti, int tri)
		{
			return (byte)((getRoute(di, dti, tri) < 0) ? 1 : 0);
		}

		/// <summary>
		/// The Route of step tri, -1 on a train leg or past the last step.
		/// </summary>
		public static int getRouteIndex(int di, int dti, int tri)
		{
			int r = getRoute(di, dti, tri);
			return (r < 0 || r >= 16384 || isTrain(di, dti) != 0) ? (-1) : r;
		}

		/// <summary>
		/// Index in Route.m_sw of the to y,x of step tri; -1 when there is no such route.
		/// </summary>
		public static int getRouteTYXAddress(int di, int dti, int tri)
		{
			int r = getRouteIndex(di, dti, tri);
			return (r < 0) ? (-1) : (r * 5 + 2);
		}

		/// <summary>
		/// Ticks a walker takes over step tri: a walker covers a tenth of what a car does in a tick
		/// (Car.advance: m_timesc * 40 um), so a cell of Map.m_ms units takes
		/// m_ms * 103680 / (m_timesc * 4) ticks.
		/// </summary>
		public static int getScheduledSpeedRoute(int di, int dti, int tri)
		{
			int r = getRouteIndex(di, dti, tri);
			if (r < 0 || Traveler.m_timesc <= 0)
			{
				return 0;
			}
			return (int)((long)Route.getLength(r) * Map.m_ms * 103680L / (Traveler.m_timesc * 4L));
		}

		/// <summary>
		/// Direction of step tri in degrees.
		/// </summary>
		public static float getAngle(int di, int dti, int tri)
		{
			int r = getRouteIndex(di, dti, tri);
			if (r < 0)
			{
				return 0.0f;
			}
			return nstu.TUJLib.getAngle(Route.getTY(r) - Route.getFY(r), Route.getTX(r) - Route.getFX(r));
		}

		/// <summary>
		/// Where a walker is c ticks into step tri: between the centres of the route's cells, in
		/// real units; null when the step is no route.
		/// </summary>
		public static float[] getRYXf(int di, int dti, int tri, int c)
		{
			int r = getRouteIndex(di, dti, tri);
			if (r < 0)
			{
				return null;
			}
			int t = getScheduledSpeedRoute(di, dti, tri);
			float f = (t <= 0 || c >= t) ? 1.0f : ((c < 0) ? 0.0f : (float)c / (float)t);
			float[] a = new float[2];
			a[0] = (float)((Route.getFY(r) + (Route.getTY(r) - Route.getFY(r)) * f + 0.5) * Map.m_ms);
			a[1] = (float)((Route.getFX(r) + (Route.getTX(r) - Route.getFX(r)) * f + 0.5) * Map.m_ms);
			return a;
		}

		public static int[] getRYX(int di, int dti, int tri, int c)
		{
			float[] f = getRYXf(di, dti, tri, c);
			return (f == null) ? null : new int[] { (int)f[0], (int)f[1] };
		}

		public static long getRYXq(int di, int dti, int tri, int c)
		{
			float[] f = getRYXf(di, dti, tri, c);
			return (f == null) ? (-1L) : nstu.TUJLib.toLong((int)f[0], (int)f[1]);
		}

		public static int getTypeStart(int di)
		{
			return Map.getTyp(m_swaP[di * 4], m_swaP[di * 4 + 1]);
		}

		public static int getTypeEnd(int di)
		{
			return Map.getTyp(m_swaP[di * 4 + 2], m_swaP[di * 4 + 3]);
		}

		/// <summary>
		/// Block of the start (p 0) or the end (p 1) of trip di; -1 for no trip.
		/// </summary>
		public static int getBI(int di, int p)
		{
			if (isValid(di) == 0)
			{
				return -1;
			}
			return m_swaP[di * 4 + p * 2] / Map.m_bms * Sub.m_iBX + m_swaP[di * 4 + p * 2 + 1] / Map.m_bms;
		}

		public static void getSXY(ref nsj.String s, int di)
		{
			s = new nsj.String("(" + m_swaP[di * 4 + 1] + "," + m_swaP[di * 4] + ")");
		}

		public static void getEXY(ref nsj.String s, int di)
		{
			s = new nsj.String("(" + m_swaP[di * 4 + 3] + "," + m_swaP[di * 4 + 2] + ")");
		}

		/// <summary>
		/// The station of stop i on leg dti of trip di, or with dti -1 the i-th stop of all its
		/// train legs in order; -1 when there is none.
		/// </summary>
		public static int getStationIndex(int di, int dti, int i)
		{
			for (int t = (dti < 0) ? 0 : dti; t < 8 && getTI(di, t) >= 0; t++)
			{
				if (isTrain(di, t) != 0)
				{
					for (int j = 0; getRoute(di, t, j) >= 0; j++)
					{
						if (i-- == 0)
						{
							return getRoute(di, t, j) - 16384;
						}
					}
				}
				if (dti >= 0)
				{
					break;
				}
			}
			return -1;
		}

		/// <summary>
		/// Leg i of trip di, or -1.
		/// </summary>
		public static int getTransferEXY(int di, int i)
		{
			return getTI(di, i);
		}

		/// <summary>
		/// After a load: the block tables are rebuilt from the save, and every trip is entered in
		/// the house or office table of the block it starts from (Block.m_swaDH / m_swaDO).
		/// </summary>
		public static void renewBlockDestiantion()
		{
			Block.restore();
			for (int i = 0; i < size(); i++)
			{
				if (isValid(i) != 0)
				{
					Block.addDestination(getBI(i, 0), i, Map.isHouse(getTypeStart(i)));
				}
			}
		}

		public static byte isValid(int di)
		{
			return (byte)((di >= 0 && di < size() && m_swaP[di * 4] != -1) ? 1 : 0);
		}

		/// <summary>
		/// A table loaded from a save has only m_swaC; the legs are expanded from it.
		/// </summary>
		public static void checkT()
		{
			if (m_swaT.Length != size() * 8)
			{
				m_swaT = nstu.TUJLib.arrayresize(nstu.TUJLib.decompressSW(m_swaC), size() * 8, (short)-1);
			}
		}

		/// <summary>
		/// New slots are free.
		/// </summary>
		public static void resize(int n)
		{
			checkT();
			int o = size();
			m_swaP = nstu.TUJLib.arrayresize(m_swaP, n * 4);
			m_swaT = nstu.TUJLib.arrayresize(m_swaT, n * 8, (short)-1);
			for (int i = o; i < n; i++)
			{
				m_swaP[i * 4] = -1;
			}
			m_swaC = nstu.TUJLib.compressSW(m_swaT);
		}

		public static int size()
		{
			return m_swaP.Length / 4;
		}
	}
}
