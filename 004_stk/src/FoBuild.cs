using nstu;
using jp.sytelio.free.stk;
/// <summary>
/// The pieces a platform (Form) is built of: each piece lies along one whole rail m_ri from
/// z,y,x f to t. Pieces of one form are chained through shared end points. A reference fb may
/// carry bit 0x4000 (the piece taken from its t end), which every method masks off. A slot whose
/// form is -1 is free. m_typ is 1 for a yard piece.
/// </summary>
internal class FoBuild {
	public static sbyte[]	m_typ = null;
	public static short[]	m_fo = null;
	public static int[]		m_ri = null;
	public static short[]	m_fz = null;
	public static int[]		m_fy = null;
	public static int[]		m_fx = null;
	public static short[]	m_tz = null;
	public static int[]		m_ty = null;
	public static int[]		m_tx = null;
	public static short[]	m_gym = null;

	public static void init_ary() {
		if(m_fo == null) resize(0);
	}
	/// <summary>
	/// Returns the new piece, or -1 when there is no form or rail, or the rail has a piece already.
	/// </summary>
	public static int add(byte yard, int fo, int ri, int fz, int fy, int fx, int tz, int ty, int tx, int gym) {
		if(fo < 0 || ri < 0 || searchIndex_rail(ri) >= 0) return -1;
		int		i;
		for(i = 0; i < size() && isValid(i) != 0; i++);
		if(i == size()) resize(i + 1);
		m_typ[i] = (sbyte)yard;	m_fo[i] = (short)fo;	m_ri[i] = ri & 0x3FFFFFFF;
		m_fz[i] = (short)fz;	m_fy[i] = fy;	m_fx[i] = fx;
		m_tz[i] = (short)tz;	m_ty[i] = ty;	m_tx[i] = tx;
		m_gym[i] = (short)gym;
		return i;
	}
	/// <summary>
	/// Frees piece fb. Returns its form, with 0x4000 set when that form has no piece left.
	/// </summary>
	public static int remove(int fb) {
		int		fo = m_fo[fb];
		m_fo[fb] = -1;
		if(getAll_Form(fo).Length == 0) return fo | 0x4000;
		return fo;
	}
	public static int remove(int fz, int fy, int fx, int tz, int ty, int tx) {
		int		i = searchIndex(fz, fy, fx, tz, ty, tx);
		if(i < 0) return -1;
		return remove(i);
	}
	public static int remove_rail(int ri) {
		int		i = searchIndex_rail(ri);
		if(i < 0) return -1;
		return remove(i);
	}
	public static void resize(int n) {
		m_typ = TUJLib.arrayresize(m_typ, n);
		m_fo = TUJLib.arrayresize(m_fo, n, -1);
		m_ri = TUJLib.arrayresize(m_ri, n, -1);
		m_fz = TUJLib.arrayresize(m_fz, n);
		m_fy = TUJLib.ahv(m_fy, n);
		m_fx = TUJLib.ahv(m_fx, n);
		m_tz = TUJLib.arrayresize(m_tz, n);
		m_ty = TUJLib.ahv(m_ty, n);
		m_tx = TUJLib.ahv(m_tx, n);
		m_gym = TUJLib.arrayresize(m_gym, n);
	}
	public static int size() { return (m_fo == null ? 0 : m_fo.Length); }
	public static byte isValid(int fb) { return (byte)(fb < 0 || fb >= size() || m_fo[fb] < 0 ? 0 : 1); }
	public static byte isYard(int fb) { return (byte)(isValid(fb & 0x3FFF) != 0 && m_typ[fb & 0x3FFF] != 0 ? 1 : 0); }
	public static int getFo(int fb) { return (fb < 0 || isValid(fb & 0x3FFF) == 0 ? -1 : m_fo[fb & 0x3FFF]); }
	public static int getRI(int fb) { return (fb < 0 || isValid(fb & 0x3FFF) == 0 ? -1 : m_ri[fb & 0x3FFF]); }
	public static void setRI(int fb, int ri) { m_ri[fb & 0x3FFF] = ri; }
	public static byte isUseRail(int fb, int ri) {
		return (byte)(isValid(fb) != 0 && (m_ri[fb] & 0x3FFFFFFF) == (ri & 0x3FFFFFFF) ? 1 : 0);
	}

