using System;
using System.Runtime.InteropServices;

namespace nstu
{
	/// <summary>
	/// The GDI, WGL and GLU entry points the libraries call, over Module1.
	/// </summary>
	public class lib : nsj.Object
	{
		public const uint SRCCOPY = 0x00CC0020;

		/// <summary>
		/// Receives the text of an IME input (TUBase.imeOn) as an ANSI string.
		/// </summary>
		public unsafe delegate void IMECallback(sbyte* s);

		/// <summary>
		/// The IME callback handed to TUBase.imeOn; the canvas layer sets it.
		/// </summary>
		public static IMECallback ac;

		public static unsafe void* CreateCompatibleDC(void* hDC)
		{
			void* h = global::Module1.CreateCompatibleDC(hDC);
			return h;
		}

		public static unsafe void* CreateCompatibleBitmap(void* hDC, int width, int height)
		{
			void* h = global::Module1.CreateCompatibleBitmap(hDC, width, height);
			return h;
		}

		public static unsafe void* SelectObject(void* hDC, void* h)
		{
			void* old = global::Module1.SelectObject(hDC, h);
			return old;
		}

		public static unsafe int BitBlt(void* hDC, int x, int y, int width, int height, void* hDCSrc, int x1, int y1, uint rop)
		{
			int r = global::Module1.BitBlt(hDC, x, y, width, height, hDCSrc, x1, y1, rop);
			return r;
		}

		public static unsafe int DeleteDC(void* hDC)
		{
			int r = global::Module1.DeleteDC(hDC);
			return r;
		}

		public static unsafe int DeleteObject(void* h)
		{
			int r = global::Module1.DeleteObject(h);
			return r;
		}

		public static unsafe void* CreatePen(int style, int width, uint color)
		{
			void* h = global::Module1.CreatePen(style, width, color);
			return h;
		}

		public static unsafe int MoveToEx(void* hDC, int x, int y, void* lppt)
		{
			int r = global::Module1.MoveToEx(hDC, x, y, lppt);
			return r;
		}

		public static unsafe int LineTo(void* hDC, int x, int y)
		{
			int r = global::Module1.LineTo(hDC, x, y);
			return r;
		}

		public static unsafe uint SetPixel(void* hDC, int x, int y, uint color)
		{
			uint r = global::Module1.SetPixel(hDC, x, y, color);
			return r;
		}

		public static void gluOrtho2D(double left, double right, double bottom, double top)
		{
			global::Module1.gluOrtho2D(left, right, bottom, top);
		}

		public static unsafe int wglMakeCurrent(void* hDC, global::HGLRC__* hGLRC)
		{
			int r = global::Module1.wglMakeCurrent(hDC, hGLRC);
			return r;
		}

		public static unsafe int SwapBuffers(void* hDC)
		{
			int r = global::Module1.SwapBuffers((global::HDC__*)hDC);
			return r;
		}
	}

	/// <summary>
	/// GDI text and shapes on the current DC (setHDC) or a given one. Colours are COLORREF.
	/// </summary>
	public class libGDI : nsj.Object
	{
		public static unsafe void* s_hDC;

		public static unsafe void setHDC(void* hDC)
		{
			s_hDC = hDC;
		}

		/// <summary>
		/// A font of size pixels in the system's Japanese gothic face; bold when bold is not 0.
		/// </summary>
		public static unsafe void* createHFont(int size, int bold)
		{
			void* h = global::Module1.CreateFontA(size, 0, 0, 0, bold != 0 ? 700 : 400, 0, 0, 0, 128, 0, 0, 0, 0, "MS Gothic");
			return h;
		}

		public static unsafe void drawString(void* hDC, sbyte* str, int x, int y, uint color, global::HFONT__* hFont)
		{
			void* old = global::Module1.SelectObject(hDC, hFont);
			global::Module1.SetTextColor(hDC, color);
			int len = 0;
			while (str[len] != 0)
			{
				len++;
			}
			global::Module1.TextOutA(hDC, x, y, str, len);
			global::Module1.SelectObject(hDC, old);
		}

		public static unsafe void drawString(sbyte* str, int x, int y, uint color, void* hFont)
		{
			drawString(s_hDC, str, x, y, color, (global::HFONT__*)hFont);
		}

