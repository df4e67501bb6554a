using System.Drawing;
using System.Windows.Forms;

// GL contexts, Windows Forms windows and libgdiplus's text (fontconfig) are not safe to use from
// test collections running side by side: the test host was seen to crash in fontconfig. So the
// collections run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test helper: one shown 240 by 320 window with a GL context made through Module1's WGL, set up
/// as the DoJa screen (TUBase size and window, Module1.g_hRC). get() makes the context current.
/// </summary>
public static unsafe class DratanixGL
{
    public const int W = 240, H = 320;
    static System.Windows.Forms.Form s_form;
    static HDC__* s_hDC;
    static HGLRC__* s_hRC;

    public static HDC__* get()
    {
        if (s_form == null)
        {
            s_form = new System.Windows.Forms.Form();
            s_form.ClientSize = new Size(W, H);
            s_form.Show();
            Application.DoEvents();
            s_hDC = Module1.GetDC((HWND__*)s_form.Handle);
            s_hRC = Module1.wglCreateContext(s_hDC);
        }
        Module1.g_hRC = s_hRC;
        nstu.TUBase.s_hWnd = (void*)s_form.Handle;
        nstu.TUBase._wm_size(H, W);
        Module1.wglMakeCurrent(s_hDC, Module1.g_hRC);
        Module1.glViewport(0, 0, W, H);
        return s_hDC;
    }

    /// <summary>The pixel at (x, y) from the top-left, as 0xRRGGBB.</summary>
    /// <summary>The screens' 2D text path (TUW_Text over TUGrph) on the program's GL Graphics, in a font of size.</summary>
    public static Graphics_GL screenText(int size)
    {
        get();
        dratanix.Graphics.s_bOGL = 1;
        TUGrph tug = new TUGrph();
        tug.m_g = Activity.s_gl;
        tug.setFont(dratanix.Font.getFont(0, size));
        TUW_Text.m_tug = tug;
        TUW_Text.s_bGL = false;
        return Activity.s_gl;
    }

    public static int pixel(int x, int y)
    {
        byte* p = stackalloc byte[4];
        Module1.glReadPixels(x, H - 1 - y, 1, 1, 0x1908 /* GL_RGBA */, 0x1401 /* GL_UNSIGNED_BYTE */, p);
        return p[0] << 16 | p[1] << 8 | p[2];
    }
}
