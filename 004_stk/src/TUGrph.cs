using dratanix;
using J_String = nsj.String;
using DJFont = dratanix.Font;
/// <summary>
/// Drawing helper shared by TUW_Text, TUWnd and MainCanvas: it draws on the Graphics m_g with the
/// font m_f, in the colour last set. Callers give colours as 0xRRGGBB; Graphics keeps them as
/// Graphics.getColorOfRGB makes them (red in the low byte). With the GL backend
/// (Graphics.s_bOGL) text goes through GL too.
/// </summary>
unsafe class TUGrph
{
	internal Graphics m_g;
	internal DJFont m_f;
	/// <summary>
	/// Baseline offset of m_f; callers add it to a text's top to get the y they draw at.
	/// </summary>
	internal int m_iAscent;
	internal void setFont(DJFont f)
	{
		m_f = f;
		m_iAscent = f.getAscent();
		m_g.setFont(f);
	}
	internal void setColor(int rgb)
	{
		m_g.setColor(Graphics.getColorOfRGB(rgb >> 16 & 255, rgb >> 8 & 255, rgb & 255));
	}
	internal void setPixel(int x, int y)
	{
		m_g.fillRect(x, y, 1, 1);
	}
	/// <summary>
	/// A line d pixels thick: the segment is drawn again shifted across its own direction, one pixel
	/// at a time, centred on the given line.
	/// </summary>
	internal void drawLineD(float x1, float y1, float x2, float y2, float d)
	{
		float dx = x2 - x1, dy = y2 - y1;
		float l = (float)System.Math.Sqrt(dx * dx + dy * dy);
		if (l == 0 || d <= 1) {
			m_g.drawLine((int)x1, (int)y1, (int)x2, (int)y2);
			return;
		}
		float nx = -dy / l, ny = dx / l;
		for (float t = -d / 2; t <= d / 2; t++) {
			m_g.drawLine((int)(x1 + nx * t), (int)(y1 + ny * t), (int)(x2 + nx * t), (int)(y2 + ny * t));
		}
	}
	/// <summary>
	/// a holds x,y pairs; each point is joined to the next.
	/// </summary>
	internal void drawPolyline(int[] a)
	{
		for (int i = 0; i + 3 < a.Length; i += 2) {
			m_g.drawLine(a[i], a[i + 1], a[i + 2], a[i + 3]);
		}
	}
	internal void fillPolygon(int[] a)
	{
		int n = a.Length / 2;
		int[] xa = new int[n], ya = new int[n];
		for (int i = 0; i < n; i++) {
			xa[i] = a[i * 2];
			ya[i] = a[i * 2 + 1];
		}
		m_g.fillPolygon(xa, ya, n);
	}
	/// <summary>
	/// Text at (x, y), its top-left, in the current colour.
	/// </summary>
	internal void drawText(string s, int x, int y)
	{
		if (Graphics.s_bOGL != 0) {
			nstu.libOpenGL.drawString(null, nstu.TULib.toPointerChar(s), x, y, m_g.m_iColor, m_f.m_hf, m_f.getHeight());
		} else {
			// Graphics.drawString takes the baseline.
			m_g.drawString(s, x, y + m_iAscent);
		}
	}
	internal void drawString(string str, int x, int y, int c)
	{
		setColor(c);
		drawText(str, x, y);
	}
	/// <summary>
	/// y is the top of the text plus m_iAscent. v and w bound the text (width, height); they are
	/// not used to clip.
	/// </summary>
	internal void drawStringML(char[] wca, int x, int y, int v, int w)
	{
		drawText(new string(wca), x, y - m_iAscent);
	}
	/// <summary>
	/// y is the top of the text. A background colour of -1 leaves the background; one with bit
	/// 0x01000000 draws a shadow one pixel down-right instead of a fill.
	/// </summary>
	internal void drawStringEx(char[] str, int off, int len, int x, int y, int v, int w, int fc, int bc)
	{
		string s = new string(str, off, len);
		if (bc >= 0x01000000) {
			setColor(bc & 0x00ffffff);
			drawText(s, x + 1, y + 1);
		} else if (bc != -1) {
			setColor(bc);
			m_g.fillRect(x, y, m_f.getBBoxWidth(s), m_f.getHeight());
		}
		setColor(fc);
		drawText(s, x, y);
	}
	internal void ahz(J_String str, int x, int y, int v, int w, int fc, int bc)
	{
		char[] ca = str.toCharArray();
		drawStringEx(ca, 0, ca.Length, x, y, v, w, fc, bc);
	}
}
