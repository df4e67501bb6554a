using System.Runtime.InteropServices;	// MarshalAs

namespace jp.sytelio.free.tugame
{
	//     2D用の楕円クラス
	public class TU2DEllipse : TU2DShape
	{
		/// <summary>
		/// The base no-argument constructor sets the colour to opaque white.
		/// </summary>
		public
		TU2DEllipse(float x, float y, float width, float height)
		{
		}
	}
}
