/*
 * Describes one batch of lines, triangles, quads or point sprites as int arrays sized by the
 * constructor from the type and param flag bits, and derives float, byte and short forms for
 * drawing. The derived forms are cached; the plain int getters clear the matching caches so the
 * next derived request rebuilds from the ints. Texture coordinates work the other way:
 * getTextureCoordArray marks them for conversion and getTexCoordArray_f converts them once, using
 * the sizes copied by setTexture.
 */
using System;
using nsj;
using nstu;
namespace dratanix
{
	public class Primitive : DrawableObject3D
	{
		public static int PRIMITIVE_LINES;
		public static int PRIMITIVE_TRIANGLES;
		public static int PRIMITIVE_QUADS;
		public static int PRIMITIVE_POINT_SPRITES;
		public static int TEXTURE_COLORKEY;
		public static int COLOR_NONE;
		public static int COLOR_PER_PRIMITIVE;
		public static int COLOR_PER_FACE;
		public static int NORMAL_NONE;
		public static int NORMAL_PER_FACE;
		public static int NORMAL_PER_VERTEX;
		public static int TEXTURE_COORD_NONE;
		public static int TEXTURE_COORD_PER_VERTEX;
		public static int _MAX;
		public int m_iPrimitiveType;
		public int m_iPrimitiveParam;

		static Primitive()
		{
			_MAX = 255;
			TEXTURE_COORD_PER_VERTEX = 12288;
			TEXTURE_COORD_NONE = 0;
			NORMAL_PER_VERTEX = 768;
			NORMAL_PER_FACE = 512;
			NORMAL_NONE = 0;
			COLOR_PER_FACE = 2048;
			COLOR_PER_PRIMITIVE = 1024;
			COLOR_NONE = 0;
			TEXTURE_COLORKEY = 16;
			PRIMITIVE_POINT_SPRITES = 5;
			PRIMITIVE_QUADS = 4;
			PRIMITIVE_TRIANGLES = 3;
			PRIMITIVE_LINES = 2;
		}
		public Primitive(int type, int param, int n)
		{
			m_iPrimitiveType = type;
			m_iPrimitiveParam = param;
			m_iCnt = n;
			m_iType = 6;
			// The per-primitive bit is tested first, so a param with both color bits gets one
			// shared color; per-face gives one color per primitive.
			if ((param & 1024) == 1024)
			{
				m_color = new int[1];
			}
			else if ((param & 2048) == 2048)
			{
				m_color = new int[n];
			}
			switch (type)
			{
				// Three ints per vertex, so lines take 6 per primitive, triangles 9 and quads 12;
				// per-face normals take 3, texture coordinates 2 per vertex.
				case 2:
					m_vertex = new int[n * 6];
					break;
				case 3:
					m_vertex = new int[n * 9];
					// 768 contains the per-face bit 512, so it must be tested first or per-vertex
					// normals would be sized per face.
					if ((param & 768) == 768)
					{
						m_normal = new int[n * 9];
					}
					else if ((param & 512) == 512)
					{
						m_normal = new int[n * 3];
					}
					if ((param & 12288) == 12288)
					{
						m_texOrg = new int[n * 6];
						m_texture = new float[n * 6];
					}
					break;
				case 4:
					m_vertex = new int[n * 12];
					if ((param & 768) == 768)
					{
						m_normal = new int[n * 12];
					}
					else if ((param & 512) == 512)
					{
						m_normal = new int[n * 3];
					}
					if ((param & 12288) != 0)
					{
						m_texOrg = new int[n * 8];
						m_texture = new float[n * 8];
					}
					break;
				case 5:
					// One 3-int position and 8 sprite ints per point; type values outside 2 to 5
					// leave m_vertex unallocated.
					m_vertex = new int[n * 3];
					m_pointsprite = new int[n * 8];
					break;
			}
		}
		public Primitive()
		{
		}
		
