using System;
using System.Windows.Forms;
using jp.sytelio.free.tugame;

/// <summary>
/// Test helper: one shown TUPanel (with its GL context) for the tugame tests. paint(draw) repaints
/// the panel and runs draw inside wmPaint, while the context is current.
/// </summary>
public class TugameGL : TUPanelListener
{
    public const uint CLEAR = 0xFF000000u;
    static TugameGL s_o;
    public TUPanel m_panel;
    Action m_draw;
    public int m_iPaint;

    public static TugameGL get()
    {
        if (s_o == null)
        {
            TugameGL gl = new TugameGL();
            gl.m_panel = new TUPanel(gl, 200, 150);
            gl.m_panel.setClear(CLEAR);
            gl.m_panel.Show();
            // Waits (up to 5 s) for the first paint, i.e. for the window to be on the screen.
            for (int i = 0; i < 500 && gl.m_iPaint == 0; ++i)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            s_o = gl;
        }
        return s_o;
    }

    public void paint(Action draw)
    {
        m_draw = draw;
        try
        {
            m_panel.Refresh();
        }
        finally
        {
            m_draw = null;
        }
    }

    public void wmPaint()
    {
        ++m_iPaint;
        if (m_draw != null) m_draw();
    }
    public void wmLoad() { }
    public void wmSize() { }
    public void wmMouseClick(MouseButtons mb, int x, int y) { }
    public void wmMouseDoubleClick(MouseButtons mb, int x, int y) { }
    public void wmMouseDown(MouseButtons mb, int x, int y) { }
    public void wmMouseUp(MouseButtons mb, int x, int y) { }
    public void wmMouseMove(MouseButtons mb, int x, int y) { }
}
