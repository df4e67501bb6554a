namespace jp.sytelio.free.stk
{
	/// <summary>
	/// Land value of each land block (Sub.m_iBY by Sub.m_iBX blocks, index by * Sub.m_iBX + bx).
	/// </summary>
	internal class BlockBase
	{
		public static short[] m_swaLV = new short[0];

		public static void init(int n)
		{
			m_swaLV = new short[n];
		}

		public static int getLandValue(int bi)
		{
			return (bi >= 0 && bi < m_swaLV.Length) ? m_swaLV[bi] : 0;
		}

		public static void setLandValue(int bi, int v)
		{
			if (bi >= 0 && bi < m_swaLV.Length)
			{
				m_swaLV[bi] = (short)v;
			}
		}
	}
}
