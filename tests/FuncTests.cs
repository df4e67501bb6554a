using System;
using System.IO;
using Xunit;
using jp.sytelio.free.stk;

/// <summary>
/// The functions menu's jobs through MainCanvas in a started game: the save and its load, the
/// merge of a saved map, and the station (CSV), rail (DXF) and terrain (XML) imports.
/// </summary>
[Collection("stk")]
public class FuncTests
{
	const int ESC = 1, ENTER = 28, DOWN = 336;

	/// <summary>A new canvas booted to the title, as the program starts.</summary>
	static MainCanvas booted()
	{
		MainCanvas mc = GameHelper.boot(false);
		Assert.Equal(2, mc.m_iState);
		return mc;
	}

	/// <summary>
	/// A new canvas booted to the title, "はじめから" then "平地" (startScenario; the flat map),
	/// and the game started as its setup ends: startGame_main1, 2 and 3 (state 21).
	/// </summary>
	static MainCanvas started()
	{
		MainCanvas mc = booted();
		GameHelper.press(mc, ENTER, DOWN, DOWN, ENTER);
		Assert.Equal(18, mc.m_iState);
		Assert.Equal(2, TUWnd2.m_ia2Pos[mc.m_iWndTitleHajime]);
		// the time scale the setup starts with
		mc.m_sba[17] = 3;
		mc.startGame_main1();
		mc.startGame_main2();
		Assert.Equal(20, mc.m_iState);
		mc.startGame_main3();
		Assert.Equal(21, mc.m_iState);
		return mc;
	}

	static string savePath()
	{
		return nsj.Connector.s_sDataDir + "Storage/" + MainCanvas.SAVE_FILE;
	}

	/// <summary>A C string of s for the calls that take sbyte*.</summary>
	static sbyte[] cp(string s)
	{
		sbyte[] b = new sbyte[s.Length + 1];
		for (int i = 0; i < s.Length; i++) b[i] = (sbyte)s[i];
		return b;
	}

	/// <summary>A rail across the map at row my (metres: cells of m_swa[6]) and a station at its start.</summary>
	static void build(MainCanvas mc, int my)
	{
		int ms = mc.m_swa[MainCanvas.MAG];
		int y = my * ms + ms / 2;
		mc.constructRail(0, 9, (int)Map.getZ_RYX(y, 20 * ms), y, 20 * ms, (int)Map.getZ_RYX(y, 60 * ms), y, 60 * ms);
		Assert.True(mc.constructStation(0, my + 1, 21, 0) >= 0);
	}

	static int railAt(int fy, int fx, int ty, int tx)
	{
		for (int i = 0; i < Rail.size(); i++)
		{
			if (Rail.isValid(i) != 0 && Rail.m_iFY[i] == fy && Rail.m_iFX[i] == fx && Rail.m_iTY[i] == ty && Rail.m_iTX[i] == tx) return i;
		}
		return -1;
	}

	/// <summary>A frame of the command menu as the play state runs it (execCmd), a key held or not.</summary>
	static void frame(MainCanvas mc, int k)
	{
		if (k != 0) Activity.m_sbaKey[k] = 1;
		mc.scanKey(16);
		mc.execCmd();
		if (k != 0) Activity.m_sbaKey[k] = 0;
		mc.scanKey(16);
		mc.execCmd();
	}

	/// <summary>
	/// The command menu opened as the play state opens it, then the given row (from 0) of each
	/// window in turn, by the cursor keys and Enter.
	/// </summary>
	static void menu(MainCanvas mc, params int[] rows)
	{
		if (mc.m_bCmd == 0)
		{
			mc.m_bCmd = 1;
			mc.startCmdWnd(mc.m_iWndCmd);
		}
		foreach (int r in rows)
		{
			int w = mc.m_vWnd.last();
			while (TUWnd2.m_ia2Pos[w] != r) frame(mc, DOWN);
			frame(mc, ENTER);
		}
	}

