using System;
using TUJLib = nstu.TUJLib; using jp.sytelio.free.stk;

/// <summary>
/// Rails are stored as parallel static arrays indexed by rail number. Many methods take an nb that
/// packs a rail index in the low 30 bits (mask 1073741823 = 0x3FFFFFFF) and a direction flag in bit
/// 30 (1073741824 = 0x40000000). With the flag set, the rail is read from its to-end back to its
/// from-end: start and end swap and the direction vector is negated.
/// </summary>
class Rail
{
	public static sbyte[] m_typ; // Type 0-9

	public static sbyte[] m_spd; // Max speed 1=50km 2=100km

	public static short[] m_iFZ; // LL 0m 1m 2m 3m

	public static int[] m_iFY; // LL 0,0m 1,0m 2,0m

	public static int[] m_iFX; // LL 0,0m 1,0m 2,0m

	public static short[] m_iTZ; // LL 0m 1m 2m 3m

	public static int[] m_iTY; // LL 0,0m 1,0m 2,0m

	public static int[] m_iTX; // LL 0,0m 1,0m 2,0m

	public static short[] m_iHS; // Block number

	public static short[] m_iSS; // Starting point signal

	public static short[] m_iSE; // Terminal signal

	public static sbyte[] m_iRL; // Draw type

	/// <summary>
	/// 0 means not yet measured; see length_cm.
	/// </summary>
	public static int[] m_iLenC; // Orbit length (cm)

	/// <summary>
	/// Four ints per rail; growth fills new slots with -2, meaning not computed. See getConnect for
	/// the layout.
	/// </summary>
	public static int[] m_ia4Con; // Connection: 0: There are connections for the start point and 1: for the end point. 2: Start point direction 3: End point direction

	public static int[] m_iaPutList; // Track list arranged

	public static TU3DGroup s_3dgFe; // Track 3d

	public static TU3DGroup s_3dgMo; // Race car 3d

	/// <summary>
	/// Rails changed since the last getUseMeshRenew; the same index may appear more than once.
	/// </summary>
	public static int[] s_iRenew = new int[]{ };

	/// <summary>
	/// Shared result buffer of getBlock; read it before the next call.
	/// </summary>
	public static float[] s_faRet_getBlock = new float[1];

	/// <summary>
	/// Shared result buffer of getDiv; read it before the next call.
	/// </summary>
	public static float[] s_faRet_getDiv = new float[]{ };

	public static void init_ary()
	{
		// Dropping both caches makes checkSize reallocate them at size(), so every length becomes
		// 0 and every connection -2, all recomputed on demand.
		m_iLenC = null;
		m_ia4Con = null;
		checkSize();
	}

	public static int add(int typ, int spd, int fz, int fy, int fx, int tz, int ty, int tx)
	{
		if (Map.getRYMax() < fy || Map.getRYMax() < ty || Map.getRXMax() < fx || Map.getRXMax() < tx)
		{
			return -1;
		}
		// The antenna is moved with the ends in the given order first, then swapped if that
		// returns a negative value.
		if (Antenna.move(fz, fy, fx, tz, ty, tx) < 0)
		{
			Antenna.move(tz, ty, tx, fz, fy, fx);
		}
		// Try extending an existing track
		int ti = extend(typ, spd, fz, fy, fx, tz, ty, tx);
		if (ti >= 0)
		{
			renewConnect(m_iFZ[ti], m_iFY[ti], m_iFX[ti]);
			renewConnect(m_iTZ[ti], m_iTY[ti], m_iTX[ti]);
			renewFormRIRP_rail(ti);
			renewPutList();
			// Rails on s_iRenew are reported once by getUseMeshRenew.
			s_iRenew = (int[])TUJLib.aht(s_iRenew, ti);
			return ti;
		}
		else
		{
			return add_main(typ, spd, fz, fy, fx, tz, ty, tx);
		}
	}

	public static int add_main(int typ, int spd, int fz, int fy, int fx, int tz, int ty, int tx)
	{
		// Reuses the first retired slot and grows the arrays by one only when none is free. resize
		// refuses indices at or above the flag bit, and then -1 is returned.
		int i = 0;
		while (i < size())
		{
			if (isValid(i) == 0)
			{
				break;
			}
			i++;
		}
		if (i == size() && resize(i + 1) == 0)
		{
			return -1;
		}
		checkSize();
		// Set track information
		renewPutList();
		m_typ[i] = (sbyte)typ;
		m_spd[i] = (sbyte)spd;
		m_iFZ[i] = (short)fz;
		m_iFY[i] = fy;
		m_iFX[i] = fx;
		m_iTZ[i] = (short)tz;
		m_iTY[i] = ty;
		m_iTX[i] = tx;
		// The coordinates must be stored before this, because getHeisoku looks for neighbouring
		// rails at both ends of i.
		m_iHS[i] = (short)getHeisoku(i);
		m_iSS[i] = -1;
		m_iSE[i] = -1;
		// 0 marks the cached length as unknown so length_cm measures it again.
		m_iLenC[i] = 0;
		renewConnect(fz, fy, fx);
		renewConnect(tz, ty, tx);
		renewPutList();
		s_iRenew = (int[])TUJLib.aht(s_iRenew, i);
		return i;
	}

	public static int addSignal(int nb)
	{
		int iSi = getSignal(nb);
		if (iSi < 0)
		{
			iSi = Signal.add();
			setSignal(nb, iSi);
		}
		return iSi;
	}

	/// <summary>
	/// Grows only. New connection slots get -2, meaning not computed.
	/// </summary>
	public static void checkSize()
	{
		if (m_iLenC == null || m_iLenC.Length < size())
		{
			m_iLenC = (int[])TUJLib.arrayresize(m_iLenC, size());
		}
		if (m_ia4Con == null || m_ia4Con.Length < size() * 4)
		{
			m_ia4Con = (int[])TUJLib.arrayresize(m_ia4Con, size() * 4, -2);
		}
	}

	public static void clearCon(int n)
	{
		m_ia4Con[n * 4] = -2;
	}

	public static int count()
	{
		int ii = (int)0;
		for (int i = size() - 1; i >= 0; i--)
		{
			if (isValid(i) != 0)
			{
				ii++;
			}
		}
		return ii;
	}

	public static int diffAngleYX360(int y, int x, int n)
	{
		return TUJLib.diffAngle360(TUJLib.getAngleYX360(y, x), getAngleYX360(n));
	}

	public static int diffAngleYX360(int n0, int n1)
	{
		return TUJLib.diffAngle360(getAngleYX360(n0), getAngleYX360(n1));
	}

	/// <summary>
	/// Splits rail n at (z, y, x). n keeps its from-end up to the point, and the new rail runs from
	/// the point to n's old to-end. Returns -1 for an invalid rail or a point already at an end;
	/// otherwise returns the new index.
	/// </summary>
	public static int division(int n, int z, int y, int x)
	{
		if (isValid(n) == 0)
		{
			return -1;
		}
		if (y == m_iFY[n] && x == m_iFX[n])
		{
			return -1;
		}
		if (y == m_iTY[n] && x == m_iTX[n])
		{
			return -1;
		}
		// Track to be added after n
		int at = add_main(m_typ[n], m_spd[n], z, y, x, m_iTZ[n], m_iTY[n], m_iTX[n]);
		// add_main must run before n is shortened because it copies n's old to-end. The new piece
		// takes n's block, whatever getHeisoku gave it.
		m_iHS[at] = m_iHS[n];
		// Shorten n
		m_iTZ[n] = (short)z;
		m_iTY[n] = y;
		m_iTX[n] = x;
		m_iLenC[n] = (int)0;
		// at's start lies at the cut, so it has no signal. n's old end signal is moved to at's
		// to-end below, since that end now holds the coordinate.
		m_iSS[at] = -1;
		// Change n connection
		renewConnect(z, y, x);
		// n's starting point connection
		renewConnect(m_iFZ[n], m_iFY[n], m_iFX[n]);
		// at end connection
		renewConnect(m_iTZ[at], m_iTY[at], m_iTX[at]);
		// at start signal
		setSignal(at, (byte)1, (int)m_iSE[n]);
		// Remove signals from n
		setSignal(n, (byte)1, -1);
		// Changing construction information accompanying rail branching
		renewFoBuildRI_rail(n);
		// Formation information renewal by rail branch
		renewFormRIRP_rail(n);
		// Both pieces go on the renew list for getUseMeshRenew.
		s_iRenew = (int[])TUJLib.aht(s_iRenew, at);
		s_iRenew = (int[])TUJLib.aht(s_iRenew, n);
		return at;
	}

	public static void division(int z, int y, int x)
	{
		int j;
		int[] nba = null;
		// The list is taken once before splitting, so new pieces are not revisited. Rails that
		// only end at the point are skipped because division returns -1 for them.
		nba = getAll_RZYX(z, y, x);
		j = 0;
		while (j < nba.Length)
		{
			division(nba[j], z, y, x);
			j++;
		}
		// Update connection.
		renewConnect(z, y, x);
	}

	/// <summary>
	/// vl counts points, the len-sized steps plus both ends. Example: a 250 cm rail with len 100
	/// gives vl 4, points at 0, 1/3, 2/3 and the end, and the -1 sentinel at index 8. len must be
	/// non-zero. The buffer is shared and only grows, so it must be read before the next call, and
	/// values past the sentinel may remain from an earlier call.
	/// </summary>
	public static float[] getDiv(int n, int len)
	{
		// Divide the track by about len cm and store the interval in the
		// array.
		int vl = length_cm(n) / len + 2;
		if (s_faRet_getDiv.Length < vl * 2 + 1)
		{
			s_faRet_getDiv = new float[vl * 2 + 1];
		}
		s_faRet_getDiv[0] = (float)m_iFY[n];
		s_faRet_getDiv[1] = (float)m_iFX[n];
		// Last coordinates
		s_faRet_getDiv[vl * 2 - 2] = (float)m_iTY[n];
		s_faRet_getDiv[vl * 2 - 1] = (float)m_iTX[n];
		// Sentry
		s_faRet_getDiv[vl * 2] = (float)-1;
		if (vl == 2)
		{
			return s_faRet_getDiv;
		}
		// From here on vl counts intervals, one less than the points.
		vl = vl - 1;
		float dy = (float)(m_iTY[n] - m_iFY[n]) / (float)vl;
		float dx = (float)(m_iTX[n] - m_iFX[n]) / (float)vl;
		for (int i = (int)1; i < vl; i++)
		{
			s_faRet_getDiv[i * 2] = (float)m_iFY[n] + dy * (float)i;
			s_faRet_getDiv[i * 2 + 1] = (float)m_iFX[n] + dx * (float)i;
		}
		return s_faRet_getDiv;
	}

	public static float[] getBlock(int by, int bx, int bs, int len)
	{
		float[] fda = null;
		// Get the rail information in the block boundary. Since it is
		// scanned all the time, it should not be called many times.
		// Sampling intervals len (cm) are used to determine signals, etc.
		// The original track is not changed.
		int n;
		int c = 0;
		int i;
		// Block (by, bx) spans bs units from by*bs and bx*bs; for example, by 2 with bs 100 covers
		// y 200 to 299.
		int fy = (int)(by * bs);
		int fx = (int)(bx * bs);
		int ty = fy + bs;
		int tx = fx + bs;
		for (n = size() - 1; n >= 0; n--)
		{
			fda = getDiv(n, len);
			// Each pass handles the interval from point i/2 to the next point. The loop ends when
			// that next point's slot holds the -1 sentinel.
			for (i = (int)0; fda[i + 2] >= 0.0; i += (int)2)
			{
				float y = (float)((fda[i] + fda[i + 2]) / 2.0);
				float x = (float)((fda[i + 1] + fda[i + 3]) / 2.0);
				// An interval belongs to the block only when its midpoint lies in the half-open
				// square [fy, fy+bs) by [fx, fx+bs).
				if (y < (float)fy || (float)ty <= y || x < (float)fx || (float)tx <= x)
				{
					continue;
				}
				// Track information.
				if (s_faRet_getBlock.Length < c + 9)
				{
					// Resize
					s_faRet_getBlock = (float[])TUJLib.arrayresize(s_faRet_getBlock, c + 2049);
				}
				// Each interval writes eight values: typ, spd, then z, y, x for both ends, with y
				// and x relative to the block corner. The growth check keeps room for those eight
				// plus the closing -1.
				s_faRet_getBlock[c] = (float)m_typ[n];
				c++;
				s_faRet_getBlock[c] = (float)m_spd[n];
				c++;
				// Floor value and block position.
				s_faRet_getBlock[c] = (float)getZ(n, (int)fda[i], (int)fda[i + 1]);
				c++;
				s_faRet_getBlock[c] = (float)(fda[i] - (float)fy);
				c++;
				s_faRet_getBlock[c] = (float)(fda[i + 1] - (float)fx);
				c++;
				s_faRet_getBlock[c] = (float)getZ(n, (int)fda[i + 2], (int)fda[i + 3]);
				c++;
				s_faRet_getBlock[c] = (float)(fda[i + 2] - (float)fy);
				c++;
				s_faRet_getBlock[c] = (float)(fda[i + 3] - (float)fx);
				c++;
			}
		}
		// The list ends with -1, so an empty block yields just that value. Like getDiv, the buffer
		// is shared between calls.
		s_faRet_getBlock[c] = -1.0f;
		return s_faRet_getBlock;
	}

