/*
 * Loads a resource into a jagged string table through TUJLib.readResourceStringJag and reads cells
 * by row and column as strings, char arrays or sbytes. The column count comes from row 0, and
 * every row is read up to that count. A row shorter than row 0 therefore raises an index error.
 */
using System;

namespace nstu
{
	public class TUTSV:nsj.Object
	{
		public string[][] m_sja;
		public TUTSV(string fname)
		{
			m_sja = TUJLib.readResourceStringJag(fname);
		}
		
		public int column()
		{
			int i = m_sja[0].Length;
			return i;
		}
		
		public char[]  getCharArray(int row, int clm)
		{
			char[] ca = m_sja[row][clm].ToCharArray();
			return ca;
		}
		
		public sbyte getSBYTE(int row, int clm)
		{
			sbyte b = TUJLib.toSBYTE(m_sja[row][clm]);
			return b;
		}
		/// <summary>
		/// Converts up to len cells starting at clm and stops at column(); any slots not filled
		/// stay 0. With 5 columns, clm 3 and len 4, cells 3 and 4 fill ba[0] and ba[1].
		/// </summary>
		public sbyte[] getSBYTEArray(int row, int clm, int len)
		{
			int j;
			sbyte[] ba = null;
			ba = new sbyte[len];
			for (j = 0; clm < column() && len-- > 0; j++)
			{
				int i = clm;
				ba[j] = getSBYTE(row, i);
				clm++;
			}
			return ba;
		}
		public sbyte[] getSBYTEArray(int row)
		{
			sbyte[] ba = getSBYTEArray(row, 0, column());
			return ba;
		}
		public static sbyte[][] getSBYTEJag(string fn)
		{
			sbyte[][] bja = new TUTSV(fn).getSBYTEJag();
			return bja;
		}
		/// <summary>
		/// Converts the whole table, one sbyte row per string row.
		/// </summary>
		public sbyte[][] getSBYTEJag()
		{
			int i;
			sbyte[][] bja = null;
			bja = new sbyte[row()][];
			for (i = 0; i < row(); i++)
			{
				bja[i] = getSBYTEArray(i);
			}
			return bja;
		}
		public string getString(int row, int clm)
		{
			string s = m_sja[row][clm];
			return s;
		}
		
		public int row()
		{
			int n = m_sja.Length;
			return n;
		}
	}
}
