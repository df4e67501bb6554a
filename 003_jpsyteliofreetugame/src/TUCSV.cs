/*
 * Loads a comma-separated text file into a jagged string table and reads cells from it as text,
 * booleans, integers or signed bytes. The constructor reads every line through TUFile and splits
 * each one on commas, so quoted fields are not handled and rows may differ in length. The typed
 * readers all go through getTrim, and the bulk converters walk each row by its own length.
 */
using System.Collections.Generic;

namespace jp.sytelio.free.tugame
{
    public class TUCSV
    {
        /// <summary>
        /// One string array per file line, in file order.
        /// </summary>
        string[][] m_saa;

        public TUCSV(string filename)
        {
            this.m_saa = TUCSV.split(TUFile.readString(filename));
        }

        static public string[][] split(List<string> sv)
        {
            var saaRet = new string[sv.Count][];
            for (int i = 0; i < sv.Count; i++)
            {
                saaRet[i] = sv[i].Split(new char[] { ',' });
            }
            return saaRet;
        }

        public int column(int row)
        {
            return this.m_saa[row].Length;
        }

        /// <summary>
        /// Uses the width of the first row only, so size() is the row count times that width even
        /// when later rows differ.
        /// </summary>
        public int column()
        {
            return this.column(0);
        }

        public string get(int row, int clm)
        {
            return this.m_saa[row][clm];
        }

        public string[] get(int row)
        {
            return this.m_saa[row];
        }

        public sbyte getSByte(int row, int clm)
        {
            return System.Convert.ToSByte(getTrim(row, clm), 10);
        }

        public string getTrim(int row, int clm)
        {
            return this.get(row, clm).Trim();
        }

        public bool parseBool(int row, int clm)
        {
            string s = null;
            s = getTrim(row, clm);
            // After trimming, a cell is false only when it is empty or exactly "0", so " 0 " is
            // false and "00" is true.
            return s.Length > 0 && !s.Equals("0");
        }

        public int parseInt(int row, int clm)
        {
            string s = null;
            s = this.getTrim(row, clm);
            // The prefix test is case-sensitive: "0x1F" gives 31 and "0xFFFFFFFF" gives -1, while
            // "0X1F" falls through to the decimal parse.
            if (s.StartsWith("0x"))
            {
                s = s.Substring(2);
                return System.Convert.ToInt32(s, 16);
            }
            return System.Convert.ToInt32(s, 10);
        }

        public int size()
        {
            return this.row() * this.column();
        }

        public bool[][] toJagBool()
        {
            bool[][] bb = null;
            bb = new bool[row()][];
            for (int i = 0; i < row(); i++)
            {
                bb[i] = new bool[column(i)];
                for (int j = 0; j < column(i); j++)
                {
                    bb[i][j] = this.parseBool(i, j);
                }
            }
            return bb;
        }

        public List<List<sbyte>> toListSByte()
        {
            List<sbyte> ll = null;
            List<List<sbyte>> lc = null;
            lc = new List<List<sbyte>>();
            for (int i = 0; i < row(); i++)
            {
                ll = new List<sbyte>();
                for (int j = 0; j < column(i); j++)
                {
                    ll.Add(this.getSByte(i, j));
                }
                lc.Add(ll);
            }
            return lc;
        }

        public int row()
        {
            return this.m_saa.Length;
        }
    }
}