	public static int getPointInRectangle_yx(int n, int bfy, int bfx, int bty, int btx)
	{
		int ii = 0;
		if (TUJLib.isPointInRectangle_yx(m_iFY[n], m_iFX[n], bfy, bfx, bty, btx) != 0)
		{
			ii |= 1;
		}
		if (TUJLib.isPointInRectangle_yx(m_iTY[n], m_iTX[n], bfy, bfx, bty, btx) != 0)
		{
			ii |= 2;
		}
		return ii;
	}

	public static sbyte getSignalSP(int rb)
	{
		int si = getSignal(rb);
		if (si < 0)
		{
			// Returns 9 only when the rail end has a signal whose state is 1; otherwise it returns
			// 100.
			return (sbyte)100;
		}
		if (Signal.m_st[si] != 1)
		{
			return (sbyte)100;
		}
		return (sbyte)9;
	}

	public static int[] getUseMeshRenew(int len)
	{
		int[] ia = null;
		// Pass the track in the list so far through the mesh list
		// Divided by len cm
		// len 0 and all tracks
		for (int i = (int)0; i < s_iRenew.Length; i++)
		{
			ia = (int[])TUJLib.arrayadd(ia, getUseMesh(s_iRenew[i], len));
		}
		// The pending list is emptied, so each batch is reported once. A rail renewed several
		// times appears once per entry.
		s_iRenew = new int[]{ };
		return ia;
	}

	public static int[] getUseMesh(int ri, int len)
	{
		// Arrange each mesh through which the line passes in the order of
		// passing Divide the track by about len cm.
		// len 0 and all tracks
		return Sub.getUseMeshRail(m_iFY[ri], m_iFX[ri], m_iTY[ri], m_iTX[ri], len);
	}

	public static byte isDifferentSpd(int z, int y, int x)
	{
		int[] nba = null;
		nba = getAll_StartEnd(z, y, x);
		// null means no rail end here. A single end never counts as differing.
		if (nba == null)
		{
			return (byte)0;
		}
		int s;
		s = m_spd[nba[0] & 1073741823];
		for (int i = (int)1; i < nba.Length; i++)
		{
			if (s != m_spd[nba[i] & 1073741823])
			{
				return (byte)1;
			}
		}
		return (byte)0;
	}

	public static byte isPointInRectangle_yx(int y, int x, int n)
	{
		return TUJLib.isPointInRectangle_yx(y, x, m_iFY[n], m_iFX[n], m_iTY[n], m_iTX[n]);
	}

	/// <summary>
	/// Extend an existing track to a new location, trying from either end.
	/// </summary>
	public static int extend(int typ, int spd, int fz, int fy, int fx, int tz, int ty, int tx)
	{
		int ni;
		int[] v = null;
		v = new int[3];
		v[0] = (int)(tz - fz);
		v[1] = (int)(ty - fy);
		v[2] = (int)(tx - fx);
		TUJLib.reduction(v);
		ni = extend_main(v, typ, spd, fz, fy, fx, tz, ty, tx);
		// Only -1, no single rail end at that point, leads to a second try from the other end. -2,
		// -3 and -4 are returned at once.
		if (ni != -1)
		{
			return ni;
		}
		return extend_main(v, typ, spd, tz, ty, tx, fz, fy, fx);
	}

	/// <summary>
	/// Returns the extended rail's index on success. -1 means no rail end or more than one at the
	/// from point, -3 a type or speed mismatch, -2 a different direction or a rail used by a
	/// construction, and -4 a result over 14000 cm.
	/// </summary>
	public static int extend_main(int[] v, int typ, int spd, int fz, int fy, int fx, int tz, int ty, int tx)
	{
		int ni;
		int[] nba = null;
		nba = getAll_StartEnd(fz, fy, fx);
		if (nba == null)
		{
			return -1;
		}
		// Do not extend to other rails
		if (nba.Length > 1)
		{
			return -1;
		}
		int ws;
		ws = nba[0];
		ni = ws & 1073741823;
		if (typ != m_typ[ni] || spd != m_spd[ni])
		{
			return -3;
		}
		// Same orbit
		if (extend_check(v, ws) == 0)
		{
			return -2;
		}
		// Length check
		if ((long)length_cm(ni) + (long)TUJLib.getLength(fz, fy, fx, tz, ty, tx) > 14000L)
		{
			// The cap of 14000 cm also keeps length_um (length_cm * 103680) inside int, which
			// holds up to 20712 cm; 14000 gives 1,451,520,000.
			return -4;
		}
		// Remove the signal
		removeSignal(ws);
		// Extend
		Antenna.remove(fz, fy, fx);
		nba = getAll_StartEnd(tz, ty, tx);
		// When exactly one other rail ends at the far point, its antenna is removed and its block
		// is renumbered to ni's block. The two rails stay separate.
		if (nba != null && nba.Length == 1)
		{
			Antenna.remove(tz, ty, tx);
			changeHeisoku(m_iHS[nba[0] & 1073741823], m_iHS[ni]);
		}
		// To be extended from the end point
		if ((ws & 1073741824) != 0)
		{
			// A flag in ws means the rail's to-end touches the from point, so the to-end moves;
			// otherwise the from-end moves.
			m_iTZ[ni] = (short)tz;
			m_iTY[ni] = (int)ty;
			m_iTX[ni] = (int)tx;
		}
		else
		{
			// To be extended from the start point
			m_iFZ[ni] = (short)tz;
			m_iFY[ni] = (int)ty;
			m_iFX[ni] = (int)tx;
		}
		// Clearing the cache and then calling length_cm stores the length for the new ends.
		setLenC(ni, (int)0);
		length_cm(ni);
		// Rebuild the drawing list
		renewPutList();
		return ni;
	}

	public static byte extend_check(int[] v, int n)
	{
		// The flag bit is dropped, so the rail's own from-to direction is compared with v
		// whichever end is extended. 0 means reject.
		n = n & 1073741823;
		if (TUJLib.compareVector(v, TUJLib.reduction(getVectorZYX(n))) == 0)
		{
			return (byte)0;
		}
		if (FoBuild.searchIndex_rail(n) != -1)
		{
			return (byte)0;
		}
		return (byte)1;
	}

	public static void setLenC(int n, int v)
	{
		if (m_iLenC == null || m_iLenC.Length <= n)
		{
			m_iLenC = new int[size()];
		}
		m_iLenC[n] = v;
	}

	public static int[] getAllAngle(int z, int y, int x)
	{
		// From one coordinate (z, y, x) of the track, find the angle of
		// the track joined in a string (0-15)
		int i;
		int[] naArz = null;
		int[] naAngles;
		naArz = getAll_RZYX(z, y, x);
		naAngles = new int[naArz.Length * 2];
		for (i = (int)0; i < naArz.Length; i++)
		{
			int iAr = getAngleYX360(naArz[i]);
			naAngles[i * 2] = TUJLib.getAngle16from360(iAr);
			// Each rail adds both headings, so 90 also yields 270, before conversion to 16 steps.
			naAngles[i * 2 + 1] = TUJLib.getAngle16from360((iAr + 180) % (int)360);
		}
		return TUJLib.eraseRepeat(naAngles);
	}

	public static int[] getAllDVYX(int ri)
	{
		int[] na = null;
		na = new int[4];
		na[0] = (int)getVectorY(ri);
		na[1] = (int)getVectorX(ri);
		na[2] = -na[0];
		na[3] = -na[1];
		return na;
	}

	public static int[] getAllDVYX(int z, int y, int x)
	{
		// Obtains the direction of the track from the coordinates of the
		// track (z, y, x).
		int i, si;
		int[] na;
		int[] na2 = null;
		na = null;
		na2 = getAll_RZYX(z, y, x);
		na = new int[(int)0];
		if (na2.Length == 0)
		{
			return na;
		}
		for (i = (int)0; i < na2.Length; i++)
		{
			si = na2[i];
			// Each rail through the point adds the directions leading away from it: forward unless
			// the point is its to-end, backward unless it is its from-end. A rail passing straight
			// through adds both.
			if (isEnd(si, z, y, x) == 0)
			{
				na = (int[])TUJLib.aht(na, getVectorY(si));
				na = (int[])TUJLib.aht(na, getVectorX(si));
			}
			if (isStart(si, z, y, x) == 0)
			{
				na = (int[])TUJLib.aht(na, -getVectorY(si));
				na = (int[])TUJLib.aht(na, -getVectorX(si));
			}
		}
		return TUJLib.eraseRepeatN(na, 2);
	}

	public static int[] getAll_HS(int hs)
	{
		int n;
		int[] nba = null;
		nba = new int[0];
		for (n = size() - 1; n >= 0; n--)
		{
			if (isValid(n) != 0 && m_iHS[n] == hs)
			{
				nba = (int[])TUJLib.aht(nba, n);
			}
		}
		return nba;
	}

	public static int[] getAll_Region(int fy, int fx, int ty, int tx, int lo, int hi)
	{
		// Get the rail index in a certain range range
		int[] na = null;
		na = getAll_Cross(fy, fx, ty, fx, lo, hi); // left
		na = TUJLib.arrayadd(na, getAll_Cross(fy, fx, fy, tx, lo, hi)); // above
		na = TUJLib.arrayadd(na, getAll_Cross(fy, tx, ty, tx, lo, hi)); // right
		na = TUJLib.arrayadd(na, getAll_Cross(ty, fx, ty, tx, lo, hi)); // Below
		return TUJLib.getManyList(na, (int)2);
	}

	public static int[] getAll_Region(int fy, int fx, int ty, int tx)
	{
		// Get the rail index in a certain range 2D version
		int[] na = null;
		na = getAll_Cross(fy, fx, ty, fx, (byte)1); // left
		na = TUJLib.arrayadd(na, getAll_Cross(fy, fx, fy, tx, (byte)1)); // above
		na = TUJLib.arrayadd(na, getAll_Cross(fy, tx, ty, tx, (byte)1)); // right
		na = TUJLib.arrayadd(na, getAll_Cross(ty, fx, ty, tx, (byte)1)); // Below
		return TUJLib.getManyList(na, (int)2);
	}

	public static int[] getAll_RZYX(int z, int y, int x)
	{
		// Find the orbitals that overlap the coordinates (z, y, x).
		int i;
		int[] na = null;
		na = new int[0];
		for (i = size() - 1; i >= 0; i--)
		{
			if (isValid(i) == 0)
			{
				continue;
			}
			if (isPointOnLine(i, z, y, x) != 0)
			{
				na = (int[])TUJLib.aht(na, i);
			}
		}
		return na;
	}

	public static int[] getAll_RZYX(int[] zyx)
	{
		return getAll_RZYX(zyx[0], zyx[1], zyx[2]);
	}

	public static int[] getAll_RYX(int y, int x)
	{
		// Find the track that crosses the coordinates (y, x).
		int i;
		int[] na = null;
		na = new int[0];
		for (i = size() - 1; i >= 0; i--)
		{
			if (isValid(i) == 0)
			{
				continue;
			}
			if (isPointOnLine(i, y, x) != 0)
			{
				na = (int[])TUJLib.aht(na, i);
			}
		}
		return na;
	}

	/// <summary>
	/// Unlike getAll_RZYX, this returns null rather than an empty array when nothing matches. A
	/// from-end is listed plain and a to-end flagged, the opposite of searchRailEnd.
	/// </summary>
	public static int[] getAll_StartEnd(int y, int x)
	{
		// Finds the track that has one of the coordinates (y, x) at the
		// start or end.
		int i, j;
		int[] nba = null;
		nba = new int[size()];
		j = (int)0;
		for (i = (int)0; i < size(); i++)
		{
			if (isValid(i) == 0)
			{
				continue;
			}
			if (isStart(i, y, x) != 0)
			{
				nba[j] = (int)i;
				j++;
			}
			else if (isEnd(i, y, x) != 0)
			{
				nba[j] = (int)i + 1073741824;
				j++;
			}
		}
		if (j == 0)
		{
			return null;
		}
		return (int[])TUJLib.arrayresize(nba, (int)j);
	}

	/// <summary>
	/// Same convention as above: null when nothing matches, to-ends flagged.
	/// </summary>
	public static int[] getAll_StartEnd(int z, int y, int x)
	{
		// Finds the track that has one of the coordinates (z, y, x) at the
		// start or end.
		int i;
		int[] nba = null;
		nba = null;
		for (i = (int)0; i < size(); i++)
		{
			if (isValid(i) == 0)
			{
				continue;
			}
			if (isStart(i, z, y, x) != 0)
			{
				nba = (int[])TUJLib.aht(nba, i);
			}
			else if (isEnd(i, z, y, x) != 0)
			{
				nba = (int[])TUJLib.aht(nba, i + 1073741824);
			}
		}
		return nba;
	}

