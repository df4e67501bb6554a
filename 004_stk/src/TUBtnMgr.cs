/// <summary>
/// One button of the function-key bar: its place, size, key name and label.
/// </summary>
class TUBtn
{
	internal int m_iY, m_iX, m_iW, m_iH;
	internal string m_sKey, m_sLabel;
}
/// <summary>
/// The function-key bar (ESC, F1..F11). The setters take a first button i and a count n, so a row
/// of n buttons is laid out in one call; setX places them side by side, w apart.
/// </summary>
class TUBtnMgr
{
	internal static TUBtn[] s_btn;
	internal static void init(int n)
	{
		s_btn = new TUBtn[n];
		for (int i = 0; i < n; i++) s_btn[i] = new TUBtn();
	}
	internal static void setString(int i, string key, string label)
	{
		s_btn[i].m_sKey = key;
		s_btn[i].m_sLabel = label;
	}
	internal static void setWidth(int i, int w, int n)
	{
		for (int j = 0; j < n; j++) s_btn[i + j].m_iW = w;
	}
	internal static void setX(int i, int x, int n, int w)
	{
		for (int j = 0; j < n; j++) s_btn[i + j].m_iX = x + j * w;
	}
	internal static void setY(int i, int y, int n)
	{
		for (int j = 0; j < n; j++) s_btn[i + j].m_iY = y;
	}
	internal static void setHeight(int i, int h, int n)
	{
		for (int j = 0; j < n; j++) s_btn[i + j].m_iH = h;
	}
	/// <summary>
	/// Draws every button: a dark box with a grey frame, the key name in yellow and the label in
	/// white on the line below it.
	/// </summary>
	internal static void put()
	{
		for (int i = 0; i < s_btn.Length; i++)
		{
			TUBtn b = s_btn[i];
			if (b.m_iW <= 0 || b.m_sKey == null) continue;
			TUW_Text.fillRect(b.m_iX, b.m_iY, b.m_iW, b.m_iH, 0x202020);
			TUW_Text.setColor(0x808080);
			TUW_Text.drawRect(b.m_iX, b.m_iY, b.m_iW - 1, b.m_iH - 1);
			int y = b.m_iY + TUW_Text.m_tug.m_iAscent;
			TUW_Text.drawStringML(b.m_sKey.ToCharArray(), b.m_iX + 2, y, b.m_iW, b.m_iH, 0xffff00);
			TUW_Text.drawStringML(b.m_sLabel.ToCharArray(), b.m_iX + 2, y + TUW_Text.m_tug.m_f.getHeight(), b.m_iW, b.m_iH, 0xffffff);
		}
	}
}
