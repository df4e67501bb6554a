using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace jp.sytelio.free.tugame
{
	/// <summary>
	/// Textures of the game's trains, made from a BMP whose palette the game has recoloured.
	/// </summary>
	public partial class TUTexture
	{
		/// <summary>
		/// For an 8-bit image, pixels of the palette slots listed in alpha are transparent, and
		/// replace holds pairs of slots (a, b): pixels of slot a take slot b's colour. replace may
		/// be null. Other images are taken as they are.
		/// </summary>
		public TUTexture(BMP b, int[] alpha, int[] replace)
		{
			if (b.getBitsPixel() != 8)
			{
				byte[] ba = new byte[b.m_sba.Length];
				System.Buffer.BlockCopy(b.m_sba, 0, ba, 0, ba.Length);
				m_bmp = new Bitmap(new Bitmap(new MemoryStream(ba)));
				return;
			}
			int[] map = new int[256];
			for (int i = 0; i < 256; i++)
			{
				map[i] = i;
			}
			for (int i = 0; replace != null && i + 1 < replace.Length; i += 2)
			{
				map[replace[i] & 0xFF] = replace[i + 1] & 0xFF;
			}
			int w = b.getWidth();
			int h = System.Math.Abs(b.getHeight());
			int[] argb = new int[w * h];
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					int c = b.getCode(x, y);
					argb[y * w + x] = (System.Array.IndexOf(alpha, c) >= 0) ? 0 : (b.getPalette(map[c]) | unchecked((int)0xFF000000));
				}
			}
			m_bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb);
			BitmapData bd = m_bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			for (int y = 0; y < h; y++)
			{
				System.Runtime.InteropServices.Marshal.Copy(argb, y * w, bd.Scan0 + y * bd.Stride, w);
			}
			m_bmp.UnlockBits(bd);
		}
	}
}
