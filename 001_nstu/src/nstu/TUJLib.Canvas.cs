using System;
namespace nstu{
    /// <summary>
    /// The helpers 004's MainCanvas calls (2D map, rail preview, map generator, train specs).
    /// </summary>
    public partial class TUJLib{
		/// <summary>
		/// Greatest common divisor of |a| and |b| (gcd(a, 0) = |a|).
		/// </summary>
		public static int getGCD(int a,int b){
			a = Math.Abs(a);
			b = Math.Abs(b);
			while(b != 0){
				int t = a % b;
				a = b;
				b = t;
			}
			return a;
		}
		/// <summary>
		/// The vector (y, x) scaled to length len, as y,x.
		/// </summary>
		public static int[] getVector_Len(int y,int x,int len){
			double l = Math.Sqrt((double)y * y + (double)x * x);
			return new int[]{ (int)(y * len / l),(int)(x * len / l) };
		}
		/// <summary>
		/// Copies b, up to its first 0, into a from off; returns the index after the last char.
		/// </summary>
		public static int strcat(char[] a,int off,char[] b){
			for(int i = 0;i < b.Length && b[i] != 0;i++){
				a[off++] = b[i];
			}
			return off;
		}
		/// <summary>
		/// The rectangle of length len along (vy, vx) and width d across it, centred on (y, x),
		/// as four x,y corners for drawing (fillPolygon).
		/// </summary>
		public static int[] getPolygon_CenterVectorLenD(int y,int x,int vy,int vx,int len,int d){
			double l = Math.Sqrt((double)vy * vy + (double)vx * vx);
			double ly = vy * len / l / 2,lx = vx * len / l / 2;
			double dy = vx * d / l / 2,dx = -vy * d / l / 2;
			return new int[]{
				(int)(x + lx + dx),(int)(y + ly + dy),
				(int)(x + lx - dx),(int)(y + ly - dy),
				(int)(x - lx - dx),(int)(y - ly - dy),
				(int)(x - lx + dx),(int)(y - ly + dy) };
		}
		public static float getAngleYX360f(int y,int x){
			return TUJLib.getAngle(y,x);
		}
		public static string[] arrayadd(string[] a,string v){
			string[] r = new string[a.Length + 1];
			Array.Copy(a,r,a.Length);
			r[a.Length] = v;
			return r;
		}
		public static int getSign(float f){
			if(f > 0){
				return 1;
			}else if(f < 0){
				return -1;
			}
			return 0;
		}
    }
}
