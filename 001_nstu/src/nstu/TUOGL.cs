/*
 * Static OpenGL helper layer over the nsj.GL11 instance in m_gl, plus direct native GL calls
 * through Module1. It draws lines, rectangles and vertex arrays with one colour, per-vertex
 * colours, normals or a texture. It also handles blending, lighting, display lists and texture
 * names. Vertex, colour and index data go into direct buffers cached per slot in s_bba, s_fba and
 * s_sba. A later request for the same slot reuses and overwrites that buffer, so a buffer is only
 * valid until the next call that uses its slot. Colours arrive packed as ints and are split into
 * 0..1 floats or RGBA bytes before reaching GL.
 */
using System;
namespace nstu
{
	public partial class TUOGL : nsj.Object
	{
		/// <summary>
		/// Every m_gl call below needs this set first.
		/// </summary>
		public static nsj.GL11 m_gl;
		public static int s_iMaterial;
		public static void  drawLine(int x1, int y1, int z, int x2, int y2, int clr)
		{
			float[] vp = null;
			// Mode 1 is GL_LINES; the colour is swapped to 0xBBGGRR by toGLColor before reaching
			// _glColor3f.
			_glColor3f(toGLColor(clr));
			vp = new float[]{x1, y1, z, x2, y2, z};
			// Six floats form two 3D vertices that share z.
			drawArrays(1, vp, null, null, null);
		}
		public static void  drawLine(float x1, float y1, float x2, float y2, int argb, float ps)
		{
			nsj.FloatBuffer vp = null;
			// Sets the point size from ps before drawing the line.
			m_gl.glPointSize(ps);
			// Shared float slot 0 is filled with two 2D vertices, then rewound so GL reads from
			// the start.
			vp = getFloatBuffer(0, 4);
			vp.put(x1);
			vp.put(y1);
			vp.put(x2);
			vp.put(y2);
			vp.position(0);
			drawArrays(1, 0, 2, 2, nsj.GL.GL_FLOAT, 0, vp, argb);
		}
		/// <summary>
		/// Cached byte-buffer slots; the array length fixes how many slot indices are valid.
		/// </summary>
		public static nsj.ByteBuffer[] s_bba = new nsj.ByteBuffer[1];
		/// <summary>
		/// Expands each packed colour into n RGBA byte quads, one per vertex of a primitive, giving
		/// a.Length*4*n bytes. Alpha comes from the top byte when alpha is nonzero and is 255
		/// otherwise. For example 0x80112233 with n 3 and alpha 0 gives 11 22 33 FF three times.
		/// </summary>
		public static nsj.ByteBuffer getByteBuffer(int idx, int[] a, int n, byte alpha)
		{
			nsj.ByteBuffer bb = null;
			int l;
			int size;
			int j, i, k;
			if (a == null)
				return null;
			size = a.Length;
			bb = getByteBuffer(idx, size * 4 * n);
			for (j = 0; size-- > 0; j++)
			{
				l = a[j];
				for (i = 0; i < n; )
				{
					bb.put((sbyte) (l >> 16));
					bb.put((sbyte) (l >> 8));
					bb.put((sbyte) (l));
					i++;
					if (alpha != 0)
					{
						bb.put((sbyte) (l >> 24));
					}
					else
					{
						bb.put((sbyte) (-1));
					}
				}
			}
			bb.position(0);
			return bb;
		}


		/// <summary>
		/// Reuses slot i when it is big enough, trimming the limit to size and rewinding; otherwise
		/// it replaces the slot with a new direct buffer of exactly size bytes.
		/// </summary>
		public static nsj.ByteBuffer getByteBuffer(int i, int size)
		{
			if (s_bba[i] == null || s_bba[i].capacity() < size)
			{
				s_bba[i] = nsj.ByteBuffer.allocateDirect(size);
			}
			else
			{
				s_bba[i].limit(size);
				s_bba[i].position(0);
			}
			return s_bba[i];
		}

		public static nsj.FloatBuffer[] s_fba = new nsj.FloatBuffer[1];


		/// <summary>
		/// Same reuse rule as the byte slots, but sizes are counted in floats; new buffers take
		/// size*4 bytes in native order, because GL reads the raw memory.
		/// </summary>
		public static nsj.FloatBuffer getFloatBuffer(int i, int size)
		{
			nsj.ByteBuffer bb = null;
			if (s_fba[i] == null || s_fba[i].capacity() < size)
			{
				bb = nsj.ByteBuffer.allocateDirect(size * 4);
				bb.order(nsj.ByteOrder.nativeOrder());
				s_fba[i] = bb.asFloatBuffer();
			}
			else
			{
				s_fba[i].limit(size);
				s_fba[i].position(0);
			}
			return s_fba[i];
		}

