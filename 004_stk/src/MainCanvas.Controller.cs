using nstu;
using dratanix;
using J_String = nsj.String;

/// <summary>
/// The controller of MainCanvas: the first tick (boot), the per-frame dispatcher (wm_timer_main),
/// the paint of the screen (execPaint_main) and the quit confirmation (wm_destroy).
/// </summary>
unsafe partial class MainCanvas : CanvasEx
{
	/// <summary>
	/// State 0. Waits (returns 0) until the canvas has a size for the fonts; then allocates the
	/// caches and tables that nothing else allocates, creates every window, reads back the login
	/// (loadStat), loads the train specs, starts Put3D and opens the title menu.
	/// </summary>
	public byte boot()
	{
		if (initFont() == 0)
		{
			return 0;
		}
		int i;
		// Frames per second of the frame pacing (getFrameTMS / getTMSFrame).
		m_sba[22] = 60;
		setDiaLines(8);
		m_iaDraw = new int[2401];
		m_iaGroundID = new int[2401];
		m_uiaGroundP_DL = new uint[2401];
		m_uiDrawDL = new uint[2401];
		clearGroundID();
		// 49x49 ground tiles of 8x8 quads each (see setMeshSize); N has normals for the lit views.
		m_praGroundP = new Primitive[2401];
		m_praGroundN = new Primitive[2401];
		for (i = 0; i < 2401; i++)
		{
			m_praGroundP[i] = new PrimitiveEx(4, 2048 | 12288, 64);
			m_praGroundN[i] = new PrimitiveEx(4, 2048 | 512 | 12288, 64);
		}
		// One entry per map cell of the largest map the title offers (1024x1024).
		m_swa3DView = new short[1024 * 1024];
		m_iaChoiceWnd = new int[0];
		m_iMPHL = new int[1024];
		m_iMPOL = new int[1024];
		m_app.m_lvBuyTrain = new ListViewEx(getDJFont());
		m_app.m_lvTrainList = new ListViewEx(getDJFont());
		// no point chosen on the map yet; the date, the time and the function bar shown
		m_iFY = -1;
		m_bPutDateTime = 1;
		m_sba[19] = 1;
		// the map's cursor mode, in which a drag of the left button scrolls the map (checkCursorKeyM/R)
		m_bCursorMap = 1;
		createWnd();
		loadStat();

		loadTrainSpec();
		Put3D.start(m_texMain[0], new int[0], m_bBuNorNow, 0, m_sba[27]);
		wm_size();
		startCmdWnd(m_iWndTitleMenu);
		m_bRepaint = 1;
		return 1;
	}

	/// <summary>
	/// A menu: one choice per row, the window grown to fit them, framed in white.
	/// </summary>
	public int addCmdWnd(int y, int x, string[] sa)
	{
		int n = TUWnd2.add(y, x, 0x200C, 0x200C, 0);
		for (int i = 0; i < sa.Length; i++)
		{
			TUWnd2.addTextChoice(n, new J_String(sa[i]));
		}
		TUWnd2.m_iaF[n] = 0xFFFFFF;
		return n;
	}

	/// <summary>
	/// A window of texts, two to a row: text 2r at the left of row r and text 2r+1 (its value)
	/// after it, at w twelfths of the font. The strings give each text its width.
	/// </summary>
	public int addPairWnd(int y, int x, int w, string[] sa)
	{
		int v = 0;
		for (int i = 0; i < sa.Length; i++)
		{
			int l = (i % 2) * w + new J_String(sa[i]).getBytes().Length * 6;
			if (l > v) v = l;
		}
		int n = TUWnd2.add(y, x, ((sa.Length + 1) / 2 * 13 + 4) | 0x2000, (v + 6) | 0x2000, 0x000000);
		for (int i = 0; i < sa.Length; i++)
		{
			TUWnd2.addText(n, (i / 2 * 13 + 2) | 0x2000, ((i % 2) * w + 2) | 0x2000, 0xFFFFFF, -1, new J_String(sa[i]));
		}
		return n;
	}

	/// <summary>
	/// A window of texts, one to a row (a row of width w twelfths when sa is blank text).
	/// </summary>
	public int addTextWnd(int y, int x, int c, string[] sa)
	{
		int v = 0;
		for (int i = 0; i < sa.Length; i++)
		{
			int l = new J_String(sa[i]).getBytes().Length * 6;
			if (l > v) v = l;
		}
		int n = TUWnd2.add(y, x, (sa.Length * 13 + 4) | 0x2000, (v + 6) | 0x2000, c);
		for (int i = 0; i < sa.Length; i++)
		{
			TUWnd2.addText(n, (i * 13 + 2) | 0x2000, 0x2002, 0xFFFFFF, -1, new J_String(sa[i]));
		}
		return n;
	}