	[Fact]
	public void SavedFromTheMenuAndLoadedFromTheTitlePlayGoesOn()
	{
		MainCanvas mc = started();
		build(mc, 44);
		mc.setFund(7654321L);
		// the clock running at the lowest speed (as F2 sets it)
		mc.m_sba[3] = 1;
		long date = mc.m_la[0];
		int rails = Rail.size();
		File.Delete(savePath());
		try
		{
			// 機能 → セーブ → セーブ, and yes
			menu(mc, 7, 1, 0);
			Assert.Equal(1, mc.m_bYesNo);
			frame(mc, ENTER);
			Assert.True(File.Exists(savePath()));
			Assert.Equal(mc.m_iWndCFunc, mc.m_vWnd.last());
			// Esc back to the command menu
			frame(mc, ESC);
			Assert.Equal(0, mc.m_bCFunc);
			Assert.Equal(mc.m_iWndCmd, mc.m_vWnd.last());

			// the game goes on and changes after the save
			mc.setFund(1L);
			build(mc, 84);
			Assert.True(Rail.size() > rails);

			// the program started again: the title's つづきから
			mc = booted();
			GameHelper.press(mc, DOWN, ENTER);
			// play begins (state 20, then 21 on the next frame) as after a new game's setup
			Assert.Equal(21, mc.m_iState);
			Assert.Empty(mc.m_vWnd.m_v);
			Assert.Equal(7654321L, mc.m_la[TUDef.MAT_FUND]);
			Assert.Equal(date, mc.m_la[0]);
			Assert.Equal(rails, Rail.size());
			Assert.True(StBuild.searchIndex(45, 21) >= 0);
			Assert.True(StBuild.searchIndex(85, 21) < 0);
			// and time runs on from the saved date, at the saved speed
			Assert.Equal(1, mc.m_sba[3]);
			mc.callNextFrame(600);
			Assert.True(mc.m_la[0] > date);
		}
		finally
		{
			File.Delete(savePath());
		}
	}

	[Fact]
	public void LoadFromTheMenuWithoutASaveKeepsTheGame()
	{
		MainCanvas mc = started();
		File.Delete(savePath());
		mc.setFund(99L);
		// 機能 → ロード → ロード, and yes
		menu(mc, 7, 0, 0);
		frame(mc, ENTER);
		Assert.Equal(21, mc.m_iState);
		Assert.Equal(99L, mc.m_la[TUDef.MAT_FUND]);
		Assert.Equal("セーブデータがありません", new string(TUW_Text.m_ca[TUWnd.getText(mc.m_iWndMsg, 0)]).Trim());
		Assert.Equal(mc.m_iWndCFCLoad, mc.m_vWnd.last());
	}

	[Fact]
	public void AnImportWhoseFileCannotBeReadSaysSoAndTheGameGoesOn()
	{
		MainCanvas mc = started();
		int st = StBuild.size();
		// 機能 → ロード, then yes to 駅(CSV) for a file the dialog gave that is gone
		menu(mc, 7, 0);
		mc.m_sCSV.op_Assign(Path.Combine(Path.GetTempPath(), "stk_none_" + Guid.NewGuid().ToString("N") + ".csv"));
		mc.execCFuncYes(mc.m_iWndCFCLoad, 3);
		Assert.Equal("読み込めません", new string(TUW_Text.m_ca[TUWnd.getText(mc.m_iWndMsg, 0)]).Trim());
		Assert.Equal(st, StBuild.size());
		Assert.Equal(21, mc.m_iState);
		Assert.Equal(0, mc.m_bCFCLoad);
		Assert.Equal(mc.m_iWndCFunc, mc.m_vWnd.last());
	}

	[Fact]
	public void DisplayOptionsChosenInTheirWindowsChangeWhatTheyName()
	{
		MainCanvas mc = started();
		int h = mc.getFontSize();
		// 機能 → 文字 → 小: the game's text in the small font
		menu(mc, 7, 5, 1);
		Assert.Equal(1, mc.m_sba[16]);
		Assert.Same(mc.m_fontS, mc.getDJFont());
		Assert.True(mc.getFontSize() < h);
		Assert.Equal(mc.m_iWndCFunc, mc.m_vWnd.last());
		// 表示 → 駅名: the station names off, and on again; the window stays open
		int v = mc.m_sba[9];
		menu(mc, 2, 0);
		Assert.Equal(v != 0 ? 0 : 1, mc.m_sba[9]);
		frame(mc, ENTER);
		Assert.Equal(v, mc.m_sba[9]);
		Assert.Equal(mc.m_iWndCFCPut, mc.m_vWnd.last());
	}

