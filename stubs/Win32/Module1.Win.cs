// Stand-in for the Windows API: the user32, gdi32, winmm, kernel32 and msvcrt members the parts call
// through Module1, done with what Mono has (Windows Forms, System.Drawing, System.Threading). Handles
// are small numbers in a table of the stand-in's objects, since the parts truncate handles to int.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

public static unsafe partial class Module1
{
    private static readonly Dictionary<int, object> s_handles = new Dictionary<int, object>();
    private static int s_iNextHandle = 0x10;

    internal static void* newHandle(object o)
    {
        lock (s_handles)
        {
            int h = s_iNextHandle++;
            s_handles[h] = o;
            return (void*)h;
        }
    }

    internal static object getHandle(void* h)
    {
        object o;
        lock (s_handles) return s_handles.TryGetValue((int)(long)h, out o) ? o : null;
    }

    internal static object freeHandle(void* h)
    {
        object o;
        lock (s_handles)
        {
            if (!s_handles.TryGetValue((int)(long)h, out o)) return null;
            s_handles.Remove((int)(long)h);
            return o;
        }
    }

    /// <summary>A device context: a window's (m_hWnd) or a memory one holding the selected bitmap.</summary>
    internal sealed class DC
    {
        public IntPtr m_hWnd;
        public void* m_hBitmap;
        public void* m_hObject;
    }

    // ---- user32 ----

    /// <summary>WM_DESTROY (2) ends the program's message loop.</summary>
    public static int SendMessage(HWND__* hWnd, uint Msg, uint wParam, int lParam)
    {
        if (Msg == 2) Application.Exit();
        return 0;
    }

    /// <summary>The whole client area is invalidated; the repaint comes through the message loop.</summary>
    public static int InvalidateRect(HWND__* hWnd, void* lpRect, int bErase)
    {
        Control c = Control.FromHandle((IntPtr)hWnd);
        if (c == null) return 0;
        c.Invalidate();
        return 1;
    }

    /// <summary>Shift (16), Ctrl (17) and Alt (18): negative (high bit set) while held.</summary>
    public static short GetKeyState(int nVirtKey)
    {
        Keys k = nVirtKey == 16 ? Keys.Shift : nVirtKey == 17 ? Keys.Control : nVirtKey == 18 ? Keys.Alt : Keys.None;
        return (short)(k != Keys.None && (Control.ModifierKeys & k) == k ? -128 : 0);
    }

    // ---- gdi32 ----

    public static HDC__* CreateCompatibleDC(void* hDC)
    {
        return (HDC__*)newHandle(new DC());
    }

    /// <summary>Returns the object of the same kind that was selected before.</summary>
    public static void* SelectObject(void* hDC, void* h)
    {
        DC dc = getHandle(hDC) as DC;
        if (dc == null) return null;
        void* old;
        if (getHandle(h) is Bitmap)
        {
            old = dc.m_hBitmap;
            dc.m_hBitmap = h;
        }
        else
        {
            old = dc.m_hObject;
            dc.m_hObject = h;
        }
        return old;
    }

    public static int DeleteObject(void* h)
    {
        IDisposable o = freeHandle(h) as IDisposable;
        if (o == null) return 0;
        o.Dispose();
        return 1;
    }

    public static int DeleteDC(void* hDC)
    {
        return freeHandle(hDC) is DC ? 1 : 0;
    }

    /// <summary>
    /// Copies the source DC's bitmap, stretched, to the destination DC's bitmap or window (SRCCOPY).
    /// A window GL draws to (the current drawable) gets it in its GL frame, which the next
    /// SwapBuffers shows: drawn there with GDI, the frame would cover it.
    /// </summary>
    public static int StretchBlt(void* hdcDest, int x, int y, int w, int h, void* hdcSrc, int xSrc, int ySrc, int wSrc, int hSrc, uint rop)
    {
        DC src = getHandle(hdcSrc) as DC;
        DC dst = getHandle(hdcDest) as DC;
        Bitmap bmp = src == null ? null : getHandle(src.m_hBitmap) as Bitmap;
        if (bmp == null || dst == null) return 0;
        Bitmap bmpDst = getHandle(dst.m_hBitmap) as Bitmap;
        Control c = bmpDst != null ? null : Control.FromHandle(dst.m_hWnd);
        if (bmpDst == null && c == null) return 0;
        // for GL the part inside the window, drawn into a bitmap of its own
        bool gl = c != null && glXGetCurrentDrawable() == dst.m_hWnd;
        Rectangle r = gl ? Rectangle.Intersect(new Rectangle(x, y, w, h), c.ClientRectangle) : Rectangle.Empty;
        if (gl && r.IsEmpty) return 1;
        Bitmap part = gl ? new Bitmap(r.Width, r.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb) : bmpDst;
        using (System.Drawing.Graphics g = part != null ? System.Drawing.Graphics.FromImage(part) : c.CreateGraphics())
        {
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
            g.DrawImage(bmp, new Rectangle(x - r.X, y - r.Y, w, h), xSrc, ySrc, wSrc, hSrc, GraphicsUnit.Pixel);
        }
        if (gl)
        {
            System.Drawing.Imaging.BitmapData bd = part.LockBits(new Rectangle(0, 0, r.Width, r.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // GL's rows run from the bottom
            byte[] a = new byte[r.Width * 4 * r.Height];
            for (int i = 0; i < r.Height; i++)
                Marshal.Copy(bd.Scan0 + bd.Stride * i, a, r.Width * 4 * (r.Height - 1 - i), r.Width * 4);
            part.UnlockBits(bd);
            part.Dispose();
            glWindowPos2i(r.X, c.ClientSize.Height - r.Bottom);
            fixed (byte* p = a) glDrawPixels(r.Width, r.Height, 0x80E1 /* GL_BGRA */, 0x1401 /* GL_UNSIGNED_BYTE */, p);
        }
        return 1;
    }

    // ---- winmm ----

    /// <summary>Milliseconds since the system started.</summary>
    public static uint timeGetTime()
    {
        return (uint)Environment.TickCount;
    }

    // ---- kernel32 ----

    public static void Sleep(uint dwMilliseconds)
    {
        Thread.Sleep((int)dwMilliseconds);
    }

    public static int CloseHandle(void* h)
    {
        IDisposable o = freeHandle(h) as IDisposable;
        if (o == null) return 0;
        o.Dispose();
        return 1;
    }

    // ---- msvcrt ----

    /// <summary>C++ operator new: uninitialised native memory.</summary>
    public static void* @new(uint size)
    {
        return Marshal.AllocHGlobal((IntPtr)size).ToPointer();
    }

    /// <summary>Leading white space, an optional sign, then decimal digits up to the first non-digit.</summary>
    public static int atoi(sbyte* s)
    {
        while (*s == ' ' || (*s >= '\t' && *s <= '\r')) s++;
        int sign = 1;
        if (*s == '-' || *s == '+')
        {
            if (*s == '-') sign = -1;
            s++;
        }
        int n = 0;
        for (; *s >= '0' && *s <= '9'; s++) n = unchecked(n * 10 + (*s - '0'));
        return sign * n;
    }

    /// <summary>The first c in s (the terminator counts), or null.</summary>
    public static sbyte* strchr(sbyte* s, int c)
    {
        for (; ; s++)
        {
            if (*s == (sbyte)c) return s;
            if (*s == 0) return null;
        }
    }
}