	/// <summary>
	/// n texts of blank width l characters.
	/// </summary>
	public string[] blankRows(int n, int l)
	{
		string[] sa = new string[n];
		for (int i = 0; i < n; i++)
		{
			sa[i] = new string(' ', l);
		}
		return sa;
	}

	/// <summary>
	/// Creates every window. m_iWndBG comes first so that it is window 0, the id that means "no
	/// window" to createChoiceWnd. Positions without 0x2000 are 480ths of the screen.
	/// </summary>
	public void createWnd()
	{
		int i;
		m_iWndBG = TUWnd2.add(0, 0, -1, -1, -1);
		// title and the settings of a new game
		m_iWndTitleBG = TUWnd2.add(0, 0, -1, -1, 0x204080);
		m_iWndTitleMenu = addCmdWnd(330, 200, new string[] { "はじめから", "つづきから", "終了" });
		m_iWndTitleHajime = addCmdWnd(350, 240, new string[] { "ノーマル", "シナリオ", "平地" });
		// the setup menu at the left, the windows it opens beside it, the second menu's below that
		m_iWndTitleChoDiaUnit = addCmdWnd(120, 200, new string[] { "ダイヤ単位  5分", "ダイヤ単位 10分", "ダイヤ単位 15分", "ダイヤ単位 30分" });
		m_iWndTitleChoMeshSize = addCmdWnd(120, 200, new string[] { "メッシュ  50m", "メッシュ 100m", "メッシュ 200m" });
		m_iWndTitleChoMapSize = addCmdWnd(120, 200, new string[] { "256×256", "256×512", "512×512", "512×1024", "1024×1024" });
		m_iWndTitleChoTaxPro = addCmdWnd(290, 200, new string[] { "固定資産税 あり", "固定資産税 なし" });
		m_iWndTitleChoTaxCor = addCmdWnd(290, 200, new string[] { "法人税 あり", "法人税 なし" });
		m_iWndTitleChoKuriKes = addCmdWnd(290, 200, new string[] { "繰越欠損 あり", "繰越欠損 なし" });
		m_iWndTitleChoTimeScale = addCmdWnd(120, 200, new string[] { "時間 1", "時間 2", "時間 3", "時間 4", "時間 5", "時間 6" });
		m_iWndTitleSonotaA = addCmdWnd(120, 40, new string[] { "開始", "ダイヤ単位", "メッシュ", "地図の大きさ", "時間", "その他" });
		m_iWndTitleSonotaB = addCmdWnd(120, 200, new string[] { "固定資産税", "法人税", "繰越欠損", "ログイン" });
		m_iWndTitleLogin = addCmdWnd(290, 200, new string[] { "ID   " + new string(' ', 14), "PASS " + new string(' ', 14) });
		// the rows of the values startScenario sets: 10 minutes, 100 m, 256x512; time scale 3
		TUWnd2.m_ia2Pos[m_iWndTitleChoDiaUnit] = 1;
		TUWnd2.m_ia2Pos[m_iWndTitleChoMeshSize] = 1;
		TUWnd2.m_ia2Pos[m_iWndTitleChoMapSize] = 1;
		TUWnd2.m_ia2Pos[m_iWndTitleChoTimeScale] = 2;
		// the command menus of the game
		m_iWndCmd = addCmdWnd(24, 4, new string[] { "線路", "駅", "列車", "信号", "土地", "建物", "道路", "機能", "情報" });
		m_iWndCRail = addCmdWnd(24, 60, new string[] { "地上", "高架", "地下", "撤去", "速度変更" });
		m_iWndCRSecchi = addCmdWnd(24, 120, new string[] { "線路", "盛土", "切通し" });
		m_iWndCRKouka = addCmdWnd(24, 120, new string[] { "上り", "水平", "下り" });
		m_iWndCRKFusetsu = addCmdWnd(24, 120, new string[] { "下り", "水平", "上り" });
		m_iWndCTrain = addCmdWnd(24, 60, new string[] { "購入", "売却", "一覧", "運転" });
		m_iWndCStation = addCmdWnd(24, 60, new string[] { "駅舎", "地下駅", "ホーム", "操車場", "駅名", "駅舎撤去", "ホーム撤去" });
		m_iWndCSignal = addCmdWnd(24, 60, new string[] { "設置", "撤去" });
		m_iWndCProp = addCmdWnd(24, 60, new string[] { "購入", "売却" });
		m_iWndCPBuild = addCmdWnd(24, 60, new string[] { "住宅", "事務所", "撤去" });
		m_iWndCRoad = addCmdWnd(24, 60, new string[] { "建設", "撤去" });
		m_iWndCFunc = addCmdWnd(24, 60, new string[] { "ロード", "セーブ", "表示", "決算期間", "画面", "文字", "グリッド", "カーソル", "その他" });
		m_iWndCInfo = addCmdWnd(24, 60, new string[] { "財務", "資産", "収益", "決算" });
		m_iWndCFCLoad = addCmdWnd(24, 120, new string[] { "ロード", "地図の合成", "駅(CSV)", "線路(DXF)" });
		m_iWndCFCSave = addCmdWnd(24, 120, new string[] { "セーブ" });
		m_iWndCFCPut = addCmdWnd(24, 120, new string[] { "駅名", "待ち客数", "列車番号", "日時", "速度別の線路色", "列車別の線路色" });
		m_iWndCFCBalance = addCmdWnd(24, 120, new string[] { "日", "月", "期" });
		m_iWndCFCScreen = addCmdWnd(24, 120, new string[] { "路線図", "地図", "クォータービュー", "クォータービュー(光源)", "3D" });
		m_iWndCFCFont = addCmdWnd(24, 120, new string[] { "標準", "小", "極小" });
		m_iWndCFCGrid = addCmdWnd(24, 120, new string[] { "グリッド なし", "グリッド あり", "線路グリッド" });
		m_iWndCFCCursor = addCmdWnd(24, 120, new string[] { "座標 表示", "座標 なし" });
		m_iWndCFCEtc = addCmdWnd(24, 120, new string[] { "地形", "初期化", "乗車率", "下絵", "地図の大きさ" });
		m_iWndCFCGround = addCmdWnd(24, 180, new string[] { "BMP", "XML" });
		m_iWndCFCInit = addCmdWnd(24, 180, new string[] { "はい", "いいえ" });
		m_iWndCFCRRate = addCmdWnd(24, 180, new string[] { "表示しない", "表示する" });
		m_iWndCFCSketch = addCmdWnd(24, 180, new string[] { "なし", "BMP", "線路(XML)", "水涯線(XML)" });
		m_iWndCFCBMP = addCmdWnd(24, 240, new string[] { "8bit", "16bit" });
		m_iWndCFCB8 = addPairWnd(24, 8, 24, new string[] { "BMP", "                            " });
		m_iWndCFCB16 = addPairWnd(24, 8, 24, new string[] { "BMP", "                            " });
		m_iWndCFCCSV = addPairWnd(24, 8, 24, new string[] { "CSV", "                            " });
		m_iWndCFCDXF = addPairWnd(24, 8, 24, new string[] { "DXF", "                            " });
		m_iWndCFCMapSize = addCmdWnd(24, 240, new string[] { "256×256", "256×512", "512×512", "512×1024", "1024×1024" });
		m_iWndCFCMapExt = addCmdWnd(24, 240, new string[] { "上へ拡張", "右へ拡張" });
		m_iWndCFCXML = addPairWnd(24, 8, 24, new string[] { "XML", "                            " });
		// finance
		m_iWndAssets = addPairWnd(24, 66, 90, new string[] { "列車          ", "             ", "駅            ", "             ", "土地          ", "             ", "設備          ", "             ", "合計          ", "             " });
		m_iWndIncome = addPairWnd(24, 66, 90, new string[] { "売上          ", "             ", "費用          ", "             ", "利益          ", "             ", "自己資本比率  ", "             " });
		m_iWndAccount = addPairWnd(24, 66, 90, new string[] { "売上高        ", "             ", "費用          ", "             ", "営業利益      ", "             ", "税金          ", "             ", "当期利益      ", "             " });
		m_iWndSystem = addTextWnd(200, 160, 0x000000, new string[] { "終了しますか？" });
		// the rail's speed between the arrows that lower (text 0) and raise (text 1) it
		m_iWndRailTyp = TUWnd2.add(24, 240, (13 + 4) | 0x2000, 80 | 0x2000, 0);
		TUWnd2.m_iaF[m_iWndRailTyp] = 0xFFFFFF;
		TUWnd2.addText(m_iWndRailTyp, 2 | 0x2000, 2 | 0x2000, 0xFFFFFF, 0, new J_String("◀"));
		TUWnd2.addText(m_iWndRailTyp, 2 | 0x2000, 64 | 0x2000, 0xFFFFFF, 0, new J_String("▶"));
		TUWnd2.addText(m_iWndRailTyp, 2 | 0x2000, 16 | 0x2000, 0xFFFFFF, -1, new J_String("速度    "));
		m_iWndDate = addTextWnd(0, 0, -1, blankRows(1, 9));
		m_iWndFund = addPairWnd(400, 0, 116, new string[] { "資金               ", "             ", "資産               ", "             ", "前日利益           ", "             ", "本日利益           ", "             ", "本日収益           ", "             ", "本日費用           ", "             " });
		m_iWndTime = addTextWnd(0, 84 | 0x2000, -1, blankRows(1, 10));
		m_iWndMsg = addTextWnd(40, 0, 0x000000, blankRows(1, 34));
		m_iWndCoordinateM = addTextWnd(0, 0, -1, blankRows(1, 12));
		m_iWndCoordinateR = addTextWnd(0, 0, -1, blankRows(1, 20));
		// timetables (dia) of points and platforms
		m_iWndPointCmd = addCmdWnd(24, 4, new string[] { "ダイヤ設定", "分岐切替", "コピー", "貼り付け" });
		m_iWndBunkiDia = addCmdWnd(24, 4, new string[] { "直進", "分岐" });
		m_iWndFormCmd = addCmdWnd(24, 4, new string[] { "ダイヤ設定", "ホーム情報", "コピー", "貼り付け" });
		m_iWndFormDia = addCmdWnd(24, 4, new string[] { "通過", "停車", "始発" });
		m_iWndFormState = addTextWnd(24, 150, 0x000000, blankRows(3, 20));
		m_iWndFormAssets = addPairWnd(24, 150, 30, new string[] { "価値", "             " });
		m_iWndForm_p = addTextWnd(60, 120, 0x000000, blankRows(2, 24));
		// stations
		m_iWndStationName = addTextWnd(24, 4, 0x000000, blankRows(1, 18));
		m_iWndStationInfoA = addTextWnd(78, 4, 0x000000, blankRows(3, 14));
		m_iWndStationInfoB = addTextWnd(24, 262, 0x000000, blankRows(1, 12));
		m_iWndStationNameS = addTextWnd(160, 4, 0x000000, blankRows(1, 18));
		m_iWndStationCmd = addCmdWnd(210, 4, new string[] { "駅名変更", "待ち客", "ホーム" });
		m_iWndStationWait = addTextWnd(78, 210, 0x000000, blankRows(8, 18));
		m_iWndStationState = addTextWnd(78, 210, 0x000000, blankRows(4, 18));
		m_iWndStation_p = addTextWnd(110, 4, 0x000000, blankRows(2, 24));
		// trains, travelers and cars
		m_iWndTrainCmd = addCmdWnd(24, 4, new string[] { "追従", "乗客", "売却" });
		m_iWndTrainPrm = addPairWnd(24, 120, 30, new string[] { "名前", "                ", "速度", "          ", "乗客", "          ", "収入", "             " });
		m_iWndTravelerCmd = addCmdWnd(24, 4, new string[] { "追従" });
		m_iWndTravelerPrm = addTextWnd(76, 4, 0x000000, blankRows(7, 24));
		m_iWndCarCmd = addCmdWnd(24, 4, new string[] { "追従" });
		m_iWndCarPrm = addTextWnd(76, 4, 0x000000, blankRows(8, 24));
		m_iWndTrainStateC = addTextWnd(0, 0, -1, blankRows(1, 18));
		m_iWndDriveStateA = addPairWnd(24, 120, 72, new string[] { "速度", "          ", "制限", "          " });
		m_iWndTrainPassenger = addTextWnd(60, 120, 0x000000, blankRows(8, 24));
		m_iWndDiaM = TUWnd2.add(240, 0, -1, -1, 0x000020);
		m_iWndDiaTime = addTextWnd(220, 4, 0x000000, new string[] { "     ", " ", "     " });
		m_iWndCost = addPairWnd(380, 0, 116, new string[] { "費用               ", "             " });
		// yes and no side by side (checkYesNoKey moves between them with left and right)
		m_iWndYesNo = TUWnd2.add(264, 200, (13 + 4) | 0x2000, 84 | 0x2000, 0);
		TUWnd2.m_iaF[m_iWndYesNo] = 0xFFFFFF;
		TUWnd2.addText(m_iWndYesNo, 2 | 0x2000, 8 | 0x2000, 0xFFFFFF, 0, new J_String("はい"));
		TUWnd2.addText(m_iWndYesNo, 2 | 0x2000, 42 | 0x2000, 0xFFFFFF, 0, new J_String("いいえ"));
		// buying a train: rows 0-3 cars and R, G, B with their arrows at columns 4 and 7, rows 4
		// and 5 decide and cancel; 6 is the colour sample and 11 the price (13 half-width characters).
		m_iWndBuyTrainPrm = TUWnd2.add(120, 120, (6 * 13 + 4) | 0x2000, (4 * 12 + 2 + 13 * 6 + 2) | 0x2000, 0);
		TUWnd2.m_iaF[m_iWndBuyTrainPrm] = 0xFFFFFF;
		string[] sa = { "両数", "赤", "緑", "青", "決定", "取消" };
		for (i = 0; i < 6; i++)
		{
			TUWnd2.addText(m_iWndBuyTrainPrm, (i * 13 + 2) | 0x2000, 0x2002, 0xFFFFFF, 0, new J_String(sa[i]));
		}
		TUWnd2.addText(m_iWndBuyTrainPrm, (4 * 13 + 2) | 0x2000, (4 * 12 + 2) | 0x2000, 0xFFFFFF, -1, new J_String("■■■■"));
		for (i = 0; i < 4; i++)
		{
			TUWnd2.addText(m_iWndBuyTrainPrm, (i * 13 + 2) | 0x2000, (5 * 12 + 2) | 0x2000, 0xFFFFFF, -1, new J_String("  "));
		}
		TUWnd2.addText(m_iWndBuyTrainPrm, (5 * 13 + 2) | 0x2000, (4 * 12 + 2) | 0x2000, 0xFFFFFF, -1, new J_String("             "));
		for (i = 0; i < 4; i++)
		{
			TUWnd2.addText(m_iWndBuyTrainPrm, (i * 13 + 2) | 0x2000, (4 * 12 + 2) | 0x2000, 0xFFFFFF, -1, new J_String("◀"));
			TUWnd2.addText(m_iWndBuyTrainPrm, (i * 13 + 2) | 0x2000, (7 * 12 + 2) | 0x2000, 0xFFFFFF, -1, new J_String("▶"));
		}
	}

