/*
 * Implements the drawing surface by forwarding lines and filled rectangles to TUOGL's static
 * OpenGL helpers and taking the surface size from TUBase. Colours and coordinates pass through
 * unchanged, so TUOGL's m_gl must be set before anything is drawn.
 */
using System;
namespace nstu
{
	public class GrphOGL:nsj.Object, GrphInterface
	{
		
		/// <summary>
		/// Static table of 256 native font-handle pointers, shared by every instance.
		/// </summary>
		public static unsafe global::HFONT__*[] s_hfa = new global::HFONT__*[256];
		
		public virtual void  drawChars(char[] text, int index, int count, float x, float y, float size, int argb)
		{
		}
		
		public virtual void  drawString(string text, float x, float y, float size, int argb)
		{
		}
		
		public virtual void  drawLine(float x1, float y1, float x2, float y2, int argb, float ps)
		{
			TUOGL.drawLine(x1, y1, x2, y2, argb, ps);
		}
		
		public virtual void  fillRect(float x, float y, float width, float height, int argb)
		{
			TUOGL.fillRect(x, y, width, height, argb);
		}
		
		public virtual int getHeight()
		{
			int i = TUBase.s_getHeight();
			return i;
		}
		
		public virtual int getWidth()
		{
			int i = TUBase.s_getWidth();
			return i;
		}
		
		/// <summary>
		/// Returns the smaller dimension, so an 800x600 surface gives 600; on a tie the height is
		/// returned, which is the same value.
		/// </summary>
		public virtual int getWidthHeightMin()
		{
			int i;
			if (getWidth() < getHeight())
				i = getWidth();
			else
				i = getHeight();
			return i;
		}
	}
}
