using System.Runtime.InteropServices;	// MarshalAs

namespace jp.sytelio.free.tugame
{
	//     2D用の楕円クラス
	public class TU2DEllipse : TU2DShape
	{
		/// <summary>
		/// The base no-argument constructor sets the colour to opaque white.
		/// </summary>
		public
		TU2DEllipse(float x, float y, float width, float height)
		{
			this.m_shape = new TUShape(x, y, width, height);
		}

		public override void draw(float x, float y)
		{
			TUGraphicsOGL.setColor((uint)m_color.getARGB());
			float rx = getWidth() / 2, ry = getHeight() / 2, cx = x + getX() + rx, cy = y + getY() + ry;
			// A strip round the ellipse in 32 steps, from each edge point to the centre when filled,
			// else to the point m_fStroke inside it.
			float[] fa = new float[33 * 4];
			for (int i = 0; i <= 32; i++)
			{
				float c = (float)System.Math.Cos(System.Math.PI * i / 16), s = (float)System.Math.Sin(System.Math.PI * i / 16);
				fa[i * 4] = cx + rx * c;
				fa[i * 4 + 1] = cy + ry * s;
				fa[i * 4 + 2] = m_bFill ? cx : cx + (rx - m_fStroke) * c;
				fa[i * 4 + 3] = m_bFill ? cy : cy + (ry - m_fStroke) * s;
			}
			TUGraphicsOGL.drawArraysf(OpenGL.GL_TRIANGLE_STRIP, 2, fa);
		}
	}
}
