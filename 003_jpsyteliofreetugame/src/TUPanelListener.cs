using System.Windows.Forms;

namespace jp.sytelio.free.tugame
{
    /// <summary>
    /// What a panel tells its owner: paint (with the GL context current), load, size and mouse.
    /// </summary>
    public interface TUPanelListener
    {
        void wmPaint();
        void wmLoad();
        void wmSize();
        void wmMouseClick(MouseButtons mb, int x, int y);
        void wmMouseDoubleClick(MouseButtons mb, int x, int y);
        void wmMouseDown(MouseButtons mb, int x, int y);
        void wmMouseUp(MouseButtons mb, int x, int y);
        void wmMouseMove(MouseButtons mb, int x, int y);
    }
}
