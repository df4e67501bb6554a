namespace nstu
{
	public partial class GrphGDI
	{
		/// <summary>
		/// The font of a pixel size, made on first use and kept in s_hfa.
		/// </summary>
		public static unsafe HFONT__* getHFONT(int size)
		{
			if (s_hfa[size] == null)
			{
				s_hfa[size] = (HFONT__*)libGDI.createHFont(size, 0);
			}
			HFONT__* hf = s_hfa[size];
			return hf;
		}
	}
}
