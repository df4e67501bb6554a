using nstu;
/// <summary>
/// MainCanvas's mouse handlers (SurfaceViewEx): they keep the canvas's own mouse fields current.
/// The position is in TUBase.m_iMouseY/X, and stk5k8a has already set TUBase.m_iMouseL/R/M.
/// </summary>
partial class MainCanvas
{
    /// <summary>
    /// A press starts a new click, not yet used (m_bMouseClick 0), and a drag: its position and the
    /// cursor's position at that moment are kept.
    /// </summary>
    public override void wm_LButtonDown()
    {
        m_iMouseLY = TUBase.m_iMouseY;
        m_iMouseLX = TUBase.m_iMouseX;
        m_iMouseLRCY = m_sdwa[15];
        m_iMouseLRCX = m_sdwa[16];
        m_bMouseClick = 0;
    }

    public override void wm_MButtonDown()
    {
        m_iMouseM = 1;
    }

    public override void wm_MouseMove()
    {
        m_bMouseMove = 1;
    }

    public override void wm_MouseWheel(int n)
    {
        m_iMouseWheel += n;
    }
}