		public void op_Assign(Primitive p)
		{
		}
		/// <summary>
		/// Only the texture's width and height are taken; getTexCoordArray_f divides by them.
		/// </summary>
		public byte setTexture(Texture texture)
		{
			byte result;
			if (texture == null)
			{
				result = 0;
				return result;
			}
			m_iTexH = texture.m_iTexH;
			m_iTexW = texture.m_iTexW;
			result = 1;
			return result;
		}
		public int[] getColorArray()
		{
			// Dropping the float and byte caches makes the next getColorArray_f or
			// getColorArray_bb rebuild from m_color, so edits made through the returned array show
			// up there.
			m_color_f = null;
			m_color_bb = null;
			int[] result = m_color;
			return result;
		}
		public int[] getNormalArray()
		{
			m_normal_f = null;
			m_normal_fb = null;
			int[] result = m_normal;
			return result;
		}
		public float[] getNormalArray_f()
		{
			if (m_normal == null)
			{
				return null;
			}
			if (m_normal_f == null)
			{
				// Per-vertex normals only scale by 1/4096, so 4096 becomes 1.0.
				if ((m_iPrimitiveParam & 768) == 768)
				{
					m_normal_f = new float[m_normal.Length];
					for (int i = m_normal.Length - 1; i >= 0; i--)
					{
						m_normal_f[i] = (float)((float)m_normal[i] / 4096.0);
					}
				}
				else
				{
					// Each per-face normal is copied once per vertex, m_iPrimitiveType times; for
					// triangles the face at j = 3 fills indexes 9 to 17.
					m_normal_f = new float[m_normal.Length * m_iPrimitiveType];
					int j = m_normal.Length - 3;
					while (j >= 0)
					{
						float _x = (float)((float)m_normal[j] / 4096.0);
						float _y = (float)((float)m_normal[j + 1] / 4096.0);
						float _z = (float)((float)m_normal[j + 2] / 4096.0);
						for (int k = m_iPrimitiveType - 1; k >= 0; k--)
						{
							m_normal_f[j * m_iPrimitiveType + k * 3] = _x;
							m_normal_f[j * m_iPrimitiveType + k * 3 + 1] = _y;
							m_normal_f[j * m_iPrimitiveType + k * 3 + 2] = _z;
						}
						j -= 3;
					}
				}
			}
			float[] result = m_normal_f;
			return result;
		}
		public FloatBuffer getNormalArray_fb()
		{
			if (m_normal_fb == null)
			{
				m_normal_fb = TUJLib.getFloatBuffer(getNormalArray_f());
			}
			FloatBuffer result = m_normal_fb;
			return result;
		}
		public float[] getColorArray_f()
		{
			if (m_color == null)
			{
				return null;
			}
			if (m_color_f == null)
			{
				// Each color becomes one RGB triple per vertex; 0xFF0000 on a triangle yields 1,
				// 0, 0 three times.
				m_color_f = new float[m_color.Length * m_iPrimitiveType * 3];
				int i2 = m_color.Length;
				while (i2-- > 0)
				{
					int x = m_color[i2];
					float _x = (float)((float)(x >> 16) / 255.0);
					float _y = (float)((float)(x >> 8 & 255) / 255.0);
					float _z = (float)((float)(x & 255) / 255.0);
					int off = i2 * m_iPrimitiveType * 3;
					for (int i = 0; i < m_iPrimitiveType; i++)
					{
						m_color_f[off + i * 3] = _x;
						m_color_f[off + i * 3 + 1] = _y;
						m_color_f[off + i * 3 + 2] = _z;
					}
				}
			}
			float[] result = m_color_f;
			return result;
		}
		public ByteBuffer getColorArray_bb()
		{
			ByteBuffer result;
			if (m_color_bb == null)
			{
				int[] a = null;
				// This also clears m_color_f; m_color must be allocated, since its Length is read.
				a = getColorArray();
				int mult;
				// Vertices per color: lines (2) give 2, triangles (3) and point sprites (5, low
				// bits 1) give 3, and quads (4) give 6, because getVertexArray_sb splits each quad
				// into two triangles.
				if ((m_iPrimitiveType & 3) != 0)
				{
					mult = (m_iPrimitiveType == 2) ? 2 : 3;
				}
				else
				{
					mult = 6;
				}
				int i = a.Length;
				m_color_bb = ByteBuffer.allocateDirect(i * 4 * mult);
				int j = 0;
				while (i-- > 0)
				{
					int x = a[j++];
					int k = 0;
					while (k < mult)
					{
						// Each vertex gets R, G, B and an alpha byte of 0xFF; afterwards the
						// position is rewound so readers start at the first byte.
						m_color_bb.put((sbyte)(x >> 16));
						m_color_bb.put((sbyte)(x >> 8));
						m_color_bb.put((sbyte)x);
						m_color_bb.put((sbyte)(-1));
						k++;
					}
				}
				m_color_bb.position(0);
			}
			result = m_color_bb;
			return result;
		}
		public int[] getPointSpriteArray()
		{
			int[] result = m_pointsprite;
			return result;
		}
		public int getPrimitiveParam()
		{
			int result = m_iPrimitiveParam;
			return result;
		}
		public int getPrimitiveType()
		{
			int result = m_iPrimitiveType;
			return result;
		}
		public int[] getVertexArray()
		{
			if (m_vertex == null)
			{
				// Missing int vertices are rebuilt from m_vertex_f, each truncated toward zero, so
				// 2.7 becomes 2 and -2.7 becomes -2.
				if (m_vertex_f == null)
				{
					return null;
				}
				int i3 = m_vertex_f.Length;
				m_vertex = new int[i3];
				while (i3-- > 0)
				{
					m_vertex[i3] = (int)(double)m_vertex_f[i3];
				}
			}
			m_vertex_f = null;
			m_vertex_sb = null;
			int[] result = m_vertex;
			return result;
		}
		public ShortBuffer getVertexArray_sb()
		{
			int[] a = null;
			if (m_vertex_sb == null)
			{
				// Only quads (type 4, low bits 0) are rearranged; other types go whole to
				// TUJLib.getShortBuffer.
				if ((m_iPrimitiveType & 3) != 0)
				{
					m_vertex_sb = TUJLib.getShortBuffer(getVertexArray());
				}
				else
				{
					a = getVertexArray();
					// Each quad is 12 ints, so mult is the quad count, with 18 shorts written per
					// quad.
					int mult = a.Length / 4 / 3;
					m_vertex_sb = TUJLib.getShortBuffer(mult * 6 * 3);
					for (int j = 0; j < mult; j++)
					{
						int enc = j * 12;
						// Vertices v0..v3 sit at offsets 0, 3, 6 and 9 and are written as
						// triangles (v0, v1, v3) and (v3, v1, v2), each value narrowed to a short.
						m_vertex_sb.put((short)a[enc]);
						m_vertex_sb.put((short)a[enc + 1]);
						m_vertex_sb.put((short)a[enc + 2]);
						m_vertex_sb.put((short)a[enc + 3]);
						m_vertex_sb.put((short)a[enc + 4]);
						m_vertex_sb.put((short)a[enc + 5]);
						m_vertex_sb.put((short)a[enc + 9]);
						m_vertex_sb.put((short)a[enc + 10]);
						m_vertex_sb.put((short)a[enc + 11]);
						m_vertex_sb.put((short)a[enc + 9]);
						m_vertex_sb.put((short)a[enc + 10]);
						m_vertex_sb.put((short)a[enc + 11]);
						m_vertex_sb.put((short)a[enc + 3]);
						m_vertex_sb.put((short)a[enc + 4]);
						m_vertex_sb.put((short)a[enc + 5]);
						m_vertex_sb.put((short)a[enc + 6]);
						m_vertex_sb.put((short)a[enc + 7]);
						m_vertex_sb.put((short)a[enc + 8]);
					}
					m_vertex_sb.position(0);
				}
			}
			ShortBuffer result = m_vertex_sb;
			return result;
		}
		public float[] getTexCoordArray_f()
		{
			// Converts only when getTextureCoordArray has been called since the last conversion;
			// otherwise m_texture is returned as it is.
			if (m_bTextureCoord == 0)
			{
				return m_texture;
			}
			m_bTextureCoord = 0;
			for (int i = m_texOrg.Length - 1; i >= 0; i--)
			{
				// Even indexes are u, divided by the width; odd ones are v, flipped as (height -
				// v) / height, so (64, 64) on a 256x256 texture gives (0.25, 0.75).
				if (i % 2 == 0)
				{
					m_texture[i] = (float)((double)m_texOrg[i] / (double)m_iTexW);
				}
				else
				{
					m_texture[i] = (float)((double)(m_iTexH - m_texOrg[i]) / (double)m_iTexH);
				}
			}
			float[] result = m_texture;
			return result;
		}
		public int[] getTextureCoordArray()
		{
			m_bTextureCoord = 1;
			int[] result = m_texOrg;
			return result;
		}
		public static void normalize(int[] ary, int index)
		{
			// Widened to long so squaring does not overflow int.
			long x = (long)ary[index];
			long y = (long)ary[index + 1];
			long z = (long)ary[index + 2];
			double f;
			f = (double)(x * x + y * y + z * z);
			// 16777216 is 4096 squared, so a nonzero vector is scaled to length 4096; (3, 4, 0)
			// gets factor 819.2 and becomes (2457, 3276, 0) after truncation.
			f = nsj.Math.sqrt(1.67772160E+07 / f);
			ary[index] = (int)((double)x * f);
			ary[index + 1] = (int)((double)y * f);
			ary[index + 2] = (int)((double)z * f);
		}
		public void setBlendMode(int mode)
		{
			m_iBlendMode = mode;
		}
		public void setTransparency(float v)
		{
			m_fTransparency = v;
		}
		public int size()
		{
			int result;
			result = m_iCnt;
			return result;
		}
		/// <summary>
		/// Returns 4 whatever the primitive type; Lib3D.drawArrays passes it as the draw mode.
		/// </summary>
		public int _getMode()
		{
			int result;
			result = 4;
			return result;
		}
	}
	
}
