/*
 * Static helpers for reading data, handling arrays and doing small geometry and formatting jobs.
 * Data is read through Connector streams; when a name cannot be opened directly, its last two path
 * segments are looked up as an archive resource and an entry inside it. Byte content flows through
 * splitCRLF into lines, then through splitTSV into fields, and then through toInt, toFloat or
 * toString into arrays and jagged arrays. Other helpers resize, append and deep-copy arrays, pack
 * three 16-bit vector components into a long, and solve 2D line intersections in DoubleBuffers.
 * State is shared only through the lazily created s_calendar and the reused s_r_splitDT result
 * array.
 */
using System;
using nsj;
using NSJ_UTIL;
namespace nstu{
    public partial class TUJLib{
		/// <summary>
		/// Weights the top byte (red) by 0.2126, the middle byte (green) by 0.7152 and the low byte
		/// (blue) by 0.0722, so the result is in 0.0 to 1.0. Example: 0xFFFFFF gives 1.0, and
		/// 0x00FF00 gives 0.7152.
		/// </summary>
		public static double BT709_RGBtoY(int rgb){
			double q1 = ((rgb >> 16) & 0xFF) * 0.2126/255 + 
				((rgb >>  8) & 0xFF) * 0.7152/255 +
				((rgb      ) & 0xFF) * 0.0722/255;
			return q1;
		}public static int BT709_YtoRGB(double y){
			int g,b,r;
			// Out-of-range inputs clamp to white or black before any search starts.
			if(y >= 1.0){
				return 0xFFFFFF;
			}
			if(y <= 0){
				return 0x000000;
			}
			r = (int)(y * 255);
			g = r;
			b = r;
			// Green is raised only while one more step still stays below the target, so green
			// never overshoots. Its large weight of 0.7152 makes each step coarse.
			while(r * 0.2126+(g+1)* 0.7152+b * 0.0722 < y*255 && g < 0xFE){
				g++;
			}
			// Blue's small weight fine-tunes the sum, and blue may end one step past the target.
			// Example y=0.5: r=g=b=127 gives 127 against a target of 127.5. Green at 128 would
			// give 127.7152, so it stays at 127. Blue climbs 7 steps to 134, giving 127.5054, and
			// the result is 0x7F7F86.
			while(r * 0.2126+g * 0.7152+b * 0.0722 < y*255 && b < 0xFE){
				b++;
			}
			return (r<<16) | (g<<8) | b;
		}
		/// <summary>
		/// Walks a sequence of entries, each laid out as a 1-byte name length, the name bytes, one
		/// skipped byte, a 4-byte int data length and then the data. It returns the data of the
		/// first entry whose name matches fn, where isEquals returning nonzero counts as a match.
		/// </summary>
		public static sbyte[] TUFile_readSBYTE(DataInputStream dis,string fn){
			int l;
			sbyte[] a = null;
			sbyte[] buf = null;
			l = 0;
			while(true){
				l = dis.read();
				// A negative read() means the stream ended before any entry matched, so the caller
				// gets null rather than an exception.
				if(l < 0){
					return null;
				}
				a = new sbyte[l];
				dis.read(a);
				// One byte between the name and the length field is not part of either, and it
				// must be consumed so readInt lines up.
				dis.skip(1);
				l = dis.readInt();
				if(TUJLib.isEquals(fn,a) != 0){
					break;
				}else{
					// For an entry that does not match, its data is skipped so the next read lands
					// on the following entry's name length.
					dis.skip(l);
				}
			}
			buf = new sbyte[l];
			dis.read(buf);
			return buf;
		}
		/// <summary>
		/// Finds the entry the same way as TUFile_readSBYTE, then reads its data as 16-bit values.
		/// </summary>
		public static short[] TUFile_readSWORD(DataInputStream dis,string fn){
			int l,i;
			sbyte[] ca = null;
			short[] buf = null;
			l = 0;
			while(true){
				ca = new sbyte[dis.read()];
				dis.read(ca);
				dis.skip(1);
				l = dis.readInt();
				if(TUJLib.isEquals(fn,ca) != 0){
					break;
				}else{
					dis.skip(l);
				}
			}
			// The stored length is in bytes. Example: l=10 gives 5 shorts, and l=7 gives 3 shorts
			// with the last byte left unread.
			l /= 2;
			buf = new short[l];
			i = 0;
			while(i < l){
				buf[i] = dis.readShort();
				i++;
			}
			return buf;
		}
		public static int[] TUFile_readSDWORD(DataInputStream dis,string fn){
			int l,i;
			sbyte[] ca = null;
			int[] buf = null;
			l = 0;
			while(true){
				ca = new sbyte[dis.read()];
				dis.read(ca);
				dis.skip(1);
				l = dis.readInt();
				if(TUJLib.isEquals(fn,ca) != 0){
					break;
				}else{
					dis.skip(l);
				}
			}
			// Converts the byte length to a count of 4-byte ints, so 12 bytes give 3 values.
			l /= 4;
			buf = new int[l];
			i = 0;
			while(i < l){
				buf[i] = dis.readInt();
				i++;
			}
			return buf;
		}
		public static long[] TUFile_readSQWORD(DataInputStream dis,string fn){
			int l,i;
			sbyte[] ca = null;
			long[] buf = null;
			l = 0;
			while(true){
				ca = new sbyte[dis.read()];
				dis.read(ca);
				dis.skip(1);
				l = dis.readInt();
				if(TUJLib.isEquals(fn,ca) != 0){
					break;
				}else{
					dis.skip(l);
				}
			}
			// Converts the byte length to a count of 8-byte longs.
			l /= 8;
			buf = new long[l];
			i = 0;
			while(i < l){
				buf[i] = dis.readLong();
				i++;
			}
			return buf;
		}
		/// <summary>
		/// Opens the archive resource named dir and returns an in-memory stream over entry fn's
		/// bytes. The archive stream is closed whether the lookup succeeds or throws.
		/// </summary>
		public static nsj.InputStream TUFile_openInputStream(string dir,string fn){
			InputStream zis = null;
			InputStream @is = null;
			IOException err = null;
			zis = s_openResourceIS(dir);
			@is = null;
			try{
				@is = TUFile_openInputStream(zis,fn);
			}catch(IOException e){
				err = e;
				// The archive stream is closed before the IOException is rethrown to the caller.
				zis.close();
				throw err;
			}
			zis.close();
			return @is;
		}
		/// <summary>
		/// Reads the whole matching entry into memory. It returns null when no entry matches, so
		/// callers must check for null.
		/// </summary>
		public static InputStream TUFile_openInputStream(InputStream @is,string fn){
			sbyte[] sba = null;
			sba = TUJLib.TUFile_readSBYTE(new DataInputStream(@is),fn);
			if(sba == null){
				return null;
			}else{
				return new ByteArrayInputStream(sba);
			}
		}
		/// <summary>
		/// Example: "a/b/c" opens archive resource "b" and entry "c". The archive is opened with
		/// the single segment "b", so if that fails, this method sees only one segment and returns
		/// null, and the fallback does not recurse further.
		/// </summary>
		public static InputStream s_openTUF(string name){
			string[] saTUF = null;
			int len;
			saTUF = TUJLib.split(name,'/');
			len = saTUF.Length;
			if(len <= 1){
				return null;
			}
			return TUJLib.TUFile_openInputStream(saTUF[len - 2],saTUF[len - 1]);
		}
		/// <summary>
		/// Yields one more part than there are separators, keeping empty parts. Example: "a//b"
		/// gives "a", "" and "b", and "" gives a single empty string.
		/// </summary>
		public static string[] split(string str,char ch){
			int ep,i,ib;
			string[] sa = null;
			int size = TUJLib.count(str,ch) + 1;
			sa = new string[size];
			i = 0;
			ib = 0;
			while(i < size){
				ep = TUJLib.indexOf(str,ch,ib);
				if(ep < 0){
					ep = TUJLib.length(str);
				}
				sa[i] = TUJLib.substring(str,ib,ep);
				ib = ep + 1;
				i++;
			}
			return sa;
		}
		public static string substring(string str,int beginIndex,int endIndex){
			return str.Substring(beginIndex,endIndex-beginIndex);
		}
		public static int length(string str){
			return str.Length;
		}
		public static int count(string str,char ch){
			int i;
			int cnt = 0;
			i = 0;
			// Resuming one past each match counts every occurrence, adjacent ones included.
			while((i = TUJLib.indexOf(str,ch,i)) >= 0){
				i++;
				cnt++;
			}
			return cnt;
		}
		public static int indexOf(string str,char ch,int fromIndex){
			return str.IndexOf(ch,fromIndex);
		}
		/// <summary>
		/// The cast truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
		/// </summary>
		public static int[] arraycopy(float[] src,int src_position,int[] dst,int dst_position,int length){
			while(length-- > 0){
				dst[dst_position] = (int)src[src_position];
				dst_position++;
				src_position++;
			}
			return dst;
		}
		public static int[] arraycopy(int[] src,int src_p,int[] dst,int dst_p){
			int length;
			// Copies only as much as fits in both arrays. Example: a 5-element src at src_p=1 and
			// a 3-element dst at dst_p=0 give min(4,3), so 3 elements are copied.
			length = src.Length - src_p >= dst.Length - dst_p ? dst.Length - dst_p : src.Length - src_p;
				/*Minimum length */
			nsj.System.arraycopy(src,src_p,dst,dst_p,length);
			return dst;
		}
		public static int[] arraycopy(int[] src,int[] dst){
			return TUJLib.arraycopy(src,0,dst,0);
		}
		/// <summary>
		/// Returns a new array of the given length, holding src's prefix and zero-padded when
		/// length exceeds src.Length.
		/// </summary>
		public static int[] arraycopy(int[] src,int length){
			int[] ret = null;
			ret = new int[length];
			return TUJLib.arraycopy(src,ret);
		}
		public static int[] arraycopy(int[] src){
			return TUJLib.arraycopy(src,src.Length);
		}
		public static sbyte[] arraycopy(sbyte[] src,int src_p,sbyte[] dst,int dst_p,int length){
			if(dst == null){
				// With a null dst, a new array just large enough for dst_p plus length is created,
				// and its first dst_p slots stay zero.
				dst = new sbyte[length + dst_p];
			}
			nsj.System.arraycopy(src,src_p,dst,dst_p,length);
			return dst;
		}
		public static sbyte[] arraycopy(sbyte[] src,int src_p,sbyte[] dst,int dst_p){
			int length;
			length = src.Length - src_p >= dst.Length - dst_p ? dst.Length - dst_p : src.Length - src_p;
				/*Minimum length */
			nsj.System.arraycopy(src,src_p,dst,dst_p,length);
			return dst;
		}
		public static sbyte[] arraycopy(sbyte[] src,sbyte[] dst){
			return TUJLib.arraycopy(src,0,dst,0);
		}
		public static sbyte[] arraycopy(sbyte[] src,int length){
			sbyte[] ret = null;
			ret = new sbyte[length];
			return TUJLib.arraycopy(src,ret);
		}
		public static sbyte[] arraycopy(sbyte[] src){
			return TUJLib.arraycopy(src,src.Length);
		}
		/// <summary>
		/// Treats a null array as empty, so appending to null yields a one-element array.
		/// </summary>
		public static sbyte[] arrayadd(sbyte[] a,sbyte v){
			int len;
			sbyte[] tmp = null;
			len = 1;
			if(a != null)
				len += a.Length;
			tmp = TUJLib.arrayresize(a,len);
			tmp[len - 1] = v;
			return tmp;
		}
		/// <summary>
		/// Appends len floats from b starting at idx, each truncated to int, after a's elements. A
		/// null b returns a unchanged.
		/// </summary>
		public static int[] arrayadd(int[] a,float[] b,int idx,int len){
			int[] tmp = null;
			if(b == null){
				return a;
			}else if(a == null){
				a = new int[0];
			}
			tmp = TUJLib.arrayresize(a,a.Length + len);
			TUJLib.arraycopy(b,idx,tmp,a.Length,len);
			return tmp;
		}
		public static int[] arrayadd(int[] a,float[] b){
			int[] tmp = null;
			if(b == null){
				return a;
			}else if(a == null){
				a = new int[0];
			}
			tmp = TUJLib.arrayresize(a,a.Length + b.Length);
			return TUJLib.arraycopy(b,0,tmp,a.Length,b.Length);
		}
		public static float[] arrayadd(float[] a,float[] b,int idx,int len){
			float[] tmp = null;
			// When only one input is non-null, that array itself is returned rather than a copy,
			// so later writes to the result also change it.
			if(a == null){
				if(b == null){
					return null;
				}else{
					return TUJLib.arrayresize_idx(b,idx,len);
				}
			}else if(b == null){
				return a;
			}
			tmp = TUJLib.arrayresize(a,a.Length + len);
			nsj.System.arraycopy(b,idx,tmp,a.Length,len);
			return tmp;
		}
		public static float[] arrayadd(float[] a,float[] b){
			float[] tmp = null;
			if(a == null){
				if(b == null){
					return null;
				}else{
					return b;
				}
			}else if(b == null){
				return a;
			}
			tmp = TUJLib.arrayresize(a,a.Length + b.Length);
			nsj.System.arraycopy(b,0,tmp,a.Length,b.Length);
			return tmp;
		}
		public static float[] arrayadd(float[] a,float v){
			int len;
			float[] tmp = null;
			len = 1;
			if(a != null)
				len += a.Length;
			tmp = TUJLib.arrayresize(a,len);
			tmp[len - 1] = v;
			return tmp;
		}
		public static int[] arrayadd(int[] a,int[] b,int idx,int len){
			int[] tmp = null;
			if(a == null){
				if(b == null){
					return null;
				}else{
					return TUJLib.arrayresize_idx(b,idx,len);
				}
			}else if(b == null){
				return a;
			}
			tmp = TUJLib.arrayresize(a,a.Length + len);
			nsj.System.arraycopy(b,idx,tmp,a.Length,len);
			return tmp;
		}
		public static int[] arrayadd(int[] a,int[] b){
			int[] tmp = null;
			if(a == null){
				if(b == null){
					return null;
				}else{
					return b;
				}
			}else if(b == null){
				return a;
			}
			tmp = TUJLib.arrayresize(a,a.Length + b.Length);
			nsj.System.arraycopy(b,0,tmp,a.Length,b.Length);
			return tmp;
		}
		public static int[] arrayadd(int[] a,int v){
			int len;
			int[] tmp = null;
			len = 1;
			if(a != null)
				len += a.Length;
			tmp = TUJLib.arrayresize(a,len);
			tmp[len - 1] = v;
			return tmp;
		}
		public static void arrayfill(sbyte[] a,sbyte v){
			int size;
			size = a.Length - 1;
			while(size >= 0){
				a[size] = v;
				size--;
			}
		}
		/// <summary>
		/// Returns a new array of the given length, with src's prefix copied and the rest zero. A
		/// null src yields an all-zero array.
		/// </summary>
		public static float[] arrayresize(float[] src,int length){
			float[] ret = null;
			ret = new float[length];
			if(src != null){
				int min = (length < src.Length) ? length : src.Length;
				nsj.System.arraycopy(src,0,ret,0,min);
			}
			return ret;
		}
		/// <summary>
		/// Uses Array.Resize, which also handles a null src by creating a new zero-filled array.
		/// </summary>
		public static int[] arrayresize(int[] src,int length){
			Array.Resize<int>(ref src,length);
			return src;
		}
		public static int[] el(int[] src,int length){
			int[] ret = null;
			ret = new int[length];
			if(src != null){
				int min = (length < src.Length) ? length : src.Length;
				nsj.System.arraycopy(src,0,ret,0,min);
			}
			return ret;
		}
		public static short[] arrayresize(short[] src,int length){
			short[] ret = null;
			ret = new short[length];
			if(src != null){
				int min = (length < src.Length) ? length : src.Length;
				nsj.System.arraycopy(src,0,ret,0,min);
			}
			return ret;
		}
		public static sbyte[] arrayresize(sbyte[] src,int length){
			sbyte[] ret = null;
			ret = new sbyte[length];
			if(src != null){
				int min = (length < src.Length) ? length : src.Length;
				nsj.System.arraycopy(src,0,ret,0,min);
			}
			return ret;
		}
		/// <summary>
		/// Copies from position idx of src into a new array of the given length. The count copied
		/// is min(length, src.Length), so idx plus that count must stay within src.
		/// </summary>
		public static int[] arrayresize_idx(int[] src,int idx,int length){
			int[] ret = null;
			ret = new int[length];
			if(src != null){
				int min = (length < src.Length) ? length : src.Length;
				nsj.System.arraycopy(src,idx,ret,0,min);
			}
			return ret;
		}
		public static float[] arrayresize_idx(float[] src,int idx,int length){
			float[] ret = null;
			ret = new float[length];
			if(src != null){
				int min = (length < src.Length) ? length : src.Length;
				nsj.System.arraycopy(src,idx,ret,0,min);
			}
			return ret;
		}
		/// <summary>
		/// Each sum is packed back into 16 bits and so wraps. Example: x components 30000 and 10000
		/// give 40000, which getVectorX reads back as -25536.
		/// </summary>
		public static long addVector(int x0,int y0,int z0,int x1,int y1,int z1){
			return TUJLib.toLong(x0 + x1,y0 + y1,z0 + z1);
		}
		public static long addVector(long v0,long v1){
			return TUJLib.toLong(
				(int)TUJLib.getVectorX(v0) + (int)TUJLib.getVectorX(v1),
				(int)TUJLib.getVectorY(v0) + (int)TUJLib.getVectorY(v1),
				(int)TUJLib.getVectorZ(v0) + (int)TUJLib.getVectorZ(v1)
			);
		}
		public static FloatBuffer copyFloatBuffer(FloatBuffer src,FloatBuffer dst,int length){
			while(length-- > 0){
				dst.put(src.get());
			}
			return dst;
		}
		public static int countSByte(sbyte[][] sbj){
			int len = 0;
			for(int idx = sbj.Length - 1;idx >= 0;idx--){
				len += sbj[idx].Length;
			}
			return len;
		}
		/// <summary>
		/// Cross product whose components are wrapped to 16 bits by toLong. Example: (1,0,0) x
		/// (0,1,0) gives (0,0,1).
		/// </summary>
		public static long crossVector(int x0,int y0,int z0,int x1,int y1,int z1){
			return TUJLib.toLong(y0 * z1 - z0 * y1,z0 * x1 - x0 * z1,x0 * y1 - y0 * x1);
		}
		public static long crossVector(long v0,long v1){
			return TUJLib.crossVector(
				TUJLib.getVectorX(v0),TUJLib.getVectorY(v0),TUJLib.getVectorZ(v0),
				TUJLib.getVectorX(v1),TUJLib.getVectorY(v1),TUJLib.getVectorZ(v1)
			);
		}
		/// <summary>
		/// Returns the smaller of the direct gap and the gap across 360, for angles in 0 to 360.
		/// Example: a=10 and b=350 give c=340, then a becomes 370 and d=20, so the result is 20.
		/// </summary>
		public static float diffAngle(float a,float b){
			float c,d;
			c = nsj.Math.abs(a - b);
			if(a < b){
				a += 360;
			}else{
				b += 360;
			}
			
			d = nsj.Math.abs(a - b);
			if(c < d){
				return c;
			}
			return d;
		}
		public static sbyte[] getBytes(string s){
			return TULib.toSByteArray(s);
		}
		public static int getSign(int n){
			if(n > 0){
				return 1;
			}else if(n < 0){
				return -1;
			}
			return 0;
		}
		/// <summary>
		/// Bits 0 to 15 are cast to short, so the component is signed, from -32768 to 32767.
		/// </summary>
		public static short getVectorX(long v){
			return (short)(v & 0xFFFF);
		}
		public static short getVectorY(long v){
			// The shifts (1<<4)=16 and (2<<4)=32 select Y in bits 16 to 31 and Z in bits 32 to 47.
			return (short)((v >> (1 << 4)) & 0xFFFF);
		}
		public static short getVectorZ(long v){
			return (short)((v >> (2 << 4)) & 0xFFFF);
		}
		/// <summary>
		/// Result has a.Length plus max(len, b.Length) rows, with b's rows deep-copied right after
		/// a's. Example: a with 2 rows, b with 1 row and len 3 give 5 rows, where row 2 comes from
		/// b and rows 3 and 4 are null.
		/// </summary>
		public static float[][] jagadd(float[][] a,float[][] b,int len){
			int l,i;
			float[][] ret = null;
			ret = null;
			if(b != null){
				len = len > b.Length ? len : b.Length;
			}
			i = 0;
			if(a == null){
				if(len == 0){
					return null;
				}else if(b == null){
					return new float[len][];
				}
			}else{
				i = a.Length;
			}
			ret = TUJLib.jagresize(a,i + len);
			if(b == null){
				return ret;
			}
			TUJLib.jagcopy(b,0,ret,i,b.Length);
			return ret;
		}
		/// <summary>
		/// A null b returns a itself. Otherwise a new jagged array is built, and a's rows and b's
		/// rows are all deep-copied into it.
		/// </summary>
		public static float[][] jagadd(float[][] a,float[][] b){
			int l;
			float[][] ret = null;
			if(b == null){
				return a;
			}
			l = b.Length;
			int i = 0;
			if(a != null){
				i = a.Length;
			}
			ret = TUJLib.jagresize(a,i + l);
			TUJLib.jagcopy(b,0,ret,i,l);
			return ret;
		}
		public static int[][] jagadd(int[][] a,int[][] b){
			int l;
			int[][] ret = null;
			if(b == null){
				return a;
			}
			l = b.Length;
			int i = 0;
			if(a != null){
				i = a.Length;
			}
			ret = TUJLib.jagresize(a,i + l);
			TUJLib.jagcopy(b,0,ret,i,l);
			return ret;
		}
		/// <summary>
		/// The earlier rows are deep-copied by jagresize, but b is stored by reference, so changes
		/// to b show in the result.
		/// </summary>
		public static int[][] jagadd_array(int[][] a,int[] b){
			int l;
			int[][] ret = null;
			l = 0;
			if(a != null){
				l = a.Length;
			}
			ret = TUJLib.jagresize(a,l + 1);
			ret[l] = b;
			return ret;
		}
		/// <summary>
		/// Copies from the last row back to the first, giving each copied row a new array. A null
		/// source row is skipped and leaves that destination slot unchanged.
		/// </summary>
		public static float[][] jagcopy(float[][] src,int src_position,
			float[][] dst,int dst_position,int len){
			int j,s;
			while(len-- > 0){
				s = len + src_position;
				if(src[s] == null){
					continue;
				}
				j = src[s].Length;
				dst[len + dst_position] = new float[j];
				nsj.System.arraycopy(src[s],0,dst[len + dst_position],0,j);
			}
			return dst;
		}
		public static int[][] jagcopy(int[][] src,int src_position,
			int[][] dst,int dst_position,int len){
			int j,s;
			while(len-- > 0){
				s = len + src_position;
				if(src[s] == null){
					continue;
				}
				j = src[s].Length;
				dst[len + dst_position] = new int[j];
				nsj.System.arraycopy(src[s],0,dst[len + dst_position],0,j);
			}
			return dst;
		}
		public static float[][] jagcopy(float[][] src){
			int l;
			float[][] dst = null;
			if(src == null){
				return null;
			}
			l = src.Length;
			dst = new float[l][];
			return TUJLib.jagcopy(src,0,dst,0,l);
		}
		public static int[][] jagcopy(int[][] src){
			int l;
			int[][] dst = null;
			if(src == null){
				return null;
			}
			l = src.Length;
			dst = new int[l][];
			return TUJLib.jagcopy(src,0,dst,0,l);
		}
		/// <summary>
		/// Rows kept from src are deep copies. Extra rows are null, and rows beyond length are
		/// dropped.
		/// </summary>
		public static float[][] jagresize(float[][] src,int length){
			float[][] ret = null;
			ret = new float[length][];
			if(src != null){
				int min = (length < src.Length) ? length : src.Length;
				TUJLib.jagcopy(src,0,ret,0,min);
			}
			return ret;
		}
		public static int[][] jagresize(int[][] src,int length){
			int[][] ret = null;
			ret = new int[length][];
			if(src != null){
				int min = (length < src.Length) ? length : src.Length;
				TUJLib.jagcopy(src,0,ret,0,min);
			}
			return ret;
		}
		/// <summary>
		/// Concatenates only the rows whose length equals length, and returns null when none match.
		/// With exactly one match, arrayadd returns that row itself rather than a copy.
		/// </summary>
		public static float[] JagToAry(float[][] src,int length){
			int i;
			float[] ret = null;
			ret = null;
			for(i = 0;i < src.Length;i++){
				if(src[i].Length == length){
					ret = TUJLib.arrayadd(ret,src[i]);
				}
			}
			return ret;
		}
		public static int[] JagToAry(int[][] src,int length){
			int i;
			int[] ret = null;
			ret = null;
			for(i = 0;i < src.Length;i++){
				if(src[i].Length == length){
					ret = TUJLib.arrayadd(ret,src[i]);
				}
			}
			return ret;
		}
		public static void clearBuffer(FloatBuffer b,int capacity){
			if(b == null){
				FloatBuffer.allocate(capacity);
			}else{
				b.clear();
			}
		}
		public static void clearBuffer(ByteBuffer b,int capacity){
			if(b == null){
				ByteBuffer.allocate(capacity);
			}else{
				b.clear();
			}
		}
		public static float[] JtoA(float[][] j,int i){
			return j == null ? null : j[i];
		}
		public static int[] JtoA(int[][] j,int i){
			return j == null ? null : j[i];
		}
		public static short[] JtoA(short[][] j,int i){
			return j == null ? null : j[i];
		}
		public static sbyte[] JtoA(sbyte[][] j,int i){
			return j == null ? null : j[i];
		}
		/// <summary>
		/// A direct byte buffer of 2 bytes per element in native byte order, viewed as shorts.
		/// </summary>
		public static ShortBuffer getShortBuffer(int length){
			ByteBuffer bb = null;
			bb = ByteBuffer.allocateDirect(length * 2);
			bb.order(ByteOrder.nativeOrder());
			ShortBuffer ret = bb.asShortBuffer();
			return ret;
		}
		/// <summary>
		/// Each int keeps only its low 16 bits. The position is reset to 0 so the buffer is ready
		/// to be read from its start.
		/// </summary>
		public static ShortBuffer getShortBuffer(int[] sa){
			int i;
			ShortBuffer sb = null;
			if(sa == null){
				return null;
			}
			int l = sa.Length;
			sb = TUJLib.getShortBuffer(l);
			i = 0;
			while(i < l){
				sb.put((short)sa[i]);
				i++;
			}
			sb.position(0);
			return sb;
		}
		public static ShortBuffer getShortBuffer(short[] sa){
			ShortBuffer sb = null;
			sb = TUJLib.getShortBuffer(sa.Length);
			sb.put(sa);
			sb.position(0);
			return sb;
		}
		public static FloatBuffer getFloatBuffer(int length){
			ByteBuffer bb = null;
			bb = ByteBuffer.allocateDirect(length * 4);
			bb.order(ByteOrder.nativeOrder());
			FloatBuffer ret = bb.asFloatBuffer();
			return ret;
		}
		public static FloatBuffer getFloatBuffer(float[] fa){
			FloatBuffer fb = null;
			if(fa == null){
				return null;
			}
			fb = TUJLib.getFloatBuffer(fa.Length);
			fb.put(fa);
			fb.position(0);
			return fb;
		}
		/// <summary>
		/// Writes the four corners of a rectangle of width d around the segment to absolute indexes
		/// 0 to 7, leaving the buffer's position unchanged. The corners are each endpoint moved
		/// plus and minus half of d along the perpendicular. Example: (0,0) to (10,0) with d=2
		/// gives (0,1), (0,-1), (10,1) and (10,-1).
		/// </summary>
		public static FloatBuffer getPolygon_LineD(FloatBuffer fb,
			float x0,float y0,float x1,float y1,float d){
			float n,v,v0,w;
			n = x1 - x0;
			w = y1 - y0;
			v0 = (float)nsj.Math.sqrt(n * n + w * w);
			// A zero-length segment has no direction, so null is returned and the buffer is not
			// written.
			if(v0 == 0.0){
				return null;
			}
			v = n * d / v0 / 2;
			n = w * d / v0 / 2;
			fb.put(0,x0 - n);
			fb.put(2,fb.get(0) + n * 2);
			fb.put(3,y0 - v);
			fb.put(1,fb.get(3) + v * 2);
			fb.put(4,x1 - n);
			fb.put(6,fb.get(4) + n * 2);
			fb.put(7,y1 - v);
			fb.put(5,fb.get(7) + v * 2);
			return fb;
		}
		/// <summary>
		/// Same corners as the FloatBuffer overload, but the first two are in the other order.
		/// Example: (0,0) to (10,0) with d=2 gives (0,-1), (0,1), (10,1) and (10,-1).
		/// </summary>
		public static float[] getPolygon_LineD(float[] af,
			float x0,float y0,float x1,float y1,float d){
			float n,v,v0,w;
			n = x1 - x0;
			w = y1 - y0;
			v0 = (float)nsj.Math.sqrt(n * n + w * w);
			if(v0 == 0.0){
				return null;
			}
			v = n * d / v0 / 2;
			n = w * d / v0 / 2;
			af[1] = (float)(y0 - v);
			af[3] = (float)(af[1] + v * 2);
			af[2] = (float)(x0 - n);
			af[0] = (float)(af[2] + n * 2 );
			af[7] = (float)(y1 - v);
			af[5] = (float)(af[7] + v * 2);
			af[4] = (float)(x1 - n);
			af[6] = (float)(af[4] + n * 2);
			return af;
		}
		/// <summary>
		/// Takes each point's y before its x and returns integer pairs in that same order. Example:
		/// y0=0, x0=0, y1=0, x1=10 and d=2 give v=1 and n=0, and the result is (-1,0), (1,0),
		/// (-1,10) and (1,10).
		/// </summary>
		public static int[] getPolygon_LineD(float y0,float x0,float y1,float x1,float d){
			int[] a = null;
			int fraction_x,fraction_y;
			float n,v,v0,w;
			a = new int[8];
			n = x1 - x0;
			w = y1 - y0;
			v0 = (float)nsj.Math.sqrt(n * n + w * w);
			if(v0 == 0.0){
				return null;
			}
			v = n * d / v0 / 2;
			n = w * d / v0 / 2;
			fraction_y = 0;
			fraction_x = 0;
			// A non-integral start coordinate adds one before truncation, which rounds positive
			// values up. The same offset is then applied to the second endpoint.
			if(((int)(y0 - v)) != (y0 - v)){
				fraction_y++;
			}
			if(((int)(x0 - n)) != (x0 - n)){
				fraction_x++;
			}
			a[0] = (int)(y0 - v + fraction_y);
			// The opposite corner is rounded by adding 0.5 before truncating, measured from the
			// already rounded first corner.
			a[2] = (int)(		a[0] + v * 2 + 0.5);
			a[3] = (int)(x0 - n + fraction_x);
			a[1] = (int)(		a[3] + n * 2 + 0.5);
			a[6] = (int)(y1 - v + fraction_y);
			a[4] = (int)(		a[6] + v * 2 + 0.5);
			a[5] = (int)(x1 - n + fraction_x);
			a[7] = (int)(		a[5] + n * 2 + 0.5);
			return a;
		}
		/// <summary>
		/// Buffer layout: indexes 0 to 2 receive the homogeneous intersection, 3 to 5 the first
		/// line and 6 to 8 the second, so capacity must be at least 9. Example: (0,0) to (2,2) and
		/// (0,2) to (2,0) give lines (2,-2,0) and (2,2,-4), a determinant of 8, and the point
		/// (1,1).
		/// </summary>
		public static DoubleBuffer getCrossOfSegment(DoubleBuffer db,byte vertex,
			float fx0,float fy0,float tx0,float ty0,float fx1,float fy1,float tx1,float ty1){
			float x,y;
			// Each getLineEquation_point call writes at the position, so the two fill 3 to 8.
			db.position(3);
			TUJLib.getLineEquation_point(db,fx0,fy0,tx0,ty0);
			TUJLib.getLineEquation_point(db,fx1,fy1,tx1,ty1);

			// A zero determinant means the lines are parallel or the same, so no single point
			// exists.
			if(TUJLib.getPointOfIntersection(db) == null){
				return null;
			}
			x = (float)(db.get(1) / db.get(0));
			y = (float)(db.get(2) / db.get(0));

			// A positive product means the point lies strictly outside that segment's x or y
			// range. Touching an end of the range is still accepted.
			if((fx0 - x) * (tx0 - x) > 0){
				return null;
			}
			if((fy0 - y) * (ty0 - y) > 0){
				return null;
			}
			if((fx1 - x) * (tx1 - x) > 0){
				return null;
			}
			if((fy1 - y) * (ty1 - y) > 0){
				return null;
			}
			// When vertex is nonzero, a crossing at an endpoint counts. Otherwise any crossing
			// that equals an endpoint is rejected below.
			if(vertex != 0){
				return db;
			}
			if(x == fx0 && y == fy0){
				return null;
			}
			if(x == fx1 && y == fy1){
				return null;
			}
			if(x == tx0 && y == ty0){
				return null;
			}
			if(x == tx1 && y == ty1){
				return null;
			}
			return db;
		}
		/// <summary>
		/// Puts a, b, c of ax+by+c=0 at the buffer's position. The signs are flipped as needed so
		/// that a is never negative, which makes the form of the equation canonical.
		/// </summary>
		public static DoubleBuffer getLineEquation_point(DoubleBuffer db,
			float x0,float y0,float x1,float y1){
			// Example: (0,0) to (2,2) gives a=-2, b=2 and c=0, which are flipped to 2, -2 and 0.
			double a,b,c;/*ax+by+c = 0*/
			a = y0 - y1;
			b = x1 - x0;
			c = x0 * y1 - x1 * y0;
			if(a < 0){
				a = -a;
				b = -b;
				c = -c;
			}
			db.put(a);
			db.put(b);
			db.put(c);
			return db;
		}
		/// <summary>
		/// Builds the line through (x,y) with direction (v,w) at absolute indexes 0 to 2, unlike
		/// getLineEquation_point, which writes at the current position. Example: (1,0) with
		/// direction (0,1) gives 1, 0, -1, that is x-1=0.
		/// </summary>
		public static DoubleBuffer getLineEquation_slant(DoubleBuffer db,float x,float y,float v,float w){
			db.position(0);
			db.put(w);
			db.put((-v));
			db.put(v * y - w * x);
			return db;
		}
		/// <summary>
		/// Cross product of two lines stored as a, b, c at indexes 0 to 2. Index 0 is the
		/// determinant, and the point is x=r[1]/r[0], y=r[2]/r[0], as in getCrossOfSegment.
		/// </summary>
		public static DoubleBuffer getPointOfIntersection(DoubleBuffer r,DoubleBuffer a,DoubleBuffer b){
			r.position(0);
			r.put(a.get(0) * b.get(1) - a.get(1) * b.get(0));
			r.put(a.get(1) * b.get(2) - a.get(2) * b.get(1));
			r.put(a.get(2) * b.get(0) - a.get(0) * b.get(2));
			if(r.get(0) == 0){
				return null;
			}
			return r;
		}
		/// <summary>
		/// Reads the two lines from indexes 3 to 8 and writes only to 0 to 2, so no input is
		/// overwritten before it is used.
		/// </summary>
		public static DoubleBuffer getPointOfIntersection(DoubleBuffer db){
			db.position(0);
			db.put(db.get(3) * db.get(7) - db.get(4) * db.get(6));
			db.put(db.get(4) * db.get(8) - db.get(5) * db.get(7));
			db.put(db.get(5) * db.get(6) - db.get(3) * db.get(8));
			if(db.get(0) == 0){
				return null;
			}
			return db;
		}
		public static DataInputStream openDataInputStreamScratchPad(int pos){
			return new DataInputStream(TUJLib.openFileInputStreamScratchPad(pos));
		}
		public static FileInputStream openFileInputStreamScratchPad(int pos){
			return new FileInputStream(Connector.s_sDataDir + "scratchpad_" + pos + ".bin");
		}
		public static DataOutputStream openDataOutputStreamScratchPad(int pos){
			return new DataOutputStream(TUJLib.openFileOutputStreamScratchPad(pos));
		}
		public static FileOutputStream openFileOutputStreamScratchPad(int pos){
			return new FileOutputStream(Connector.s_sDataDir + "scratchpad_" + pos + ".bin");
		}
		public static int[] readFileIntAry(string fname){
			return TUJLib.toIntAry(TUJLib.readFileCRLF(fname));
		}
		public static int[][] readFileIntJag(string fname){
			return TUJLib.toIntJag(TUJLib.readFileCRLF(fname));
		}
		/// <summary>
		/// Only IOException turns into null. A FormatException from parsing a field still reaches
		/// the caller.
		/// </summary>
		public static int[][] readFileIntJagNT(string fname){
			try{
				return TUJLib.readFileIntJag(fname);
			}catch(IOException){
				return null;
			}
		}
		public static float[][] readFileFloatJag(string fname){
			return TUJLib.toFloatJag(TUJLib.readFileCRLF(fname));
		}
		public static float[][] readFileFloatJagNT(string fname){
			try{
				return TUJLib.readFileFloatJag(fname);
			}catch(IOException){
				return null;
			}
		}
		public static float[][] readResourceFloatJag(string fname){
			return TUJLib.toFloatJag(TUJLib.readResourceCRLF(fname));
		}
		public static int[] readResourceIntAry(string fname){
			return TUJLib.toIntAry(TUJLib.readResourceCRLF(fname));
		}
		public static int[][] readResourceIntJag(string fname){
			return TUJLib.toIntJag(TUJLib.readResourceCRLF(fname));
		}
		public static sbyte[][] readResourceSByteJag(string fname){
			return TUJLib.toSByteJag(TUJLib.readResourceCRLF(fname));
		}
		public static string[] readResourceStringAry(string fname){
			return TUJLib.toStringAry(TUJLib.readResourceCRLF(fname));
		}
		public static string[][] readResourceStringJag(string fname){
			return TUJLib.toStringJag(TUJLib.readResourceCRLF(fname));
		}
		/// <summary>
		/// Returns the index of each line end. A CR followed by LF counts as a single end, and an end
		/// with nothing before it (a blank line) is not counted. Scanning
		/// stops at a 0x1A byte, and a last line with no end mark gets the scan stop position.
		/// There is room for at most 4096 line ends, and one more overflows the array.
		/// </summary>
		public static int[] scanCRLF(sbyte[] sba){
			int i,j;
			int[] ia = null;
			ia = new int[1 << 12]; /* Use 4K units*/
			i = 0;
			j = 0;
			sbyte eof = 0;
			while(i < sba.Length && sba[i] != 0x1A /* [EOF] */){
				// j moves forward only when text came before this end mark. An end mark right
				// after another one rewrites the same slot instead. Example: "a\r\n\r\nb" yields
				// [1,6].
				if(sba[i] == 0x0D /* \r */){//CR
					ia[j] = i;
					j += eof;
					eof = 0;
					if(i + 1 < sba.Length && sba[i + 1] == 0x0A /* \n */){
						i++;
					}
				}else if(sba[i] == 0x0A /* \n */){//LF
					ia[j] = i;
					j += eof;
					eof = 0;
				}else{
					eof = 1;
				}
				i++;
			}
			if(eof != 0){
				ia[j] = i;
				j++;
			}
			return TUJLib.arrayresize(ia,j);
		}
		/// <summary>
		/// Like scanCRLF, but any byte below 32 (tab, CR, LF and others) ends a field, and a run of
		/// them counts as one. A separator at index 0 is recorded, which gives an empty first
		/// field. Example: "1\t2" yields [1,3].
		/// </summary>
		public static int[] scanTSV(sbyte[] sba){
			int i,j;
			int[] ia = null;
			ia = new int[1 << 12]; /* Use 4K units*/
			i = 0;
			j = 0;
			sbyte eof = 0;
			while(i < sba.Length){
				// toUnsigned keeps bytes 128 to 255 from counting as separators, because as sbytes
				// they are negative.
				if(TUJLib.toUnsigned(sba[i]) < 32){
					ia[j] = i;
					j++;
					eof = 0;
					while(i + 1 < sba.Length
						&& TUJLib.toUnsigned(sba[i + 1]) < 32){
						i++;
					}
				}else{
					eof = 1;
				}
				i++;
			}
			if(eof != 0){
				ia[j] = i;
				j++;
			}
			return TUJLib.arrayresize(ia,j);
		}
		/// <summary>
		/// One Calendar is created on first use and shared by every later splitDT call.
		/// </summary>
		public static Calendar s_calendar;
		public static Calendar getCalendar(){
			if(s_calendar == null){
				s_calendar = Calendar.getInstance();
			}
			return s_calendar;
		}
		/// <summary>
		/// Every splitDT call overwrites and returns this same array, so callers must copy values
		/// they want to keep.
		/// </summary>
		public static int[] s_r_splitDT = new int[7];
		public static int[] splitDT(long dt,int fr,int div){
			int[] l;
			l = TUJLib.splitDT(dt,fr);
			l[6] = l[6] / div;
			return l;
		}
		/// <summary>
		/// dt counts units of 1/fr second. Example: fr=60 and dt=120 give 2000 ms, which is shifted
		/// by the default zone's raw offset before the fields are read.
		/// </summary>
		public static int[] splitDT(long dt,int fr){
			Calendar cal = null;
			cal = TUJLib.getCalendar();
			long ct = dt;
			ct = ct * 1000 / fr;
			cal.setTimeInMillis(ct - NSJ_UTIL.TimeZone.getDefault().getRawOffset());
			TUJLib.s_r_splitDT[0] = cal.get(1) - 1969; /*Y*/
			TUJLib.s_r_splitDT[1] = cal.get(2) + 1; /*M*/
			TUJLib.s_r_splitDT[2] = cal.get(3); /*D*/
			TUJLib.s_r_splitDT[3] = cal.get(4); /*H*/
			TUJLib.s_r_splitDT[4] = cal.get(5); /*M*/
			TUJLib.s_r_splitDT[5] = cal.get(6); /*S*/
			TUJLib.s_r_splitDT[6] = cal.get(7); /*MS*/
			return TUJLib.s_r_splitDT;
		}
		/// <summary>
		/// Writes digits right to left, ending at idx, for len slots. After the digits run out, the
		/// first free slot gets '-' if v was negative and the rest get z. Example: v=-42, z=' ',
		/// len=5 and idx=4 give "  -42".
		/// </summary>
		public static char[] setInteger(char[] str,int v,char z,int len,int idx){
			int i;
			byte neg;
			neg = (byte)((v < 0) ? 1 : 0);
			v = nsj.Math.abs(v);
			i = idx;
			while(i >= 0 && len > 0){
				// The slot at idx always gets a digit, so v=0 prints "0" instead of padding.
				if(v == 0 && i != idx){
					if(neg != 0){
						neg = 0;
						str[i] = '-';
					}else{
						str[i] = z;
					}
				}else{
					str[i] = (char)(v % 10 + '0');
					v /= 10;
				}
				i--;
				len--;
			}
			return str;
		}
		/// <summary>
		/// Writes v's digits right-aligned at the end of str and leaves the earlier characters
		/// untouched. v=0 writes nothing.
		/// </summary>
		public static char[] setInteger(char[] str,int v){
			int i;
			i = str.Length - 1;
			while(i >= 0 && v != 0){
				str[i] = (char)(v % 10 + '0');
				v /= 10;
				i--;
			}
			return str;
		}
		/// <summary>
		/// Right-aligns v with thousands commas, then a '-' if negative, then spaces. len drops
		/// once per written character except the final digit. Example: 1234567 in 10 chars with
		/// len=10 gives " 1,234,567".
		/// </summary>
		public static char[] setNumber(char[] str,long v,int len){
			int i,keta;
			byte neg = 0;
			if(v < 0){
				v = -v;
				neg = 1;
			}
			i = str.Length - 1;
			keta = 0;
			while(i >= 0){
				// Counting from the right, positions 3, 7 and 11 hold commas, so every three
				// digits are grouped.
				if(keta > 0 && keta % 4 == 3){
					str[i] = ',';
				}else{
					str[i] = (char)(v % 10 + '0');
					v /= 10;
					if(v == 0){
						i--;
						break;
					}
				}
				i--;
				keta++;
				len--;
			}
			// The sign is placed only if a slot is left, and it does not reduce the padding count.
			if(neg != 0 && i >= 0)
			{
				str[i] = '-';
				i--;
			}
			while(len-- > 0 && i >= 0)
			{
				str[i] = ' ';
				i--;
			}
			return str;
		}
		/// <summary>
		/// Puts v1 in bits 32 to 63 and v0's low 16 bits in bits 0 to 15, so toInt(v,1) returns v1
		/// and bits 16 to 31 are zero.
		/// </summary>
		public static long toLong(int v0,int  v1){
			return (((long)(v1))<<(2<<4))|((v0) & 0x0FFFF);
		}
		/// <summary>
		/// Each component keeps its low 16 bits, and bits 48 to 63 stay zero. Values outside the
		/// short range come back changed from getVectorX, getVectorY and getVectorZ.
		/// </summary>
		public static long toLong(int v0,int v1,int v2){
			return ((((long)((v2) & 0x0FFFF))<<(2<<4))|(((long)((v1) & 0x0FFFF))<<(1<<4)) | ((v0) & 0x0FFFF));
		}
		/// <summary>
		/// Writes the three packed components to sa[idx], sa[idx+1] and sa[idx+2], so sa needs
		/// idx+3 elements.
		/// </summary>
		public static void toShortArray(short[] sa,int idx,long v){
			sa[idx] = (short)(v & 0x0FFFF);
			idx++;
			sa[idx] = (short)((v >> (1 << 4)) & 0x0FFFF);
			idx++;
			sa[idx] = (short)((v >> (2 << 4)) & 0x0FFFF);
		}
		public static void setShortBuffer(ShortBuffer sb,int idx,long v){
			sb.put(idx,(short)(v & 0x0FFFF));
			idx++;
			sb.put(idx,(short)((v >> (1 << 4)) & 0x0FFFF));
			idx++;
			sb.put(idx,(short)((v >> (2 << 4)) & 0x0FFFF));
		}
		public static int toInt(sbyte[] ca){
			return TUJLib.toInt(TUJLib.toString(ca));
		}
		public static int toInt(char[] ca){
			return TUJLib.toInt(new string(ca));
		}
		/// <summary>
		/// Trims first, then a leading "0x" selects base 16, so "0x1F" gives 31. Otherwise it
		/// parses base 10, and a non-numeric string throws FormatException.
		/// </summary>
		public static int toInt(string str){
			str = str.Trim();
			if(str.IndexOf("0x") == 0){
				return Convert.ToInt32(str,16);
			}else{
				return Convert.ToInt32(str);
			}
		}
		/// <summary>
		/// idx 0 gives the low 32 bits, and any other idx gives the high 32 bits.
		/// </summary>
		public static int toInt(long v,int idx){
			if(idx == 0)
				return (int)(v & 0x0ffffffffL);
			else
				return (int)(v >> 32);
		}
		/// <summary>
		/// Cuts at the ends that scanCRLF finds, so blank lines produce no element.
		/// </summary>
		public static sbyte[][] splitCRLF(sbyte[] sba){
			int j,k;
			sbyte[][] sbj = null;
			int[] da = null;
			sbj = null;
			da = TUJLib.scanCRLF(sba);
			int l = da.Length;
			sbj = new sbyte[l][];
			j = 0;
			k = 0;
			while(k < l){
				sbj[k] = TUJLib.arraycopy(sba,j,sbj[k],0,da[k] - j);
				j = da[k] + 1;
				// Moves the start past the rest of a CR/LF run so the next line starts at its
				// first text byte.
				while(j < sba.Length && (sba[j] == '\n' || sba[j] == '\r')){
					//CR,LF なら読み捨てる
					j++;
				}
				k++;
			}
			return sbj;
		}
		/// <summary>
		/// Fields are cut at the ends that scanTSV finds, and runs of control bytes between fields
		/// are skipped.
		/// </summary>
		public static sbyte[][] splitTSV(sbyte[] sba){
			int j,k;
			sbyte[][] sbj = null;
			int[] da = null;
			int l;
			sbj = null;
			da = TUJLib.scanTSV(sba);
			l = da.Length;
			sbj = new sbyte[l][];
			j = 0;
			k = 0;
			while(k < l){
				sbj[k] = TUJLib.arraycopy(sba,j,sbj[k],0,da[k] - j);
				j = da[k] + 1;
				while(j < sba.Length && TUJLib.toUnsigned(sba[j]) < 32){
					j++;
				}
				k++;
			}
			return sbj;
		}
		/// <summary>
		/// Pads with c up to width p, where one slot is kept for a minus sign. Example: n=42, p=5
		/// and c=" " give "   42".
		/// </summary>
		public static string IntToString(int n,int p,string c){
			string str = null;
			str = "";
			if(n < 0){
				p--;
			}
			for(int k = TUJLib.getKeta(n);k < p;k++){
				str = str + c;
			}
			str += n;
			return str;
		}
		/// <summary>
		/// Same padding as IntToString, but each digit comes out in full width. Example: n=42, p=4
		/// and c="*" give "**４２".
		/// </summary>
		public static string IntToStringZ(int n,int p,string c){
			string str = null;
			str = "";
			if(n < 0){
				p--;
			}
			int k;
			for(k = TUJLib.getKeta(n);k < p;k++){
				str += c;
			}
			for(k = TUJLib.getKeta(n) - 1;k >= 0;k--){
				str += TUJLib.NumToZen(TUJLib.getNumKeta(n,k));
			}
			return str;
		}
		/// <summary>
		/// Every value outside 0 to 8 falls to the default and gives "９".
		/// </summary>
		public static string NumToZen(int n){
			switch(n){
				case 0:
					return "０";
				case 1:
					return "１";
				case 2:
					return "２";
				case 3:
					return "３";
				case 4:
					return "４";
				case 5:
					return "５";
				case 6:
					return "６";
				case 7:
					return "７";
				case 8:
					return "８";
				default:
					return "９";
			}
		}
		/// <summary>
		/// Returns the k-th decimal digit from the right, counting from 0. Example: n=1234 and k=2
		/// give 12 % 10 = 2.
		/// </summary>
		public static int getNumKeta(int n,int k){
			int j = 0;
			while(j < k){
				n /= 10;
				j++;
			}
			return n % 10;
		}
		/// <summary>
		/// Counts the decimal digits of |n|, giving 1 for 0. Any value from 10^11 upward also gives
		/// 12.
		/// </summary>
		public static int getKeta(long n){
			if(n < 0){
				n = -n;
			}
			if(n < 10){
				return 1;
			}else if(n < 100){
				return 2;
			}else if(n < 1000){
				return 3;
			}else if(n < 10000){
				return 4;
			}else if(n < 100000){
				return 5;
			}else if(n < 1000000){
				return 6;
			}else if(n < 10000000){
				return 7;
			}else if(n < 100000000){
				return 8;
			}else if(n < 1000000000){
				return 9;
			}else if(n < 10000000000L){
				return 10;
			}else if(n < 100000000000L){
				return 11;
			}
			return 12;
		}
		/// <summary>
		/// Returns null instead of throwing when the scratchpad stream cannot be opened.
		/// </summary>
		public static DataInputStream openScratchpadDataInputStream(int pos){
			try{
				return TUJLib.s_openScratchpadDIS(pos);
			}catch(IOException){
				return null;
			}
		}
		/// <summary>
		/// Opens by name, falling back to an archive entry, and reads the content into memory
		/// before closing the stream.
		/// </summary>
		public static sbyte[] readFile(string name){
			InputStream @is = null;
			sbyte[] sba = null;
			@is = TUJLib.s_openIS(name);
			sba = TUJLib.readInputStream(@is);
			@is.close();
			return sba;
		}
		public static sbyte[] readResource(string name){
			InputStream @is = null;
			sbyte[] sba = null;
			@is = TUJLib.s_openResourceIS(name);
			sba = readInputStream(@is);
			@is.close();
			return sba;
		}
		/// <summary>
		/// Like readFile, but the stream is also closed when reading throws an IOException.
		/// </summary>
		public static sbyte[] readSBYTEArray(string name){
			InputStream @is = null;
			sbyte[] sba = null;
			IOException err = null;
			@is = TUJLib.s_openIS(name);
			sba = null;
			try{
				sba = readInputStream(@is);
			}catch(IOException e){
				err = e;
				@is.close();
				throw err;
			}
			@is.close();
			return sba;
		}
		public static sbyte[][] readFileCRLF(string name){
			return TUJLib.splitCRLF(TUJLib.readFile(name));
		}
		public static sbyte[][] readResourceCRLF(string name){
			return TUJLib.splitCRLF(TUJLib.readResource(name));
		}
		/// <summary>
		/// Reinterprets the bits, so -1 becomes 255.
		/// </summary>
		public static byte uns(sbyte sb){
			return (byte)sb;
		}
		public static DataInputStream s_openScratchpadDIS(int pos){
			return Connector.openDataInputStream("scratchpad:///0;pos=" + pos);
		}
		public static InputStream s_openResourceIS(string name){
			InputStream @is = null;
			IOException err = null;
			try{
				return Connector.openInputStream("resource:///" + name);
			}catch(IOException e){
				err = e;
				@is = s_openTUF(name);
				if(@is == null)
					throw err;
				return @is;
			}
		}
		/// <summary>
		/// Same fallback as s_openResourceIS, but the name is passed to Connector unchanged.
		/// </summary>
		public static InputStream s_openIS(string name){
			InputStream @is = null;
			IOException err = null;
			try{
				return Connector.openInputStream(name);
			}catch(IOException e){
				err = e;
				@is = s_openTUF(name);
				if(@is == null){
					throw err;
				}
				return @is;
			}
		}
		/// <summary>
		/// Only tests equality: 0 means same length and same content, and 1 means any difference.
		/// It does not give an ordering.
		/// </summary>
		public static byte strcmp(char[] a,char[] b){
			int i;
			byte ret;
			if(a.Length != b.Length){
				ret = 1;
			}else{
				ret = 0;
				i = a.Length - 1;
				while(i >= 0){
					if(a[i] != b[i]){
						ret = 1;
						break;
					}
					i--;
				}
			}
			return ret;
		}
		/// <summary>
		/// Sizes the array from available() and fills it with one read call.
		/// </summary>
		public static sbyte[] readInputStream(InputStream @is){
			sbyte[] sbarr;
			DataInputStream dis = null;
			sbarr = null;
			dis = new DataInputStream(@is);
			sbarr = new sbyte[dis.available()];
			dis.read(sbarr);
			return sbarr;
		}
		/// <summary>
		/// Reserves a window of size elements right after the current limit: the position is set to
		/// the old limit and the limit is moved size further. When the window does not fit, the
		/// buffer is copied into a new one of capacity plus add.
		/// </summary>
		public static ByteBuffer secureByteBuffer(ByteBuffer bb,int size,int add){
			int pos;
			if(bb == null){
				// A new buffer starts with capacity add and a window of 0 to size, so size must
				// not exceed add.
				bb = ByteBuffer.allocate(add);
				bb.limit(size);
				return bb;
			}else{
				int capacity = bb.capacity();
				pos = bb.limit();
				// Fits: the same buffer is returned with the window moved forward.
				if(pos + size <= capacity){
					bb.position(pos);
					bb.limit(pos + size);
				}else{
					// put copies elements 0 to the old limit, which leaves the new buffer's
					// position at the old limit. Example: capacity 8, limit 6, size 4 and add 8
					// give capacity 16, position 6 and limit 10.
					bb.position(0);
					ByteBuffer src = ByteBuffer.allocate(capacity + add);
					ByteBuffer dst = src.put(bb);
					dst.limit(bb.limit() + size);
					return src;
				}
			}
			return bb;
		}
		/// <summary>
		/// Same window scheme as secureByteBuffer, for floats.
		/// </summary>
		public static FloatBuffer secureFloatBuffer(FloatBuffer fb,int size,int add){
			int pos;
			if(fb == null){
				fb = FloatBuffer.allocate(add);
				fb.limit(size);
				return fb;
			}else{
				int capacity = fb.capacity();
				pos = fb.limit();
				if(pos + size <= capacity){
					fb.position(pos);
					fb.limit(pos + size);
				}else{
					fb.position(0);
					FloatBuffer src = FloatBuffer.allocate(capacity + add);
					FloatBuffer dst = src.put(fb);
					dst.limit(fb.limit() + size);
					return src;
				}
			}
			return fb;
		}
		/// <summary>
		/// Same window scheme as secureByteBuffer, for ints.
		/// </summary>
		public static IntBuffer secureIntBuffer(IntBuffer ib,int size,int add){
			int pos;
			if(ib == null){
				ib = IntBuffer.allocate(add);
				ib.limit(size);
				return ib;
			}else{
				int capacity = ib.capacity();
				pos = ib.limit();
				if(pos + size <= capacity){
					ib.position(pos);
					ib.limit(pos + size);
				}else{
					ib.position(0);
					IntBuffer src = IntBuffer.allocate(capacity + add);
					IntBuffer dst = src.put(ib);
					dst.limit(ib.limit() + size);
					return src;
				}
			}
			return ib;
		}
		/// <summary>
		/// Same window scheme as secureByteBuffer, for longs.
		/// </summary>
		public static LongBuffer secureLongBuffer(LongBuffer lb,int size,int add){
			int pos;
			if(lb == null){
				lb = LongBuffer.allocate(add);
				lb.limit(size);
				return lb;
			}else{
				int capacity = lb.capacity();
				pos = lb.limit();
				if(pos + size <= capacity){
					lb.position(pos);
					lb.limit(pos + size);
				}else{
					lb.position(0);
					LongBuffer src = LongBuffer.allocate(capacity + add);
					LongBuffer dst = src.put(lb);
					dst.limit(lb.limit() + size);
					return src;
				}
			}
			return lb;
		}
		/// <summary>
		/// Same window scheme as secureByteBuffer, for shorts.
		/// </summary>
		public static ShortBuffer secureShortBuffer(ShortBuffer sb,int size,int add){
			int pos;
			if(sb == null){
				sb = ShortBuffer.allocate(add);
				sb.limit(size);
				return sb;
			}else{
				int capacity = sb.capacity();
				pos = sb.limit();
				if(pos + size <= capacity){
					sb.position(pos);
					sb.limit(pos + size);
				}else{
					sb.position(0);
					ShortBuffer src = ShortBuffer.allocate(capacity + add);
					ShortBuffer dst = src.put(sb);
					dst.limit(sb.limit() + size);
					return src;
				}
			}
			return sb;
		}
		public static char[] toCharArray(sbyte[] sba){
			return TUJLib.toCharArray(TUJLib.toString(sba));
		}
		public static char[] toCharArray(string s){
			if(s == null){
				return null;
			}
			return s.ToCharArray();
		}
		public static float toFloat(sbyte[] ca){
			return TUJLib.toFloat(TUJLib.toString(ca));
		}
		public static float toFloat(string str){
			return Convert.ToSingle(str.Trim());
		}
		/// <summary>
		/// Shifts right by b and keeps the low 8 bits as signed. Example: (0x1234, 8) gives 0x12,
		/// and (0xAB, 0) gives -85.
		/// </summary>
		public static sbyte toSBYTE(int v,int b){
			v >>= b;
			return (sbyte)(v & 0x0ff);
		}
		/// <summary>
		/// The parsed int is cut to its low 8 bits, so "200" gives -56.
		/// </summary>
		public static sbyte toSBYTE(string str){
			return (sbyte)toInt(str);
		}
		public static sbyte toSByte(sbyte[] sba){
			return (sbyte)toInt(sba);
		}
		public static string toString(char[] ca,int count,int size){
			return new string(ca);
		}
		public static float[] toFloatAry(sbyte[][] sbj){
			int k;
			float[] ret = null;
			int j = sbj.Length;
			ret = new float[j];
			k = 0;
			while(k < j){
				ret[k] = toFloat(sbj[k]);
				k++;
			}
			return ret;
		}
		public static int[] toIntAry(sbyte[][] sbj){
			int k;
			int[] ret = null;
			int j = sbj.Length;
			ret = new int[j];
			k = 0;
			while(k < j){
				ret[k] = toInt(sbj[k]);
				k++;
			}
			return ret;
		}
		public static sbyte[] toSByteAry(sbyte[][] sbj){
			int k;
			sbyte[] ret = null;
			int j = sbj.Length;
			ret = new sbyte[j];
			k = 0;
			while(k < j){
				ret[k] = toSByte(sbj[k]);
				k++;
			}
			return ret;
		}
		/// <summary>
		/// Each line becomes one row of parsed fields, so rows may differ in length.
		/// </summary>
		public static float[][] toFloatJag(sbyte[][] sbj){
			int k;
			float[][] ret = null;
			int j = sbj.Length;
			ret = new float[j][];
			k = 0;
			while(k < j){
				ret[k] = TUJLib.toFloatAry(TUJLib.splitTSV(sbj[k]));
				k++;
			}
			return ret;
		}
		public static int[][] toIntJag(sbyte[][] sbj){
			int k;
			int[][] ret = null;
			int j = sbj.Length;
			ret = new int[j][];
			k = 0;
			while(k < j){
				ret[k] = TUJLib.toIntAry(TUJLib.splitTSV(sbj[k]));
				k++;
			}
			return ret;
		}
		public static sbyte[][] toSByteJag(sbyte[][] sbj){
			int k;
			sbyte[][] ret = null;
			int j = sbj.Length;
			ret = new sbyte[j][];
			k = 0;
			while(k < j){
				ret[k] = TUJLib.toSByteAry(TUJLib.splitTSV(sbj[k]));
				k++;
			}
			return ret;
		}
		public static string[] toStringAry(sbyte[][] sbj){
			int k;
			string[] ret = null;
			int j = sbj.Length;
			ret = new string[j];
			k = 0;
			while(k < j){
				ret[k] = TUJLib.toString(sbj[k]);
				k++;
			}
			return ret;
		}
		/// <summary>
		/// Splits a single line into its fields as strings.
		/// </summary>
		public static string[] toStringAry(sbyte[] sba){
			return TUJLib.toStringAry(TUJLib.splitTSV(sba));
		}
		public static string[][] toStringJag(sbyte[][] sbj){
			int k;
			string[][] ret = null;
			int j = sbj.Length;
			ret = new string[j][];
			k = 0;
			while(k < j){
				ret[k] = TUJLib.toStringAry(TUJLib.splitTSV(sbj[k]));
				k++;
			}
			return ret;
		}
		/// <summary>
		/// Maps -128 to -1 onto 128 to 255, so -1 gives 255.
		/// </summary>
		public static int toUnsigned(sbyte sb){
			int ret = sb;
			if(ret < 0){
				ret += 256;
			}
			return ret;
		}
		public static unsafe void writeFile(sbyte* fn,ByteBuffer bb){
			FileOutputStream fos = null;
			fos = new FileOutputStream(fn);
			fos.write(bb._array());
			fos.close();
		}
	}
}
