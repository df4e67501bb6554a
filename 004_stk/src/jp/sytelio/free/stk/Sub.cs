using System;
using nstu;

namespace jp.sytelio.free.stk {
	/// <summary>
	/// Shared helpers of the model and the UI: the game clock and its timetable (dia) slots, the
	/// 800-unit land blocks, random numbers, digit formatting, tiles along a segment, braking
	/// distance and depreciation. The clock is the UI's m_la[0] in ticks, 60 a second, so a day is
	/// 5184000 ticks.
	/// </summary>
	class Sub {
		public static sbyte[]	s_sba;
		public static short[]	s_swa;
		public static int[]		s_sdwa;
		public static long[]	s_la;
		/// <summary>
		/// Minutes per timetable slot.
		/// </summary>
		public static sbyte		s_sbDiaUnit = 10;
		/// <summary>
		/// Rows the timetable grid is drawn in.
		/// </summary>
		public static sbyte		s_sbDiaLines = 8;
		public static int		s_iTSDenominator = 1;
		public static int		s_iMY;
		public static int		s_iMX;
		/// <summary>
		/// Land blocks down and across; a block is 800 / mesh size tiles on a side.
		/// </summary>
		public static int		m_iBY;
		public static int		m_iBX;
		public static Random	s_rnd = new Random();

		/// <summary>
		/// Keeps the UI's four work arrays; the clock is read from la[0].
		/// </summary>
		public static void create(sbyte[] sba, short[] swa, int[] sdwa, long[] la) {
			s_sba = sba;	s_swa = swa;	s_sdwa = sdwa;	s_la = la;
		}
		/// <summary>
		/// Map size my by mx tiles of ms units and time scale ts (1 = normal).
		/// </summary>
		public static void init(int my, int mx, int ms, int ts) {
			int		bms = 800 / ms;
			s_iMY = my;
			s_iMX = mx;
			m_iBY = (my + bms - 1) / bms;
			m_iBX = (mx + bms - 1) / bms;
			int		p = (ts > 0 ? 1 << (ts - 1) : 1);
			s_iTSDenominator = p * p;
		}
		public static int getDiaCount() { return 1440 / s_sbDiaUnit; }
		public static int getDiaColumn() { return (getDiaCount() + s_sbDiaLines - 1) / s_sbDiaLines; }
		public static int getDiaHour(int di) { return di * s_sbDiaUnit / 60; }
		public static int getDiaMinutes(int di) { return di * s_sbDiaUnit % 60; }
		/// <summary>
		/// Tick of the day at which slot di starts.
		/// </summary>
		public static int getFrame_di(int di) { return di * s_sbDiaUnit * 3600; }
		public static int getDTDay() { return (int)(s_la[0] % 5184000L); }
		public static int getDiaIndex() { return getDTDay() / getFrame_di(1); }

		public static int getVY4(int d4) { return (d4 == 1 ? 1 : d4 == 3 ? -1 : 0); }
		public static int getVX4(int d4) { return (d4 == 0 ? 1 : d4 == 2 ? -1 : 0); }
		public static int[] RtoM(int y, int x) { return new int[] { Map.RtoM(y), Map.RtoM(x) }; }

		public static int RND_get(int n) { return s_rnd.Next(n); }
		/// <summary>
		/// 0 to n-1 in random order.
		/// </summary>
		public static int[] RND_getAry(int n) {
			int[]	a = new int[n];
			for(int i = 0; i < n; i++) a[i] = i;
			for(int i = n - 1; i > 0; i--) {
				int		j = s_rnd.Next(i + 1);
				int		t = a[i];	a[i] = a[j];	a[j] = t;
			}
			return a;
		}

		public static int getKeta(int n) { return TUJLib.getKeta(n); }
		/// <summary>
		/// Writes v right-aligned in w chars from p, filling the front with pad; only the last w
		/// digits of a longer number fit.
		/// </summary>
		public static void IntToWCAry(char[] wa, int p, int v, int w, char pad) {
			for(int i = p + w - 1; i >= p; i--) {
				wa[i] = (i == p + w - 1 || v != 0 ? (char)('0' + v % 10) : pad);
				v /= 10;
			}
		}

		public static float pow_2f(int n) { return (float)Math.Pow(2.0, n); }
		/// <summary>
		/// 2 to the power n/8, times 256.
		/// </summary>
		public static long pow_2_8(int n) { return (long)(256.0 * Math.Pow(2.0, n / 8.0)); }

		/// <summary>
		/// Colour of the track for speed class spd (50 km/h each).
		/// </summary>
		public static int getRailColor_spd(int spd) {
			int[]	c = { 0x808080, 0x40A040, 0x4080E0, 0xE0A020, 0xE04040, 0xC040C0 };
			return c[spd < 0 ? 0 : spd >= c.Length ? c.Length - 1 : spd];
		}