	/// <summary>
	/// The per-frame dispatcher: n is the ms since the last frame (-1: no new key scan, as when a
	/// button of the function bar injects a key) and f the game ticks due. It runs the quit
	/// confirmation or the state the game is in, ages the mouse buttons, asks for a paint when
	/// something changed, and returns the delay to the next tick in ms.
	/// </summary>
	public int wm_timer_main(int n, int f)
	{
		if (n >= 0)
		{
			scanKey(n);
		}
		if (m_bCSystem != 0)
		{
			int r = checkYesNoKey(0, 0);
			if (r == 1)
			{
				terminate();
			}
			else if (r != 0)
			{
				m_bCSystem = 0;
				m_bRepaint = 1;
			}
		}
		else if (m_iState == 2)
		{
			execTitle();
		}
		else if (m_iState == 18)
		{
			execSetup();
		}
		else if (m_iState == 19)
		{
			// the run-up of a scenario: createScenario returns after each step for its progress
			createScenario();
			J_String s = null;
			IntToJString(ref s, -m_iIdx * 100 / 32, 3, (sbyte)' ');
			putMsg(new J_String("シナリオ作成中 " + s._toString() + "%"), 3000);
			m_bRepaint = 1;
		}
		else if (m_iState == 20)
		{
			startGame_main3();
			m_bCursorM = 1;
			m_iMsgWait = 0;
			m_bRepaint = 1;
		}
		else if (m_iState == 21)
		{
			execPlay(n < 0 ? 0 : n, f, n >= 0);
		}
		// Text from the IME that the open window did not take is dropped (the paint waits while
		// m_b2IME is set).
		if (m_b2IME == 3)
		{
			m_b2IME = 0;
			m_bRepaint = 1;
		}
		if (n >= 0)
		{
			// A button held counts its ms (1 on the press); a release (-1) lasts one frame.
			if (TUBase.m_iMouseL > 0) TUBase.m_iMouseL += n; else TUBase.m_iMouseL = 0;
			if (TUBase.m_iMouseR > 0) TUBase.m_iMouseR += n; else TUBase.m_iMouseR = 0;
			if (TUBase.m_iMouseM > 0) TUBase.m_iMouseM += n; else TUBase.m_iMouseM = 0;
		}
		if (m_bRepaint != 0)
		{
			prePaint();
		}
		m_bWM_TIMER = 0;
		return getNextWait() / 3 + 1;
	}

