// Stand-in for the Windows API: the gdi32 drawing calls (pens, brushes, fonts, text, pixels, bitmaps,
// BitBlt), user32 PostMessageA, winmm's multimedia timer and glPointSize that part 001's nstu.lib,
// nstu.libGDI, nstu.TULib and nsj.lib call. Drawing goes through System.Drawing onto the bitmap selected
// into the DC, or onto the DC's window; text is always drawn with a transparent background.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

/// <summary>The callback of timeSetEvent.</summary>
public delegate void LPTIMECALLBACK(uint uTimerID, uint uMsg, uint dwUser, uint dw1, uint dw2);

public static unsafe partial class Module1
{
    /// <summary>What a DC carries besides its selections: the text colour and the pen position.</summary>
    private sealed class DCState
    {
        public uint m_crText;
        public int m_x, m_y;
    }

    private static readonly ConditionalWeakTable<DC, DCState> s_dcState = new ConditionalWeakTable<DC, DCState>();

    private static DCState stateOf(DC dc)
    {
        return s_dcState.GetOrCreateValue(dc);
    }

    private static Color colorOf(uint cr)
    {
        return Color.FromArgb((int)(cr & 0xff), (int)(cr >> 8 & 0xff), (int)(cr >> 16 & 0xff));
    }

    /// <summary>Drawing on the DC's bitmap, or on its window; null for neither.</summary>
    private static System.Drawing.Graphics graphicsOf(DC dc)
    {
        if (dc == null) return null;
        Bitmap bmp = getHandle(dc.m_hBitmap) as Bitmap;
        if (bmp != null) return System.Drawing.Graphics.FromImage(bmp);
        Control c = Control.FromHandle(dc.m_hWnd);
        return c == null ? null : c.CreateGraphics();
    }

    // ---- gdi32 ----

    public static int BitBlt(void* hdc, int x, int y, int cx, int cy, void* hdcSrc, int x1, int y1, uint rop)
    {
        return StretchBlt(hdc, x, y, cx, cy, hdcSrc, x1, y1, cx, cy, rop);
    }

    public static void* CreateCompatibleBitmap(void* hdc, int cx, int cy)
    {
        return newHandle(new Bitmap(Math.Max(cx, 1), Math.Max(cy, 1)));
    }

    /// <summary>
    /// A bitmap from an uncompressed DIB (CBM_INIT, DIB_RGB_COLORS): the BITMAPINFO with its colour
    /// table and the bits are put back together as a BMP file for System.Drawing to read.
    /// </summary>
    public static void* CreateDIBitmap(void* hdc, void* pbmih, uint flInit, void* pjBits, void* pbmi, uint iUsage)
    {
        int* bih = (int*)pbmi;
        int bits = ((short*)pbmi)[7];
        // biClrUsed colours, else 2^bits up to 8 bits; BI_BITFIELDS (3) has three masks instead.
        int head = bih[0] + 4 * (bih[8] != 0 ? bih[8] : bits <= 8 ? 1 << bits : bih[4] == 3 ? 3 : 0);
        int size = (bih[1] * bits + 31) / 32 * 4 * Math.Abs(bih[2]);
        byte[] bmp = new byte[14 + head + size];
        bmp[0] = (byte)'B';
        bmp[1] = (byte)'M';
        BitConverter.GetBytes(bmp.Length).CopyTo(bmp, 2);
        BitConverter.GetBytes(14 + head).CopyTo(bmp, 10);
        Marshal.Copy((IntPtr)pbmi, bmp, 14, head);
        Marshal.Copy((IntPtr)pjBits, bmp, 14 + head, size);
        return newHandle(new Bitmap(new System.IO.MemoryStream(bmp)));
    }

