using Xunit;
using jp.sytelio.free.stk;

/// <summary>
/// The command menu and construction through MainCanvas in a started game: keys (and clicks) go
/// in through the play state's frame (wm_timer_main), which opens the menu on Enter on the map
/// and passes the keys to execCmd while it is open. Rail, stations and platforms, signals, land, buildings and roads are
/// built through the menu and the yes/no before money is spent, and refused without the funds or
/// on a site that does not allow them.
/// </summary>
[Collection("stk")]
public class CmdTests
{
	const int ESC = 1, ENTER = 28, STAR = 55, HASH = 74, DOWN = 336, RIGHT = 333;
	/// <summary>A row and two points along it, on the map's rail grid (map units).</summary>
	const int Y = 12850, X0 = 10050, X1 = 20050;

	/// <summary>A new game on the flat map (the start window's third choice), in play.</summary>
	static MainCanvas play()
	{
		// the text drawing of the previews goes where the first paint sets it
		MainCanvas mc = GameHelper.play(true);
		// Enter on the map opens the command menu
		press(mc, ENTER);
		Assert.Equal(1, mc.m_bCmd);
		Assert.Equal(mc.m_iWndCmd, mc.m_vWnd.last());
		return mc;
	}

	/// <summary>A frame of the play state (wm_timer_main: the keys scanned, execPlay), no game time.</summary>
	static void frame(MainCanvas mc)
	{
		mc.wm_timer_main(16, 0);
	}

	/// <summary>Holds a key for one frame and releases it for the next.</summary>
	static void press(MainCanvas mc, params int[] keys)
	{
		foreach (int k in keys)
		{
			Activity.m_sbaKey[k] = 1;
			frame(mc);
			Activity.m_sbaKey[k] = 0;
			frame(mc);
		}
	}

	/// <summary>Chooses the given row of each menu in turn, by the cursor keys and Enter.</summary>
	static void choose(MainCanvas mc, params int[] rows)
	{
		foreach (int r in rows)
		{
			int w = mc.m_vWnd.last();
			for (int i = 0; TUWnd2.m_ia2Pos[w] != r; i++)
			{
				Assert.True(i < 16, "the menu does not move");
				press(mc, DOWN);
			}
			press(mc, ENTER);
		}
	}

	/// <summary>The rail cursor at (y, x) and Enter.</summary>
	static void at(MainCanvas mc, int y, int x)
	{
		mc.m_sdwa[13] = y;
		mc.m_sdwa[14] = x;
		press(mc, ENTER);
	}

	/// <summary>The mesh cursor at (my, mx) and Enter.</summary>
	static void atM(MainCanvas mc, int my, int mx)
	{
		mc.m_swa[4] = (short)my;
		mc.m_swa[5] = (short)mx;
		press(mc, ENTER);
	}

	/// <summary>A left click at the pointer's position (down in one frame, up in the next).</summary>
	static void click(MainCanvas mc, int y, int x)
	{
		nstu.TUBase.m_iMouseY = y;
		nstu.TUBase.m_iMouseX = x;
		nstu.TUBase.m_iMouseL = 1;
		mc.wm_LButtonDown();
		mc.wm_MouseMove();
		frame(mc);
		nstu.TUBase.m_iMouseL = -1;
		frame(mc);
		nstu.TUBase.m_iMouseL = 0;
	}

	/// <summary>A click on text i of window w.</summary>
	static void clickText(MainCanvas mc, int w, int i)
	{
		int h = TUWnd.getText(w, i);
		click(mc, TUWnd.m_iaY[w] + TUW_Text.m_iaY[h] + 1, TUWnd.m_iaX[w] + TUW_Text.m_iaX[h] + 1);
	}

	static long fund(MainCanvas mc)
	{
		return mc.m_la[TUDef.MAT_FUND];
	}

