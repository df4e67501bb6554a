using J_String = nsj.String;

/// <summary>
/// Slot names of MainCanvas's shared arrays, and the J_String forms of its number and time
/// helpers.
/// </summary>
partial class MainCanvas : CanvasEx
{
	/// <summary>m_swa slots: map height and width in cells, and the mesh size (fine units per cell).</summary>
	public const int MAP_PIX_Y = 0, MAP_PIX_X = 1, MAG = 6;
	/// <summary>m_sdwa slots of the cursor in fine units (y, x).</summary>
	public const int CL_My = 13, CL_Mx = 14;
	/// <summary>Map types: vacant land (as eraseRoad sets), and a platform on the ground (as constructFoBuild sets).</summary>
	public const int CS_M_GRASS = 3, CS_M_G_BUILD = 8;
	/// <summary>m_sba slot of the period the fund window shows, and its values; they index the day/month/year slots of m_sdwa.</summary>
	public const int CS_PROFIT_OVER = 26, PO_DAY = 0, PO_MONTH = 1;

	public void IntToJString(ref J_String a, int n, int p, sbyte c)
	{
		char[] wca = new char[System.Math.Max(p, getKeta(n) + 1)];
		a = new J_String(wca, 0, IntToJString(wca, 0, n, p, (char)c));
	}

	public void IntToHex(ref J_String a, int n, int p, sbyte c)
	{
		int i = getKetaHex(n);
		char[] wca = new char[System.Math.Max(p, i)];
		int off = 0;
		while (i < p)
		{
			wca[off++] = (char)c;
			i++;
		}
		for (i = getKetaHex(n) - 1; i >= 0; i--)
		{
			wca[off++] = "0123456789ABCDEF"[(n >> (i * 4)) & 15];
		}
		a = new J_String(wca, 0, off);
	}

	public void LongToFundJString(ref J_String a, long n, int p)
	{
		int k = getKeta(n);
		int w = System.Math.Max(k + (k - 1) / 3 + (n < 0L ? 1 : 0), p);
		a = new J_String(LongToFundJString(new char[w + 1], n, p), 0, w);
	}

	/// <summary>"hh:mm".</summary>
	public void createTimeString(ref J_String a, int h, int m)
	{
		a = new J_String(createTimeChars(h, m), 0, 5);
	}
}