	public static int[] getAll_StartEnd(int[] zyx)
	{
		return getAll_StartEnd(zyx[0], zyx[1], zyx[2]);
	}

	public static int[] getAll_Cross(int fy, int fx, int ty, int tx, int lo, int hi)
	{
		// Find orbits that have Z coordinates intersecting the requested
		// line segment and within the specified range.
		int i;
		int z;
		long[] l4 = null;
		int[] na = null;
		int n = (int)0;
		na = new int[size()];
		for (i = (int)0; i < size(); i++)
		{
			if (isValid(i) == 0)
			{
				continue;
			}
			l4 = TUJLib.getCrossOfSegment(fy, fx, ty, tx, m_iFY[i], m_iFX[i], m_iTY[i], m_iTX[i]);
			if (l4 != null)
			{
				// At the intersecting coordinates (l4[1]/l4[0], l4[2]/l4[0])
				// It is calculated how many coordinates the rail is and it is
				// evaluated whether it is within the range.
				z = (int)getZ(i, (int)(l4[1] / l4[0]), (int)(l4[2] / l4[0]));
				if (lo <= z && z <= hi)
				{
					na[n] = i;
					n++;
				}
			}
		}
		return TUJLib.arrayresize(na, n);
	}

	public static int[] getAll_Cross(int fy, int fx, int ty, int tx, byte point)
	{
		// Find the orbits that intersect the requested line segment.
		// point specifies whether end points are included
		int i;
		int[] na;
		na = null;
		for (i = (int)0; i < size(); i++)
		{
			if (isValid(i) == 0)
			{
				continue;
			}
			if (TUJLib.getCrossOfSegment(fy, fx, ty, tx, m_iFY[i], m_iFX[i], m_iTY[i], m_iTX[i], point) != null)
			{
				na = (int[])TUJLib.aht(na, i);
			}
		}
		return na;
	}

	public static int[] getAll_CrossZYX(int fz, int fy, int fx, int tz, int ty, int tx)
	{
		// Find the rail that intersects the requested line segment.
		int i;
		int[] na = null;
		int[] na2 = null;
		// Only level query segments are handled, and only level rails at height fz are kept.
		if (fz != tz)
		{
			return null;
		}
		na = getAll_Cross(fy, fx, ty, tx, (byte)0);
		if (na == null)
		{
			return null;
		}
		na2 = null;
		// Of the surveyed orbitals, leave the flat ones at the specified height
		for (i = (int)0; i < na.Length; i++)
		{
			int ri = na[i];
			if (m_iFZ[ri] == m_iTZ[ri] && m_iFZ[ri] == fz)
			{
				na2 = (int[])TUJLib.aht(na2, na[i]);
			}
		}
		return na2;
	}

	public static int getCost(int typ)
	{
		// Return the cost of creation.
		int ir;
		// For example, typ 3 costs 9.
		ir = typ * typ;
		return ir;
	}

	public static int[] getCrossOfSegment(int n, int fy, int fx, int ty, int tx)
	{
		// If the specified line segment and the track intersect, return the
		// intersections dy dx.
		long[] laCp = null;
		int[] ia = null;
		laCp = TUJLib.getCrossOfSegment(m_iFY[n], m_iFX[n], m_iTY[n], m_iTX[n], fy, fx, ty, tx);
		if (laCp == null)
		{
			return null;
		}
		ia = new int[2];
		ia[0] = (int)(laCp[1] / laCp[0]);
		ia[1] = (int)(laCp[2] / laCp[0]);
		return ia;
	}

	public static int[] getCrossOfSegment(int n0, int n1)
	{
		// Returns the intersection of two tracks.
		n1 = n1 & 1073741823;
		return getCrossOfSegment(n0, (int)m_iFY[n1], (int)m_iFX[n1], (int)m_iTY[n1], (int)m_iTX[n1]);
	}

	public static int[] getCrossM(int n, int my, int mx)
	{
		// Find the intersection of a rail and a section
		int[] nba = null;
		int ay;
		int ax;
		int by;
		int bx;
		ay = my * Map.m_ms;
		ax = mx * Map.m_ms;
		by = (my + 1) * Map.m_ms;
		bx = (mx + 1) * Map.m_ms;
		nba = getCrossOfSegment(n, ay, ax, ay, bx);
		nba = TUJLib.arrayadd(nba, getCrossOfSegment(n, ay, ax, by, ax));
		nba = TUJLib.arrayadd(nba, getCrossOfSegment(n, ay, bx, by, bx));
		nba = TUJLib.arrayadd(nba, getCrossOfSegment(n, by, ax, by, bx));
		nba = TUJLib.eraseRepeat2(nba);
		// Only exactly four values, two y,x crossings, count. A rail that ends inside the section
		// crosses a single edge and is rejected.
		if (nba == null || nba.Length != 4)
		{
			return null;
		}
		return nba;
	}

	public static int[] getAllM(int my, int mx, byte be)
	{
		// Find the track rail index for the specified section
		int i;
		int[] nba = null;
		int[] nba2 = null;
		// -32768 to 32767 is the whole short range of the stored heights, so no height is filtered
		// out here.
		nba = getAllM(my, mx, -32768, 32767);
		if (nba == null)
		{
			return null;
		}
		nba2 = new int[0];
		for (i = (int)0; i < nba.Length; i++)
		{
			if (isElevated(nba[i]) == be)
			{
				nba2 = (int[])TUJLib.aht(nba2, nba[i]);
			}
		}
		return nba2;
	}

	public static int[] getAllM(int my, int mx, int lo, int hi)
	{
		// Find the track rail index for the specified section
		int i;
		int[] na = null;
		int[] na2 = null;
		na = getAllM_main(my, mx, lo, hi);
		na2 = new int[0];
		for (i = (int)0; i < na.Length; i++)
		{
			if (getCrossM(na[i], my, mx) != null)
			{
				na2 = (int[])TUJLib.aht(na2, na[i]);
			}
		}
		return na2;
	}

	public static int[] getAllM_main(int my, int mx, int lo, int hi)
	{
		// Get the rails in the section
		return getAll_Region(my * Map.m_ms, mx * Map.m_ms, my * Map.m_ms + Map.m_ms, mx * Map.m_ms + Map.m_ms, lo, hi);
	}

	public static int[] getAllH(int y, int x, byte be)
	{
		// Get all the tracks connected to the track at the specified
		// location.
		int i;
		int[] nba = null;
		int[] nba2 = null;
		nba = getAllR(y, x, be);
		nba2 = new int[0];
		for (i = (int)0; i < nba.Length; i++)
		{
			nba2 = (int[])TUJLib.arrayadd(nba2, getAllH(getHS(nba[i])));
		}
		return nba2;
	}

	public static int[] getAllH(int h)
	{
		// Get all rails with the same block number as the specified track
		int n;
		int[] nba = null;
		nba = new int[0];
		for (n = size() - 1; n >= 0; n--)
		{
			if (isValid(n) != 0 && getHS(n) == h)
			{
				nba = (int[])TUJLib.aht(nba, n);
			}
		}
		return nba;
	}

	public static int[] getAllR(int fy, int fx, int ty, int tx, byte be)
	{
		// Get rail overlapping with range
		int n;
		int[] nba = null;
		nba = new int[0];
		for (n = size() - 1; n >= 0; n--)
		{
			if (isValid(n) == 0)
			{
				continue;
			}
			if (isElevated(n) != be)
			{
				continue;
			}
			if (isLineInRectangle2_yx(n, fy, fx, ty, tx) != 0)
			{
				nba = (int[])TUJLib.aht(nba, n);
			}
		}
		return nba;
	}

	public static int[] getAllR(int y, int x, byte be)
	{
		// Get the track crossing the specified coordinates
		int n;
		int[] nba = null;
		nba = new int[0];
		for (n = size() - 1; n >= 0; n--)
		{
			if (isValid(n) == 0)
			{
				continue;
			}
			if (isElevated(n) != be)
			{
				continue;
			}
			if (isPointOnLine(n, y, x) != 0)
			{
				nba = (int[])TUJLib.aht(nba, n);
			}
		}
		return nba;
	}

	public static byte isLineInRectangle2_yx(int n, int rfy, int rfx, int rty, int rtx)
	{
		if (isValid(n) == 0)
		{
			return (byte)0;
		}
		n = n & 1073741823;
		return TUJLib.isLineInRectangle2_yx(m_iFY[n], m_iFX[n], m_iTY[n], m_iTX[n], rfy, rfx, rty, rtx);
	}

	public static float getAngle(int n)
	{
		return TUJLib.getAngle(getVectorY(n), getVectorX(n));
	}

	public static float getAngleZ(int nb)
	{
		return TUJLib.getAngle(getVectorZ(nb), length_cm(nb));
	}

	public static int getAngleYX360(int n, int y, int x)
	{
		return TUJLib.getAngleYX360(getVectorYX(n, y, x));
	}

	public static int getAngleYX360(int n, int[] yx)
	{
		return TUJLib.getAngleYX360(getVectorYX(n, yx));
	}

	public static int getAngleYX360(int n)
	{
		return TUJLib.getAngleYX360(getVectorYX(n));
	}

	public static float getAngleYX360f(int n, int y, int x)
	{
		return TUJLib.getAngleYX360f(getVectorYX(n, y, x));
	}

	public static float getAngleYX360f(int n)
	{
		return TUJLib.getAngleYX360f(getVectorYX(n));
	}

	public static int getAntenna(int nb)
	{
		// Get the antenna index of the orbital end.
		// Returns -1 if not found
		return Antenna.searchIndex(getEndRZYX(nb));
	}

	public static int[] getFormRZYX(int fo)
	{
		// Get the array of coordinates such as marking the tracks used
		// in the specified formation
		int[] roa = null;
		roa = getPosRZYX_um_Form(fo, (int)0);
		return TUJLib.arrayadd(roa, getPosRZYX_um_Form(fo, (int)1));
	}

	public static int[] getFormRZYX(int z, int y, int x)
	{
		// Find the formation from the start or end coordinates of Rail Form.
		return getFormRZYX(FoBuild.searchFoIndex(z, y, x));
	}

	public static int getHS(int z, int y, int x)
	{
		// Acquires the block number at the point marked on the track.
		int i;
		int[] naRZ = null;
		naRZ = getAll_RZYX(z, y, x);
		if (naRZ.Length == 0)
		{
			return -1;
		}
		int s = getHS(naRZ[0]);
		for (i = (int)1; i < naRZ.Length; i++)
		{
			// Block number is the same even with multiple tracks :(
			if (s != getHS(naRZ[i]))
			{
				return (int)-2;
			}
		}
		return s;
	}

	public static int getHS(int rn)
	{
		if (rn < 0)
		{
			return -1;
		}
		return (int)m_iHS[rn & 1073741823];
	}

	public static int getMaxSP_km(int n)
	{
		// For example, spd 2 gives 100, matching the field's 1=50km 2=100km.
		return m_spd[n & 1073741823] * 50;
	}

	public static int[] toMYX(int[] a)
	{
		// Divides in place, so the caller's array is changed as well as returned.
		a[0] /= (int)Map.m_ms;
		// Reverse track position coordinates
		a[1] /= (int)Map.m_ms;
		return a;
	}

	/// <summary>
	/// Takes the block of the neighbour found through searchNext(.., 0) at each end, skipping
	/// neighbours used by a Form. If both ends supply a block, the from-side neighbour's block is
	/// renumbered to the to-side one, merging them. Returns -1 when neither end supplies a block.
	/// </summary>
	public static int getHeisoku(int n)
	{
		int i;
		int s = -1;
		// Find the block number to which the track belongs.
		// First check both ends of the track (both ends are broken)
		i = searchNext(n, (int)0);
		if (i >= 0)
		{
			i = i & 1073741823;
			if (Form.searchIndex_ri(i) < 0)
			{
				s = (int)m_iHS[i];
			}
		}
		i = searchNext(n ^ 1073741824, (int)0);
		if (i >= 0)
		{
			i = i & 1073741823;
			if (Form.searchIndex_ri(i) < 0)
			{
				if (s != -1)
				{
					changeHeisoku(m_iHS[i], s);
				}
				else
				{
					s = (int)m_iHS[i];
				}
			}
		}
		return s;
	}

	public static int getSpd(int n)
	{
		if (n < 0)
		{
			return -1;
		}
		return (int)m_spd[n & 1073741823];
	}

	public static int[] erase(int n)
	{
		// Remove the specified rail. Even if you remove it, it is valid until
		// the next whole calculation. Return the erased rail
		int[] na = null;
		// Y and X of both ends become -1, so isValid rejects the slot and add_main may reuse it; Z
		// is kept. The returned six values are the ends before erasing: from z, y, x, then to z,
		// y, x.
		n = n & 1073741823;
		na = new int[6];
		na[0] = m_iFZ[n];
		na[1] = m_iFY[n];
		na[2] = m_iFX[n];
		na[3] = m_iTZ[n];
		na[4] = m_iTY[n];
		na[5] = m_iTX[n];
		// Remove the station installed on the rail
		Station.remove_rail(n);
		m_iTX[n] = -1;
		m_iTY[n] = -1;
		m_iFX[n] = -1;
		m_iFY[n] = -1;
		setLenC(n, (int)0);
		renewPutList();
		return na;
	}