		/// <summary>
		/// Two short-buffer slots for vertex index data.
		/// </summary>
		public static nsj.ShortBuffer[] s_sba = new nsj.ShortBuffer[2];


		public static nsj.ShortBuffer getShortBuffer(int idx, int[] a)
		{
			nsj.ShortBuffer bb = null;
			int size;
			int i;
			if (a == null)
				return null;
			size = a.Length;
			bb = getShortBuffer(idx, size);
			bb.limit(a.Length);
			bb.position(0);
			for (i = 0; size-- > 0; i++)
			{
				// The cast keeps only the low 16 bits, so 40000 would become -25536.
				bb.put((short) a[i]);
			}
			bb.position(0);
			return bb;
		}

		public static nsj.ShortBuffer getShortBuffer(int i, int size)
		{
			if (s_sba[i] == null || s_sba[i].capacity() < size)
			{
				s_sba[i] = TUJLib.getShortBuffer(size);
			}
			else
			{
				s_sba[i].limit(size);
				s_sba[i].position(0);
			}
			return s_sba[i];
		}
		
		/// <summary>
		/// Mode 7 is GL_QUADS; the four corners run (x,y), (x,y+h), (x+w,y+h), (x+w,y), all at
		/// depth z.
		/// </summary>
		public static void  fillRect(int x, int y, int z, int width, int height, int clr)
		{
			float[] vp = null;
			_glColor3f(toGLColor(clr));
			vp = new float[]{x, y, z, x, y + height, z, x + width, y + height, z, x + width, y, z};
			drawArrays(7, vp, null, null, null);
		}
		public static void  fillRect(float x, float y, float width, float height, int argb)
		{
			float[] vp = null;
			nsj.FloatBuffer fb = null;
			// The corners are ordered for GL_TRIANGLE_STRIP (mode 5): left-top, left-bottom,
			// right-top, right-bottom make two triangles that cover the rectangle.
			vp = new float[]{x, y + height, x, y, x + width, y + height, x + width, y};
			fb = TUJLib.getFloatBuffer(vp);
			drawArrays(5, 0, 4, 2, nsj.GL.GL_FLOAT, 0, fb, argb);
		}
		/// <summary>
		/// Draws textured geometry: it binds tid with linear filtering, points GL at vertices and
		/// texture coordinates, and draws. Only the texture-coordinate array and texturing are
		/// switched off afterwards, so the vertex array stays enabled.
		/// </summary>
		public static void  drawArrays(int mode, int first, int count, int vs, float[] vp, int ts, float[] tp, uint tid)
		{
			m_gl.glBindTexture(nsj.GL.GL_TEXTURE_2D, (int) tid);
			m_gl.glEnable(nsj.GL.GL_TEXTURE_2D);
			m_gl.glTexParameterf(nsj.GL.GL_TEXTURE_2D, nsj.GL.GL_TEXTURE_MIN_FILTER, nsj.GL.GL_LINEAR);
			m_gl.glTexParameterf(nsj.GL.GL_TEXTURE_2D, nsj.GL.GL_TEXTURE_MAG_FILTER, nsj.GL.GL_LINEAR);
			m_gl.glVertexPointer(vs, nsj.GL.GL_FLOAT, 0, vp);
			m_gl.glEnableClientState(nsj.GL.GL_VERTEX_ARRAY);
			m_gl.glTexCoordPointer(ts, nsj.GL.GL_FLOAT, 0, tp);
			m_gl.glEnableClientState(nsj.GL.GL_TEXTURE_COORD_ARRAY);
			m_gl.glDrawArrays(mode, first, count);
			m_gl.glDisableClientState(nsj.GL.GL_TEXTURE_COORD_ARRAY);
			m_gl.glDisable(nsj.GL.GL_TEXTURE_2D);
		}
		/// <summary>
		/// FloatBuffer twin of the array overload above, with the same state left behind.
		/// </summary>
		public static void  drawArrays(int mode, int first, int count, int vs, nsj.FloatBuffer vp, int ts, nsj.FloatBuffer tp, int tid)
		{
			m_gl.glBindTexture(nsj.GL.GL_TEXTURE_2D, tid);
			m_gl.glEnable(nsj.GL.GL_TEXTURE_2D);
			m_gl.glTexParameterf(nsj.GL.GL_TEXTURE_2D, nsj.GL.GL_TEXTURE_MIN_FILTER, nsj.GL.GL_LINEAR);
			m_gl.glTexParameterf(nsj.GL.GL_TEXTURE_2D, nsj.GL.GL_TEXTURE_MAG_FILTER, nsj.GL.GL_LINEAR);
			m_gl.glVertexPointer(vs, nsj.GL.GL_FLOAT, 0, vp);
			m_gl.glEnableClientState(nsj.GL.GL_VERTEX_ARRAY);
			m_gl.glTexCoordPointer(ts, nsj.GL.GL_FLOAT, 0, tp);
			m_gl.glEnableClientState(nsj.GL.GL_TEXTURE_COORD_ARRAY);
			m_gl.glDrawArrays(mode, first, count);
			m_gl.glDisableClientState(nsj.GL.GL_TEXTURE_COORD_ARRAY);
			m_gl.glDisable(nsj.GL.GL_TEXTURE_2D);
		}
		/// <summary>
		/// Untextured draw that leaves the vertex array enabled and the colour unchanged.
		/// </summary>
		public static void  drawArrays(int mode, int first, int count, int vs, nsj.FloatBuffer vp)
		{
			m_gl.glVertexPointer(vs, nsj.GL.GL_FLOAT, 0, vp);
			m_gl.glEnableClientState(nsj.GL.GL_VERTEX_ARRAY);
			m_gl.glDrawArrays(mode, first, count);
		}
		public static void  drawArrays(int mode, int first, int count, int vs, float[] vp)
		{
			m_gl.glVertexPointer(vs, nsj.GL.GL_FLOAT, 0, vp);
			m_gl.glEnableClientState(nsj.GL.GL_VERTEX_ARRAY);
			m_gl.glDrawArrays(mode, first, count);
		}
		/// <summary>
		/// Sets the colour from argb and switches the vertex array off again after drawing, so the
		/// GL state ends as it started.
		/// </summary>
		public static void  drawArrays(int mode, int first, int count, int size, int type, int stride, nsj.Buffer buf, int argb)
		{
			setColorARGB(argb);
			m_gl.glEnableClientState(nsj.GL.GL_VERTEX_ARRAY);
			m_gl.glVertexPointer(size, type, stride, buf);
			m_gl.glDrawArrays(mode, first, count);
			m_gl.glDisableClientState(nsj.GL.GL_VERTEX_ARRAY);
		}
		public static void  clear()
		{
			m_gl.glClear(nsj.GL.GL_COLOR_BUFFER_BIT | nsj.GL.GL_DEPTH_BUFFER_BIT);
		}
		public static void  _glPixelTransferi(int val)
		{
			// Sets GL_MAP_COLOR from val; when it is on, GL passes colour-index pixels through the
			// pixel maps as they are uploaded.
			global::Module1.glPixelTransferi((uint) global::Module1.GL_MAP_COLOR, val);
		}
		/// <summary>
		/// Clears colour and depth, then resets the current matrix.
		/// </summary>
		public static void  ClearLoadIdentity()
		{
			m_gl.glClear(nsj.GL.GL_COLOR_BUFFER_BIT | nsj.GL.GL_DEPTH_BUFFER_BIT);
			m_gl.glLoadIdentity();
		}
		/// <summary>
		/// Reads RGB triplet i from ca (entries 3i..3i+2), scales each to 0..255 with truncation
		/// and packs them as 0xRRGGBB. For example 1.0, 0.5, 0 gives 255, 127, 0, which is
		/// 0xFF7F00.
		/// </summary>
		public static void  m_glMaterialfv(float[] ca, int i)
		{
			int r, g, b;
			i = i * 3;
			r = (int) (ca[i] * 255.0);
			i = i + 1;
			g = (int) (ca[i] * 255.0);
			i = i + 1;
			b = (int) (ca[i] * 255.0);
			m_glMaterialfv(r << 16 | g << 8 | b);
		}
		public static void  drawArraysVC(int mode, int first, int count, int vs, float[] vp, int cs, sbyte[] cp)
		{
			m_gl.glVertexPointer(vs, nsj.GL.GL_FLOAT, 0, vp);
			m_gl.glEnableClientState(nsj.GL.GL_VERTEX_ARRAY);
			m_gl.glDrawArrays(mode, first, count);
		}
		/// <summary>
		/// Draws with one colour; va holds 3 shorts per vertex, so the vertex count is limit/3. The
		/// normal array is switched on and off only when na is given.
		/// </summary>
		public static void  drawArraysCF(int mode, nsj.ShortBuffer va, nsj.FloatBuffer na, int rgb)
		{
			setColorRGB(rgb);
			m_gl.glEnableClientState(nsj.GL.GL_VERTEX_ARRAY);
			m_gl.glVertexPointer(3, nsj.GL.GL_SHORT, 0, va);
			if (na != null)
			{
				m_gl.glEnableClientState(nsj.GL.GL_NORMAL_ARRAY);
				m_gl.glNormalPointer(nsj.GL.GL_FLOAT, 0, na);
			}
			m_gl.glDrawArrays(mode, 0, (va.limit() / 3));
			m_gl.glDisableClientState(nsj.GL.GL_VERTEX_ARRAY);
			if (na != null)
			{
				m_gl.glDisableClientState(nsj.GL.GL_NORMAL_ARRAY);
			}
		}
		public static void  drawArraysCF(int mode, int[] va, float[] na, int rgb)
		{
			drawArraysCF(mode, getShortBuffer(0, va), TUJLib.getFloatBuffer(na), rgb);
		}
		/// <summary>
		/// Per-vertex colour path with 4 unsigned bytes per vertex; it does nothing when ca is
		/// null.
		/// </summary>
		public static void  drawArraysCF(int mode, nsj.ShortBuffer va, nsj.FloatBuffer na, int[] ta, nsj.ByteBuffer ca)
		{
			if (ca == null)
				return ;
			m_gl.glEnableClientState(nsj.GL.GL_VERTEX_ARRAY);
			m_gl.glVertexPointer(3, nsj.GL.GL_SHORT, 0, va);
			m_gl.glEnableClientState(nsj.GL.GL_COLOR_ARRAY);
			m_gl.glColorPointer(4, nsj.GL.GL_UNSIGNED_BYTE, 0, ca);
			if (na != null)
			{
				m_gl.glEnableClientState(nsj.GL.GL_NORMAL_ARRAY);
				m_gl.glNormalPointer(nsj.GL.GL_FLOAT, 0, na);
			}
			m_gl.glDrawArrays(mode, 0, (va.limit() / 3));
			m_gl.glDisableClientState(nsj.GL.GL_VERTEX_ARRAY);
			m_gl.glDisableClientState(nsj.GL.GL_COLOR_ARRAY);
			if (na != null)
			{
				m_gl.glDisableClientState(nsj.GL.GL_NORMAL_ARRAY);
			}
		}
		/// <summary>
		/// A single colour takes the uniform-colour path. Otherwise each ca entry colours one
		/// primitive: with GL_TRIANGLES, 2 colours expand to 6 opaque RGBA quads (24 bytes),
		/// matching 6 vertices.
		/// </summary>
		public static void  drawArraysCF(int mode, int[] va, float[] na, int[] ta, int[] ca)
		{
			if (ca == null)
				return ;
			if (ca.Length == 1)
			{
				drawArraysCF(mode, va, na, ca[0]);
				return ;
			}
			drawArraysCF(mode, getShortBuffer(0, va), TUJLib.getFloatBuffer(na), ta, getByteBuffer(0, ca, getType(mode), (byte) ((0))));
		}
		/// <summary>
		/// Vertices per primitive for getByteBuffer: 4 for quads, 3 for triangles, and 2 for every
		/// other mode.
		/// </summary>
		public static int getType(int mode)
		{
			switch (mode)
			{
				
				case nsj.GL.GL_QUADS: 
					return 4;
				
				case nsj.GL.GL_TRIANGLES: 
					return 3;
				
				default: 
					return 2;
				
			}
		}
		/// <summary>
		/// Nonzero turns on standard alpha blending and stops depth writes, so translucent surfaces
		/// don't hide what is drawn after them; zero restores depth writes and turns blending off.
		/// </summary>
		public static void  setBlend(byte val)
		{
			if (val != 0)
			{
				global::Module1.glEnable((uint) global::Module1.GL_BLEND);
				global::Module1.glDepthMask(0);
				global::Module1.glBlendFunc((uint) global::Module1.GL_SRC_ALPHA, (uint) global::Module1.GL_ONE_MINUS_SRC_ALPHA);
			}
			else
			{
				global::Module1.glDepthMask(1);
				global::Module1.glDisable((uint) global::Module1.GL_BLEND);
			}
		}
		/// <summary>
		/// Scales each channel to 0..1: 0xFF8000 with a 255 gives 1.0, about 0.502, 0 and 1.0.
		/// </summary>
		public static void  setColorRGB(int rgb, int a)
		{
			m_gl.glColor4f((rgb >> 16 & 0xff) / 255.0f, (rgb >> 8 & 0xff) / 255.0f, (rgb & 0xff) / 255.0f, a / 255.0f);
		}
		public static void  setColorRGB(int rgb)
		{
			setColorRGB(rgb, 255);
		}
		public static void  setColorARGB(int argb)
		{
			// The top byte is taken as sbyte and passed through TUJLib.toUnsigned before it
			// becomes alpha.
			sbyte a = (sbyte) (argb >> 24);
			setColorRGB(argb & 0xFFFFFF, TUJLib.toUnsigned(a));
		}
		public static void  setLighting(byte val)
		{
			if (val != 0)
			{
				global::Module1.glEnable((uint) global::Module1.GL_LIGHTING);
			}
			else
			{
				global::Module1.glDisable((uint) global::Module1.GL_LIGHTING);
			}
		}
		public static void  setLightAmbient(nsj.FloatBuffer @params)
		{
			m_gl.glLightfv(nsj.GL.GL_LIGHT0, nsj.GL.GL_AMBIENT, @params);
		}
		/// <summary>
		/// Sets the position of GL_LIGHT0 before its diffuse colour; GL transforms the position by
		/// the modelview matrix current at the time of the call.
		/// </summary>
		public static void  setLightDirectional(nsj.FloatBuffer dif, nsj.FloatBuffer pos)
		{
			m_gl.glLightfv(nsj.GL.GL_LIGHT0, nsj.GL.GL_POSITION, pos);
			m_gl.glLightfv(nsj.GL.GL_LIGHT0, nsj.GL.GL_DIFFUSE, dif);
		}
		public static int _glGenLists(int n)
		{
			int i = (int) global::Module1.glGenLists(n);
			return i;
		}
		public static void  _glNewList(int n)
		{
			// The list is compiled and also executed while it is recorded.
			global::Module1.glNewList((uint) n, (uint) global::Module1.GL_COMPILE_AND_EXECUTE);
		}
		public static void  _glCallList(int n)
		{
			global::Module1.glCallList((uint) n);
		}
		public static void  _glDeleteLists(int n)
		{
			global::Module1.glDeleteLists((uint) n, 1);
		}
		public static void  _glEndList()
		{
			global::Module1.glEndList();
		}
		/// <summary>
		/// Reserves one display list and starts recording into it; the caller must finish with
		/// _glEndList.
		/// </summary>
		public static int s_glGenNew()
		{
			int i = _glGenLists(1);
			_glNewList(i);
			return i;
		}
		public static void  _glDeleteTexture(int id)
		{
			uint[] na = null;
			// Name 0 is GL's default texture, so it is skipped.
			if (id == 0)
				return ;
			na = new uint[]{(uint) id};
			m_gl.glDeleteTextures(1, na, 0);
		}
		public static int _glGenTexture()
		{
			uint[] na = null;
			na = new uint[1];
			m_gl.glGenTextures(1, na, 0);
			return (int) na[0];
		}
		public static int _glGenBindTexture()
		{
			int i = _glGenTexture();
			// Binding makes the new name current, so a following upload such as
			// TextureData._TexImage2D fills it.
			m_gl.glBindTexture(nsj.GL.GL_TEXTURE_2D, i);
			return i;
		}
		public static void  s_gluLookAt(float px, float py, float pz, float lx, float ly, float lz, float ux, float uy, float uz)
		{
			global::Module1.gluLookAt(px, py, pz, lx, ly, lz, ux, uy, uz);
		}
		public static int toGLColor(int c)
		{
			int r, g, b;
			// Swaps red and blue: 0x112233 gives r 0x11, g 0x22, b 0x33, and returns 0x332211.
			r = c >> 16;
			g = c >> 8 & 0xFF;
			b = c & 0xFF;
			return (b << 16 | g << 8 | r);
		}
		/// <summary>
		/// Takes a packed ARGB int despite the float-style name and routes it to setColorARGB.
		/// </summary>
		public static void  _glColor4f(int argb)
		{
			setColorARGB(argb);
		}
	}
}
