/// <summary>
/// Colour helpers of Graphics3Dlib: the current GL colour from 0xRRGGBB.
/// </summary>
internal partial class Graphics3Dlib
{
	public static void m_glColor3f(int rgb)
	{
		nstu.TUOGL.setColorRGB(rgb);
	}

	/// <summary>
	/// transparency is a percentage (Primitive.m_fTransparency), so 50 gives an alpha of 0.5.
	/// </summary>
	public static void m_glColor4f(int rgb, float transparency)
	{
		nstu.TUOGL.setColorRGB(rgb, (int)(transparency * 255 / 100));
	}
}
