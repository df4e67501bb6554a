namespace jp.sytelio.free.tugame
{
	/// <summary>
	/// A Windows BMP file held as its bytes, with its colour table (palette) readable and
	/// writable. Colours are 0xRRGGBB; the table starts after the 14-byte file header and the
	/// info header.
	/// </summary>
	public class BMP
	{
		public sbyte[] m_sba;

		public BMP(sbyte[] sba)
		{
			m_sba = sba;
		}

		public int getInt(int p)
		{
			return (m_sba[p] & 0xFF) | (m_sba[p + 1] & 0xFF) << 8 | (m_sba[p + 2] & 0xFF) << 16 | (m_sba[p + 3] & 0xFF) << 24;
		}

		public int getWidth()
		{
			return getInt(18);
		}

		public int getHeight()
		{
			return getInt(22);
		}

		public int getBitsPixel()
		{
			return (m_sba[28] & 0xFF) | (m_sba[29] & 0xFF) << 8;
		}

		public int getOffBits()
		{
			return getInt(10);
		}

		/// <summary>
		/// Byte offset of palette slot i.
		/// </summary>
		public int getPaletteOffset(int i)
		{
			return 14 + getInt(14) + i * 4;
		}

		public int getPalette(int i)
		{
			int p = getPaletteOffset(i);
			return (m_sba[p + 2] & 0xFF) << 16 | (m_sba[p + 1] & 0xFF) << 8 | (m_sba[p] & 0xFF);
		}

		public void setPalette(int i, int c)
		{
			int p = getPaletteOffset(i);
			m_sba[p] = (sbyte)(c & 0xFF);
			m_sba[p + 1] = (sbyte)(c >> 8 & 0xFF);
			m_sba[p + 2] = (sbyte)(c >> 16 & 0xFF);
		}

		/// <summary>
		/// Palette slot of pixel x,y (row 0 at the top) of an 8-bit image.
		/// </summary>
		public int getCode(int x, int y)
		{
			int w = getWidth();
			int h = getHeight();
			int ls = (w + 3) / 4 * 4;
			int r = (h > 0) ? (h - 1 - y) : y;
			return m_sba[getOffBits() + r * ls + x] & 0xFF;
		}
	}
}
