/*
 * Formats clock text, decides when to repaint, tracks which part of the map is in view, and draws
 * cursors, selection previews and the train-purchase panel. prePaint starts a frame. In state 21
 * it calls setPutArea, and a changed window sets m_bRenewPutArea. renewPutArea rebuilds the rail
 * list only when no paint is running or waiting. execPaint uses m_bPaint and m_bNextFrame to
 * refuse overlapping passes, setting m_bRepaint instead. selectRegion and selectLine reset and
 * total m_sqwCost. They either outline meshes on screen or collect them into m_iaUseMesh,
 * depending on m_sba[5].
 */
using dratanix;
using nstu;
using jp.sytelio.free.stk;
using J_String = nsj.String;

internal partial class MainCanvas : CanvasEx{

	/// <summary>
	/// Takes the text of the two-argument overload, appends ":" and the seconds zero-padded to two
	/// digits, then stores a new J_String built from that text in a.
	/// </summary>
	public void createTimeString(ref J_String a, int h, int m, int s){
		J_String b = null;

		createTimeString(ref b, h, m);
		b += ":";
		J_String c = null;
		IntToJString(ref c, s, 2, (sbyte)'0');
		b += c;
		a = new J_String(b);
	}

	/// <summary>
	/// Writes "hh:mm:ss.t" into the shared buffer g_wca10, using ms / 100 as the tenths digit, so
	/// (1, 2, 3, 456) gives "01:02:03.4". The same array comes back on every call, so the next call
	/// overwrites what a caller still holds.
	/// </summary>
	public char[] createTimeChars(int h, int m, int s, int ms){

		IntToJString(g_wca10, 0, h, 2, '0');
		g_wca10[2] = ':';
		IntToJString(g_wca10, 3, m, 2, '0');
		g_wca10[5] = ':';
		IntToJString(g_wca10, 6, s, 2, '0');
		g_wca10[8] = '.';
		IntToJString(g_wca10, 9, ms / 100, 1, '0');
		char[] a = g_wca10;
		return a;
	}

	/// <summary>
	/// Same shared-buffer scheme as above, giving "hh:mm:ss" in g_wca8.
	/// </summary>
	public char[] createTimeChars(int h, int m, int s)
	{
		IntToJString(g_wca8, 0, h, 2, '0');
		g_wca8[2] = ':';
		IntToJString(g_wca8, 3, m, 2, '0');
		g_wca8[5] = ':';
		IntToJString(g_wca8, 6, s, 2, '0');
		char[] a = g_wca8;
		return a;
	}

	/// <summary>
	/// Writes "hh:mm" into the shared buffer g_wca5 and returns that same array.
	/// </summary>
	public char[] createTimeChars(int h, int m){
		IntToJString(g_wca5, 0, h, 2, '0');
		g_wca5[2] = ':';
		IntToJString(g_wca5, 3, m, 2, '0');
		char[] a = g_wca5;
		return a;
	}

	public void callPaint(){
		repaint();
	}

	/// <summary>
	/// In state 21 the paint is requested only when no rebuild is pending or the rebuild just ran.
	/// Otherwise m_bRenewPutArea stays set and a later prePaint retries. m_bWaitingPaint is set
	/// first so renewPutArea backs off until execPaint clears it.
	/// </summary>
	public void prePaint(){
		m_bRepaint = 0;
		if (m_iState != 21){
			callPaint();
		}else{
			if (setPutArea() != 0){
				m_bRenewPutArea = 1;
			}
			if (m_bRenewPutArea == 0 || renewPutArea() != 0){
				m_bWaitingPaint = 1;
				callPaint();
			}
		}
	}