	[Fact]
	public void RailIsLaidThroughTheMenuAndItsConfirmationForItsCost()
	{
		MainCanvas mc = play();
		// the train menu, opened and closed, leaves its last command in m_iCmdNow
		choose(mc, 2);
		Assert.Equal(1, mc.m_bCTrain);
		press(mc, ESC);
		Assert.Equal(0, mc.m_bCTrain);
		mc.m_iCmdNow = MainCanvas.CMD_BUY_TRAIN;
		// 線路 > 地上 > 線路
		choose(mc, 0, 0, 0);
		Assert.Equal(MainCanvas.CMD_RAIL, mc.m_iCmdNow);
		Assert.Equal(1, mc.m_bCursorR);
		Assert.Equal(1, mc.m_bRailTyp);
		Assert.Equal(9, mc.m_iRailSpd);
		int n = Rail.size();
		at(mc, Y, X0);
		Assert.Equal(Y, mc.m_iFY);
		Assert.Equal(X0, mc.m_iFX);
		long f = fund(mc);
		at(mc, Y, X1);
		Assert.Equal(1, mc.m_bYesNo);
		long cost = mc.m_sqwCost;
		Assert.True(cost > 0);
		Assert.Equal(f, fund(mc));
		press(mc, ENTER);
		Assert.Equal(0, mc.m_bYesNo);
		// the rail's own cost, and the land under it at no more than the price the preview showed
		Assert.InRange(f - fund(mc), mc.getRailCost(0, 0, X1 - X0, 9) + 1, cost);
		int[] ra = Rail.getAll_RYX(Y, (X0 + X1) / 2);
		Assert.Single(ra);
		Assert.Equal(9, Rail.getSpd(ra[0]));
		Assert.True(Rail.size() > n);
		// laying goes on from the end just laid; Esc drops it
		Assert.Equal(X1, mc.m_iFX);
		press(mc, ESC);
		Assert.Equal(-1, mc.m_iFY);
		// a branch from the middle of the rail, at a shallow angle, sets a junction there
		int z = Rail.getZ(ra[0], Y, 15050);
		Assert.True(Bunki.searchIndex(z, Y, 15050) < 0);
		at(mc, Y, 15050);
		at(mc, Y + 1000, 18050);
		press(mc, ENTER);
		Assert.True(Bunki.searchIndex(z, Y, 15050) >= 0);
		press(mc, ESC, ESC);
		Assert.Equal(0, mc.m_iCmdNow);
		Assert.Equal(0, mc.m_bCursorR);
		Assert.Equal(mc.m_iWndCRSecchi, mc.m_vWnd.last());
		press(mc, ESC, ESC, ESC);
		Assert.Equal(0, mc.m_bCmd);
		Assert.DoesNotContain(mc.m_iWndCmd, mc.m_vWnd.m_v);
	}

	[Fact]
	public void NoAtTheConfirmationSpendsNothingAndTheMouseWorksTheMenuAndTheMap()
	{
		MainCanvas mc = play();
		clickText(mc, mc.m_iWndCmd, 0);
		Assert.Equal(mc.m_iWndCRail, mc.m_vWnd.last());
		clickText(mc, mc.m_iWndCRail, 0);
		clickText(mc, mc.m_iWndCRSecchi, 0);
		Assert.Equal(MainCanvas.CMD_RAIL, mc.m_iCmdNow);
		// a click on the map sets the start at the point under the pointer
		// (in the tile map, centred near the point)
		mc.to2D();
		mc.m_sdwa[15] = Y + 200;
		mc.m_sdwa[16] = X0 + 300;
		click(mc, mc.getPYfromRY(Y), mc.getSXfromRX(X0));
		Assert.Equal(Y, mc.m_iFY);
		Assert.Equal(X0, mc.m_iFX);
		long f = fund(mc);
		int n = Rail.size();
		at(mc, Y, X1);
		Assert.Equal(1, mc.m_bYesNo);
		press(mc, RIGHT, ENTER);
		Assert.Equal(0, mc.m_bYesNo);
		Assert.Equal(f, fund(mc));
		Assert.Equal(n, Rail.size());
		Assert.Equal(X0, mc.m_iFX);
	}

