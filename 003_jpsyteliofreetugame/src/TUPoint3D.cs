/*
 * Three public float coordinates; fillRectangularParallelepiped takes two as opposite box corners.
 */
namespace jp.sytelio.free.tugame
{
    public class TUPoint3D
    {
        public float x, y, z;
    }
}