		public static unsafe void drawString(string str, int x, int y, uint color, void* hFont)
		{
			drawString(TULib.toPointerChar(str), x, y, color, hFont);
		}

		public static unsafe void drawLine(int x1, int y1, int x2, int y2, int width, uint color)
		{
			void* hPen = global::Module1.CreatePen(0, width, color);
			void* hOldPen = global::Module1.SelectObject(s_hDC, hPen);
			global::Module1.MoveToEx(s_hDC, x1, y1, null);
			global::Module1.LineTo(s_hDC, x2, y2);
			global::Module1.SelectObject(s_hDC, hOldPen);
			global::Module1.DeleteObject(hPen);
		}

		public static unsafe void fillRect(void* hDC, int x, int y, int width, int height, uint color)
		{
			int* rc = stackalloc int[4];
			rc[0] = x;
			rc[1] = y;
			rc[2] = x + width;
			rc[3] = y + height;
			void* hBrush = global::Module1.CreateSolidBrush(color);
			global::Module1.FillRect(hDC, rc, hBrush);
			global::Module1.DeleteObject(hBrush);
		}

		public static unsafe void fillRect(int x, int y, int width, int height, uint color)
		{
			fillRect(s_hDC, x, y, width, height, color);
		}
	}

	/// <summary>
	/// 2D drawing through OpenGL in the 2D view (origin bottom-left, see Graphics._setOrtho).
	/// Colours are COLORREF, as Graphics keeps them.
	/// </summary>
	public class libOpenGL : nsj.Object
	{
		public static unsafe global::HGLRC__* getGLRC()
		{
			global::HGLRC__* h = global::Module1.g_hRC;
			return h;
		}

		public static void clearRect(int color)
		{
			global::Module1.glClearColor((color & 0xff) / 255.0f, (color >> 8 & 0xff) / 255.0f, (color >> 16 & 0xff) / 255.0f, 1.0f);
			global::Module1.glClear(global::Module1.GL_COLOR_BUFFER_BIT | global::Module1.GL_DEPTH_BUFFER_BIT);
		}

		/// <summary>
		/// Takes screen coordinates (origin top-left), as Graphics.drawLine passes them.
		/// </summary>
		public static void drawLine(int x1, int y1, int x2, int y2, int rgb)
		{
			int h = TUBase.s_getHeight();
			TUOGL.drawLine(x1, h - y1, 0, x2, h - y2, rgb);
		}

		public static void fillRect(int x, int y, int width, int height, int rgb)
		{
			TUOGL.fillRect(x, y, 0, width, height, rgb);
		}

		/// <summary>
		/// Blends the rectangle with alpha (0..255).
		/// </summary>
		public static void fillRect(int x, int y, int width, int height, int rgb, int alpha)
		{
			TUOGL.setBlend(TUOGL.TRUE);
			TUOGL.fillRect(x, y, width, height, alpha << 24 | TUOGL.toGLColor(rgb) & 0xFFFFFF);
			TUOGL.setBlend(TUOGL.FALSE);
		}

