/*
 * A mutable three-component float vector; add, cross, normalize and set change it in place, while
 * dot and the getters return values.
 */
using System;
using nsj;
namespace dratanix
{
	public class Vector3D : nsj.Object
	{
		public float m_x;
		public float m_y;
		public float m_z;
		
		public Vector3D(Vector3D v)
		{
			m_x = v.m_x;
			m_y = v.m_y;
			m_z = v.m_z;
		}
		public Vector3D(float x, float y, float z)
		{
			m_x = x;
			m_y = y;
			m_z = z;
		}
		public Vector3D()
		{
		}
		
		public void op_Assign(Vector3D v)
		{
			m_x = v.m_x;
			m_y = v.m_y;
			m_z = v.m_z;
		}
		
		public void add(Vector3D v)
		{
			m_x = m_x + v.m_x;
			m_y = m_y + v.m_y;
			m_z = m_z + v.m_z;
		}
		
		public void cross(Vector3D v)
		{
			// The old components are saved because m_x is overwritten before m_y and m_z need it;
			// (1, 0, 0) crossed with (0, 1, 0) becomes (0, 0, 1).
			float tmpX = m_x;
			float tmpY = m_y;
			float tmpZ = m_z;
			m_x = tmpY * v.m_z - tmpZ * v.m_y;
			m_y = tmpZ * v.m_x - tmpX * v.m_z;
			m_z = tmpX * v.m_y - tmpY * v.m_x;
		}
		public static float dot(Vector3D v1, Vector3D v2)
		{
			float s;
			s = (float)(v1.getX() * v2.getX() + v1.getY() * v2.getY() + v1.getZ() * v2.getZ());
			return s;
		}
		public float dot(Vector3D v)
		{
			float s;
			s = dot(this, v);
			return s;
		}
		public float getX()
		{
			float fRet;
			fRet = m_x;
			return fRet;
		}
		public float getY()
		{
			float fRet;
			fRet = m_y;
			return fRet;
		}
		public float getZ()
		{
			float fRet;
			fRet = m_z;
			return fRet;
		}
		public void normalize()
		{
			double dLength;
			// Length is computed in double; (3, 4, 0) has length 5 and becomes (0.6, 0.8, 0),
			// while a zero vector divides 0 by 0 and gives NaN components.
			dLength = (double)m_x * m_x + (double)m_y * m_y + (double)m_z * m_z;
			dLength = nsj.Math.sqrt(dLength);
			m_x = (float)(m_x / dLength);
			m_y = (float)(m_y / dLength);
			m_z = (float)(m_z / dLength);
		}
		public void set(float x, float y, float z)
		{
			m_x = x;
			m_y = y;
			m_z = z;
		}
	}
}
