namespace jp.sytelio.free.stk
{
	/// <summary>
	/// Straight legs of a walk or a drive, five shorts each in m_sw: from y,x, to y,x (map cells)
	/// and the length in cells. A slot whose from y is -1 is free.
	/// </summary>
	internal class Route
	{
		public static short[] m_sw = new short[0];
		public static int m_max;

		public static int add(int fy, int fx, int ty, int tx)
		{
			int i;
			for (i = 0; i < size() && m_sw[i * 5] != -1; i++)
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
			m_sw[i * 5] = (short)fy;
			m_sw[i * 5 + 1] = (short)fx;
			m_sw[i * 5 + 2] = (short)ty;
			m_sw[i * 5 + 3] = (short)tx;
			m_sw[i * 5 + 4] = (short)(nstu.TUJLib.abs(ty - fy) + nstu.TUJLib.abs(tx - fx));
			return i;
		}

		public static void remove(int ri)
		{
			if (ri >= 0 && ri < size())
			{
				m_sw[ri * 5] = -1;
			}
		}

		public static int getFY(int ri)
		{
			return m_sw[ri * 5];
		}

		public static int getFX(int ri)
		{
			return m_sw[ri * 5 + 1];
		}

		public static int getTY(int ri)
		{
			return m_sw[ri * 5 + 2];
		}

		public static int getTX(int ri)
		{
			return m_sw[ri * 5 + 3];
		}

		public static int getLength(int ri)
		{
			return m_sw[ri * 5 + 4];
		}

		// 進行方向の符号
		public static int getVYS(int ri)
		{
			return nstu.TUJLib.getSign(getTY(ri) - getFY(ri));
		}

		public static int getVXS(int ri)
		{
			return nstu.TUJLib.getSign(getTX(ri) - getFX(ri));
		}

		/// <summary>
		/// New slots are free (-1).
		/// </summary>
		public static void resize(int n)
		{
			int o = (m_sw == null) ? 0 : size();
			m_sw = nstu.TUJLib.arrayresize(m_sw, n * 5);
			for (int i = o; i < n; i++)
			{
				m_sw[i * 5] = -1;
			}
		}

		public static int size()
		{
			return m_sw.Length / 5;
		}
	}
}