	public static void erase(int[] na)
	{
		int i;
		if (na == null)
		{
			return;
		}
		for (i = (int)0; i < na.Length; i++)
		{
			erase(na[i]);
		}
	}

	public static int eraseHeisoku(int my, int mx)
	{
		int[] naMP = null;
		naMP = searchMP(my, mx);
		if (naMP == null)
		{
			return -1;
		}
		return eraseHeisoku(naMP[0]);
	}

	/// <summary>
	/// Returns the erased block number s.
	/// </summary>
	public static int eraseHeisoku(int n)
	{
		int i, s;
		byte b = (byte)1;
		s = m_iHS[n];
		// Every valid rail of block s goes to -1 and loses the signals and antenna at its joins
		// before renumbering starts.
		for (i = (int)0; i < size(); i++)
		{
			if (isValid(i) == 0)
			{
				continue;
			}
			if (m_iHS[i] == s)
			{
				setHS(i, -1);
				eraseSignalAntenna(i);
			}
		}
		// Passes repeat until one assigns nothing. Each pass gives rails still at -1 a neighbour's
		// block, so numbers spread one rail further per pass.
		while (b != 0)
		{
			b = (byte)0;
			for (i = (int)0; i < size(); i++)
			{
				if (m_iHS[i] == -1)
				{
					m_iHS[i] = (short)getHeisoku(i);
					if (m_iHS[i] != -1)
					{
						b = (byte)1;
					}
				}
			}
		}
		return s;
	}

	public static void eraseSignalAntenna(int n)
	{
		int t;
		t = searchNext(n);
		if (t >= 0)
		{
			eraseSignalAntenna_main(n, t);
		}
		t = searchNext(n ^ 1073741824);
		if (t >= 0)
		{
			eraseSignalAntenna_main(n ^ 1073741824, t);
		}
	}

	public static byte eraseSignalAntenna(int z, int y, int x)
	{
		// Erase the antennas and signals in coordination
		// Check that only invalid ones are deleted.
		// Do not really erase the antenna
		Antenna.remove(z, y, x);
		return removeSignal(z, y, x);
	}

	public static void eraseSignalAntenna_main(int nb, int tb)
	{
		removeSignal(nb ^ 1073741824);
		removeSignal(tb ^ 1073741824);
		Antenna.remove(getStartZYX(nb));
	}

	public static void changeHeisoku(int f, int t)
	{
		int n;
		for (n = size() - 1; n >= 0; n--)
		{
			if (m_iHS[n] == f)
			{
				setHS(n, (int)t);
			}
		}
	}

	public static void changeHeisokuOne(int f, int t)
	{
		// Therefore, it is a bit strange when considering a route;
		changeHeisokuNext(f, t);
		changeHeisokuNext(f ^ 1073741824, t);
	}

	/// <summary>
	/// The walk also ends at a dead end, or once getAntenna reports an antenna for the rail just
	/// reached.
	/// </summary>
	public static void changeHeisokuNext(int f, int t)
	{
		int i;
		// Change both sides of the track branch.
		do
		{
			// setHS returns 0 when the rail already has t, which ends the walk and keeps it from
			// circling a loop.
			if (setHS(f & 1073741823, t) == 0)
			{
				break;
			}
			i = searchNext(f);
			// Because the tracks overlap
			// Search from the end point of the connection destination
			// Search both sides if beyond the crossing point
			if (i == -1)
			{
				// At a branch the walk continues along the p 0 rail and recurses into the p 1
				// rail, flipped so it runs away from the joint.
				i = searchNext(f, (int)0);
				changeHeisokuNext(searchNext(f, (int)1) ^ 1073741824, t);
			}
			if (i < 0)
			{
				break;
			}
			// Flipping the flag makes the next rail be walked away from the shared point.
			f = (int)i ^ 1073741824;
		}
		while (getAntenna(i) < 0);
	}

	/// <summary>
	/// Four slots per rail: n*4+0 and +1 for the flag-clear direction, n*4+2 and +3 for the flagged
	/// one. For example, rail 5 flagged, slot 1, is index 23. -2 means not yet computed and
	/// triggers renewConnect. -1 means no connection, and is also returned if the recompute still
	/// leaves -2.
	/// </summary>
	public static int getConnect(int n, byte b, int i)
	{
		int vl;
		vl = n * 4 + i;
		if (b != 0)
		{
			vl += 2;
		}
		// Connection 0 to Point 0 1 Connection 1 to Point 1 connection
		// 2 east 3 west
		if (m_ia4Con[vl] != -2)
		{
			return m_ia4Con[vl];
		}
		// Initial (3 at the end) north south (? :-) (1 + rio)
		// Initial (* 4 + 0) North (* 4 + 1) South (* 4 +2)
		// Update as the end point is -2
		renewConnect(n, b);
		if (m_ia4Con[vl] == -2)
		{
			return -1;
		}
		return m_ia4Con[vl];
	}

	public static int getConnect(int nb, int i)
	{
		byte b;
		if ((nb & 1073741824) != 0)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		return getConnect(nb & 1073741823, b, i);
	}

	public static int getIndex(int fz, int fy, int fx, int tz, int ty, int tx)
	{
		// Get the orbital number from the starting coordinates of the orbit.
		int i;
		i = searchIndex(fz, fy, fx, tz, ty, tx);
		if (i < 0)
		{
			return -1;
		}
		if (m_iFZ[i] != fz || m_iFY[i] != fy || m_iFX[i] != fx)
		{
			// Side effect: the stored rail is reversed so that it starts at (fz, fy, fx), which
			// also swaps its signals.
			reverse(i);
		}
		return i;
	}

	public static int[] getPosRZYX(int nb, int l)
	{
		// Coordinates of (2)
		// l Distance from start (cm)
		return TUJLib.addVector(getStartZYX(nb), getVectorZYX(nb), (int)l);
	}

	public static int getPosRZ(int nb, int l)
	{
		if (isValid(nb) == 0)
		{
			return (int)0;
		}
		// The product is formed in long; a rise of 50000 times l 100000 is 5,000,000,000, beyond
		// int.
		return (int)(getSZ(nb) + (long)getVectorZ(nb) * (long)l / (long)length_cm(nb));
	}

	public static int getPosRY(int nb, int l)
	{
		if (isValid(nb) == 0)
		{
			return (int)0;
		}
		return (int)(getSY(nb) + (long)getVectorY(nb) * (long)l / (long)length_cm(nb));
	}

	public static int getPosRX(int nb, int l)
	{
		if (isValid(nb) == 0)
		{
			return (int)0;
		}
		return (int)(getSX(nb) + (long)getVectorX(nb) * (long)l / (long)length_cm(nb));
	}

	public static float getPosRZf(int nb, int l)
	{
		if (isValid(nb) == 0)
		{
			return 0.0f;
		}
		return (float)((float)getSZ(nb) + (double)(float)getVectorZ(nb) * (double)(float)l / (float)length_cm(nb));
	}

	public static float getPosRYf(int nb, int l)
	{
		if (isValid(nb) == 0)
		{
			return 0.0f;
		}
		return (float)((float)getSY(nb) + (double)(float)getVectorY(nb) * (double)(float)l / (float)length_cm(nb));
	}

	public static float getPosRXf(int nb, int l)
	{
		if (isValid(nb) == 0)
		{
			return 0.0f;
		}
		return (float)((float)getSX(nb) + (double)(float)getVectorX(nb) * (double)(float)l / (float)length_cm(nb));
	}

	/// <summary>
	/// p is divided by 103680, the factor length_um applies to length_cm, before scaling the
	/// direction vector.
	/// </summary>
	public static int[] getPosRZYX_um(int nb, long p)
	{
		// Coordinates of (2)
		// p Distance from start (um)
		return TUJLib.addVector(getStartZYX(nb), getVectorZYX(nb), (float)((float)p / 103680.0));
	}

	public static float[] getPosRZYXf_um(int nb, long p)
	{
		// Coordinates of (2)
		// p Distance from start (um)
		return TUJLib.addVector_f(getStartZYX(nb), getVectorZYX(nb), (float)((float)p / 103680.0));
	}

	public static float getPosRZf_um(int nb, long p)
	{
		// Z coordinate of (2)
		// p Distance from start (um)
		float[] fla = null;
		fla = getPosRZYXf_um(nb, p);
		return fla[0];
	}

	public static int[] getPosRZYX_um_Form(int fi, int i)
	{
		// i doubles the starting side when 0 and the end side of the track when 1
		// Form start and end
		return getPosRZYX_um(Form.getRI(fi, i), 0L);
	}

	public static int[] getPosRYX(int nb, int l)
	{
		return TUJLib.addVector(getStartRYX(nb), getVectorYX(nb), (int)l);
	}

	public static float[] getPosRYXf(int nb, float l)
	{
		return TUJLib.addVector_f(getStartRYX(nb), getVectorYX(nb), (float)l);
	}

	public static int getPosZ(int nb, int l)
	{
		int i = getSZ(nb);
		int j = getEZ(nb);
		// This track, the same as above if there is no height difference
		return i + (int)(((double)(float)j - (double)(float)i) * (float)l / (float)length_cm(nb & 1073741823));
	}

	public static int getPos_cm(int nb, int z, int y, int x)
	{
		// Find out from the start point how far it is from the coordinates of
		// the rail
		int[] iaZYX = null;
		iaZYX = getStartZYX(nb);
		if (iaZYX == null)
		{
			return -1;
		}
		return TUJLib.getLength((int)iaZYX[0], (int)iaZYX[1], (int)iaZYX[2], z, y, x);
	}

	public static int getPos_cm_yx(int nb, int y, int x)
	{
		// Find out from the start point how far it is from the coordinates of
		// the rail
		return getPos_cm(nb, getZ(nb & 1073741823, y, x), y, x);
	}

	public static int getPos_h_cm(int nb, int y, int x)
	{
		// Find out from the start point how far it is from the coordinates of
		// the rail Horizontal distance
		int[] iaYX = null;
		iaYX = getStartRYX(nb);
		if (iaYX == null)
		{
			return -1;
		}
		return TUJLib.getLength((int)iaYX[0], (int)iaYX[1], y, x);
	}

	public static long getPos_um(int nb, int z, int y, int x)
	{
		// Find out from the start point how far it is from the coordinates of
		// the rail
		int[] iaZYX = null;
		iaZYX = new int[3];
		iaZYX[0] = z;
		iaZYX[1] = (int)y;
		iaZYX[2] = (int)x;
		return getPos_um(nb, iaZYX);
	}

	public static long getPos_um(int nb, int[] zyx)
	{
		// Find out from the start point how far it is from the coordinates of
		// the rail
		int[] iaZYX = null;
		iaZYX = getStartZYX(nb);
		if (iaZYX == null)
		{
			return -1L;
		}
		// The float length is scaled by 103680 and truncated toward zero.
		return (long)(TUJLib.getLength_f(iaZYX, zyx) * 103680.0);
	}

	public static long getPos_um_ryx(int nb, int y, int x)
	{
		// Find out from the start point how far it is from the coordinates of
		// the rail
		return getPos_um(nb, getZ(nb & 1073741823, y, x), y, x);
	}

	public static int[] getPosR_M(int n, int my, int mx)
	{
		// Coordinates (dZYX, dZYX) of both ends of the track that come out on
		// a section line
		long[] l5 = null;
		int[] ia = null;
		l5 = TUJLib.getCrossOfRect(my * Map.m_ms, mx * Map.m_ms, (my + 1) * Map.m_ms, (mx + 1) * Map.m_ms, m_iFY[n], m_iFX[n], m_iTY[n], m_iTX[n]);
		ia = new int[6];
		ia[1] = (int)(l5[1] / l5[0]);
		ia[2] = (int)(l5[2] / l5[0]);
		ia[4] = (int)(l5[4] / l5[3]);
		ia[5] = (int)(l5[5] / l5[3]);
		// l5 holds crossings as (divisor, y, x) triples. When the first two coincide and a third
		// exists, the third gives the second end.
		if (ia[1] == ia[4] && ia[2] == ia[5] && l5.Length > 6)
		{
			ia[4] = (int)(l5[7] / l5[6]);
			ia[5] = (int)(l5[8] / l5[6]);
		}
		ia[0] = (int)getZ(n, ia[1], ia[2]);
		ia[3] = (int)getZ(n, ia[4], ia[5]);
		return ia;
	}

	public static int[] getPosM_cm(int n, int my, int mx)
	{
		// Lengths of both ends of rail that appear on the line between
		// zones
		int[] ia = null;
		int[] ia2 = null;
		ia = new int[2];
		ia2 = getPosR_M(n, my, mx);
		ia[0] = (int)getPos_cm(n, ia2[0], ia2[1], ia2[2]);
		ia[1] = (int)getPos_cm(n, ia2[3], ia2[4], ia2[5]);
		return ia;
	}

