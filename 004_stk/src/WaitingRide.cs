using nstu;
/// <summary>
/// The travelers waiting at one station.
/// </summary>
internal class WaitingRide {
	public int[]	m_tr = new int[0];

	public void addTraveler(int tr) {
		if(TUJLib.searchIndexColumn(m_tr, 1, 0, tr) < 0) m_tr = TUJLib.aht(m_tr, tr);
	}
	public void delTraveler(int tr) {
		int		i = TUJLib.searchIndexColumn(m_tr, 1, 0, tr);
		if(i < 0) return;
		int[]	a = new int[m_tr.Length - 1];
		System.Array.Copy(m_tr, 0, a, 0, i);
		System.Array.Copy(m_tr, i + 1, a, i, a.Length - i);
		m_tr = a;
	}
	/// <summary>
	/// People waiting: the sum of the waiting groups' sizes.
	/// </summary>
	public int getNum() {
		int		n = 0;
		for(int i = m_tr.Length - 1; i >= 0; i--) n += Traveler.obj[m_tr[i]].m_swNP;
		return n;
	}
	public void clearTraveler() { m_tr = new int[0]; }
}
