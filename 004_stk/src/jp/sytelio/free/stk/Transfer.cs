namespace jp.sytelio.free.stk
{
	/// <summary>
	/// One leg of a trip: its type (2 walk, 3 road to a crossing, 5 crossing to crossing, 4
	/// crossing to road, 6 train), its ends y,x (four shorts in m_swaP) and up to eight steps in
	/// m_swaR: a Route index, or for a train leg a station + 16384; -1 ends the list. A slot whose
	/// type is -1 is free. m_swaC is m_swaR compressed for the save file.
	/// </summary>
	internal class Transfer
	{
		public static sbyte[] m_typ = new sbyte[0];
		public static short[] m_swaP = new short[0];
		public static short[] m_swaR = new short[0];
		public static short[] m_swaC = new short[0];
		public static string[] m_sSta = new string[0];
		public static int m_max;

		/// <summary>
		/// Adds a leg with the steps ra (a negative entry ends them). Returns its index, or -1 when
		/// the table is full or there is no step.
		/// </summary>
		public static int add(int typ, int fy, int fx, int ty, int tx, int[] ra)
		{
			checkR();
			if (ra.Length == 0 || ra[0] < 0)
			{
				return -1;
			}
			int i;
			for (i = 0; i < size() && m_typ[i] != -1; i++)
			{
			}
			if (i == size())
			{
				if (i >= m_max)
				{
					return -1;
				}
				resize(i + 1);
			}
			m_typ[i] = (sbyte)typ;
			m_swaP[i * 4] = (short)fy;
			m_swaP[i * 4 + 1] = (short)fx;
			m_swaP[i * 4 + 2] = (short)ty;
			m_swaP[i * 4 + 3] = (short)tx;
			int j;
			for (j = 0; j < 8; j++)
			{
				m_swaR[i * 8 + j] = (short)((j < ra.Length && ra[j] >= 0) ? ra[j] : -1);
				if (m_swaR[i * 8 + j] < 0)
				{
					break;
				}
			}
			for (; j < 8; j++)
			{
				m_swaR[i * 8 + j] = -1;
			}
			m_sSta[i] = "(" + fx + "," + fy + ")-(" + tx + "," + ty + ")";
			m_swaC = nstu.TUJLib.compressSW(m_swaR);
			return i;
		}

		public static int add(int typ, int fy, int fx, int ty, int tx, int r0, int r1)
		{
			return add(typ, fy, fx, ty, tx, new int[] { r0, (r0 < 0) ? (-1) : r1 });
		}

		/// <summary>
		/// Frees leg ti and the routes it uses.
		/// </summary>
		public static void remove(int ti)
		{
			checkR();
			if (isValid(ti) == 0)
			{
				return;
			}
			if (m_typ[ti] != 6)
			{
				for (int j = 0; j < 8 && m_swaR[ti * 8 + j] >= 0; j++)
				{
					Route.remove(m_swaR[ti * 8 + j]);
				}
			}
			m_typ[ti] = -1;
			m_sSta[ti] = null;
			m_swaC = nstu.TUJLib.compressSW(m_swaR);
		}

		public static void removeRoute(int[] ra)
		{
			for (int i = 0; i < ra.Length && ra[i] >= 0; i++)
			{
				Route.remove(ra[i]);
			}
		}

		/// <summary>
		/// Frees the train legs that stop at station si and returns them.
		/// </summary>
		public static int[] remove_Station(int si)
		{
			int[] a = new int[0];
			checkR();
			for (int i = 0; i < size(); i++)
			{
				if (isValid(i) == 0 || m_typ[i] != 6)
				{
					continue;
				}
				for (int j = 0; j < 8 && m_swaR[i * 8 + j] >= 0; j++)
				{
					if (m_swaR[i * 8 + j] - 16384 == si)
					{
						remove(i);
						a = nstu.TUJLib.aht(a, i);
						break;
				}
				}
			}
			return a;
		}

		public static int getRI(int ti, int tri)
		{
			checkR();
			if (isValid(ti) == 0 || tri < 0 || tri >= 8)
			{
				return -1;
			}
			return m_swaR[ti * 8 + tri];
		}

		/// <summary>
		/// The last step of leg ti.
		/// </summary>
		public static int getRIEnd(int ti)
		{
			int r = -1;
			for (int j = 0; j < 8 && getRI(ti, j) >= 0; j++)
			{
				r = getRI(ti, j);
			}
			return r;
		}

		public static byte isMax()
		{
			for (int i = 0; i < size(); i++)
			{
				if (m_typ[i] == -1)
				{
					return 0;
				}
			}
			return (byte)((size() >= m_max) ? 1 : 0);
		}

		public static byte isValid(int ti)
		{
			return (byte)((ti >= 0 && ti < size() && m_typ[ti] != -1) ? 1 : 0);
		}

		/// <summary>
		/// A table loaded from a save has only m_swaC; the steps are expanded from it.
		/// </summary>
		public static void checkR()
		{
			if (m_swaR.Length != size() * 8)
			{
				m_swaR = nstu.TUJLib.arrayresize(nstu.TUJLib.decompressSW(m_swaC), size() * 8, (short)-1);
			}
			if (m_sSta.Length != size())
			{
				m_sSta = nstu.TUJLib.arrayresize(m_sSta, size(), null);
			}
		}

		/// <summary>
		/// New slots are free.
		/// </summary>
		public static void resize(int n)
		{
			checkR();
			m_typ = nstu.TUJLib.arrayresize(m_typ, n, (sbyte)-1);
			m_swaP = nstu.TUJLib.arrayresize(m_swaP, n * 4);
			m_swaR = nstu.TUJLib.arrayresize(m_swaR, n * 8, (short)-1);
			m_sSta = nstu.TUJLib.arrayresize(m_sSta, n, null);
			m_swaC = nstu.TUJLib.compressSW(m_swaR);
		}

		public static int size()
		{
			return m_typ.Length;
		}
	}
}
