/*
 * Holds the arguments for a glTexImage2D upload and can build them from a BMP stream. Loading
 * decodes the stream through TUBMP and rounds width and height up to powers of two. It then picks
 * the GL pixel format from the bit depth and pads the pixel rows to the new size. For 8-bit images
 * it also fills 256-entry red, green, blue and alpha maps from the palette. _TexImage2D then
 * uploads to whichever texture is currently bound.
 */
using System;
namespace nstu
{
	public class TextureData:nsj.Object
	{
		public int m_internalFormat;
		public int m_width;
		public int m_height;
		public int m_border;
		public int m_pixelFormat;
		public int m_pixelType;
		public nsj.ByteBuffer m_buffer;
		
		/// <summary>
		/// Colour-index maps, filled only for 8-bit images; entries past the palette count stay 0.
		/// </summary>
		public float[] m_faMapR;
		public float[] m_faMapG;
		public float[] m_faMapB;
		public float[] m_faMapA;

		// _glGenTexture
		public int m_iTexNo;
		
		public TextureData(int internalFormat, int width, int height, int border, int pixelFormat, int pixelType, nsj.ByteBuffer buffer)
		{
			m_internalFormat = internalFormat;
			m_width = width;
			m_height = height;
			m_border = border;
			m_pixelFormat = pixelFormat;
			m_pixelType = pixelType;
			m_buffer = buffer;
		}
		
		public TextureData(nsj.InputStream @is)
		{
			TUBMP tb = null;
			
			int x = 0;
			int y = 0;
			int bs;
			int bytes;
			float[] ra = null;
			float[] ga = null;
			float[] ba = null;
			float[] aa = null;
			int index = 0;
			int internalFormat = 0;
			int width = 0;
			int height = 0;
			int border = 0;
			uint pixelFormat = 0;
			int pixelType = 0;
			nsj.ByteBuffer buffer = null;
			
			sbyte[] bits = null;
			sbyte[] nbits = null;
			
			tb = new TUBMP(@is);
			
			height = tb.getHeight();
			width = tb.getWidth();
			// Each dimension is raised through TULib.toPow2, for example 100x60 to 128x64.
			height = TULib.toPow2(height);
			width = TULib.toPow2(width);
			
			pixelFormat = (nsj.GL.GL_BGR_EXT);
			pixelType = (nsj.GL.GL_UNSIGNED_BYTE);
			
			ra = null;
			ga = null;
			ba = null;
			aa = null;
			// 24 bpp is the default case, with 3 components in BGR order.
			internalFormat = 3;
			bs = tb.getBitsPixel();
			bytes = bs / 8;
			bits = tb.getBits();
			if (bs == 32)
			{
				pixelFormat = (nsj.GL.GL_BGRA_EXT);
				internalFormat = 4;
			}
			else if (bs == 8)
			{
				// javaの場合、このままだと反映されないので、palette mapに反映させなければならない
				pixelFormat = (nsj.GL.GL_COLOR_INDEX);
				internalFormat = 4; // n/a
				
				int ncu = tb.getClrUsedCount();
				ra = new float[256];
				ga = new float[256];
				ba = new float[256];
				aa = new float[256];
				for (x = 0; x < ncu; x++)
				{
					// Palette bytes are stored B, G, R, so red comes from byte 2 and blue from
					// byte 0; alpha is fully opaque.
					ra[x] = (float) (tb.getPalette(x, 2) / 255.0);
					ga[x] = (float) (tb.getPalette(x, 1) / 255.0);
					ba[x] = (float) (tb.getPalette(x, 0) / 255.0);
					aa[x] = 1.0f;
				}
			}
			/*
			* width=2^n根性 
			*/
			if (height != tb.getHeight() || width != tb.getWidth())
			{
				// Each stored row (stride m_ls) is copied into a tightly packed row of
				// width*bytes, and rows beyond the original height stay zero. For 24 bpp, 100 wide
				// padded to 128, that copies 300 of 384 bytes per row.
				nbits = new sbyte[height * width * bytes];
				for (y = 0; y < tb.getHeight(); y++)
				{
					nsj.System.arraycopy(bits, y * tb.m_ls, nbits, y * width * bytes, tb.getWidth() * bytes);
				}
				buffer = nsj.ByteBuffer.wrap(nbits);
			}
			else
			{
				// Unpadded data keeps BMP's 4-byte row alignment, which matches GL's default
				// unpack alignment of 4.
				buffer = nsj.ByteBuffer.wrap(bits);
			}
			
			m_internalFormat = internalFormat;
			m_width = width;
			m_height = height;
			m_border = border;
			m_pixelFormat = (int) pixelFormat;
			m_pixelType = pixelType;
			m_buffer = buffer;
			m_faMapR = ra;
			m_faMapG = ga;
			m_faMapB = ba;
			m_faMapA = aa;
		}
		
		/// <summary>
		/// Uploads mip level 0 to the texture bound at the time of the call, so bind one first, for
		/// example with TUOGL._glGenBindTexture.
		/// </summary>
		unsafe public void  _TexImage2D()
		{
			global::Module1.glTexImage2D((uint) global::Module1.GL_TEXTURE_2D, 0, m_internalFormat, m_width, m_height, 
				m_border, (uint) m_pixelFormat, (uint) m_pixelType, m_buffer._getPtr());
		}
	}
}