	public static long[] getPosM_um(int n, int my, int mx)
	{
		// Lengths of both ends of rail that appear on the line between
		// zones
		int[] ia = null;
		long[] l3 = null;
		l3 = new long[2];
		ia = getPosR_M(n, my, mx);
		l3[0] = (long)getPos_um(n, ia[0], ia[1], ia[2]);
		l3[1] = (long)getPos_um(n, ia[3], ia[4], ia[5]);
		return l3;
	}

	public static int[] getPosMC(int n, int my, int mx)
	{
		// Checked what section passes through the middle coordinates of the
		// coordinates of both ends of the rail
		int[] ia;
		int[] ia2 = null;
		ia2 = null;
		ia = getPosR_M(n, my, mx);
		if (ia == null)
		{
			return null;
		}
		ia2 = new int[3];
		ia2[0] = (ia[0] + ia[3]) / 2;
		ia2[1] = (ia[1] + ia[4]) / 2;
		ia2[2] = (ia[2] + ia[5]) / 2;
		return ia2;
	}

	public static int getPosMC_cm(int n, int my, int mx)
	{
		// The length of the section, the middle of the length of the rail
		int[] ia = null;
		ia = getPosM_cm(n, my, mx);
		if (ia == null)
		{
			return -1;
		}
		return (ia[0] + ia[1]) / 2;
	}

	public static long getPosMC_um(int n, int my, int mx)
	{
		long[] l3 = null;
		l3 = getPosM_um(n, my, mx);
		if (l3 == null)
		{
			return -1L;
		}
		return (l3[0] + l3[1]) / 2L;
	}

	public static int[] getEndZYX(int nb)
	{
		int[] ia = null;
		ia = new int[3];
		int r = nb & 1073741823;
		// Returns the end nb runs toward: the to-end when the flag is clear.
		if ((nb & 1073741824) == 0)
		{
			ia[0] = m_iTZ[r];
			ia[1] = (int)m_iTY[r];
			ia[2] = (int)m_iTX[r];
		}
		else
		{
			ia[0] = m_iFZ[r];
			ia[1] = (int)m_iFY[r];
			ia[2] = (int)m_iFX[r];
		}
		return ia;
	}

	public static int getRB_ryxwv(int y, int x, int w, int v)
	{
		// Check the direction of the track you are using
		// y x Coordinates w v Orbit direction
		return getRB_ryxwv_main(y, x, w, v, getAll_RYX(y, x));
	}

	public static int getRB_rzyxwv(int z, int y, int x, int w, int v)
	{
		return getRB_ryxwv_main(y, x, w, v, getAll_RZYX(z, y, x));
	}

	public static int getRB_ryxwv_main(int y, int x, int w, int v, int[] ra)
	{
		// Check each orbital with getAll_RYX(y, x)
		int n, i;
		for (i = (int)0; i < ra.Length; i++)
		{
			n = ra[i];
			if (getVectorY(n) == w && getVectorX(n) == v)
			{
				return n | 1073741824;
			}
			if (getVectorY(n) == -w && getVectorX(n) == -v)
			{
				return n;
			}
		}
		return -1;
	}

	public static long getRP(int nbr, long rp)
	{
		// Orbital endpoint First position 2nd position Depends on where you are
		// on the track
		if ((nbr & 1073741824) == 0)
		{
			// With the flag set, the position is measured from the to-end. Example: a 10 cm rail
			// is 1,036,800 long, so rp 36,800 becomes 1,000,000.
			return rp;
		}
		return length_um(nbr & 1073741823) - rp;
	}

	public static long getRP_MYX(int n, int y, int x)
	{
		return getPos_um_ryx(n, y * Map.m_ms + Map.m_ms / 2, x * Map.m_ms + Map.m_ms / 2);
	}

	public static float getRX(int nb, long um)
	{
		return (float)((float)getSX(nb) + (double)(float)getVectorX(nb) * (double)(float)um / (float)length_um(nb));
	}

	public static float getRY(int nb, long um)
	{
		return (float)((float)getSY(nb) + (double)(float)getVectorY(nb) * (double)(float)um / (float)length_um(nb));
	}

	public static float getRZ(int nb, long um)
	{
		return (float)((float)getSZ(nb) + (double)(float)getVectorZ(nb) * (double)(float)um / (float)length_um(nb));
	}

	public static int[] getStartZYX(int n, byte b)
	{
		int[] ia = null;
		if (isValid(n) == 0)
		{
			return null;
		}
		ia = new int[3];
		if (b != 0)
		{
			ia[0] = m_iTZ[n];
			ia[1] = (int)m_iTY[n];
			ia[2] = (int)m_iTX[n];
		}
		else
		{
			ia[0] = m_iFZ[n];
			ia[1] = (int)m_iFY[n];
			ia[2] = (int)m_iFX[n];
		}
		return ia;
	}

	public static int[] getStartZYX(int nb)
	{
		byte b;
		if ((nb & 1073741824) != 0)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		return getStartZYX(nb & 1073741823, b);
	}

	public static int[] getEndRZYX(int nb)
	{
		// End coordinates of the track
		return getStartRZYX(nb ^ 1073741824);
	}

	public static int[] getStartRZYX(int n, byte b)
	{
		int[] ia = null;
		if (isValid(n) == 0)
		{
			return null;
		}
		ia = new int[3];
		if (b != 0)
		{
			ia[0] = m_iTZ[n];
			ia[1] = (int)m_iTY[n];
			ia[2] = (int)m_iTX[n];
		}
		else
		{
			ia[0] = m_iFZ[n];
			ia[1] = (int)m_iFY[n];
			ia[2] = (int)m_iFX[n];
		}
		return ia;
	}

	public static int[] getStartRZYX(int nb)
	{
		// Rail start coordinates
		byte b;
		if ((nb & 1073741824) != 0)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		return getStartRZYX(nb & 1073741823, b);
	}

	public static int[] getStartRYX(int n, byte b)
	{
		int[] ia = null;
		if (isValid(n) == 0)
		{
			return null;
		}
		ia = new int[2];
		if (b != 0)
		{
			ia[0] = (int)m_iTY[n];
			ia[1] = (int)m_iTX[n];
		}
		else
		{
			ia[0] = (int)m_iFY[n];
			ia[1] = (int)m_iFX[n];
		}
		return ia;
	}

	public static int[] getStartRYX(int nb)
	{
		byte b;
		if ((nb & 1073741824) != 0)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		return getStartRYX(nb & 1073741823, b);
	}

	public static long getStartRYXq(int n, byte b)
	{
		int i, j;
		if (isValid(n) == 0)
		{
			return -1L;
		}
		if (b != 0)
		{
			j = (int)m_iTY[n];
			i = (int)m_iTX[n];
		}
		else
		{
			j = (int)m_iFY[n];
			i = (int)m_iFX[n];
		}
		return TUJLib.toLong(j, i);
	}

	public static long getStartRYXq(int nb)
	{
		byte b;
		if ((nb & 1073741824) != 0)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		return getStartRYXq(nb & 1073741823, b);
	}

	public static int getSZ(int nb)
	{
		if ((nb & 1073741824) != 0)
		{
			return (int)m_iTZ[nb & 1073741823];
		}
		// With the flag clear, nb is already a plain index and needs no mask.
		return (int)m_iFZ[nb];
	}

	public static short getEZ(int nb)
	{
		if ((nb & 1073741824) != 0)
		{
			return (short)m_iFZ[nb & 1073741823];
		}
		return (short)m_iTZ[nb];
	}

	public static int getSY(int nb)
	{
		if ((nb & 1073741824) != 0)
		{
			return (int)m_iTY[nb & 1073741823];
		}
		return (int)m_iFY[nb];
	}

	public static int getEY(int nb)
	{
		// End coordinates of the track
		if ((nb & 1073741824) != 0)
		{
			return (int)m_iFY[nb & 1073741823];
		}
		return (int)m_iTY[nb];
	}

	public static int getSX(int nb)
	{
		if ((nb & 1073741824) != 0)
		{
			return (int)m_iTX[nb & 1073741823];
		}
		return (int)m_iFX[nb];
	}

	public static int getEX(int nb)
	{
		if ((nb & 1073741824) != 0)
		{
			return (int)m_iFX[nb & 1073741823];
		}
		return (int)m_iTX[nb];
	}

	public static int getSignal(int n, byte b)
	{
		if (b != 0)
		{
			return (int)m_iSE[n];
		}
		return (int)m_iSS[n];
	}

	public static int getSignal(int nb)
	{
		byte b;
		if (nb < 0)
		{
			return -1;
		}
		if ((nb & 1073741824) != 0)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		return getSignal(nb & 1073741823, b);
	}

	public static int[] getVectorZYX(int n, int z, int y, int x)
	{
		byte b;
		// When the point is n's to-end the vector is negated, so it always points away from the
		// given end.
		if (m_iTZ[n] == z && m_iTY[n] == y && m_iTX[n] == x)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		return getVectorZYX(n, b);
	}

	public static int[] getVectorZYX(int n, int[] zyx)
	{
		byte b;
		if (m_iTZ[n] == zyx[0] && m_iTY[n] == zyx[1] && m_iTX[n] == zyx[2])
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		return getVectorZYX(n, b);
	}

	public static int[] getVectorZYX(int n, byte b)
	{
		int[] ia = null;
		if (isValid(n) == 0)
		{
			return null;
		}
		ia = new int[3];
		ia[0] = (int)getVectorZ(n);
		ia[1] = (int)getVectorY(n);
		ia[2] = (int)getVectorX(n);
		if (b != 0)
		{
			ia[0] = -ia[0];
			ia[1] = -ia[1];
			ia[2] = -ia[2];
		}
		return ia;
	}

	public static int[] getVectorZYX(int rn)
	{
		// Rail vector
		byte b;
		if ((rn & 1073741824) != 0)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		return getVectorZYX(rn & 1073741823, b);
	}

	public static int[] getVectorYX(int n, int[] yx)
	{
		byte b;
		if (m_iTY[n] == yx[0] && m_iTX[n] == yx[1])
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		return getVectorYX(n, b);
	}

	public static int[] getVectorYX(int n, int y, int x)
	{
		byte b;
		if (m_iTY[n] == y && m_iTX[n] == x)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		return getVectorYX(n, b);
	}

	public static int[] getVectorYX(int nb)
	{
		// Orbital direction vector
		byte b;
		if ((nb & 1073741824) != 0)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		return getVectorYX(nb & 1073741823, b);
	}

	public static int[] getVectorYX(int n, byte b)
	{
		int[] ia = null;
		if (isValid(n) == 0)
		{
			return null;
		}
		ia = new int[2];
		ia[0] = (int)getVectorY(n);
		ia[1] = (int)getVectorX(n);
		if (b != 0)
		{
			ia[0] = -ia[0];
			ia[1] = -ia[1];
		}
		return ia;
	}

	public static int getVectorZ(int nb)
	{
		int ii;
		if (nb < 0)
		{
			return 0;
		}
		int rn = nb & 1073741823;
		ii = m_iTZ[rn] - m_iFZ[rn];
		if ((nb & 1073741824) == 0)
		{
			return ii;
		}
		else
		{
			return -ii;
		}
	}

	public static int getVectorY(int nb)
	{
		int ii;
		if (nb < 0)
		{
			return 0;
		}
		int rn = nb & 1073741823;
		ii = m_iTY[rn] - m_iFY[rn];
		if ((nb & 1073741824) == 0)
		{
			return ii;
		}
		else
		{
			return -ii;
		}
	}

	public static int getVectorX(int nb)
	{
		int ii;
		if (nb < 0)
		{
			return 0;
		}
		int rn = nb & 1073741823;
		ii = m_iTX[rn] - m_iFX[rn];
		if ((nb & 1073741824) == 0)
		{
			return ii;
		}
		else
		{
			return -ii;
		}
	}

	public static int getZ(int n, int y, int x)
	{
		// Returns the orbital z coordinate at coordinates (y, x).
		int i, vl, qt;
		if (isValid(n) == 0)
		{
			return -1;
		}
		vl = length_h_cm(n);
		i = (int)m_iTZ[n] - m_iFZ[n];
		// Height is interpolated along the horizontal distance from the from-end. Adding half of
		// vl with the sign of the rise rounds half away from zero. Example: z 0 to 3 over 1000 cm,
		// at 500 cm gives (3*500 + 500)/1000 = 2, where plain truncation gives 1.
		qt = (int)m_iFZ[n] + (i * getPos_h_cm(n, y, x) + vl / 2 * TUJLib.getSign(i)) / vl;
		return qt;
	}

	public static int getZ(int n0, int n1)
	{
		// Returns the height at the intersection of two tracks.
		int[] iaCp = null;
		iaCp = getCrossOfSegment(n0, n1);
		return getZ(n0, iaCp[0], iaCp[1]);
	}

	public static int getZ_MYX(int n, int my, int mx)
	{
		// The product is formed before dividing, so the fraction is truncated only once.
		return m_iFZ[n] + (m_iTZ[n] - m_iFZ[n]) * getPosMC_cm(n, my, mx) / length_cm(n);
	}

