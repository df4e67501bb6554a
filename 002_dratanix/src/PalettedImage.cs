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
		/// Wraps an existing bitmap handle, leaving the palette array unallocated.
		/// </summary>
		public PalettedImage(HBITMAP__* hBMP)
		{
			m_hBMP = hBMP;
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
		/// Always returns null and ignores the data.
		/// </summary>
		public static PalettedImage createPalettedImage(sbyte[] data)
		{
			PalettedImage result = null;
			return result;
		}
	}
}
