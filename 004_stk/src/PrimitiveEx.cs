using dratanix;
using TUTexture = jp.sytelio.free.tugame.TUTexture;
/// <summary>
/// A Primitive that 004 draws itself through OpenGL: it can hold float vertices, carries its
/// TUTexture, and gives its colours as RGBA floats per vertex.
/// </summary>
public class PrimitiveEx : Primitive
{
	public TUTexture m_tex;
	public PrimitiveEx(int type, int param, int n) : base(type, param, n)
	{
	}
	/// <summary>
	/// Texture coordinates are in texels of tex, so they are rescaled on the next
	/// getTexCoordArray_f.
	/// </summary>
	public void setTexture(TUTexture tex)
	{
		m_tex = tex;
		if (tex == null) return;
		m_iTexW = tex.getWidth();
		m_iTexH = tex.getHeight();
		if (m_texOrg != null) m_bTextureCoord = 1;
	}
	public byte isNormal()
	{
		return (byte)(m_normal != null ? 1 : 0);
	}
	public byte isTexture()
	{
		return (byte)(m_texture != null ? 1 : 0);
	}
	/// <summary>
	/// The float vertices set by setVertexArray, or the int vertices as floats.
	/// </summary>
	public float[] getVertexArrayf()
	{
		if (m_vertex_f == null)
		{
			m_vertex_f = new float[m_vertex.Length];
			for (int i = m_vertex.Length - 1; i >= 0; i--) m_vertex_f[i] = m_vertex[i];
		}
		return m_vertex_f;
	}
	/// <summary>
	/// Takes len floats of ve from off as the vertices; the int array is rebuilt from them when it
	/// is asked for.
	/// </summary>
	public void setVertexArray(float[] ve, int off, int len)
	{
		m_vertex_f = new float[len];
		System.Array.Copy(ve, off, m_vertex_f, 0, len);
		m_vertex = null;
		m_vertex_sb = null;
	}
	/// <summary>
	/// Colours as R,G,B,A floats for every vertex, or null when there is one colour for the whole
	/// primitive (the caller sets that colour itself) or none.
	/// </summary>
	public float[] getColorArrayN_f()
	{
		if (m_color == null || m_color.Length == 1) return null;
		int v = m_iPrimitiveType;
		float[] ca = new float[m_color.Length * v * 4];
		for (int i = m_color.Length - 1; i >= 0; i--)
		{
			int c = m_color[i];
			for (int j = v - 1; j >= 0; j--)
			{
				int k = (i * v + j) * 4;
				ca[k] = (c >> 16 & 255) / 255.0f;
				ca[k + 1] = (c >> 8 & 255) / 255.0f;
				ca[k + 2] = (c & 255) / 255.0f;
				ca[k + 3] = 1.0f;
			}
		}
		return ca;
	}
	/// <summary>
	/// The GL mode for the arrays as they are held, one vertex after another: lines, triangles or
	/// quads (Primitive's own mode is for its buffers, where quads are split into triangles).
	/// </summary>
	public new int _getMode()
	{
		return m_iPrimitiveType == 2 ? 1 : m_iPrimitiveType == 4 ? 7 : 4;
	}
	public void _BindTexture()
	{
		if (m_tex != null) m_tex.Bind();
	}
}
