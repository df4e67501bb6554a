using dratanix;
using Xunit;

/// <summary>
/// The screens of 004 and the keys they read: PC keys fold into the keypad mask and then into the
/// logical keys with press and repeat (CanvasEx), and a list screen (ListViewEx) moves, decides,
/// cancels and is popped off the screen stack (TUScreen) when it closes; a menu window (TUWnd2)
/// lays out in screen and font units and moves its cursor by keys and by the mouse.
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

    [Fact]
    public void MenuWindowLaysOutInScreenAndFontUnitsAndItsCursorWrapsAndFollowsTheMouse()
    {
        TUWnd2.init();
        TUWnd2._wm_size(480, 640, 24);
        // y and x in 480ths of the screen, height and width (0x2000) in twelfths of the font.
        int w = TUWnd2.add(240, 240, 0x2000 | 12, 0x2000 | 60, 0);
        Assert.Equal(240, TUWnd.m_iaY[w]);
        Assert.Equal(320, TUWnd.m_iaX[w]);
        Assert.Equal(24, TUWnd.m_iaW[w]);
        TUWnd2.addTextChoice(w, new nsj.String("a"));
        TUWnd2.addTextChoice(w, new nsj.String("b"));
        TUWnd2.addTextChoice(w, new nsj.String("c"));
        // The window grew to hold the three rows of 13 twelfths each.
        Assert.Equal(42 * 24 / 12, TUWnd.m_iaW[w]);
        TUWnd2.startCmd(w);
        TUWnd2.cmdUp(w);
        Assert.Equal(2, TUWnd2.m_ia2Pos[w]);
        TUWnd2.cmdDown(w);
        Assert.Equal(0, TUWnd2.m_ia2Pos[w]);
        // Row 1 is 15 to 27 twelfths down (30..54 px) and 2 to 8 across (4..16 px).
        Assert.Equal(1, TUWnd2.cmdSet(w, 240 + 35, 320 + 5));
        Assert.Equal(1, TUWnd2.m_ia2Pos[w]);
        Assert.Equal(0xFFFFFF, TUW_Text.m_iaBC[TUWnd.getText(w, 1)]);
        Assert.Equal(0, TUW_Text.m_iaBC[TUWnd.getText(w, 0)]);
        Assert.Equal(0, TUWnd2.cmdSet(w, 240 + 35, 320 + 5));
        Assert.Equal(0, TUWnd2.cmdSet(w, 240 + 35, 320 + 100));
        // A bigger screen and font move and scale the window and its rows.
        TUWnd2._wm_size(960, 1280, 48);
        Assert.Equal(480, TUWnd.m_iaY[w]);
        Assert.Equal(640, TUWnd.m_iaX[w]);
        Assert.Equal(2, TUWnd2.searchTextIndex(w, 480 + 28 * 4 + 1, 640 + 9));
    }
}
