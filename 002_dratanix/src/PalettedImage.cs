using nstu;
namespace dratanix
{
	/// <summary>
	/// Image with an 8-bit pixel depth and a 256-entry palette.
	/// </summary>
	public unsafe class PalettedImage : Image
	{
		public int[] m_sdwaPal;
		public PalettedImage(int width, int height)
		{
			_createImage(width, height, 8);
			m_sdwaPal = new int[256];
		}
		/// <summary>
		/// Wraps an existing bitmap handle, leaving the palette array unallocated; the size is the
		/// bitmap's (bmWidth and bmHeight of its BITMAP).
		/// </summary>
		public PalettedImage(HBITMAP__* hBMP)
		{
			m_hBMP = hBMP;
			int* bm = stackalloc int[8];
			Module1.GetObjectA(hBMP, 16 + 2 * sizeof(void*), bm);
			m_iWidth = bm[1];
			m_iHeight = bm[2];
		}
		public static PalettedImage createPalettedImage(int width, int height)
		{
			PalettedImage obj = new PalettedImage(width, height);
			return obj;
		}
		public static PalettedImage createPalettedImage(string pathName)
		{
			PalettedImage obj = new PalettedImage((HBITMAP__*)TULib.loadBitmap(pathName));
			return obj;
		}
		/// <summary>
		/// Builds the image from the bytes of a BMP file, as the file form does: its BITMAPINFO follows
		/// the 14-byte file header and its bits start at bfOffBits (bytes 10 to 13).
		/// </summary>
		public static PalettedImage createPalettedImage(sbyte[] data)
		{
			PalettedImage result = null;
			fixed (sbyte* p = data)
			{
				// CBM_INIT (4), DIB_RGB_COLORS (0).
				result = new PalettedImage((HBITMAP__*)Module1.CreateDIBitmap(TUBase.s_hDC, p + 14, 4, p + *(int*)(p + 10), p + 14, 0));
			}
			return result;
		}
	}
}