		/// <summary>
		/// Distance in um covered at speed sp (um a tick) over ts ticks and then braking to a stop
		/// at a um a tick squared.
		/// </summary>
		public static long getBrakingDistance(int a, int sp, int ts) {
			return (long)sp * ts + (long)sp * sp / (2L * a);
		}
		public static long getLength_um(int fy, int fx, int ty, int tx) {
			return (long)TUJLib.getLength(fy, fx, ty, tx) * 103680L;
		}
		/// <summary>
		/// Value of cost after months, written off evenly over years.
		/// </summary>
		public static int getAssets(int cost, int years, int months) {
			long	v = (long)cost * (years * 12 - months) / (years * 12);
			return (int)(v < 0 ? 0 : v);
		}

		/// <summary>
		/// The points where the segment from z,y,x f to t crosses tile edges, with both ends, in
		/// order, as flat z,y,x triples.
		/// </summary>
		public static int[] divisionMesh(int fz, int fy, int fx, int tz, int ty, int tx) {
			double[]	ta = getCrossT(fy, fx, ty, tx);
			int[]		r = new int[ta.Length * 3];
			for(int i = 0; i < ta.Length; i++) {
				r[i * 3] = (int)Math.Round(fz + (tz - fz) * ta[i]);
				r[i * 3 + 1] = (int)Math.Round(fy + (ty - fy) * ta[i]);
				r[i * 3 + 2] = (int)Math.Round(fx + (tx - fx) * ta[i]);
			}
			return r;
		}
		/// <summary>
		/// Tiles the segment (fy,fx)-(ty,tx) in real units passes through, in order from f, as y,x
		/// pairs. Every tile is found from the edge crossings, so len (the sampling step of the
		/// caller) does not change the result.
		/// </summary>
		public static int[] getUseMeshRail(int fy, int fx, int ty, int tx, int len) {
			double[]	ta = getCrossT(fy, fx, ty, tx);
			int[]		r = new int[0];
			if(ta.Length == 1) return TUJLib.arrayadd(r, fy / Map.m_ms, fx / Map.m_ms);
			for(int i = 0; i + 1 < ta.Length; i++) {
				double	t = (ta[i] + ta[i + 1]) / 2;
				int		my = (int)Math.Floor((fy + (ty - fy) * t) / Map.m_ms);
				int		mx = (int)Math.Floor((fx + (tx - fx) * t) / Map.m_ms);
				if(r.Length < 2 || r[r.Length - 2] != my || r[r.Length - 1] != mx) r = TUJLib.arrayadd(r, my, mx);
			}
			return r;
		}
		/// <summary>
		/// Tiles on the line between the centres of tiles (y,x) and (w,v), as y,x pairs.
		/// </summary>
		public static int[] getUseMeshLine_m(int y, int x, int w, int v) {
			int		h = Map.m_ms / 2;
			return getUseMeshRail(y * Map.m_ms + h, x * Map.m_ms + h, w * Map.m_ms + h, v * Map.m_ms + h, 0);
		}
		/// <summary>
		/// The tiles and their eight neighbours, each once.
		/// </summary>
		public static int[] extendMesh9(int[] myx) {
			int[]	r = new int[0];
			for(int i = 0; i + 1 < myx.Length; i += 2)
				for(int dy = -1; dy <= 1; dy++)
					for(int dx = -1; dx <= 1; dx++)
						if(TUJLib.searchIndex2(r, myx[i] + dy, myx[i + 1] + dx) < 0) r = TUJLib.arrayadd(r, myx[i] + dy, myx[i + 1] + dx);
			return r;
		}
		/// <summary>
		/// Parameters 0..1 along the segment where it meets a tile edge, with 0 and 1, sorted, each
		/// once.
		/// </summary>
		static double[] getCrossT(int fy, int fx, int ty, int tx) {
			System.Collections.Generic.List<double>	l = new System.Collections.Generic.List<double>();
			l.Add(0.0);
			l.Add(1.0);
			addCrossT(l, fy, ty);
			addCrossT(l, fx, tx);
			l.Sort();
			for(int i = l.Count - 1; i > 0; i--) if(l[i] - l[i - 1] < 1e-9) l.RemoveAt(i);
			if(fy == ty && fx == tx) l.RemoveAt(1);
			return l.ToArray();
		}
		static void addCrossT(System.Collections.Generic.List<double> l, int f, int t) {
			if(f == t) return;
			int		lo = Math.Min(f, t), hi = Math.Max(f, t);
			for(int k = lo / Map.m_ms + 1; k * Map.m_ms < hi; k++) l.Add((double)(k * Map.m_ms - f) / (t - f));
		}
	}
}
