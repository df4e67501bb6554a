/*
 * Wraps a GDI bitmap with its size and bit depth, creating each device context on first request
 * and caching it, so later calls return the same handle with the bitmap already selected.
 */
using System;
using nstu;
using nsj;
namespace dratanix
{
	public unsafe partial class Image : nsj.Object
	{
		public HBITMAP__* m_hBMP;
		public HBITMAP__* m_hBMPAlpha;
		public HDC__* m_hDC;
		public HDC__* m_hDCAlpha;
		public int m_iWidth;
		public int m_iHeight;
		public int m_iBitCount;
		
		public static Image createImage(int width, int height)
		{
			Image result;
			result = null;
			result = new Image();
			// Images made here are 32 bits per pixel; PalettedImage asks for 8.
			result._createImage(width, height, 32);
			return result;
		}
		public void* _getHBITMAP()
		{
			void* result = m_hBMP;
			return result;
		}
		public void* _getHDC()
		{
			if (m_hDC == null)
			{
				m_hDC = (HDC__*)TUBase.createCompatibleDC();
				Module1.SelectObject(m_hDC, m_hBMP);
			}
			void* result = m_hDC;
			return result;
		}
		public void* _getHDCAlpha()
		{
			if (m_hDCAlpha == null)
			{
				m_hDCAlpha = (HDC__*)TUBase.createCompatibleDC();
				Module1.SelectObject(m_hDCAlpha, _getHBITMAPAlpha());
			}
			void* result = m_hDCAlpha;
			return result;
		}
	}
	
}
