/*
 * Holds station buildings as objects in the static array obj, each placed on one map cell (m_my,
 * m_mx) with a station id and a value m_gym. A slot is free when it is null or its m_st is
 * negative. remove only sets m_st to -1 and add reuses the first free slot, so indices stay
 * stable. Cell coordinates become map units by multiplying by Map.m_ms. The getAry_ and setAry_
 * methods move the table to and from parallel short arrays, and setAry must run before any setAry_
 * call.
 */
using TUJLib = nstu.TUJLib; using JSystem = nsj.System; using jp.sytelio.free.stk;
internal class StBuild:BaseBuild {
	public static StBuild[] obj = null;

	public short m_my;
	public short m_mx;
	public short m_st;
	public short m_gym;

	public StBuild(int my, int mx, int st, int gym) {
		m_my = (short)my;
		m_mx = (short)mx;
		m_st = (short)st;
		m_gym = (short)gym;
	}

	public StBuild() {
	}

	/// <summary>
	/// Returns the slot used, or -1 for a negative station. The empty-bodied loop stops at the
	/// first free slot or at size().
	/// </summary>
	public static int add(int my, int mx, int st, int gym) {
		if(st<0) {
			return -1;
		}
		int i;
		for(i=0; i<size()&&isValid(i)!=0; i++);
		if(size()<=i) {
			resize(i+1);
		}
		obj[i] = new StBuild(my, mx, st, gym);
		return i;
	}
	
	/// <summary>
	/// Reads every slot directly, so no slot may be null.
	/// </summary>
	public static void changeStation(int f, int t) {
		for(int i=0; i<size(); i++) {
			if(obj[i].m_st==f)
				obj[i].m_st = (short)t;
		}
	}
	
	public static int count(int rank) {
		int nResult=0;
		for(int i=size()-1; i>=0; i--) {
			if(isValid(i)!=0&&obj[i].getRank()==rank)
				nResult++;
		}
		return nResult;
	}
	
	public static int count() {
		int nResult=0;
		for(int i=size()-1; i>=0; i--) {
			if(isValid(i)!=0) {
				nResult++;
			}
		}
		return nResult;
	}
	
	public override double getAngle() {
		return 0;
	}
	/// <summary>
	/// Returns the centre of the cell: with Map.m_ms 16 and m_my 3 this is 48 + 8 = 56.
	/// </summary>
	public override int getRCY() {
		return getRY()+Map.m_ms/2;
	}
	public override int getRCX() {
		return getRX()+Map.m_ms/2;
	}
	public int getRY() {
		return m_my*Map.m_ms;
	}
	public int getRX() {
		return m_mx*Map.m_ms;
	}

	public static int getGYM_si(int si) {
		int nResult=int.MaxValue;
		for(int i=0; i<size(); i++) {
			if(isValid(i)!=0&&obj[i].m_st==si&&obj[i].m_gym<nResult)
				nResult = obj[i].m_gym;
		}
		return nResult;
	}
	
	/// <summary>
	/// Rank 0 costs 60000 and rank 1 costs 20000.
	/// </summary>
	public static int getCost(int rank) {
		return (3-rank*2)*20000;
	}
	
	/// <summary>
	/// y, x, ly and lx are in map units and are divided by Map.m_ms into cells, truncating. A
	/// building is kept when its rank matches, its cell lies in the half-open range [iRy, iRy+ly)
	/// by [iRx, iRx+lx), and TUJLib.searchIndex2 does not find its cell in ex. With m_ms 16, y 32
	/// and ly 32, the rows kept are 2 and 3.
	/// </summary>
	public static Vector getList(int y, int x, int ly, int lx, int[] ex, int rank) {
		Vector sv = null;
		
		StBuild s = null;
		int i;
		int iRy = y/Map.m_ms;
		int iRx = x/Map.m_ms;
		ly /= Map.m_ms;
		lx /= Map.m_ms;
		sv = new Vector();
		for(i=size()-1; i>=0; i--) {
			if(isValid(i)==0)
				continue;
			s = obj[i];
			if(s.getRank()!=rank)
				continue;
			if(iRy<=s.m_my&&iRx<=s.m_mx&&s.m_my<iRy+ly&&s.m_mx<iRx+lx) {
				if(TUJLib.searchIndex2(ex, s.m_my, s.m_mx)>=0)
					continue;
				sv.addElement(s);
			}
		}
		
		return sv;
	}
	/// <summary>
	/// Turns block by, bx of side bs into a square in map units and passes it to getList.
	/// </summary>
	public static Vector getListBYX(int by, int bx, int bs, int[] ex, int rank) {
		return getList(by*bs, bx*bs, bs, bs, ex, rank);
	}
	