	/// <summary>
	/// Returns 0 when the canvas has no size, so the stored window is left as it was. The view
	/// radius starts at m_swa[2]*90 and is stretched along the longer screen side. For example,
	/// m_swa[2]=1 on a 240x320 canvas gives 120.
	/// </summary>
	public byte setPutArea(){
		int a, b, c, d, e;
		byte f;
		int g, h, i, j;
		byte k;

		if (getWidth()==0 || getHeight()==0){
			k = 0;
		}else{
			e = m_swa[2 ] *90;
			d = m_swa[2 ] *90;
			if (getWidth() < getHeight()){
				e = e *getHeight() / getWidth();
			}else{
				d = d *getWidth() / getHeight();
			}
			int m;
			if (e > d){
				m = e;
			}else{
				m = d;
			}
			// With a radius of 120 and m_swa[6]=10, a = 13 blocks. Mode 4 raises this to 19 and
			// modes below 2 lower it to 9. The next step keeps it at least 8.
			a = m / m_swa[6] + 1;
			if (m_sba[5] == 4){
				a = a *3 / 2;
			}else if (m_sba[5] < 2){
				a = a *3 / 4;
			}
			int n;
			if (a > 8){
				n = a;
			}else{
				n = 8;
			}
			a = n;
			// Modes below 2 centre on m_sdwa[15]/[16]. Other modes centre on m_la[15]/[16] divided
			// by 1000.
			if (m_sba[5] < 2){
				c = m_sdwa[15];
				b = m_sdwa[16];
			}else{
				c = (int)(m_la[15] / 1000);
				b = (int)(m_la[16] / 1000);
			}
			Put3D.setCYX(c, b);
			// Turns the centre ± a blocks into chunks of 8 blocks. With c=1000, m_swa[6]=10 and
			// a=13, j=(100-13)/8=10 and h=113/8=14.
			j = (c / m_swa[6] - a) / 8;
			i = (b / m_swa[6] - a) / 8;
			h = (c / m_swa[6] + a) / 8;
			g = (b / m_swa[6] + a) / 8;
			// The result is 1 only if a chunk bound moved. The new bounds are stored either way.
			if (m_iPFY == j && m_iPFX == i && m_iPTY == h && m_iPTX == g){
				f = 0;
			}else{
				f = 1;
			}
			byte l = f;
			m_iPFY = j;
			m_iPFX = i;
			m_iPTY = h;
			m_iPTX = g;
			// The Map bounds are inclusive: the far edge is the start of the next chunk minus one.
			Map.m_rfy = getRYfromMY(m_iPFY *8);
			Map.m_rfx = getRXfromMX(m_iPFX *8);
			Map.m_rty = getRYfromMY(m_iPTY *8 +8) -1;
			Map.m_rtx = getRXfromMX(m_iPTX *8 +8) -1;
			// The scope is a rounded up to whole chunks, so 13 blocks gives 2.
			Put3D.setScope((a + 7) / 8);
			k = l;
		}
		return k;
	}

	/// <summary>
	/// Returns 0 and leaves the flag set while a paint is running or awaited. Otherwise it rebuilds
	/// the list, clears the flag and returns 1.
	/// </summary>
	public byte renewPutArea(){
		byte a;
		if (m_bPaint!=0 || m_bWaitingPaint!= 0){
			a = 0;
		}else{
			renewPutArea_All();
			m_bRenewPutArea = 0;
			a = 1;
		}
		return a;
	}

	public void renewPutArea_All()
	{
		Rail.renewPutList();
	}

	public override void paint(Graphics g){
		g_g = g;
		execPaint(g);
	}

	/// <summary>
	/// States below 2 draw nothing. While m_b2IME is set, only the waiting flag is cleared. A call
	/// during a running paint, or while m_bNextFrame is set, just marks m_bRepaint. The font and
	/// TUW_Text.s_fSize must be set on the shared s_tug before execPaint_main draws. The paint time
	/// is recorded and both flags are cleared after unlock.
	/// </summary>
	public void execPaint(Graphics g){
		if (m_iState < 2){
		}else if (m_b2IME!= 0){
			m_bWaitingPaint = 0;
		}else if (m_bPaint == 1 || m_bNextFrame == 1){
			m_bRepaint = 1;
		}else{
			m_bPaint = 1;
			m_bRepaint = 0;
			g.@lock();
			s_tug.m_g = g;
			TUW_Text.m_tug = s_tug;
			TUWnd.m_tug = TUW_Text.m_tug;
			s_tug.setFont(getDJFont());
			TUW_Text.s_fSize = s_tug.m_f.getHeight();
			execPaint_main();
			g.unlock(1);
			m_dwPaintTime = Module1.timeGetTime();
			m_bPaint = 0;
			m_bWaitingPaint = 0;
		}
	}

