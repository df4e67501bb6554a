using dratanix;
using nstu;
using DJFont = dratanix.Font;
/// <summary>
/// A scrolling list screen (train list, train catalogue). It is pushed on TUScreen; up/down move
/// the selection m_pos, left/right move a page, the wheel scrolls. Select or a click on the selected
/// row decides; cancel or a right click sets m_pos to -1. Either way it closes with
/// TUScreen.s_bClose, and the caller reads m_pos. m_start is the first row shown.
/// </summary>
public class ListViewEx : SurfaceViewEx
{
	public DJFont m_font;
	public string[] m_sa;
	public int m_start;
	public int m_pos;
	public ListViewEx(DJFont font)
	{
		m_font = font;
	}
	public void setAdapter(string[] sa)
	{
		m_sa = sa;
		m_bWaitingPaint = 1;
	}
	public int getRowHeight()
	{
		return m_font.getHeight() * 13 / 12 + 1;
	}
	/// <summary>
	/// Rows that fit on the screen, at least 1.
	/// </summary>
	public int getRows()
	{
		int n = getHeight() / getRowHeight();
		return n < 1 ? 1 : n;
	}
	public void close(int pos)
	{
		m_pos = pos;
		TUScreen.s_bClose = 1;
		CanvasEx.s_ce.repaint();
	}
	/// <summary>
	/// Keeps m_pos inside the list and m_start so that m_pos is shown; asks for a paint on a change.
	/// </summary>
	public void setPos(int pos, int start)
	{
		int n = m_sa.Length;
		if (pos > n - 1) pos = n - 1;
		if (pos < 0) pos = 0;
		if (start > pos) start = pos;
		if (start < pos - getRows() + 1) start = pos - getRows() + 1;
		if (start < 0) start = 0;
		if (pos != m_pos || start != m_start)
		{
			m_pos = pos;
			m_start = start;
			m_bWaitingPaint = 1;
		}
	}
	public override int wm_timer()
	{
		CanvasEx.s_ce.scanKey(50);
		if (CanvasEx.m_sbaKey[4] == 1)
		{
			close(m_pos);
			return 50;
		}
		if (CanvasEx.m_sbaKey[5] == 1)
		{
			close(-1);
			return 50;
		}
		int p = m_pos;
		if (CanvasEx.m_sbaKey[0] != 0) p--;
		if (CanvasEx.m_sbaKey[1] != 0) p++;
		if (CanvasEx.m_sbaKey[2] != 0) p -= getRows();
		if (CanvasEx.m_sbaKey[3] != 0) p += getRows();
		setPos(p, m_start);
		if (m_bWaitingPaint != 0) CanvasEx.s_ce.repaint();
		return 50;
	}
	public override void wm_LButtonDown()
	{
		int p = m_start + TUBase.m_iMouseY / getRowHeight();
		if (p >= m_sa.Length) return;
		if (p == m_pos) close(p);
		else setPos(p, m_start);
	}
	public override void wm_RButtonDown()
	{
		close(-1);
	}
	public override void wm_MouseWheel(int n)
	{
		setPos(m_pos - n, m_start - n);
	}
	public override void paint(Graphics g)
	{
		int h = getRowHeight();
		TUGrph tug = new TUGrph();
		tug.m_g = g;
		g.@lock();
		tug.setFont(m_font);
		tug.setColor(0);
		g.fillRect(0, 0, getWidth(), getHeight());
		for (int i = m_start; i < m_sa.Length && (i - m_start) * h < getHeight(); i++)
		{
			int y = (i - m_start) * h;
			if (i == m_pos)
			{
				tug.setColor(0xffffff);
				g.fillRect(0, y, getWidth(), h);
				tug.drawString(m_sa[i], 2, y, 0);
			}
			else
			{
				tug.drawString(m_sa[i], 2, y, 0xffffff);
			}
		}
		g.unlock(1);
		m_bWaitingPaint = 0;
	}
}
