using Xunit;
using jp.sytelio.free.stk;

/// <summary>
/// Trains and timetables through MainCanvas in a started game: the train menu (buy from the
/// catalogue, place on a platform, list, info, sell), the timetable windows of a platform and a
/// junction, and the purchases and placements the game refuses. Keys go in as the play state
/// passes them (scanKey, then the menu's handler); the list screens get their own ticks.
/// </summary>
[Collection("stk")]
public class TrainUiTests
{
	const int ESC = 1, ENTER = 28, UP = 328, DOWN = 336, LEFT = 331, RIGHT = 333;
	/// <summary>
	/// The rail's row, its ends, and the two platforms along it (map units, 100 to a mesh), each
	/// long enough for two cars of the shipped spec.
	/// </summary>
	const int Y = 12850, X0 = 10050, X1 = 35050, AF = 11050, AT = 16050, BF = 25050, BT = 30050;

	/// <summary>
	/// A new game on the flat map (the start window's third choice), in play, with rail laid
	/// from X0 to X1 and platforms A and B on it.
	/// </summary>
	static MainCanvas play(out int foA, out int foB)
	{
		MainCanvas mc = GameHelper.play();
		mc.addRail(0, 9, Y, X0, Y, X1);
		int fa = mc.constructFoBuild(0, Y, AF, Y, AT);
		int fb = mc.constructFoBuild(0, Y, BF, Y, BT);
		foA = FoBuild.m_fo[fa];
		foB = FoBuild.m_fo[fb];
		Assert.NotEqual(foA, foB);
		// the train menu, as the command menu opens it
		mc.startCmdWnd(mc.m_iWndCTrain);
		mc.m_bCTrain = 1;
		return mc;
	}

	/// <summary>The train spec behind plugin flag 64, as a test's own call loads it.</summary>
	static void loadSpec(MainCanvas mc)
	{
		GameHelper.loadSpec(mc);
		Assert.Equal(1, TrainSpec.size());
	}

	/// <summary>
	/// A train of two cars bought and placed on the platform fo (from f to t on the rail), heading
	/// east, to leave at the platform's next slot.
	/// </summary>
	static int place(MainCanvas mc, int fo, int f, int t)
	{
		loadSpec(mc);
		Form.m_DD[fo * Sub.getDiaCount() + Sub.getDiaIndex() + 1] = 35;
		Assert.Equal(1, mc.buyTrain_main(0, 2, 0));
		int ri = Rail.getAll_RYX(Y, (f + t) / 2)[0];
		Train.haichi(Train.toIndex(0), Rail.getZ(ri, Y, (f + t) / 2), Y, (f + t) / 2, Rail.getVectorY(ri), Rail.getVectorX(ri));
		return Train.toIndex(0);
	}

	/// <summary>
	/// Holds a key for one frame and releases it for the next: a list screen on top gets the
	/// host's ticks, else the play state passes the keys to h.
	/// </summary>
	static void press(MainCanvas mc, int scan, System.Action h)
	{
		Activity.m_sbaKey[scan] = 1;
		frame(mc, h);
		Activity.m_sbaKey[scan] = 0;
		frame(mc, h);
	}

	static void frame(MainCanvas mc, System.Action h)
	{
		if (TUScreen.s_vCurrent != mc)
		{
			stk5k8a.s_o.wm_timer();
		}
		else
		{
			mc.scanKey(16);
			h();
		}
	}

	static void menu(MainCanvas mc, params int[] keys)
	{
		foreach (int k in keys) press(mc, k, () => mc.execCTrain(16));
	}

	/// <summary>
	/// Buy from the train menu: number 000 in the list, the first spec of the catalogue, two cars,
	/// decide.
	/// </summary>
	static void buy(MainCanvas mc)
	{
		menu(mc, ENTER);
		Assert.Same(mc.m_app.m_lvTrainList, TUScreen.s_vCurrent);
		menu(mc, ENTER, ENTER);
		Assert.Equal(1, mc.m_bBuyTrainPrm);
		menu(mc, RIGHT);
		Assert.Equal(" " + (mc.m_iBuyTrainCom + 1), new string(TUW_Text.m_ca[TUWnd.getText(mc.m_iWndBuyTrainPrm, 7)]));
		menu(mc, DOWN, DOWN, DOWN, DOWN, ENTER);
	}

