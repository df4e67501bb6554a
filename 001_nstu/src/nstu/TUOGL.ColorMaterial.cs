namespace nstu
{
	public partial class TUOGL
	{
		public const byte TRUE = 1;
		public const byte FALSE = 0;
		public const int GL_TEXTURE_2D = nsj.GL.GL_TEXTURE_2D;
		public const int GL_ALPHA_TEST = 0x0BC0;

		static TUOGL()
		{
			m_gl = new nsj.GL11();
		}

		/// <summary>
		/// Sets the current colour from 0xRRGGBB, fully opaque.
		/// </summary>
		public static void  _glColor3f(int rgb)
		{
			setColorRGB(rgb);
		}

		/// <summary>
		/// Draws 3-component vertices and turns the vertex array off again. Every caller passes
		/// null for the normals (np), texture coordinates (tp) and colours (cp).
		/// </summary>
		public static void  drawArrays(int mode, float[] vp, float[] np, float[] tp, float[] cp)
		{
			drawArrays(mode, 0, vp.Length / 3, 3, vp);
			m_gl.glDisableClientState(nsj.GL.GL_VERTEX_ARRAY);
		}

		public static void  m_glMaterialfv(int rgb)
		{
			m_glMaterialfv(rgb, 1.0f);
		}

		/// <summary>
		/// Sets the lit material (ambient and diffuse) to 0xRRGGBB with alpha. s_iMaterial keeps
		/// the opaque colour last set, so setting it again costs no GL call; the renderers reset
		/// it to -1 before each object.
		/// </summary>
		public static unsafe void  m_glMaterialfv(int rgb, float alpha)
		{
			if (alpha == 1.0f && s_iMaterial == rgb)
				return ;
			s_iMaterial = alpha == 1.0f ? rgb : -1;
			float* c = stackalloc float[4];
			c[0] = (rgb >> 16 & 0xff) / 255.0f;
			c[1] = (rgb >> 8 & 0xff) / 255.0f;
			c[2] = (rgb & 0xff) / 255.0f;
			c[3] = alpha;
			global::Module1.glMaterialfv((uint) GL_FRONT_AND_BACK, (uint) GL_AMBIENT_AND_DIFFUSE, c);
		}

		public const int GL_FRONT_AND_BACK = 0x0408;
		public const int GL_AMBIENT_AND_DIFFUSE = 0x1602;
	}
}
