using Xunit;
using jp.sytelio.free.stk;
using static GameHelper;

/// <summary>
/// The simulation in a started game: the clock and the calendar (nextFrame, putDT), the time
/// control (F1-F3), the finance windows (F7, the fund window, the status and the account of the
/// term) and the information windows of a station.
/// </summary>
[Collection("stk")]
public class SimTests
{
	const int F1 = 59, F2 = 60, F3 = 61, F7 = 65, ENTER = 28;
	/// <summary>Ticks of one game day.</summary>
	const int DAY = 5184000;

	static string text(int wnd, int i)
	{
		return new string(TUW_Text.m_ca[TUWnd.getText(wnd, i)]);
	}

	static void key(MainCanvas mc, int scan)
	{
		Activity.m_sbaKey[scan] = 1;
		mc.scanKey(16);
		mc.checkFunctionKey(16);
		Activity.m_sbaKey[scan] = 0;
		mc.scanKey(16);
	}

	[Fact]
	public void FramesAdvanceTheClockByTheSpeedAndANewDayChargesTheUpkeep()
	{
		MainCanvas mc = play();
		Assert.Equal(3, mc.m_sba[3]);
		long t = mc.m_la[0];
		// speed 3: a frame of 60 ticks is four times as long in game time
		mc.callNextFrame(60);
		Assert.Equal(t + 240, mc.m_la[0]);
		// a station (20 a day) with its building (60 a day); the next midnight charges them
		Assert.True(mc.constructStation(0, 100, 200, 0) >= 0);
		long fund = mc.m_la[1];
		string date = text(mc.m_iWndDate, 0);
		mc.nextFrame(DAY - (int)(mc.m_la[0] % DAY) + 60, 1);
		Assert.Equal(fund - 80, mc.m_la[1]);
		Assert.NotEqual(date, text(mc.m_iWndDate, 0));
		Assert.Equal(80, mc.m_sdwa[6]);
	}

	/// <summary>The rail's row, its ends and the two platforms along it (map units, 100 to a mesh).</summary>
	const int Y = 14850, X0 = 10050, X1 = 35050, AF = 11050, AT = 16050, BF = 25050, BT = 30050;

	/// <summary>
	/// A line: rail along row Y with platforms A and B on it, and a train of two cars of the
	/// shipped spec (behind its plugin flag, as a test's own call sets it) placed on A heading
	/// for B, as the train menu places it, to leave at A's next slot.
	/// </summary>
	static int line(MainCanvas mc, out int foA, out int foB)
	{
		mc.addRail(0, 9, Y, X0, Y, X1);
		int fa = mc.constructFoBuild(0, Y, AF, Y, AT);
		int fb = mc.constructFoBuild(0, Y, BF, Y, BT);
		foA = FoBuild.m_fo[fa];
		foB = FoBuild.m_fo[fb];
		loadSpec(mc);
		Form.m_DD[foA * Sub.getDiaCount() + Sub.getDiaIndex() + 1] = 35;
		Assert.Equal(1, mc.buyTrain_main(0, 2, 0));
		int ti = Train.toIndex(0);
		int ri = Rail.getAll_RYX(Y, (AF + AT) / 2)[0];
		Train.haichi(ti, Rail.getZ(ri, Y, (AF + AT) / 2), Y, (AF + AT) / 2, Rail.getVectorY(ri), Rail.getVectorX(ri));
		return ti;
	}

