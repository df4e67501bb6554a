/*
 * Holds a public x and y position as two floats.
 */
namespace jp.sytelio.free.tugame
{
    public class TUSprite
    {
        public float m_x, m_y;
    }
}