	/// <summary>
	/// Two ends with equal speed, or four or more ends, fall through to the construction check.
	/// </summary>
	public static int investigateAntenna(int z, int y, int x)
	{
		int i, j, k, s;
		int[] na;
		int[] na2 = null;
		int[] na3 = null;
		na2 = getAll_RZYX(z, y, x);
		if (na2.Length == 0)
		{
			return -2; // no rail
		}
		// Connection
		na = getAll_StartEnd(z, y, x);
		if (na != null)
		{
			if (na.Length == 1)
			{
				return 0; // signal
			}
			if (na.Length == 3)
			{
				return -1; // signal
			}
			if (na.Length == 2 && getSpd(na[0]) != getSpd(na[1]))
			{
				return 3; // Changing speed
			}
		}
		na3 = FoBuild.searchIndex(z, y, x);
		if (na3.Length == 0)
		{
			return -1; // Rail without construction :(
		}
		s = 0;
		k = -1;
		for (i = (int)0; i < na2.Length; i++)
		{
			for (j = (int)0; j < na3.Length; j++)
			{
				if (FoBuild.m_ri[na3[j]] == na2[i])
				{
					// Rail on construction
					int v = FoBuild.m_fo[na3[j]];
					if (k >= 0 && k != v)
					{
						return (int)1; // Different constructions overlap (especially covered with switches)
					}
					k = (int)v;
					s++;
				}
			}
		}
		// Exactly one matching construction entry gives 1. None, or several from the same
		// construction, give -1.
		if (s == (int)1)
		{
			return (int)1; // Okay
		}
		return (int)-1;
	}

	public static byte isElevated(int n)
	{
		byte b;
		if (m_typ[n] == 1)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		byte bt = b;
		return bt;
	}

	public static int getElevated(int n)
	{
		if (m_typ[n] == 1)
		{
			return (int)1;
		}
		return (int)0;
	}

	public static byte isParallel(int n, int w, int v)
	{
		// Track n direction and direction w v are parallel
		// Same direction is positive
		int[] iaYX = null;
		iaYX = new int[2];
		iaYX[0] = (int)w;
		iaYX[1] = (int)v;
		return TUJLib.isParallel(getVectorYX(n), iaYX);
	}

	public static byte isPointOnLine(int n, int y, int x)
	{
		return TUJLib.isPointOnLine_yx(y, x, m_iFY[n], m_iFX[n], m_iTY[n], m_iTX[n]);
	}

	public static byte isPointOnLine(int n, int z, int y, int x)
	{
		int i;
		if (isPointOnLine(n, y, x) == 0)
		{
			return (byte)0;
		}
		// At this time, check the z coordinate
		if (z == int.MaxValue)
		{
			return (byte)1;
		}
		byte b;
		i = getZ(n, y, x);
		if (z == i)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		return b;
	}

	public static byte isRegionM(int i, int fy, int fx, int ty, int tx)
	{
		// True if the specified area is included
		// True if rail passes through section
		int ay, ax, bytmp, bxtmp;
		if (m_iFY[i] < m_iTY[i])
		{
			ay = (int)m_iFY[i];
		}
		else
		{
			ay = (int)m_iTY[i];
		}
		if (m_iFX[i] < m_iTX[i])
		{
			ax = (int)m_iFX[i];
		}
		else
		{
			ax = (int)m_iTX[i];
		}
		if (m_iFY[i] > m_iTY[i])
		{
			bytmp = (int)m_iFY[i];
		}
		else
		{
			bytmp = (int)m_iTY[i];
		}
		if (m_iFX[i] > m_iTX[i])
		{
			bxtmp = (int)m_iFX[i];
		}
		else
		{
			bxtmp = (int)m_iTX[i];
		}
		if (bytmp < fy)
		{
			return (byte)0;
		}
		if (bxtmp < fx)
		{
			return (byte)0;
		}
		if (ay > ty)
		{
			return (byte)0;
		}
		if (ax > tx)
		{
			return (byte)0;
		}
		return (byte)1;
	}

	public static byte isEnd(int n, int z, int y, int x)
	{
		// Whether the specified coordinates are at the end
		n = n & 1073741823;
		byte b;
		if (m_iTZ[n] == z && m_iTY[n] == y && m_iTX[n] == x)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		byte bt = b;
		return bt;
	}

	public static byte isEnd(int n, int y, int x)
	{
		n = n & 1073741823;
		byte b;
		if (m_iTY[n] == y && m_iTX[n] == x)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		byte bt = b;
		return bt;
	}

	public static byte isStart(int n, int z, int y, int x)
	{
		// Whether the specified coordinates are at the start
		n = n & 1073741823;
		byte b;
		if (m_iFZ[n] == z && m_iFY[n] == y && m_iFX[n] == x)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		byte bt = b;
		return bt;
	}

	public static byte isStart(int n, int y, int x)
	{
		n = n & 1073741823;
		byte b;
		if (m_iFY[n] == y && m_iFX[n] == x)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		byte bt = b;
		return bt;
	}

	public static byte isStart(int n, int[] yx)
	{
		byte b;
		b = isStart(n, yx[0], yx[1]);
		return b;
	}

	public static byte isStartEnd(int n, int z, int y, int x)
	{
		// Whether the specified coordinates are at the start or the end
		byte b;
		if (isStart(n, z, y, x) == 0 && isEnd(n, z, y, x) == 0)
		{
			b = (byte)0;
		}
		else
		{
			b = (byte)1;
		}
		byte bt = b;
		return bt;
	}

	public static byte isStop(int nb)
	{
		byte b;
		// An end with no slot-0 connection, as reported by getConnect, counts as a stop.
		if (getConnect(nb, (int)0) < 0)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		byte bt = b;
		return bt;
	}

	public static byte isStopForm(int fn, int p)
	{
		// Whether the start or the end of Form is a train stop
		byte b;
		int r;
		r = Form.getRI(fn, p);
		if (isStop(r) != 0)
		{
			b = (byte)1;
		}
		else if (isStop(r ^ 1073741824) != 0)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		return b;
	}

	public static byte isStopForm(int fn)
	{
		byte b;
		if (isStopForm(fn, (int)0) == 0 && isStopForm(fn, (int)1) == 0)
		{
			b = (byte)0;
		}
		else
		{
			b = (byte)1;
		}
		byte bt = b;
		return bt;
	}

	public static int length_cm(int nb)
	{
		// Return the length of the track
		// Connection SorE
		int n = nb & 1073741823;
		// A missing or short cache is replaced by a fresh zero array of size(), dropping every
		// cached length; each is measured again when next asked for.
		if (m_iLenC == null || m_iLenC.Length <= n)
		{
			m_iLenC = new int[size()];
		}
		// 0 means not cached, so setLenC(n, 0) forces a new measurement here.
		if (m_iLenC[n] == 0)
		{
			m_iLenC[n] = TUJLib.getLength((int)m_iFZ[n], (int)m_iFY[n], (int)m_iFX[n], (int)m_iTZ[n], (int)m_iTY[n], (int)m_iTX[n]);
		}
		return m_iLenC[n];
	}

	public static int length_h_cm(int nb)
	{
		// Return the horizontal length of the track
		int n, iv;
		if (isValid(nb) == 0)
		{
			return -1;
		}
		n = nb & 1073741823;
		iv = TUJLib.getLength((int)m_iFY[n], (int)m_iFX[n], (int)m_iTY[n], (int)m_iTX[n]);
		return iv;
	}

	/// <summary>
	/// For example, 100 cm gives 10,368,000. This stays inside int up to 20712 cm.
	/// </summary>
	public static int length_um(int n)
	{
		// Return the length of the track
		return length_cm(n) * 103680;
	}

	public static int divisionSegment(int n, int fy, int fx, int ty, int tx)
	{
		long[] laCp = null;
		int cy;
		int cx;
		// In the specified line segment
		// The intersection with the orbit is divided.
		laCp = TUJLib.getCrossOfSegment(m_iFY[n], m_iFX[n], m_iTY[n], m_iTX[n], fy, fx, ty, tx);
		if (laCp == null)
		{
			return -1;
		}
		cy = (int)(laCp[1] / laCp[0]);
		cx = (int)(laCp[2] / laCp[0]);
		// Integer division truncates the crossing point. Returns -1 when there is no crossing or
		// it falls on an end of n.
		return division(n, getZ(n, cy, cx), cy, cx);
	}

	/// <summary>
	/// Needs exactly two rail ends at the point and the same reduced direction that extend_check
	/// demands. ts is stretched to te's far end, te is erased, and ts's plain index is returned.
	/// </summary>
	public static int merge(int z, int y, int x)
	{
		// Merge two tracks
		int ts, te;
		int[] na = null;
		na = getAll_StartEnd(z, y, x);
		if (na == null || na.Length != 2)
		{
			return -1;
		}
		ts = na[0];
		te = na[1];
		if (extend_check(TUJLib.reduction(getVectorZYX(ts)), te) == 0)
		{
			return -1;
		}
		// getEZ, getEY and getEX of te, read with te's own flag, give te's end away from the
		// point.
		if ((ts & 1073741824) == 0)
		{
			// The start point of the original track is extended
			m_iFZ[ts] = (short)getEZ(te);
			m_iFY[ts] = getEY(te);
			m_iFX[ts] = getEX(te);
		}
		else
		{
			ts = ts & 1073741823;
			m_iTZ[ts] = (short)getEZ(te);
			m_iTY[ts] = getEY(te);
			m_iTX[ts] = getEX(te);
		}
		erase(te);
		setLenC(ts, (int)0);
		length_cm(ts);
		renewFormRIRP_rail(ts);
		renewFormRIRP_rail(te);
		return ts & 1073741823;
	}

	public static int mergeHeisoku(int f, int t)
	{
		// Switch block number f * t
		int i = m_iHS[f & 1073741823];
		changeHeisoku(i, m_iHS[t & 1073741823]);
		return i;
	}

	public static int[] remove(int my, int mx, byte be)
	{
		// Remove track of specified section
		// Return the erased rail for Rail Construction.
		int i, m, sd;
		int[] ia = null;
		// Holds (original rail, new piece) pairs, room for 128 of them.
		ia = new int[128 * 2];
		m = (int)0;
		int ay, ax, by, bx;
		ay = my * Map.m_ms;
		ax = mx * Map.m_ms;
		by = (my + 1) * Map.m_ms;
		bx = (mx + 1) * Map.m_ms;
		// size() is re-read each pass, so pieces created by a cut are visited too. Their ends
		// already sit on the cut edge, so divisionSegment on that edge returns -1 for them.
		for (i = (int)0; i < size(); i++)
		{
			if (isValid(i) == 0)
			{
				continue;
			}
			if (isElevated(i) != be)
			{
				continue;
			}
			sd = divisionSegment(i, ay, ax, ay, bx);
			if (sd != -1)
			{
				ia[m] = (int)i;
				m++;
				ia[m] = (int)sd;
				m++;
			}
			sd = divisionSegment(i, ay, ax, by, ax);
			if (sd != -1)
			{
				ia[m] = (int)i;
				m++;
				ia[m] = (int)sd;
				m++;
			}
			sd = divisionSegment(i, ay, bx, by, bx);
			if (sd != -1)
			{
				ia[m] = (int)i;
				m++;
				ia[m] = (int)sd;
				m++;
			}
			sd = divisionSegment(i, by, ax, by, bx);
			if (sd != -1)
			{
				ia[m] = (int)i;
				m++;
				ia[m] = (int)sd;
				m++;
			}
		}
		// Erasing comes after all cuts, so only the parts inside the section are removed and the
		// parts outside stay.
		erase(getAllM(my, mx, be));
		return TUJLib.arrayresize(ia, (int)m);
	}

	public static byte removeSignal(int z, int y, int x)
	{
		// Delete the signal with Existence delete signal 0 1 Fail delete non-existent signal
		int i;
		int[] nba = null;
		byte b = (byte)0;
		nba = getAll_StartEnd(z, y, x);
		if (nba == null)
		{
			return (byte)0;
		}
		for (i = (int)0; i < nba.Length; i++)
		{
			b = (byte)((uint)b | (uint)removeSignal(nba[i]));
		}
		return b;
	}

	public static byte removeSignal(int nb)
	{
		// Remove the signal from the track
		byte b;
		// The rail keeps its signal index unless Signal.remove reports success.
		if (Signal.remove(getSignal(nb)) == 0)
		{
			return (byte)0;
		}
		setSignal(nb, (int)-1);
		b = (byte)1;
		return b;
	}

