/*
 * Holds a complete BMP file in a little-endian ByteBuffer and reads and writes its header, palette
 * and pixels in place. An image is either built empty from width, height and bit depth or loaded
 * whole from a stream or resource. Each pixel access locates the pixel data through the header's
 * offset field and flips y, because BMP rows are stored bottom-up. Palette colours are looked up
 * or appended on demand, so writing to an 8-bit image can grow its palette. set() copies another
 * image in, remapping its palette indices into this one.
 */
using System;
namespace nstu
{
	public class TUBMP:nsj.Object
	{
		/// <summary>
		/// Whole file: 14-byte file header, 40-byte info header at 14, palette from 54, pixels at
		/// the offset stored at 10.
		/// </summary>
		public nsj.ByteBuffer m_bb;
		/// <summary>
		/// 32-bit expansion built by getBB32 on its first call and reused after that.
		/// </summary>
		public nsj.ByteBuffer m_bb32;
		
		public int m_ls; // line size
		
		public TUBMP(int width, int height, int bitspixel)
		{
			// Row stride in bytes, rounded up to the BMP 4-byte boundary: width 10 at 24 bpp gives
			// 30, then 32; at 8 bpp it gives 10, then 12.
			m_ls = width * bitspixel / 8;
			m_ls = ((m_ls + 3) / 4) * 4;
			// 1078 is 14 + 40 + 256 palette entries of 4 bytes, so the pixels start right after a
			// full 256-colour palette.
			int bitsize = height * m_ls + 1078;
			m_bb = nsj.ByteBuffer.allocate(bitsize);
			m_bb.order(nsj.ByteOrder.LITTLE_ENDIAN);
			m_bb.put(0, (sbyte) ('B'));
			m_bb.put(1, (sbyte) ('M'));
			// File size field at offset 2 holds the whole allocation.
			m_bb.putInt(2, bitsize);
			m_bb.putInt(10, 1078); // offbits
			m_bb.putInt(14, 40); // bitmapinfoheader 40
			m_bb.putInt(18, width);
			m_bb.putInt(22, height);
			// Plane count at 26 is fixed at 1.
			m_bb.putShort(26, (short) 1);
			m_bb.putShort(28, (short) bitspixel); // bitscount
			m_bb.putInt(30, 0); // BI_RGB
			m_bb.putInt(34, width * height); // SizeImage
			m_bb.putInt(38, 0);
			m_bb.putInt(42, 0);
			m_bb.putInt(46, 0);
		}
		
		public TUBMP(nsj.InputStream @is)
		{
			m_bb = nsj.ByteBuffer.wrap(TUJLib.readInputStream(@is));
			m_bb.order(nsj.ByteOrder.LITTLE_ENDIAN);
			// The position is set to the pixel data offset from the loaded header; m_ls is then
			// worked out from the stored width and bit depth, as in the size constructor.
			m_bb.position(getOffBits());
			m_ls = getWidth() * getBitsPixel() / 8;
			m_ls = ((m_ls + 3) / 4) * 4;
		}
		
		public TUBMP(string rfn)
		{
			m_bb = nsj.ByteBuffer.wrap(TUJLib.readResource(rfn));
			m_bb.order(nsj.ByteOrder.LITTLE_ENDIAN);
			m_bb.position(getOffBits());
			m_ls = getWidth() * getBitsPixel() / 8;
			m_ls = ((m_ls + 3) / 4) * 4;
		}
		
