using dratanix;
using Xunit;

/// <summary>
/// The screens of 004 and the keys they read: PC keys fold into the keypad mask and then into the
/// logical keys with press and repeat (CanvasEx), and a list screen (ListViewEx) moves, decides,
/// cancels and is popped off the screen stack (TUScreen) when it closes.
/// </summary>
[Collection("stk")]
public class ScreenTests
{
    class TestCanvas : CanvasEx
    {
        public override void paint(Graphics g) { }
    }

    static TestCanvas newCanvas()
    {
        for (int i = 0; i < Activity.m_sbaKey.Length; i++) Activity.m_sbaKey[i] = 0;
        TestCanvas c = new TestCanvas();
        c.initKey();
        // Lets every logical key's release timer run out, so each test starts with no key down.
        c.scanKey(1000);
        CanvasEx.s_ce = c;
        return c;
    }

    [Fact]
    public void KeysGiveAPressThenRepeatsAfter192msThenEvery32ms()
    {
        TestCanvas c = newCanvas();
        Activity.m_sbaKey[328] = 1;                 // cursor up (extended scan code 0x48 + 256)
        Assert.Equal(131072, Activity._getKeypadState());
        c.scanKey(16);
        Assert.Equal(1, c.isKeyUp());
        Assert.Equal(1, CanvasEx.m_sbaKey[0]);
        c.scanKey(100);
        Assert.Equal(0, CanvasEx.m_sbaKey[0]);      // held, 116 ms: no repeat yet
        c.scanKey(100);
        Assert.Equal(2, CanvasEx.m_sbaKey[0]);      // 216 ms: first repeat
        c.scanKey(16);
        Assert.Equal(0, CanvasEx.m_sbaKey[0]);
        c.scanKey(16);
        Assert.Equal(2, CanvasEx.m_sbaKey[0]);      // 32 ms after the first repeat
        Activity.m_sbaKey[328] = 0;
        c.scanKey(16);
        Assert.Equal(0, c.isKeyUp());
        // A press right after a release is taken only once the release time has run out.
        Activity.m_sbaKey[328] = 1;
        c.scanKey(16);
        Assert.Equal(1, CanvasEx.m_sbaKey[0]);
    }

    [Fact]
    public void EnterSelectsEscapeCancelsAndNumpadPlusIsSoft2()
    {
        TestCanvas c = newCanvas();
        Activity.m_sbaKey[28] = 1;                  // Enter
        Activity.m_sbaKey[1] = 1;                   // Esc: keypad 0, which cancel also reads
        Activity.m_sbaKey[78] = 1;                  // numpad +
        c.scanKey(16);
        Assert.Equal(1, c.isKeySelect());
        Assert.Equal(1, c.isKeyCancel());
        Assert.Equal(1, CanvasEx.m_sbaKey[10]);
        Assert.Equal(1, CanvasEx.m_sbaKey[9]);
        c.scanKey(300);
        // Held keys repeat, but select and cancel report only the first press.
        Assert.Equal(2, CanvasEx.m_sbaKey[4]);
        Assert.Equal(0, c.isKeySelect());
        Assert.Equal(0, c.isKeyCancel());
    }

    static ListViewEx pushList(TestCanvas c, int pos)
    {
        while (TUScreen.s_vCurrent != null) TUScreen.popCurrent();
        TUScreen.pushCurrent(c);
        ListViewEx lv = new ListViewEx(Font.getFont(Font.STYLE_PLAIN | Font.SIZE_MEDIUM));
        lv.m_start = 0;
        lv.m_pos = pos;
        lv.setAdapter(new string[] { "000 a", "001 b", "002 c" });
        TUScreen.pushCurrent(lv);
        return lv;
    }

    static void tick(TestCanvas c, int key)
    {
        Activity.m_sbaKey[key] = 1;
        TUScreen.s_vCurrent.wm_timer();
        Activity.m_sbaKey[key] = 0;
        c.scanKey(1000);
    }

    [Fact]
    public void ListMovesInsideItsRowsAndEnterDecides()
    {
        TestCanvas c = newCanvas();
        ListViewEx lv = pushList(c, 1);
        tick(c, 336);                               // down
        Assert.Equal(2, lv.m_pos);
        tick(c, 336);                               // stays on the last row
        Assert.Equal(2, lv.m_pos);
        tick(c, 328);                               // up
        Assert.Equal(1, lv.m_pos);
        Assert.Equal(0, TUScreen.s_bClose);
        Activity.m_sbaKey[28] = 1;
        TUScreen.s_vCurrent.wm_timer();
        Activity.m_sbaKey[28] = 0;
        Assert.Equal(1, TUScreen.s_bClose);
        Assert.Equal(1, lv.m_pos);
        TUScreen.s_bClose = 0;
    }

    [Fact]
    public void CancelOrRightClickClosesTheListWithNoChoice()
    {
        TestCanvas c = newCanvas();
        ListViewEx lv = pushList(c, 2);
        tick(c, 1);                                 // Esc
        Assert.Equal(1, TUScreen.s_bClose);
        Assert.Equal(-1, lv.m_pos);
        TUScreen.s_bClose = 0;
        lv = pushList(c, 2);
        lv.wm_RButtonDown();
        Assert.Equal(1, TUScreen.s_bClose);
        Assert.Equal(-1, lv.m_pos);
        TUScreen.s_bClose = 0;
    }
}
