/*
 * Holds a model as rows of triangle strips: each m_jv row is a flat x,y,z list, and a row of n
 * vertices yields n-2 triangles. expand turns the per-row normal data (m_jn) and colors (m_jc)
 * into per-vertex normals (m_en) and four bytes per triangle (m_ec). getTU3DBuf builds and caches
 * one TU3DBuf per normal type, keeping only rows that do or do not carry normals. renewColorNormal
 * then bakes ambient plus directional lighting, set through the static setters, into the colors of
 * the nor=2 buffer. add, rotateY, rotateZ and setZ edit m_jv in place.
 */
using nsj;
using nstu;

//! モデルクラス
namespace dratanix
{

public class TUModel : nsj.Object {
  public float[][]
    m_jv = null,	//!  頂点ベクトル配列
    m_jn = null,	//!  法線ベクトル配列
    m_jt = null;	//!  テクスチャ座標配列
  public int[][]
    m_jc = null;	//!  RGB配列
  public float[][]
    m_en = null;	//!  法線
  public sbyte[][] 
    m_ec = null;	//!  色

  public static float s_fAmbient = 0f,	//!  環境光
    s_fDirectional = 0f;		//!  グローバル光(太陽光？)
  public static Vector3D
    s_v3d = null;				//!  グローバル光(太陽光？)

  /// <summary>
  /// Indexed by nor+1, so normal types -1 to 2 map to slots 0 to 3; slot 3 (nor 2) is the one
  /// renewColorNormal relights.
  /// </summary>
  public TU3DBuf[]
    m_t3d = null;	//!  ノーマルタイプ別のTU3DBuf

  //! 頂点数、法線数、テクスチュア数、色数で初期化
  public TUModel(float[][] jv, float[][] jn, float[][] jt, int rgb) {
    m_jv = jv;
    m_jn = jn;
    m_jt = jt;
    // A single one-value color row makes setColor give every triangle of every row this rgb.
    m_jc = new int[1][];
    m_jc[0] = new int[1];
    m_jc[0][0] = rgb;

    int jlen = 0;
    if(m_jn!=null) {
      jlen = m_jn.Length;
    }
    // When m_jn has fewer rows than m_jv, the shortfall is passed to TUJLib.jagadd with null; for
    // example, 5 vertex rows and 3 normal rows give 2, and a null m_jn gives the full row count.
    jlen = m_jv.Length - jlen;
    if(jlen>0) {
      m_jn = TUJLib.jagadd(m_jn, (float[][])null, jlen);
    }
  }
  //! 頂点数、法線数、テクスチュア数、色数で初期化
  public TUModel(float[][] jv, float[][] jn, float[][] jt, int[][] jc) {
    m_jv = jv;
    m_jn = jn;
    m_jt = jt;
    m_jc = jc;

    int jlen = 0;
    if(m_jn!=null) {
      jlen = m_jn.Length;
    }
    jlen = m_jv.Length - jlen;
    if(jlen>0) {
      m_jn = TUJLib.jagadd(m_jn, (float[][])null, jlen);
    }
  }
  //! ファイル名で初期化
  public TUModel(string fn) {
    m_jv = TUJLib.readFileFloatJag(fn+"/vertex.tsv");
    m_jn = TUJLib.readFileFloatJagNT(fn+"/normal.tsv");
    m_jt = TUJLib.readFileFloatJagNT(fn+"/texcoord.tsv");
    m_jc = TUJLib.readFileIntJagNT(fn+"/color.tsv");

    int jlen = 0;
    if(m_jn!=null) {
      jlen = m_jn.Length;
    }
    jlen = m_jv.Length - jlen;
    if(jlen>0) {
      m_jn = TUJLib.jagadd(m_jn, (float[][])null, jlen);
    }
  }
  //! 空のコンストラクタ
  public TUModel() {}