	/// <summary>
	/// The centre block is m_sdwa[15]/m_swa[6]. With y=12, centre 10, block size 16 and height 320,
	/// the result is 2*16+160 = 192.
	/// </summary>
	public int getCursorY(int y)
	{
		int a =(y -m_sdwa[15 ] /m_swa[6]) *m_iBlockSize + ( getHeight() / 2);
		return a;
	}

	public int getCursorX(int x)
	{
		int a =(x -m_sdwa[16 ] /m_swa[6]) *m_iBlockSize + ( getWidth() / 2);
		return a;
	}

	/// <summary>
	/// In modes below 2 the cursor is a black, white and black triple frame whose top edge is one
	/// block above getPYfromMY.
	/// </summary>
	public void putCursorM(){
		int a;

		if (m_sba[5] < 2){
			int b;
			int c = getPYfromMY(m_swa[4]) - m_iBlockSize;
			b = getSXfromMX(m_swa[5]);
			TUW_Text.setColor(0);
			TUW_Text.drawRect(b - 2, c - 2, m_iBlockSize + 4, m_iBlockSize + 4);
			TUW_Text.drawRect(b, c, m_iBlockSize, m_iBlockSize);
			TUW_Text.setColor(16777215);
			TUW_Text.drawRect(b - 1, c - 1, m_iBlockSize + 2, m_iBlockSize + 2);
		}
		// Builds "(x,y)" in the reused 16-char buffer, with a tracking its length. The label is
		// right-aligned: "(12,34)" has a=7, so with font 12 it starts 12*22/6 = 44 px from the
		// right edge.
		if (m_iPutChar < 2){
			if (g_putCursorM == null){
				g_putCursorM = new char[16];
			}
			a = 0;
			g_putCursorM[a] = '(';
			a++;
			a = IntToJString(g_putCursorM, a, m_swa[5], 1, '0');
			g_putCursorM[a] = ',';
			a++;
			a = IntToJString(g_putCursorM, a, m_swa[4], 1, '0');
			g_putCursorM[a] = ')';
			a++;
			TUWnd.m_iaX[m_iWndCoordinateM] = getWidth() - getFontSize() * (3 * a + 1) / 6;
			TUWnd.m_iaY[m_iWndCoordinateM] = getCoordinateY();
			TUWnd.setString(m_iWndCoordinateM, 0, g_putCursorM, 0, a);
			TUWnd2.put(m_iWndCoordinateM);
		}
		// m_iFY of -1 means no anchor is set. Otherwise a yellow frame marks the anchor and m_iFT
		// picks the preview. 100, 101, 200 and 400 map to selectRegion modes -1, -2, -10 and -20.
		// 500 and 501 map to selectLine modes 0 and 1.
		if (m_iFY == -1){
		}else{
			if (m_sba[5] < 2){
				int d;
				int e = getPYfromMY(m_iFY) - m_iBlockSize;
				d = getSXfromMX(m_iFX);
				TUW_Text.setColor(0);
				TUW_Text.drawRect(d - 1, e - 1, m_iBlockSize + 2, m_iBlockSize + 2);
				TUW_Text.setColor(16776960);
				TUW_Text.drawRect(d, e, m_iBlockSize, m_iBlockSize);
			}
			if (m_iFT == 100){
				selectRegion(m_iFY, m_iFX, m_swa[4], m_swa[5], -1);
			}
			if (m_iFT == 101){
				selectRegion(m_iFY, m_iFX, m_swa[4], m_swa[5], -2);
			}
			if (m_iFT == 200){
				selectRegion(m_iFY, m_iFX, m_swa[4], m_swa[5], -10);
			}
			if (m_iFT == 400){
				selectRegion(m_iFY, m_iFX, m_swa[4], m_swa[5], -20);
			}
			if (m_iFT == 500){
				selectLine(m_iFY, m_iFX, m_swa[4], m_swa[5], 0);
			}
			if (m_iFT == 501){
				selectLine(m_iFY, m_iFX, m_swa[4], m_swa[5], 1);
			}
		}
	}

