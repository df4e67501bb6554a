using dratanix;
using nstu;
public class Graphics_GL : Graphics {
	public int m_iDSCnt;
	
	public static uint[] m_glia = new uint[65535];
	public static void initOGL () {
		Module1.glMatrixMode (Module1.GL_PROJECTION);
		Module1.glLoadIdentity ();
		// The origin is bottom-left, so callers flip y against s_iHeight. The near plane lies past
		// any z the draw counter (m_iDSCnt, up from -2000) reaches in a frame, so no draw is clipped.
		Module1.glOrtho (0, TUBase.s_iWidth, 0, TUBase.s_iHeight, -2147483647.0d, 32767.0d);
		Module1.glMatrixMode (Module1.GL_MODELVIEW);
		Module1.glLoadIdentity ();
		return;
	}
	public override void drawLine (int x1, int y1, int x2, int y2) {
		
		initOGL ();
		// The counter is passed on as a per-call sequence number. It restarts at -2000 on lock and
		// unlock.
		int n = this.m_iDSCnt++;
		TUOGL.drawLine (x1, TUBase.s_iHeight - y1, n, x2, TUBase.s_iHeight - y2, this.m_iColor);
		return;
	}
	
	public override void fillRect (int x, int y, int width, int height) {
		
		initOGL ();
		int n = this.m_iDSCnt++;
		// Negative height draws downward from the flipped top edge.
		TUOGL.fillRect (x, TUBase.s_iHeight - y, n, width, -height, this.m_iColor);
		return;
	}
	
	/// <summary>
	/// Swaps red and blue, 0xRRGGBB to 0xBBGGRR; assumes the top byte is zero.
	/// </summary>
	public int toGLColor (int c) {
		int m, b, g;
		int r = c >> 16;
		g = c >> 8 & 0xff;
		b = c & 0xff;
		m = b << 16 | g << 8 | r;
		return m;
	}
	
	
	public override void drawRect (int x, int y, int width, int height) {
		this.drawLine (x, y, x + width, y);
		this.drawLine (x, y, x, y + height);
		this.drawLine (x + width, y, x + width, y + height);
		this.drawLine (x, y + height, x + width, y + height);
		return;
	}
	public override void @lock () {
		this.m_iDSCnt = -2000;
		return;
	}
	
	public override unsafe void unlock (byte a) {
		// The frame is flushed; the window's paint (TUPanelOGL.OnPaint) presents it after the
		// listener returns.
		Module1.glFlush ();
		this.m_iDSCnt = -2000;
		return;
	}
}
