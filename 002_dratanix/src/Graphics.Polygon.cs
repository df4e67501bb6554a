namespace dratanix
{
	public partial class Graphics
	{
		/// <summary>
		/// Fills the polygon of nPoints corners (xPoints[i], yPoints[i]) in the current colour,
		/// through GL, with y flipped against the screen height like fillRect.
		/// </summary>
		public virtual void fillPolygon(int[] xPoints, int[] yPoints, int nPoints) {
			int h = nstu.TUBase.s_getHeight();
			float[] vp = new float[nPoints * 3];
			for (int i = 0; i < nPoints; i++) {
				vp[i * 3] = xPoints[i];
				vp[i * 3 + 1] = h - yPoints[i];
			}
			nstu.TUOGL.setColorRGB(nstu.TUOGL.toGLColor(m_iColor));
			// Mode 9 is GL_POLYGON.
			nstu.TUOGL.drawArrays(9, vp, null, null, null);
		}
	}
}
