/*
 * Rectangle shapes drawn through TUGraphicsOGL, either filled or outlined depending on m_bFill.
 */
namespace jp.sytelio.free.tugame
{
    public class TU2DRect : TU2DShape
    {
        public TU2DRect(float x, float y, float width, float height)
        {
            this.m_shape = new TUShape(x, y, width, height);
        }
        public TU2DRect(float width, float height)
        {
            this.m_shape = new TUShape(0, 0, width, height);
        }
        public TU2DRect()
        {
            this.m_shape = new TUShape();
        }

        /// <summary>
        /// The shape's own position is an offset from (x, y): a rect at (10, 5) drawn at (100, 50)
        /// has its top-left corner at (110, 55).
        /// </summary>
        public override void draw(float x, float y)
        {
            // The color is converted from m_color's ARGB value on every draw, so a color change
            // shows on the next draw.
            TUGraphicsOGL.setColor((uint)m_color.getARGB());
            if (m_bFill)
            {
                TUGraphicsOGL.fillRect(x + getX(), y + getY(), getWidth(), getHeight());
            }
            else
            {
                TUGraphicsOGL.drawRect(x + getX(), y + getY(), getWidth(), getHeight(), this.m_fStroke);
            }
        }
    }

    public class TU2DRoundRect : TU2DRect
    {
        public TU2DRoundRect(float x, float y, float width, float height, float aw, float ah)
            : base(x, y, width, height)
        {
        }
    }
}