    /// <summary>
    /// For a bitmap, fills the BITMAP: type 0, width, height, bytes a row, 1 plane, bits a pixel and
    /// a null bits pointer (its last field). 0 for other handles.
    /// </summary>
    public static int GetObjectA(void* h, int c, void* pv)
    {
        Bitmap b = getHandle(h) as Bitmap;
        if (b == null) return 0;
        int bits = Image.GetPixelFormatSize(b.PixelFormat);
        int* p = (int*)pv;
        p[0] = 0;
        p[1] = b.Width;
        p[2] = b.Height;
        p[3] = (b.Width * bits + 15) / 16 * 2;
        ((ushort*)pv)[8] = 1;
        ((ushort*)pv)[9] = (ushort)bits;
        *(void**)((byte*)pv + c - sizeof(void*)) = null;
        return c;
    }

    public static void* CreatePen(int iStyle, int cWidth, uint color)
    {
        return newHandle(new Pen(colorOf(color), Math.Max(cWidth, 1)));
    }

    public static void* CreateSolidBrush(uint color)
    {
        return newHandle(new SolidBrush(colorOf(color)));
    }

    /// <summary>A face that is not installed (MS Gothic) gives IPAGothic, a gothic face whose half-width
    /// characters are half the font size wide, as the parts lay their text out.</summary>
    public static HFONT__* CreateFontA(int cHeight, int cWidth, int cEscapement, int cOrientation, int cWeight, uint bItalic, uint bUnderline, uint bStrikeOut, uint iCharSet, uint iOutPrecision, uint iClipPrecision, uint iQuality, uint iPitchAndFamily, string pszFaceName)
    {
        FontFamily ff;
        try
        {
            ff = new FontFamily(pszFaceName);
        }
        catch (ArgumentException)
        {
            ff = new FontFamily("IPAGothic");
        }
        FontStyle fs = (cWeight >= 700 ? FontStyle.Bold : FontStyle.Regular) | (bItalic != 0 ? FontStyle.Italic : FontStyle.Regular);
        return (HFONT__*)newHandle(new Font(ff, Math.Max(Math.Abs(cHeight), 1), fs, GraphicsUnit.Pixel));
    }

    /// <summary>rc points at a RECT: left, top, right, bottom.</summary>
    public static int FillRect(void* hDC, int* rc, void* hbr)
    {
        Brush br = getHandle(hbr) as Brush;
        using (System.Drawing.Graphics g = graphicsOf(getHandle(hDC) as DC))
        {
            if (g == null || br == null) return 0;
            g.FillRectangle(br, rc[0], rc[1], rc[2] - rc[0], rc[3] - rc[1]);
        }
        return 1;
    }

    public static int MoveToEx(void* hdc, int x, int y, void* lppt)
    {
        DC dc = getHandle(hdc) as DC;
        if (dc == null) return 0;
        DCState st = stateOf(dc);
        if (lppt != null)
        {
            ((int*)lppt)[0] = st.m_x;
            ((int*)lppt)[1] = st.m_y;
        }
        st.m_x = x;
        st.m_y = y;
        return 1;
    }

    /// <summary>With the selected pen (a black one when none), from the pen position to (x, y).</summary>
    public static int LineTo(void* hdc, int x, int y)
    {
        DC dc = getHandle(hdc) as DC;
        using (System.Drawing.Graphics g = graphicsOf(dc))
        {
            if (g == null) return 0;
            DCState st = stateOf(dc);
            Pen pen = getHandle(dc.m_hObject) as Pen;
            g.DrawLine(pen != null ? pen : Pens.Black, st.m_x, st.m_y, x, y);
            st.m_x = x;
            st.m_y = y;
        }
        return 1;
    }

    public static uint SetPixel(void* hdc, int x, int y, uint color)
    {
        DC dc = getHandle(hdc) as DC;
        Bitmap bmp = dc == null ? null : getHandle(dc.m_hBitmap) as Bitmap;
        if (bmp != null)
        {
            if (x < 0 || y < 0 || x >= bmp.Width || y >= bmp.Height) return 0xFFFFFFFF;
            bmp.SetPixel(x, y, colorOf(color));
            return color;
        }
        using (System.Drawing.Graphics g = graphicsOf(dc))
        using (SolidBrush br = new SolidBrush(colorOf(color)))
        {
            if (g == null) return 0xFFFFFFFF;
            g.FillRectangle(br, x, y, 1, 1);
        }
        return color;
    }