	[Fact]
	public void TheFramesRunATrainToTheNextPlatformWhereItStopsAndTurnsBackAtTheEnd()
	{
		MainCanvas mc = play();
		int foA, foB;
		int ti = line(mc, out foA, out foB);
		// it leaves A at the start slot and stops at B, its arrival recorded
		for (int i = 0; i < 100 && (Train.m_NF[ti] != foB || Train.m_SP[ti] >= 0); i++)
		{
			mc.callNextFrame(900);
		}
		Assert.Equal(foB, Train.m_NF[ti]);
		Assert.True(Train.m_SP[ti] < 0);
		Assert.True(Train.getRX(ti, 0) > BF && Train.getRX(ti, 0) < BT);
		Assert.Equal(1, Train.m_DiaIdx[ti]);
		// B is the last platform: it runs on to the end of the rail, turns back there and stops at A again
		for (int i = 0; i < 100 && (Train.m_NF[ti] != foA || Train.m_SP[ti] >= 0); i++)
		{
			mc.callNextFrame(900);
		}
		Assert.Equal(foA, Train.m_NF[ti]);
		Assert.True(Train.getRX(ti, 0) > AF && Train.getRX(ti, 0) < AT);
	}

	[Fact]
	public void TravelersFromTheHousesAtAToTheOfficesAtBRideTheTrainAndPayTheirFares()
	{
		MainCanvas mc = play();
		int foA, foB;
		int ti = line(mc, out foA, out foB);
		// the first day of the train records its timetable (its test run)
		for (int i = 0; i < 12000 && Train.isTestRun(ti) != 0; i++)
		{
			mc.callNextFrame(600);
		}
		Assert.Equal(1, Train.isService(ti));
		// houses beside A and offices beside B, too far apart to walk
		for (int k = 0; k < 4; k++)
		{
			mc.constructBuilding(150, 130 + k, 30, -1);
			mc.constructBuilding(150, 270 + k, 42, -1);
		}
		long fund = mc.m_la[1];
		for (int i = 0; i < 400 && (mc.m_la[1] <= fund || Station.m_PTM[Form.m_st[foA]] == 0); i++)
		{
			mc.m_iWaitPassenger = 0;
			mc.callNextFrame(600);
		}
		// they boarded at A, and the fares of their rides paid more than the train's running costs
		Assert.True(Station.m_PTM[Form.m_st[foA]] > 0);
		Assert.True(mc.m_la[1] > fund);
	}

	[Fact]
	public void TripsStartFromTheHousesAndEndAtTheOfficesAndAFullTableStartsNone()
	{
		MainCanvas mc = play();
		// four houses and, two cells away, four offices
		for (int k = 0; k < 4; k++)
		{
			mc.constructBuilding(60, 60 + k, 30, -1);
			mc.constructBuilding(62, 60 + k, 42, -1);
		}
		int max = Traveler.m_max;
		Traveler.m_max = 0;
		mc.m_iWaitPassenger = 0;
		mc.callNextFrame(60);
		Assert.Equal(0, Traveler.count());
		Traveler.m_max = max;
		// the next second of real time they set out, on foot
		mc.m_iWaitPassenger = 0;
		mc.callNextFrame(60);
		Assert.True(Traveler.count() > 0);
		Assert.Equal(0, Car.count());
		// the walk of two cells ends within the game hour; no one new leaves meanwhile
		for (int i = 0; i < 10 && Traveler.count() > 0; i++)
		{
			mc.callNextFrame(6000);
		}
		Assert.Equal(0, Traveler.count());
	}

	[Fact]
	public void StopSlowerAndFasterChangeTheStepWithinItsBounds()
	{
		MainCanvas mc = play();
		key(mc, F1);
		long t = mc.m_la[0];
		mc.callNextFrame(60);
		Assert.Equal(t, mc.m_la[0]);
		// the speed changes while stopped and shows when the time runs again
		key(mc, F3);
		key(mc, F1);
		Assert.Equal(4, mc.m_sba[3]);
		mc.callNextFrame(60);
		Assert.Equal(t + 480, mc.m_la[0]);
		for (int i = 0; i < 30; i++) key(mc, F3);
		Assert.Equal(mc.getMaxSpeed(), mc.m_sba[3]);
		for (int i = 0; i < 30; i++) key(mc, F2);
		Assert.Equal(1, mc.m_sba[3]);
		t = mc.m_la[0];
		mc.callNextFrame(60);
		Assert.Equal(t + 60, mc.m_la[0]);
	}

