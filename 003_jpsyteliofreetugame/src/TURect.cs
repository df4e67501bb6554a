/*
 * A mutable rectangle: position x, y and size, all public floats.
 */
namespace jp.sytelio.free.tugame
{
    public class TURect
    {
        public float x, y, width, height;
    }
}
