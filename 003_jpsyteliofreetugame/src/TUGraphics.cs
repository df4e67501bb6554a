/*
 * Draws text with TextRenderer and captures font glyphs as pixel data. Every text overload funnels
 * to a single TextRenderer call without padding. The glyph readers take a 32-bit ARGB image from
 * getFontImage and reduce it to one bit mask per row or to a grey level per pixel, treating the
 * image as font.Size pixels square.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace jp.sytelio.free.tugame
{
    public partial class TUGraphics
    {
        static public void drawText(Bitmap bmp, string text, Font font, int x, int y, Color clr)
        {
            TUGraphics.drawText(Graphics.FromImage(bmp), text, font, x, y, clr);
        }

        static public void drawText(IDeviceContext dc, string text, Font font, int x, int y, Color clr)
        {
            Point pt = new Point(x, y);
            TUGraphics.drawText(dc, text, font, pt, clr);
        }

        static public void drawText(IDeviceContext dc, string text, Font font, Point pt, Color clr)
        {
            TextRenderer.DrawText(dc, text, font, pt, clr, TextFormatFlags.NoPadding);
        }

        static public IntPtr getBitmapDataAddress(Bitmap bmp, ImageLockMode ilm)
        {
            Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            // Locks the whole bitmap in its own pixel format and returns only the address of the
            // first scan line.
            return bmp.LockBits(rect, ilm, bmp.PixelFormat).Scan0;
        }

        static public IntPtr readBitmapDataAddress(Bitmap bmp)
        {
            return TUGraphics.getBitmapDataAddress(bmp, ImageLockMode.ReadOnly);
        }

        static public IntPtr getFontImageARGB(char wc, Font font)
        {
            return getFontImage(wc, font, PixelFormat.Format32bppArgb);
        }

        unsafe static public uint[] getFontImageBit(char wc, Font font)
        {
            uint[] fa = null;
            IntPtr ip = TUGraphics.getFontImageARGB(wc, font);
            uint* uip = (uint*)ip.ToPointer();
            int size = (int)(font.Size);

            fa = new uint[size];
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < Math.Min(32, size); x++)
                {
                    // A pixel counts as set when any of its four bytes is nonzero; pixel x goes to
                    // bit 31-x, so a pixel at x=0 gives 0x80000000 and columns past 32 are
                    // dropped.
                    int xc = *(int*)(uip + y * size + x);
                    if (xc != 0)
                    {
                        fa[y] |= (uint)(1 << (31 - x));
                    }
                }
            }
            return fa;
        }

        unsafe static public byte[,] getFontImageByte(char wc, Font font)
        {
            byte[,] fa = null;
            IntPtr ip = TUGraphics.getFontImageARGB(wc, font);
            uint* uip = (uint*)ip.ToPointer();
            int size = (int)(font.Size);
            int add;

            fa = new byte[size, size];
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    add = *(int*)(uip + y * size + x);
                    int rgbSum = (add & 0xff); add >>= 8;
                    rgbSum += (add & 0xff); add >>= 8;
                    rgbSum += (add & 0xff); add >>= 8;
                    rgbSum += (add & 0xff);
                    // The four channel bytes are averaged: opaque white sums to 1020 and gives
                    // 255, while opaque black 0xFF000000 gives 255>>2 = 63.
                    fa[y, x] = (byte)(rgbSum >> 2);
                }
            }
            return fa;
        }
    }
}
