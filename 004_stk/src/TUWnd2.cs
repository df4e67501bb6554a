/*
 * Adds resolution-independent geometry, a frame colour and a highlighted choice to the window
 * pool, building menus whose entries are text items. Highlighting swaps the colours of the text at
 * m_ia2Pos, which is a toggle, so calls must stay paired. startCmd turns the highlight on, the
 * moves in cmdUp, cmdDown and cmdSet swap it off and back on, and endCmd turns it off. init sets
 * up TUWnd, TUW_Text and TUW_Text2 in that order.
 */
using System;
using J_String = nsj.String;
class TUWnd2 : TUWnd
{
	internal static int[] m_ia2Pos, m_iaVY, m_iaVX, m_iaVW, m_iaVV, m_iaF;
	internal static int m_iRY = 480, m_iRX = 480;
	internal static int m_iFont;
	internal static void init()
	{
		TUWnd.init();
		m_ia2Pos = new int[256];
		m_iaVY = new int[256];
		m_iaVX = new int[256];
		m_iaVW = new int[256];
		m_iaVV = new int[256];
		m_iaF = new int[256];
		m_iRY = 480;
		m_iRX = 480;
		TUW_Text2.init();
	}
	internal static int add(int y, int x, int w, int v)
	{
		int i = add(y, x, w, v, -1);
		return i;
	}
internal static int add(int y, int x, int w, int v, int c)
{
	int i = TUWnd.add(y, x, w, v, c);
	if(i < 0) return i;
	m_ia2Pos[i] = 0;
	m_iaVY[i] = y;
	m_iaVX[i] = x;
	m_iaVW[i] = w;
	m_iaVV[i] = v;
	m_iaF[i] = -1;
	_wm_size_main(i);
	return i;
}