  //! tumをvx,vy,vz,ad(Z軸方向、degree),sd(Y軸方向、degree)追加
  //! tumの原点は0,0,0
  public void add(TUModel tum, float vx, float vy, float vz, float ad, float sd) {
    if(tum==null) {
      return;
    }

    // The rotation works on a copy, so the caller's model is untouched; the Y rotation by sd runs
    // before the Z rotation by ad.
    if(ad!=0 || sd!=0) {
      tum = tum.copy();
      tum.rotateYd(sd);
      tum.rotateZd(ad);
    }

    m_jv = TUJLib.jagadd(m_jv, tum.m_jv);
    m_jn = TUJLib.jagadd(m_jn, tum.m_jn, tum.m_jv.Length);
    m_jt = TUJLib.jagadd(m_jt, tum.m_jt);
    m_jc = TUJLib.jagadd(m_jc, tum.m_jc);

    // Only the rows just appended are shifted: row counts down the added model's rows while idz
    // walks back from the last row of m_jv. Each row is walked from its end three floats at a time
    // (z, then y, then x), so row lengths must be multiples of 3.
    int row = tum.m_jv.Length - 1;
    int idz = m_jv.Length - 1;
    int idx;
    while(row>=0) {
      idx = m_jv[idz].Length - 1;
      while(idx>=0) {
	m_jv[idz][idx] += vz;
	idx--;
	m_jv[idz][idx] += vy;
	idx--;
	m_jv[idz][idx] += vx;
	idx--;
      }
      row--;
      idz--;
    }
  }
  //! tumをvx,vy,vz,ad(度)追加
  public void add(TUModel tum, float vx, float vy, float vz, float ad) {
    add(tum, vx, vy, vz, ad, 0);
  }
  //! tumをvx,vy,vzに追加
  public void add(TUModel tum, float vx, float vy, float vz) {
    add(tum, vx, vy, vz, 0);
  }
	