	[Fact]
	public void MapSizeFromTheMenuGrowsTheMapAndNeverShrinksIt()
	{
		MainCanvas mc = started();
		build(mc, 34);
		int my = mc.m_swa[0], mx = mc.m_swa[1];
		Assert.Equal(256, my);
		Assert.Equal(512, mx);
		// その他 → 地図の大きさ → 256×256: refused
		menu(mc, 7, 8, 4, 0);
		Assert.Equal(0, mc.m_bYesNo);
		Assert.Equal(mx, mc.m_swa[1]);
		// 1024×1024, and yes
		menu(mc, 4);
		Assert.Equal(1, mc.m_bYesNo);
		frame(mc, ENTER);
		Assert.Equal(1024, mc.m_swa[0]);
		Assert.Equal(1024, MapBase.m_mx);
		Assert.True(StBuild.searchIndex(35, 21) >= 0);
		Assert.NotEmpty(Station.searchStIndex_myx(35, 21));
		Assert.Equal(mc.m_iWndCFCEtc, mc.m_vWnd.last());
	}

	[Fact]
	public void SaveThenLoadInANewGameRestoresTheWorld()
	{
		MainCanvas mc = started();
		build(mc, 40);
		// a train of two cars (the spec behind plugin flag 64, as a test's own call loads it)
		GameHelper.loadSpec(mc);
		Assert.Equal(1, mc.buyTrain_main(0, 2, 0));
		short[] trains = (short[])Train.m_n.Clone();
		sbyte[] cars = Train.getAry_rc();
		sbyte[] names = (sbyte[])Station.m_sName.Clone();
		mc.setFund(1234567L);
		mc.m_la[0] += 5184000L * 3 + 777;
		long date = mc.m_la[0];
		sbyte[] typ = (sbyte[])Map.m_aTyp.Clone();
		short[] slv = (short[])Map.m_aSLv.Clone();
		int rails = Rail.size(), stations = StBuild.size();
		int ms = mc.m_swa[MainCanvas.MAG];
		mc.saveGameSTK5K8();
		Assert.True(File.Exists(savePath()));

		// a new game of another size
		mc = started();
		mc.setMapSize(256, 256);
		mc.startGame_main1();
		Assert.Equal(-1, railAt(40 * ms + ms / 2, 20 * ms, 40 * ms + ms / 2, 60 * ms));

		// the new game's own date is days from the saved one; loading charges no day between
		mc.putDT();
		Assert.Equal(1, mc.loadGameSTK5K8());
		Assert.Equal(1, mc.m_bLoad);
		Assert.Equal(20, mc.m_iState);
		mc.startGame_main3();
		Assert.Equal(21, mc.m_iState);
		Assert.Equal(512, mc.m_swa[1]);
		Assert.Equal(512, MapBase.m_mx);
		Assert.Equal(typ, Map.m_aTyp);
		Assert.Equal(slv, Map.m_aSLv);
		Assert.Equal(rails, Rail.size());
		Assert.True(railAt(40 * ms + ms / 2, 20 * ms, 40 * ms + ms / 2, 60 * ms) >= 0);
		Assert.Equal(stations, StBuild.size());
		Assert.True(StBuild.searchIndex(41, 21) >= 0);
		Assert.Equal(trains, Train.m_n);
		Assert.Equal(cars, Train.getAry_rc());
		Assert.Equal(names, Station.m_sName);
		Assert.Equal(1234567L, mc.m_la[TUDef.MAT_FUND]);
		Assert.Equal(date, mc.m_la[0]);
		// Sub reads the loaded clock
		Assert.Same(mc.m_la, Sub.s_la);
		File.Delete(savePath());
	}

	[Fact]
	public void LoadOfAMissingOrDamagedSaveIsRefusedAndTheGameGoesOn()
	{
		MainCanvas mc = started();
		build(mc, 30);
		mc.saveGameSTK5K8();
		byte[] good = File.ReadAllBytes(savePath());
		mc.setFund(42L);
		int rails = Rail.size();
		long date = mc.m_la[0];
		try
		{
			File.Delete(savePath());
			Assert.Equal(0, mc.loadGameSTK5K8());
			// cut short
			byte[] half = new byte[good.Length / 2];
			Array.Copy(good, half, half.Length);
			File.WriteAllBytes(savePath(), half);
			Assert.Equal(0, mc.loadGameSTK5K8());
			// not a save at all
			File.WriteAllText(savePath(), "this is no save\n");
			Assert.Equal(0, mc.loadGameSTK5K8());
			Assert.Equal(42L, mc.m_la[TUDef.MAT_FUND]);
			Assert.Equal(rails, Rail.size());
			Assert.Equal(date, mc.m_la[0]);
			Assert.Equal(21, mc.m_iState);
		}
		finally
		{
			File.Delete(savePath());
		}
	}

