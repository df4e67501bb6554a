/*
 * Holds perspective settings that TUTexture's Frustum and Perspective overloads read, and applies
 * them through TUGraphicsOGL.
 */
namespace jp.sytelio.free.tugame
{
	/** 
	 遠近感のある視点設定を行ったデータ補完クラス
	*/
	public class TUView
	{
		public double m_dFOVY;
		public double m_dSize;
		public double m_dNear;
		public double m_dFar;
		
		/**　視点設定を適用する。*/
		public TUView setPerspectiveView(double angle, double widthh, double heighth)
		{ // 視野角angleに近クリップ面までの距離を掛けて矩形の大きさを計算する
			// For example, angle 0.5 with m_dNear 2 gives 1.0, so widthh 4 stays 4.
			angle *= m_dNear;
			return setPerspectiveView(widthh * angle, heighth * angle);
		}
		
		/**　視点設定を適用する。*/
		public TUView setPerspectiveView(double widthh, double heighth)
		{
			TUGraphicsOGL.setPerspectiveView(widthh, heighth, m_dNear, m_dFar);
            return this;
		}
	}
}
