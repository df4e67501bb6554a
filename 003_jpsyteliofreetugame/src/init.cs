/*
 * Sets up an OpenGL-drawn Windows Forms panel, a frame-counted keyboard table, and bitmap images
 * and tile sheets that are edited pixel by pixel and drawn as textures. TUPanelOGL creates its GL
 * context when constructed and registers the first instance in the static fields. On each paint it
 * binds that context, clears, and builds a projection from the static ortho, resolution and scale
 * settings, then hands drawing to the listener's wmPaint. TUKey keeps one counter per key code,
 * set by wmDown/wmUp and aged by wmTimer, and TUKeyPad reads these counters as directions and two
 * buttons. TUGameWF forwards to the static panel s_tupwf, so a panel must exist before those
 * calls.
 */
namespace jp.sytelio.free.tugame {
public class TUPanelOGL : TUPanelWF {
    /// <summary>
    /// The first panel constructed; later panels leave it unchanged.
    /// </summary>
    public static TUPanelOGL s_o = null;
    /// <summary>
    /// Rendering context created in init from the window handle; OnPaint binds it to a fresh DC on
    /// every paint.
    /// </summary>
    public unsafe HGLRC__* m_hGLRC = null;
    /// <summary>
    /// DC of the paint in progress, set in OnPaint and released at the end of that paint, so the
    /// value only means something during wmPaint.
    /// </summary>
    public System.IntPtr m_hDC;
    /// <summary>
    /// Clear colour as ARGB; it has no effect until setClear has also made m_glbClear nonzero.
    /// </summary>
    protected uint m_uiClear = new uint();
    /// <summary>
    /// Buffer mask passed to glClear; zero, the start value, makes clear() skip clearing entirely.
    /// </summary>
    protected uint m_glbClear = new uint();
    /// <summary>
    /// Requested logical view size from setOrtho; zero on an axis means ortho() uses the panel's
    /// pixel size on that axis.
    /// </summary>
    protected static float s_fOrthoW = 0f;
    protected static float s_fOrthoH = 0f;
    /// <summary>
    /// Logical view size the projection actually uses, recomputed by ortho() on every paint and
    /// read by getWidthf/getHeightf.
    /// </summary>
    protected static float s_fHeight = 0f;
    protected static float s_fWidth = 0f;
    /// <summary>
    /// When true, getOrthoW/getOrthoH widen one axis so logical units map to square pixels.
    /// </summary>
    protected static bool s_bAspectRatio = false;
    /// <summary>
    /// Design resolution from setResolution; when both axes are nonzero it takes precedence over
    /// the ortho size in ortho().
    /// </summary>
    protected static int s_iResolutionH = 0;
    protected static int s_iResolutionW = 0;
    /// <summary>
    /// Last colour set through setColor; starts with all bits set.
    /// </summary>
    public uint m_uiARGB;
    /// <summary>
    /// Drawing offset, reset to zero before each wmPaint call.
    /// </summary>
    public float m_x;
    public float m_y;
    /// <summary>
    /// Divisor applied to the view size in ortho2D/ortho3D; a value of 2 shows half as many logical
    /// units, so drawings appear twice as large.
    /// </summary>
    protected static float s_fScale = 1f;
    /// <summary>
    /// If init or sizing throws, the flag stays false and the finally block disposes the partly
    /// built control before the exception propagates.
    /// </summary>
    public TUPanelOGL(TUPanelListener tupl, int width, int height) {
        bool succeeded = false;
        try {
            init(tupl);
            this.setClientSize(width, height);
            succeeded = true;
        }
        finally {
            if (!succeeded) {
                base.Dispose(true);
            }
        }
    }
    public TUPanelOGL(TUPanelListener tupl) {
        bool succeeded = false;
        try {
            init(tupl);
            succeeded = true;
        }
        finally {
            if (!succeeded) {
                base.Dispose(true);
            }
        }
    }
    private unsafe void init(TUPanelListener tupl) {
        // Only the first panel registers itself; a later panel gets its own context, but the
        // static fields keep pointing at the first.
        if (TUPanelOGL.s_o == null) {
            TUPanelOGL.s_o = this;
        }
        // Same first-wins rule for the panel that TUGameWF's forwarding methods dereference.
        if (TUGameWF.s_tupwf == null) {
            TUGameWF.s_tupwf = this;
        }
        this.m_tupl = tupl;
        // Reading Handle here ties the context to this control's window.
        this.m_hGLRC = (HGLRC__*)TUGraphicsOGL.createContextHWnd(((System.Windows.Forms.Control)this).Handle).ToPointer();
        this.m_uiARGB = uint.MaxValue;
    }
    protected override unsafe void OnPaint(System.Windows.Forms.PaintEventArgs e) {
        // The context is made current on the window's DC only for the duration of the paint, then
        // released at the end, with the DC, so no context stays bound between paints.
        HWND__* hWnd = (HWND__*)((System.Windows.Forms.Control)this).Handle.ToPointer();
        HDC__* hDC = Module1.GetDC(hWnd);
        this.m_hDC = (System.IntPtr)hDC;
        Module1.wglMakeCurrent(hDC, this.m_hGLRC);
        Module1.glViewport(0, 0, ((System.Windows.Forms.Control)this).ClientSize.Width, ((System.Windows.Forms.Control)this).ClientSize.Height);
        // ortho() recomputes the logical size from the current client size on every paint, so a
        // resize takes effect on the next paint.
        this.clear();
        this.ortho();
        // Texture environment, matrix mode and blending are set to fixed values on every paint, so
        // state left by the previous frame's wmPaint does not carry over.
        Module1.glTexEnvf(8960, 8704, 7681f);
        Module1.glMatrixMode(5888);
        Module1.glEnable(3042);
        Module1.glBlendFunc(770, 771);
        this.m_x = 0;
        this.m_y = 0;
        // All game drawing happens inside this call, while the context is current.
        this.m_tupl.wmPaint();
        Module1.glFlush();
        Module1.SwapBuffers(hDC);
        Module1.wglMakeCurrent(hDC, null);
        Module1.ReleaseDC(hWnd, hDC);
    }
    protected void clear() {
        // Channel index 2 becomes red, 1 green, 0 blue and 3 alpha, in glClearColor's argument
        // order.
        if (this.m_glbClear != 0u) {
            Module1.glClearColor(TUGraphicsOGL.toFloat(this.m_uiClear, 2), TUGraphicsOGL.toFloat(this.m_uiClear, 1), TUGraphicsOGL.toFloat(this.m_uiClear, 0), TUGraphicsOGL.toFloat(this.m_uiClear, 3));
            Module1.glClear(this.m_glbClear);
        }
    }
    /// <summary>
    /// Both stores matter: the colour alone does nothing while the mask is zero. Once set, clearing
    /// stays on for every later paint.
    /// </summary>
    public void setClear(uint argb) {
        this.m_uiClear = argb;
        this.m_glbClear = 16640u;
    }
    /// <summary>
    /// Sets the GL drawing colour and keeps a copy in m_uiARGB.
    /// </summary>
    public void setColor(uint argb) {
        TUGraphicsOGL.setColor(argb);
        this.m_uiARGB = argb;
    }
    /// <summary>
    /// Returns the height from the latest ortho(), or the setOrtho value before the first paint, or
    /// zero if neither has run.
    /// </summary>
    public static float getHeightf() {
        float result = TUPanelOGL.s_fHeight;
        return result;
    }
    public static float getWidthf() {
        float result = TUPanelOGL.s_fWidth;
        return result;
    }
    /// <summary>
    /// With aspect ratio on, both axes take the larger units-per-pixel of the two, so the requested
    /// area fits and pixels stay square. Example: ortho 320x240 on a 640x320 panel gives 0.75 units
    /// per pixel vertically and 0.5 horizontally; the height stays 240 and getOrthoW returns
    /// 640*0.75 = 480.
    /// </summary>
    public float getOrthoH() {
        float result;
        if (!TUPanelOGL.s_bAspectRatio) {
            result = TUPanelOGL.s_fOrthoH;
        }
        else {
            float unitsPerPixelH = TUPanelOGL.s_fOrthoH / (float)this.getHeightp();
            float unitsPerPixelW = TUPanelOGL.s_fOrthoW / (float)this.getWidthp();
            if (unitsPerPixelH >= unitsPerPixelW) {
                result = TUPanelOGL.s_fOrthoH;
            }
            else {
                // Width has the larger scale, so the height grows to the panel's pixel height at
                // that scale.
                result = (float)this.getHeightp() * unitsPerPixelW;
            }
        }
        return result;
    }
    /// <summary>
    /// Mirror of getOrthoH: the width is kept when it has the larger units-per-pixel, otherwise it
    /// grows to match the height's scale.
    /// </summary>
    public float getOrthoW() {
        float result;
        if (!TUPanelOGL.s_bAspectRatio) {
            result = TUPanelOGL.s_fOrthoW;
        }
        else {
            float unitsPerPixelH = TUPanelOGL.s_fOrthoH / (float)this.getHeightp();
            float unitsPerPixelW = TUPanelOGL.s_fOrthoW / (float)this.getWidthp();
            // On a tie both methods keep the requested size.
            if (unitsPerPixelH <= unitsPerPixelW) {
                result = TUPanelOGL.s_fOrthoW;
            }
            else {
                result = (float)this.getWidthp() * unitsPerPixelH;
            }
        }
        return result;
    }
    /// <summary>
    /// Converts row y counted from the top to a row counted from the opposite edge before reading;
    /// on a 480-pixel-high panel, y = 0 reads row 479.
    /// </summary>
    public uint getPixel(int x, int y) {
        int flippedY = this.getHeightp() - y - 1;
        uint argb = TUGraphicsOGL.getPixel(x, flippedY);
        return argb;
    }
    public static void setAspectRatio(bool b) {
        TUPanelOGL.s_bAspectRatio = b;
    }
    /// <summary>
    /// Takes the logical view size from the design resolution if set, otherwise from the setOrtho
    /// size, otherwise from the client pixels, then loads the 2D projection.
    /// </summary>
    public void ortho() {
        if (TUPanelOGL.s_iResolutionW != 0 && TUPanelOGL.s_iResolutionH != 0) {
            float factorW = (float)((System.Windows.Forms.Control)this).ClientSize.Width / (float)TUPanelOGL.s_iResolutionW;
            float factorH = (float)((System.Windows.Forms.Control)this).ClientSize.Height / (float)TUPanelOGL.s_iResolutionH;
            // The axis with the smaller pixel factor keeps its design size exactly and the other
            // axis is extended, so the whole design area stays visible. Example: resolution
            // 320x240 in an 800x480 client gives factors 2.5 and 2; the height stays 240 and the
            // width becomes 800/2 = 400.
            if (factorW < factorH) {
                TUPanelOGL.s_fWidth = TUPanelOGL.s_iResolutionW;
                TUPanelOGL.s_fHeight = (float)((System.Windows.Forms.Control)this).ClientSize.Height / factorW;
            }
            else {
                TUPanelOGL.s_fWidth = (float)((System.Windows.Forms.Control)this).ClientSize.Width / factorH;
                TUPanelOGL.s_fHeight = TUPanelOGL.s_iResolutionH;
            }
        }
        else {
            // Each axis is decided on its own, so one axis can follow the client pixels while the
            // other uses the ortho size.
            if (TUPanelOGL.s_fOrthoW == 0.0) {
                TUPanelOGL.s_fWidth = ((System.Windows.Forms.Control)this).ClientSize.Width;
            }
            else {
                TUPanelOGL.s_fWidth = this.getOrthoW();
            }
            if (TUPanelOGL.s_fOrthoH == 0.0) {
                TUPanelOGL.s_fHeight = ((System.Windows.Forms.Control)this).ClientSize.Height;
            }
            else {
                TUPanelOGL.s_fHeight = this.getOrthoH();
            }
        }
        TUPanelOGL.ortho2D();
    }
    /// <summary>
    /// Puts the origin at the top-left with y growing downward, because the projection's top edge
    /// is 0 and its bottom edge is the scaled view height; the modelview is reset to identity.
    /// </summary>
    public static void ortho2D() {
        Module1.glMatrixMode(5889);
        Module1.glLoadIdentity();
        Module1.glOrtho(0.0, (double)TUPanelOGL.s_fWidth / (double)TUPanelOGL.s_fScale, (double)TUPanelOGL.s_fHeight / (double)TUPanelOGL.s_fScale, 0.0, -32768.0, 32767.0);
        Module1.glMatrixMode(5888);
        Module1.glLoadIdentity();
        Module1.glDisable(2929);
        Module1.glDisable(2884);
    }
    /// <summary>
    /// Centres the origin in the view with y growing upward, since the vertical bounds run from
    /// -halfH to halfH; for example a 400x240 view at scale 1 spans x from -200 to 200. It enables
    /// the two capabilities ortho2D disables and sets the culled face.
    /// </summary>
    public static void ortho3D() {
        Module1.glMatrixMode(5889);
        Module1.glLoadIdentity();
        float halfW = (float)((double)TUPanelOGL.s_fWidth / (double)TUPanelOGL.s_fScale / 2.0);
        float halfH = (float)((double)TUPanelOGL.s_fHeight / (double)TUPanelOGL.s_fScale / 2.0);
        Module1.glOrtho(-halfW, halfW, -halfH, halfH, -32768.0, 65536.0);
        Module1.glMatrixMode(5888);
        Module1.glLoadIdentity();
        Module1.glEnable(2929);
        Module1.glEnable(2884);
        Module1.glCullFace(1029);
    }
    public static float setMag(float m) {
        float result = TUGraphicsOGL.setMag(m);
        return result;
    }
    /// <summary>
    /// Takes effect at the next ortho2D/ortho3D call, which happens on the next paint.
    /// </summary>
    public static void setScale(float mag) {
        TUPanelOGL.s_fScale = mag;
    }
    /// <summary>
    /// Also seeds the logical size while it is still zero, so getWidthf/getHeightf return a value
    /// before the first paint; once nonzero, ortho() is left to update it.
    /// </summary>
    public static void setOrtho(float width, float height) {
        TUPanelOGL.s_fOrthoW = width;
        TUPanelOGL.s_fOrthoH = height;
        if (TUPanelOGL.s_fHeight == 0.0) {
            TUPanelOGL.s_fHeight = height;
        }
        if (TUPanelOGL.s_fWidth == 0.0) {
            TUPanelOGL.s_fWidth = width;
        }
    }
    /// <summary>
    /// Zero on either axis turns the resolution mode off in ortho().
    /// </summary>
    public static void setResolution(int width, int height) {
        TUPanelOGL.s_iResolutionW = width;
        TUPanelOGL.s_iResolutionH = height;
    }
}
/// <summary>
/// Each slot holds a signed frame count: positive while the key is held (1 on press, counting up to
/// 127 and then staying there), negative after release (-1, then down to -128, then back to 0), and
/// 0 when idle.
/// </summary>
public class TUKey {
    public static sbyte[] s_sbaKey;
    /// <summary>
    /// Ages every key by one tick, so counts measure calls to this method. A key released at -1
    /// reaches -128 after 127 ticks and is reset to 0 on the next tick.
    /// </summary>
    public static void wmTimer() {
        for (int i = TUKey.s_sbaKey.Length - 1; i >= 0; --i) {
            sbyte count = TUKey.s_sbaKey[i];
            // Held key: counts up, stopping at 127 so the sbyte never wraps.
            if (count > ((sbyte)0)) {
                if (count != ((sbyte)127)) {
                    TUKey.s_sbaKey[i] = (sbyte)(TUKey.s_sbaKey[i] + 1);
                    continue;
                }
                continue;
            }
            // Zero stays zero.
            if (count >= ((sbyte)0)) {
                continue;
            }
            // A released key at the lowest value is cleared, since decrementing it would overflow.
            if (count == ((sbyte)-128)) {
                TUKey.s_sbaKey[i] = 0;
            }
            else {
                TUKey.s_sbaKey[i] = (sbyte)(TUKey.s_sbaKey[i] - 1);
            }
        }
    }
    /// <summary>
    /// Max keeps a held key's running count if wmDown is called again while it is held; a released
    /// or idle key restarts at 1. The code must be below 256.
    /// </summary>
    public static void wmDown(int code) {
        TUKey.s_sbaKey[code] = (sbyte)System.Math.Max((int)TUKey.s_sbaKey[code], 1);
    }
    /// <summary>
    /// Release always restarts the negative count at -1, whatever the held count was.
    /// </summary>
    public static void wmUp(int code) {
        TUKey.s_sbaKey[code] = -1;
    }
    static TUKey() {
        // One slot per key code (Keys.KeyCode values run below 256).
        TUKey.s_sbaKey = new sbyte[256];
    }
}
public class TUKeyPad : TUKey {
    /// <summary>
    /// Builds a 4-bit mask (right 1, up 2, left 4, down 8) and maps it to a direction in eighths of
    /// a turn counterclockwise from right: 0 right, 2 up, 4 left, 6 down, odd values for diagonals.
    /// Opposite keys cancel, so right+left gives -1 and right+up+left gives 2; -1 also means no
    /// key.
    /// </summary>
    public static int getAngle8() {
        int mask = 0;
        int[] angles = null;
        angles = new int[]
        {
            -1,
            0,
            2,
            1,
            4,
            -1,
            3,
            2,
            6,
            7,
            -1,
            0,
            5,
            6,
            4,
            -1
        };
        if (TUKeyPad.isRight()) {
            mask |= 1;
        }
        if (TUKeyPad.isUp()) {
            mask |= 2;
        }
        if (TUKeyPad.isLeft()) {
            mask |= 4;
        }
        if (TUKeyPad.isDown()) {
            mask |= 8;
        }
        int result = angles[mask];
        return result;
    }
    public static sbyte getA() {
        // Takes the larger of two key slots, so the button reads held if either key is held; it is
        // negative only when both keys are in their released count.
        sbyte result = (sbyte)System.Math.Max((int)TUKey.s_sbaKey[90], (int)TUKey.s_sbaKey[13]);
        return result;
    }
    public static sbyte getB() {
        sbyte result = (sbyte)System.Math.Max((int)TUKey.s_sbaKey[27], (int)TUKey.s_sbaKey[88]);
        return result;
    }
    public static sbyte getRight() {
        sbyte result = TUKey.s_sbaKey[39];
        return result;
    }
    public static sbyte getLeft() {
        sbyte result = TUKey.s_sbaKey[37];
        return result;
    }
    public static sbyte getDown() {
        sbyte result = TUKey.s_sbaKey[40];
        return result;
    }
    public static sbyte getUp() {
        sbyte result = TUKey.s_sbaKey[38];
        return result;
    }
    /// <summary>
    /// Only a positive count counts as pressed; the negative after-release values read as false.
    /// </summary>
    public static bool isA() {
        return TUKeyPad.getA() > 0;
    }
    public static bool isB() {
        return TUKeyPad.getB() > 0;
    }
    public static bool isRight() {
        return TUKeyPad.getRight() > 0;
    }
    public static bool isLeft() {
        return TUKeyPad.getLeft() > 0;
    }
    public static bool isDown() {
        return TUKeyPad.getDown() > 0;
    }
    public static bool isUp() {
        return TUKeyPad.getUp() > 0;
    }
}
public class TUGameWF {
    public static TUGameWF s_o = null;
    public static TUPanelWF s_tupwf = null;
    /// <summary>
    /// Each new instance replaces s_o, so it always refers to the most recent game object.
    /// </summary>
    public TUGameWF() {
        TUGameWF.s_o = this;
    }
    public virtual void wmKeyDown(System.Windows.Forms.Keys code) {
    }
    public virtual void wmKeyUp(System.Windows.Forms.Keys code) {
    }
    public static void clearResolution(System.Drawing.Bitmap bmp) {
        System.Console.WriteLine("TUGameWF#clearResolution");
        TUGameWF.s_tupwf.clearResolution(bmp);
    }
    public int getHeightp() {
        int result = TUGameWF.s_tupwf.getHeightp();
        return result;
    }
    public int getWidthp() {
        int result = TUGameWF.s_tupwf.getWidthp();
        return result;
    }
    /// <summary>
    /// Logs the request, loads the file, and when cr is true passes the bitmap to the panel's
    /// clearResolution before returning it.
    /// </summary>
    public static System.Drawing.Bitmap readBMP(string fname, bool cr) {
        System.Drawing.Bitmap bitmap = null;
        System.Console.WriteLine(string.Concat(new string[]
        {
            "TUGameWF#readBMP ST ",
            fname,
            " ",
            cr.ToString()
        }));
        bitmap = TUGameWF.readBMP(fname);
        if (cr) {
            TUGameWF.clearResolution(bitmap);
        }
        System.Drawing.Bitmap result = bitmap;
        return result;
    }
    public static System.Drawing.Bitmap readBMP(string fname) {
        // The name is appended directly to the application base directory, so it must be relative
        // to that directory; a missing file makes the Bitmap constructor throw.
        System.Drawing.Bitmap result = new System.Drawing.Bitmap(System.AppDomain.CurrentDomain.BaseDirectory + fname);
        return result;
    }
    public void repaint() {
        // Only invalidates; the drawing itself happens later in OnPaint.
        TUGameWF.s_tupwf.Invalidate();
    }
    public static void setDesktopLocation(int x, int y) {
        TUGameWF.s_tupwf.setDesktopLocation(x, y);
    }
    static TUGameWF() {
    }
}
/// <summary>
/// Wraps either a Bitmap, which is edited pixel by pixel and drawn as a texture, or, with no
/// bitmap, a shape with an optional colour.
/// </summary>
public class TUImage : TU2DDraw {
    /// <summary>
    /// Texture built from m_bmp on the first draw and reused by later draws.
    /// </summary>
    private TUTexture m_tex;
    public TUColor m_tuc;
    public TU2DShape m_tu2ds;
    public System.Drawing.Bitmap m_bmp;
    public TUImage(System.Drawing.Bitmap bmp) {
        this.m_bmp = bmp;
    }
    public TUImage(int width, int height) {
        this.init(width, height);
    }
    public TUImage(string fname) {
        this.m_bmp = TUGameWF.readBMP(fname, true);
    }
    public TUImage(TU2DShape tu2ds) {
        this.m_tu2ds = tu2ds;
    }
    public TUImage() {
    }
    /// <summary>
    /// One image per name, in the same order, each loaded with cr set to true.
    /// </summary>
    public static TUImage[] create(string[] fname) {
        TUImage[] images = null;
        int count = fname.Length;
        images = new TUImage[count];
        for (int i = 0; i < count; ++i) {
            images[i] = new TUImage(fname[i]);
        }
        TUImage[] result = images;
        return result;
    }
    /// <summary>
    /// Flood fill from (x, y): a visited array marks reached pixels, and each pass spreads from
    /// every visited pixel to those of its four neighbours that still have argbTarget. Pixels are
    /// marked before painting, so the loop ends even when argbFill equals argbTarget.
    /// </summary>
    public void fill(float x, float y, uint argbFill, uint argbTarget) {
        bool changed = true;
        bool[] visited = null;
        visited = new bool[this.getWidth() * this.getHeight()];
        visited[this.getIndex(x, y)] = true;
        int left = (int)x;
        int top = (int)y;
        int right = (int)x;
        int bottom = (int)y;
        // At the start of a pass every visited pixel lies inside the box, because a pass can only
        // mark pixels one step outside it and the box then grows by one on each side. A pass that
        // marks nothing ends the fill.
        while (changed) {
            changed = false;
            for (int i = top; i <= bottom; ++i) {
                for (int j = left; j <= right; ++j) {
                    int index = this.getIndex((float)j, (float)i);
                    // Index -1 covers the cells of the growing box that fall outside the image.
                    if (index < 0 || !visited[index]) {
                        continue;
                    }
                    changed |= this.fill_sub(visited, j - 1, i, argbFill, argbTarget);
                    changed |= this.fill_sub(visited, j + 1, i, argbFill, argbTarget);
                    changed |= this.fill_sub(visited, j, i - 1, argbFill, argbTarget);
                    changed |= this.fill_sub(visited, j, i + 1, argbFill, argbTarget);
                }
            }
            --left;
            ++right;
            --top;
            ++bottom;
        }
    }
    /// <summary>
    /// Draws the bitmap as a texture at (x, y) in its own size; with no bitmap the shape is drawn
    /// in the image's colour (the colour swatch chips).
    /// </summary>
    public unsafe void draw(float x, float y) {
        // With no bitmap, m_tu2ds must be set; the colour, when present, is applied to the shape
        // before each draw.
        if (this.m_bmp == null) {
            if (this.m_tuc != null) {
                this.m_tu2ds.set(this.m_tuc);
            }
            this.m_tu2ds.draw(x, y);
            return;
        }
        if (this.m_tex == null) {
            this.m_tex = new TUTexture(this.m_bmp);
        }
        this.m_tex.Bind();
        // Texture row 0 is the bitmap's top row; the order follows fillRect's vertices.
        float* tex = stackalloc float[] { 0f, 1f, 0f, 0f, 1f, 1f, 1f, 0f };
        Module1.glEnable(3553);
        TUGraphicsOGL.fillRect(x, y, (float)this.getWidth(), (float)this.getHeight(), tex);
        Module1.glDisable(3553);
    }
    /// <summary>
    /// Returns true only when it marks and paints a new pixel; a point out of range, already
    /// visited, or of a colour other than argbTarget returns false and changes nothing.
    /// </summary>
    public bool fill_sub(bool[] ba, int v, int w, uint argbFill, uint argbTarget) {
        int index = this.getIndex((float)v, (float)w);
        bool result;
        if (index < 0 || ba[index] || this.getPixel((float)v, (float)w) != argbTarget) {
            result = false;
        }
        else {
            ba[index] = true;
            this.setPixel((float)v, (float)w, argbFill);
            result = true;
        }
        return result;
    }
    /// <summary>
    /// Row-major index, or -1 outside the bitmap. The casts truncate toward zero, so x = -0.5 falls
    /// in column 0. Example: width 10 and (3, 2) give 2*10+3 = 23.
    /// </summary>
    public int getIndex(float x, float y) {
        int col = (int)x;
        int row = (int)y;
        int result;
        if (col < 0 || row < 0 || col >= this.getWidth() || row >= this.getHeight()) {
            result = -1;
        }
        else {
            result = row * this.getWidth() + col;
        }
        return result;
    }
    public uint getPixel(float x, float y) {
        // Reinterprets the signed ARGB value as uint, matching the bit layout setPixel writes.
        uint result = (uint)this.m_bmp.GetPixel((int)x, (int)y).ToArgb();
        return result;
    }
    public static System.Drawing.Bitmap getSubimage(System.Drawing.Bitmap bmp, int x, int y, int w, int h) {
        // The new Bitmap keeps the source's pixel format.
        System.Drawing.Bitmap result = bmp.Clone(new System.Drawing.Rectangle(x, y, w, h), bmp.PixelFormat);
        return result;
    }
    public TUImage getSubimage(int x, int y, int w, int h) {
        TUImage result = new TUImage(TUImage.getSubimage(this.m_bmp, x, y, w, h));
        return result;
    }
    public int getHeight() {
        int result = this.m_bmp.Height;
        return result;
    }
    public int getWidth() {
        int result = this.m_bmp.Width;
        return result;
    }
    public void init(int width, int height) {
        this.m_bmp = new System.Drawing.Bitmap(width, height);
    }
    public void set(TU2DShape tu2ds, TUColor tuc) {
        this.m_tu2ds = tu2ds;
        this.m_tuc = tuc;
    }
    public void set(TU2DShape tu2ds) {
        this.m_tu2ds = tu2ds;
    }
    /// <summary>
    /// Paints both endpoints, then steps one pixel at a time along the axis with the longer span (x
    /// on a tie) from the smaller end, interpolating the other coordinate. Example: (0,0) to (4,2)
    /// steps x = 0.5, 1.5, 2.5, 3.5 with y = 0.25, 0.75, 1.25, 1.75, giving pixels (0,0), (1,0),
    /// (2,1), (3,1) plus the endpoint (4,2).
    /// </summary>
    public void setLine(float x1, float y1, float x2, float y2, uint argb) {
        this.setPixel(x1, y1, argb);
        this.setPixel(x2, y2, argb);
        float spanX;
        // Absolute differences, computed in double.
        if ((double)x1 - (double)x2 < 0.0) {
            spanX = (float)(-((double)x1 - (double)x2));
        }
        else {
            spanX = (float)((double)x1 - (double)x2);
        }
        float spanY;
        if ((double)y1 - (double)y2 < 0.0) {
            spanY = (float)(-((double)y1 - (double)y2));
        }
        else {
            spanY = (float)((double)y1 - (double)y2);
        }
        if (spanX < spanY) {
            // Both coordinates swap together, so the loop always runs toward larger y along the
            // same line.
            if ((double)y2 < (double)y1) {
                float swap = y1;
                y1 = y2;
                y2 = swap;
                swap = x1;
                x1 = x2;
                x2 = swap;
            }
            float dx = (float)((double)x2 - (double)x1);
            float dy = (float)((double)y2 - (double)y1);
            // Sampling starts at the pixel center (truncated start + 0.5), and dy cannot be zero
            // here because the longer axis has a nonzero span. When both endpoints coincide the
            // other branch runs, and its loop still starts at x1+0.5, past x2, so only the
            // endpoints are drawn.
            for (float y = (float)((float)(int)y1 + 0.5); (double)y <= (double)y2; y = (float)((double)y + 1.0)) {
                this.setPixel((float)((double)x1 + (double)dx * ((double)y - (double)y1) / (double)dy), y, argb);
            }
        }
        else {
            // Same swap, so the loop runs toward larger x.
            if ((double)x2 < (double)x1) {
                float swap = y1;
                y1 = y2;
                y2 = swap;
                swap = x1;
                x1 = x2;
                x2 = swap;
            }
            float dx = (float)((double)x2 - (double)x1);
            float dy = (float)((double)y2 - (double)y1);
            for (float x = (float)((float)(int)x1 + 0.5); (double)x <= (double)x2; x = (float)((double)x + 1.0)) {
                this.setPixel(x, (float)((double)y1 + (double)dy * ((double)x - (double)x1) / (double)dx), argb);
            }
        }
    }
    /// <summary>
    /// Returns false and changes nothing for points outside the bitmap; coordinates truncate as in
    /// getIndex. The uint cast to int keeps the same bits for FromArgb.
    /// </summary>
    public bool setPixel(float x, float y, uint argb) {
        int col = (int)x;
        int row = (int)y;
        bool result;
        if (col < 0 || row < 0 || col >= this.getWidth() || row >= this.getHeight()) {
            result = false;
        }
        else {
            System.Drawing.Color color = System.Drawing.Color.FromArgb((int)argb);
            this.m_bmp.SetPixel(col, row, color);
            result = true;
        }
        return result;
    }
}
/// <summary>
/// Treats one image as a sheet of equal tiles, cut and cached on first use, or holds one
/// filled-rectangle swatch per colour; m_idx selects what draw(x, y) shows.
/// </summary>
public class TUImageChip : TU2DTransform {
    private TUImage m_tui;
    /// <summary>
    /// Cache of cut tiles or swatch images, one slot per index.
    /// </summary>
    private TUImage[] m_tuia;
    private int m_width;
    private int m_height;
    private int m_idx;
    public TUImageChip(TUImage tui, int width, int height) {
        this.init(tui, width, height);
    }
    public TUImageChip(string fname, int width, int height) {
        this.init(new TUImage(fname), width, height);
    }
    public TUImageChip(int width, int height, TUColor[] tuca, TU2DShape tu2ds) {
        this.init(null, width, height);
        this.m_tuia = new TUImage[tuca.Length];
        this.set(tuca, tu2ds);
    }
    public TUImageChip(int width, int height, TUColor[] tuca) {
        this.init(null, width, height);
        this.m_tuia = new TUImage[tuca.Length];
        this.set(tuca);
    }
    public TUImageChip(int width, int height) {
        this.init(null, width, height);
    }
    /// <summary>
    /// Whole tiles across the sheet; a partial tile at the right edge is dropped by the integer
    /// division. Zero when there is no sheet.
    /// </summary>
    public int column() {
        int result;
        if (this.m_tui == null) {
            result = 0;
        }
        else {
            result = (int)this.m_tui.getWidth() / this.m_width;
        }
        return result;
    }
    public static TUImageChip[] create(TUImage[] tuia, int width, int height) {
        TUImageChip[] chips = null;
        int count = tuia.Length;
        chips = new TUImageChip[count];
        for (int i = 0; i < count; ++i) {
            chips[i] = new TUImageChip(tuia[i], width, height);
        }
        TUImageChip[] result = chips;
        return result;
    }
    public static TUImageChip[] create(string[] fna, int width, int height) {
        TUImageChip[] result = TUImageChip.create(TUImage.create(fna), width, height);
        return result;
    }
    /// <summary>
    /// One chip per CSV row: column 0 holds the file name (trimmed), columns 1 and 2 the tile width
    /// and height.
    /// </summary>
    public static TUImageChip[] create(TUCSV csv) {
        TUImageChip[] chips = null;
        chips = new TUImageChip[csv.row()];
        for (int i = 0; i < chips.Length; ++i) {
            chips[i] = TUImageChip.create(csv, i);
        }
        TUImageChip[] result = chips;
        return result;
    }
    public static TUImageChip[] create(string[][] arg) {
        TUImageChip[] chips = null;
        chips = new TUImageChip[arg.Length];
        for (int i = 0; i < arg.Length; ++i) {
            chips[i] = TUImageChip.create(arg[i]);
        }
        TUImageChip[] result = chips;
        return result;
    }
    public static TUImageChip create(TUCSV csv, int row) {
        TUImageChip result = new TUImageChip(csv.get(row, 0).Trim(), csv.parseInt(row, 1), csv.parseInt(row, 2));
        return result;
    }
    /// <summary>
    /// Same layout as a CSV row; Convert.ToInt32 throws on text that is not a number.
    /// </summary>
    public static TUImageChip create(string[] arg) {
        TUImageChip result = new TUImageChip(arg[0], System.Convert.ToInt32(arg[1]), System.Convert.ToInt32(arg[2]));
        return result;
    }
    public void draw(int idx, float x, float y) {
        // Adds the chip's own position m_x, m_y to the given offset.
        float drawX = (float)((double)this.m_x + (double)x);
        float drawY = (float)((double)this.m_y + (double)y);
        this.getImage(idx).draw(drawX, drawY);
    }
    public override void draw(float x, float y) {
        this.draw(this.m_idx, x, y);
    }
    public int getHeight() {
        int height = this.m_height;
        return height;
    }
    public int getWidth() {
        int width = this.m_width;
        return width;
    }
    /// <summary>
    /// Example: a 96x64 sheet with 32x32 tiles has 3 columns and 2 rows; idx 4 lies at column 1,
    /// row 1, so the tile is cut from (32, 32). Swatch chips fill their slots in set, so this
    /// branch, which needs a sheet, is not reached for those indices.
    /// </summary>
    public TUImage getImage(int idx) {
        if (this.m_tuia[idx] == null) {
            int tileX = idx % this.column();
            int tileY = idx / this.column();
            this.m_tuia[idx] = this.m_tui.getSubimage(tileX * this.m_width, tileY * this.m_height, this.m_width, this.m_height);
        }
        TUImage result = this.m_tuia[idx];
        return result;
    }
    /// <summary>
    /// Sizes the cache from the sheet; with no sheet it is empty, and the swatch constructors
    /// replace it with one slot per colour.
    /// </summary>
    public void init(TUImage tui, int width, int height) {
        this.m_tui = tui;
        this.m_width = width;
        this.m_height = height;
        this.m_tuia = new TUImage[this.column() * this.row()];
    }
    public int row() {
        int result;
        if (this.m_tui == null) {
            result = 0;
        }
        else {
            result = (int)this.m_tui.getHeight() / this.m_height;
        }
        return result;
    }
    /// <summary>
    /// Replaces the rectangle set by set(tuca) with the given shape on every swatch, keeping each
    /// colour.
    /// </summary>
    public void set(TUColor[] tuca, TU2DShape tu2ds) {
        this.set(tuca);
        for (int i = 0; i < tuca.Length; ++i) {
            this.m_tuia[i].set(tu2ds);
        }
    }
    /// <summary>
    /// One filled rectangle of chip size is shared by all swatches; existing images are reused and
    /// only their shape and colour reset. The cache needs at least tuca.Length slots.
    /// </summary>
    public void set(TUColor[] tuca) {
        TU2DShape shape = null;
        shape = new TU2DRect(this.m_width, this.m_height).setFill(true);
        for (int i = 0; i < tuca.Length; ++i) {
            if (this.m_tuia[i] == null) {
                this.m_tuia[i] = new TUImage();
            }
            this.m_tuia[i].set(shape, tuca[i]);
        }
    }
    /// <summary>
    /// Returns the index that was in use before the call.
    /// </summary>
    public int setIndex(int idx) {
        int previous = this.m_idx;
        if (idx >= 0 || this.column() * this.row() < idx) {
            this.m_idx = idx;
        }
        return previous;
    }
}
}
