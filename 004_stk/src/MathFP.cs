/// <summary>
/// Fixed-point conversion for values already scaled to the game's integer units (1/1000), such as
/// the camera height MainCanvas.m_lMCZ.
/// </summary>
class MathFP
{
	internal static long toFP_(float f)
	{
		return (long)f;
	}
}