	[Fact]
	public void BoughtTrainIsPlacedOnAPlatformAndLeavesItByItsTimetable()
	{
		int foA, foB;
		MainCanvas mc = play(out foA, out foB);
		loadSpec(mc);
		// Platform A's stop pattern: the slot after this one (a stop, as the day's slots are)
		// made a start, through its window (as the choice window on the map opens it).
		mc.m_iaChoiceWnd = new int[] { 2, foA };
		mc.execChoiceWnd(0);
		int d = Sub.getDiaIndex() + 1;
		foreach (int k in new int[] { ENTER, RIGHT, DOWN, ENTER, ESC, ESC }) press(mc, k, mc.execFormCmd);
		Assert.Equal(35, Form.getDD(foA, d));
		Assert.Equal(0, mc.m_bFormCmd);
		long fund = mc.m_la[1];
		buy(mc);
		int ti = Train.toIndex(0);
		Assert.True(ti >= 0);
		Assert.Equal(1, Train.isNonPlacement(ti));
		Assert.Equal(fund - 2L * TrainSpec.getPrice(0), mc.m_la[1]);
		Assert.Equal(0, mc.m_bBuyTrainPrm);
		// placed on platform A, heading for B
		mc.m_sdwa[13] = Y;
		mc.m_sdwa[14] = (AF + AT) / 2;
		menu(mc, ENTER, ENTER);
		Assert.Equal(0, mc.m_bCursorR);
		Assert.Equal(foA, Train.m_NF[ti]);
		Assert.True(Train.m_SP[ti] < 0);
		mc.m_iTrainIdx = ti;
		// it waits for the start slot, leaves when it ends, and runs for platform B
		for (int i = 0; i < 60 && Train.m_SP[ti] < 0; i++)
		{
			mc.nextFrame(3600, 1);
		}
		Assert.True(Train.m_SP[ti] >= 0);
		Assert.Equal(Sub.getFrame_di(d + 1), Train.getDiaLe(ti, 0) % 5184000);
		for (int i = 0; i < 60 && Train.m_NF[ti] != foB; i++)
		{
			mc.nextFrame(3600, 1);
		}
		Assert.Equal(foB, Train.m_NF[ti]);
		Assert.True(Train.getRX(ti, 0) > AT);
		// the followed train shows the station of the platform it runs into
		for (int i = 0; i < 60 && Train.getRX(ti, 0) < BF; i++)
		{
			mc.nextFrame(600, 1);
		}
		Assert.Equal(1, mc.m_bPutTrainStC);
		Assert.Equal(foB, mc.m_iPutTrainStC);
		Assert.Equal(Station.getName(Form.m_st[foB])._toString(), new string(TUW_Text.m_ca[TUWnd.getText(mc.m_iWndTrainStateC, 0)]));
	}

	[Fact]
	public void TrainAtTheEndOfItsRailTurnsBack()
	{
		int foA, foB;
		MainCanvas mc = play(out foA, out foB);
		// placed on B heading for the end of the rail at X1, where no platform is
		int ti = place(mc, foB, BF, BT);
		for (int i = 0; i < 100 && Train.getRX(ti, 0) > Train.getRX(ti, 1); i++)
		{
			mc.nextFrame(3600, 1);
		}
		// it stopped there and turned back (its front now the west end), and stops at B again
		for (int i = 0; i < 100 && Train.m_SP[ti] >= 0; i++)
		{
			mc.nextFrame(3600, 1);
		}
		Assert.Equal(foB, Train.m_NF[ti]);
		Assert.True(Train.getRX(ti, 0) < BT);
	}

	[Fact]
	public void TrainStopsAtAPlatformOnItsWayAndGoesOn()
	{
		int foA, foB;
		MainCanvas mc = play(out foA, out foB);
		// a third platform between A and B (their slots are stops): placed on A, the train stops
		// there and goes on to B
		int fm = mc.constructFoBuild(0, Y, AT + 2000, Y, BF - 2000);
		int foM = FoBuild.m_fo[fm];
		int ti = place(mc, foA, AF, AT);
		for (int i = 0; i < 100 && (Train.m_NF[ti] != foM || Train.m_SP[ti] >= 0); i++)
		{
			mc.nextFrame(3600, 1);
		}
		Assert.Equal(foM, Train.m_NF[ti]);
		Assert.True(Train.m_SP[ti] < 0);
		for (int i = 0; i < 100 && Train.m_NF[ti] != foB; i++)
		{
			mc.nextFrame(3600, 1);
		}
		Assert.Equal(foB, Train.m_NF[ti]);
	}

