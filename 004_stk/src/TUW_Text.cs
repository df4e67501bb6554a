/*
 * Keeps a fixed pool of 1024 text items in parallel static arrays and draws them, along with
 * lines, rectangles and polygons. Drawing goes either through the GL path or through m_tug's
 * graphics, chosen by s_bGL. The GL path flips every y against s_fHeight, so s_fHeight must hold
 * the screen height before anything is drawn that way. Items are placed relative to a window
 * origin passed to put. Their colour words carry flag bits above the low 24 RGB bits that select
 * underline, shadow or background fill. init must run before add.
 */
using System;
using J_String = nsj.String;
using jp.sytelio.free.tugame;
class TUW_Text
{
	/// <summary>
	/// Y and W run along the vertical axis and X and V along the horizontal one; an FC of -1 marks
	/// a free slot.
	/// </summary>
	internal static int[] m_iaY, m_iaX, m_iaW, m_iaV, m_iaFC, m_iaBC;
	internal static char[][] m_ca;
	internal static TUGrph m_tug;
	internal static bool s_bGL = false;
	internal static float s_fSize = 24, s_fHeight = 0;
	internal static void init()
	{
		m_iaY = new int[1024];
		m_iaX = new int[1024];
		m_iaW = new int[1024];
		m_iaV = new int[1024];
		m_iaFC = new int[1024];
		m_iaBC = new int[1024];
		m_ca = new char[1024][];
		for(int i = 0; i < 1024; i++) m_iaFC[i] = -1;
	}
	internal static int add(int y, int x, int w, int v, int fc, int bc, J_String s)
	{
		int i;
		// Linear scan for the first free slot; an item added with fc -1 leaves its slot looking
		// free, so the next add reuses it.
		for(i = 0; i < 1024 && m_iaFC[i] != -1; i++);
		// Pool full: callers get -1, which put and TUW_Text2.erase both ignore.
		if(i == 1024) return -1;
		m_iaY[i] = y;
		m_iaX[i] = x;
		m_iaW[i] = w;
		m_iaV[i] = v;
		m_iaFC[i] = fc;
		m_iaBC[i] = bc;
		setString(i, s);
		return i;
	}

public static void draw(char[] wca, int x, int y, uint rgb)
{
	float fs = s_fSize;
	// Converts a top-down y to the GL bottom-up axis, e.g. height 480 and y 100 give 380; the
	// vertical size goes in negated and the colour gets full alpha.
	y = (int)(s_fHeight - y);
	fs = -fs;
	jp.sytelio.free.tugame.TUFont.draw(wca, x, y, s_fSize, fs, rgb | 0xff000000);
}

internal static void draw(int n, int x, int y, uint rgb)
{
	draw(m_ca[n], x, y, rgb);
}

public static void drawLine(int x1, int y1, int x2, int y2, int rgb)
{
	setColor(rgb);
	drawLine(x1, y1, x2, y2);
}

public static void drawLine(int x1, int y1, int x2, int y2)
{
	if (s_bGL) {
		y1 = (int)(s_fHeight - y1);
		y2 = (int)(s_fHeight - y2);
		jp.sytelio.free.tugame.TUGraphicsOGL.drawLine(x1, y1, x2, y2);
	} else {
		m_tug.m_g.drawLine(x1, y1, x2, y2);
	}
}

public static void drawLineD(float x1, float y1, float x2, float y2, float d)
{
	m_tug.drawLineD(x1, y1, x2, y2, d);
}

public static void drawPolyline(int[] a)
{
	m_tug.drawPolyline(a);
}

public static void drawString(string str, int x, int y, int c)
{
	m_tug.drawString(str, x, y, c);
}

public static void drawStringEx(J_String str, int x, int y, int v, int w, int iFC, int iBC)
{
	drawStringExCore(str, x, y, w, v, iFC, iBC);
}

public static void drawStringExCore(J_String str, int x, int y, int v, int w, int iFC, int iBC)
{
	if (s_bGL) {
		int h = m_tug.m_f.getHeight();
		// A colour at or above 0x01000000 selects a drop shadow in its low 24 bits, offset
		// down-right by max(1, h/16) pixels, e.g. h 48 gives 3; otherwise any colour but -1 fills
		// a box h/2 wide per byte of the string.
		if (iBC >= 0x01000000) {
			int o;
			if (1 > (h / 16)) {
				o = 1;
			} else {
				o = h / 16;
			}
			int d = o;
			drawStringML(str, x + d, y + m_tug.m_iAscent + d, v, w, iBC & 0x00ffffff);
		} else if (iBC != -1) {
			setColor(iBC);
			m_tug.m_g.fillRect(x, y, h * str.getBytes().Length / 2, h);
		}
		// The text is drawn last so it sits over the shadow or box, at baseline y + ascent.
		drawStringML(str, x, y + m_tug.m_iAscent, v, w, iFC);
	} else {
		m_tug.ahz(str, x, y, v, w, iFC, iBC);
	}
}

public static void drawStringEx(char[] str, int off, int len, int x, int y, int v, int w, int iFC, int iBC)
{
	m_tug.drawStringEx(str, off, len, x, y, v, w, iFC, iBC);
}

public static void drawStringEx(char[] str, int x, int y, int v, int w, int iFC, int iBC)
{
	drawStringEx(str, 0, str.Length, x, y, v, w, iFC, iBC);
}

public static void drawStringML(char[] wca, int x, int y, int v, int w, int rgb)
{
	if (s_bGL) {
		// y is the baseline (see TUGrph.drawStringML); draw takes the top.
		draw(wca, x, y - m_tug.m_iAscent, (uint)rgb);
	} else {
		setColor(rgb);
		m_tug.drawStringML(wca, x, y, v, w);
	}
}

public static void drawStringML(J_String str, int x, int y, int v, int w, int rgb)
{
	drawStringML(str.toCharArray(), x, y, v, w, rgb);
}

public static void drawRect(int x, int y, int width, int height)
{
	if (s_bGL) {
		// GL rectangles take their bottom-left corner, so y becomes s_fHeight - y - height, e.g.
		// 480 - 10 - 20 = 450.
		y = (int)(s_fHeight - y - height);
		jp.sytelio.free.tugame.TUGraphicsOGL.drawRect(x, y, width, height);
	} else {
		m_tug.m_g.drawRect(x, y, width, height);
	}
}

public static void fillPolygon(int[] xPoints, int[] yPoints, int nPoints)
{
	int[] iArray = null;
	if (s_bGL) {
		iArray = new int[nPoints * 2];
		for (int i = 0; i < nPoints; i++) {
			iArray[i * 2] = xPoints[i];
			iArray[(i * 2) + 1] = (int)(s_fHeight - yPoints[i]);
		}
		// Points are interleaved as x,y pairs for the vertex array call; mode 9 is GL_POLYGON, as
		// in dratanix's fillPolygon.
		jp.sytelio.free.tugame.TUGraphicsOGL.drawArraysi(9u, 2, iArray);
	} else {
		m_tug.m_g.fillPolygon(xPoints, yPoints, nPoints);
	}
}

public static void fillPolygon(int[] a)
{
	m_tug.fillPolygon(a);
}

public static void fillRect(int x, int y, int width, int height, int rgb)
{
	setColor(rgb);
	fillRect(x, y, width, height);
}

public static void fillRect(int x, int y, int width, int height)
{
	if (s_bGL) {
		// Same bottom-left conversion as drawRect.
		y = (int)(s_fHeight - y - height);
		jp.sytelio.free.tugame.TUGraphicsOGL.fillRect(x, y, width, height);
	} else {
		m_tug.m_g.fillRect(x, y, width, height);
	}
}

public static void setColor(int rgb)
{
	if (s_bGL) {
		// -16777216 is 0xFF000000, so the GL colour is always fully opaque.
		jp.sytelio.free.tugame.TUGraphicsOGL.setColorRGB(rgb | -16777216);
	} else {
		m_tug.setColor(rgb);
	}
}

public static void setPixel(int x, int y, int color)
{
	setColor(color);
	setPixel(x, y);
}

public static void setPixel(int x, int y)
{
	m_tug.setPixel(x, y);
}


/// <summary>
/// Draws item n at the window origin (y, x) plus its own offset, in layers: underlines, then shadow
/// or background, then the text in FC's low 24 bits; a negative n is skipped.
/// </summary>
internal static void put(int n, int y, int x)
{
	int ascent, h, color;
	if (n < 0 || m_ca[n] == null) return;
	y += m_iaY[n];
	x += m_iaX[n];
	ascent = y + m_tug.m_iAscent;
	h = m_tug.m_f.getHeight();
	int w = m_tug.m_f.getBBoxWidth(new string(m_ca[n]));
	// The -1 test must come first because -1 has every flag bit set; bit 0x02000000 underlines in
	// the background colour on the bottom row of the box.
	if (m_iaBC[n] != -1 && (m_iaBC[n] & 0x02000000) != 0) {
		drawLine(x + 1, y + h - 1, x + w, y + h - 1, m_iaBC[n] & 0x00ffffff);
	}
	// The foreground underline sits one row higher, at h - 2.
	if ((m_iaFC[n] & 0x02000000) != 0) {
		drawLine(x, y + h - 2, x + w - 1, y + h - 2, m_iaFC[n] & 0x00ffffff);
	}
	if (m_iaBC[n] != -1) {
		// Shadow mode: three copies offset right, down and diagonally by max(1, h/24), e.g. h 48
		// gives 2, thicken the shadow under the text drawn last.
		if ((m_iaBC[n] & 0x01000000) != 0) {
			int o, p;
			if (1 > (h / 24)) {
				o = 1;
			} else {
				o = h / 24;
			}
			p = o;
			color = m_iaBC[n] & 0x00ffffff;
			drawStringML(m_ca[n], x + p, ascent + p, m_iaV[n], m_iaW[n], color);
			drawStringML(m_ca[n], x, ascent + p, m_iaV[n], m_iaW[n], color);
			drawStringML(m_ca[n], x + p, ascent, m_iaV[n], m_iaW[n], color);
		} else {
			// Without the shadow bit the background fills the text's box width by the font height.
			fillRect(x, y, w, h, m_iaBC[n] & 0x00ffffff);
		}
	}
	drawStringML(m_ca[n], x, ascent, m_iaV[n], m_iaW[n], m_iaFC[n] & 0x00ffffff);
}

internal static void setBC(int n, int c)
{
	m_iaBC[n] = c;
}

internal static void setFC(int n, int c)
{
	m_iaFC[n] = c;
}

internal static void setString(int i, char[] str, int off, int len)
{
	// Avoids a new allocation when the stored length already matches.
	if (m_ca[i] == null || m_ca[i].Length != len) {
		m_ca[i] = new char[len];
	}
	for (int j = 0; j < len; j++) {
		m_ca[i][j] = str[off + j];
	}
}

internal static void setString(int i, char[] str)
{
	int length = str.Length;
	if (m_ca[i] == null || m_ca[i].Length != length) {
		m_ca[i] = new char[length];
	}
	for (int j = 0; j < length; j++) {
		m_ca[i][j] = str[j];
	}
}

internal static void setString(int i, J_String str)
{
	// Unlike the char overloads this replaces the array with the one toCharArray returns.
	m_ca[i] = str.toCharArray();
}

internal static void setX(int n, int x)
{
	m_iaX[n] = x;
}

internal static void swapColor(int n)
{
	int k;
	// Items without a background keep their colours: swapping would put -1 into FC and mark the
	// slot free.
	if (m_iaBC[n] == -1) return;
	k = m_iaFC[n];
	m_iaFC[n] = m_iaBC[n];
	m_iaBC[n] = k;
}
}