	[Fact]
	public void ElevatedRailClimbsItsSpeedIsChangedAndItIsRemoved()
	{
		MainCanvas mc = play();
		// 線路 > 高架 > 上り
		choose(mc, 0, 1, 0);
		Assert.Equal(MainCanvas.CMD_KOUKA, mc.m_iCmdNow);
		at(mc, Y, X0);
		at(mc, Y, X1);
		press(mc, ENTER);
		int[] ra = Rail.getAll_RYX(Y, (X0 + X1) / 2);
		Assert.Single(ra);
		Assert.Equal(1, Rail.isElevated(ra[0]));
		Assert.True(Rail.getZ(ra[0], Y, X1) > Map.getZ_RYX(Y, X1));
		press(mc, ESC, ESC, ESC);
		// 速度変更: '#' raises the speed; the rectangle over the rail, its cost asked and paid
		choose(mc, 4);
		Assert.Equal(MainCanvas.CMD_RAIL_SPD, mc.m_iCmdNow);
		press(mc, HASH);
		Assert.Equal(10, mc.m_iRailSpd);
		at(mc, Y - 100, X0);
		long f = fund(mc);
		at(mc, Y + 100, X1);
		Assert.Equal(1, mc.m_bYesNo);
		long cost = mc.getRailCost(Rail.length_cm(ra[0]), 10);
		press(mc, ENTER);
		Assert.Equal(10, Rail.getSpd(ra[0]));
		Assert.Equal(f - cost, fund(mc));
		press(mc, ESC);
		// 撤去: the meshes around the rail, 20 a rail
		choose(mc, 3);
		Assert.Equal(MainCanvas.CMD_REMOVE_RAIL, mc.m_iCmdNow);
		Assert.Equal(0, mc.m_bCursorR);
		atM(mc, Y / 100 - 1, X0 / 100);
		f = fund(mc);
		// the cost shown as the cursor moves (after the paint's preview, putCursorM) is the cost charged
		mc.m_swa[4] = (short)(Y / 100 + 1);
		mc.m_swa[5] = (short)(X1 / 100);
		mc.selectRegion(mc.m_iFY, mc.m_iFX, mc.m_swa[4], mc.m_swa[5], -10);
		frame(mc);
		string shown = new string(TUW_Text.m_ca[TUWnd.getText(mc.m_iWndCost, 1)]);
		atM(mc, Y / 100 + 1, X1 / 100);
		Assert.Equal(1, mc.m_bYesNo);
		press(mc, ENTER);
		Assert.Equal(0, Rail.isValid(ra[0]));
		Assert.Empty(Rail.getAll_RYX(Y, (X0 + X1) / 2));
		Assert.True(fund(mc) < f);
		Assert.Equal(mc.LongToFundString(f - fund(mc), 13), shown);
	}

