/// <summary>
/// Colour helpers of Graphics3Dlib: the current GL colour from 0xRRGGBB.
/// </summary>
internal partial class Graphics3Dlib
{
	public static void m_glColor3f(int rgb)
	{
		Module1.glColor3f((rgb >> 16 & 255) / 255.0f, (rgb >> 8 & 255) / 255.0f, (rgb & 255) / 255.0f);
	}

	/// <summary>
	/// transparency is a percentage (Primitive.m_fTransparency), so 50 gives an alpha of 0.5.
	/// </summary>
	public static void m_glColor4f(int rgb, float transparency)
	{
		Module1.glColor4f((rgb >> 16 & 255) / 255.0f, (rgb >> 8 & 255) / 255.0f, (rgb & 255) / 255.0f, transparency / 100.0f);
	}
}