	// ---- search --------------------------------------------------------------------------
	/// <summary>
	/// 1 when y,x lies on the piece and z is -1 (any height) or within its heights.
	/// </summary>
	public static byte isOn(int fb, int z, int y, int x) {
		if(isValid(fb) == 0 || TUJLib.isPointOnLine_yx(y, x, m_fy[fb], m_fx[fb], m_ty[fb], m_tx[fb]) == 0) return 0;
		return (byte)(z == -1 || (z >= System.Math.Min(m_fz[fb], m_tz[fb]) && z <= System.Math.Max(m_fz[fb], m_tz[fb])) ? 1 : 0);
	}
	/// <summary>
	/// Pieces on the point z,y,x.
	/// </summary>
	public static int[] searchIndex(int z, int y, int x) {
		int[]	a = new int[0];
		for(int i = size() - 1; i >= 0; i--) if(isOn(i, z, y, x) != 0) a = TUJLib.aht(a, i);
		return a;
	}
	/// <summary>
	/// The piece from f to t, either way round, or -1.
	/// </summary>
	public static int searchIndex(int fz, int fy, int fx, int tz, int ty, int tx) {
		for(int i = size() - 1; i >= 0; i--) {
			if(isValid(i) == 0) continue;
			if(m_fz[i] == fz && m_fy[i] == fy && m_fx[i] == fx && m_tz[i] == tz && m_ty[i] == ty && m_tx[i] == tx) return i;
			if(m_fz[i] == tz && m_fy[i] == ty && m_fx[i] == tx && m_tz[i] == fz && m_ty[i] == fy && m_tx[i] == fx) return i;
		}
		return -1;
	}
	public static int searchIndex_rail(int ri) {
		for(int i = size() - 1; i >= 0; i--) if(isUseRail(i, ri) != 0) return i;
		return -1;
	}
	public static int searchForm_rail(int ri) { return getFo(searchIndex_rail(ri)); }
	/// <summary>
	/// The form of a piece on the point z,y,x (z -1: any height), or -1.
	/// </summary>
	public static int searchFoIndex(int z, int y, int x) {
		int[]	a = searchIndex(z, y, x);
		return (a.Length > 0 ? m_fo[a[0]] : -1);
	}
	/// <summary>
	/// The forms with a piece on the point y,x, each once.
	/// </summary>
	public static int[] searchFoIndex(int y, int x) {
		int[]	a = searchIndex(-1, y, x);
		for(int i = a.Length - 1; i >= 0; i--) a[i] = m_fo[a[i]];
		return TUJLib.eraseRepeat(a);
	}
	/// <summary>
	/// The forms with a piece on tile my,mx, each once.
	/// </summary>
	public static int[] searchFormIndex_myx(int my, int mx) {
		int[]	a = new int[0];
		for(int i = size() - 1; i >= 0; i--)
			if(isValid(i) != 0 && TUJLib.searchIndex2(getUseMesh(i), my, mx) >= 0) a = TUJLib.aht(a, m_fo[i]);
		return TUJLib.eraseRepeat(a);
	}
	/// <summary>
	/// The forms with a piece on one of the four tiles around the grid point gy,gx.
	/// </summary>
	public static int[] searchFoIndex_gyx(int gy, int gx) {
		int		my = gy / Map.m_ms, mx = gx / Map.m_ms;
		int[]	a = searchFormIndex_myx(my, mx);
		a = TUJLib.arrayadd(a, searchFormIndex_myx(my, mx - 1));
		a = TUJLib.arrayadd(a, searchFormIndex_myx(my - 1, mx));
		a = TUJLib.arrayadd(a, searchFormIndex_myx(my - 1, mx - 1));
		return TUJLib.eraseRepeat(a);
	}
	public static int[] getAll_Form(int fo) {
		int[]	a = new int[0];
		for(int i = size() - 1; i >= 0; i--) if(isValid(i) != 0 && m_fo[i] == fo) a = TUJLib.aht(a, i);
		return a;
	}
	/// <summary>
	/// Pieces with an end at y,x (renewCostRForm's terminals: a piece is removed between its ends).
	/// </summary>
	public static int[] getAll_RYX(int y, int x) {
		int[]	a = new int[0];
		for(int i = size() - 1; i >= 0; i--) if(isValid(i) != 0 && ((m_fy[i] == y && m_fx[i] == x) || (m_ty[i] == y && m_tx[i] == x))) a = TUJLib.aht(a, i);
		return a;
	}
	/// <summary>
	/// Pieces on tile my,mx with a height in lo..hi.
	/// </summary>
	public static int[] getAllM_main(int my, int mx, int lo, int hi) {
		int[]	a = new int[0];
		for(int i = size() - 1; i >= 0; i--) {
			if(isValid(i) == 0 || System.Math.Max(m_fz[i], m_tz[i]) < lo || System.Math.Min(m_fz[i], m_tz[i]) > hi) continue;
			if(TUJLib.searchIndex2(getUseMesh(i), my, mx) >= 0) a = TUJLib.aht(a, i);
		}
		return a;
	}

