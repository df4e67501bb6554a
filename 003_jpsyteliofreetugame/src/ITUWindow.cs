namespace jp.sytelio.free.tugame
{
    /// <summary>
    /// A window that TUWindowMgr keeps: drawn while enabled, ticked from newest to oldest.
    /// </summary>
    public interface ITUWindow
    {
        bool isEnable();
        void draw();
        void setEnable(bool b);
        bool wmTimer();
    }
}