	/// <summary>
	/// Nothing is drawn when m_iPutChar is 2. The crosshair lines stay white except in mode 0,
	/// where they switch to 10092441.
	/// </summary>
	public void putCursorR(Graphics g){
		if (m_iPutChar == 2){
		}else{
			if (m_sba[5] < 2){
				int a;
				int b = getPYfromRY(m_sdwa[13]);
				a = getSXfromRX(m_sdwa[14]);
				TUW_Text.setColor(0);
				TUW_Text.drawRect(a - 4, b - 4, 9, 9);
				TUW_Text.drawRect(a - 2, b - 2, 5, 5);
				TUW_Text.setColor(16777215);
				TUW_Text.drawRect(a - 3, b - 3, 7, 7);
				if (m_sba[5] == 0){
					TUW_Text.setColor(10092441);
				}
				TUW_Text.drawLine(0, b, getWidth(), b);
				TUW_Text.drawLine(a, 0, a, getHeight());
			}
			if (m_iFY == -1){
				putCoordinateR();
			}else{
				int c, d, e;
				if (m_sba[5] < 2){
					e = getPYfromRY(m_iFY);
					d = getSXfromRX(m_iFX);
					TUW_Text.setColor(16711680);
					TUW_Text.drawRect(d - 5, e - 5, 11, 11);
					TUW_Text.drawRect(d - 3, e - 3, 7, 7);
					TUW_Text.setColor(0);
					TUW_Text.drawRect(d - 4, e - 4, 9, 9);
				}
				// Rail modes 0 to 2 extend the rail preview and push m_sqwCost into the cost
				// window.
				if (m_iFT == 0 || m_iFT == 1 || m_iFT == 2){
					extendRail(0,m_iFT);
					setWndCost(m_sqwCost);
				}
				int f;
				byte h;
				// The last putRail flag is 1 when either end's height is above zero.
				if (m_iFT == 50 || m_iFT == 60){
					byte i;
					if (m_iFZ <= 0 && m_sdwa[12] <= 0){
						i = 0;
					}else{
						i = 1;
					}
					putRail(m_iFZ, m_iFY, m_iFX, m_sdwa[12], m_sdwa[13], m_sdwa[14], 255, i);
				}
				if (m_iFT == 100){
					selectRegion(m_iFY, m_iFX, m_swa[4], m_swa[5], -1);
				}
				if (m_iFT == 101){
					selectRegion(m_iFY, m_iFX, m_swa[4], m_swa[5], -2);
				}
				if (m_iFT == 210){
					selectRegionR(m_iFY, m_iFX, m_sdwa[13], m_sdwa[14]);
				}
				// Mode 300 previews one level higher. A cost of -1 switches the colour from
				// 16776960 to 16711680. In mode 0, command 2051 sets the putFormH flag.
				if (m_iFT == 300){
					c = 16776960;
					if (m_sqwCost == -1L){
						c = 16711680;
					}
					putRail(m_iFZ + 1, m_iFY, m_iFX, m_sdwa[12] + 1, m_sdwa[13], m_sdwa[14], c, 0);
					TUW_Text.setColor(c);
					if (m_sba[5] == 0){
						if (m_iCmdNow == 2051){
							h = 1;
						}else{
							h = 0;
						}
						putFormH(m_iFY, m_iFX, m_sdwa[13], m_sdwa[14], h);
					}
				}
				// Mode 301 previews at the same level in 255, or in 16711680 when the cost is -1.
				if (m_iFT == 301){
					f = 255;
					if (m_sqwCost == -1L){
						f = 16711680;
					}
					putRail(m_iFZ, m_iFY, m_iFX, m_sdwa[12], m_sdwa[13], m_sdwa[14], f, 0);
				}
				putCoordinateR();
			}
		}
	}

	public void drawLineR(Graphics g, int x1, int y1, int x2, int y2){
		g.drawLine(getSXfromRX(x1), getPYfromRY(y1), getSXfromRX(x2), getPYfromRY(y2));
	}

