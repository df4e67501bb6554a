/*
 * Holds a rectangle's x, y, width and height, set only by the constructor and read through
 * getters; the parameterless constructor leaves all four at zero.
 */
namespace jp.sytelio.free.tugame
{
    public class TUShape
    {
        float m_fX, m_fY, m_fWidth, m_fHeight;

        public TUShape(float x, float y, float width, float height)
        {
            this.m_fX = x;
            this.m_fY = y;
            this.m_fWidth = width;
            this.m_fHeight = height;
        }

        public TUShape()
        {
        }

        public float getHeight()
        {
            return this.m_fHeight;
        }

        public float getWidth()
        {
            return this.m_fWidth;
        }

        public float getX()
        {
            return this.m_fX;
        }

        public float getY()
        {
            return this.m_fY;
        }
    }
}
