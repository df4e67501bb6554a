/*
 * Extends the text pool with virtual geometry that is resolved to pixels against a reference
 * resolution (480 by 480 until _wm_size) or a per-item font size. Each virtual value keeps its
 * amount in the low 12 bits; bit 0x2000 scales by fs/12, otherwise by resolution/480. add resolves
 * at once, and _wm_size re-resolves every live item.
 */
using System;
using J_String = nsj.String;
class TUW_Text2 : TUW_Text
{
	internal static int[] m_iaVY, m_iaVX, m_iaVW, m_iaVV, m_iaFS;
	internal static int m_iRY = 480, m_iRX = 480;
	internal static void init()
	{
		m_iaVY = new int[1024];
		m_iaVX = new int[1024];
		m_iaVW = new int[1024];
		m_iaVV = new int[1024];
		m_iaFS = new int[1024];
		m_iRY = 480;
		m_iRX = 480;
	}
	internal static int add(int y, int x, int w, int v, int fc, int bc, J_String s)
	{
		int i = TUW_Text.add(y, x, w, v, fc, bc, s);
		if(i < 0) return i;
		m_iaVY[i] = y;
		m_iaVX[i] = x;
		m_iaVW[i] = w;
		m_iaVV[i] = v;
		_wm_size_main(i);
		return i;
	}
	internal static void erase(int n)
	{
		// The range check lets callers pass -1 from an empty window entry.
		if(0 <= n && n < 1024) m_iaFC[n] = -1;
	}

internal static void setFS(int n, int fs)
{
	if (n < 0) {
		return;
	}
	m_iaFS[n] = fs;
	_wm_size_main(n, fs);
}

internal static void setFS(int fs)
{
	for (int i = 0; i < 1024; i++)
	{
		m_iaFS[i] = fs;
	}
}
	internal static void _wm_size(int y, int x)
	{
		m_iRY = y;
		m_iRX = x;
		// The GL path flips y against the screen height.
		s_fHeight = y;
		for(int i = 0; i < 1024; i++)
		{
			if(m_iaFC[i] != -1) _wm_size_main(i);
		}
	}
internal static void _wm_size_main(int n, int fs)
{
	int w, h, _y, _x;
	_y = m_iaVY[n] & 0xFFF;
	// E.g. 0x2000|24 with fs 24 gives 48; 240 with m_iRY 960 gives 480; W follows m_iRY and V
	// m_iRX, matching their use in isRegion.
	if((m_iaVY[n] & 0x2000) != 0) m_iaY[n] = (int)(_y * fs / 12);
	else m_iaY[n] = (int)(_y * m_iRY / 480);
	_x = m_iaVX[n] & 0xFFF;
	if((m_iaVX[n] & 0x2000) != 0) m_iaX[n] = (int)(_x * fs / 12);
	else m_iaX[n] = (int)(_x * m_iRX / 480);
	w = m_iaVW[n] & 0xFFF;
	if((m_iaVW[n] & 0x2000) != 0) m_iaW[n] = (int)(w * fs / 12);
	else m_iaW[n] = (int)(w * m_iRY / 480);
	h = m_iaVV[n] & 0xFFF;
	if((m_iaVV[n] & 0x2000) != 0) m_iaV[n] = (int)(h * fs / 12);
	else m_iaV[n] = (int)(h * m_iRX / 480);
}
internal static void _wm_size_main(int n)
{
	_wm_size_main(n, m_iaFS[n]);
}
internal static byte isRegion(int n, int y, int x)
{
	byte b;
	if(y < m_iaY[n]) b = 0;
	else if(y >= m_iaY[n] + m_iaW[n]) b = 0;
	else if(x < m_iaX[n]) b = 0;
	else if(x >= m_iaX[n] + m_iaV[n]) b = 0;
	else b = 1;
	return b;
}
}
