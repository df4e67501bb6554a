using Xunit;
using jp.sytelio.free.stk;

/// <summary>
/// MainCanvas's controller from the title to play: the start window and the setup windows by
/// keys and by mouse, Esc going back a window, a scenario's run-up, the login's text entry, and
/// the first frames of play. Each test boots a new canvas as the host does.
/// </summary>
[Collection("stk")]
public class ControllerTests
{
	const int ESC = 1, ENTER = 28, UP = 328, DOWN = 336, RIGHT = 333;

	/// <summary>A new canvas, the host's first screen, ticked to the title (state 2).</summary>
	static MainCanvas title()
	{
		MainCanvas mc = GameHelper.boot(true);
		Assert.Equal(2, mc.m_iState);
		return mc;
	}

	/// <summary>GameHelper.press of one key, times over.</summary>
	static void press(MainCanvas mc, int scan, int times = 1)
	{
		for (int i = 0; i < times; i++) GameHelper.press(mc, scan);
	}

	/// <summary>
	/// The host's mouse on row i of window w: the pointer moves there (a frame), then a left
	/// press and release there (a frame).
	/// </summary>
	static void click(MainCanvas mc, int w, int i)
	{
		int h = TUWnd.getText(w, i);
		nstu.TUBase.m_iMouseY = TUWnd.m_iaY[w] + TUW_Text.m_iaY[h] + TUW_Text.m_iaW[h] / 2;
		nstu.TUBase.m_iMouseX = TUWnd.m_iaX[w] + TUW_Text.m_iaX[h] + TUW_Text.m_iaV[h] / 2;
		stk5k8a.s_o.wm_MouseMove();
		mc.wm_timer_main(16, 1);
		stk5k8a.s_o.wm_LButtonDown();
		stk5k8a.s_o.wm_LButtonUp();
		mc.wm_timer_main(16, 1);
	}

	/// <summary>Frames until play (state 21), as many as a scenario's run-up takes.</summary>
	static void toPlay(MainCanvas mc)
	{
		for (int i = 0; i < 100 && mc.m_iState < 21; i++)
		{
			mc.wm_timer_main(16, 0);
		}
		Assert.Equal(21, mc.m_iState);
		Assert.Empty(mc.m_vWnd.m_v);
	}

	[Fact]
	public void NewGameThroughTheSetupWindowsByKeysReachesPlayWithTheChosenMap()
	{
		MainCanvas mc = title();
		press(mc, ENTER);
		press(mc, ENTER);
		// startScenario: the setup state, a 256x512 map of 100-unit meshes (the ground tiles
		// that boot allocated take the new mesh size)
		Assert.Equal(18, mc.m_iState);
		Assert.Equal(256, mc.m_swa[0]);
		Assert.Equal(512, mc.m_swa[1]);
		Assert.Equal(100, mc.m_swa[6]);
		Assert.Equal(0, TUWnd2.m_ia2Pos[mc.m_iWndTitleHajime]);
		Assert.Empty(mc.m_vWnd.m_v);
		// the setup menu: メッシュ -> 200 m, 地図の大きさ -> 256x256, ダイヤ単位 -> 15 minutes
		press(mc, DOWN, 2);
		press(mc, ENTER);
		Assert.Equal(mc.m_iWndTitleChoMeshSize, mc.m_vWnd.last());
		press(mc, DOWN);
		press(mc, ENTER);
		Assert.Empty(mc.m_vWnd.m_v);
		press(mc, DOWN);
		press(mc, ENTER);
		press(mc, UP);
		press(mc, ENTER);
		press(mc, UP, 2);
		press(mc, ENTER);
		press(mc, DOWN);
		press(mc, ENTER);
		// up to 開始
		press(mc, UP);
		press(mc, ENTER);
		toPlay(mc);
		Assert.Equal(256, mc.m_swa[0]);
		Assert.Equal(256, mc.m_swa[1]);
		Assert.Equal(200, mc.m_swa[6]);
		Assert.Equal(15, mc.m_sba[24]);
		Assert.Equal(3, mc.m_sba[17]);
		Assert.Equal(256, MapBase.m_my);
		// a normal map has its towns, no station yet, and the funds of its area
		Assert.True(Building.size() > 0);
		Assert.Equal(0, Station.size());
		Assert.Equal(Map.getArea() / 65536L * 1000000L, mc.m_la[TUDef.MAT_FUND]);
		Assert.Equal(1, mc.m_bCursorM);
	}