	/// <summary>
	/// Returns ym minus m_gym, which getValue uses as the age.
	/// </summary>
	public int getPassageMonth(int ym) {
		return ym-(int)m_gym;
	}

	/// <summary>
	/// Rank is 0 when the map type at the building's cell is 27, otherwise 1.
	/// </summary>
	public int getRank() {
		if(jp.sytelio.free.stk.MapBase.getTyp(m_my, m_mx)==27)
			return 0;
		return 1;
	}

	public static int getSt(int i) {
		if(isValid(i)!=0)
			return obj[i].m_st;
		return -1;
	}

	public int getValue(int ym) {
		return Sub.getAssets(getCost(getRank()), 40, getPassageMonth(ym));
	}
	
	/// <summary>
	/// Sums every slot whose m_st equals si without calling isValid, so no slot may be null.
	/// </summary>
	public static int getValue_si(int si, int ym) {
		int nResult=0;
		for(int i=0; i<size(); i++) {
			if(obj[i].m_st==si)
				nResult+= obj[i].getValue(ym);
		}
		return nResult;
	}
	
	public static byte isValid(int i) {
		if(0<=i&&i<size()&&obj[i]!=null&&0<=obj[i].m_st)
			return 1;
		return 0;
	}
	
	/// <summary>
	/// Returns the index found, which is -1 when no building sits there; remove(int) ignores that
	/// case.
	/// </summary>
	public static int remove(int my, int mx) {
		int i = searchIndex(my, mx);
		remove(i);
		return i;
	}
	
	public static byte remove(int i) {
		if(isValid(i)!=0) {
			obj[i].m_st = -1;
			return 1;
		}
		return 0;
	}
	
	/// <summary>
	/// Copies the first min(n, old length) entries; new slots stay null and so read as free.
	/// </summary>
	public static void resize(int n) {
		StBuild[] aSrc = null;
		aSrc = new StBuild[n];
		if(0<n&&obj!=null) {
			int i = n<obj.Length ? n : obj.Length;
			JSystem.arraycopy(obj, 0, aSrc, 0, i);
		}
		obj = aSrc;
	}
	
