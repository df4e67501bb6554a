using System;
namespace nstu{
    /// <summary>
    /// The array, geometry, packing, codec and string helpers the game model (004) calls.
    /// Points and vectors are int arrays in y,x or z,y,x order; angles are degrees with y = sin,
    /// x = cos; booleans are byte 0/1.
    /// </summary>
    public partial class TUJLib{
		// ---- arrays --------------------------------------------------------------------
		/// <summary>
		/// Appends v; a null a counts as empty.
		/// </summary>
		public static int[] aht(int[] a,int v){
			return TUJLib.arrayadd(a,v);
		}
		/// <summary>
		/// Resizes an int array; a null src counts as empty and new slots are 0.
		/// </summary>
		public static int[] ahv(int[] src,int length){
			return TUJLib.arrayresize(src,length,0);
		}
		/// <summary>
		/// Resizes a jagged int array (the ahv of rows); new rows are null.
		/// </summary>
		public static int[][] ahx(int[][] a,int length){
			return TUJLib.jagresize(a,length);
		}
		/// <summary>
		/// Appends the pair v0, v1.
		/// </summary>
		public static int[] arrayadd(int[] a,int v0,int v1){
			return TUJLib.arrayadd(TUJLib.arrayadd(a,v0),v1);
		}
		public static int[] arrayresize(int[] src,int length,int v){
			return TUJLib.arrayresize<int>(src,length,v);
		}
		public static short[] arrayresize(short[] src,int length,short v){
			return TUJLib.arrayresize<short>(src,length,v);
		}
		public static sbyte[] arrayresize(sbyte[] src,int length,sbyte v){
			return TUJLib.arrayresize<sbyte>(src,length,v);
		}
		public static long[] arrayresize(long[] src,int length){
			return TUJLib.arrayresize<long>(src,length,0L);
		}
		/// <summary>
		/// Always a new array: the first min(old, new) entries are kept and the new ones are v.
		/// </summary>
		public static T[] arrayresize<T>(T[] src,int length,T v){
			T[] ret = new T[length];
			int min = 0;
			if(src != null){
				min = (length < src.Length) ? length : src.Length;
				Array.Copy(src,ret,min);
			}
			for(int i = min;i < length;i++){
				ret[i] = v;
			}
			return ret;
		}
		public static char[][] jagresize(char[][] src,int length){
			char[][] ret = new char[length][];
			if(src != null){
				Array.Copy(src,ret,(length < src.Length) ? length : src.Length);
			}
			return ret;
		}
		/// <summary>
		/// Drops repeated values, keeping the first of each in order.
		/// </summary>
		public static int[] eraseRepeat(int[] a){
			return TUJLib.eraseRepeatN(a,1);
		}
		/// <summary>
		/// Drops repeated y,x pairs. A null a stays null.
		/// </summary>
		public static int[] eraseRepeat2(int[] a){
			return TUJLib.eraseRepeatN(a,2);
		}
		/// <summary>
		/// Drops repeated groups of n values, keeping the first of each in order.
		/// </summary>
		public static int[] eraseRepeatN(int[] a,int n){
			if(a == null){
				return null;
			}
			int[] ret = new int[0];
			for(int i = 0;i + n <= a.Length;i += n){
				int j;
				for(j = 0;j < ret.Length;j += n){
					int k;
					for(k = 0;k < n && ret[j + k] == a[i + k];k++);
					if(k == n){
						break;
					}
				}
				if(j >= ret.Length){
					int[] g = new int[n];
					Array.Copy(a,i,g,0,n);
					ret = TUJLib.arrayadd(ret,g);
				}
			}
			return ret;
		}
		/// <summary>
		/// Values that occur at least n times, each once, in order of first occurrence.
		/// </summary>
		public static int[] getManyList(int[] a,int n){
			int[] ret = new int[0];
			if(a == null){
				return ret;
			}
			for(int i = 0;i < a.Length;i++){
				int c = 0;
				for(int j = 0;j < a.Length;j++){
					if(a[j] == a[i]){
						c++;
					}
				}
				if(c >= n && TUJLib.searchIndexColumn(ret,1,0,a[i]) < 0){
					ret = TUJLib.aht(ret,a[i]);
				}
			}
			return ret;
		}
		/// <summary>
		/// Index of the pair (v0, v1) in a list of y,x pairs (pair index, not element index), or
		/// -1. A null list gives -1.
		/// </summary>
		public static int searchIndex2(int[] a,int v0,int v1){
			if(a == null){
				return -1;
			}
			for(int i = 0;i + 1 < a.Length;i += 2){
				if(a[i] == v0 && a[i + 1] == v1){
					return i / 2;
				}
			}
			return -1;
		}
		/// <summary>
		/// Row of a table of cols columns whose column col holds v, or -1.
		/// </summary>
		public static int searchIndexColumn(int[] a,int cols,int col,int v){
			if(a == null){
				return -1;
			}
			for(int i = 0;(i + 1) * cols <= a.Length;i++){
				if(a[i * cols + col] == v){
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Sorts the rows of a table of cols columns by column col, descending when order is not 0
		/// and ascending otherwise. Equal rows keep their order. Returns a new array.
		/// </summary>
		public static int[] sortAry(int[] a,int cols,int col,int order){
			int rows = a.Length / cols;
			int[] idx = new int[rows];
			for(int i = 0;i < rows;i++){
				idx[i] = i;
			}
			for(int i = 1;i < rows;i++){
				int w = idx[i];
				int j = i - 1;
				while(j >= 0 && (order != 0 ? a[idx[j] * cols + col] < a[w * cols + col] : a[idx[j] * cols + col] > a[w * cols + col])){
					idx[j + 1] = idx[j];
					j--;
				}
				idx[j + 1] = w;
			}
			int[] ret = new int[rows * cols];
			for(int i = 0;i < rows;i++){
				Array.Copy(a,idx[i] * cols,ret,i * cols,cols);
			}
			return ret;
		}

		// ---- numbers and packing -------------------------------------------------------
		public static int abs(int v){
			return v < 0 ? -v : v;
		}
		/// <summary>
		/// Adds v to the low (idx 0) or high (idx 1) 32 bits of a packed pair, as toInt(q, idx)
		/// reads them.
		/// </summary>
		public static long addInt(long q,int idx,int v){
			int lo = TUJLib.toInt(q,0);
			int hi = TUJLib.toInt(q,1);
			if(idx == 0){
				lo += v;
			}else{
				hi += v;
			}
			return ((long)hi << 32) | (uint)lo;
		}
		/// <summary>
		/// Square root rounded up: the least r with r * r >= v.
		/// </summary>
		public static int sqrti_sqw_up(long v){
			if(v <= 0){
				return 0;
			}
			long r = (long)Math.Sqrt((double)v);
			while(r * r > v){
				r--;
			}
			while(r * r < v){
				r++;
			}
			return (int)r;
		}

		// ---- angles --------------------------------------------------------------------
		/// <summary>
		/// Direction of the vector (y, x) in degrees, 0 to below 360.
		/// </summary>
		public static float getAngle(int y,int x){
			double d = Math.Atan2((double)y,(double)x) * 180.0 / Math.PI;
			if(d < 0){
				d += 360.0;
			}
			return (float)d;
		}
		public static float getAngleYX360f(int[] yx){
			return TUJLib.getAngle(yx[0],yx[1]);
		}
		public static int getAngleYX360(int y,int x){
			return (int)(TUJLib.getAngle(y,x) + 0.5f) % 360;
		}
		public static int getAngleYX360(int[] yx){
			return TUJLib.getAngleYX360(yx[0],yx[1]);
		}
		/// <summary>
		/// One of 16 directions, 22.5 degrees each, centred on 0.
		/// </summary>
		public static int getAngle16from360(int a){
			return ((a % 360 + 360) % 360 * 16 + 180) / 360 % 16;
		}
		/// <summary>
		/// Smallest difference of two directions, 0 to 180.
		/// </summary>
		public static int diffAngle360(int a,int b){
			int d = ((a - b) % 360 + 360) % 360;
			return d > 180 ? 360 - d : d;
		}
		/// <summary>
		/// Smallest angle between two lines (directions taken either way), 0 to 90.
		/// </summary>
		public static int diffAngle90(int a,int b){
			int d = TUJLib.diffAngle360(a,b);
			return d > 90 ? 180 - d : d;
		}
		public static float diffAngle90f(float a,float b){
			float d = ((a - b) % 360f + 360f) % 360f;
			if(d > 180f){
				d = 360f - d;
			}
			return d > 90f ? 180f - d : d;
		}

		// ---- lengths and vectors -------------------------------------------------------
		public static int getLength(int fz,int fy,int fx,int tz,int ty,int tx){
			double z = tz - fz,y = ty - fy,x = tx - fx;
			return (int)Math.Sqrt(z * z + y * y + x * x);
		}
		public static int getLength(int fy,int fx,int ty,int tx){
			double y = ty - fy,x = tx - fx;
			return (int)Math.Sqrt(y * y + x * x);
		}
		public static float getLength_f(int[] a,int[] b){
			double s = 0;
			for(int i = 0;i < a.Length;i++){
				double d = b[i] - a[i];
				s += d * d;
			}
			return (float)Math.Sqrt(s);
		}
		/// <summary>
		/// Divides the vector by the greatest common divisor of its parts, in place, so parallel
		/// vectors of the same direction compare equal. Returns the same array.
		/// </summary>
		public static int[] reduction(int[] v){
			int g = 0;
			for(int i = 0;i < v.Length;i++){
				g = TUJLib.getGCD(v[i],g);
			}
			if(g > 1){
				for(int i = 0;i < v.Length;i++){
					v[i] /= g;
				}
			}
			return v;
		}
		/// <summary>
		/// 1 when the vectors have the same parts or the same parts negated (one line, either way
		/// along it), else 0. Compare reduced vectors to test direction.
		/// </summary>
		public static byte compareVector(int[] a,int[] b){
			if(a == null || b == null || a.Length != b.Length){
				return 0;
			}
			int i;
			for(i = 0;i < a.Length && a[i] == b[i];i++);
			if(i == a.Length){
				return 1;
			}
			for(i = 0;i < a.Length && a[i] == -b[i];i++);
			return (byte)(i == a.Length ? 1 : 0);
		}
		/// <summary>
		/// 1 when the y,x vectors a and b point the same way (parallel and not opposed), else 0.
		/// </summary>
		public static byte isParallel(int[] a,int[] b){
			long cross = (long)a[0] * b[1] - (long)a[1] * b[0];
			long dot = (long)a[0] * b[0] + (long)a[1] * b[1];
			return (byte)(cross == 0 && dot > 0 ? 1 : 0);
		}
		/// <summary>
		/// The point len units from p along v (v's own length is the unit), rounded.
		/// </summary>
		public static int[] addVector(int[] p,int[] v,float len){
			float[] f = TUJLib.addVector_f(p,v,len);
			int[] r = new int[f.Length];
			for(int i = 0;i < f.Length;i++){
				r[i] = (int)Math.Round((double)f[i]);
			}
			return r;
		}
		public static float[] addVector_f(int[] p,int[] v,float len){
			double l = 0;
			for(int i = 0;i < v.Length;i++){
				l += (double)v[i] * v[i];
			}
			l = Math.Sqrt(l);
			float[] r = new float[p.Length];
			for(int i = 0;i < p.Length;i++){
				r[i] = (float)(p[i] + (l == 0 ? 0 : v[i] * len / l));
			}
			return r;
		}
		public static int[] subVector(int[] a,int[] b){
			int[] r = new int[a.Length];
			for(int i = 0;i < a.Length;i++){
				r[i] = a[i] - b[i];
			}
			return r;
		}
		public static float[] getCenter(int[] a,int[] b){
			float[] r = new float[a.Length];
			for(int i = 0;i < a.Length;i++){
				r[i] = (a[i] + b[i]) / 2f;
			}
			return r;
		}

		// ---- segments and rectangles (y,x) ---------------------------------------------
		/// <summary>
		/// Crossing of segment a (ay,ax)-(by,bx) with segment c (cy,cx)-(dy,dx), end points
		/// included, as {d, py, px} with the point (py/d, px/d) and d above 0; null when they do not
		/// meet or are parallel.
		/// </summary>
		public static long[] getCrossOfSegment(int ay,int ax,int by,int bx,int cy,int cx,int dy,int dx){
			return TUJLib.getCrossOfSegment(ay,ax,by,bx,cy,cx,dy,dx,(byte)1);
		}
		/// <summary>
		/// As above; when point is 0 a crossing at an end point of either segment does not count.
		/// </summary>
		public static long[] getCrossOfSegment(int ay,int ax,int by,int bx,int cy,int cx,int dy,int dx,byte point){
			long ry = by - ay,rx = bx - ax,sy = dy - cy,sx = dx - cx;
			long den = ry * sx - rx * sy;
			if(den == 0){
				return null;
			}
			long qy = cy - ay,qx = cx - ax;
			long tn = qy * sx - qx * sy;
			long un = qy * rx - qx * ry;
			if(den < 0){
				den = -den;
				tn = -tn;
				un = -un;
			}
			if(tn < 0 || tn > den || un < 0 || un > den){
				return null;
			}
			if(point == 0 && (tn == 0 || tn == den || un == 0 || un == den)){
				return null;
			}
			long[] r = new long[3];
			r[0] = den;
			r[1] = ay * den + ry * tn;
			r[2] = ax * den + rx * tn;
			return r;
		}
		/// <summary>
		/// Where segment (fy,fx)-(ty,tx) meets the rectangle (ry0,rx0)-(ry1,rx1): the crossings
		/// with its edges and the segment's own ends inside it, each as {d, py, px}, joined; null
		/// when the segment stays outside.
		/// </summary>
		public static long[] getCrossOfRect(int ry0,int rx0,int ry1,int rx1,int fy,int fx,int ty,int tx){
			long[] r = null;
			if(TUJLib.isPointInRectangle_yx(fy,fx,ry0,rx0,ry1,rx1) != 0){
				r = TUJLib.addPoint(r,new long[]{1,fy,fx});
			}
			r = TUJLib.addPoint(r,TUJLib.getCrossOfSegment(fy,fx,ty,tx,ry0,rx0,ry0,rx1));
			r = TUJLib.addPoint(r,TUJLib.getCrossOfSegment(fy,fx,ty,tx,ry0,rx0,ry1,rx0));
			r = TUJLib.addPoint(r,TUJLib.getCrossOfSegment(fy,fx,ty,tx,ry0,rx1,ry1,rx1));
			r = TUJLib.addPoint(r,TUJLib.getCrossOfSegment(fy,fx,ty,tx,ry1,rx0,ry1,rx1));
			if(TUJLib.isPointInRectangle_yx(ty,tx,ry0,rx0,ry1,rx1) != 0){
				r = TUJLib.addPoint(r,new long[]{1,ty,tx});
			}
			return r;
		}
		static long[] addPoint(long[] r,long[] p){
			if(p == null){
				return r;
			}
			if(r != null){
				for(int i = 0;i < r.Length;i += 3){
					if(r[i + 1] * p[0] == p[1] * r[i] && r[i + 2] * p[0] == p[2] * r[i]){
						return r;
					}
				}
			}
			long[] n = TUJLib.arrayresize(r,(r == null ? 0 : r.Length) + 3);
			Array.Copy(p,0,n,n.Length - 3,3);
			return n;
		}
		/// <summary>
		/// 1 when (y, x) lies on the segment (fy,fx)-(ty,tx), ends included.
		/// </summary>
		public static byte isPointOnLine_yx(int y,int x,int fy,int fx,int ty,int tx){
			long cross = (long)(ty - fy) * (x - fx) - (long)(tx - fx) * (y - fy);
			if(cross != 0){
				return 0;
			}
			return TUJLib.isPointInRectangle_yx(y,x,fy,fx,ty,tx);
		}
		/// <summary>
		/// 1 when (y, x) lies in the rectangle with corners (fy,fx) and (ty,tx), in any order,
		/// edges included.
		/// </summary>
		public static byte isPointInRectangle_yx(int y,int x,int fy,int fx,int ty,int tx){
			return (byte)(Math.Min(fy,ty) <= y && y <= Math.Max(fy,ty) && Math.Min(fx,tx) <= x && x <= Math.Max(fx,tx) ? 1 : 0);
		}
		/// <summary>
		/// 1 when some part of the segment (fy,fx)-(ty,tx) lies in the rectangle (ry0,rx0)-(ry1,rx1).
		/// </summary>
		public static byte isLineInRectangle_yx(int fy,int fx,int ty,int tx,int ry0,int rx0,int ry1,int rx1){
			return (byte)(TUJLib.getCrossOfRect(ry0,rx0,ry1,rx1,fy,fx,ty,tx) != null ? 1 : 0);
		}
		public static byte isLineInRectangle2_yx(int fy,int fx,int ty,int tx,int ry0,int rx0,int ry1,int rx1){
			return TUJLib.isLineInRectangle_yx(fy,fx,ty,tx,ry0,rx0,ry1,rx1);
		}

		// ---- codec ---------------------------------------------------------------------
		/// <summary>
		/// Run-length code: (count, value) pairs with count 1 to 127. decompressSB reverses it.
		/// </summary>
		public static sbyte[] compressSB(sbyte[] a){
			sbyte[] r = new sbyte[a.Length * 2];
			int n = 0;
			for(int i = 0;i < a.Length;){
				int c = 1;
				while(i + c < a.Length && c < sbyte.MaxValue && a[i + c] == a[i]){
					c++;
				}
				r[n++] = (sbyte)c;
				r[n++] = a[i];
				i += c;
			}
			return TUJLib.arrayresize(r,n);
		}
		public static sbyte[] decompressSB(sbyte[] a){
			int len = 0;
			for(int i = 0;i + 1 < a.Length;i += 2){
				len += a[i];
			}
			sbyte[] r = new sbyte[len];
			int n = 0;
			for(int i = 0;i + 1 < a.Length;i += 2){
				for(int c = 0;c < a[i];c++){
					r[n++] = a[i + 1];
				}
			}
			return r;
		}
		/// <summary>
		/// Run-length code: (count, value) pairs with count 1 to 32767. decompressSW reverses it.
		/// </summary>
		public static short[] compressSW(short[] a){
			short[] r = new short[a.Length * 2];
			int n = 0;
			for(int i = 0;i < a.Length;){
				int c = 1;
				while(i + c < a.Length && c < short.MaxValue && a[i + c] == a[i]){
					c++;
				}
				r[n++] = (short)c;
				r[n++] = a[i];
				i += c;
			}
			return TUJLib.arrayresize(r,n);
		}
		public static short[] decompressSW(short[] a){
			int len = 0;
			for(int i = 0;i + 1 < a.Length;i += 2){
				len += a[i];
			}
			short[] r = new short[len];
			int n = 0;
			for(int i = 0;i + 1 < a.Length;i += 2){
				for(int c = 0;c < a[i];c++){
					r[n++] = a[i + 1];
				}
			}
			return r;
		}

		// ---- strings -------------------------------------------------------------------
		/// <summary>
		/// C strncmp over byte arrays: 0 when the first n bytes match or both end (0 byte or array
		/// end) at the same place, otherwise the difference of the first differing bytes.
		/// </summary>
		public static int m_strncmp(sbyte[] a,int ao,sbyte[] b,int bo,int n){
			for(int i = 0;i < n;i++){
				int ca = ao + i < a.Length ? a[ao + i] & 0xFF : 0;
				int cb = bo + i < b.Length ? b[bo + i] & 0xFF : 0;
				if(ca != cb){
					return ca - cb;
				}
				if(ca == 0){
					return 0;
				}
			}
			return 0;
		}
		/// <summary>
		/// Writes the bytes of s into dst at off, at most len of them, and fills the rest of the len
		/// bytes with 0, so a shorter text ends with a 0 byte.
		/// </summary>
		public static void toByteAryNull(sbyte[] dst,int off,sbyte[] s,int len){
			for(int i = 0;i < len;i++){
				dst[off + i] = (i < s.Length) ? s[i] : (sbyte)0;
			}
		}
		public static void toByteAryNull(sbyte[] dst,int off,string s,int len){
			TUJLib.toByteAryNull(dst,off,TUJLib.getBytes(s),len);
		}
		public static void toByteAryNull(sbyte[] dst,int off,nsj.String s,int len){
			TUJLib.toByteAryNull(dst,off,s.getBytes(),len);
		}
		/// <summary>
		/// Splits at every character ch; n separators give n + 1 parts, empty ones included.
		/// </summary>
		public static nsj.String[] split(nsj.String str,int ch){
			nsj.String[] r = new nsj.String[0];
			char[] ca = str.m_ca;
			int len = 0;
			while(len < ca.Length && ca[len] != 0){
				len++;
			}
			int s = 0;
			for(int i = 0;i <= len;i++){
				if(i == len || ca[i] == ch){
					nsj.String[] n = new nsj.String[r.Length + 1];
					Array.Copy(r,n,r.Length);
					n[r.Length] = new nsj.String(ca,s,i - s);
					r = n;
					s = i + 1;
				}
			}
			return r;
		}
	}
}
