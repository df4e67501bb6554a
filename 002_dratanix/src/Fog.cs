/*
 * Holds fog settings (mode, density, near and far distances) and keeps its color twice, as the
 * packed int and as four floats in a native buffer returned by _getRGB; the constructor fixes the
 * fourth float at 1.
 */
using nsj;
namespace dratanix
{
	public class Fog : Object3D
	{
		public static int EXPONENTIAL;
		public static int LINEAR;
		public float m_density;
		public float m_far;
		public float m_near;
		public int m_mode;
		public int m_RGB;
		public unsafe float* m_pRGB;
		
		static Fog()
		{
			LINEAR = 81;
			EXPONENTIAL = 80;
		}
		public unsafe Fog()
		{
			float* p;
			p = (float *)Module1.@new(4 * 4);
			m_pRGB = p;
			m_pRGB[3] = 1.0f;
		}
		public unsafe void setColor(int RGB)
		{
			m_RGB = RGB;
			*m_pRGB = (float)((float)(RGB >> 16) / 255.0);
			m_pRGB[1] = (float)((float)(RGB >> 8 & 255) / 255.0);
			m_pRGB[2] = (float)((float)(RGB & 255) / 255.0);
		}
		public void setDensity(float density)
		{
			m_density = density;
		}
		public void setLinear(float znear, float zfar)
		{
			m_near = znear;
			m_far = zfar;
		}
		public void setMode(int mode)
		{
			m_mode = mode;
		}
		public unsafe float* _getRGB()
		{
			float* result = m_pRGB;
			return result;
		}
	}
	
}
