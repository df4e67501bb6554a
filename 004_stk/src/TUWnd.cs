/*
 * Keeps a pool of 256 windows, each a rectangle with an optional background colour and up to 256
 * text items from the TUW_Text pool. m_iaC doubles as slot state: -2 is a free slot, -1 is a
 * window without background. Entry n*256+i of m_iaT holds the TUW_Text index of window n's i-th
 * text, -1 when empty; the per-text setters translate (n, i) through it. init also initialises
 * TUW_Text, so it must run first.
 */
using System;
using J_String = nsj.String;
class TUWnd
{
	internal static int[] m_iaY, m_iaX, m_iaW, m_iaV, m_iaC, m_iaT;
	internal static TUGrph m_tug;
	internal static void init()
	{
		m_iaY = new int[256];
		m_iaX = new int[256];
		m_iaW = new int[256];
		m_iaV = new int[256];
		m_iaC = new int[256];
		m_iaT = new int[65536];
		for(int i = 0; i < 256; i++) {
			m_iaC[i] = -2;
			for(int j = 0; j < 256; j++) {
				m_iaT[i * 256 + j] = -1;
			}
		}
		TUW_Text.init();
	}
	internal static int add(int y, int x, int w, int v)
	{
		int i = add(y, x, w, v, -1);
		return i;
	}
internal static int add(int y, int x, int w, int v, int c)
{
	int i;
	for(i = 0; i < 256 && m_iaC[i] != -2; i++);
	if(i == 256) return -1;
	m_iaY[i] = y;
	m_iaX[i] = x;
	m_iaW[i] = w;
	m_iaV[i] = v;
	m_iaC[i] = c;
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
		for(int i = 0; i < 256; i++)
		{
			int j = n * 256 + i;
			if(m_iaT[j] == -1)
			{
				// The text gets the window's remaining height and width past its offset; if the
				// TUW_Text pool is full, -1 is stored and the entry stays empty.
				m_iaT[j] = TUW_Text.add(y, x, m_iaW[n] - y, m_iaV[n] - x, fc, bc, s);
				break;
			}
		}
	}
	internal static int countText(int n)
	{
		int i;
		for(i = 0; i < 256; i++)
		{
			if(m_iaT[n * 256 + i] < 0) break;
		}
		return i;
	}
	internal static int getText(int n, int i)
	{
		int x = m_iaT[n * 256 + i];
		return x;
	}
internal static int getTextCount(int n)
{
	int i;
	for(i = 0; getText(n, i) != -1; i++);
	return i;
}

internal static void put(int n)
{
	int i;
	if(m_iaC[n] >= 0)
	{
		int y = m_iaY[n], w = m_iaW[n];
		// Bit 0x04000000 fills only the bottom quarter, e.g. W 40 gives a strip from y + 30, 10
		// high.
		if((m_iaC[n] & 0x04000000) != 0)
		{
			y += w * 3 / 4;
			w /= 4;
		}
		TUW_Text.fillRect(m_iaX[n], y, m_iaV[n], w, m_iaC[n] & 0x00ffffff);
	}
	for(i = 0; i < 256; i++)
	{
		int k = getText(n, i);
		// Texts are packed from index 0, so the first -1 ends the list.
		if(k == -1) break;
		TUW_Text.put(getText(n, i), m_iaY[n], m_iaX[n]);
	}
}

internal static void setY(int n, int y)
{
	m_iaY[n] = y;
}
	internal static unsafe void setString(int n, int i, sbyte* cp)
	{
		J_String s = new J_String(cp);
		TUW_Text.setString(getText(n, i), s);
	}
	internal static void setString(int n, int i, J_String s)
	{
		TUW_Text.setString(getText(n, i), s);
	}
	internal static void setString(int n, int i, char[] s, int off, int len)
	{
		TUW_Text.setString(getText(n, i), s, off, len);
	}
	internal static void setString(int n, int i, char[] s)
	{
		TUW_Text.setString(getText(n, i), s);
	}
	internal static void replaceString(int n, int i, J_String s)
	{
		TUW_Text.setString(getText(n, i), s);
	}
	internal static void setTextBC(int n, int i, int c)
	{
		TUW_Text.setBC(getText(n, i), c);
	}
	internal static void setTextFC(int n, int i, int c)
	{
		TUW_Text.setFC(getText(n, i), c);
	}
	internal static void setTextX(int n, int i, int x)
	{
		TUW_Text.setX(getText(n, i), x);
	}
internal static void swapTextColor(int n, int i)
{
	TUW_Text.swapColor(getText(n, i));
}
}
