/*
 * Stores a light's packed color, intensity, mode and direction, and turns them on demand into
 * four-float buffers for ambient, diffuse and position. Each buffer is allocated on first use and
 * then reused, so every call overwrites the same object a caller may still hold.
 */
using nstu;
using nsj;
using dratanix;
namespace dratanix
{
	public class Light : Object3D
	{
		public static int AMBIENT;
		public static int DIRECTIONAL;
		public int m_iRGB;
		public float m_fIntensity;
		public int m_iMode;
		public Vector3D m_vector3d;
		public FloatBuffer m_fbAmbient;
		public FloatBuffer m_fbDiffuse;
		public FloatBuffer m_fbPosition;
		
		static Light()
		{
			DIRECTIONAL = 129;
			AMBIENT = 128;
		}
		public void setColor(int RGB)
		{
			m_iRGB = RGB;
		}
		public void setIntensity(float intensity)
		{
			m_fIntensity = intensity;
		}
		public void setMode(int mode)
		{
			m_iMode = mode;
		}
		public void setVector(Vector3D v)
		{
			m_vector3d = v;
		}
		public FloatBuffer _getAmbient()
		{
			if (m_fbAmbient == null)
			{
				m_fbAmbient = FloatBuffer.allocate(4);
			}
			m_fbAmbient.clear();
			// Each channel is scaled to 0..1 and multiplied by the intensity; intensity 0.5 with
			// 0xFF8000 gives 0.5, about 0.251, 0 and alpha 1.
			m_fbAmbient.put((float)((double)m_fIntensity * (double)(float)(m_iRGB >> 16 & 255) / 255.0));
			m_fbAmbient.put((float)((double)m_fIntensity * (double)(float)(m_iRGB >> 8 & 255) / 255.0));
			m_fbAmbient.put((float)((double)m_fIntensity * (double)(float)(m_iRGB & 255) / 255.0));
			m_fbAmbient.put(1.0f);
			FloatBuffer result = m_fbAmbient;
			return result;
		}
		public FloatBuffer _getDiffuse()
		{
			if (m_fbDiffuse == null)
			{
				m_fbDiffuse = FloatBuffer.allocate(4);
			}
			m_fbDiffuse.clear();
			// Same values as _getAmbient, kept in a separate buffer.
			m_fbDiffuse.put((float)((double)m_fIntensity * (double)(float)(m_iRGB >> 16 & 255) / 255.0));
			m_fbDiffuse.put((float)((double)m_fIntensity * (double)(float)(m_iRGB >> 8 & 255) / 255.0));
			m_fbDiffuse.put((float)((double)m_fIntensity * (double)(float)(m_iRGB & 255) / 255.0));
			m_fbDiffuse.put(1.0f);
			FloatBuffer result = m_fbDiffuse;
			return result;
		}
		public FloatBuffer _getPosition()
		{
			if (m_fbPosition == null)
			{
				m_fbPosition = FloatBuffer.allocate(4);
			}
			m_fbPosition.clear();
			// setVector must have run first; the vector is negated and given a fourth component of
			// 0, so (0, -1, 0) becomes (0, 1, 0, 0).
			m_fbPosition.put(-m_vector3d.getX());
			m_fbPosition.put(-m_vector3d.getY());
			m_fbPosition.put(-m_vector3d.getZ());
			m_fbPosition.put(0.0f);
			FloatBuffer result = m_fbPosition;
			return result;
		}
		public Light()
		{
		}
	}
	
}