	/// <summary>
	/// myx holds (my, mx) pairs; returns the first match, scanning from the last pair back.
	/// </summary>
	public static int searchIndex(int[] myx) {
		for(int i=myx.Length-2; 0<=i; i-=2) {
			int nResult=searchIndex(myx[i], myx[i+1]);
			if(0<=nResult) {
				return nResult;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// z is ignored; y and x are turned into cells with Map.RtoM.
	/// </summary>
	public static int searchIndex(int z, int y, int x) {
		return searchIndex(Map.RtoM(y), Map.RtoM(x));
	}

	public static int searchIndex(int my, int mx) {
		for(int i=size()-1; 0<=i; i--) {
			if(isValid(i)!=0&&obj[i].m_my==my&&obj[i].m_mx==mx) {
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Checks the cell holding (y, x) and its neighbours above-left, above and left, appending hits
	/// in that order.
	/// </summary>
	public static int[] searchIndex_ryx(int y, int x) {
		int i;
		int[] aiResult=null;
		int my = y/Map.m_ms;
		int mx = x/Map.m_ms;
		aiResult = new int[0];
		i = searchIndex(my-1, mx-1);
		if(0<=i)
			aiResult = TUJLib.aht(aiResult, i);
		i = searchIndex(my-1, mx );
		if(0<=i)
			aiResult = TUJLib.aht(aiResult, i);
		i = searchIndex(my , mx-1);
		if(0<=i)
			aiResult = TUJLib.aht(aiResult, i);
		i = searchIndex(my , mx );
		if(0<=i)
			aiResult = TUJLib.aht(aiResult, i);
		return aiResult;
	}

	public static int searchStation(int sn) {
		for(int i=0; i<size(); i++) {
			if(isValid(i)!=0&&obj[i].m_st==sn) {
				return i;
			}
		}
		return -1;
	}
	/// <summary>
	/// Returns at most one station, as an array so results can be joined with arrayadd.
	/// </summary>
	public static int[] searchStIndex(int my, int mx) {
		int[] aiResult=null;
		aiResult = new int[0];
		int i = searchIndex(my, mx);
		if(0<=i) {
			aiResult = TUJLib.aht(aiResult, obj[i].m_st);
		}
		return aiResult;
	}
	
	public static int searchStIndex(int z, int y, int x) {
		return getSt(searchIndex(z, y, x));
	}
	
	/// <summary>
	/// Checks the same four cells as searchIndex_ryx but yields station ids, starting with the cell
	/// itself.
	/// </summary>
	public static int[] searchStIndex_gyx(int gy, int gx) {
		int[] aiResult=null;
		aiResult = new int[0];
		int my = gy/Map.m_ms;
		int mx = gx/Map.m_ms;
		aiResult = TUJLib.arrayadd(aiResult, searchStIndex(my, mx));
		aiResult = TUJLib.arrayadd(aiResult, searchStIndex(my, mx-1));
		aiResult = TUJLib.arrayadd(aiResult, searchStIndex(my-1, mx));
		aiResult = TUJLib.arrayadd(aiResult, searchStIndex(my-1, mx-1));
		return aiResult;
	}
	
	/// <summary>
	/// Collects stations in the 3 by 3 block centred on the cell, row by row.
	/// </summary>
	public static int[] searchStIndexNeighbor(int my, int mx) {
		int[] aiResult=null;
		aiResult = new int[0];
		aiResult = TUJLib.arrayadd(aiResult, searchStIndex(my-1, mx-1));
		aiResult = TUJLib.arrayadd(aiResult, searchStIndex(my-1, mx  ));
		aiResult = TUJLib.arrayadd(aiResult, searchStIndex(my-1, mx+1));
		aiResult = TUJLib.arrayadd(aiResult, searchStIndex(my  , mx-1));
		aiResult = TUJLib.arrayadd(aiResult, searchStIndex(my  , mx  ));
		aiResult = TUJLib.arrayadd(aiResult, searchStIndex(my  , mx+1));
		aiResult = TUJLib.arrayadd(aiResult, searchStIndex(my+1, mx-1));
		aiResult = TUJLib.arrayadd(aiResult, searchStIndex(my+1, mx  ));
		aiResult = TUJLib.arrayadd(aiResult, searchStIndex(my+1, mx+1));
		return aiResult;
	}
	
	/// <summary>
	/// Returns 0 while obj has not been created.
	/// </summary>
	public static int size() {
		if(obj==null) {
			return 0;
		}
		return obj.Length;
	}

	/// <summary>
	/// Assumes every slot holds an object; free slots appear with their negative m_st.
	/// </summary>
	public static short[] getAry_st() {
		short[] asResult=null;
		asResult = new short[obj.Length];
		for(int i=0; i<obj.Length; i++) {
			asResult[i] = obj[i].m_st;
		}
		return asResult;
	}
	public static short[] getAry_my() {
		short[] asResult=null;
		asResult = new short[obj.Length];
		for(int i=0; i<obj.Length; i++) {
			asResult[i] = obj[i].m_my;
		}
		return asResult;
	}
	public static short[] getAry_mx() {
		short[] asResult=null;
		asResult = new short[obj.Length];
		for(int i=0; i<obj.Length; i++) {
			asResult[i] = obj[i].m_mx;
		}
		return asResult;
	}
	public static short[] getAry_gym() {
		short[] asResult=null;
		asResult = new short[obj.Length];
		for(int i=0; i<obj.Length; i++) {
			asResult[i] = obj[i].m_gym;
		}
		return asResult;
	}

	/// <summary>
	/// Creates default objects for every slot. setAry_st, setAry_my, setAry_mx and setAry_gym then
	/// fill them, and each needs src no longer than size.
	/// </summary>
	public static void setAry(int size) {
		resize(size);
		for(int i=0; i<size; i++) {
			obj[i] = new StBuild();
		}
	}
	public static void setAry_st(short[] src) {
		for(int i=0; i<src.Length; i++) {
			obj[i].m_st = src[i];
		}
	}
	public static void setAry_my(short[] src) {
		for(int i=0; i<src.Length; i++) {
			obj[i].m_my = src[i];
		}
	}
	public static void setAry_mx(short[] src) {
		for(int i=0; i<src.Length; i++) {
			obj[i].m_mx = src[i];
		}
	}
	public static void setAry_gym(short[] src) {
		for(int i=0; i<src.Length; i++) {
			obj[i].m_gym = src[i];
		}
	}
}