	/// <summary>
	/// State 2, the title: the title menu and the window opened from it (m_vWnd). The start window
	/// begins a new game (startScenario, state 18) with the setup menu; つづきから goes on from the
	/// save (state 20).
	/// </summary>
	public void execTitle()
	{
		int w = m_vWnd.last();
		int r = checkWndKey(w);
		if (r == 0)
		{
			return;
		}
		if (w == m_iWndTitleMenu)
		{
			if (r == 1)
			{
				startCmdWnd(m_iWndTitleHajime);
			}
			else if (r == 2)
			{
				if (loadGameSTK5K8() != 0)
				{
					endCmdWnd();
				}
				else
				{
					putMsg(new J_String("セーブデータがありません"), 3000);
				}
			}
			else if (r == 3)
			{
				wm_destroy();
			}
		}
		else if (w == m_iWndTitleHajime)
		{
			if (r < 0)
			{
				endCmdWnd();
			}
			else
			{
				// The title windows close: startScenario ends the start window's highlight itself,
				// and option 2 (a flat map) is read later from the window's position.
				m_vWnd.pop();
				endCmdWnd();
				startScenario(r == 2 ? 1 : 0);
				TUWnd2.startCmd(m_iWndTitleSonotaA, 0);
			}
		}
	}

	/// <summary>
	/// State 18, the setup of a new game: the setup menu (m_iWndTitleSonotaA, under the windows
	/// opened from it) starts the game or opens a setting's window; その他 opens the second menu
	/// (taxes, carry-over, login). A setting's window keeps the chosen row, which is the setting;
	/// Esc closes a window unchanged, and in the setup menu goes back to the start window.
	/// </summary>
	public void execSetup()
	{
		int w = m_vWnd.m_v.Count == 0 ? m_iWndTitleSonotaA : m_vWnd.last();
		if (w == m_iWndTitleLogin && m_b2IME == 3)
		{
			setLogin(TUWnd2.m_ia2Pos[w]);
		}
		int r = checkWndKey(w);
		if (r == 0)
		{
			return;
		}
		if (w == m_iWndTitleSonotaA)
		{
			if (r < 0)
			{
				TUWnd2.endCmd(w);
				m_iState = 2;
				startCmdWnd(m_iWndTitleMenu);
				startCmdWnd(m_iWndTitleHajime);
			}
			else if (r == 1 && m_sba[6] != 0 && TrainSpec.size() == 0)
			{
				// a scenario's run-up buys a train (createScenarioMap), as the train purchase does
				putMsg(new J_String("購入できる列車がありません"), 3000);
			}
			else if (r == 1)
			{
				TUWnd2.endCmd(w);
				startGame();
			}
			else if (r == 6)
			{
				startCmdWnd(m_iWndTitleSonotaB);
			}
			else
			{
				startChoWnd(new int[] { m_iWndTitleChoDiaUnit, m_iWndTitleChoMeshSize, m_iWndTitleChoMapSize, m_iWndTitleChoTimeScale }[r - 2]);
			}
		}
		else if (w == m_iWndTitleSonotaB)
		{
			if (r < 0)
			{
				endCmdWnd();
			}
			else if (r == 4)
			{
				setLogin(-1);
				startCmdWnd(m_iWndTitleLogin);
			}
			else
			{
				startChoWnd(new int[] { m_iWndTitleChoTaxPro, m_iWndTitleChoTaxCor, m_iWndTitleChoKuriKes }[r - 1]);
			}
		}
		else if (w == m_iWndTitleLogin)
		{
			if (r < 0)
			{
				endCmdWnd();
			}
			else
			{
				// wm_timer opens the IME (imeOn) with this text once the key is released.
				m_sIME.op_Assign(toString(r == 1 ? LoginID : LoginPass));
				m_b2IME = 1;
			}
		}
		else
		{
			if (r < 0)
			{
				TUWnd2.endCmd(w);
				TUWnd2.m_ia2Pos[w] = m_iChoPos;
				m_vWnd.pop();
			}
			else
			{
				endCmdWnd();
			}
		}
	}

