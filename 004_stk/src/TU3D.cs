/*
 * Builds, caches and draws primitive groups for a 3D model whose arrays live in TU3DBase, and
 * derives their lighting normals. createGroup gathers the vertex, color and texture arrays for
 * each primitive size and normal mode. addPrimitive copies them into PrimitiveEx objects and, if
 * normals are wanted, fills either one normal per face or one per vertex. A vertex normal is
 * either a stored one or the sum of the cross products of every face sharing that exact point.
 * getGroup keeps one group per normal flag, built on first use, and both setTexture and render go
 * through it.
 */
using dratanix;
using nstu;
using Math = nsj.Math;
using JSystem = nsj.System;
using TUTexture = jp.sytelio.free.tugame.TUTexture;
internal class TU3D : TU3DBase {
	/// <summary>
	/// Group for nor == 0; built on first request by getGroup and reused afterwards.
	/// </summary>
	public GroupEx m_grn;
	/// <summary>
	/// Group for any nonzero nor; cached separately, so each flag has its own primitives and
	/// textures.
	/// </summary>
	public GroupEx m_grp;
	public TU3D(string res,int y,int x) : base(res,y,x) {
	}
	public TU3D(string res,int no) : base(res,no) {
	}
	public TU3D(TU3D t3) : base((TU3DBase)t3) {
	}
	public TU3D(float[][] ve, int[][] tc, int[][] no, int y, int x) : base(ve,tc,no,y,x) {
	}
	public TU3D(float[][] ve, int[][] tc, int[][] no) : base(ve,tc,no) {
	}
	public TU3D(float [][] ve,int[] cl,int no) : base(ve,cl,no) {
	}
	/// <summary>
	/// Vertices per primitive: 3 for primitive type 3, and 4 for every other type.
	/// </summary>
	public static int getPrimitiveType(Primitive pr) {
		return (pr.getPrimitiveType() == 3 ? 3 : 4);
	}
	public void createNormalArray(Primitive pr, int[][] na) {
		// Per-vertex normals need both bits of 768; 512 alone, which createGroup uses for the -1
		// arrays, gives one normal per face.
		if((pr.getPrimitiveParam() & 768) == 768) {
			createNormalArrayVertex(pr, na);
		} else {
			createNormalArrayFace(pr);
		}
	}
	public static Vector3D createNormalArray(int[] ia, int idx) {
		Vector3D v1=null;
		Vector3D v2=null;
		// Edges from the first vertex to the second and third, crossed, give an unnormalized face
		// normal; e.g. (0,0,0),(1,0,0),(0,1,0) gives (1,0,0)×(0,1,0) = (0,0,1). Only the first
		// three vertices are read, even for four-vertex faces.
		v1=new Vector3D(ia[idx + 3] - ia[idx], ia[idx + 4] - ia[idx + 1], ia[idx + 5] - ia[idx + 2]);
		v2=new Vector3D(ia[idx + 6] - ia[idx], ia[idx + 7] - ia[idx + 1], ia[idx + 8] - ia[idx + 2]);
		v1.cross(v2);
		return v1;
	}
	public static Vector3D createNormalArray(float[] ia, int idx) {
		Vector3D v1=null;
		Vector3D v2=null;
		v1=new Vector3D(ia[idx + 3] - ia[idx], (float)ia[idx + 4] - ia[idx + 1], ia[idx + 5] - ia[idx + 2]);
		v2=new Vector3D(ia[idx + 6] - ia[idx], ia[idx + 7] - ia[idx + 1], ia[idx + 8] - ia[idx + 2]);
		v1.cross(v2);
		return v1;
	}
	public static Vector3D createNormalArray(Primitive pr, int idx) {
		// Primitive idx starts at idx*vertices*3 ints; e.g. triangle 2 starts at 18.
		Vector3D v1=createNormalArray(pr.getVertexArray(),idx* getPrimitiveType(pr)* 3);;
		return v1;
	}
	public static void createNormalArrayFace(Primitive pr) {
		int [] na=null;
		int idx;
		Vector3D va=null;

		na=pr.getNormalArray();
		for(int i= pr.size() - 1; i >= 0; i--) {
			va=createNormalArray(pr,i);
			idx=i*3;
			// Scaling by 4096 before the int cast keeps fractional directions; components below
			// 1/4096 truncate to 0.
			na[idx]=(int)(va.getX()*((double)(1<<12)));
			na[idx + 1]=(int)(va.getY()*((double)(1<<12)));
			na[idx + 2]=(int)(va.getZ()*((double)(1<<12)));
			// A degenerate face yields (0,0,0); setting z to 1 keeps the vector handed to
			// normalize nonzero.
			if(na[idx]==0&&na[idx + 1]==0&&na[idx + 2]==0) {
				na[idx + 2]=1;
			}
			Primitive.normalize(na,idx);
		}
	}
	public int[] addNormalVArray(int[] a, int idx, int ty) {
		// If isIndex gives 0 for entry idx, the array is returned unchanged; otherwise this
		// entry's vertex normals are appended.
		return ((isIndex(idx, ty, -2)) == 0 ? a : TUJLib.arrayadd(a, createNormalArrayVertex(idx, ty)));
	}
	public int[] getNormalVArray(int ty, double ha) {
		int[] a=null;
		int v,i,y,x;
		if(m_no == null) {
			return null;
		}
		for(int j = 0;j< m_no.Length;j++) {
			a=addNormalVArray(a, j, ty);
		}
		if(a == null) {
			return null;
		}
		// Rotates each normal's X and Y by ha about Z, truncating to int; e.g. with ha = π/2,
		// (4096,0,z) becomes (0,4096,z).
		double s=Math.cos(ha);
		double d=Math.sin(ha);
		for(int k = a.Length / 3 - 1;k>=0;k--) {
			x=a[k*3];
			y=a[k*3+1];
			a[k*3]=(int)(x*s-y*d);
			a[k*3+1]=(int)(y*s+x*d);
		}
		if(ty == 3) {
			return a;
		}
		// For four-vertex data, each 12-int block holds four normals, and the third and fourth are
		// swapped: n0,n1,n2,n3 becomes n0,n1,n3,n2.
		for(int h = a.Length / 12 - 1;h>=0;h--) {
			v=h*12;
			int z,t;
			z=a[v+6];
			t=a[v+7];
			i=a[v+8];
			a[v+6]=a[v+9];
			a[v+7]=a[v+10];
			a[v+8]=a[v+11];
			a[v+9]=z;
			a[v+10]=t;
			a[v+11]=i;
		}
		return a;
	}
	public static int getVAA(Primitive pr, int i, int j) {
		// Int offset of vertex j in primitive i; e.g. vertex 2 of four-vertex primitive 1 gives
		// (4+2)*3 = 18.
		return ((i * getPrimitiveType(pr) + j) * 3);
	}
	public Vector3D getPointVector3D(int idx, int j) {
		// Coordinates are truncated to int before matching, so the match uses whole-number values.
		return (getPointVector3D_xyz((int)m_ve[idx][j * 3], (int)m_ve[idx][j * 3 + 1],
						   (int)m_ve[idx][j * 3 + 2]));
	}
	public Vector3D getPointVector3D(Primitive pr, int i, int j) {
		int[] va=null;
		va=pr.getVertexArray();
		int k=getVAA(pr, i, j);
		return (getPointVector3D_xyz(va[k], va[k + 1], va[k + 2]));
	}
	public Vector3D getPointVector3D_xyz(int x, int y, int z) {
		Vector3D ve= null;

		// Sums the face normals of every three- and four-vertex face in the 0, -1 and -2 arrays
		// that contains a point exactly equal to (x,y,z), with no tolerance. Cross products keep
		// edge lengths, so larger faces weigh more, and the sum is left unnormalized.
		ve=new Vector3D();
		addPointVector3D(ve, x, y, z, getVertexArrayf(3, 0), 3);
	addPointVector3D(ve, x, y, z, getVertexArrayf(3, -1), 3);
	addPointVector3D(ve, x, y, z, getVertexArrayf(3, -2), 3);
	addPointVector3D(ve, x, y, z, getVertexArrayf(4, 0), 4);
	addPointVector3D(ve, x, y, z, getVertexArrayf(4, -1), 4);
	addPointVector3D(ve, x, y, z, getVertexArrayf(4, -2), 4);
	return (ve);
	}
	public static byte isPoint(float[] va, int i, float x, float y, float z) {
		return ((va[i] == x && va[i + 1] == y && va[i + 2] == z) ? (byte)1 : (byte)0);
	}
	public static byte isPoint(float[] va, int t, int i, float x, float y, float z) {
	for(int j = t - 1;j>=0;j--) {
			if(isPoint(va, i + j * 3, x, y, z) != 0) {
				return 1;
			}
	}
		return 0;
	}
	public void addPointVector3D(Vector3D ve, int x, int y, int z, float[] va, int t) {
		int i;
		if(va == null) {
			return;
		}
		// Steps back one face (t*3 floats) at a time, starting from the last full face.
		for(i = va.Length - t*3;i>=0;i-=(t*3)) {
			if(isPoint(va, t, i, x, y, z) != 0) {
			ve.add(createNormalArray(va, i));
			}
		}
	}
	public int[] createNormalArrayVertex(int idx, int ty) {
		int[] na=null;
		int j;
		int i;
		Vector3D p=null;
		int ii=(((ty == 3) ? 3 : 4));
		na=new int[ii * 3];
	for(i=((ty == 3) ? 3 : 4) - 1;i>=0;i--) {
		j=i*3;
		// A stored normal entry longer than one value is copied per vertex; otherwise the normal
		// is derived from the faces sharing that vertex. Both branches are normalized.
		if((m_no != null) && (m_no[idx].Length > 1)) {
			na[j]=m_no[idx][i*3];
			na[j+1]=m_no[idx][i*3+1];
			na[j+2]=m_no[idx][i*3+2];
		} else {
		p=getPointVector3D(idx,i);
		na[j]=(int)(p.getX()*((double)(1<<12)));
		na[j+1]=(int)(p.getY()*((double)(1<<12)));
		na[j+2]=(int)(p.getZ()*((double)(1<<12)));
		}
		Primitive.normalize(na, j);
	}
	return (na);
	}
	public void createNormalArrayVertex(Primitive pr, int[][] na) {
		int i, j;
		int[] na2=null;
		int idx;
		Vector3D p=null;

		na2=pr.getNormalArray();
		int num=pr.size();
		int type=getPrimitiveType(pr);
		for(i = num - 1;i>=0;i--) {
			for(j = type - 1;j>=0;j--) {
				idx=(i * type + j) * 3;
			// A single-entry na is checked only for primitive 0, which keeps na[i] in range.
			// Entries of length 1 or less fall through to the derived normal.
			if(na!=null && (na.Length>1||i == 0)) {
				if(na[i].Length>1) {
					na2[idx]=na[i][j*3];
					na2[idx+1]=na[i][j*3+1];
					na2[idx+2]=na[i][j*3+2];
					Primitive.normalize(na2, idx);
					continue;
				}
			}
			p=getPointVector3D(pr, i, j);
			na2[idx]=(int)(p.getX()*((double)(1<<12)));
			na2[idx+1]=(int)(p.getY()*((double)(1<<12)));
			na2[idx+2]=(int)(p.getZ()*((double)(1<<12)));
			Primitive.normalize(na2,idx);
			}
		}
	}
	public GroupEx getGroup(byte nor) {
	// Any nonzero nor selects m_grp; later calls reuse the cached group without rebuilding it.
	if (nor!=0) {
		if(m_grp==null) {
			m_grp=createGroup(nor);
		}
		return(m_grp);
	}
	if(m_grn==null) {
			m_grn=createGroup(nor);
	}
	return(m_grn);
	}
	public GroupEx createGroup(byte nor) {
		GroupEx gr=null;

		gr=new GroupEx();
	// Adds up to seven primitives: two-vertex ones without normals, then for three and four
	// vertices the plain (0), face-normal (-1, 512) and vertex-normal (-2, 768, with getNormalJag)
	// arrays.
	addPrimitive(gr, 2, 0, (byte)0, getVertexArrayi(2, 0), getColorArray(2, 0), getTexCoordArray(2, 0), null);
	addPrimitive(gr, 3, 0, (byte)0, getVertexArrayi(3, 0),  getColorArray(3, 0), getTexCoordArray(3, 0), null);
	addPrimitive(gr, 3, 512, nor, getVertexArrayi(3, -1), getColorArray(3, -1), getTexCoordArray(3, -1), null);
	addPrimitive(gr, 3, 768, nor, getVertexArrayi(3, -2),  getColorArray(3, -2), getTexCoordArray(3, -2), getNormalJag(3));
	addPrimitive(gr, 4, 0, (byte)0, getVertexArrayi(4, 0), getColorArray(4, 0), getTexCoordArray(4, 0), null);
	addPrimitive(gr, 4, 512, nor, getVertexArrayi(4, -1), getColorArray(4, -1), getTexCoordArray(4, -1), null);
	addPrimitive(gr, 4, 768, nor, getVertexArrayi(4, -2), getColorArray(4, -2), getTexCoordArray(4, -2), getNormalJag(4));
	return (gr);
	}
	public void addPrimitive(GroupEx gr, int type, int param, byte nor,
				 int[] va, int[] ca, int[] tc, int[][] na) {
		PrimitiveEx pr=null;
		int u;

		if(va == null) {
		return;
	}
		// Without normals the normal bits are cleared, so only the color or texture flags remain.
		if(nor == 0) {
		param = 0;
	}
		// Any type other than 3 or 4 counts as 2 vertices per primitive.
		u=((type == 3) ? 3 : ((type == 4) ? (byte)4 : (byte)2));
	
	if(ca!=null) {
		// A one-element color array sets 1024 and a longer one sets 2048. Texture coordinates are
		// used only when there are no colors, and with neither the primitive is skipped.
		param=(ca.Length==1)?(param|1024):(param|2048);
	} else if(tc!=null) {
		param=(param|12304);
	
	} else {
		return;
	}
		// Primitive count = ints / vertices / 3; e.g. 24 ints of four-vertex data give 2.
		pr=new PrimitiveEx(type, param, va.Length / u / 3);

	JSystem.arraycopy(va, 0, pr.getVertexArray(), 0, va.Length);
		if(ca != null) {
		JSystem.arraycopy(ca, 0, pr.getColorArray(), 0, ca.Length);
	} else {
		JSystem.arraycopy(tc, 0, pr.getTextureCoordArray(), 0, tc.Length);
	}

		// Normals are computed from the primitive's own vertex array, so they must come after the
		// copy.
		if(nor != 0) {
			createNormalArray(pr, na);
		}
		if(m_tex != null) {
		pr.setTexture(m_tex);
	}
	gr.addElement(pr);
	}
	public int[] getTextureCoordArray(int type, int nor) {
		return (type == 4) ? getTexCoordArray(4, nor)
			: getTexCoordArray(3, nor);
	}
	public static float[] getVertexArrayf(float[] v, double z,
					     double y, double x, double ha, double za, double sx, double sz) {
		int i;
		float[] va=null;
		int len;
		double zi,yi,xi,sh,ch,sa,ca;

		if(v==null) {
			return null;
		}
	len = v.Length;
		va=new float[len];

	// Returns a new array. x is scaled by sx and z by sz, then x' = x·cos ha·cos za − y·sin ha −
	// z·sin za, y' = y·cos ha + x·sin ha, z' = z + x·sin za, plus the offsets. With ha = za = 0
	// and unit scales this is a pure translation.
	sh = Math.cos(ha);
	ch = Math.sin(ha);
	sa = Math.cos(za);
	ca = Math.sin(za);

	for(i = len-3;i>=0;i-=3) {
		zi = v[i+2] * sz;
		yi = v[i+1];
		xi = v[i] * sx;

	va[i] = (float)(xi * sh * sa - yi * ch - ca * zi + x);
	va[i+1] = (float)(yi * sh + xi * ch + y);
	va[i+2] = (float)(zi + xi * ca + z);
	}

		return (va);
	}
	public float[] getVertexArrayf(int type, int nor,
				  double z, double y, double x, double ha, double za, double sx, double sz) {
		return ((type == 2) ? getVertexArrayf(getVertexArrayf(2, 0), z, y, x, ha, za, sx, sz) :
			((type == 4) ? getVertexArrayf(getVertexArrayf(4, nor), z, y, x, ha, za, sx, sz) :
			 getVertexArrayf(getVertexArrayf(3, nor), z, y, x, ha, za, sx, sz)));
	}
	public static int[] getVertexArrayi(int[] v, double z,
					     double y, double x, double ha, double za, double sx, double sz) {
		int i;
		int[] va=null;
		int len;
		double zi,yi,xi,sh,ch,sa,ca;
		if(v==null) {
			return null;
		}
	len = v.Length;
		va=new int[len];

	sh = Math.cos(ha);
	ch = Math.sin(ha);
	sa = Math.cos(za);
	ca = Math.sin(za);

	for(i = len-3;i>=0;i-=3) {
		zi = v[i+2] * sz;
		yi = v[i+1];
		xi = v[i] * sx;

	// Adding 0.5 before the cast rounds positive results to the nearest integer (2.6 → 3), while
	// negative ones still truncate toward zero (−2.6 → −2.1 → −2).
	va[i] = (int)(xi * sh * sa - yi * ch - ca * zi + 0.5 + x);
	va[i+1] = (int)(yi * sh + xi * ch + 0.5 + y);
	va[i+2] = (int)(zi + xi * ca + 0.5 + z);
	}

		return (va);
	}
	public int[] getVertexArrayi(int type, byte nor,
				  double z, double y, double x, double ha, double za, double sx, double sz) {
		// A nonzero nor reads the -3 arrays for three- and four-vertex data; otherwise the 0
		// arrays are read. Type 2 always reads its 0 array.
		return ((type == 2) ? getVertexArrayi(getVertexArrayi(2, 0), z, y, x, ha, za, sx, sz) :
			((nor!=0)?((type == 4) ? getVertexArrayi(getVertexArrayi(4, -3), z, y, x, ha, za, sx, sz) :
			 getVertexArrayi(getVertexArrayi(3, -3), z, y, x, ha, za, sx, sz)):
			 ((type == 4) ? getVertexArrayi(getVertexArrayi(4, 0), z, y, x, ha, za, sx, sz) :
			 getVertexArrayi(getVertexArrayi(3, 0), z, y, x, ha, za, sx, sz))));
	}
	public void setTexture(TUTexture tex, byte nor) {
		int i;
		GroupEx gp=null;
		PrimitiveEx pr=null;

		// Retextures only the group for this flag, building it first if needed. tex is not stored
		// in m_tex, so a group created later will not carry it.
		gp=getGroup(nor);
		for(i = gp.getNumElements() - 1; i >= 0; i--) {
			pr=(PrimitiveEx)gp.getElement(i);
			pr.setTexture(tex);
		}
	}
	public void render(dratanix.GraphicsOGL go, Transform tr, byte nor) {
		Graphics3Dlib.renderObject3D(go, getGroup(nor), tr);
	}
}