	[Fact]
	public void FlatMapByMouseClicksHasNoTownsAndTenTimesTheFunds()
	{
		MainCanvas mc = title();
		// the first row is chosen already: one click decides it
		click(mc, mc.m_iWndTitleMenu, 0);
		Assert.Equal(mc.m_iWndTitleHajime, mc.m_vWnd.last());
		click(mc, mc.m_iWndTitleHajime, 2);
		Assert.Equal(18, mc.m_iState);
		Assert.Equal(2, TUWnd2.m_ia2Pos[mc.m_iWndTitleHajime]);
		click(mc, mc.m_iWndTitleSonotaA, 0);
		toPlay(mc);
		Assert.Equal(0, Building.size());
		Assert.Equal(Map.getArea() / 65536L * 10000000L, mc.m_la[TUDef.MAT_FUND]);
	}

	[Fact]
	public void EscGoesBackAWindowAndLeavesTheSettingAsItWas()
	{
		MainCanvas mc = title();
		press(mc, ENTER);
		press(mc, ENTER);
		// ダイヤ単位: the cursor moves to 30 minutes, Esc closes the window unchanged
		press(mc, DOWN);
		press(mc, ENTER);
		press(mc, DOWN, 2);
		Assert.Equal(3, TUWnd2.m_ia2Pos[mc.m_iWndTitleChoDiaUnit]);
		press(mc, ESC);
		Assert.Empty(mc.m_vWnd.m_v);
		Assert.Equal(1, TUWnd2.m_ia2Pos[mc.m_iWndTitleChoDiaUnit]);
		Assert.Equal(18, mc.m_iState);
		// その他 and back
		press(mc, UP, 2);
		press(mc, ENTER);
		Assert.Equal(mc.m_iWndTitleSonotaB, mc.m_vWnd.last());
		press(mc, ESC);
		Assert.Empty(mc.m_vWnd.m_v);
		// Esc in the setup menu is back in the start window, with the title menu beneath
		press(mc, ESC);
		Assert.Equal(2, mc.m_iState);
		Assert.Equal(mc.m_iWndTitleHajime, mc.m_vWnd.last());
		Assert.Equal(2, mc.m_vWnd.m_v.Count);
		press(mc, ENTER);
		Assert.Equal(18, mc.m_iState);
	}

	[Fact]
	public void AScenarioRunsUpDayByDayShowingItsProgress()
	{
		MainCanvas mc = title();
		// the scenario's line gets a train of the first spec, which is behind plugin flag 64
		GameHelper.loadSpec(mc);
		press(mc, ENTER);
		press(mc, DOWN);
		press(mc, ENTER);
		Assert.Equal(1, mc.m_sba[6]);
		press(mc, ENTER);
		Assert.Equal(19, mc.m_iState);
		Assert.True(Rail.size() > 0);
		Assert.Equal(1, Train.size());
		// the first frame of the run-up shows 0%; each one after runs a day of the 32 to the start
		Assert.Equal(0, mc.m_iIdx);
		Assert.Equal(468503998L - 32 * 5184000L, mc.m_la[0]);
		long t = mc.m_la[0];
		mc.wm_timer_main(16, 0);
		Assert.Equal(t + 5184000L, mc.m_la[0]);
		Assert.Equal(19, mc.m_iState);
		Assert.EndsWith("  3%", new string(TUW_Text.m_ca[TUWnd.getText(mc.m_iWndMsg, 0)]));
	}

	[Fact]
	public void TheScenarioTrainStopsAtItsStationsAndItsFaresRaiseTheFunds()
	{
		MainCanvas mc = title();
		GameHelper.loadSpec(mc);
		press(mc, ENTER);
		press(mc, DOWN);
		press(mc, ENTER);
		press(mc, ENTER);
		// placed at the first platform, it runs the line and ends its first-day test run in the run-up
		for (int i = 0; i < 40 && mc.m_iState == 19; i++)
		{
			mc.wm_timer_main(16, 0);
		}
		Assert.Equal(0, Train.isTestRun(0));
		mc.wm_timer_main(16, 0);
		Assert.Equal(21, mc.m_iState);
		long fund = mc.m_la[1];
		for (int i = 0; i < 1000 && mc.m_la[1] <= fund; i++)
		{
			mc.m_iWaitPassenger = 0;
			mc.callNextFrame(900);
		}
		Assert.True(mc.m_la[1] > fund);
	}

	[Fact]
	public void AScenarioWithoutTrainsSaysSoAndStaysInTheSetup()
	{
		MainCanvas mc = title();
		TrainSpec.resize(0);
		press(mc, ENTER);
		press(mc, DOWN);
		press(mc, ENTER);
		press(mc, ENTER);
		Assert.Equal(18, mc.m_iState);
		Assert.True(mc.m_iMsgWait > 0);
		Assert.Equal("購入できる列車がありません", new string(TUW_Text.m_ca[TUWnd.getText(mc.m_iWndMsg, 0)]));
		// the setup menu goes on: Esc is back in the start window
		press(mc, ESC);
		Assert.Equal(2, mc.m_iState);
	}