		/// <summary>
		/// Appends a palette entry and returns its index, bumping both the used (46) and important
		/// (50) colour counts; with 3 colours in use it writes at 66 and returns 3.
		/// </summary>
		public int addPalette(int bgra)
		{
			int n = getClrUsed();
			m_bb.putInt(46, n + 1);
			m_bb.putInt(50, n + 1);
			m_bb.putInt(n * 4 + 54, bgra);
			return n;
		}
		/// <summary>
		/// For 32 bpp the backing buffer itself is returned. Otherwise each pixel byte is taken, in
		/// stored order, as a palette index, and its four palette bytes are copied into a direct
		/// buffer, 4 bytes per pixel. The buffer is built once, so it shows the pixels as they were
		/// on that first call.
		/// </summary>
		public nsj.ByteBuffer getBB32()
		{
			int x, y, n, width, height;
			if (getBitsPixel() == 32)
				return m_bb;
			if (m_bb32 == null)
			{
				width = getWidth();
				height = getHeight();
				m_bb32 = nsj.ByteBuffer.allocateDirect(width * height * 4);
				m_bb32.order(nsj.ByteOrder.LITTLE_ENDIAN);
				n = 0;
				for (y = 0; y < height; y++)
					for (x = 0; x < width; x++)
					{
						int c = getBit(n++);
						m_bb32.put((sbyte) getPalette(c, 0));
						m_bb32.put((sbyte) getPalette(c, 1));
						m_bb32.put((sbyte) getPalette(c, 2));
						m_bb32.put((sbyte) getPalette(c, 3));
					}
			}
			// The position is rewound on every call, so callers always read from the first pixel.
			m_bb32.position(0);
			return m_bb32;
		}
		
		/// <summary>
		/// Reads pixel-data byte index as 0..255, counting from the header's pixel offset.
		/// </summary>
		public int getBit(int index)
		{
			int i = toUnsigned(index + getOffBits());
			return i;
		}
		
		/// <summary>
		/// Copies everything from the pixel offset to the end of the buffer, row padding included.
		/// </summary>
		public sbyte[] getBits()
		{
			int i;
			sbyte[] bb = null;
			int offbits = getOffBits();
			i = m_bb.capacity() - offbits;
			bb = new sbyte[i];
			nsj.System.arraycopy(m_bb._array(), offbits, bb, 0, i);
			return bb;
		}
		
		public int getBitsPixel()
		{
			int i = getShort(28);
			return i;
		}
		
		public int getClrUsed()
		{
			int i = getInt(46);
			return i;
		}
		
		/// <summary>
		/// A stored count of 0 means the full palette for the bit depth, so the value comes from
		/// TULib.pow_2 of the bit count.
		/// </summary>
		public int getClrUsedCount()
		{
			int i;
			int j = getClrUsed();
			if (j != 0)
				i = j;
			else
				i = TULib.pow_2(getBitsPixel());
			return i;
		}
		
		public int getHeight()
		{
			int i = getInt(22);
			return i;
		}
		
		/// <summary>
		/// Builds the int byte by byte, little-endian, with the top byte read signed. So FF FF FF
		/// FF gives 16777215 - 16777216 = -1, and 01 00 00 00 gives 1.
		/// </summary>
		public int getInt(int index)
		{
			int i, a, b, c, d;
			a = toUnsigned(index++);
			d = index++;
			a += toUnsigned(d) * 256;
			c = index++;
			a += toUnsigned(c) * 65536;
			a += m_bb.get(index) * 16777216;
			i = a;
			return i;
		}
		
		public int getOffBits()
		{
			int i = m_bb.getInt(10);
			return i;
		}
		
		/// <summary>
		/// Flips y (height 4, y 0 reads stored row 3) and indexes by width, then returns that
		/// byte's palette entry.
		/// </summary>
		public int getBGRA(int x, int y)
		{
			int bgra = getPaletteBGRA(getBit((getHeight() - y - 1) * getWidth() + x));
			return bgra;
		}
		
		/// <summary>
		/// At 24 bpp this returns B | G&lt;&lt;8 | R&lt;&lt;16 from three bytes at y*m_ls + x*3;
		/// for example flipped row 1, x 2 and stride 32 give offset 38. Other depths return the
		/// single byte at y*m_ls + x.
		/// </summary>
		public int getCode(int x, int y)
		{
			y = getHeight() - y - 1;
			if (getBitsPixel() == 24)
			{
				int n = y * m_ls + x * 3;
				return getBit(n) | getBit(n + 1) << 8 | getBit(n + 2) << 16;
			}
			return getBit(y * m_ls + x);
		}
		
		/// <summary>
		/// Reads palette entry n at 54 + 4n as a little-endian int, so its first (blue) byte lands
		/// in the low 8 bits.
		/// </summary>
		public int getPaletteBGRA(int n)
		{
			int i = m_bb.getInt(n * 4 + 54);
			return i;
		}
		
