using dratanix;
using Xunit;

/// <summary>
/// The function-key bar (TUBtnMgr) as execPaint_main draws it on the 2D GL path at the window's
/// bottom: a button two lines of its font high.
/// </summary>
[Collection("Dratanix")]
public unsafe class FuncBarTests
{
    [Fact]
    public void BarButtonShowsKeyNameAndLabelBelowItAtTheWindowBottom()
    {
        Graphics_GL g = DratanixGL.screenText(18);
        int top = DratanixGL.H - 36;
        TUBtnMgr.init(1);
        TUBtnMgr.setString(0, "F1", "停止");
        TUBtnMgr.setWidth(0, 53, 1);
        TUBtnMgr.setX(0, 0, 1, 53);
        TUBtnMgr.setY(0, top, 1);
        TUBtnMgr.setHeight(0, 36, 1);
        g.@lock();
        TUBtnMgr.put();
        int key = 0, label = 0;
        for (int x = 1; x < 52; x++)
            for (int y = top + 1; y < DratanixGL.H - 1; y++)
            {
                int c = DratanixGL.pixel(x, y);
                if (y < top + 18 && c == 0xFFFF00) key++;
                if (y >= top + 18 && c == 0xFFFFFF) label++;
            }
        g.unlock(0);
        Assert.True(key > 5);
        Assert.True(label > 10);
    }
}
