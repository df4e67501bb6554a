/*
 * Holds a mesh as per-face jagged arrays and flattens it into draw arrays: m_ve holds vertex
 * triples, m_tc texcoord pairs, m_no normal data and m_cl one colour per face. Constructors read
 * these from resource tables or take them directly, and create either shifts texture coordinates
 * or fills in one normal value per face. The get*Array methods loop over faces and call the add*
 * helpers. Each helper first filters a face through isIndex, which checks its normal kind via
 * isNormal and its vertex count against ty. It then appends the face whole, reordered as a quad,
 * or split into triangles with alternating winding. addTU3DBase merges in another mesh with a
 * position offset.
 */
using System;
using System.IO;
using nstu;
using JObject = nsj.Object;
using TUTexture = jp.sytelio.free.tugame.TUTexture;
internal class TU3DBase : JObject {
	public float[][] m_ve;
	public int[][] m_tc;
	public int[][] m_no;
	public int[] m_cl;
	public TUTexture m_tex;
	/// <summary>
	/// Shares the other mesh's arrays rather than copying them, so edits through either object show
	/// in both; m_tex is not taken over.
	/// </summary>
	public TU3DBase(TU3DBase t3b) {
		this.m_ve = t3b.m_ve;
		this.m_tc = t3b.m_tc;
		this.m_no = t3b.m_no;
		this.m_cl = t3b.m_cl;
		return;
	}
	
	public TU3DBase (string res, int y, int x) {
		this.create (nstu.TUJLib.readResourceFloatJag (res + "/vertex.tsv"), nstu.TUJLib.readResourceIntJag (res + "/texcoord.tsv"), nstu.TUJLib.readResourceIntJag (res + "/normal.tsv"), y, x);
	}
	
	public TU3DBase (string res, int no) {
		string name = string.Concat(res, "/vertex.tsv");
		string name2 = string.Concat(res, "/texcoord.tsv");
		string name3 = string.Concat(res, "/normal.tsv");
		// The textured path reads three tables and then the texture. Any nsj.Exception from it
		// falls back to an untextured mesh, coloured from color.tsv and given the single normal
		// value no.
		try {
			this.create (nstu.TUJLib.readResourceFloatJag (name), nstu.TUJLib.readResourceIntJag (name2), nstu.TUJLib.readResourceIntJag (name3), 0, 0);
			try {
				this.m_tex = new TUTexture ("resource:///" + res + "/texture.bmp");
			} catch (IOException e) {
				throw new nsj.IOException ();
			}
		} catch (nsj.Exception) {
			// create has already stored the texture coordinates, so they are cleared here;
			// isTexture then reports 0 and getTexCoordArray returns null for the colour-only mesh.
			this.m_tc = null;
			this.create (nstu.TUJLib.readResourceFloatJag (name), nstu.TUJLib.readResourceIntAry (string.Concat(res, "/color.tsv")), no);
		}
	}
	
	
	public TU3DBase (float[][] ve, int[][] tc, int[][] no, int y, int x) {
		this.create (ve, tc, no, y, x);
	}
	
	/// <summary>
	/// Stores the arrays as given, without the texture-coordinate shift that create applies.
	/// </summary>
	public TU3DBase (float[][] ve, int[][] tc, int[][] no) {
		this.m_ve = ve;
		this.m_tc = tc;
		this.m_no = no;
	}
	
	public TU3DBase (float[][] ve, int[] cl, int no) {
		this.create (ve, cl, no);
	}
	
	public TU3DBase (float[][] ve, int[][] tc, int[][] no, int[] cl) {
		this.m_ve = ve;
		this.m_tc = tc;
		this.m_no = no;
		this.m_cl = cl;
	}
	
	public void create (float[][] ve, int[][] tc, int[][] no, int y, int x) {
		this.m_ve = ve;
		this.m_tc = tc;
		this.m_no = no;
		// Shifts every (u, v) pair in place, so the caller's arrays change too: row {0,0,16,0}
		// with x 32 and y 8 becomes {32,8,48,8}.
		for (int i = this.m_tc.Length - 1; i >= 0; --i) {
			for (int j = this.m_tc[i].Length - 2; j >= 0; j -= 2) {

				this.m_tc[i][j]     += x;
				this.m_tc[i][j + 1] += y;
			}
		}
	}