	[Fact]
	public void F7ShowsTheFundWindowWithTheFiguresOfTheDay()
	{
		MainCanvas mc = play();
		Assert.True(mc.constructStation(0, 110, 210, 0) >= 0);
		mc.nextFrame(DAY - (int)(mc.m_la[0] % DAY) + 60, 1);
		// F7 raises the fund window by two rows at a time (three steps, the fourth hides it), and
		// shows it at once, also while the time stands still
		mc.m_bRepaint = 0;
		key(mc, F7);
		Assert.Equal(1, mc.m_sba[4]);
		Assert.Equal(1, mc.m_bRepaint);
		int y = TUWnd.m_iaY[mc.m_iWndFund];
		key(mc, F7);
		Assert.Equal(y - mc.getFontSize() * 13 / 6, TUWnd.m_iaY[mc.m_iWndFund]);
		Assert.Equal(mc.LongToFundString(mc.m_la[1], 13), text(mc.m_iWndFund, 1));
		Assert.Equal(mc.LongToFundString(mc.getAssets(), 13), text(mc.m_iWndFund, 3));
		// the upkeep charged at midnight is the new day's cost
		Assert.Equal(mc.LongToFundString(0, 13), text(mc.m_iWndFund, 5));
		Assert.Equal(mc.LongToFundString(-80, 13), text(mc.m_iWndFund, 7));
		Assert.Equal(mc.LongToFundString(80, 13), text(mc.m_iWndFund, 11));
		// the monthly view shows the month's costs
		mc.m_sba[MainCanvas.CS_PROFIT_OVER] = MainCanvas.PO_MONTH;
		mc.setFund();
		Assert.Equal("今月費用           ", text(mc.m_iWndFund, 10));
		Assert.Equal(mc.LongToFundString(mc.m_sdwa[7], 13), text(mc.m_iWndFund, 11));
	}

	[Fact]
	public void TheEndOfTheTermPostsTheAccountAndTheTaxIsPaidInMay()
	{
		MainCanvas mc = play();
		// a profit of 100000 in the term
		mc.addFund(100000, 1, 1);
		long fund = mc.m_la[1];
		// from April 1 to the first of April the next year, a day at a time
		for (int i = 0; i < 366 && mc.m_bCStatus == 0; i++)
		{
			mc.nextFrame(DAY, 1);
		}
		Assert.Equal(1, mc.m_bCStatus);
		Assert.Equal(30000, mc.m_la[13]);
		Assert.Equal(mc.LongToFundString(100000, 13), text(mc.m_iWndAccount, 5));
		Assert.Equal(mc.LongToFundString(70000, 13), text(mc.m_iWndAccount, 9));
		Assert.Equal(mc.LongToFundString(100000, 13), text(mc.m_iWndIncome, 5));
		Assert.Equal(0, mc.m_la[12]);
		Assert.Equal(fund, mc.m_la[1]);
		// the tax leaves the funds when May ends
		for (int i = 0; i < 62; i++)
		{
			mc.nextFrame(DAY, 1);
		}
		Assert.Equal(fund - 30000, mc.m_la[1]);
	}

