/*
 * Base for 2D shapes: holds colour, fill flag, stroke width and an optional TUShape whose bounds
 * are offset by the inherited position. draw(x, y) shifts the OpenGL matrix by (x, y), runs the
 * parameterless draw that subclasses override, then shifts back. The setters return this, so calls
 * can be chained.
 */
using System;

using System.Runtime.InteropServices;	// MarshalAs

namespace jp.sytelio.free.tugame
{
	// 2次元の図形を描画するクラス
	public class TU2DShape : TU2DTransform, TU2DDraw, TU2DSize
	{
		protected TUColor m_color;
		protected bool m_bFill;

		public bool m_bEnable = true;
		protected float m_fStroke = 1;


		protected TUShape m_shape;

		public
		TU2DShape(string x, string y)
		{
			// Parses with Convert.ToSingle, which throws on text that is not a number; this
			// constructor leaves m_color and m_shape null.
			m_x = Convert.ToSingle(x.Trim());
			m_y = Convert.ToSingle(y.Trim());
		}
		
		public
		TU2DShape(TUShape s)
		{
			m_shape = s;
		}

		public
		TU2DShape(float x, float y)
		{
			m_x = x;
			m_y = y;
			m_color = new TUColor(-1);
		}
		
		public TU2DShape()
		{
			m_color = new TUColor(-1);
		}
		


	// -------------------------------------

	
		public override void draw(float x, float y)
		{
			Gl.glTranslatef(x, y, 0);
			// The matrix is restored by the opposite translation rather than a push and pop, so
			// draw() must leave the matrix as it found it.
			draw();
			Gl.glTranslatef(-x, -y, 0);
		}

		public virtual void draw(){}
		
		public virtual float getHeight(){ return m_shape == null ? 0 : m_shape.getHeight(); }
		public virtual float getWidth(){ return m_shape == null ? 0 : m_shape.getWidth(); }
		/// <summary>
		/// Needs m_shape to be set, while getWidth and getHeight return 0 without it.
		/// </summary>
		public float getX(){ return (float)(m_shape.getX() + m_x); }
		public float getY(){ return (float)(m_shape.getY() + m_y); }


		public TU2DShape
		set(TUColor tuc)
		{
			return setColor(tuc.getARGB());
		}
	
		public TU2DShape
		setColor(uint argb)
		{
			// The cast keeps the bit pattern, so 0xFF00FF00 becomes a negative int with the same
			// ARGB bits.
			return setColor((int)argb);
		}

		public TU2DShape
		setColor(int argb)
		{
			m_color = new TUColor(argb);
			return this;
		}

		public TU2DShape
		setFill([MarshalAs(UnmanagedType.U1)]bool fill)
		{
			m_bFill = fill;
			return this;
		}

		public TU2DShape
		setStroke(float width)
		{
			m_fStroke = width;
			return this;
		}
	}
}
