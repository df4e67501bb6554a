using Xunit;
using J_String = nsj.String;
using static GameHelper;

/// <summary>
/// MainCanvas's controller: boot to the title, the title menu, the quit confirmation, the frame
/// pacing of wm_timer, and the save slot and name reading it rests on. Each test boots a new canvas
/// (its windows live in static tables that the constructor resets).
/// </summary>
[Collection("stk")]
public class MainCanvasTests
{
	const int ESC = 1, ENTER = 28, PLUS = 78, UP = 328, DOWN = 336, RIGHT = 333;
	/// <summary>
	/// A new canvas, ticked by wm_timer through boot (state 0) and the resources (state 1) to the
	/// title (state 2), where the title menu is open on its first row.
	/// </summary>
	static MainCanvas title()
	{
		MainCanvas mc = GameHelper.boot(false);
		Assert.Equal(2, mc.m_iState);
		Assert.Equal(mc.m_iWndTitleMenu, mc.m_vWnd.last());
		return mc;
	}

	[Fact]
	public void BootOpensTheTitleMenuAndTheCursorKeysMoveInIt()
	{
		MainCanvas mc = title();
		Assert.Equal(60, mc.m_sba[22]);
		Assert.Equal(3, TUWnd.getTextCount(mc.m_iWndTitleMenu));
		press(mc, DOWN);
		Assert.Equal(1, TUWnd2.m_ia2Pos[mc.m_iWndTitleMenu]);
		press(mc, UP);
		press(mc, UP);
		// up from the first row wraps to the last
		Assert.Equal(2, TUWnd2.m_ia2Pos[mc.m_iWndTitleMenu]);
	}

	[Fact]
	public void EnterOnTheFirstRowOpensTheStartWindowAndEscClosesIt()
	{
		MainCanvas mc = title();
		press(mc, ENTER);
		Assert.Equal(mc.m_iWndTitleHajime, mc.m_vWnd.last());
		press(mc, ESC);
		Assert.Equal(mc.m_iWndTitleMenu, mc.m_vWnd.last());
		Assert.Equal(2, mc.m_iState);
	}

	[Fact]
	public void QuitAsksFirstAndNoKeepsTheGame()
	{
		MainCanvas mc = title();
		press(mc, DOWN);
		press(mc, DOWN);
		press(mc, ENTER);
		Assert.Equal(1, mc.m_bCSystem);
		// yes is chosen first; right moves to no, and Enter on no closes the question
		press(mc, RIGHT);
		press(mc, ENTER);
		Assert.Equal(0, mc.m_bCSystem);
		Assert.Equal(2, mc.m_iState);
		// numpad '+' asks, and '+' again while asked answers yes
		Assert.Equal(0, mc.wm_destroy());
		Assert.Equal(1, mc.wm_destroy());
	}

	[Fact]
	public void TicksOfTheHostReachTheTitleAtTheFrameRate()
	{
		MainCanvas mc = title();
		Activity.m_sbaKey[DOWN] = 1;
		for (int i = 0; i < 3; i++)
		{
			System.Threading.Thread.Sleep(40);
			mc.wm_timer();
		}
		Activity.m_sbaKey[DOWN] = 0;
		Assert.Equal(0, mc.m_bWM_TIMER);
		Assert.Equal(1, TUWnd2.m_ia2Pos[mc.m_iWndTitleMenu]);
	}

	[Fact]
	public void SaveSlotIsCreatedAndReadThroughTheScratchpad()
	{
		MainCanvas mc = title();
		Assert.Equal(1, mc.createSavedata_0());
		nsj.DataInputStream dis = mc.openSavedata_0();
		Assert.Equal(0, dis.readByte());
		dis.close();
	}

	[Fact]
	public void ReadDisGivesTheNameItRead()
	{
		MainCanvas mc = title();
		// a count byte, then each char as two bytes (readChar)
		sbyte[] b = { 3, 0, (sbyte)'R', 0, (sbyte)'a', 0, (sbyte)'i' };
		J_String s = null;
		int n = mc.readDIS(new nsj.DataInputStream(new nsj.ByteArrayInputStream(b)), ref s);
		Assert.Equal(3, n);
		Assert.Equal("Rai", s._toString());
	}

	[Fact]
	public void FundStringsGroupDigitsAndPadToTheWidth()
	{
		MainCanvas mc = title();
		Assert.Equal("   1,234,567", mc.LongToFundString(1234567L, 12));
		Assert.Equal("-1,000", mc.LongToFundString(-1000L, 3));
	}
}
