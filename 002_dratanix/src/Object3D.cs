namespace dratanix
{
	/// <summary>
	/// Base of the 3D objects; m_iType tells them apart (6 primitive, 7 group), see
	/// Graphics.renderObject3D.
	/// </summary>
	public class Object3D : nsj.Object
	{
		public int m_iType;
	}
}
