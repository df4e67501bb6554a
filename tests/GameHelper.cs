using Xunit;
using jp.sytelio.free.stk;

/// <summary>The start of a game as the tests of MainCanvas set it up.</summary>
static class GameHelper
{
	/// <summary>
	/// A new canvas, as the host makes it, ticked by wm_timer through boot (state 0) and the
	/// resources (state 1) to the title (state 2). screen: the host's screen stack emptied
	/// first and the canvas made its first screen.
	/// </summary>
	public static MainCanvas boot(bool screen)
	{
		for (int i = 0; i < Activity.m_sbaKey.Length; i++) Activity.m_sbaKey[i] = 0;
		nstu.TUBase.m_iMouseL = nstu.TUBase.m_iMouseR = nstu.TUBase.m_iMouseM = 0;
		if (screen)
		{
			TUScreen.s_vStack.Clear();
			TUScreen.s_vCurrent = null;
			TUScreen.s_bClose = 0;
		}
		stk5k8a app = new stk5k8a();
		stk5k8a.s_o = app;
		IApplication._wm_size(480, 640);
		MainCanvas mc = new MainCanvas(app);
		DJCanvas.m_this = mc;
		CanvasEx.s_ce = mc;
		mc.initKey();
		mc.scanKey(1000);
		mc._wm_size(480, 640);
		if (screen) TUScreen.pushCurrent(mc);
		for (int i = 0; i < 3 && mc.m_iState < 2; i++)
		{
			mc.wm_timer();
		}
		return mc;
	}

	/// <summary>
	/// boot(true), then a new game on a flat map as the title's windows start it: 256x512 cells
	/// of 100-unit meshes, time scale 3, play (state 21). text: the text drawing set first,
	/// where the first paint sets it (for the previews).
	/// </summary>
	public static MainCanvas play(bool text = false)
	{
		MainCanvas mc = boot(true);
		// the title's start window on its third choice, a flat map
		TUWnd2.m_ia2Pos[mc.m_iWndTitleHajime] = 2;
		if (text)
		{
			mc.s_tug.m_g = mc.getGraphics();
			TUW_Text.m_tug = mc.s_tug;
		}
		mc.startScenario(0);
		// the time scale the setup window chooses
		mc.m_sba[17] = 3;
		mc.startGame_main1();
		mc.startGame_main2();
		mc.startGame_main3();
		Assert.Equal(21, mc.m_iState);
		return mc;
	}

	/// <summary>Holds each key for one frame of the host (wm_timer_main) and releases it for the next.</summary>
	public static void press(MainCanvas mc, params int[] keys)
	{
		foreach (int k in keys)
		{
			Activity.m_sbaKey[k] = 1;
			mc.wm_timer_main(16, 1);
			Activity.m_sbaKey[k] = 0;
			mc.wm_timer_main(16, 1);
		}
	}

	/// <summary>The train spec behind plugin flag 64, as a test's own call loads it.</summary>
	public static void loadSpec(MainCanvas mc)
	{
		mc.Plugin[0] = 64;
		TrainSpec.resize(0);
		mc.loadTrainSpec();
	}
}
