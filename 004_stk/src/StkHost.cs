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
        HWND__* hWnd = (HWND__*)host.m_panel.Handle.ToPointer();
        // Activity's static fields set GL state as they are made, so the context is current then.
        // The window's DC is the GDI Graphics' too (the sketch BMP is copied onto it).
        HDC__* hDC = Module1.GetDC(hWnd);
        Module1.wglMakeCurrent(hDC, Module1.g_hRC);
        Activity.s_g.setHDC(hDC);
        dratanix.Graphics.s_bOGL = 1;
        Activity.s_hWnd = hWnd;
        nstu.TUBase.s_hWnd = hWnd;
        // Then the game: the app object, its canvas (the first screen) and the canvas's keys.
        stk5k8a app = new stk5k8a();
        stk5k8a.s_o = app;
        IApplication.s_o = app;
        MainCanvas canvas = new MainCanvas(app);
        MainCanvas.s_o = canvas;
        DJCanvas.m_this = canvas;
        CanvasEx.s_ce = canvas;
        canvas.initKey();
        TUScreen.pushCurrent(canvas);
        host.wmSize();
        host.m_panel.MouseWheel += host.wmMouseWheel;
        host.m_timer = new System.Windows.Forms.Timer();
        host.m_timer.Interval = 300;
        host.m_timer.Tick += host.wmTimer;
        host.m_timer.Start();
        System.Windows.Forms.Application.Run(host.m_panel);
    }

    void wmTimer(object sender, System.EventArgs e)
    {
        // The int the game returns is the delay in ms to the next tick.
        int w = stk5k8a.s_o.wm_timer();
        m_timer.Interval = w < 1 ? 1 : w;
    }

    public void wmPaint()
    {
        // The panel has made the GL context current and cleared.
        Activity.paint(Activity.s_gl);
    }

    public void wmLoad()
    {
    }

    public void wmSize()
    {
        // The panel reports its first size before the game exists.
        if (MainCanvas.s_o == null) return;
        int h = m_panel.ClientSize.Height, w = m_panel.ClientSize.Width;
        IApplication._wm_size(h, w);
        MainCanvas.s_o._wm_size(h, w);
        MainCanvas.s_o.wm_size();
    }

    public void wmMouseClick(System.Windows.Forms.MouseButtons mb, int x, int y)
    {
    }

    public void wmMouseDoubleClick(System.Windows.Forms.MouseButtons mb, int x, int y)
    {
    }

    public void wmMouseDown(System.Windows.Forms.MouseButtons mb, int x, int y)
    {
        nstu.TUBase.m_iMouseX = x;
        nstu.TUBase.m_iMouseY = y;
        if (mb == System.Windows.Forms.MouseButtons.Left) stk5k8a.s_o.wm_LButtonDown();
        else if (mb == System.Windows.Forms.MouseButtons.Right) stk5k8a.s_o.wm_RButtonDown();
        else if (mb == System.Windows.Forms.MouseButtons.Middle) stk5k8a.s_o.wm_MButtonDown();
    }

    public void wmMouseUp(System.Windows.Forms.MouseButtons mb, int x, int y)
    {
        nstu.TUBase.m_iMouseX = x;
        nstu.TUBase.m_iMouseY = y;
        if (mb == System.Windows.Forms.MouseButtons.Left) stk5k8a.s_o.wm_LButtonUp();
        // A right release is what the 3D view reads as a right click.
        else if (mb == System.Windows.Forms.MouseButtons.Right) nstu.TUBase.m_iMouseR = -1;
    }

    public void wmMouseMove(System.Windows.Forms.MouseButtons mb, int x, int y)
    {
        nstu.TUBase.m_iMouseX = x;
        nstu.TUBase.m_iMouseY = y;
        stk5k8a.s_o.wm_MouseMove();
    }

    void wmMouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        stk5k8a.s_o.wm_MouseWheel(e.Delta / 120);
    }

    public override void wmKeyDown(System.Windows.Forms.Keys code)
    {
        int n = toScanCode(code);
        if (n >= 0) Activity.m_sbaKey[n] = 1;
    }

    public override void wmKeyUp(System.Windows.Forms.Keys code)
    {
        int n = toScanCode(code);
        if (n >= 0) Activity.m_sbaKey[n] = 0;
    }

    /// <summary>
    /// The PC set-1 scan code (+256 for an extended key) of each key Activity._getKeypadState
    /// reads, or -1. Windows Forms does not tell the keypad Enter from Enter: both give 28.
    /// </summary>
    static int toScanCode(System.Windows.Forms.Keys code)
    {
        switch (code)
        {
            case System.Windows.Forms.Keys.Escape: return 1;
            case System.Windows.Forms.Keys.D3: return 4;
            case System.Windows.Forms.Keys.Enter: return 28;
            case System.Windows.Forms.Keys.OemQuotes: return 40;
            case System.Windows.Forms.Keys.Z: return 44;
            case System.Windows.Forms.Keys.X: return 45;
            case System.Windows.Forms.Keys.Multiply: return 55;
            case System.Windows.Forms.Keys.NumPad7: return 71;
            case System.Windows.Forms.Keys.NumPad8: return 72;
            case System.Windows.Forms.Keys.NumPad9: return 73;
            case System.Windows.Forms.Keys.Subtract: return 74;
            case System.Windows.Forms.Keys.NumPad4: return 75;
            case System.Windows.Forms.Keys.NumPad5: return 76;
            case System.Windows.Forms.Keys.NumPad6: return 77;
            case System.Windows.Forms.Keys.Add: return 78;
            case System.Windows.Forms.Keys.NumPad1: return 79;
            case System.Windows.Forms.Keys.NumPad2: return 80;
            case System.Windows.Forms.Keys.NumPad3: return 81;
            case System.Windows.Forms.Keys.NumPad0: return 82;
            case System.Windows.Forms.Keys.F11: return 87;
            case System.Windows.Forms.Keys.Divide: return 309;
            case System.Windows.Forms.Keys.Up: return 328;
            case System.Windows.Forms.Keys.Left: return 331;
            case System.Windows.Forms.Keys.Right: return 333;
            case System.Windows.Forms.Keys.Down: return 336;
        }
        // F1 to F10 are 59 to 68.
        if (code >= System.Windows.Forms.Keys.F1 && code <= System.Windows.Forms.Keys.F10) return 59 + (code - System.Windows.Forms.Keys.F1);
        return -1;
    }
}
