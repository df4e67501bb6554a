namespace jp.sytelio.free.tugame
{
    /// <summary>
    /// Holds no members of its own here, yet its static GL wrappers are called from the buffer and
    /// primitive classes.
    /// </summary>
    public class TUOGLBase
    {
    }
}
