using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace jp.sytelio.free.tugame
{
    public partial class TUGraphics
    {
        /// <summary>
        /// Last glyph bitmap; kept so that the address getFontImage returns stays valid until the
        /// next glyph.
        /// </summary>
        static Bitmap s_bmpFont;

        /// <summary>
        /// Draws wc in white on a clear square bitmap of font.Size pixels and returns its locked
        /// pixel address (rows of font.Size pixels).
        /// </summary>
        static public IntPtr getFontImage(char wc, Font font, PixelFormat pf)
        {
            int size = (int)(font.Size);
            Bitmap bmp = new Bitmap(size, size, pf);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                TUGraphics.drawText(g, wc.ToString(), font, 0, 0, Color.White);
            }
            if (s_bmpFont != null) s_bmpFont.Dispose();
            s_bmpFont = bmp;
            return TUGraphics.getBitmapDataAddress(bmp, ImageLockMode.ReadOnly);
        }
    }
}