	[Fact]
	public void AScenarioAtThirtyMinutesFillsTheDepotsFortyEightSlots()
	{
		MainCanvas mc = title();
		GameHelper.loadSpec(mc);
		press(mc, ENTER);
		press(mc, DOWN);
		press(mc, ENTER);
		// ダイヤ単位 -> 30 minutes, then 開始
		press(mc, DOWN);
		press(mc, ENTER);
		press(mc, DOWN, 2);
		press(mc, ENTER);
		press(mc, UP);
		press(mc, ENTER);
		Assert.Equal(19, mc.m_iState);
		Assert.Equal(48, Sub.getDiaCount());
		int d = FoBuild.m_fo[FoBuild.size() - 1] * 48;
		Assert.Equal(33, Form.m_DD[d + 23]);
		Assert.Equal(1, Form.m_DD[d + 47]);
	}

	[Fact]
	public unsafe void LoginTakesTheTextOfTheIMEAndKeepsIt()
	{
		MainCanvas mc = title();
		press(mc, ENTER);
		press(mc, ENTER);
		// その他 -> ログイン -> ID
		press(mc, UP);
		press(mc, ENTER);
		press(mc, UP);
		press(mc, ENTER);
		Assert.Equal(mc.m_iWndTitleLogin, mc.m_vWnd.last());
		press(mc, ENTER);
		Assert.Equal(1, MainCanvas.m_b2IME);
		// the tick of the host opens the text entry once Enter is up (there is no window to put
		// its edit box on here); its text comes back
		void* w = nstu.TUBase.s_hWnd;
		nstu.TUBase.s_hWnd = null;
		mc.wm_timer();
		Assert.Equal(2, MainCanvas.m_b2IME);
		nstu.TUBase.s_hWnd = w;
		sbyte* s = stackalloc sbyte[4];
		s[0] = (sbyte)'a'; s[1] = (sbyte)'b'; s[2] = (sbyte)'c'; s[3] = 0;
		DJCanvas.callbackIME(s);
		mc.wm_timer_main(16, 1);
		Assert.Equal(0, MainCanvas.m_b2IME);
		Assert.Equal("abc", mc.toString(mc.LoginID)._toString());
		Assert.Equal("ID   abc", new string(TUW_Text.m_ca[TUWnd.getText(mc.m_iWndTitleLogin, 0)]).TrimEnd());
		// saveStat: the version byte, then the ID (its length, then each char)
		nsj.DataInputStream dis = mc.openSavedataInput(0);
		Assert.Equal(1, dis.readByte());
		dis.close();
		// Japanese text comes through as typed (the edit box hands it as UTF-8); text that no
		// window takes is dropped, so the paint goes on
		press(mc, ESC);
		byte[] u = System.Text.Encoding.UTF8.GetBytes("東京\0");
		fixed (byte* p = u)
		{
			DJCanvas.callbackIME((sbyte*)p);
		}
		Assert.Equal("東京", MainCanvas.m_sIME._toString());
		Assert.Equal(3, MainCanvas.m_b2IME);
		mc.wm_timer_main(16, 1);
		Assert.Equal(0, MainCanvas.m_b2IME);
	}

	[Fact]
	public void TheNextBootReadsBackTheLoginThatSaveStatKept()
	{
		MainCanvas mc = title();
		mc.Plugin[0] = 64;
		mc.m_sba[20] = 7;
		// the login window's ID, then its password, each kept by saveStat
		MainCanvas.m_sIME.op_Assign(new nsj.String("id"));
		mc.setLogin(0);
		MainCanvas.m_sIME.op_Assign(new nsj.String("pw"));
		mc.setLogin(1);
		mc = title();
		Assert.Equal("id", mc.toString(mc.LoginID)._toString());
		Assert.Equal("pw", mc.toString(mc.LoginPass)._toString());
		Assert.Equal(7, mc.m_sba[20]);
		// the add-on bytes are read past, not applied
		Assert.Equal(0, mc.isPlugin(64));
		mc.setLogin(-1);
		Assert.Equal("ID   id", new string(TUW_Text.m_ca[TUWnd.getText(mc.m_iWndTitleLogin, 0)]).TrimEnd());
	}