	// ---- chain within a form ---------------------------------------------------------------
	static byte isEndPoint(int fb, int z, int y, int x) {
		return (byte)((m_fz[fb] == z && m_fy[fb] == y && m_fx[fb] == x) || (m_tz[fb] == z && m_ty[fb] == y && m_tx[fb] == x) ? 1 : 0);
	}
	/// <summary>
	/// Pieces of the same form sharing the end point z,y,x of piece fb.
	/// </summary>
	static int[] getNeighbor(int fb, int z, int y, int x) {
		int[]	a = new int[0];
		for(int i = size() - 1; i >= 0; i--)
			if(i != fb && isValid(i) != 0 && m_fo[i] == m_fo[fb] && isEndPoint(i, z, y, x) != 0) a = TUJLib.aht(a, i);
		return a;
	}
	public static int getNeighborCount(int fb) {
		fb &= 0x3FFF;
		return getNeighbor(fb, m_fz[fb], m_fy[fb], m_fx[fb]).Length + getNeighbor(fb, m_tz[fb], m_ty[fb], m_tx[fb]).Length;
	}
	/// <summary>
	/// The piece joined at the f end of fb, or -1.
	/// </summary>
	public static int getNeighbor_F(int fb) {
		fb &= 0x3FFF;
		int[]	a = getNeighbor(fb, m_fz[fb], m_fy[fb], m_fx[fb]);
		return (a.Length > 0 ? a[0] : -1);
	}
	/// <summary>
	/// The next piece after fb when coming from prev (-1: from the form's end), or -1.
	/// </summary>
	public static int getNeighbor(int fb, int prev) {
		fb &= 0x3FFF;
		int[]	a = TUJLib.arrayadd(getNeighbor(fb, m_fz[fb], m_fy[fb], m_fx[fb]), getNeighbor(fb, m_tz[fb], m_ty[fb], m_tx[fb]));
		for(int i = 0; i < a.Length; i++) if(a[i] != (prev & 0x3FFF) || prev < 0) return a[i];
		return -1;
	}
	/// <summary>
	/// Walks the chain from fb and returns the piece in which the distance um falls; the last
	/// piece when the chain is shorter.
	/// </summary>
	public static int getFB_um(int fb, long um) {
		int		prev = -1;
		fb &= 0x3FFF;
		while(um > getLength_um(fb)) {
			int		n = getNeighbor(fb, prev);
			if(n < 0) break;
			um -= getLength_um(fb);
			prev = fb;
			fb = n;
		}
		return fb;
	}

