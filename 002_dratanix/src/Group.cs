/*
 * Keeps an ordered, growable list of scene objects; addElement appends, and getElement and
 * getNumElements read them back.
 */
using nsj;
namespace dratanix
{
	public class Group : DrawableObject3D
	{
		public Object3D[] m_oa;
		public int m_iNum;
		public Group()
		{
			m_oa = new Object3D[256];
			m_iNum = 0;
			m_iType = 7;
		}
		public void addElement(Object3D obj)
		{
			Object3D[] oaTmp = null;
			// When full, the array grows by 256 slots, so adding the 257th object makes it 512
			// long.
			if (m_oa.Length <= m_iNum)
			{
				oaTmp = new Object3D[m_oa.Length + 256];
				nsj.System.arraycopy(m_oa, 0, oaTmp, 0, m_oa.Length);
				m_oa = oaTmp;
			}
			m_oa[m_iNum] = obj;
			m_iNum = m_iNum + 1;
		}
		public DrawableObject3D getElement(int index)
		{
			DrawableObject3D result = (DrawableObject3D)m_oa[index];
			return result;
		}
		public int getNumElements()
		{
			int result = m_iNum;
			return result;
		}
	}
	
}
