/*
 * Declares the drawing-surface contract for text, lines and filled rectangles, with queries for
 * surface width, height and the smaller of the two.
 */
namespace nstu
{
	public interface GrphInterface
	{
		void  drawChars(char[] text, int index, int count, float x, float y, float size, int argb);
		void  drawLine(float x1, float y1, float x2, float y2, int rgb, float ps);
		void  drawString(string text, float x, float y, float size, int argb);
		void  fillRect(float x, float y, float width, float height, int rgb);
		int getHeight();
		int getWidth();
		int getWidthHeightMin();
	}
}