  //! オブジェクトをコピー
  public TUModel copy() {
    TUModel tum = new TUModel(TUJLib.jagcopy(m_jv),
	TUJLib.jagcopy(m_jn),
	TUJLib.jagcopy(m_jt),
	TUJLib.jagcopy(m_jc));

    return tum;
  }
  //! 指定したノーマルタイプの要素数
  //!	row:行数
  //!	nor:0,2:常に要素数、
  //!		正:法線有なら要素数、負:法線無しなら要素数、
  //!		それ以外は0
  public int count(int row, int nor) {
    byte nt = isNormal(row);
    // Example: a row of 12 floats is 4 vertices, giving 2 triangles when nor is 0 or 2, when nor>0
    // and the row has normals, or when nor<0 and it has none.
    if(nor==0 ||
	nor==2 ||
	nor>0&&nt!=0 || nor<0&&nt==0) {
      return m_jv[row].Length/3-2;
    }
    return 0;
  }
  //! 指定したノーマルタイプの総要素数
  //!	nor:0,2:常に要素数、
  //!		正:法線有なら要素数、負:法線無しなら要素数、
  //!		それ以外は0
  public int count(int nor) {
    if(m_jv==null) {
      return 0;
    }

    int len = 0;
    int on = m_jv.Length - 1;
    while(on>=0) {
      len += count(on, nor);
      on--;
    }

    return len;
  }
  //! 指定した行の法線ベクトルを生成
  //!	row:行数
  //!	nor:-1:フラットノーマル、それ以外:頂点ノーマル
  public void createNormal(int row, int nor) {
    // Only -1 selects face normals; any other mode goes to createNormalApex.
    if(nor==-1) {
      createNormalFace(row);
    }
    else {
      createNormalApex(row);
    }
  }
  //! 面の法線ベクトルを生成(static)
  public static Vector3D createNormalFace(float[] ia, int clm) {
    Vector3D v1=null, v2=null;

    // clm arrives as the triangle index in the strip and becomes a float offset; clm*3 is even
    // exactly when clm is even. Example: clm=1 gives offset 3, which covers vertices 1, 2 and 3.
    clm *= 3;
    if(clm%2 == 0)	// 0,2,4,...列
    {
      v1 = new Vector3D(
	  ia[clm+3]-ia[clm+0],
	  ia[clm+4]-ia[clm+1],
	  ia[clm+5]-ia[clm+2]);
      v2 = new Vector3D(
	  ia[clm+6]-ia[clm+0],
	  ia[clm+7]-ia[clm+1],
	  ia[clm+8]-ia[clm+2]);
    }
    else 		// 1,3,5,...列
    {
      // Odd triangles in a strip have reversed winding, so their edges are taken from the third
      // vertex instead of the first; this keeps every normal in the strip on the same side.
      v1 = new Vector3D(
	  ia[clm+3]-ia[clm+6],
	  ia[clm+4]-ia[clm+7],
	  ia[clm+5]-ia[clm+8]);
      v2 = new Vector3D(
	  ia[clm+0]-ia[clm+6],
	  ia[clm+1]-ia[clm+7],
	  ia[clm+2]-ia[clm+8]);
    }
    // 外積
    v1.cross(v2);
    v1.normalize();	// 規格化

    return v1;
  }
  //! 面の法線ベクトルを生成
  //!	row:データ行
  public void createNormalFace(int row) {
    // count(row, 1) is nonzero only when the row has normals. After the loop, vertex slot i holds
    // triangle i's normal, because triangle i+1 overwrites only slots i+1 and i+2.
    int len = count(row, 1);
    for(int icl=0; icl <len; icl++) {
      setCreateNormalFace(row, icl);
    }
  }
  //! 頂点の法線ベクトルを生成
  public void createNormalApex(int row) {
  }
  //! TU3DBufを生成
  //! nor:ノーマルタイプ
  public TU3DBuf createTU3DBuf(int nor) {
    TU3DBuf t3d = null;
    float[] training = null;

    // Expansion comes first because the buffer is filled from m_en and m_ec, not from m_jn and
    // m_jc.
    expand();

    //  生成
    int ielement = count(nor);
    // When no row matches nor, this returns null; getTU3DBuf then leaves its cache slot empty and
    // rebuilds on the next request.
    if(ielement==0) {
      return null;
    }

    // Normals go into the buffer only for nor 1, and only once expanded normals exist.
    byte n =
      (nor==1 && m_en!=null) ? (byte)1 : (byte)0;
    byte col =
      (m_ec!=null) ? (byte)1 : (byte)0;
    byte tex =
      (m_jt!=null) ? (byte)1 : (byte)0;
    t3d = new TU3DBuf(ielement, n, tex, col);

    //  格納
    int coords, elem;
    // Rows are filtered with the same rule as count(nor), so the number of put calls equals
    // ielement.
    for(coords=0; coords<m_jv.Length; coords++) {
      //  ノーマルタイプが一致していない行は無視
      if(isNormal(coords, nor)==0) {
	continue;
      }
      //  頂点数
      elem = count(coords, 0);

      //  法線
      training = null;
      if(n!=0) {
	training = TUJLib.JtoA(m_en, coords);
      }
      //  要素
      byte turn;
      // Triangle melement starts at vertex melement, so its offsets are melement*3 for positions
      // and normals, melement*2 for texture coordinates and melement*4 for colors; turn is 1 for
      // odd triangles.
      for(int melement=0; melement<elem; melement++) {
	//  順向き4点三角形
	if((melement&1)==1) {
	  turn = 1;
	}
	//  逆向き4点三角形
	else {
	  turn = 0;
	}
	t3d.put(m_jv[coords], melement*3,
	    training, melement*3,
	    TUJLib.JtoA(m_jt, coords), melement*2,
	    TUJLib.JtoA(m_ec, coords), melement*4,
	    turn);
      }
    }

    return t3d;
  }
  //! m_jn,m_jcを展開
  public void expand() {
    // Both steps return at once when their output already exists, so later edits to m_jv, m_jc or
    // m_jn are not reflected in m_ec and m_en.
    expandColor();
    expandNormal();
  }
  //! m_jcを展開
  public void expandColor() {
    if(m_jc==null || m_ec!=null) {
      return;
    }

		//  頂点座標の行数
    int coords = m_jv.Length;
    m_ec = new sbyte [coords][];

		//  座標指定
    for(int n=0; n<coords; n++) {
      int units = count(n, 0);
      // Four bytes per triangle; for example, a row of 5 vertices gives 3 triangles and 12 bytes.
      m_ec[n] = new sbyte [units*4];
      //  1要素あたり4値、面数分の色指定
      for(int i=0; i<units; i++) {
	setColor(n, i);
      }
    }
  }
  //! m_enを展開
  public void expandNormal() {
    if(m_jn==null || m_en!=null) {
      return;
    }

    // setNormal(int) leaves rows without normals null, and renewColorNormal skips them.
    m_en = new float[m_jv.Length][];
    //  座標指定
    for(int n=0; n<m_jv.Length; n++) {
      setNormal(n);
    }
  }
  //! TU3DBufを取得
  //! nor:ノーマルタイプ
  public TU3DBuf getTU3DBuf(int nor) {
    if(m_t3d==null) {
      m_t3d = new TU3DBuf[4];
    }
    // nor must be -1 to 2 to index the four slots; lighting is applied right after a slot is first
    // built.
    if(m_t3d[nor+1]==null) {
      m_t3d[nor+1] = createTU3DBuf(nor);
      renewColorNormal();
    }
    return m_t3d[nor+1];
  }