	[Fact]
	public unsafe void MergeOfASavedMapAddsItToTheRight()
	{
		MainCanvas mc = started();
		build(mc, 60);
		mc.saveGameSTK5K8();
		int ms = mc.m_swa[MainCanvas.MAG];

		mc = started();
		int rails = Rail.size(), mx = mc.m_swa[1];
		fixed (sbyte* p = cp(savePath()))
		{
			mc.mergeMap(0, p);
		}
		File.Delete(savePath());
		Assert.Equal(mx * 2, mc.m_swa[1]);
		Assert.Equal(mx * 2, MapBase.m_mx);
		Assert.True(Rail.size() > rails);
		// the saved rail, moved by the old width
		Assert.True(StBuild.searchIndex(61, 21 + mx) >= 0);
		// the tables built from the saved ones are rebuilt as after a load: the merged station is
		// found on its cell
		mc.loadGameProcess();
		Assert.NotEmpty(Station.searchStIndex_myx(61, 21 + mx));
		Assert.True(railAt(60 * ms + ms / 2, (20 + mx) * ms, 60 * ms + ms / 2, (60 + mx) * ms) >= 0);
	}

	[Fact]
	public void ExtendingTheMapKeepsWhatIsOnIt()
	{
		MainCanvas mc = started();
		build(mc, 20);
		int my = mc.m_swa[0], mx = mc.m_swa[1], ms = mc.m_swa[MainCanvas.MAG];
		sbyte t = (sbyte)MapBase.getTyp(21, 21);
		int h = Map.getSLv(10, 10);
		// heights on the old right and top edges stay
		Map.setSLv(10, mx, 200);
		Map.setSLv(my, 10, 300);
		// "右へ拡張": 256 more columns
		mc.extendMap(0, 256);
		Assert.Equal(200, Map.getSLv(10, mx));
		Assert.Equal(mx + 256, mc.m_swa[1]);
		Assert.Equal(mx + 256, Sub.s_iMX);
		Assert.Equal(my, mc.m_swa[0]);
		Assert.Equal(t, MapBase.getTyp(21, 21));
		Assert.Equal(h, Map.getSLv(10, 10));
		Assert.Equal(Sub.m_iBY * Sub.m_iBX, Block.size());
		Assert.True(railAt(20 * ms + ms / 2, 20 * ms, 20 * ms + ms / 2, 60 * ms) >= 0);
		// "上へ拡張"
		mc.extendMap(256, 0);
		Assert.Equal(my + 256, mc.m_swa[0]);
		Assert.Equal(my + 256, MapBase.m_my);
		Assert.Equal(300, Map.getSLv(my, 10));
	}