	public int getCoordinateY()
	{
		// a line of the font, the text's margin of a sixth of it and a sixth of room below
		int a = 8;
		if (getWidth() / getFontSize() < 18) {
			// On screens narrower than 18 characters the label rises by (m_sba[4]&3)*13 sixths of
			// the font. With font 12 and a value of 2, it sits 68 px above the map bottom instead
			// of 16 px.
			a += (m_sba[4] & 3) * 13;
		}
		int b = getMapHeight() - getFontSize() * a / 6;
		return b;
	}

	/// <summary>
	/// Type 2 and train types cost 0. Type 4 costs the land value, type 5 adds 50 and type 6 adds
	/// 100. Other types add getConstructionCost only when it is not negative.
	/// </summary>
	public long getPrice(int my, int mx){
		long a;
		int b;
		long c;
		long d;

		b = getMapTyp(my, mx);
		c = getLandValue_myx(my, mx);
		if (b == 2){
			a = 0;
		}else if (Map.isTrain(b) != 0){
			a = 0;
		}else if (b == 4){
			a = c;
		}else if (b == 5){
			a = c + 50;
		}else if (b == 6){
			a = c + 100;
		}else{
			d = getConstructionCost(b);
			if (d >= 0){
				a = c + d;
			}else{
				a = c;
			}
		}
		return a;
	}

	/// <summary>
	/// Types 28 to 39 and 40 to 51 share one formula over their offset k within the range:
	/// pow_2(k)*(k+2)*5000. Any other type returns -1.
	/// </summary>
	public long getConstructionCost(int tp){
		long a;

		if (tp >= 28 && tp <= 39){
			tp -= 28;
			a = pow_2(tp) * (tp + 2) *5000;
		}else if (tp >= 40 && tp <= 51){
			tp -= 40;
			a = pow_2(tp) * (tp + 2) *5000;
		}else{
			a = -1;
		}
		return a;
	}

	/// <summary>
	/// Walks the inclusive rectangle from (y,x) to (w,v) in either direction, stepping by the sign
	/// toward the far corner and breaking after the far row or column. Modes -1 and above: buyable
	/// meshes add their price to m_sqwCost and their land value to the return value, and modes 0
	/// and above also set the type to s. Modes -2 to -9: type-2 meshes add land value, and -3
	/// changes them to type 3. Mode -10: type-7 meshes add 20 each. Lower modes only collect types
	/// 1 and 3 to 6.
	/// </summary>
	public long selectRegion(int y, int x, int w, int v, int s){
		int a, b;
		int c;
		long d = 0;
		m_iaMeshList = null;
		if (m_sba[5] > 1){
			m_iaUseMesh = null;
		}
		m_sqwCost = 0;
		TUW_Text.setColor(6710886);
		for (b = y; ; b += getSign(w - y)){
			for (a = x; ; a += getSign(v - x)){
				if (s >= -1){
					if (isBuyLand(b, a)!=0){
						if (m_sba[5] > 1){
							m_iaUseMesh = TUJLib.arrayadd(m_iaUseMesh, b, a);
						}else{
							TUW_Text.drawRect(getSXfromMX(a), getPYfromMY(b) - m_iBlockSize, m_iBlockSize, m_iBlockSize);
						}
						m_sqwCost = m_sqwCost + getPrice(b, a);
						d = d + getLandValue_myx(b, a);
						if (s >= 0){
							setMapTyp(b, a, s, (byte)1);
						}
					}
				}else if (s > -10){
					if (getMapTyp(b, a) == 2){
						if (m_sba[5] > 1){
							m_iaUseMesh = TUJLib.arrayadd(m_iaUseMesh, b, a);
						}else{
							TUW_Text.drawRect(getSXfromMX(a), getPYfromMY(b) - m_iBlockSize, m_iBlockSize, m_iBlockSize);
						}
						m_sqwCost = m_sqwCost + getLandValue_myx(b, a);
						if (s == -3){
							setMapTyp(b, a, 3, (byte)1);
						}
					}
				}else if (s == -10){
					if (getMapTyp(b, a) == 7){
						if (m_sba[5] > 1){
							m_iaUseMesh = TUJLib.arrayadd(m_iaUseMesh, b, a);
						}else{
							TUW_Text.drawRect(getSXfromMX(a), getPYfromMY(b) - m_iBlockSize, m_iBlockSize, m_iBlockSize);
						}
						m_sqwCost = m_sqwCost + 20;
					}
				}else{
					c = getMapTyp(b, a);
					switch (c){
					case 1:
					case 3:
					case 5:
					case 4:
					case 6:
						m_iaMeshList = TUJLib.arrayadd(m_iaMeshList, b, a);
						if (m_sba[5] > 1){
							m_iaUseMesh = TUJLib.arrayadd(m_iaUseMesh, b, a);
						}else{
							TUW_Text.drawRect(getSXfromMX(a), getPYfromMY(b) - m_iBlockSize, m_iBlockSize, m_iBlockSize);
						}
						break;
					}
				}
				if (a == v){
					break;
				}
			}
			if (b == w){
				break;
			}
		}
		m_bRepaint = 1;
		long e = d;
		return e;
	}

