/*
 * Accumulates a model transform in separate parts: translations add up, scale replaces the
 * previous factors, and each rotate records angle, x, y and z in m_fRotate in call order, so two
 * rotations leave eight floats. setIdentity resets all parts; lookAt leaves them untouched and
 * calls TUOGL.s_gluLookAt directly.
 */
using System;
using nsj;
using nstu;
namespace dratanix
{
	public class Transform : nsj.Object
	{
		public float[] m_fRotate;
		public float m_fScaleX;
		public float m_fScaleY;
		public float m_fScaleZ;
		public float m_fTranslateX;
		public float m_fTranslateY;
		public float m_fTranslateZ;
		
		public Transform(Transform obj)
		{
			op_Assign(obj);
		}
		public Transform()
		{
			m_fScaleX = 1.0f;
			m_fScaleY = 1.0f;
			m_fScaleZ = 1.0f;
			// Unit scale, zero translation and an empty rotation list, the same state setIdentity
			// restores.
			m_fRotate = new float[0];
		}
		
		/// <summary>
		/// The rotation list is shared; rotate always builds a new array, so neither copy sees the
		/// other's later rotations.
		/// </summary>
		public void op_Assign(Transform t)
		{
			m_fRotate = t.m_fRotate;
			m_fScaleX = t.m_fScaleX;
			m_fScaleY = t.m_fScaleY;
			m_fScaleZ = t.m_fScaleZ;
			m_fTranslateX = t.m_fTranslateX;
			m_fTranslateY = t.m_fTranslateY;
			m_fTranslateZ = t.m_fTranslateZ;
		}
		
		public void lookAt(Vector3D position, Vector3D look, Vector3D up)
		{
			
			TUOGL.s_gluLookAt(position.m_x, position.m_y, position.m_z, look.m_x, look.m_y, look.m_z, up.m_x, up.m_y, up.m_z);
			
		}
		
		public void rotate(float x, float y, float z, float angle)
		{
			m_fRotate = TUJLib.arrayadd(m_fRotate, angle);
			m_fRotate = TUJLib.arrayadd(m_fRotate, x);
			m_fRotate = TUJLib.arrayadd(m_fRotate, y);
			m_fRotate = TUJLib.arrayadd(m_fRotate, z);
		}
		
		public void scale(float x, float y, float z)
		{
			// Replaces rather than multiplies: scale(2, 2, 2) then scale(3, 3, 3) leaves 3.
			m_fScaleX = x;
			m_fScaleY = y;
			m_fScaleZ = z;
			
		}
		
		public void setIdentity()
		{
			m_fTranslateX = 0.0f;
			m_fTranslateY = 0.0f;
			m_fTranslateZ = 0.0f;
			m_fScaleX = 1.0f;
			m_fScaleY = 1.0f;
			m_fScaleZ = 1.0f;
			m_fRotate = new float[0];
		}
		
		
		public void translate(float x, float y, float z)
		{
			// Offsets add up: translate(1, 0, 0) twice leaves m_fTranslateX at 2.
			m_fTranslateX += (float)x;
			m_fTranslateY += (float)y;
			m_fTranslateZ += (float)z;
		}
	}
}
