/// <summary>
/// The buildings the player owns, by Building index.
/// </summary>
internal class Property
{
	public static short[] m_bi = new short[0];

	public static void resize(int n)
	{
		m_bi = nstu.TUJLib.arrayresize(m_bi, n, (short)-1);
	}

	public static int size()
	{
		return m_bi.Length;
	}
}
