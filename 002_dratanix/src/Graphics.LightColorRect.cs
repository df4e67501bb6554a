namespace dratanix
{
	public partial class Graphics
	{
		unsafe public virtual void glLightfv(int light, int pname, float[] @params) {
			fixed (float* p = @params) {
				Module1.glLightfv((uint)light, (uint)pname, p);
			}
		}
		/// <summary>
		/// Colour from 0xRRGGBB with the transparency, a percentage, as alpha; 50 gives alpha 0.5.
		/// </summary>
		public void _m_glColor4f(int rgb, float transparency) {
			nstu.TUOGL.setColorRGB(rgb, (int)(transparency * 255 / 100));
		}
		/// <summary>
		/// Outline of a rectangle width + 1 by height + 1 pixels.
		/// </summary>
		public virtual void drawRect(int x, int y, int width, int height) {
			drawLine(x, y, x + width, y);
			drawLine(x, y, x, y + height);
			drawLine(x + width, y, x + width, y + height);
			drawLine(x, y + height, x + width, y + height);
		}
	}
}