    public void create(float[][] ve, int[] cl, int no)
    {
        this.m_ve = ve;
        this.m_cl = cl;
        this.m_no = null;
        // A zero normal value leaves m_no null. Otherwise each face gets a one-element row holding
        // the value, so three colours and no 2 give {{2},{2},{2}}.
        if (no != 0)
        {
            int n = cl.Length;
            this.m_no = new int[n][];
            for (int i = n - 1; i >= 0; i--)
            {
                this.m_no[i] = new int[1];
                this.m_no[i][0] = no;
            }
        }
    }

    /// <summary>
    /// Returns 0 without normal data; for a row of several values this is just its first value.
    /// </summary>
    public int getNormal(int idx) {
		int n;
		if (this.m_no == null) {
			n = 0;
		} else {
			n = this.m_no[idx][0];
		}
		return n;
	}
	
	/// <summary>
	/// Collects only faces that pass the -2 filter (rows longer than three values) and the
	/// vertex-count test, so the result stays null when no face passes.
	/// </summary>
	public int[][] getNormalJag (int ty) {
		int[][] jaga = null;
		int[][] n;
		if (this.m_no == null) {
			n = null;
		} else {
			jaga = null;
			for (int i = 0; i < this.m_no.Length; i++) {
				jaga = addNormalJag (jaga, i, ty);
			}
			n = jaga;
		}
		return n;
	}
	
	/// <summary>
	/// Compares whether the face's normal value is positive (1 or 0) with no: value 5 with no 1
	/// gives 1, and value 0 with no 0 gives 1.
	/// </summary>
	public byte isNormal (int idx, byte no) {
		int m;
		if (this.getNormal (idx) > 0) {
			m = 1;
		} else {
			m = 0;
		}
		return (byte)(m == no ? 1 : 0);
	}
	
	/// <summary>
	/// A byte argument selects the other overload. For rows of several values, -3 matches any, -2
	/// needs more than three values, -1 needs exactly three, and other codes never match. For
	/// single values, -3 matches any non-zero value and any other code must equal the value, so row
	/// {4} matches 4 and -3 but not -1.
	/// </summary>
	public byte isNormal (int idx, int no) {
		byte n;
		
		if (this.isNormalManual (idx) != 0) {
			if (no == -3) {
                n = 1;
            } else if (no == -2) {
				byte m;
				if (((this.m_no [idx]).Length > 3))
                {
					m = 1;
				}else{
					m = 0;
				}
				n = m;
			} else {
				if (no == -1){
					byte b;
					if ((this.m_no [idx]).Length == 3) {
						b = 1;
					} else {
						b = 0;
					}
					n = b;
				} else {
					n = 0;
				}
			}
		}else {
			if (no == -3){
				int c;
                if (this.getNormal (idx) != 0) { 
					c = 1;
				} else {
					c = 0;
				}
				n = (byte)c;
			}else { 
				if (this.getNormal (idx) == no) { 
					byte u;
					
					u = 1;
					n = u;
				} else  {
					n = 0;
				}
			}
		}
		return n;
	}
	
	public byte isNormalManual (int idx) {
		byte k;
		if ((this.m_no != null) && ((this.m_no [idx]).Length > 1)) {
			k = 1;
		} else {
			k = 0;
		}
		byte ret = k;
		return ret;
	}
	