	[Fact]
	public void TheInformationRowsShowTheAssetsTheIncomeAndTheAccountEachInItsWindow()
	{
		const int DOWN = 336;
		MainCanvas mc = play();
		// Enter on the map opens the command menu; 情報 is its ninth row
		press(mc, ENTER, DOWN, DOWN, DOWN, DOWN, DOWN, DOWN, DOWN, DOWN, ENTER);
		Assert.Equal(mc.m_iWndCInfo, mc.m_vWnd.last());
		// 財務 資産 収益 決算, each with its job
		Assert.Equal(4, TUWnd.countText(mc.m_iWndCInfo));
		press(mc, DOWN, ENTER);
		Assert.Equal(mc.m_iWndAssets, mc.m_iWndCInfoShow);
		Assert.Equal(mc.LongToFundString(mc.getAssets(), 13), text(mc.m_iWndAssets, 9));
		press(mc, DOWN, ENTER);
		Assert.Equal(mc.m_iWndIncome, mc.m_iWndCInfoShow);
		// no term has ended yet: a message instead of the account
		press(mc, DOWN, ENTER);
		Assert.Equal(0, mc.m_iWndCInfoShow);
		Assert.True(mc.m_iMsgWait > 0);
		// the last term's figures once there is one
		mc.m_sdwa[5] = 5000;
		mc.m_sdwa[11] = 2000;
		press(mc, ENTER);
		Assert.Equal(mc.m_iWndAccount, mc.m_iWndCInfoShow);
		Assert.Equal(mc.LongToFundString(3000, 13), text(mc.m_iWndAccount, 5));
	}

	[Fact]
	public void DebtsAboveTheAssetsAndALossInTheTermBringTheLastCapitalState()
	{
		MainCanvas mc = play();
		mc.setFund(-(mc.getAssets() + 1000));
		mc.addFund(-1000, 1, 1);
		Assert.Equal(4, mc.getCapitalState());
		for (int i = 0; i < 366 && mc.m_bCStatus == 0; i++)
		{
			mc.nextFrame(DAY, 1);
		}
		Assert.Equal(5, mc.m_iCapitalState);
		// no tax on a loss
		Assert.Equal(0, mc.m_la[13]);
	}

	[Fact]
	public void AClickOnAStationOffersItAndItsInfoShowsItsNameAndFigures()
	{
		MainCanvas mc = play();
		Assert.True(mc.constructStation(0, 120, 220, 0) >= 0);
		int si = Station.searchStIndex_myx(120, 220)[0];
		string name = new string(Station.getName(si).toCharArray());
		Station.m_PLM[si] = 1234;
		// nothing stands on an empty cell: no choice window
		Assert.Equal(0, mc.openChoiceWnd(130, 230, 13050, 23050));
		Assert.Equal(0, mc.m_bWndChoice);
		// the station's cell offers the station; Enter opens its info
		Assert.Equal(1, mc.openChoiceWnd(120, 220, 12050, 22050));
		Assert.Equal("駅 " + name, text(mc.m_iWndChoice, 0));
		Activity.m_sbaKey[ENTER] = 1;
		mc.scanKey(16);
		mc.execChoice();
		Activity.m_sbaKey[ENTER] = 0;
		mc.scanKey(16);
		Assert.Equal(0, mc.m_bWndChoice);
		Assert.Equal(1, mc.m_bStation);
		Assert.Equal(si, mc.m_iIdx);
		// what putStation fills before it paints the windows
		mc.putStationState(mc.m_iWndStationName, mc.m_iIdx);
		Assert.Equal(name, text(mc.m_iWndStationName, 0));
		Assert.Equal("先月 1234人", text(mc.m_iWndStationInfoA, 1));
		Assert.Equal(new string(Station.getInfoB(si)), text(mc.m_iWndStationInfoB, 0));
		// 駅名変更: the IME's text names the station, as 駅 > 駅名 does
		Activity.m_sbaKey[ENTER] = 1;
		mc.scanKey(16);
		mc.execStation();
		Activity.m_sbaKey[ENTER] = 0;
		mc.scanKey(16);
		Assert.Equal(1, MainCanvas.m_b2IME);
		MainCanvas.m_sIME.op_Assign("Test");
		MainCanvas.m_b2IME = 3;
		mc.execStation();
		Assert.Equal("Test", Station.getName(si)._toString());
		// Esc closes it
		Activity.m_sbaKey[1] = 1;
		mc.scanKey(16);
		mc.execStation();
		Activity.m_sbaKey[1] = 0;
		Assert.Equal(0, mc.m_bStation);
	}
}