	/// <summary>The row of the setting's window when it opened (Esc puts it back).</summary>
	public int m_iChoPos;

	/// <summary>The dia units, mesh sizes and map sizes (y, x) of the setting windows' rows.</summary>
	public static readonly int[] s_iaDiaUnit = { 5, 10, 15, 30 };
	public static readonly int[] s_iaMeshSize = { 50, 100, 200 };
	public static readonly int[] s_iaMapSize = { 256, 256, 256, 512, 512, 512, 512, 1024, 1024, 1024 };

	public void startChoWnd(int w)
	{
		m_iChoPos = TUWnd2.m_ia2Pos[w];
		startCmdWnd(w);
	}

	/// <summary>
	/// 開始: the settings of the windows' rows (time scale, mesh, map, dia unit, in the order their
	/// setters read each other), then the new world (startGame_main1: createMap, funds) and its
	/// tables (startGame_main2: state 19 for a scenario's run-up, else 20).
	/// </summary>
	public void startGame()
	{
		int p = TUWnd2.m_ia2Pos[m_iWndTitleChoMapSize];
		m_sba[17] = (sbyte)(TUWnd2.m_ia2Pos[m_iWndTitleChoTimeScale] + 1);
		setMeshSize(s_iaMeshSize[TUWnd2.m_ia2Pos[m_iWndTitleChoMeshSize]]);
		setMapSize(s_iaMapSize[p * 2], s_iaMapSize[p * 2 + 1]);
		setDiaUnit(s_iaDiaUnit[TUWnd2.m_ia2Pos[m_iWndTitleChoDiaUnit]]);
		startGame_main1();
		startGame_main2();
	}