	[Fact]
	public void InPlayTheCursorMovesAClickOffersWhatStandsThereAndEnterOpensTheCommandMenu()
	{
		MainCanvas mc = title();
		TUWnd2.m_ia2Pos[mc.m_iWndTitleHajime] = 2;
		press(mc, ENTER, 3);
		toPlay(mc);
		int x = mc.m_swa[5];
		press(mc, RIGHT);
		Assert.Equal(x + 1, mc.m_swa[5]);
		// a station at the cursor: a click on the map (the quarter view picks the cursor's cell)
		// opens the choice window, and Esc closes it
		Assert.True(mc.constructStation(0, mc.m_swa[4], mc.m_swa[5], 0) >= 0);
		click(mc, mc.m_iWndDate, 0);
		Assert.Equal(1, mc.m_bWndChoice);
		Assert.Equal(0, mc.m_bCmd);
		press(mc, ESC);
		Assert.Equal(0, mc.m_bWndChoice);
		press(mc, ENTER);
		Assert.Equal(1, mc.m_bCmd);
		Assert.Equal(mc.m_iWndCmd, mc.m_vWnd.last());
		press(mc, ESC);
		Assert.Equal(0, mc.m_bCmd);
		// where nothing stands a click opens the command menu too
		press(mc, RIGHT);
		click(mc, mc.m_iWndDate, 0);
		Assert.Equal(0, mc.m_bWndChoice);
		Assert.Equal(1, mc.m_bCmd);
	}

	[Fact]
	public void ContinueWithoutASaveStaysOnTheTitleAndSaysSo()
	{
		System.IO.File.Delete(nsj.Connector.s_sDataDir + "Storage/" + MainCanvas.SAVE_FILE);
		MainCanvas mc = title();
		press(mc, DOWN);
		press(mc, ENTER);
		Assert.Equal(2, mc.m_iState);
		Assert.Equal(mc.m_iWndTitleMenu, mc.m_vWnd.last());
		Assert.True(mc.m_iMsgWait > 0);
		Assert.Equal("セーブデータがありません", new string(TUW_Text.m_ca[TUWnd.getText(mc.m_iWndMsg, 0)]));
	}

	/// <summary>
	/// The screens of the start painted through GL (paint -> execPaint_main): the title's
	/// background, the setup menu with a setting's window over it, and play.
	/// </summary>
	[Fact]
	public unsafe void TheTitleTheSetupAndPlayPaint()
	{
		nsj.Connector.s_sResDir = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "res") + "/";
		DratanixGL.get();
		MainCanvas mc = title();
		IApplication._wm_size(DratanixGL.H, DratanixGL.W);
		mc._wm_size(DratanixGL.H, DratanixGL.W);
		mc.wm_size();
		paint(mc);
		Assert.Equal(0x204080, DratanixGL.pixel(2, 2));
		TUWnd2.m_ia2Pos[mc.m_iWndTitleHajime] = 2;
		press(mc, ENTER, 2);
		press(mc, DOWN, 3);
		press(mc, ENTER);
		Assert.Equal(mc.m_iWndTitleChoMapSize, mc.m_vWnd.last());
		paint(mc);
		// the chosen row of the setting's window is drawn white
		int h = TUWnd.getText(mc.m_iWndTitleChoMapSize, 1);
		Assert.Equal(0xFFFFFF, DratanixGL.pixel(TUWnd.m_iaX[mc.m_iWndTitleChoMapSize] + TUW_Text.m_iaX[h] + 1, TUWnd.m_iaY[mc.m_iWndTitleChoMapSize] + TUW_Text.m_iaY[h] + 1));
		press(mc, ESC);
		press(mc, UP, 3);
		press(mc, ENTER);
		toPlay(mc);
		paint(mc);
		Assert.NotEqual(0x204080, DratanixGL.pixel(2, 2));
	}

	[Fact]
	public void CorporateTaxChosenOffInTheSetupBooksNoTaxAtTheYearEnd()
	{
		MainCanvas mc = title();
		click(mc, mc.m_iWndTitleMenu, 0);
		click(mc, mc.m_iWndTitleHajime, 2);
		// その他 -> 法人税 -> なし, back to the setup menu and 開始
		click(mc, mc.m_iWndTitleSonotaA, 5);
		click(mc, mc.m_iWndTitleSonotaB, 1);
		click(mc, mc.m_iWndTitleChoTaxCor, 1);
		Assert.Equal(mc.m_iWndTitleSonotaB, mc.m_vWnd.last());
		press(mc, ESC);
		click(mc, mc.m_iWndTitleSonotaA, 0);
		toPlay(mc);
		// a profit of 100000 in the term is booked whole, with no tax due in May
		mc.addFund(100000, 1, 1);
		for (int i = 0; i < 366 && mc.m_bCStatus == 0; i++)
		{
			mc.nextFrame(5184000, 1);
		}
		Assert.Equal(1, mc.m_bCStatus);
		Assert.Equal(0, mc.m_la[13]);
		Assert.Equal(mc.LongToFundString(100000, 13), new string(TUW_Text.m_ca[TUWnd.getText(mc.m_iWndAccount, 9)]));
	}

	static void paint(MainCanvas mc)
	{
		mc.prePaint();
		mc.paint(Activity.s_gl);
		Assert.Equal(0, mc.m_bPaint);
	}
}