	/// <summary>
	/// A face passes when its normal test passes and its vertex count (floats / 3) fits ty. A ty of
	/// 0 or 5 accepts any count but 2; any other ty needs exactly ty vertices. A 4-vertex face
	/// passes for ty 4 and 0 but not for 3.
	/// </summary>
	public byte isIndex (int idx, int ty, byte no) {
		byte ret;
		if (this.isNormal (idx, no) == 0) {
			ret = 0;
		} else {
			byte k;
			int n = (this.m_ve [idx]).Length / 3;
			if (ty == 0 || ty == 5)
			{
				if (n != 2) {
					k =  1;
				} else  {
					k = 0;
				}
				ret = k;
			} else  {
				if (n == ty) { 
					byte m;
					
					m = 1;
					ret = m;
				} else {
					ret = 0;
				}
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Same as the byte overload except for the normal test it calls.
	/// </summary>
	public byte isIndex (int idx, int ty, int no) {
		byte ret;
		if (this.isNormal (idx, no) == 0) {
			ret = 0;
		} else {
			byte k;
			int n = (this.m_ve [idx]).Length / 3;
			if (ty == 0 || ty == 5) {
				if (n != 2) {
					k = 1;
				} else {
					k = 0;
				}
				ret = k;
			} else  {
				if (n == ty) { 
					byte m;
					
					m = 1;
					ret = m;
				} else {
					ret = 0;
				}
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Triangle clm covers vertices clm..clm+2, with three values each. Odd triangles are appended
	/// in reverse vertex order so all triangles keep one winding: five vertices give (0,1,2),
	/// (3,2,1), (2,3,4).
	/// </summary>
	public int[] addTriangleNormal (int[] a, int idx, int clm) {
		int[] ret;
		if (clm % 2 == 0) {
			int[] n = this.m_no [idx];
			int m = clm * 3;
			ret = TUJLib.arrayadd (a, n, m, 9);
		} else { 
			int[] d = this.m_no [idx];
			int c = clm * 3 + 6;
			a = TUJLib.arrayadd (a, d, c, 3);
			int[] d2 = this.m_no [idx];
			int c2 = clm * 3 + 3;
			a = TUJLib.arrayadd (a, d2, c2, 3);
			int[] d3 = this.m_no [idx];
			int c3 = clm * 3;
			ret = TUJLib.arrayadd (a, d3, c3, 3);
		}
		return ret;
	}
	
	/// <summary>
	/// Same split as addTriangleNormal, with two values per vertex.
	/// </summary>
	public int[] addTriangleTexCoord (int[] a, int idx, int clm) {
		int[] ret;
		if (clm % 2 == 0) {
			int[] n = this.m_tc [idx];
			int m = clm * 2;
			ret = TUJLib.arrayadd (a, n, m, 6);
		} else {
			int[] d = this.m_tc [idx];
			int c = clm * 2 + 4;
			a = TUJLib.arrayadd (a, d, c, 2);
			int[] d2 = this.m_tc [idx];
			int c2 = clm * 2 + 2;
			a = TUJLib.arrayadd (a, d2, c2, 2);
			int[] d3 = this.m_tc [idx];
			int c3 = clm * 2;
			ret = TUJLib.arrayadd (a, d3, c3, 2);
		}
		return ret;
	}
	
	public int[] addColorArray (int[] a, int idx, int ty, byte no) {
		int[] ret;
		if (this.isIndex (idx, ty, no) == 0) {
			ret = a;
		} else {
			ret = this.addColorArray (a, idx, ty);
		}
		return ret;
	}
	public int[] addColorArray (int[] a, int idx, int ty, int no) {
		int[] ret;
		if (this.isIndex (idx, ty, no) == 0) {
			ret = a;
		} else {
			ret = this.addColorArray (a, idx, ty);
		}
		return ret;
	}
	/// <summary>
	/// ty 0 repeats the face colour once per triangle so colours line up with the split vertices; a
	/// 5-vertex face adds it 3 times. Any other ty adds it once per face.
	/// </summary>
	public int[] addColorArray (int[] a, int idx, int ty) {
		int[] ret;
		if (ty == 0) {
			for (int i = 0; i < this.getTriangleNum (idx); i++) {
				a = TUJLib.aht (a, this.m_cl [idx]);
			}
			ret = a;
		} else {
			ret = TUJLib.aht (a, this.m_cl [idx]);
		}
		return ret;
	}
	
	
	public int[][] addNormalJag (int[][] a, int idx, int ty) {
		int[] jaga = null;
		int[][] ret;
		if (this.isIndex (idx, ty, -2) == 0) {
			ret = a;
		} else {
			// Reorders a quad's four normals to corners 0, 1, 3, 2, matching the quad reordering
			// in addVertexArrayf and addTexCoordArray.
			if (ty == 4 && this.m_no [idx].Length > 1) {
				jaga = TUJLib.arrayadd (jaga, this.m_no [idx], 0, 6);
				jaga = TUJLib.arrayadd (jaga, this.m_no [idx], 9, 3);
				jaga = TUJLib.arrayadd (jaga, this.m_no [idx], 6, 3);
				ret = nstu.TUJLib.jagadd_array (a, jaga);
			} else {
				ret = nstu.TUJLib.jagadd_array (a, this.m_no [idx]);
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Filters with isIndex. Then ty 0 splits the face into triangles, and ty 4 takes pairs 0-3,
	/// 6-7, 4-5 (corners 0, 1, 3, 2). Any other ty appends the face's pairs unchanged.
	/// </summary>
	public int[] addTexCoordArray (int[] a, int idx, int ty, int no) {
		int[] ret;
		if (this.isIndex (idx, ty, no) == 0) {
			ret = a;
		} else {
			if (ty == 0) {
				for (int i = 0; i < this.getTriangleNum (idx); i++) {
					a = this.addTriangleTexCoord (a, idx, i);
				}
				ret = a;
			} else {
				if (ty == 2 || ty == 3) {
					ret = TUJLib.arrayadd (a, this.m_tc [idx]);
				} else {
					if (ty == 4) {
						a = TUJLib.arrayadd (a, this.m_tc [idx], 0, 4);
						a = TUJLib.arrayadd (a, this.m_tc [idx], 6, 2);
						ret = TUJLib.arrayadd (a, this.m_tc [idx], 4, 2);
					} else {
						ret = TUJLib.arrayadd (a, this.m_tc [idx]);
					}
				}
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Vertex count minus two: 4 vertices give 2 triangles, and fewer than 3 leave the triangle
	/// loops with nothing to do.
	/// </summary>
	public int getTriangleNum (int idx) {
		int ret = (this.m_ve [idx]).Length / 3 - 2;
		return ret;
	}
	
	public float[] addTriangleVertexf (float[] a, int idx, int clm) {
		float[] ret;
		if (clm % 2 == 0) {
			ret = TUJLib.arrayadd (a, this.m_ve [idx], clm * 3, 9);
		} else {
			a = TUJLib.arrayadd (a, this.m_ve [idx], clm * 3 + 6, 3);
			a = TUJLib.arrayadd (a, this.m_ve [idx], clm * 3 + 3, 3);
			ret = TUJLib.arrayadd (a, this.m_ve [idx], clm * 3, 3);
		}
		return ret;
	}
	
	public int[] addTriangleVertexi (int[] a, int idx, int clm) {
		int[] ret;
		if (clm % 2 == 0) {
			ret = TUJLib.arrayadd (a, this.m_ve [idx], clm * 3, 9);
		} else {
			a = TUJLib.arrayadd (a, this.m_ve [idx], clm * 3 + 6, 3);
			a = TUJLib.arrayadd (a, this.m_ve [idx], clm * 3 + 3, 3);
			ret = TUJLib.arrayadd (a, this.m_ve [idx], clm * 3, 3);
		}
		return ret;
	}
	
	/// <summary>
	/// Filters the face with isIndex, then splits it into triangles for ty 0. For ty 4 it swaps the
	/// last two corners, taking values 0-5, 9-11, 6-8 for corners 0, 1, 3, 2; for any other ty it
	/// appends the face unchanged.
	/// </summary>
	public float[] addVertexArrayf (float[] a, int idx, int ty, int no) {
		float[] ret;
		if (this.isIndex (idx, ty, no) == 0) {
			ret = a;
		} else {
			if (ty == 0) {
				for (int i = 0; i < this.getTriangleNum (idx); i++) {
					a = this.addTriangleVertexf (a, idx, i);
				}
				ret = a;
			} else {
				if (ty == 2 || ty == 3) {
					ret = TUJLib.arrayadd (a, this.m_ve [idx]);
				} else {
					if (ty == 4) {
						a = TUJLib.arrayadd (a, this.m_ve [idx], 0, 6);
						a = TUJLib.arrayadd (a, this.m_ve [idx], 9, 3);
						ret = TUJLib.arrayadd (a, this.m_ve [idx], 6, 3);
					} else {
						ret = TUJLib.arrayadd (a, this.m_ve [idx]);
					}
				}
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Same layout as addVertexArrayf, built into an int array.
	/// </summary>
	public int[] addVertexArrayi (int[] a, int idx, int ty, int no) {
		int[] ret;
		if (this.isIndex (idx, ty, no) == 0) {
			ret = a;
		} else {
			if (ty == 0) {
				for (int i = 0; i < this.getTriangleNum (idx); i++) {
					a = this.addTriangleVertexi (a, idx, i);
				}
				ret = a;
			} else {
				if (ty == 2 || ty == 3) {
					ret = TUJLib.arrayadd (a, this.m_ve [idx]);
				} else {
					if (ty == 4) {
						a = TUJLib.arrayadd (a, this.m_ve [idx], 0, 6);
						a = TUJLib.arrayadd (a, this.m_ve [idx], 9, 3);
						ret = TUJLib.arrayadd (a, this.m_ve [idx], 6, 3);
					} else {
						ret = TUJLib.arrayadd (a, this.m_ve [idx]);
					}
				}
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Returns null without colours; otherwise it gathers the colours of faces that pass isIndex,
	/// and stays null if none do.
	/// </summary>
	public int[] getColorArray (int ty, byte no) {
		int[] jaga = null;
		int[] ret;
		if (this.m_cl == null) {
			ret = null;
		} else {
			jaga = null;
			for (int i = 0; i < this.m_cl.Length; i++) {
				jaga = this.addColorArray (jaga, i, ty, no);
			}
			ret = jaga;
		}
		return ret;
	}
	public int[] getColorArray (int ty, int no) {
		int[] jaga = null;
		int[] ret;
		if (this.m_cl == null) {
			ret = null;
		} else {
			jaga = null;
			for (int i = 0; i < this.m_cl.Length; i++) {
				jaga = this.addColorArray (jaga, i, ty, no);
			}
			ret = jaga;
		}
		return ret;
	}
	
	/// <summary>
	/// Loops over m_ve's face count, so m_tc needs a row for every face.
	/// </summary>
	public int[] getTexCoordArray (int ty, int no) {
		int[] jaga = null;
		int[] ret;
		if (this.m_tc == null) {
			ret = null;
		} else {
			jaga = null;
			for (int i = 0; i < this.m_ve.Length; i++) {
				jaga = this.addTexCoordArray (jaga, i, ty, no);
			}
			ret = jaga;
		}
		return ret;
	}
	
	/// <summary>
	/// m_ve must be set; faces filtered out by isIndex are skipped, and the result is null if none
	/// pass.
	/// </summary>
	public float[] getVertexArrayf (int ty, int no) {
		float[] jaga = null;
		jaga = null;
		for (int i = 0; i < this.m_ve.Length; i++) {
			jaga = this.addVertexArrayf (jaga, i, ty, no);
		}
		float[] ret = jaga;
		return ret;
	}
	
	public int[] getVertexArrayi (int ty, int no) {
		int[] jaga = null;
		jaga = null;
		for (int i = 0; i < this.m_ve.Length; i++) {
			jaga = this.addVertexArrayi (jaga, i, ty, no);
		}
		int[] ret = jaga;
		return ret;
	}
	
	public byte isTexture () {
		byte k;
		if (this.m_tc != null) {
			k = 1;
		} else {
			k = 0;
		}
		byte ret = k;
		return ret;
	}
	
	/// <summary>
	/// Only the vertices are copied and offset; t3's texture, normal and colour rows are joined as
	/// they are, and m_tex stays this mesh's own.
	/// </summary>
	public void addTU3DBase (TU3DBase t3, int z, int y, int x) {
		this.m_ve = TUJLib.jagadd (this.m_ve, this.addVertexf (t3.m_ve, z, y, x));
		this.m_tc = TUJLib.jagadd (this.m_tc, t3.m_tc);
		this.m_no = TUJLib.jagadd (this.m_no, t3.m_no);
		this.m_cl = TUJLib.arrayadd (this.m_cl, t3.m_cl);
	}
	
	/// <summary>
	/// Note the z, y, x parameter order: vertex (1,2,3) with x 10, y 0 and z -1 becomes (11,2,2). A
	/// null source gives null, and src itself is left unchanged.
	/// </summary>
	public float[][] addVertexf (float[][] src, int z, int y, int x) { 
		float[][] dest = null;
		float[][] result;
		int i;
		int j;
		int l;
		int k;
		if (src == null) {
			result = null;
		} else {
			k = src.Length;
			dest = new float[k][];
			for (i = k - 1; i >= 0; i--) {
				l = src[i].Length;
				dest[i] = new float[l];
				for (j = l - 3; j >= 0; j -= 3) {
					dest[i][j] = (src[i][j] + x);
					dest[i][j + 1] = (src[i][j + 1] + y);
					dest[i][j + 2] = (src[i][j + 2] + z);
				}
			}
			result = dest;
		}
		return result;
	}
	
	/// <summary>
	/// Overwrites every face colour in place, so m_cl must be non-null; an array shared through the
	/// copy constructor changes for both objects.
	/// </summary>
	public void setColor (int cl) {
		for (int i = this.m_cl.Length - 1; i >= 0; i--) {
			this.m_cl[i] = cl;
		}
	}
}