	/// <summary>
	/// The login window: the text the IME gave (m_sIME) becomes the ID (row 0) or the password
	/// (row 1), kept with saveStat; then (and with i = -1, on opening) the rows show them, the
	/// password as '*'.
	/// </summary>
	public void setLogin(int i)
	{
		if (i >= 0)
		{
			sbyte[] a = i == 0 ? LoginID : LoginPass;
			sbyte[] b = m_sIME.getBytes();
			int n = 0;
			for (; n < a.Length - 1 && n < b.Length && b[n] != 0; n++)
			{
				a[n] = b[n];
			}
			for (; n < a.Length; n++)
			{
				a[n] = 0;
			}
			saveStat();
			m_b2IME = 0;
		}
		TUWnd.setString(m_iWndTitleLogin, 0, new J_String("ID   " + toString(LoginID)._toString().PadRight(14)));
		TUWnd.setString(m_iWndTitleLogin, 1, new J_String("PASS " + new string('*', m_strlen(LoginPass)).PadRight(14)));
		m_bRepaint = 1;
	}

	/// <summary>
	/// State 21, a frame of play of ms milliseconds and f frames of game time: the world goes on
	/// (callNextFrame), then the window that has the keys: the train menu, a train's, platform's
	/// or junction's window, the command menu (execCmd), the choice window and the station's,
	/// traveler's or car's info, or else the map's cursor, where a click on something there opens
	/// the choice window, Enter or another click the command menu and a cancel the overview. A
	/// click on the function bar (b: a frame of the host) runs its key; the F-keys work in every
	/// window (the overview's cursor, checkCursorKeyS, reads them itself).
	/// </summary>
	public void execPlay(int ms, int f, bool b)
	{
		int k;
		if (f > 0)
		{
			callNextFrame(f);
		}
		if (b && isMouseClickL() != 0 && getFuncAreaIndex() >= 0)
		{
			clickFuncArea();
		}
		if (m_bCTrain != 0)
		{
			execCTrain(ms);
		}
		else if (m_bTrainCmd != 0)
		{
			execTrainCmd();
		}
		else if (m_bFormCmd != 0)
		{
			execFormCmd();
		}
		else if (m_bBunkiCmd != 0)
		{
			execBunkiCmd();
		}
		else if (m_bCmd != 0)
		{
			execCmd();
		}
		else if (m_bWndChoice != 0)
		{
			execChoice();
		}
		else if (m_bStation != 0)
		{
			execStation();
		}
		else if (m_bTravelerCmd != 0 || m_bCarCmd != 0)
		{
			execTravelerCmd();
		}
		else if (m_bPutMap != 0)
		{
			if (checkCursorKeyS(ms) != 0)
			{
				m_bPutMap = 0;
				m_bRepaint = 1;
			}
			return;
		}
		else if ((k = checkCursorKeyM(ms)) < 0)
		{
			// a cancel on the map opens the overview (putMapS) until a key of checkCursorKeyS closes it
			m_bPutMap = 1;
			m_bRepaint = 1;
		}
		else if (k == 1)
		{
			if (isMouseClickL() == 0 || openChoiceWnd(m_swa[4], m_swa[5], m_sdwa[13], m_sdwa[14]) == 0)
			{
				m_bCmd = 1;
				startCmdWnd(m_iWndCmd);
			}
			m_bMouseClick = 1;
		}
		checkFunctionKey(ms);
	}

