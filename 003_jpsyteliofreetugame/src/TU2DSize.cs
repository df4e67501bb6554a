namespace jp.sytelio.free.tugame
{
    /// <summary>
    /// A drawable with a size; panels use it to anchor items and to find the next line.
    /// </summary>
    public interface TU2DSize
    {
        float getWidth();
        float getHeight();
    }
}