		/// <summary>
		/// Draws text through System.Drawing into a bitmap and puts it at (x, y), the top-left of
		/// the text in screen coordinates, with glDrawPixels. The font is the system gothic face
		/// at size pixels; hf is not read.
		/// </summary>
		public static unsafe void drawString(void* hDC, sbyte* str, int x, int y, int rgb, global::HFONT__* hf, int size)
		{
			string s = Marshal.PtrToStringAnsi((IntPtr)str);
			if (s.Length == 0)
			{
				return;
			}
			System.Drawing.Font f = s_font;
			if (f == null || (int)f.Size != size)
			{
				f = s_font = new System.Drawing.Font(new System.Drawing.FontFamily("IPAGothic"), size, System.Drawing.GraphicsUnit.Pixel);
			}
			System.Drawing.Size sz;
			using (System.Drawing.Bitmap b1 = new System.Drawing.Bitmap(1, 1))
			using (System.Drawing.Graphics g1 = System.Drawing.Graphics.FromImage(b1))
			{
				sz = System.Drawing.Size.Ceiling(g1.MeasureString(s, f, System.Drawing.PointF.Empty, System.Drawing.StringFormat.GenericTypographic));
			}
			if (sz.Width <= 0 || sz.Height <= 0)
			{
				return;
			}
			using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(sz.Width, sz.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
			{
				using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
				using (System.Drawing.SolidBrush br = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(rgb & 0xff, rgb >> 8 & 0xff, rgb >> 16 & 0xff)))
				{
					g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
					g.DrawString(s, f, br, 0, 0, System.Drawing.StringFormat.GenericTypographic);
				}
				// GL puts the first row at the bottom, so the rows are read bottom-up.
				System.Drawing.Imaging.BitmapData bd = bmp.LockBits(new System.Drawing.Rectangle(0, 0, sz.Width, sz.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				byte[] ba = new byte[sz.Width * sz.Height * 4];
				for (int r = 0; r < sz.Height; r++)
				{
					Marshal.Copy(bd.Scan0 + bd.Stride * (sz.Height - 1 - r), ba, r * sz.Width * 4, sz.Width * 4);
				}
				bmp.UnlockBits(bd);
				int h = TUBase.s_getHeight();
				// A raster position below the window is invalid and draws nothing, so the rows that
				// fall below it are left out.
				int cut = System.Math.Max(0, y + sz.Height - h);
				global::Module1.glDisable(global::Module1.GL_TEXTURE_2D);
				global::Module1.glDisable(global::Module1.GL_LIGHTING);
				TUOGL.setBlend(TUOGL.TRUE);
				global::Module1.glRasterPos2f(x, h - y - sz.Height + cut);
				fixed (byte* p = ba)
				{
					global::Module1.glDrawPixels(sz.Width, sz.Height - cut, nsj.GL.GL_BGRA_EXT, nsj.GL.GL_UNSIGNED_BYTE, p + cut * sz.Width * 4);
				}
				TUOGL.setBlend(TUOGL.FALSE);
			}
		}

		private static System.Drawing.Font s_font;
	}

	/// <summary>
	/// The OpenGL C functions Graphics calls, over Module1.
	/// </summary>
	public class GL : nsj.Object
	{
		public const int GL_FRONT_AND_BACK = 0x0408;
		public const int GL_DIFFUSE = 0x1201;

		public static void glBindTexture(uint target, uint texture)
		{
			global::Module1.glBindTexture(target, texture);
		}

		public static void glClear(uint mask)
		{
			global::Module1.glClear(mask);
		}

		public static void glColorMaterial(uint face, uint mode)
		{
			global::Module1.glColorMaterial(face, mode);
		}

		public static void glDisable(uint cap)
		{
			global::Module1.glDisable(cap);
		}

		public static void glFlush()
		{
			global::Module1.glFlush();
		}

		public static void glFrustum(double left, double right, double bottom, double top, double zNear, double zFar)
		{
			global::Module1.glFrustum(left, right, bottom, top, zNear, zFar);
		}

		public static void glLoadIdentity()
		{
			global::Module1.glLoadIdentity();
		}

		public static void glMatrixMode(uint mode)
		{
			global::Module1.glMatrixMode(mode);
		}

		public static void glOrtho(double left, double right, double bottom, double top, double zNear, double zFar)
		{
			global::Module1.glOrtho(left, right, bottom, top, zNear, zFar);
		}

		public static void glPopMatrix()
		{
			global::Module1.glPopMatrix();
		}

		public static void glPushMatrix()
		{
			global::Module1.glPushMatrix();
		}

		public static void glRotatef(float angle, float x, float y, float z)
		{
			global::Module1.glRotatef(angle, x, y, z);
		}

		public static void glScalef(float x, float y, float z)
		{
			global::Module1.glScalef(x, y, z);
		}

		public static unsafe void glTexSubImage2D(uint target, int level, int xoffset, int yoffset, int width, int height, uint format, uint type, void* pixels)
		{
			global::Module1.glTexSubImage2D(target, level, xoffset, yoffset, width, height, format, type, pixels);
		}

		public static void glTranslatef(float x, float y, float z)
		{
			global::Module1.glTranslatef(x, y, z);
		}
	}
}