	internal static unsafe void addText(int n, int y, int x, int c, sbyte* cp)
	{
		addText(n, y, x, c, -1, cp);
	}
	internal static void addText(int n, int y, int x, int c, J_String s)
	{
		addText(n, y, x, c, -1, s);
	}
	internal static unsafe void addText(int n, int y, int x, int fc, int bc, sbyte* cp)
	{
		J_String s = new J_String(cp);
		addText(n, y, x, fc, bc, s);
	}
internal static void addText(int n, int y, int x, int fc, int bc, J_String s)
{
	// Appends after the last packed text, one font-scaled line high (12 units, so fs pixels) and 6
	// units per byte wide, e.g. fs 24 and 3 bytes give 24 by 36.
	m_iaT[n * 256 + countText(n)] = TUW_Text2.add(y, x, 0x200c, s.getBytes().Length * 6 | 0x2000, fc, bc, s);
}

internal static void addChoiceText(int n, int y, int x, int fc, int bc, J_String s)
{
	addText(n, y, x, fc, bc, s);
}

internal static void addTextChoice(int n, J_String s)
{
	int w;
	int l = s.getBytes().Length;
	int h = l * 6 + 4;
	if ((m_iaVV[n] & 0xFFF) < l * 6)
	{
		m_iaVV[n] = h | 0x2000;
		_wm_size_main(n);
	}
	// Rows are 13 units apart; with two choices present the window grows to 42 units and the new
	// one starts at 28, leaving 2 units below its 12-unit line.
	w = countText(n) * 13 + 16;
	if ((m_iaVW[n] & 0xFFF) < w)
	{
		m_iaVW[n] = w | 0x2000;
		_wm_size_main(n);
	}
	J_String s2 = new J_String(s);
	// Background 0 rather than -1 lets swapColor exchange the colours, giving black text on a
	// white fill when highlighted.
	addChoiceText(n, countText(n) * 13 + 2 | 0x2000, 0x2002, 0xFFFFFF, 0, s2);
}
internal static void cmdDown(int n)
{
	swapTextColor(n);
	m_ia2Pos[n]++;
	if(getText(n, m_ia2Pos[n]) == -1)
		m_ia2Pos[n] = 0;
	swapTextColor(n);
}
internal static void cmdUp(int n)
{
	int p;
	swapTextColor(n);
	p = m_ia2Pos[n];
	m_ia2Pos[n]--;
	// Moving up from the first choice wraps to the last.
	if(p == 0)
		m_ia2Pos[n] = getTextCount(n) - 1;
	swapTextColor(n);
}
internal static void endCmd(int n)
{
	swapTextColor(n);
}
internal static void erase(int n)
{
	for(int i = 0; i < 256; i++)
	{
		TUW_Text2.erase(getText(n, i));
		m_iaT[n * 256 + i] = -1;
	}
	m_iaC[n] = -2;
}
internal static void put(int n)
{
	int h, w, y, x;
	TUWnd.put(n);
	if(m_iaF[n] != -1)
	{
		w = m_iaV[n];
		h = m_iaW[n];
		x = m_iaX[n];
		y = m_iaY[n];
		TUW_Text.setColor(m_iaF[n]);
		// The four sides are inset and stop short of each corner, leaving the corner pixels
		// undrawn.
		TUW_Text.drawLine(x + 2, y + 1, x + w - 3, y + 1);
		TUW_Text.drawLine(x + 1, y + 2, x + 1, y + h - 3);
		TUW_Text.drawLine(x + w - 2, y + 2, x + w - 2, y + h - 3);
		TUW_Text.drawLine(x + 2, y + h - 2, x + w - 3, y + h - 2);
	}
}
internal static void setTextFont(int n, int fs)
{
	for (int i = 0; i < 256; i++)
	{
		TUW_Text2.setFS(getText(n, i), fs);
	}
}

internal static void setTextFont(int fs)
{
	m_iFont = fs;
	// Only stores the size; positions change when _wm_size_main runs.
	TUW_Text2.setFS(fs);
}
internal static void startCmd(int n, int c)
{
	m_ia2Pos[n] = c;
	startCmd(n);
}
internal static void startCmd(int n)
{
	swapTextColor(n);
}
internal static void swapTextColor(int n)
{
	swapTextColor(n, m_ia2Pos[n]);
}
internal static void _wm_size(int y, int x, int f)
{
	m_iRY = y;
	m_iRX = x;
	setTextFont(f);
	for(int i = 0; i < 256; i++)
	{
		if(m_iaC[i] != -2) _wm_size_main(i);
	}
	TUW_Text2._wm_size(y, x);
}
	internal static void _wm_size_main(int n, int fs)
	{
		int w, h, _y, _x;
		_y = m_iaVY[n] & 0xFFF;
		if((m_iaVY[n] & 0x2000) != 0) m_iaY[n] = (int)(_y * fs / 12);
		else m_iaY[n] = (int)(_y * m_iRY / 480);
		// Scaling comes first, then bit 0x1000 negates and bit 0x4000 adds half the resolution,
		// e.g. 0x5000|40 at m_iRY 480 gives 200.
		if((m_iaVY[n] & 0x1000) != 0) m_iaY[n] = -m_iaY[n];
		if((m_iaVY[n] & 0x4000) != 0) m_iaY[n] = (int)(m_iaY[n] + m_iRY / 2);
		_x = m_iaVX[n] & 0xFFF;
		if((m_iaVX[n] & 0x2000) != 0) m_iaX[n] = (int)(_x * fs / 12);
		else m_iaX[n] = (int)(_x * m_iRX / 480);
		if((m_iaVX[n] & 0x1000) != 0) m_iaX[n] = -m_iaX[n];
		if((m_iaVX[n] & 0x4000) != 0) m_iaX[n] = (int)(m_iaX[n] + m_iRX / 2);
		w = m_iaVW[n] & 0xFFF;
		// -1 is tested before the flags because it has every bit set; it stretches to the far
		// edge, e.g. Y 100 at 480 gives 380.
		if(m_iaVW[n] == -1) m_iaW[n] = m_iRY - m_iaY[n];
		else if((m_iaVW[n] & 0x2000) != 0) m_iaW[n] = (int)(w * fs / 12);
		else m_iaW[n] = (int)(w * m_iRY / 480);
		h = m_iaVV[n] & 0xFFF;
		if(m_iaVV[n] == -1) m_iaV[n] = m_iRX - m_iaX[n];
		else if((m_iaVV[n] & 0x2000) != 0) m_iaV[n] = (int)(h * fs / 12);
		else m_iaV[n] = (int)(h * m_iRX / 480);
	}
	internal static void _wm_size_main(int n)
	{
		_wm_size_main(n, m_iFont);
	}
	internal static byte cmdSet(int n, int y, int x)
	{
		byte b;
		if(y < m_iaY[n]) b = 0;
		else if(y >= m_iaY[n] + m_iaW[n]) b = 0;
		else if(x < m_iaX[n]) b = 0;
		else if(x >= m_iaX[n] + m_iaV[n]) b = 0;
		else
		{
			int i = searchTextIndex(n, y, x);
			// A point on no text, or on the choice already highlighted, reports 0 and changes
			// nothing.
			if(i == -1 || i == m_ia2Pos[n]) b = 0;
			else
			{
				swapTextColor(n);
				m_ia2Pos[n] = i;
				swapTextColor(n);
				b = 1;
			}
		}
		return b;
	}
	internal static int searchTextIndex(int n, int y, int x)
	{
		int h, i;
		i = 0;
		while(i < 256)
		{
			h = getText(n, i);
			if(h == -1) break;
			// Coordinates are made relative to the window, since text offsets are stored that way.
			if(TUW_Text2.isRegion(h, y - m_iaY[n], x - m_iaX[n]) != 0) return i;
			i++;
		}
		return -1;
	}
}