	[Fact]
	public void StationAndPlatformAreBuiltNamedAndRemoved()
	{
		MainCanvas mc = play();
		mc.addRail(0, 9, Y, X0, Y, X1);
		int sn = Station.size();
		// 駅 > 駅舎, beside the rail
		choose(mc, 1, 0);
		Assert.Equal(MainCanvas.CMD_STATION, mc.m_iCmdNow);
		long f = fund(mc);
		atM(mc, Y / 100 + 1, 120);
		Assert.Equal(1, mc.m_bYesNo);
		press(mc, ENTER);
		Assert.True(Station.size() > sn);
		int[] st = Station.searchStIndex_myx(Y / 100 + 1, 120);
		Assert.Single(st);
		Assert.Equal(f - StBuild.getCost(0) - mc.getLandValue_myx(Y / 100 + 1, 120), fund(mc));
		press(mc, ESC);
		// ホーム, from one point of the rail to another
		choose(mc, 2);
		at(mc, Y, 11050);
		Assert.Equal(MainCanvas.CMD_FORM + 1, mc.m_iCmdNow);
		f = fund(mc);
		at(mc, Y, 16050);
		Assert.Equal(1, mc.m_bYesNo);
		// the cost shown is the cost charged
		long cost = mc.m_sqwCost;
		press(mc, ENTER);
		Assert.Equal(MainCanvas.CMD_FORM, mc.m_iCmdNow);
		int fo = FoBuild.searchForm_rail(Rail.getAll_RYX(Y, 13050)[0]);
		Assert.True(fo >= 0);
		Assert.Equal(f - cost, fund(mc));
		Assert.Equal(MainCanvas.CS_M_G_BUILD, mc.getMapTyp(Y / 100, 130));
		press(mc, ESC);
		// 駅名: the IME's text names the station
		choose(mc, 4);
		atM(mc, Y / 100 + 1, 120);
		Assert.Equal(1, MainCanvas.m_b2IME);
		MainCanvas.m_sIME.op_Assign("Test");
		MainCanvas.m_b2IME = 3;
		frame(mc);
		Assert.Equal("Test", Station.getName(st[0])._toString());
		press(mc, ESC);
		// ホーム撤去, between the platform's ends (not from an end to a point within it)
		choose(mc, 6);
		at(mc, Y, 11050);
		at(mc, Y, 13050);
		Assert.Equal(0, mc.m_bYesNo);
		at(mc, Y, 16050);
		Assert.Equal(1, mc.m_bYesNo);
		press(mc, ENTER);
		Assert.True(FoBuild.searchForm_rail(Rail.getAll_RYX(Y, 13050)[0]) < 0);
		// the platform's cells are rail land again
		Assert.Equal(7, mc.getMapTyp(Y / 100, 130));
		press(mc, ESC);
		// 駅舎撤去
		choose(mc, 5);
		atM(mc, Y / 100 + 1, 120);
		Assert.Equal(1, mc.m_bYesNo);
		press(mc, ENTER);
		Assert.True(StBuild.searchIndex(Y / 100 + 1, 120) < 0);
	}

	[Fact]
	public void SignalIsPlacedForItsCostAndErased()
	{
		MainCanvas mc = play();
		mc.addRail(0, 9, Y, X0, Y, X1);
		// 信号 > 設置
		choose(mc, 3, 0);
		long f = fund(mc);
		at(mc, Y, 15050);
		Assert.Equal(1, mc.m_bYesNo);
		press(mc, ENTER);
		int z = Rail.getZ(Rail.getAll_RYX(Y, 15050)[0], Y, 15050);
		int a = Antenna.searchIndex(z, Y, 15050);
		Assert.True(a >= 0);
		Assert.Equal(3, Antenna.getType(a));
		Assert.Equal(f - 1000, fund(mc));
		press(mc, ESC);
		// 撤去
		choose(mc, 1);
		at(mc, Y, 15050);
		a = Antenna.searchIndex(z, Y, 15050);
		Assert.True(a < 0 || Antenna.getType(a) != 3);
	}

	[Fact]
	public void LandIsBoughtAndSoldByRegion()
	{
		MainCanvas mc = play();
		// 土地 > 購入: two corners
		choose(mc, 4, 0);
		atM(mc, 50, 50);
		Assert.Equal(50, mc.m_iFY);
		long f = fund(mc);
		atM(mc, 51, 52);
		Assert.Equal(1, mc.m_bYesNo);
		long cost = mc.m_sqwCost;
		Assert.True(cost > 0);
		press(mc, ENTER);
		Assert.Equal(f - cost, fund(mc));
		for (int y = 50; y <= 51; y++)
			for (int x = 50; x <= 52; x++)
				Assert.Equal(2, mc.getMapTyp(y, x));
		press(mc, ESC);
		// 売却: 95% of the value back
		choose(mc, 1);
		atM(mc, 50, 50);
		f = fund(mc);
		// what the sale brings in, shown (negative) as the cursor moves and when asked
		mc.m_swa[4] = 51;
		mc.m_swa[5] = 52;
		mc.selectRegion(mc.m_iFY, mc.m_iFX, mc.m_swa[4], mc.m_swa[5], -2);
		frame(mc);
		string shown = new string(TUW_Text.m_ca[TUWnd.getText(mc.m_iWndCost, 1)]);
		atM(mc, 51, 52);
		Assert.Equal(1, mc.m_bYesNo);
		Assert.Equal(shown, new string(TUW_Text.m_ca[TUWnd.getText(mc.m_iWndCost, 1)]));
		long v = mc.m_sqwCost;
		press(mc, ENTER);
		Assert.Equal(f + v * 95 / 100, fund(mc));
		Assert.Equal(mc.LongToFundString(f - fund(mc), 13), shown);
		Assert.Equal(3, mc.getMapTyp(50, 50));
	}

