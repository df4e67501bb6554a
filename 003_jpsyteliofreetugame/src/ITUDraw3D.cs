/*
 * Declares one void method, draw3D, with no parameters, for implementers to supply.
 */
namespace jp.sytelio.free.tugame
{
    public interface ITUDraw3D
    {
        void draw3D();
    }
}