	/// <summary>
	/// Sub.getUseMeshLine_m returns flat y,x pairs, read here from the last pair back. Mode 0 keeps
	/// meshes where isSetRoad allows a road and totals their price. Mode 1 keeps existing roads at
	/// 100 each.
	/// </summary>
	public void selectLine(int y, int x, int w, int v, int s){
		int a, b, c;
		int[] d = null;

		m_iaMeshList = new int [0];
		if (m_sba[5] > 1){
			m_iaUseMesh = null;
		}
		m_sqwCost = 0;
		d = Sub.getUseMeshLine_m(y, x, w, v);
		for (c = d.Length - 2; c >=0; c = c - 2){
			b = d[c];
			a = d[c + 1];
			if (s == 0){
				if (isSetRoad(b, a)!=0){
					m_iaMeshList = TUJLib.arrayadd(m_iaMeshList, b, a);
					if (m_sba[5] > 1){
						m_iaUseMesh = TUJLib.arrayadd(m_iaUseMesh, b, a);
					}else{
						TUW_Text.drawRect(getSXfromMX(a), getPYfromMY(b) - m_iBlockSize, m_iBlockSize, m_iBlockSize);
					}
					m_sqwCost = m_sqwCost + getPrice(b, a);
				}
			}else if (s == 1){
				if (Map.isRoad(b, a)!=0){
					m_iaMeshList = TUJLib.arrayadd(m_iaMeshList, b, a);
					if (m_sba[5] > 1){
						m_iaUseMesh = TUJLib.arrayadd(m_iaUseMesh, b, a);
					}else{
						TUW_Text.drawRect(getSXfromMX(a), getPYfromMY(b) - m_iBlockSize, m_iBlockSize, m_iBlockSize);
					}
					m_sqwCost = m_sqwCost + 100;
				}
			}
		}
		m_bRepaint = 1;
	}

	/// <summary>
	/// Converts both corners to screen space and swaps them as needed so the width and height are
	/// positive. It draws only in modes below 2.
	/// </summary>
	public void selectRegionR(int fy, int fx, int ty, int tx){
		int a, b;

		if (m_sba[5] < 2){
			TUW_Text.setColor(6710886);
			fy = getPYfromRY(fy);
			fx = getSXfromRX(fx);
			ty = getPYfromRY(ty);
			tx = getSXfromRX(tx);
			b = ty - fy;
			a = tx - fx;
			if (b < 0){
				b = -b;
				fy = ty;
			}
			if (a < 0){
				a = -a;
				fx = tx;
			}
			TUW_Text.drawRect(fx, fy, a, b);
		}
	}

	/// <summary>
	/// Land is buyable unless it is type 2 or a train type, the same cases getPrice treats as free.
	/// </summary>
	public byte isBuyLand(int y, int x){
		byte a;
		int b;

		b = getMapTyp(y, x);
		if (b == 2){
			a = 0;
		}else if (Map.isTrain(b) != 0){
			a = 0;
		}else{
			a = 1;
		}
		return a;
	}

	/// <summary>
	/// A road may be set unless isStBuild accepts the type or the type is 8.
	/// </summary>
	public byte isSetRoad(int y, int x){
		byte a;
		int b;

		b = getMapTyp(y, x);
		if (isStBuild(b)!=0){
			a = 0;
		}else if (b == 8){
			a = 0;
		}else{
			a = 1;
		}
		return a;
	}