		/// <summary>
		/// Byte t of palette entry n: 0 is blue, 1 green, 2 red, in BMP entry order.
		/// </summary>
		public int getPalette(int n, int t)
		{
			int i = toUnsigned(n * 4 + 54 + t);
			return i;
		}
		
		/// <summary>
		/// Linear search over the used entries; a colour that is not found is appended, so the
		/// result is always a valid index.
		/// </summary>
		public int getPaletteCode(int bgra)
		{
			int i;
			for (i = 0; i < getClrUsed(); i++)
			{
				if (getPaletteBGRA(i) == bgra)
					return i;
			}
			return addPalette(bgra);
		}
		
		/// <summary>
		/// Low byte unsigned plus high byte signed times 256: FF FF gives 255 - 256 = -1.
		/// </summary>
		public short getShort(int index)
		{
			short n, n0, n1;
			n0 = (short) toUnsigned(index++);
			n1 = m_bb.get(index);
			n = (short) (n0 + n1 * 256);
			return n;
		}
		
		public int getWidth()
		{
			int i = getInt(18);
			return i;
		}
		
		/// <summary>
		/// Turns top-down x, y into a byte offset in the flipped row, using the stride and bytes
		/// per pixel.
		/// </summary>
		public void  putPixel(int x, int y, int bgra)
		{
			putPixel((getHeight() - y - 1) * m_ls + x * getBitsPixel() / 8, bgra);
		}
		
		public void  putPixel(int index, int bgra)
		{
			if (getBitsPixel() == 24)
			{
				m_bb.put(getOffBits() + index, (sbyte) (bgra & 255));
				m_bb.put(getOffBits() + index + 1, (sbyte) (bgra >> 8 & 255));
				m_bb.put(getOffBits() + index + 2, (sbyte) (bgra >> 16 & 255));
				return ;
			}
			// The sbyte cast selects the raw-byte overload below; an int argument would pick this
			// overload again.
			putPixel(index, (sbyte) getPaletteCode((int) bgra));
		}
		
		public void  putPixel(int index, sbyte code)
		{
			m_bb.put(getOffBits() + index, code);
		}
		
		/// <summary>
		/// Copies tb into this image with its top-left at x, y, remapping each source palette index
		/// through wa. Both images are indexed as row*width + column bytes. Source pixels are
		/// walked from last to first, which is the source's top row, right to left.
		/// </summary>
		public void  set(int x, int y, TUBMP tb)
		{
			int i, j, width2, height2;
			int[] wa = null;
			
			// リダイレクト テーブル用
			wa = new int[256];
			// wa maps a source palette index to this image's index, adding colours to this palette
			// where needed.
			for (i = 0; i < tb.getClrUsedCount(); i++)
			{
				wa[i] = getPaletteCode(tb.getPaletteBGRA(i));
			}
			width2 = tb.getWidth();
			height2 = tb.getHeight();
			int src = tb.getOffBits();
			int width = getWidth();
			int height = getHeight();
			
			// Start at the right end of the first row; y + 1 makes (height - y) land on stored row
			// height - y0 - 1, the top destination row.
			x = x + (width2 - 1);
			y = y + 1;
			for (i = width2 * height2 - 1; i >= 0; i--)
			{
				int n = (height - y) * width + x;
				putPixel(n, (sbyte) wa[tb.toUnsigned(src + i)]);
				x--;
				// After the leftmost pixel of a row, x jumps back to the right edge and y moves
				// down one row. With width2 = height2 = 2 at 0,0, indices 3 and 2 fill row
				// height-1 at columns 1 and 0, then indices 1 and 0 fill row height-2.
				if (i % width2 == 0)
				{
					x = x + (width2);
					y++;
				}
			}
		}
		
		public void  set(int x, int y, string rfn)
		{
			set(x, y, new TUBMP(rfn));
		}
		
		public int toUnsigned(int index)
		{
			int i = 0xff & m_bb.get(index);
			return i;
		}
	}
}
