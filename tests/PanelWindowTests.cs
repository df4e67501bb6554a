using System.Drawing;
using jp.sytelio.free.tugame;
using Xunit;

/// <summary>
/// The panel on the screen: what it draws at the bottom row of its client area is seen there, where
/// the mouse reports that row (the GL drawable is the client area, not a larger X window).
/// </summary>
public class PanelWindowTests
{
    [Fact]
    public void PanelShowsItsBottomRowAtTheClientAreasBottomRow()
    {
        TugameGL gl = TugameGL.get();
        int h = gl.m_panel.ClientSize.Height;
        TU2DRect row = new TU2DRect(0, h - 1, gl.m_panel.ClientSize.Width, 1);
        row.setColor(0xFFFF0000u);
        row.setFill(true);
        gl.paint(() => row.draw(0, 0));
        Point p = gl.m_panel.PointToScreen(new Point(10, h - 2));
        using (Bitmap bmp = new Bitmap(1, 2))
        {
            using (Graphics g = Graphics.FromImage(bmp)) g.CopyFromScreen(p, Point.Empty, new Size(1, 2));
            Assert.Equal(new[] { TugameGL.CLEAR, 0xFFFF0000u }, new[] { (uint)bmp.GetPixel(0, 0).ToArgb(), (uint)bmp.GetPixel(0, 1).ToArgb() });
        }
    }
}