	[Fact]
	public void DrivenTrainRunsAtItsLimitBrakesAndGoesBackToItsTimetable()
	{
		int foA, foB;
		MainCanvas mc = play(out foA, out foB);
		int ti = place(mc, foA, AF, AT);
		for (int i = 0; i < 60 && Train.m_SP[ti] < 0; i++)
		{
			mc.nextFrame(3600, 1);
		}
		// 運転: the train list, number 000; the train follows its driver's limit (0 at first)
		menu(mc, DOWN, DOWN, DOWN, ENTER, ENTER);
		Assert.Equal(1, mc.m_bDrive);
		Assert.Equal(ti, mc.m_iTrainIdx);
		Assert.Equal(1, mc.m_iTrainView);
		// up raises the limit, and the train runs up to it
		Activity.m_sbaKey[UP] = 1;
		for (int i = 0; i < 30; i++) mc.wm_timer_main(16, 0);
		Activity.m_sbaKey[UP] = 0;
		int lim = mc.m_iDriveMaxSpeed;
		Assert.True(lim > 0 && lim < Train.getMaxSP_um(ti));
		for (int i = 0; i < 5; i++) mc.wm_timer_main(16, 600);
		Assert.Equal(lim, Train.m_SP[ti]);
		Assert.Equal(lim, mc.m_iDriveSpeed);
		// select held brakes it at its spec's braking, to a stop
		Activity.m_sbaKey[ENTER] = 1;
		mc.wm_timer_main(16, 0);
		mc.wm_timer_main(16, 1);
		Assert.Equal(lim - 4 * Train.getBreaking(ti), Train.m_SP[ti]);
		for (int i = 0; i < 5; i++) mc.wm_timer_main(16, 600);
		Assert.Equal(0, Train.m_SP[ti]);
		Activity.m_sbaKey[ENTER] = 0;
		// Esc ends driving: it runs for B by its timetable
		GameHelper.press(mc, ESC);
		Assert.Equal(0, mc.m_bDrive);
		for (int i = 0; i < 60 && Train.m_NF[ti] != foB; i++)
		{
			mc.nextFrame(3600, 1);
		}
		Assert.Equal(foB, Train.m_NF[ti]);
	}

	[Fact]
	public void TrainListOpensTheInfoAndTheTrainIsSold()
	{
		int foA, foB;
		MainCanvas mc = play(out foA, out foB);
		loadSpec(mc);
		buy(mc);
		int ti = Train.toIndex(0);
		mc.m_sdwa[13] = Y;
		mc.m_sdwa[14] = (BF + BT) / 2;
		menu(mc, ENTER, ENTER);
		int hs = Rail.getHS(Train.getRI(ti, 0) & 0x3FFFFFFF);
		Assert.Equal(ti, Heisoku.m_ti[hs]);
		// the list shows the train where it stands; choosing it opens its info
		menu(mc, DOWN, DOWN, ENTER);
		string row = mc.m_app.m_lvTrainList.m_sa[0];
		Assert.Contains(TrainSpec.getName(0), row);
		Assert.DoesNotContain("未配置", row);
		menu(mc, ENTER);
		Assert.Equal(1, mc.m_bTrainCmd);
		Assert.Equal(ti, mc.m_iTrainIdx);
		Assert.Equal(Train.getName(ti, 16), new string(TUW_Text.m_ca[TUWnd.getText(mc.m_iWndTrainPrm, 1)]).Trim());
		menu(mc, ESC);
		Assert.Equal(0, mc.m_bTrainCmd);
		Assert.Equal(mc.m_iWndCTrain, mc.m_vWnd.last());
		// sold from the menu: 80% of its value paid, its block freed, the number free again
		long fund = mc.m_la[1];
		long vl = Train.getValue(ti, mc.getYM());
		menu(mc, UP, ENTER, ENTER);
		Assert.Equal(1, mc.m_bYesNo);
		menu(mc, ENTER);
		Assert.Equal(1, Train.isNonPurchaseFromNo(0));
		Assert.Equal(fund + vl * 8L / 10L, mc.m_la[1]);
		Assert.Equal(-1, Heisoku.m_ti[hs]);
	}