  //! 座標が指定したノーマルタイプと一致するか
  //!	idx:座標指定の次元
  //!	nor:ノーマルタイプ
  public byte isNormal(int idx, int nor) {
    if(nor==0 || nor==2 ||
	isNormal(idx)==(nor>0 ? 1 : 0)) {
      return 1;
    }
    return 0;
  }
  //! 座標指定の次元はスムースか(法線ベクトル有)
  //!	idx:座標指定の次元
  public byte isNormal(int idx) {
    if(m_jn==null) {
      return 0;
    }
    if(m_jn.Length<=idx) {
      return 0;
    }
    if(m_jn[idx]==null) {
      return 0;
    }
    if(m_jn[idx].Length>1) {
      return 1;
    }
    else {
      return (byte)((m_jn[idx][0]!=0) ? 1 : 0);
    }
  }
  //! 色、ノーマルで再設定
  public void renewColorNormal() {
    if(s_v3d==null) {
      return;
    }

    // Only the nor=2 buffer is relit. It holds every row's triangles in row order, which is why
    // icount keeps counting through rows without normals.
    TU3DBuf t3 = m_t3d[3];
    if(t3==null || m_en==null || m_ec==null) {
      return;
    }

    float[] rgba=null;
    Vector3D vta;
    float fcos;
    int irow, ielement, isource;
    float[] lighting = null;

    int icount = 0;
    for(irow=0; irow<m_jv.Length; irow++) {
      if(m_en.Length<=irow) {
	return;
      }
      int counts = count(irow, 0);
      rgba = m_en[irow];
      if(rgba==null) {
	//  法線情報が無い
	icount += counts;
	continue;
      }

      for(ielement=0; ielement<counts; ielement++) {
	vta = new Vector3D();
	// Each triangle's normal is read from the 3 floats of its first strip vertex and negated before
	// the dot product with the light direction.
	vta.set(-rgba[ielement*3+0], -rgba[ielement*3+1],
	    -rgba[ielement*3+2]);
	// The cosine is clamped at 0, so faces turned away from the light get ambient light only.
	fcos = (float)((vta.dot(s_v3d)<0.0)?0:vta.dot(s_v3d));

	lighting = new float[3];
	// Example: ambient 0.3, directional 0.7 and cosine 0.5 give 0.65, so a channel value of 200
	// becomes 130.
	lighting[0] = s_fAmbient+s_fDirectional*fcos;
	lighting[1] = s_fAmbient+s_fDirectional*fcos;
	lighting[2] = s_fAmbient+s_fDirectional*fcos;
	
	isource = icount;
	// Byte 3 of the triangle's color is passed unscaled first, followed by bytes 2, 1 and 0 scaled
	// by the lighting.
	t3.setColor(isource,
	    m_ec[irow][ielement*4+3],
	    (int)(lighting[0]*(float)TUJLib.toUnsigned(m_ec[irow][ielement*4+2])),
	    (int)(lighting[1]*(float)TUJLib.toUnsigned(m_ec[irow][ielement*4+1])),
	    (int)(lighting[2]*(float)TUJLib.toUnsigned(m_ec[irow][ielement*4+0])));

	icount++;
      }
    }
  }
  //! このベクトルを度だけY軸方向に回転
  public TUModel rotateYd(double ad) {
    return rotateY(ad/180*Math.PI);
  }
  //! このベクトルをradだけY軸方向に回転
  public TUModel rotateY(double ar) {
    // Rotates every vertex in the XZ plane; only m_jv changes, while m_jn and the expanded normals
    // stay as they are. Example: 90 degrees moves (1,0,0) to (0,0,1).
    float fcos = (float)Math.cos(ar);
    float fsin = (float)Math.sin(ar);
    float z;

    for(int irow=m_jv.Length-1; irow>=0; irow--) {
      for(int iclm=m_jv[irow].Length-3; iclm>=0; iclm-=3) {
	//  rotate XZ
	float fk;
	fk = m_jv[irow][iclm+0];
	z = m_jv[irow][iclm+2];
	m_jv[irow][iclm+0] = (float)((double)fk*fcos - (double)z*fsin);
	m_jv[irow][iclm+2] = (float)((double)z*fcos + (double)fk*fsin);
      }
    }

    return this;
  }
  //! このベクトルを度だけZ軸方向に回転
  public TUModel rotateZd(double ad) {
    return rotateZ(ad/180*Math.PI);
  }
  //! このベクトルをradだけZ軸方向に回転
  public TUModel rotateZ(double ar) {
    // Rotates in the XY plane, with the local z holding y. Example: 90 degrees moves (1,0,0) to
    // (0,1,0).
    float fcos = (float)Math.cos(ar);
    float fsin = (float)Math.sin(ar);
    float z;

    for(int irow=m_jv.Length-1; irow>=0; irow--) {
      for(int iclm=m_jv[irow].Length-3; iclm>=0; iclm-=3) {
	//  rotate XY
	float fk;
	fk = m_jv[irow][iclm+0];
	z = m_jv[irow][iclm+1];
	m_jv[irow][iclm+0] = (float)((double)fk*fcos - (double)z*fsin);
	m_jv[irow][iclm+1] = (float)((double)z*fcos + (double)fk*fsin);
      }
    }

    return this;
  }
  //! 色設定
  public void setColor(int row, int clm) {
    // A single color row is shared by all rows, and a single value in a row is shared by all its
    // triangles; otherwise row and clm pick the color.
    int[] ia = null;
    ia = m_jc[0];
    if(m_jc.Length>1) {
      ia = m_jc[row];
    }
    int idx = 0;
    if(ia.Length>1) {
      idx = clm;
    }

    clm *= 4;
    // The int is split into four bytes at shifts 0, 8, 16 and 24.
    m_ec[row][clm+0] = TUJLib.toSBYTE(ia[idx], 0);
    m_ec[row][clm+1] = TUJLib.toSBYTE(ia[idx], 8);
    m_ec[row][clm+2] = TUJLib.toSBYTE(ia[idx], 16);
    m_ec[row][clm+3] = TUJLib.toSBYTE(ia[idx], 24);
  }
  //! 面の法線ベクトルを設定
  public void setCreateNormalFace(int row, int clm) {
    Vector3D v=null;

    v = createNormalFace(m_jv[row], clm);

    // The face normal is written to all three vertex slots of triangle clm.
    clm *= 3;
    setNormal(row, clm+0, v);
    setNormal(row, clm+3, v);
    setNormal(row, clm+6, v);
  }
  //! 法線ベクトルを設定
  public void setNormal(int row, int idx, Vector3D v) {
    m_en[row][idx+0] = v.getX();
    m_en[row][idx+1] = v.getY();
    m_en[row][idx+2] = v.getZ();
  }
  //! 現在含まれているデータから法線を設定
  //!	row:行数
  public void setNormal(int row) {
    float[] fna = null;

    // Rows without normals return early and leave m_en[row] null; otherwise the array is sized at
    // nine floats per triangle.
    int len = count(row, 1);
    if(len==0) {
      return;
    }

    m_en[row] = new float[len*9];

    // A single normal row applies to every vertex row.
    fna = m_jn[0];
    if(m_jn.Length!=1) {
      fna = m_jn[row];
    }

    // A one-value row holds a mode for createNormal; the value is nonzero here, because isNormal
    // treats a lone 0 as no normals.
    if(fna.Length==1) {
      createNormal(row, (int)fna[0]);
      return;
    }

    for(int idx=0; idx<m_jv[row].Length/3; idx++) {
      // i is the float offset of the idx-th strip vertex.
      int i = idx*3;
      int kk = 0;
      // With more than three values, each vertex takes the normal at its own offset; otherwise the
      // first three values are copied to every vertex.
      if(fna.Length>3) {
	kk = i;
      }
      m_en[row][i+0] = fna[kk+0];
      m_en[row][i+1] = fna[kk+1];
      m_en[row][i+2] = fna[kk+2];
    }
  }

  public static void setAmbient(float intensity) {
    s_fAmbient = intensity;
  }
  public static void setDirectional(float intensity) {
    s_fDirectional = intensity;
  }
  //! グローバルベクトル設定
  public static void setVector3D(float x, float y, float z) {
    // The light vector is normalized, so its dot product with a unit normal is a cosine; for
    // example, (0,0,-2) is stored as (0,0,-1).
    if(s_v3d==null) {
      s_v3d = new Vector3D();
    }
    s_v3d.set(x, y, z);
    s_v3d.normalize();
  }

  //! z軸座標を変更
  //!	row:行数
  //!	clm:行列+1
  //! z:指定値
  public void setZ(int row, int clm, float z) {
    // clm is a vertex index, so clm=2 writes float 8 of the row.
    m_jv[row][clm*3+2] = z;
  }
} // TUModel
} // dratanix