	/// <summary>
	/// Paints the screen of the state: the title background (with the setup menu in state 18 and
	/// the progress of a scenario's run-up in 19), or in the game the map of the view, its cursor,
	/// the date, time and fund windows and the train windows; then the open windows, the message,
	/// the quit confirmation and the function bar.
	/// </summary>
	public void execPaint_main()
	{
		if (m_iState >= 21)
		{
			// the overview (putMapS, with its own frame of the view; flat, so its colours go to the
			// Graphics even after a 3D frame), or the view of m_sba[5] (putMap: route map, tile map,
			// 3D) and its cursor
			if (m_bPutMap != 0)
			{
				TUW_Text.s_bGL = false;
				putMapS(g_g);
			}
			else
			{
				putMap(g_g);
				if (m_bCursorR != 0) putCursorR(g_g); else if (m_bCursorM != 0) putCursorM();
			}
			if (m_bPutDateTime != 0)
			{
				TUWnd2.put(m_iWndDate);
				TUWnd2.put(m_iWndTime);
			}
			if ((m_sba[4] & 3) != 0)
			{
				renewWndFundY();
				TUWnd2.put(m_iWndFund);
			}
			putCTrain();
			putInfoWnd();
		}
		else
		{
			TUWnd2.put(m_iWndTitleBG);
			if (m_iState == 18)
			{
				TUWnd2.put(m_iWndTitleSonotaA);
			}
		}
		for (int i = 0; i < m_vWnd.m_v.Count; i++)
		{
			TUWnd2.put(m_vWnd.m_v[i]);
		}
		if (m_bYesNo != 0 && m_bCSystem == 0)
		{
			TUWnd2.put(m_iWndYesNo);
		}
		if (m_iMsgWait > 0)
		{
			TUWnd2.put(m_iWndMsg);
		}
		if (m_bCSystem != 0)
		{
			TUWnd2.put(m_iWndSystem);
			TUWnd2.put(m_iWndYesNo);
		}
		if (m_iState >= 21 && isPutFunc() != 0)
		{
			// the bar is getFuncHeight() high, two lines of the tiny font
			setFontTiny();
			TUBtnMgr.put();
			setFontStandard();
		}
	}

