/*
 * Bridges the canvas to the window: graphics come from Activity.s_gl, repaint invalidates
 * Activity.s_hWnd, key state comes from Activity._getKeypadState, and size changes update Frame
 * and both Activity graphics objects.
 */
using System;
using dratanix;
using nstu;

public unsafe abstract class DJCanvas : SurfaceViewEx {
    public static DJCanvas m_this;

    public Graphics getGraphics() {
        Graphics result;
        result = Activity.s_gl;
        return result;
    }

    public void repaint() {
        Module1.InvalidateRect(Activity.s_hWnd, null, 0);
    }

    public int getKeypadState() {
        int result;
        result = Activity._getKeypadState();
        return result;
    }

    public virtual void processIMEEvent(SByte* s) {
    }

    /// <summary>
    /// Does nothing until m_this is set.
    /// </summary>
    public unsafe static void callbackIME(SByte* s) {
        if (m_this != null) {
            m_this.processIMEEvent(s);
        }
    }

    public void _wm_size(int y, int x) {
        Frame.m_iSizeY = y;
        Frame.m_iSizeX = x;
        Activity.s_g._wm_size(y, x);
        Activity.s_gl._wm_size(y, x);
    }
}