	public static void reverse(int n)
	{
		short w, t;
		int w1, w2;
		// Reverse track start and end point CautionIf you reverse the direction
		// of the track, the direction of the train will change
		// I need to be careful not to reverse it at a strange moment :(
		w = m_iFZ[n];
		w2 = m_iFY[n];
		w1 = m_iFX[n];
		t = m_iSS[n];
		m_iFZ[n] = m_iTZ[n];
		m_iFY[n] = m_iTY[n];
		m_iFX[n] = m_iTX[n];
		m_iSS[n] = m_iSE[n];
		m_iTZ[n] = w;
		m_iTY[n] = w2;
		m_iTX[n] = w1;
		m_iSE[n] = t;
		// The connection slots are not swapped with the ends. renewConnect at both points
		// recomputes them, including those of the neighbours.
		renewConnect(m_iFZ[n], m_iFY[n], m_iFX[n]);
		renewConnect(m_iTZ[n], m_iTY[n], m_iTX[n]);
		renewPutList();
	}

	public static byte isSetCross(int z, int y, int x, int d)
	{
		// Whether to connect at an angle to this track
		// 0 It is possible to connect 1 It is not connectable
		int i;
		int[] ria = null;
		ria = getAll_RZYX(z, y, x);
		// No rail at the point also counts as connectable.
		if (ria.Length == 0)
		{
			return (byte)0;
		}
		for (i = (int)0; i < ria.Length; i++)
		{
			if (TUJLib.diffAngle90(getAngleYX360(ria[i]), d) <= 30)
			{
				return (byte)0;
			}
		}
		return (byte)1;
	}

	public static byte isValid(int i)
	{
		// Whether the rail number i is valid
		i = i & 1073741823;
		// The flag bit is dropped first. A rail is valid only while its two ends differ in y or x.
		// erase sets those to -1 to retire a slot, and add_main reuses the first retired slot. A
		// rail that differs only in z also counts as invalid.
		if (size() <= i || i < 0)
		{
			return (byte)0;
		}
		if (m_iFY[i] != m_iTY[i] || m_iFX[i] != m_iTX[i])
		{
			return (byte)1;
		}
		return (byte)0;
	}

	public static byte removeFoBuild(int fz, int fy, int fx, int tz, int ty, int tx)
	{
		// Remove construction information with the specified construction coordinates
		// 0: There is no track 1: There is a track in the forward direction 2: There is a track in the reverse direction
		byte b;
		int r;
		r = Station.removeFoBuild(fz, fy, fx, tz, ty, tx);
		renewFormRIRP(r);
		if ((r & 0x4000) > 0)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		return b;
	}