	/// <summary>
	/// The quit confirmation (numpad '+'): the first call asks "終了しますか？" with yes/no and
	/// returns 0; yes ends the program (wm_timer_main). A second '+' while it is asked answers yes
	/// (returns 1).
	/// </summary>
	public byte wm_destroy()
	{
		if (m_bCSystem != 0)
		{
			return 1;
		}
		m_bCSystem = 1;
		startWndYesNo();
		m_bRepaint = 1;
		return 0;
	}

	/// <summary>
	/// Text entry (wm_timer, m_b2IME 2): there is no IME here, so TUBase.imeOn shows an edit box
	/// over the window holding s; Enter hands its text to DJCanvas.callbackIME, and so to
	/// processIMEEvent (m_sIME, m_b2IME 3).
	/// </summary>
	public void imeOn(J_String s, int f, int m)
	{
		TUBase.imeOn(TULib.toPointerChar(s._toString()), null, DJCanvas.callbackIME);
	}

	/// <summary>Game frames (at m_sba[22] per second) as thirds of a ms.</summary>
	public long getTMSFrame(int f)
	{
		return (long)f * 3000 / m_sba[22];
	}

	/// <summary>Game frames as ticks of 1/60 s.</summary>
	public int getCountFrame(int f)
	{
		return f * 60 / m_sba[22];
	}
}
