namespace jp.sytelio.free.tugame
{
    /// <summary>
    /// Anything that draws itself at a position: shapes, text, images, chips and sprites.
    /// </summary>
    public interface TU2DDraw
    {
        void draw(float x, float y);
    }
}
