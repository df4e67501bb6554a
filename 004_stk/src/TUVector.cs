/// <summary>
/// Stack of the ids of the open windows; the last one pushed has the cursor.
/// </summary>
class TUVector
{
	internal System.Collections.Generic.List<int> m_v = new System.Collections.Generic.List<int>();
	internal void push(int n)
	{
		m_v.Add(n);
	}
	internal int pop()
	{
		int n = last();
		m_v.RemoveAt(m_v.Count - 1);
		return n;
	}
	internal int last()
	{
		return m_v[m_v.Count - 1];
	}
}
