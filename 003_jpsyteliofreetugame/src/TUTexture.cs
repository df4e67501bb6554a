/*
 * Wraps an OpenGL 2D texture backed either by a Bitmap or by an empty width-by-height image. The
 * texture name is created lazily on the first Bind, which uploads the data through
 * TUGraphicsOGL.TexImage. Width and height feed the viewport, frustum and perspective helpers for
 * rendering at texture size. Call Bind before CopyTexSubImage2D, because the copy goes into
 * whatever texture is currently bound.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace jp.sytelio.free.tugame
{
	public partial class TUTexture
	{
		/// <summary>
		/// Decimal forms of the standard OpenGL enum values for these names.
		/// </summary>
		private const uint GL_TEXTURE_2D = 3553;
		private const uint GL_MODELVIEW = 5888;
		private const uint GL_PROJECTION = 5889;

		[DllImport("opengl32.dll")]
		private static extern void glBindTexture(uint target, uint texture);

		[DllImport("opengl32.dll")]
		private static extern void glCopyTexSubImage2D(uint target, int level, int xoffset, int yoffset, int x, int y, int width, int height);

		[DllImport("opengl32.dll")]
		private static extern void glMatrixMode(uint mode);

		[DllImport("opengl32.dll")]
		private static extern void glLoadIdentity();

		[DllImport("opengl32.dll")]
		private static extern void glViewport(int x, int y, int width, int height);

		[DllImport("glu32.dll")]
		private static extern void gluPerspective(double fovy, double aspect, double zNear, double zFar);

		private uint m_uiID; // テクスチャのタグ名称。0ならまだ名称を取得していない
		private Bitmap m_bmp; // テクスチャのデータ
		private int m_iWidth; // テクスチャの幅
		private int m_iHeight; // テクスチャの高さ

		public TUTexture(Bitmap bmp)
		{
			m_bmp = bmp;
		}
		
		public TUTexture(int width, int height)
		{
			m_iWidth  = width;
			m_iHeight = height;
		}

		public TUTexture Bind() 
		{ // テクスチャをバインド
			// An ID of 0 means no name has been generated yet, or DeleteTexture has released it.
			if (m_uiID != 0) 
			{ // すでにID名称を取得して処理中の場合
				glBindTexture(GL_TEXTURE_2D, m_uiID); // 取得済のIDを指定してバインド
			} 
			else 
			{ // 最初のバインド時のみ実行
				m_uiID = TUOGL.GenTexture(); // ID名称を取得する
				glBindTexture(GL_TEXTURE_2D, m_uiID); // テクスチャをバインド
				// A bitmap takes precedence; without one, only storage of m_iWidth by m_iHeight is
				// allocated.
				if (m_bmp != null)
				{
					TUGraphicsOGL.TexImage(m_bmp);
				}
				else
				{
					TUGraphicsOGL.TexImage(m_iWidth, m_iHeight);
				}
			}
			return this;
		}

		public void CopyTexSubImage2D()
		{ // スクリーンからテクスチャへのコピー
			// Copies from the framebuffer origin into mip level 0 at offset 0, sized to the
			// texture.
			glCopyTexSubImage2D(GL_TEXTURE_2D, 0, 0, 0, 0, 0, getWidth(), getHeight());
		}

		/**
		 * テクスチャをOpenGLの資源から解放する。
		 */
		public void DeleteTexture()
		{
			TUOGL.DeleteTexture(m_uiID); 
			// Resetting to 0 makes the next Bind generate a new name and upload again.
			m_uiID = 0; // ID値を未登録状態にする
		}
		
		/* テクスチャの高さ */
		public int getHeight()
		{
			// The bitmap's size wins over m_iHeight whenever a bitmap is present.
			return (m_bmp != null ? m_bmp.Height : m_iHeight);
		}

		/* テクスチャの幅 */
		public int getWidth() 
		{
			return (m_bmp != null ? m_bmp.Width : m_iWidth);
		}
		
		/** テクスチャの大きさに応じた視錐台を設定する。 */
		public void Frustum(double size, double zNear, double zFar, bool bMV)
		{ // Modelviewマトリックスを初期化してから設定し直すかどうかを指定する
			if (bMV) 
			{ // Modelview座標を初回選択する場合は初期化し直す
				glMatrixMode(GL_MODELVIEW);  
				glLoadIdentity(); // 演算結果を初期化し直して単位行列にする
			}
			Frustum(size, zNear, zFar);
		}
		
		/** テクスチャの大きさに応じた視錐台を設定する。 */
		public void Frustum(double size, double zNear, double zFar)
		{
			// The size scales the texture's pixels, e.g. 256x128 with size 0.01 gives 2.56 by
			// 1.28.
			TUOGL.Frustum(getWidth() * size, getHeight() * size, zNear, zFar);
		}
		
		/** テクスチャの大きさに応じた視錐台を設定する。 */
		public void Frustum(TUView tuv, bool bMV)
		{
			Frustum(tuv.m_dSize, tuv.m_dNear, tuv.m_dFar, bMV);
		}
		
		/**　テクスチャが指定した大きさかどうかを返す */
		public bool isSize(int width, int height)
		{ 
		   return (width == getWidth() && height == getHeight());
	   	}
		
		/**　透視投影を設定する。 */
		public void Perspective(double fovy, double zNear, double zFar, bool bMV)
		{ // Modelviewマトリックスを初期化してから設定し直すかどうかを指定する
			if (bMV) 
			{ // Modelview座標を初回選択する場合は初期化し直す
				glMatrixMode(GL_MODELVIEW);  
				glLoadIdentity(); // 演算結果を初期化し直して単位行列にする
			}
			Perspective(fovy, zNear, zFar);
		}
		
		/**　透視投影を設定する。 */
		public void Perspective(double fovy, double zNear, double zFar)
		{
			// The aspect comes from the texture's pixels, e.g. 640/480 gives about 1.333.
			gluPerspective(fovy, (double )getWidth() / (double )getHeight(), zNear, zFar);
		}
		
		/**　透視投影を設定する。 */
		public void Perspective(TUView tuv, bool bMV)
		{
			Perspective(tuv.m_dFOVY, tuv.m_dNear, tuv.m_dFar, bMV);
		}
		
		/**　テクスチャの大きさを変更する。 */
		/*大きさが変更されたならば true を返す*/
		public bool resize(int width, int height)
		{
			// A bitmap-backed texture keeps its bitmap's size, so it is never resized.
			if (m_bmp != null)
			{
				return false;
			}
			m_iWidth = width;
			m_iHeight = height;
			// Only a texture already on the GPU is recreated; otherwise the first Bind uses the
			// new size.
			if (m_uiID != 0)
			{
				DeleteTexture();
				Bind();
			}
			return true;
		}
		
		/** テクスチャに応じたViewport設定の適用 Projectバッファを初期化する場合はtrue*/
		public TUTexture Viewport(bool bProj) 
		{
			glViewport(0, 0, getWidth(), getHeight());
			// With bProj set, the projection matrix is left as the current matrix, ready for a
			// following Frustum or Perspective call.
			if (bProj) 
			{ // Viewportが変更されたのでProject座標を初回選択する場合は初期化し直す
				glMatrixMode(GL_PROJECTION);   // アクセスバッファを再度Project座標系に指定し直す
				glLoadIdentity();   // 演算結果を初期化し直して単位行列にする
			}
			return this;
		}
	}
}