	[Fact]
	public void JunctionSettingOfTheSlotIsChosenAndSwitchedThroughItsWindow()
	{
		int foA, foB;
		MainCanvas mc = play(out foA, out foB);
		// a branch off the line at X0 + 5000
		mc.addRail(0, 9, Y, X1 - 3000, Y + 3000, X1);
		int bi = -1;
		for (int i = 0; i < Bunki.size(); i++) if (Bunki.m_y[i] == Y && Bunki.m_x[i] == X1 - 3000) bi = i;
		Assert.True(bi >= 0);
		mc.m_iaChoiceWnd = new int[] { 4, bi };
		mc.execChoiceWnd(0);
		int n = bi * Sub.getDiaCount() + Sub.getDiaIndex();
		Assert.Equal(0, Bunki.m_sbaDia[n]);
		press(mc, ENTER, mc.execBunkiCmd);
		Assert.Equal(1, mc.m_bBunkiDia);
		int ay = mc.m_iArrowY, ax = mc.m_iArrowX;
		press(mc, DOWN, mc.execBunkiCmd);
		// the arrow turns to the branch before it is set
		Assert.False(ay == mc.m_iArrowY && ax == mc.m_iArrowX);
		press(mc, ENTER, mc.execBunkiCmd);
		Assert.Equal(1, Bunki.m_sbaDia[n]);
		// the next slot stays as it was; the switch command turns the slot shown back
		Assert.Equal(0, Bunki.m_sbaDia[n + 1]);
		foreach (int k in new int[] { ESC, DOWN, ENTER }) press(mc, k, mc.execBunkiCmd);
		Assert.Equal(0, Bunki.m_sbaDia[n]);
		foreach (int k in new int[] { ESC }) press(mc, k, mc.execBunkiCmd);
		Assert.Equal(0, mc.m_bBunkiCmd);
	}

	[Fact]
	public void PlatformTimetableIsCopiedOntoAnother()
	{
		int foA, foB;
		MainCanvas mc = play(out foA, out foB);
		int c = Sub.getDiaCount();
		Form.m_DD[foA * c + 5] = 35;
		Form.m_DD[foA * c + 6] = 0;
		// copy (the third row) in A's window, paste (the fourth) in B's
		mc.m_iaChoiceWnd = new int[] { 2, foA, 2, foB };
		mc.execChoiceWnd(0);
		foreach (int k in new int[] { DOWN, DOWN, ENTER, ESC }) press(mc, k, mc.execFormCmd);
		mc.execChoiceWnd(1);
		foreach (int k in new int[] { DOWN, DOWN, DOWN, ENTER, ESC }) press(mc, k, mc.execFormCmd);
		Assert.Equal(0, mc.m_bFormCmd);
		for (int d = 0; d < c; d++)
		{
			Assert.Equal(Form.getDD(foA, d), Form.getDD(foB, d));
		}
	}

	[Fact]
	public void WindowOfCarsAndColourHoldsThePriceWithinItsFrame()
	{
		int foA, foB;
		MainCanvas mc = play(out foA, out foB);
		loadSpec(mc);
		menu(mc, ENTER, ENTER, ENTER);
		Assert.Equal(1, mc.m_bBuyTrainPrm);
		int w = mc.m_iWndBuyTrainPrm, h = TUWnd.getText(w, 11);
		Assert.True(TUW_Text.m_iaX[h] + TUW_Text.m_iaV[h] <= TUWnd.m_iaV[w]);
	}

	[Fact]
	public void PurchaseAndPlacementAreRefusedWhenTheGameDoesNotAllowThem()
	{
		int foA, foB;
		MainCanvas mc = play(out foA, out foB);
		// without the plugin flag no spec is loaded, and the catalogue is not opened
		TrainSpec.resize(0);
		mc.loadTrainSpec();
		menu(mc, ENTER, ENTER);
		Assert.Same(mc, TUScreen.s_vCurrent);
		Assert.Equal(0, mc.m_bBuyTrain);
		Assert.Equal(0, mc.m_bBuyTrainPrm);
		// without the funds (cash and assets) the purchase is refused and the window stays
		loadSpec(mc);
		long fund = mc.m_la[1];
		mc.m_la[1] = -mc.getAssets();
		buy(mc);
		Assert.Equal(1, mc.m_bBuyTrainPrm);
		Assert.True(Train.toIndex(0) < 0);
		menu(mc, ESC);
		Assert.Equal(0, mc.m_bBuyTrainPrm);
		// with every train slot taken the purchase fails: nothing is charged and no slot is added
		mc.m_la[1] = fund;
		int max = Train.m_max, n = Train.size();
		Train.m_max = n;
		buy(mc);
		Assert.Equal(fund, mc.m_la[1]);
		Assert.Equal(n, Train.size());
		menu(mc, ESC);
		Train.m_max = max;
		// with them, the train is bought, but not placed on rail away from a platform
		buy(mc);
		int ti = Train.toIndex(0);
		mc.m_sdwa[13] = Y;
		mc.m_sdwa[14] = (AT + BF) / 2;
		menu(mc, ENTER);
		Assert.Equal(1, mc.m_bCursorR);
		Assert.Equal(-1, mc.m_iArrowR);
		Assert.Equal(1, Train.isNonPlacement(ti));
		menu(mc, ESC);
		Assert.Equal(0, mc.m_bCursorR);
		Assert.Equal(1, Train.isNonPlacement(ti));
	}
}
