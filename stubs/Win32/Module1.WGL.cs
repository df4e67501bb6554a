// Stand-in for the Windows API: WGL (wglCreateContext, wglMakeCurrent, wglGetCurrentDC),
// GetDC/ReleaseDC of user32 and SwapBuffers of gdi32, done through GLX on the control's X11 window
// (under Mono, Control.Handle is the X window id). A DC from GetDC stands for its window; a context
// remembers the window it was made for, so a DC the stand-in did not hand out draws to that window.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

public static unsafe partial class Module1
{
    /// <summary>The GL rendering context of the program's window.</summary>
    public static HGLRC__* g_hRC;

    internal sealed class GLRC
    {
        public IntPtr m_ctx;
        public IntPtr m_hWnd;
    }

    [ThreadStatic] private static void* s_hCurrentDC;
    private static IntPtr s_display;
    private static object s_xlock = new object();

    /// <summary>
    /// The X display of Mono's Windows Forms (the one its windows live on); its own when that is not there.
    /// </summary>
    private static IntPtr display()
    {
        if (s_display == IntPtr.Zero)
        {
            Type t = typeof(System.Windows.Forms.Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");
            if (t != null)
            {
                BindingFlags bf = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
                FieldInfo fd = t.GetField("DisplayHandle", bf);
                FieldInfo fl = t.GetField("XlibLock", bf);
                if (fd != null) s_display = (IntPtr)fd.GetValue(null);
                if (s_display != IntPtr.Zero && fl != null && fl.GetValue(null) != null) s_xlock = fl.GetValue(null);
            }
            if (s_display == IntPtr.Zero) s_display = XOpenDisplay(IntPtr.Zero);
        }
        return s_display;
    }

    public static HDC__* GetDC(HWND__* hWnd)
    {
        return (HDC__*)newHandle(new DC { m_hWnd = (IntPtr)hWnd });
    }

    public static int ReleaseDC(HWND__* hWnd, HDC__* hDC)
    {
        return freeHandle(hDC) is DC ? 1 : 0;
    }

    /// <summary>
    /// A GLX context with the visual of the DC's window.
    /// </summary>
    public static HGLRC__* wglCreateContext(HDC__* hDC)
    {
        DC dc = getHandle(hDC) as DC;
        if (dc == null || dc.m_hWnd == IntPtr.Zero) return null;
        IntPtr dpy = display();
        lock (s_xlock)
        {
            // XWindowAttributes: six ints, then Visual* at offset 24 on 32 and 64 bits.
            byte* attr = stackalloc byte[256];
            if (XGetWindowAttributes(dpy, dc.m_hWnd, attr) == 0) return null;
            IntPtr visual = *(IntPtr*)(attr + 24);
            // XVisualInfo template: Visual*, then the VisualID (an unsigned long).
            byte* tmpl = stackalloc byte[128];
            for (int i = 0; i < 128; i++) tmpl[i] = 0;
            *(IntPtr*)(tmpl + IntPtr.Size) = XVisualIDFromVisual(visual);
            int n = 0;
            IntPtr vi = XGetVisualInfo(dpy, (IntPtr)1 /* VisualIDMask */, tmpl, &n);
            if (vi == IntPtr.Zero) return null;
            IntPtr ctx = glXCreateContext(dpy, vi, IntPtr.Zero, 1);
            XFree(vi);
            if (ctx == IntPtr.Zero) return null;
            return (HGLRC__*)newHandle(new GLRC { m_ctx = ctx, m_hWnd = dc.m_hWnd });
        }
    }

    /// <summary>
    /// A null context releases the current one.
    /// </summary>
    public static int wglMakeCurrent(void* hDC, HGLRC__* hGLRC)
    {
        IntPtr dpy = display();
        if (hGLRC == null)
        {
            s_hCurrentDC = null;
            lock (s_xlock) return glXMakeCurrent(dpy, IntPtr.Zero, IntPtr.Zero);
        }
        GLRC rc = getHandle(hGLRC) as GLRC;
        if (rc == null) return 0;
        DC dc = getHandle(hDC) as DC;
        IntPtr hWnd = dc != null && dc.m_hWnd != IntPtr.Zero ? dc.m_hWnd : rc.m_hWnd;
        s_hCurrentDC = hDC;
        fitClientSize(dpy, hWnd);
        lock (s_xlock) return glXMakeCurrent(dpy, hWnd, rc.m_ctx);
    }

    /// <summary>
    /// WGL draws to the window's client area, and GL counts rows from the drawable's bottom. With no
    /// window manager, Mono gives a form's client X window the form's outer size (648x507 for a
    /// 640x480 client area, in a 640x480 outer X window), so the window is sized to its client area.
    /// </summary>
    private static void fitClientSize(IntPtr dpy, IntPtr hWnd)
    {
        System.Windows.Forms.Control c = System.Windows.Forms.Control.FromHandle(hWnd);
        if (c == null) return;
        System.Drawing.Size size = c.ClientSize;
        byte* attr = stackalloc byte[256];
        lock (s_xlock)
        {
            // XWindowAttributes: x, y, width, height, ...
            if (size.Width > 0 && size.Height > 0 && XGetWindowAttributes(dpy, hWnd, attr) != 0 && (*(int*)(attr + 8) != size.Width || *(int*)(attr + 12) != size.Height))
                XResizeWindow(dpy, hWnd, (uint)size.Width, (uint)size.Height);
        }
    }

    public static HDC__* wglGetCurrentDC()
    {
        return (HDC__*)s_hCurrentDC;
    }

    /// <summary>
    /// Swaps the DC's window, or the current drawable for a DC the stand-in did not hand out.
    /// </summary>
    public static int SwapBuffers(HDC__* hDC)
    {
        DC dc = getHandle(hDC) as DC;
        IntPtr hWnd = dc != null && dc.m_hWnd != IntPtr.Zero ? dc.m_hWnd : glXGetCurrentDrawable();
        if (hWnd == IntPtr.Zero) return 0;
        IntPtr dpy = display();
        lock (s_xlock) glXSwapBuffers(dpy, hWnd);
        return 1;
    }

    [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(IntPtr name);
    [DllImport("libX11.so.6")] private static extern int XGetWindowAttributes(IntPtr dpy, IntPtr w, byte* attr);
    [DllImport("libX11.so.6")] private static extern int XResizeWindow(IntPtr dpy, IntPtr w, uint width, uint height);
    [DllImport("libX11.so.6")] private static extern IntPtr XVisualIDFromVisual(IntPtr visual);
    [DllImport("libX11.so.6")] private static extern IntPtr XGetVisualInfo(IntPtr dpy, IntPtr mask, byte* tmpl, int* n);
    [DllImport("libX11.so.6")] private static extern int XFree(IntPtr data);
    [DllImport("libGL.so.1")] private static extern IntPtr glXCreateContext(IntPtr dpy, IntPtr vis, IntPtr share, int direct);
    [DllImport("libGL.so.1")] private static extern int glXMakeCurrent(IntPtr dpy, IntPtr drawable, IntPtr ctx);
    [DllImport("libGL.so.1")] private static extern void glXSwapBuffers(IntPtr dpy, IntPtr drawable);
    [DllImport("libGL.so.1")] private static extern IntPtr glXGetCurrentDrawable();
}
