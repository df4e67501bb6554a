/*
 * Draws text, lines and filled rectangles through libGDI, converting float coordinates and sizes
 * to int and looking up a font handle from an integer size. Screen size comes from TUBase.
 */
using System;

namespace nstu
{
	public class GrphBase : nsj.Object
	{
		public static GrphInterface s_gi;
	}

	public partial class GrphGDI : nsj.Object, GrphInterface
	{
		public static unsafe HFONT__*[] s_hfa = new HFONT__*[256];

		public virtual unsafe void drawChars(char[] text, int index, int count, float x, float y, float size, int argb)
		{
			// Float positions and size are cast to int, which truncates toward zero: 10.7 becomes
			// 10.
			libGDI.drawString(TULib.toPointerChar(text, index, count), (int)x, (int)y, (uint)argb, getHFONT((int)size));
		}

		public static unsafe void drawString(string str, int x, int y, uint crColor, void* hFont)
		{
			libGDI.drawString(TULib.toPointerChar(str), x, y, crColor, hFont);
		}

		public virtual unsafe void drawString(string text, float x, float y, float size, int argb)
		{
			libGDI.drawString(text, (int)x, (int)y, (uint)argb, getHFONT((int)size));
		}

		public virtual void drawLine(float x1, float y1, float x2, float y2, int rgb, float ps)
		{
			// Masking with 16777215 keeps the low 24 color bits and drops the top byte, so
			// 0xFF336699 becomes 0x336699. The drawString calls pass argb whole.
			libGDI.drawLine((int)x1, (int)y1, (int)x2, (int)y2, (int)ps, (uint)(rgb & 16777215));
		}

		public virtual void fillRect(float x, float y, float width, float height, int rgb)
		{
			libGDI.fillRect((int)x, (int)y, (int)width, (int)height, (uint)(rgb & 16777215));
		}

		public virtual int getHeight()
		{
			int height = TUBase.s_getHeight();
			return height;
		}

		public virtual int getWidth()
		{
			int width = TUBase.s_getWidth();
			return width;
		}

		public virtual int getWidthHeightMin()
		{
			int min;
			// For example, width 800 and height 600 give 600.
			if (getWidth() < getHeight())
			{
				min = getWidth();
			}
			else
			{
				min = getHeight();
			}
			return min;
		}

		public static unsafe void s_drawChars(char[] text, int index, int count, float x, float y, float size, int argb)
		{
			libGDI.drawString(TULib.toPointerChar(text, index, count), (int)x, (int)y, (uint)argb, getHFONT((int)size));
		}

		public static unsafe void setHDC(void* hDC)
		{
			libGDI.setHDC(hDC);
		}
	}
}
