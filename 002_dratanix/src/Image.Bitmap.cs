using nstu;
namespace dratanix
{
	public unsafe partial class Image
	{
		/// <summary>
		/// Makes the bitmap, compatible with the window's DC, and keeps its size and bit depth.
		/// </summary>
		public void _createImage(int width, int height, int bits)
		{
			m_iWidth = width;
			m_iHeight = height;
			m_iBitCount = bits;
			m_hBMP = (HBITMAP__*)lib.CreateCompatibleBitmap(TUBase.s_hDC, width, height);
		}
		public int getWidth()
		{
			int result = m_iWidth;
			return result;
		}
		public int getHeight()
		{
			int result = m_iHeight;
			return result;
		}
		public void* _getHBITMAPAlpha()
		{
			void* result = m_hBMPAlpha;
			return result;
		}
	}
}