	public static byte removeFoBuild_rail(int ri)
	{
		int fo;
		byte b;
		fo = Station.removeFoBuild_rail(ri);
		if (fo < 0)
		{
			return (byte)0;
		}
		// Reset Construction Index
		renewFormRIRP(fo);
		if ((fo & 0x4000) != 0)
		{
			// Divergence
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		return b;
	}

	/// <summary>
	/// Recomputes the two connection slots of nb for the point nb runs into: its to-end when the
	/// flag is clear, its from-end when set. A lone end there sets both slots to -1. With exactly
	/// one other end, that rail, with its own flag, goes in slot 0. With three or more ends, up to
	/// two rails whose angle from nb is under 48 fill slots 0 and 1, the closer one first.
	/// </summary>
	public static void renewConnect(int nb)
	{
		int i, j, k, l, m;
		int n;
		int[] na = null;
		int[] naDr = null;
		int[] naSo = null;
		naDr = null;
		n = nb & 1073741823;
		na = getAll_StartEnd(getEndZYX(nb));
		if (na == null)
		{
			return;
		}
		m = na.Length;
		if (m == 1)
		{
			// Clear both ends with a single line
			setConnect(nb, (int)0, (int)-1);
			setConnect(nb, (int)1, (int)-1);
		}
		else if (m == 2)
		{
			// Non-branch
			if ((na[0] & 1073741823) == n)
			{
				// Endpoint extension
				setConnect(nb, 0, na[1]);
				setConnect(nb, (int)1, (int)-1);
			}
			else
			{
				// Start point connection
				setConnect(nb, 0, na[0]);
				setConnect(nb, (int)1, (int)-1);
			}
		}
		else
		{
			// Crossing (3) or later
			naSo = new int[m - 1];
			// First, find the connection without the relevant orbits from the list na
			for (i = (int)0, j = (int)0; i < m; i++)
			{
				if ((na[i] & 1073741823) != n)
				{
					naSo[j] = (int)na[i];
					j++;
				}
			}
			// Slot 1 is cleared first so that, when only one line falls inside the limit, no
			// earlier second branch survives.
			setConnect(nb, (int)1, (int)-1);
			// Calculate the angle of the other end as seen from the starting point first
			naDr = new int[m - 1];
			for (i = (int)0; i < m - 1; i++)
			{
				naDr[i] = diffAngleYX360(nb, (int)naSo[i]);
			}
			// Connect the line closest to the angle check with both ends
			for (k = (int)0; k < (int)2; k++)
			{
				// 48 is the largest angle difference accepted. The 99 written below is above it,
				// so a line already connected is never picked in the second pass.
				l = (int)48;
				n = -1;
				for (i = (int)0; i < m - 1; i++)
				{
					j = (int)naDr[i];
					if (l > j)
					{
						l = (int)j;
						n = (int)i;
					}
				}
				if (n < 0)
				{
					break;
				}
				// Mark the chosen line so it is not picked again
				naDr[n] = (int)99;
				setConnect(nb, k, naSo[n]);
			}
		}
	}

	public static void renewConnect(int n, byte b)
	{
		if (b != 0)
		{
			renewConnect(n | 1073741824);
		}
		else
		{
			renewConnect(n);
		}
	}

	public static void renewConnect(int z, int y, int x)
	{
		// Update the connection for both ends of a rail near the specified coordinates.
		int i;
		int[] nba = null;
		nba = getAll_StartEnd(z, y, x);
		if (nba == null)
		{
			return;
		}
		for (i = (int)0; i < nba.Length; i++)
		{
			renewConnect(nba[i] ^ 1073741824);
		}
	}

	public static void setConnect(int n, byte b, int i, int v)
	{
		int iCm;
		iCm = n * 4 + i;
		if (b != 0) // Starting point b is 1 End 0 or whatever
		{
			iCm += 2;
		}
		m_ia4Con[iCm] = v;
	}

	public static void setConnect(int nb, int i, int v)
	{
		byte b;
		if ((nb & 1073741824) != 0)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		setConnect(nb & 1073741823, b, i, v);
	}

	public static void renewFormRIRP()
	{
		// Rearrange the track numbers from the structure start and end
		int n;
		for (n = Form.size() - 1; n >= 0; n--)
		{
			renewFormRIRP(n);
		}
	}

	public static void renewFormRIRP(int fo)
	{
		// Provide track numbers at both ends of the structure
		int i;
		int[] foa = null;
		int m, j;
		int[] na = null;
		if (Form.isValid(fo) == 0)
		{
			return;
		}
		foa = FoBuild.getAll_Form(fo);
		// A single construction entry serves as both ends: slot 0 plain, slot 1 with 16384 added.
		if (foa.Length == 1)
		{
			int fbtemp = foa[0];
			Form.setFB(fo, 0, fbtemp);
			// The shift binds tighter than |, so this ORs in 1073741824 >> 16 = 16384 (0x4000),
			// the bit removeFoBuild and removeFoBuild_rail test, not the rail direction flag.
			Form.setFB(fo, (int)1, fbtemp | 1073741824 >> 16);
			// |16384For expansion
			// Divergence
		}
		else
		{
			// More than crossing switches
			na = new int[2];
			// Find the fixed points of the fixed construction
			// Search for where the number of connections is one
			for (m = (int)0, j = foa.Length - 1; j >= 0 && m < (int)2; j--)
			{
				// Scans from the last entry and keeps the first two with exactly one neighbour. If
				// fewer are found, the unfilled entry of na stays 0.
				if (FoBuild.getNeighborCount(foa[j]) == (int)1)
				{
					na[m] = (int)foa[j];
					m++;
				}
			}
			// Calcu route end
			for (i = (int)0; i < (int)2; i++)
			{
				j = na[i];
				if (FoBuild.getNeighbor_F(j) < 0)
				{
					Form.setFB(fo, i, j);
				}
				else
				{
					Form.setFB(fo, i, j | 1073741824 >> 16);
					// |16384For expansion
					// Divergence
				}
			}
		}
	}

	public static void renewFormRIRP_rail(int n)
	{
		// Check if the specified rail is used in the formation and reconfigure the track number
		int i;
		for (i = Form.size() - 1; i >= 0; i--)
		{
			if (Form.isUseRail(i, n) != 0)
			{
				renewFormRIRP(i);
			}
		}
	}

	public static void renewFoBuildRI_fb(int fb)
	{
		// Rail arrow of construction coordinates
		FoBuild.setRI(fb, searchIndex(FoBuild.m_fz[fb], FoBuild.m_fy[fb], FoBuild.m_fx[fb], FoBuild.m_tz[fb], FoBuild.m_ty[fb], FoBuild.m_tx[fb]));
	}

	public static void renewFoBuildRI_rail(int n)
	{
		// Check if the specified rail is used in the structure and reconstruct it if it's broken
		int f;
		for (f = FoBuild.size() - 1; f >= 0; f--)
		{
			if (FoBuild.isUseRail(f, n) != 0)
			{
				renewFoBuildRI_fb(f);
			}
		}
	}

	/// <summary>
	/// Clearing s_3dgFe and s_3dgMo at the end forces both 3D groups to be rebuilt.
	/// </summary>
	public static void renewPutList()
	{
		// Arrange the track list for drawing
		int i;
		int[] ia = null;
		int y, x, b, a;
		// The rectangle passed below is (m_rfy, m_rfx, m_rty, m_rtx) in that order.
		a = Map.m_rfy;
		x = Map.m_rfx;
		b = Map.m_rty;
		y = Map.m_rtx;
		m_iaPutList = new int[0];
		ia = new int[12];
		// Rails with typ other than 1 are listed first, then typ 1 rails. Each row holds 12 ints:
		// typ, spd, block, from z, y, x, to z, y, x, length, start signal, end signal.
		for (i = (int)0; i < 2; i++)
		{
			for (int j = size() - 1; j >= 0; j--)
			{
				if (isValid(j) == 0 || i != getElevated(j))
				{
					continue;
				}
				if (TUJLib.isLineInRectangle_yx(m_iFY[j], m_iFX[j], m_iTY[j], m_iTX[j], a, x, b, y) == 0)
				{
					continue;
				}
				ia[0] = (int)m_typ[j];
				ia[1] = (int)m_spd[j];
				ia[2] = (int)m_iHS[j];
				ia[3] = (int)m_iFZ[j];
				ia[4] = (int)m_iFY[j];
				ia[5] = (int)m_iFX[j];
				ia[6] = (int)m_iTZ[j];
				ia[7] = (int)m_iTY[j];
				ia[8] = (int)m_iTX[j];
				ia[9] = (int)length_cm(j);
				ia[10] = (int)getSignal(j, (byte)0);
				// Normal / reverse direction Start / end Signal
				ia[11] = (int)getSignal(j, (byte)1);
				m_iaPutList = (int[])TUJLib.arrayadd(m_iaPutList, ia);
			}
		}
		// Mark the track information to be redescribed
		s_3dgFe = null;
		// Track mark information
		s_3dgMo = null;
		// Vehicle icon
	}

	public static void renewSignal(int nb)
	{
		int s;
		s = getSignal(nb);
	}

	public static byte resize(int i)
	{
		// Indices must stay below 1073741824 so they never reach the direction flag bit.
		if (i >= 1073741824)
		{
			return (byte)0;
		}
		m_typ = (sbyte[])TUJLib.arrayresize(m_typ, i);
		m_spd = (sbyte[])TUJLib.arrayresize(m_spd, i);
		m_iFZ = (short[])TUJLib.arrayresize(m_iFZ, i);
		m_iFY = (int[])TUJLib.ahv(m_iFY, i);
		m_iFX = (int[])TUJLib.ahv(m_iFX, i);
		m_iTZ = (short[])TUJLib.arrayresize(m_iTZ, i);
		m_iTY = (int[])TUJLib.ahv(m_iTY, i);
		m_iTX = (int[])TUJLib.ahv(m_iTX, i);
		m_iHS = (short[])TUJLib.arrayresize(m_iHS, i);
		m_iSS = (short[])TUJLib.arrayresize(m_iSS, i);
		m_iSE = (short[])TUJLib.arrayresize(m_iSE, i);
		m_iRL = (sbyte[])TUJLib.arrayresize(m_iRL, i);
		m_iLenC = (int[])TUJLib.arrayresize(m_iLenC, i);
		m_ia4Con = (int[])TUJLib.arrayresize(m_ia4Con, i * 4, -2);
		return (byte)1;
	}

	public static void resizeAuto(int i)
	{
		if (m_iFY.Length < i)
		{
			resize(i);
		}
	}

	/// <summary>
	/// Find the track in the map mesh (my, mx) that runs along the vector (w, v).
	/// </summary>
	public static int searchArrowM(int rz, int my, int mx, int w, int v)
	{
		// Y and X of the track
		int[] rMP = null;
		rMP = searchMP(my, mx);
		if (rMP == null)
		{
			return -1;
		}
		return searchArrow_main(rMP, w, v);
	}

	public static int searchArrow(int z, int y, int x, int w, int v)
	{
		int[] ra = null;
		ra = getAll_RZYX(z, y, x);
		if (ra.Length == 0)
		{
			return -1;
		}
		return searchArrow_main(ra, w, v);
	}

	public static int searchArrow_main(int[] r, int w, int v)
	{
		int i;
		int a, b;
		a = TUJLib.getAngleYX360(w, v);
		b = (a + 180) % 360;
		for (i = (int)0; i < r.Length; i++)
		{
			// Only exact angles match. A rail whose from-to heading equals (w, v) comes back
			// flagged, and one heading the other way comes back plain, the same as
			// getRB_ryxwv_main.
			if (getAngleYX360(r[i]) == a)
			{
				return r[i] + 1073741824;
			}
			if (getAngleYX360(r[i]) == b)
			{
				return r[i];
			}
		}
		return -1;
	}

	/// <summary>
	/// Compares y and x only; a rail appears once for each of its ends that meets an end of ri.
	/// </summary>
	public static int[] searchConnect(int ri)
	{
		int i, j;
		int[] ia;
		ia = new int[16];
		j = (int)0;
		for (i = (int)0; i < size(); i++)
		{
			if (i == ri)
			{
				continue;
			}
			// Seek starting point
			if (m_iFY[i] == m_iFY[ri] && m_iFX[i] == m_iFX[ri])
			{
				ia[j] = (int)i;
				j++;
			}
			if (m_iFY[i] == m_iTY[ri] && m_iFX[i] == m_iTX[ri])
			{
				ia[j] = (int)i;
				j++;
			}
			// Seek end point
			if (m_iTY[i] == m_iFY[ri] && m_iTX[i] == m_iFX[ri])
			{
				ia[j] = (int)i;
				j++;
			}
			if (m_iTY[i] == m_iTY[ri] && m_iTX[i] == m_iTX[ri])
			{
				ia[j] = (int)i;
				j++;
			}
		}
		return TUJLib.arrayresize(ia, (int)j);
	}

	public static int[] searchConnectAndOwnM(int my, int mx)
	{
		// Search for the area where track numbers start and the tracks that are connected in the area.
		int[] iaO = null;
		iaO = new int[1];
		iaO[0] = (int)searchIndexM(my, mx);
		if (iaO[0] < 0)
		{
			return iaO;
		}
		return TUJLib.arrayadd(iaO, searchConnect(iaO[0]));
	}

	public static int[] getSignalAll(int hi)
	{
		int i, j;
		int[] ia = null;
		// The loop stops once two signals are found, but one rail can add two in a single pass, so
		// up to three slots are used.
		ia = new int[3];
		j = (int)0;
		for (i = size() - 1; i >= 0 && j < (int)2; i--)
		{
			if (isValid(i) == 0)
			{
				continue;
			}
			if (m_iHS[i] != hi)
			{
				continue;
			}
			if (m_iSS[i] != -1)
			{
				ia[j] = (int)m_iSS[i];
				j++;
			}
			if (m_iSE[i] != -1)
			{
				ia[j] = (int)m_iSE[i];
				j++;
			}
		}
		return TUJLib.arrayresize(ia, (int)j);
	}

	public static int[] getHeisokuBoth(int hi)
	{
		// Get both ends of the track for the specified block number
		int n;
		int[] na = null;
		na = new int[0];
		for (n = size() - 1; n >= 0; n--)
		{
			if (isValid(n) == 0)
			{
				continue;
			}
			if (m_iHS[n] != hi)
			{
				continue;
			}
			if (m_iSS[n] >= 0)
			{
				na = TUJLib.arrayadd(na, n);
			}
			if (m_iSE[n] >= 0)
			{
				na = TUJLib.arrayadd(na, n | 1073741824);
			}
		}
		return na;
	}

	/// <summary>
	/// Every call rebuilds the whole draw list, so changeHeisoku triggers one full rebuild per rail
	/// of the old block.
	/// </summary>
	public static byte setHS(int n, int v)
	{
		// Block change AutoDo rearrangement before returning true if the
		// block number changes
		byte b;
		byte c;
		if (m_iHS[n] != v)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		c = b;
		m_iHS[n] = (short)v;
		// Mark the track to be redescribed because the color may change
		renewPutList();
		return c;
	}

	public static void setSpd(int n, int v)
	{
		m_spd[n] = (sbyte)v;
	}

	public static int size()
	{
		return m_typ.Length;
	}

	/// <summary>
	/// Returns the first rail passing through both points; they need not be its ends.
	/// </summary>
	public static int searchIndex(int fz, int fy, int fx, int tz, int ty, int tx)
	{
		int i, j;
		int[] naFZ = null;
		int[] naTZ = null;
		naFZ = getAll_RZYX(fz, fy, fx);
		naTZ = getAll_RZYX(tz, ty, tx);
		if (naFZ.Length == 0 || naTZ.Length == 0)
		{
			return -1;
		}
		for (i = (int)0; i < naFZ.Length; i++)
		{
			for (j = (int)0; j < naTZ.Length; j++)
			{
				if (naFZ[i] == naTZ[j])
				{
					return naFZ[i];
				}
			}
		}
		return -1;
	}

	public static int searchIndexBunkiJoin(int z, int y, int x)
	{
		// From the rail coordinate z,y,x, the end point (front) of the most recently added rail
		int n;
		int[] na;
		na = getAll_RZYX(z, y, x);
		for (n = na.Length - 1; n >= 0; n--)
		{
			if (getConnect(na[n], (int)1) >= 0)
			{
				return na[n];
			}
		}
		return -1;
	}

	public static int searchIndexM(int my, int mx)
	{
		// Track number of the section
		// Returns -1 if not found -No. of definitions - 1 if there are multiple definitions
		int[] nr = null;
		nr = searchMP(my, mx);
		if (nr == null)
		{
			return -1;
		}
		if (nr.Length != 1)
		{
			// Several rails give minus the count minus one, so two rails give -3, which never
			// collides with -1.
			return -nr.Length - 1;
		}
		return nr[0];
	}

	public static int[] searchRailEnd(int z, int y, int x)
	{
		// Obtain the rail ends whose coordinates match the specified
		// coordinates
		// A start point is returned with the start flag bit set, an end
		// point as the plain track index.
		int i, n;
		int[] r = null;
		r = new int[16];
		n = (int)0;
		// Starts at size(), which isValid rejects, so the first rail examined is size()-1.
		for (i = size(); i >= 0; i--)
		{
			if (isValid(i) == 0)
			{
				continue;
			}
			// Find the starting point
			if (m_iFY[i] == y && m_iFX[i] == x)
			{
				// A z of int.MaxValue matches any end whose z is non-zero.
				if (z != int.MaxValue && m_iFZ[i] == z || z == int.MaxValue && m_iFZ[i] != 0)
				{
					r[n] = (int)i + 1073741824;
					n++;
				}
			}
			// Find the terminal
			if (m_iTY[i] == y && m_iTX[i] == x && (z != int.MaxValue && m_iTZ[i] == z || z == int.MaxValue && m_iTZ[i] != 0))
			{
				r[n] = (int)i;
				n++;
			}
		}
		if (n == 0)
		{
			return null;
		}
		return TUJLib.arrayresize(r, (int)n);
	}

	public static int[] searchRailEnd(int[] zyx)
	{
		return searchRailEnd(zyx[0], zyx[1], zyx[2]);
	}

	public static int[] searchMP(int y, int x, int w, int v)
	{
		// Search for track in section with parallel direction y x w v
		int i, ll;
		int[] nba2 = null;
		int[] nbaAns = null;
		nba2 = searchMP(y, x);
		if (nba2 == null)
		{
			return null;
		}
		nbaAns = new int[size()];
		ll = (int)0;
		for (i = (int)0; i < size(); i++)
		{
			if (isValid(i) == 0)
			{
				continue;
			}
			if (isParallel(i, w, v) == 0)
			{
				continue;
			}
			for (int j = (int)0; j < nba2.Length; j++)
			{
				if (nba2[j] == i)
				{
					nbaAns[ll] = (int)i;
					ll++;
				}
			}
		}
		if (ll == 0)
		{
			return null;
		}
		return TUJLib.arrayresize(nbaAns, (int)ll);
	}

	public static int[] searchMP(int my, int mx, byte be)
	{
		int i, ll;
		int[] nba = null;
		int[] nbaAns = null;
		nba = searchMP(my, mx);
		if (nba == null)
		{
			return null;
		}
		nbaAns = new int[nba.Length];
		ll = (int)0;
		for (i = (int)0; i < nba.Length; i++)
		{
			if (isElevated(nba[i]) == be)
			{
				nbaAns[ll] = (int)nba[i];
				ll++;
			}
		}
		if (ll == 0)
		{
			return null;
		}
		return TUJLib.arrayresize(nbaAns, (int)ll);
	}

	/// <summary>
	/// The mesh is inset by 2 on every side, so a rail lying on a mesh edge is not taken for this
	/// mesh. With m_ms 100, mesh (1, 1) spans 102 to 198 in y and x. Heights 0 to 32767 pass.
	/// </summary>
	public static int[] searchMP(int my, int mx)
	{
		// put the track in the mesh
		// When the edge of a mesh is lined up at x = 2 and y = 2
		return getAll_Region(my * Map.m_ms + 2, mx * Map.m_ms + 2, my * Map.m_ms + Map.m_ms - 2, mx * Map.m_ms + Map.m_ms - 2, (int)0, (int)32767);
	}

	/// <summary>
	/// Finds what follows after travelling along nb to its end. Returns -2 for an invalid rail or
	/// when only nb ends there, the other rail when exactly two ends meet, and -1 at a branch when
	/// p is -1. Otherwise p 0 returns whichever of the first two other rails has the smaller
	/// diffAngleYX360 from nb, and p 1 returns the other. Entries come from searchRailEnd, which
	/// flags start ends.
	/// </summary>
	public static int searchNext(int nb, int p)
	{
		// Find out which track is next
		int[] naTo = null;
		if (isValid(nb & 1073741823) == 0)
		{
			return -2;
		}
		naTo = searchRailEnd(getEndZYX(nb));
		if (naTo.Length == 1)
		{
			return -2;
		}
		if (naTo.Length == 2)
		{
			if ((naTo[0] & 1073741823) == (nb & 1073741823))
			{
				return (int)naTo[1];
			}
			return (int)naTo[0];
		}
		if (p == -1)
		{
			return -1;
		}
		int j, f, vf, vt;
		if ((naTo[0] & 1073741823) == (nb & 1073741823))
		{
			f = (int)naTo[1];
			j = (int)naTo[2];
		}
		else if ((naTo[1] & 1073741823) == (nb & 1073741823))
		{
			f = (int)naTo[0];
			j = (int)naTo[2];
		}
		else
		{
			f = (int)naTo[0];
			j = (int)naTo[1];
		}
		vf = diffAngleYX360(nb, f);
		vt = diffAngleYX360(nb, j);
		if (p == 0)
		{
			if (vf < vt)
			{
				return f;
			}
			return j;
		}
		else
		{
			if (vf < vt)
			{
				return j;
			}
			return f;
		}
	}

	public static int searchNext(int nb)
	{
		return searchNext(nb, -1);
	}

	public static int searchSignal(int z, int y, int x)
	{
		int i;
		int[] nba = null;
		int s;
		nba = getAll_StartEnd(z, y, x);
		// Returns index of valid rails with signals attached
		if (nba == null)
		{
			return -1;
		}
		for (i = nba.Length - 1; i >= 0; i--)
		{
			s = getSignal(nba[i]);
			if (s >= 0)
			{
				return s;
			}
		}
		return -1;
	}

	/// <summary>
	/// An invalid rail is left unchanged and 0 is returned.
	/// </summary>
	public static byte setSignal(int n, byte b, int v)
	{
		// Check the track number and rail end and start
		if (isValid(n) == 0)
		{
			return (byte)0;
		}
		if (b != 0)
		{
			m_iSE[n] = (short)v;
		}
		else
		{
			m_iSS[n] = (short)v;
		}
		return (byte)1;
	}

	public static byte setSignal(int nb, int v)
	{
		// Set the signal index to the end point of the track
		byte b;
		if ((nb & 1073741824) != 0)
		{
			b = (byte)1;
		}
		else
		{
			b = (byte)0;
		}
		// Check the track number and rail end and start
		byte bt = setSignal(nb & 1073741823, b, v);
		return bt;
	}

	public static void setSignal(int nb)
	{
		if (getSignal(nb) < 0)
		{
			setSignal(nb, Signal.add());
		}
	}

	public static void setSignalAdd(int z, int y, int x)
	{
		int i;
		int[] nba = null;
		nba = getAll_StartEnd(z, y, x);
		if (nba == null)
		{
			return;
		}
		for (i = nba.Length - 1; i >= 0; i--)
		{
			setSignal(nba[i]);
		}
	}

	public static void setSignalSt(int ib, int v)
	{
		Signal.setSt(getSignal(ib), v);
	}
}
