/*
 * Reads a text file as Shift_JIS and returns its lines, either as an array or copied into a new
 * List<string> that TUCSV splits.
 */
using System.Text;
using System.Collections.Generic;
using System.IO;

namespace jp.sytelio.free.tugame
{
    public class TUFile
    {
        public static string[] readAllLines(string filename)
        {
            var saRet = File.ReadAllLines(filename, Encoding.GetEncoding("shift_jis"));
            return saRet;
        }

        public static List<string> readString(string filename)
        {
            var svRet = new List<string>(TUFile.readAllLines(filename));
            return svRet;
        }
    }
}
