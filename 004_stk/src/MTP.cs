/*
 * Holds one typed array and reports its size in bytes from the first non-null array in the order
 * sb, sw, sdw, sqw; for example, three sw entries give 6, and all arrays null gives -1.
 */
using System;
using dratanix;
using nstu;
using J_String = nsj.String;

public class MTP {
    public SByte[] sb;
    public Int16[] sw;              // short
    public int[] sdw;             // int
    public long[] sqw;            // long
    public J_String m_sName;
    public int m_typ;

    public int size() {
        int result;
        if (sb != null) {
            result = sb.Length;
        } else if (sw != null) {
            result = sw.Length * 2;
        } else if (sdw != null) {
            result = sdw.Length * 4;
        } else if (sqw != null) {
            result = sqw.Length * 8;
        } else {
            result = -1;
        }
        return result;
    }
}