	[Fact]
	public void RoadIsBuiltAndErasedAlongALine()
	{
		MainCanvas mc = play();
		// 道路 > 建設
		choose(mc, 6, 0);
		atM(mc, 60, 40);
		long f = fund(mc);
		atM(mc, 60, 45);
		Assert.Equal(1, mc.m_bYesNo);
		long cost = mc.m_sqwCost;
		press(mc, ENTER);
		Assert.Equal(f - cost, fund(mc));
		for (int x = 40; x <= 45; x++)
			Assert.NotEqual(0, Map.isRoad(60, x));
		press(mc, ESC);
		// 撤去
		choose(mc, 1);
		atM(mc, 60, 40);
		atM(mc, 60, 45);
		press(mc, ENTER);
		for (int x = 40; x <= 45; x++)
			Assert.Equal(0, Map.isRoad(60, x));
	}

	[Fact]
	public void HouseIsBuiltOnLandAndRemoved()
	{
		MainCanvas mc = play();
		// 建物 > 住宅: the building's cost and the land's price
		choose(mc, 5, 0);
		atM(mc, 70, 70);
		Assert.Equal(1, mc.m_bYesNo);
		long cost = mc.m_sqwCost;
		Assert.Equal(mc.getConstructionCost(28) + mc.getPrice(70, 70), cost);
		long f = fund(mc);
		press(mc, ENTER);
		Assert.Equal(f - cost, fund(mc));
		Assert.Equal(28, mc.getMapTyp(70, 70));
		Assert.NotEqual(0, Building.isOwner(70, 70));
		press(mc, ESC);
		// 撤去: a tenth of the building's cost
		choose(mc, 2);
		f = fund(mc);
		atM(mc, 70, 70);
		Assert.Equal(1, mc.m_bYesNo);
		press(mc, ENTER);
		Assert.Equal(f - mc.getConstructionCost(28) / 10, fund(mc));
		Assert.Equal(3, mc.getMapTyp(70, 70));
	}

	[Fact]
	public void ConstructionIsRefusedWithoutFundsOrOnASiteThatDoesNotAllowIt()
	{
		MainCanvas mc = play();
		mc.addRail(0, 9, Y, X0, Y, X1);
		// without the funds: funds and assets together fall short of the rail's cost
		mc.setFund(-mc.getAssets());
		choose(mc, 0, 0, 0);
		at(mc, Y + 1000, X0);
		int n = Rail.size();
		at(mc, Y + 1000, X1);
		Assert.Equal(0, mc.m_bYesNo);
		Assert.Equal(n, Rail.size());
		Assert.Equal(-mc.getAssets(), mc.m_la[TUDef.MAT_FUND]);
		press(mc, ESC, ESC, ESC, ESC);
		mc.setFund(100000000L);
		// a house on the rail's meshes
		choose(mc, 5, 0);
		atM(mc, Y / 100, 150);
		Assert.Equal(0, mc.m_bYesNo);
		Assert.NotEqual(28, mc.getMapTyp(Y / 100, 150));
		press(mc, ESC, ESC);
		// a platform away from the rail
		choose(mc, 1, 2);
		at(mc, Y + 2000, 11050);
		at(mc, Y + 2000, 16050);
		Assert.Equal(0, mc.m_bYesNo);
		Assert.Equal(-1, mc.m_sqwCost);
	}
}
