using dratanix;
using Xunit;

/// <summary>
/// The 2D drawing of the screens (TUW_Text over TUGrph) on the program's GL Graphics (Graphics_GL,
/// as Activity.s_gl): fills, text and polygons in the colours asked for.
/// </summary>
[Collection("Dratanix")]
public unsafe class RenderTests
{
    [Fact]
    public void TUW_Text_drawsRectTextAndPolygonInTheirColoursOnTheGLGraphics()
    {
        Graphics_GL g = DratanixGL.screenText(16);
        g.@lock();
        // The title's background and a menu line, as TUWnd2.put draws them.
        TUW_Text.fillRect(0, 0, DratanixGL.W, DratanixGL.H, 0x204080);
        TUW_Text.drawString("WWW", 10, 100, 0xFFFFFF);
        // A train on the flat map (putTrainRS): x,y pairs.
        TUW_Text.setColor(0xFF0000);
        TUW_Text.fillPolygon(new int[] { 150, 150, 150, 230, 230, 230, 230, 150 });
        Assert.Equal(0x204080, DratanixGL.pixel(5, 5));
        Assert.Equal(0xFF0000, DratanixGL.pixel(190, 190));
        int lit = 0;
        for (int x = 10; x < 10 + TUW_Text.m_tug.m_f.getBBoxWidth("WWW"); x++)
            for (int y = 100; y < 100 + TUW_Text.m_tug.m_f.getHeight(); y++)
                if (DratanixGL.pixel(x, y) != 0x204080) lit++;
        Assert.True(lit > 10);
        // Over the 3D views (s_bGL) a polygon of five points in outline order is filled whole,
        // the corner by its first and last points too.
        TUW_Text.s_bGL = true;
        TUW_Text.s_fHeight = DratanixGL.H;
        TUW_Text.setColor(0x00FF00);
        TUW_Text.fillPolygon(new int[] { 150, 230, 215, 165, 110 }, new int[] { 150, 210, 300, 300, 210 }, 5);
        TUW_Text.s_bGL = false;
        Assert.Equal(0x00FF00, DratanixGL.pixel(125, 210));
        Assert.Equal(0x00FF00, DratanixGL.pixel(190, 280));
        g.unlock(0);
    }
}