    public static uint SetTextColor(void* hdc, uint color)
    {
        DC dc = getHandle(hdc) as DC;
        if (dc == null) return 0xFFFFFFFF;
        DCState st = stateOf(dc);
        uint old = st.m_crText;
        st.m_crText = color;
        return old;
    }

    /// <summary>c bytes of the ANSI string lpString, top-left at (x, y), in the selected font and the text colour.</summary>
    public static int TextOutA(void* hdc, int x, int y, sbyte* lpString, int c)
    {
        DC dc = getHandle(hdc) as DC;
        using (System.Drawing.Graphics g = graphicsOf(dc))
        {
            if (g == null) return 0;
            Font f = getHandle(dc.m_hObject) as Font;
            using (SolidBrush br = new SolidBrush(colorOf(stateOf(dc).m_crText)))
            {
                g.DrawString(Marshal.PtrToStringAnsi((IntPtr)lpString, c), f != null ? f : SystemFonts.DefaultFont, br, x, y, StringFormat.GenericTypographic);
            }
        }
        return 1;
    }

    /// <summary>Only bitmaps from files (IMAGE_BITMAP with LR_LOADFROMFILE, 0x10); null when it can't be read.</summary>
    public static void* LoadImageA(HINSTANCE__* hInst, string name, uint type, int cx, int cy, uint fuLoad)
    {
        if (type != 0 || (fuLoad & 0x10) == 0) return null;
        try
        {
            return newHandle(new Bitmap(name));
        }
        catch (ArgumentException)
        {
            return null;
        }
    }

    // ---- user32 ----

    /// <summary>Queues the message to the window through Windows Forms' own message queue.</summary>
    public static int PostMessageA(HWND__* hWnd, uint Msg, uint wParam, int lParam)
    {
        Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
        Type msg = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
        MethodInfo post = xplat == null || msg == null ? null : xplat.GetMethod("PostMessage", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
            null, new Type[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null);
        if (post == null) return 0;
        return (bool)post.Invoke(null, new object[] { (IntPtr)hWnd, Enum.ToObject(msg, (int)Msg), (IntPtr)wParam, (IntPtr)lParam }) ? 1 : 0;
    }

    // ---- winmm ----

    private static readonly Dictionary<uint, System.Threading.Timer> s_timers = new Dictionary<uint, System.Threading.Timer>();
    private static uint s_iNextTimer = 1;

    /// <summary>The managed timers keep their own resolution; nothing to set.</summary>
    public static uint timeBeginPeriod(uint uPeriod)
    {
        return 0;
    }

    /// <summary>
    /// Calls lpTimeProc on a pool thread after uDelay ms: once (TIME_ONESHOT), or every uDelay ms
    /// until timeKillEvent when fuEvent has TIME_PERIODIC (1). Returns the timer's id.
    /// </summary>
    public static uint timeSetEvent(uint uDelay, uint uResolution, LPTIMECALLBACK lpTimeProc, uint dwUser, uint fuEvent)
    {
        bool periodic = (fuEvent & 1) != 0;
        lock (s_timers)
        {
            uint id = s_iNextTimer++;
            s_timers[id] = new System.Threading.Timer(delegate(object o)
            {
                if (!periodic) lock (s_timers) s_timers.Remove(id);
                lpTimeProc(id, 0, dwUser, 0, 0);
            }, null, (int)uDelay, periodic ? (int)uDelay : Timeout.Infinite);
            return id;
        }
    }

    /// <summary>Stops the timer; 0, or MMSYSERR_INVALPARAM (11) for an id that is not running.</summary>
    public static uint timeKillEvent(uint uTimerID)
    {
        System.Threading.Timer t;
        lock (s_timers)
        {
            if (!s_timers.TryGetValue(uTimerID, out t)) return 11;
            s_timers.Remove(uTimerID);
        }
        t.Dispose();
        return 0;
    }

    // ---- opengl32 ----

    [DllImport("opengl32.dll")] public static extern void glPointSize(float size);
}
