/*
 * Provides static helpers for character width checks and for picking bits, bytes and 0-to-1 byte
 * values out of packed integers.
 */
using System.Runtime.InteropServices;

namespace jp.sytelio.free.tugame
{
    public class TULib
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isHankaku(
            [MarshalAs(UnmanagedType.U2)] char c)
        {
            // Characters from 0x100 through 0xFF60 count as wide; 'A' (0x41) is narrow.
            return !(c >= 0x100 && c <= 0xFF60);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isZenkaku(
            [MarshalAs(UnmanagedType.U2)] char c)
        {
            return !isHankaku(c);
        }
        public static int toBit(
            uint src,
            int pos,
            int bit)
        {
            // toBit(0xABCD, 4, 4) shifts right by 4 and keeps 4 bits, giving 0xC.
            return (int)(src >> pos) & ((1 << bit) - 1);
        }
        public static byte toByte(
            uint src,
            int pos)
        {
            return (byte)toBytei(src, pos);
        }
        public static int toBytei(
            uint src,
            int pos)
        {
            return (int)((int)src >> (pos << 3) & 0xFF);
        }
        public static float toFloat(
            uint src,
            int pos)
        {
            return (float)((float)toBytei(src, pos) / 255.0);
        }
        public static int orBitShiftR(
            int val,
            int count)
        {
            int i = 1;
            // Each pass ORs in val shifted by 1, 2, 4 and so on: 0x40 with count 3 becomes 0x60,
            // then 0x78, then 0x7F.
            for (; --count >= 0; val |= val >> i, i *= 2) ;
            return val;
        }
    }
}
