/*
 * Holds the shared 3D transform, colour and font helpers. TUTransform applies a translation, a
 * list of rotations and a scale to the OpenGL matrix, and only when one differs from identity.
 * TUColor wraps one ARGB int. TUFont keeps one instance per size plus the current font s_o, and it
 * caches glyph bitmaps and the primitives built from them, keyed by character.
 */
using System.Collections.Generic;

using System.Runtime.InteropServices;	// MarshalAs
using System.Collections.Generic;

using System.Drawing;


namespace jp.sytelio.free.tugame
{
	// 3D用でよく使う、移動、回転、拡大縮小
	public class TUTransform
	{
		List<float> m_lfRotate;

		float m_fScaleX;
		float m_fScaleY;
		float m_fScaleZ;

		float m_fTranslateX;
		float m_fTranslateY;
		float m_fTranslateZ;

		public TUTransform ()
		{
			m_fScaleX = 1;
			m_fScaleY = 1;
			m_fScaleZ = 1;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool
		isEnable()
		{
			return isRotate() || isScale() || isTranslate();
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool
		isRotate()
		{
			return m_lfRotate != null;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool
		isScale()
		{
			return !(m_fScaleX == 1 && m_fScaleY == 1 && m_fScaleZ == 1);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool
		isTranslate()
		{
			return !(m_fTranslateX == 0 && m_fTranslateY == 0 && m_fTranslateZ == 0);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool
		execPush()
		{
			if(!isEnable())
			{
				return false;
			}
			
			// Only pushes when it returns true, so the matching pop is the caller's job in just
			// that case. OpenGL post-multiplies, so vertices are scaled first, then rotated, then
			// translated.
			Gl.glPushMatrix();
			translate();
			rotate();
			scale();
			
			return true;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool
		rotate()
		{
			if(!isRotate())
			{
				return false;
			}
			
			// The list holds groups of four floats: angle in degrees, then axis x, y, z. For
			// example {90, 0, 0, 1} turns 90 degrees about z, and groups are applied in list
			// order.
			for(int i=0; i<m_lfRotate.Count; i += 4)
			{
				Gl.glRotatef(
					m_lfRotate[i],		// 角度
					m_lfRotate[i + 1],	// x
					m_lfRotate[i + 2],	// y
					m_lfRotate[i + 3]	// z
				);
			}
			
			return true;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool
		scale()
		{
			if(!isScale())
			{
				return false;
			}
			
			Gl.glScalef(m_fScaleX, m_fScaleY, m_fScaleZ);
			
			return true;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool
		translate()
		{
			if(!isTranslate())
			{
				return false;
			}
			
			Gl.glTranslatef(m_fTranslateX, m_fTranslateY, m_fTranslateZ);
			
			return true;
		}
	}
	
	// OpenGLと相性のよい色クラス
	public class TUColor
	{
		private int m_argb;
		
		public TUColor(int argb)
		{
			m_argb = argb;
		}
	
		public static TUColor[]
		create(int[] ia)
		{
			TUColor[] cp=null;
			
			int num = ia.Length;
			cp = new TUColor[num];
			
			for(int i=0; i<num; ++i)
			{
				cp[i] = new TUColor(ia[i]);
			}
			return cp;
		}
		
		public int
		getARGB()
		{
			return m_argb;
		}
	}

	// よく使うフォントクラス
	public class TUFont
	{
		static int s_iSize = 24;
		
		static readonly Dictionary<char,  byte[,]> s_di = new Dictionary<char,  byte[,]>();
		static readonly Dictionary<float, TUFont> s_do = new Dictionary<float, TUFont>();
		static readonly Dictionary<char, TUPrimitive<float>> s_dtup = new Dictionary<char, TUPrimitive<float>>();
		
		/// <summary>
		/// Must follow s_do, because static initialisers run in text order and getTUFont needs the
		/// dictionary to exist.
		/// </summary>
		public static TUFont s_o = getTUFont(s_iSize);
		
		public float m_fSize;
		public float m_fWidth;

		public
		TUFont(float size)
		{
			m_fSize = size;
		}

		public
		TUFont()
		{
			m_fSize = s_iSize;
		}

	// -------------------------------------


		public static TUFont
		getTUFont(float size)
		{
			if(size <= 0)
			{
				return null;
			}
			
			if(!s_do.ContainsKey(size))
			{
				s_do.Add(size, new TUFont(size));
			}
			
			return s_do[size];
		}

		public static TUFont
		getTUFont()
		{
			return s_o;
		}


	// -------------------------------------


		public static Font
		getFont(int size)
		{
			return new Font("MS Gothic", size, GraphicsUnit.Pixel);
		}
		public static Font
		getFont()
		{
			return getFont(s_iSize);
		}


	// -------------------------------------


		public static byte[,]
		getFontImage([MarshalAs(UnmanagedType.U2)]char c)
		{
			if(!s_di.ContainsKey(c))
			{
				// The bitmap is always rendered at the default 24-pixel font and kept for the
				// process lifetime. Drawing at other sizes scales it instead.
				s_di.Add(c, TUGraphics.getFontImageByte(c, getFont()));
			}
			
			return s_di[c];
		}

		public float
		getHeight()
		{
			return m_fSize;
		}

		public float
		getSize()
		{
			return m_fSize;
		}
	
		public static float
		draw([MarshalAs(UnmanagedType.U2)]char c, TUColor tuc, float x, float y, float width)
		{
			// Draws at the current font's size whatever width is passed. The width is only handed
			// back as the advance.
			if(tuc == null) {
				draw(c, x, y, s_o.m_fSize, s_o.m_fSize);
			} else {
				draw(c, x, y, s_o.m_fSize, s_o.m_fSize, (uint)tuc.getARGB());
			}
			return width;
		}
	
		public static float
		draw(char[] ca, float x, float y, float w, float h, uint argb)
		{
			for(int i=0; i<ca.Length; ++i) {
				x += draw(ca[i], x ,y, w, h, argb);
			}
			return x;
		}

		public static float
		draw([MarshalAs(UnmanagedType.U2)]char c, float x, float y, float w, float h, uint argb)
		{
			// Scales the 24-pixel glyph by w / 24, so w 48 draws it twice as large. The advance is
			// w/2 for characters below U+0100 or above U+FF60, so 'ｱ' (U+FF71) is half width here,
			// unlike in TUCharArray.isZenkaku.
			getPrimitive(c, 100).draw(x, y, (float)(w / (float)s_iSize), (float)(h / (float)s_iSize), argb);
		
			return isHankaku(c) ? (float)(w / 2) : w;
		}

		public static float
		draw(char[] ca, float x, float y, float w, float h)
		{
			for(int i=0; i<ca.Length; ++i) {
				x += draw(ca[i], x ,y, w, h);
			}
			return x;
		}

		public static float
		draw([MarshalAs(UnmanagedType.U2)]char c, float x, float y, float w, float h)
		{
			getPrimitive(c, 100).draw(x, y,
				(float)(w / (float)s_iSize),
				(float)(h / (float)s_iSize)
			);
			
			return isHankaku(c) ? (float)(w / 2) : w;
		}
	
		public float
		draw([MarshalAs(UnmanagedType.U2)]char c, float x, float y, uint argb)
		{
			draw(c, x, y, m_fSize, m_fSize, argb);

			return isHankaku(c) ? (float)(m_fSize / 2) : m_fSize;
		}
	

	// -------------------------------------

		public static TUPrimitive<float>
		getPrimitive([MarshalAs(UnmanagedType.U2)]char c, byte border)
		{
			if(!s_dtup.ContainsKey(c))
			{
				// Cached by character alone, so border only takes effect when a primitive is first
				// built. wmSize empties this cache, while the bitmaps in s_di stay.
				s_dtup.Add(c, TUPrimitive<float>.createFromImage(
					getFontImage(c),
					border)
				);
			}
		
			return s_dtup[c];
		}

	// -------------------------------------
	

		public float
		getWidth()
		{
			return m_fWidth == 0 ? m_fSize : m_fWidth;
		}
	
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool
		isHankaku([MarshalAs(UnmanagedType.U2)]char c)
		{
			return !(c >= 0x100 && c <= 0xFF60);
		}


		public static void
		setFont(TUFont tuf)
		{
			if(tuf != null)
			{
				s_o = tuf;
			}
		}
		public void
		setFont()
		{
			// Replaces the shared current font, which changes the size of every later static draw
			// and every TUCharArray measurement.
			s_o = this;
		}
	
		public static void
		wmSize()
		{
			s_dtup.Clear();
		}
	}
}