	// ---- lengths, position and value -------------------------------------------------------
	public static long getLength_um(int fb) { return (long)Rail.length_cm(getRI(fb)) * 103680L; }
	public static int getFormTotalLength(int fo) {
		int[]	a = getAll_Form(fo);
		int		n = 0;
		for(int i = a.Length - 1; i >= 0; i--) n += Rail.length_cm(m_ri[a[i]]);
		return n;
	}
	public static long getFormTotalLength_um(int fo) { return (long)getFormTotalLength(fo) * 103680L; }
	public static int length_h_cm(int fb) {
		fb &= 0x3FFF;
		return TUJLib.getLength(m_fy[fb], m_fx[fb], m_ty[fb], m_tx[fb]);
	}
	/// <summary>
	/// The end of the piece a form starts from: f, or t when bit 0x4000 is set; null for no piece.
	/// </summary>
	public static int[] getRZYX(int fb) {
		if(fb < 0) return null;
		int		i = fb & 0x3FFF;
		int[]	a = new int[3];
		if((fb & 0x4000) == 0) {
			a[0] = m_fz[i];	a[1] = m_fy[i];	a[2] = m_fx[i];
		} else {
			a[0] = m_tz[i];	a[1] = m_ty[i];	a[2] = m_tx[i];
		}
		return a;
	}
	public static int getZ(int fb, int y, int x) {
		fb &= 0x3FFF;
		int		l = length_h_cm(fb);
		if(l == 0) return m_fz[fb];
		return m_fz[fb] + (m_tz[fb] - m_fz[fb]) * TUJLib.getLength(m_fy[fb], m_fx[fb], y, x) / l;
	}
	public static int[] getUseMesh(int fb) {
		fb &= 0x3FFF;
		return Sub.getUseMeshRail(m_fy[fb], m_fx[fb], m_ty[fb], m_tx[fb], 0);
	}
	public static int getCY(int fb) { fb &= 0x3FFF; return (m_fy[fb] + m_ty[fb]) / 2; }
	public static int getCX(int fb) { fb &= 0x3FFF; return (m_fx[fb] + m_tx[fb]) / 2; }
	public static int getVectorZ(int fb) { fb &= 0x3FFF; return m_tz[fb] - m_fz[fb]; }
	public static int getVectorY(int fb) { fb &= 0x3FFF; return m_ty[fb] - m_fy[fb]; }
	public static int getVectorX(int fb) { fb &= 0x3FFF; return m_tx[fb] - m_fx[fb]; }
	public static float getAngleYX360f(int fb) { return TUJLib.getAngle(getVectorY(fb), getVectorX(fb)); }
	/// <summary>
	/// Building cost, as the command's preview (MainCanvas.renewCostForm) prices the piece: its
	/// length times 100, a yard's its length.
	/// </summary>
	public static int getCost(int fb) {
		int n = TUJLib.getLength(m_fz[fb], m_fy[fb], m_fx[fb], m_tz[fb], m_ty[fb], m_tx[fb]);
		return isYard(fb) != 0 ? n : n * 100;
	}
	public static int getValue(int fb, int ym) {
		fb &= 0x3FFF;
		return Sub.getAssets(getCost(fb), 40, ym - m_gym[fb]);
	}
	/// <summary>
	/// Earliest build month among the pieces of form fi; int.MaxValue when it has none.
	/// </summary>
	public static int getGYM_fi(int fi) {
		int[]	a = getAll_Form(fi);
		int		n = int.MaxValue;
		for(int i = a.Length - 1; i >= 0; i--) if(m_gym[a[i]] < n) n = m_gym[a[i]];
		return n;
	}
	public static int getValue_fi(int fi, int ym) {
		int[]	a = getAll_Form(fi);
		int		n = 0;
		for(int i = a.Length - 1; i >= 0; i--) n += getValue(a[i], ym);
		return n;
	}
}
