/*
 * Draws a character buffer as 2D text, one glyph at a time, moving x right by each character's
 * width. An optional TUFont is made the shared current font before drawing and also drives the
 * width sums. Without one, the base class measures with the shared font's size, and m_color stays
 * null unless set, so glyphs take TUFont's uncoloured draw path.
 */
using System.Runtime.InteropServices;	// MarshalAs

namespace jp.sytelio.free.tugame
{
	public class TU2DCharArray : TUCharArray, TU2DDraw
	{
		private TUColor m_color;
		private TUFont m_tuf=null;
		
		public float m_fNumSize;
		public float m_fNumWidth;

		public
		TU2DCharArray(string s, TUFont tuf) : base(s)
		{
			set(tuf);
			m_color = new TUColor(-1);
		}
		
		public
		TU2DCharArray(char[] ca, TUFont tuf) : base(ca)
		{
			set(tuf);
			m_color = new TUColor(-1);
		}
		
		public
		TU2DCharArray(char[] ca, float font) : base(ca)
		{
		}
		
		public
		TU2DCharArray(char[] ca) : base(ca)
		{
		}
		
		public
		TU2DCharArray(int size, float font, float numsize, float numwidth)
		: base(size)
		{
			m_fNumSize = numsize;
			m_fNumWidth = numwidth;
		}
		
		public
		TU2DCharArray(int size, TUFont tuf) : base(size)
		{
			set(tuf);
		}

		public
		TU2DCharArray(int size) : base(size)
		{
		}
		
		
		// draw
		public virtual void
		draw(float x, float y)
		{
			if(m_tuf != null)
			{
				m_tuf.setFont();
			}
			// Stops at the array end or at the first NUL, which set(int, bool) writes after a
			// number shorter than the buffer.
			for(int i=0; i<length() && m_ca[i] != 0; ++i) {
				x += TUFont.draw(m_ca[i], m_color, x, y, getWidth(i));
			}
		}
		
	
		public override float
		getWidth(int off)
		{
			if(m_tuf == null) {
				return base.getWidth(off);
			}
			return getWidth(off, m_tuf.getWidth());
		}

		public override float
		getWidth()
		{
			if(m_tuf == null) {
				return base.getWidth();
			} else {
				// getLength counts characters at or above U+0100 as two units, so "A１" with font
				// width 24 gives 3 * 24 / 2 = 36.
				return getLength() * m_tuf.getWidth() / 2;
			}
		}
		
		public void
		set(TUFont tuf)
		{
			m_tuf = tuf;
		}

		public void
		set(TUColor c)
		{
			m_color = c;
		}
	}
}
