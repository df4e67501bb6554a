using System;
namespace nstu{
    /// <summary>
    /// The vector and array helpers 004's 3D city (Put3D) calls. Points are z,y,x.
    /// </summary>
    public partial class TUJLib{
		public static void fillArray(int[] a,int v){
			for(int i = a.Length - 1;i >= 0;i--){
				a[i] = v;
			}
		}
		public static double getLength_d(float fz,float fy,float fx,float tz,float ty,float tx){
			double z = tz - fz,y = ty - fy,x = tx - fx;
			return Math.Sqrt(z * z + y * y + x * x);
		}
		/// <summary>
		/// Direction of the vector (y, x) in radians, -PI to PI.
		/// </summary>
		public static double getAngleRd(double y,double x){
			return Math.Atan2(y,x);
		}
		/// <summary>
		/// The point len units from (z, y, x) along (vz, vy, vx), as z, y, x.
		/// </summary>
		public static float[] addVector(float z,float y,float x,float vz,float vy,float vx,float len){
			double l = Math.Sqrt((double)vz * vz + (double)vy * vy + (double)vx * vx);
			float[] r = new float[3];
			r[0] = (float)(z + (l == 0 ? 0 : vz * len / l));
			r[1] = (float)(y + (l == 0 ? 0 : vy * len / l));
			r[2] = (float)(x + (l == 0 ? 0 : vx * len / l));
			return r;
		}
    }
}