	[Fact]
	public unsafe void ImportsReadStationsRailAndTerrain()
	{
		MainCanvas mc = started();
		int ms = mc.m_swa[MainCanvas.MAG];
		string dir = Path.Combine(Path.GetTempPath(), "stk_func_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		try
		{
			// CSV: y,x in metres; a line of one number is skipped
			string csv = Path.Combine(dir, "st.csv");
			File.WriteAllText(csv, (50 * ms + 10) + "," + (100 * ms + 10) + "\r\n12\r\n\r\n" + (60 * ms) + "," + (100 * ms) + "\r\n");
			int st = StBuild.size();
			fixed (sbyte* p = cp(csv)) mc.loadStation(p);
			Assert.True(StBuild.searchIndex(50, 100) >= 0);
			Assert.True(StBuild.searchIndex(60, 100) >= 0);
			Assert.Equal(st + 2, StBuild.size());

			// DXF: LINE entities; one with a coordinate that is no number is skipped
			string dxf = Path.Combine(dir, "rail.dxf");
			int y = 70 * ms + ms / 2;
			File.WriteAllText(dxf, "  0\nSECTION\n  2\nENTITIES\n  0\nLINE\n  8\n0\n 10\n" + (20 * ms) + ".0\n 20\n" + y + ".0\n 30\n0.0\n 11\n" + (50 * ms) + ".0\n 21\n" + y + ".0\n 31\n0.0\n"
				+ "  0\nLINE\n 10\nabc\n 20\n" + (y + 10 * ms) + "\n 11\n" + (50 * ms) + "\n 21\n" + (y + 10 * ms) + "\n  0\nENDSEC\n  0\nEOF\n");
			int rails = Rail.size();
			fixed (sbyte* p = cp(dxf)) mc.loadRail(p);
			Assert.True(railAt(y, 20 * ms, y, 50 * ms) >= 0);
			Assert.Equal(rails + 1, Rail.size());

			// XML: a 3x2 grid from the north-west corner; a height that is no number is left
			string xml = Path.Combine(dir, "dem.xml");
			int keep = Map.getSLv(0, 1);
			File.WriteAllText(xml, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<Dataset>\n<gml:GridEnvelope>\n<gml:low>0 0</gml:low>\n<gml:high>2 1</gml:high>\n</gml:GridEnvelope>\n"
				+ "<gml:DataBlock>\n<gml:tupleList>\n地表面,10.0\n地表面,20.4\n地表面,30.00\n地表面,-5.0\n地表面,xx\n地表面,60.0\n</gml:tupleList>\n</gml:DataBlock>\n</Dataset>\n", System.Text.Encoding.UTF8);
			fixed (sbyte* p = cp(xml)) mc.loadTopogr(p, 0);
			Assert.Equal(10, Map.getSLv(1, 0));
			Assert.Equal(20, Map.getSLv(1, 1));
			Assert.Equal(30, Map.getSLv(1, 2));
			Assert.Equal(-5, Map.getSLv(0, 0));
			Assert.Equal(keep, Map.getSLv(0, 1));
			Assert.Equal(60, Map.getSLv(0, 2));
			// renewMap: a tile with a corner at or below sea level is shore
			Assert.Equal(3, MapBase.getTyp(0, 0));

			// BMP heightmap (loadBMP8): 2x2, 24 bits, the bottom row white and the top black;
			// the bottom row is the map's first
			string bmp = Path.Combine(dir, "h.bmp");
			byte[] b = new byte[54 + 16];
			b[0] = (byte)'B'; b[1] = (byte)'M'; b[2] = (byte)b.Length; b[10] = 54; b[14] = 40; b[18] = 2; b[22] = 2; b[26] = 1; b[28] = 24;
			for (int i = 0; i < 6; i++) b[54 + i] = 255;
			File.WriteAllBytes(bmp, b);
			fixed (sbyte* p = cp(bmp)) mc.loadBMP8(p);
			Assert.Equal((short)(int)(nstu.TUJLib.BT709_RGBtoY(0xFFFFFF) * 2560.0 - 1280.0), Map.getSLv(0, 1));
			Assert.Equal(-1280, Map.getSLv(1, 1));
			// loadBMP16 spans the whole short range: white is the highest point
			fixed (sbyte* p = cp(bmp)) mc.loadBMP16(p);
			Assert.Equal(32767, Map.getSLv(0, 1));
			Assert.Equal(-32768, Map.getSLv(1, 1));

			// a missing file throws as the other file readers do
			fixed (sbyte* p = cp(Path.Combine(dir, "none.csv")))
			{
				sbyte* q = p;
				Assert.ThrowsAny<nsj.IOException>(() => mc.loadStation(q));
			}
		}
		finally
		{
			Directory.Delete(dir, true);
		}
	}

	[Fact]
	public unsafe void TheReturnThatOpensTheFileDialogIsUpAfterIt()
	{
		MainCanvas mc = started();
		System.Windows.Forms.Form w = new System.Windows.Forms.Form();
		w.Show();
		HWND__* h = Activity.s_hWnd;
		Activity.s_hWnd = (HWND__*)w.Handle.ToPointer();
		// the dialog is cancelled as soon as it shows; the Return's release went to it
		System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
		t.Interval = 300;
		System.Collections.Generic.List<System.Windows.Forms.Form> l = new System.Collections.Generic.List<System.Windows.Forms.Form>();
		foreach (System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms) l.Add(f);
		t.Tick += (s, e) => { foreach (System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms) if (!l.Contains(f)) { f.Close(); break; } };
		t.Start();
		Activity.m_sbaKey[ENTER] = 1;
		Assert.Equal(0, mc.chooseFile(new nsj.String(), 0, "CSV", "*.csv"));
		t.Stop();
		w.Close();
		Activity.s_hWnd = h;
		Assert.Equal(0, Activity.m_sbaKey[ENTER]);
	}
}
