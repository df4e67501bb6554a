using jp.sytelio.free.tugame;

/// <summary>
/// The program's start and the host of its window: opens 003's TUPanel (a Windows Forms window with
/// its GL context), runs the Windows Forms timer, and takes the panel's paint, size, mouse and key
/// calls, in place of the original window procedure. 004 has its own global Form class, so Windows
/// Forms types are written in full here.
/// </summary>
internal class StkHost : TUGameWF, TUPanelListener
{
    public TUPanel m_panel;
    public System.Windows.Forms.Timer m_timer;

    [System.STAThread]
    static unsafe void Main()
    {
        StkHost host = new StkHost();
        // The window and its GL context come first; the game's static fields issue GL calls.
        host.m_panel = new TUPanel(host, 640, 480);
        host.m_panel.Text = "stk";
        host.m_panel.setClear(0xFF204080u);
        Module1.g_hRC = host.m_panel.m_hGLRC;
        host.m_timer = new System.Windows.Forms.Timer();
        host.m_timer.Interval = 300;
        host.m_timer.Tick += host.wmTimer;
        host.m_timer.Start();
        System.Windows.Forms.Application.Run(host.m_panel);
    }

    void wmTimer(object sender, System.EventArgs e)
    {
        // Will forward to stk5k8a.s_o.wm_timer(); the int it returns is the delay in ms to the next tick.
    }

    public void wmPaint()
    {
        // Will forward to Activity.paint(g); the panel has made the GL context current and cleared.
    }

    public void wmLoad()
    {
    }

    public void wmSize()
    {
        // Will forward to IApplication._wm_size(h, w), DJCanvas._wm_size(h, w) and MainCanvas.wm_size().
    }

    public void wmMouseClick(System.Windows.Forms.MouseButtons mb, int x, int y)
    {
    }

    public void wmMouseDoubleClick(System.Windows.Forms.MouseButtons mb, int x, int y)
    {
    }

    public void wmMouseDown(System.Windows.Forms.MouseButtons mb, int x, int y)
    {
        // Will set TUBase.m_iMouseX/Y and call stk5k8a.s_o.wm_LButtonDown/wm_RButtonDown/wm_MButtonDown.
    }

    public void wmMouseUp(System.Windows.Forms.MouseButtons mb, int x, int y)
    {
        // Will set TUBase.m_iMouseX/Y and call stk5k8a.s_o.wm_LButtonUp.
    }

    public void wmMouseMove(System.Windows.Forms.MouseButtons mb, int x, int y)
    {
        // Will set TUBase.m_iMouseX/Y and call stk5k8a.s_o.wm_MouseMove.
    }

    public override void wmKeyDown(System.Windows.Forms.Keys code)
    {
        // Will set Activity.m_sbaKey[scan code] (PC set-1, +256 for extended keys) to held.
    }

    public override void wmKeyUp(System.Windows.Forms.Keys code)
    {
        // Will clear Activity.m_sbaKey[scan code].
    }
}
