namespace dratanix
{
	/// <summary>
	/// A texture with its pixel size, which Primitive.setTexture uses to scale texel coordinates.
	/// </summary>
	public class Texture : nsj.Object
	{
		public int m_iTexW;
		public int m_iTexH;
	}
}
