using System;
using System.Threading;
using Xunit;
using jp.sytelio.free.stk;

/// <summary>
/// New games through MainCanvas: the title's "はじめから" and a choice of the start window, then
/// the setup's end (startGame_main1, 2 and 3). A normal game makes its town before play begins; a
/// second new game starts from empty station tables.
/// </summary>
[Collection("stk")]
public class NewGameTests
{
	const int ENTER = 28, DOWN = 336;

	/// <summary>A new canvas booted to the title, "はじめから" and the start window's choice c.</summary>
	static MainCanvas title(int c)
	{
		MainCanvas mc = GameHelper.boot(false);
		int[] keys = new int[c + 2];
		keys[0] = ENTER;
		for (int i = 1; i <= c; i++) keys[i] = DOWN;
		keys[c + 1] = ENTER;
		GameHelper.press(mc, keys);
		Assert.Equal(18, mc.m_iState);
		Assert.Equal(c, TUWnd2.m_ia2Pos[mc.m_iWndTitleHajime]);
		return mc;
	}

	/// <summary>
	/// "ノーマル": the town (terrain, roads, 288 buildings beside them) is made and play begins.
	/// The setup runs on its own thread, so a town that never ends fails the test, not the run.
	/// </summary>
	[Fact]
	public void NormalNewGameMakesItsTownAndPlays()
	{
		MainCanvas mc = title(0);
		Exception err = null;
		Thread t = new Thread(() =>
		{
			try
			{
				mc.startGame_main1();
				mc.startGame_main2();
				mc.startGame_main3();
			}
			catch (Exception e)
			{
				err = e;
			}
		});
		t.IsBackground = true;
		t.Start();
		if (!t.Join(60000))
		{
			t.Abort();
			Assert.Fail("the normal new game did not finish starting");
		}
		Assert.Null(err);
		Assert.Equal(21, mc.m_iState);
		int houses = 0;
		for (int i = 0; i < Building.size(); i++)
		{
			if (Building.isValid(i) != 0) houses++;
		}
		Assert.Equal(288, houses);
	}

	/// <summary>
	/// A station built in one game is gone in the next: a station beside its old cell is a new
	/// station of its own.
	/// </summary>
	[Fact]
	public void SecondNewGameBuildsAStationBesideTheOldOne()
	{
		MainCanvas mc = title(2);
		mc.startGame_main1();
		mc.startGame_main2();
		mc.startGame_main3();
		Assert.True(mc.constructStation(0, 41, 21, 0) >= 0);
		Assert.Equal(1, Station.count());

		mc = title(2);
		mc.startGame_main1();
		mc.startGame_main2();
		mc.startGame_main3();
		Assert.Equal(0, Station.count());
		Assert.True(mc.constructStation(0, 41, 22, 0) >= 0);
		Assert.Equal(1, Station.count());
		Assert.Equal(new int[] { 0 }, Station.searchStIndex_myx(41, 22));
	}
}
