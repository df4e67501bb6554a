namespace jp.sytelio.free.tugame
{
    /// <summary>
    /// A focus holder; wmKeyPress returns true when it used the key press.
    /// </summary>
    public interface TUFocus
    {
        bool wmKeyPress();
    }
}
