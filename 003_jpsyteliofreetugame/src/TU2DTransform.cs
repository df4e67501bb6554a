/*
 * Holds the 2D position that subclasses draw relative to. moveXY adds to it, the set methods
 * replace it, and each returns this so calls can be chained. wmTimer returns false unless a
 * subclass overrides it.
 */
using System.Runtime.InteropServices;	// MarshalAs

namespace jp.sytelio.free.tugame
{
	// 2次元グラフィックス
	public abstract class TU2DTransform : TU2DDraw
	{
		public float m_x;
		public float m_y;
		
		public abstract void draw(float x, float y);
		
		public
		TU2DTransform(float x, float y)
		{
			m_x = x;
			m_y = y;
		}
		
		public TU2DTransform(){}
		
		
		public TU2DTransform
		moveXY(float x, float y)
		{
			m_x += x;
			m_y += y;
			return this;
		}
		public TU2DTransform
		setXY(float x, float y)
		{
			m_x = x;
			m_y = y;
			return this;
		}

		public TU2DTransform
		setX(float x)
		{
			m_x = x;
			return this;
		}
		public TU2DTransform
		setY(float y)
		{
			m_y = y;
			return this;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool
		wmTimer()
		{
			return false;
		}
	}
}
