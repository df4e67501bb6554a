namespace jp.sytelio.free.tugame
{
    /// <summary>
    /// A rectangle that takes mouse events; wmMouse gets the point relative to getX/getY and
    /// returns true when it used it.
    /// </summary>
    public interface TUMouseListener
    {
        float getX();
        float getY();
        float getWidth();
        float getHeight();
        bool wmMouse(int type, float x, float y);
    }
}
