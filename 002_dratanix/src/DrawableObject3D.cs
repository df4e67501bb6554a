namespace dratanix
{
	/// <summary>
	/// A 3D object that can be drawn. The arrays are fixed point (4096 = 1.0) with float and GL
	/// buffer copies cached beside them; Primitive fills them and Graphics reads them.
	/// </summary>
	public class DrawableObject3D : Object3D
	{
		public int m_iCnt;
		public int m_iTexW;
		public int m_iTexH;
		public int m_iBlendMode;
		public float m_fTransparency;
		public byte m_bTextureCoord;
		public int[] m_color;
		public int[] m_vertex;
		public int[] m_normal;
		public int[] m_texOrg;
		public int[] m_pointsprite;
		public float[] m_vertex_f;
		public float[] m_normal_f;
		public float[] m_color_f;
		public float[] m_texture;
		public nsj.ShortBuffer m_vertex_sb;
		public nsj.FloatBuffer m_normal_fb;
		public nsj.ByteBuffer m_color_bb;
	}
}