	/// <summary>
	/// Linear search of Plugin. It returns 1 on the first match and 0 when the array is empty or
	/// has no match.
	/// </summary>
	public byte isPlugin(int n){
		int a = 0;
		for (; a < Plugin.Length ; a++){
			if (Plugin[a] == n){
				byte b = 1;
				return b;
			}
		}
		byte c = 0;
		return c;
	}

	/// <summary>
	/// The most cars a train can have: 99 when plugin 4 is present, otherwise 8.
	/// </summary>
	public int getMaxCompose()
	{
		int a;
		if (isPlugin(4) != 0) {
			a = 99;
		}else{
			a = 8;
		}
		return a;
	}

	/// <summary>
	/// The decrease and increase items (12 and 13) are greyed at 1 car and at the maximum. The
	/// count is shown 1-based. For each colour channel, items 14+2a and 15+2a are greyed at 0 and
	/// 255, and items 8 to 10 show the value in hex. The price is the unit price times the count,
	/// so 1000 with index 2 shows 3000.
	/// </summary>
	public void putBuyTrainPrm(){
		J_String e = null, f = null, g = null;
		int a;
		int[] b = null;
		int c, d;
		int h = getMaxCompose();
		if (m_iBuyTrainCom > 0){
			TUWnd.setTextFC(m_iWndBuyTrainPrm, 12, 16777215);
		}else{
			TUWnd.setTextFC(m_iWndBuyTrainPrm, 12, 6710886);
		}
		if (m_iBuyTrainCom < h - 1){
			TUWnd.setTextFC(m_iWndBuyTrainPrm, 13, 16777215);
		}else{
			TUWnd.setTextFC(m_iWndBuyTrainPrm, 13, 6710886);
		}
		IntToJString(ref g, m_iBuyTrainCom + 1, 2, (sbyte)' ');
		TUWnd.setString(m_iWndBuyTrainPrm, 7, g);
		d = m_app.m_lvBuyTrain.m_pos;
		c = TrainSpec.getColor(d);
		b = new int [3];
		b[0] = getClrR(c);
		b[1] = getClrG(c);
		b[2] = getClrB(c);
		for (a = 0; a < 3; a++){
			if (b[a] > 0){
				TUWnd.setTextFC(m_iWndBuyTrainPrm, a *2 + 14, 16777215);
			}else{
				TUWnd.setTextFC(m_iWndBuyTrainPrm, a *2 + 14, 6710886);
			}
			if (b[a] < 255){
				TUWnd.setTextFC(m_iWndBuyTrainPrm, a *2 + 15, 16777215);
			}else{
				TUWnd.setTextFC(m_iWndBuyTrainPrm, a *2 + 15, 6710886);
			}
			IntToHex(ref f, b[a], 2, (sbyte)'0');
			TUWnd.setString(m_iWndBuyTrainPrm, a + 8, f);
		}
		TUWnd.setTextFC(m_iWndBuyTrainPrm, 6, c | 33554432);
		TUWnd.setTextFC(m_iWndBuyTrainPrm, 11, c | 33554432);
		LongToFundJString(ref e, (long)TrainSpec.getPrice(d) *(m_iBuyTrainCom + 1), 13);
		TUWnd.setString(m_iWndBuyTrainPrm, 11, e);
	}

	/// <summary>
	/// Outside sketch mode the mesh is a filled square. In sketch mode it is drawn only when
	/// m_sba[11] is set: inset by one pixel for blocks over 14, with a second inner outline for
	/// blocks over 10.
	/// </summary>
	public void drawMesh(Graphics g, int y, int x, int s, int c){
		TUW_Text.setColor(c);
		if (m_bPutSketch == 0){
			TUW_Text.fillRect(y, x, s, s);
		}else if (m_sba[11] != 0){
			if (m_iBlockSize > 14){
				y += 1;
				x += 1;
				s -= 2;
			}
			TUW_Text.drawRect(y, x, s, s);
			if (m_iBlockSize > 10){
				TUW_Text.drawRect(y + 1, x + 1, s - 2, s - 2);
			}
		}
	}
}
