/*
 * A Windows Forms window that hands its load, mouse and size events to the TUPanelListener in
 * m_tupl. Its key events go to the virtual wmKeyDown and wmKeyUp, which are empty here and act
 * only in subclasses that override them. m_tupl has to be assigned before the form loads or
 * receives mouse or size events, since each of those handlers calls it without a null check.
 * OnPaintBackground is left empty, so the background is not erased before painting. The class also
 * provides client-area sizing, window placement and a static center point.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace jp.sytelio.free.tugame
{
    public class TUPanelWF : Form
    {
        protected TUPanelListener m_tupl;

        /// <summary>
        /// Static, so it is shared by every TUPanelWF: once any instance calls setClientSize,
        /// setClientSizeFirst does nothing on all of them.
        /// </summary>
        public static bool s_bClientSize = false;

        public Graphics m_g;

        /// <summary>
        /// Bitmapの解像度を画面と同じにする
        /// </summary>
        /// <param name="bmp">解像度変更したいbitmap</param>
        public void clearResolution(Bitmap bmp)
        {
            // The Graphics is created on the first call and reused after that.
            if (m_g == null)
            {
                m_g = CreateGraphics();
            }
            // Giving the bitmap the screen DPI means that drawing it without a target size does
            // not rescale it because of a DPI mismatch.
            bmp.SetResolution(m_g.DpiX, m_g.DpiY);
        }

        /// <summary>
        /// KeyDownになったとき
        /// </summary>
        /// <param name="e">KeyDownしたキーのイベント</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Neither this nor OnKeyUp calls the base method, so handlers attached to the form's
            // KeyDown or KeyUp events are not raised; the key goes only to the wm methods.
            wmKeyDown(e.KeyCode);
        }
        /// <summary>
        /// KeyUpになったとき
        /// </summary>
        /// <param name="e">KeyUpしたキーのイベント</param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            wmKeyUp(e.KeyCode);
        }
        /// <summary>
        /// ウィンドウが作られた後
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Base runs first, so Load event subscribers see the event before the listener's
            // wmLoad.
            base.OnLoad(e);
            m_tupl.wmLoad();
        }
        /// <summary>
        /// マウスをクリックしたとき
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            // The listener is called before the base method, so it sees each mouse event before
            // any handler attached to the form's MouseClick event; the other mouse overrides below
            // keep the same order.
            m_tupl.wmMouseClick(e.Button, e.X, e.Y);
            base.OnMouseClick(e);
        }
        /// <summary>
        /// マウスをダブルクリックしたとき
        /// </summary>
        /// <param name="e">ダブルクリックしたボタン・場所のイベント</param>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            m_tupl.wmMouseDoubleClick(e.Button, e.X, e.Y);
            base.OnMouseDoubleClick(e);
        }
        /// <summary>
        /// マウスのボタンを押したとき
        /// </summary>
        /// <param name="e">押したボタン・場所のイベント</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            m_tupl.wmMouseDown(e.Button, e.X, e.Y);
            base.OnMouseDown(e);
        }
        /// <summary>
        /// マウスのボタンを離したとき
        /// </summary>
        /// <param name="e">離したボタン・場所のイベント</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            m_tupl.wmMouseUp(e.Button, e.X, e.Y);
            base.OnMouseUp(e);
        }
        /// <summary>
        /// マウスを動かしたとき（押して動かしたときも含む）
        /// </summary>
        /// <param name="e">押したボタン・場所のイベント。クリックはしていない場合はなし</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            m_tupl.wmMouseMove(e.Button, e.X, e.Y);
            base.OnMouseMove(e);
        }
        /// <summary>
        /// 背景を塗りつぶすとき
        /// </summary>
        /// <param name="e">特に何もしない</param>
        protected override void OnPaintBackground(PaintEventArgs e) { /* no drawing. */ }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            m_tupl.wmSize();
            // Invalidate asks for a repaint of the whole client area after the listener has
            // reacted to the new size.
            Invalidate();
        }
        /// <summary>
        /// Keydownされたとき
        /// </summary>
        /// <param name="key">押したキー</param>
        public virtual void wmKeyDown(Keys key)
        {
        }
        /// <summary>
        /// Keyupされたとき
        /// </summary>
        /// <param name="key">押したキー</param>
        public virtual void wmKeyUp(Keys key)
        {
        }
        /// <summary>
        /// ビューの高さを画素単位で返す
        /// </summary>
        /// <returns>ビューの高さ</returns>
        public int getHeightp()
        {
            int ret;
            // ClientSize excludes the border and title bar, so this is the drawable height in
            // pixels.
            Size size = ClientSize;
            ret = size.Height;
            return ret;
        }
        /// <summary>
        /// ビューの幅を画素単位で返す
        /// </summary>
        /// <returns>ビューの幅</returns>
        public int getWidthp()
        {
            int ret;
            Size size = this.ClientSize;
            ret = size.Width;
            return ret;
        }
        /// <summary>
        /// センターの設定
        /// </summary>
        /// <param name="x">センターのx座標</param>
        /// <param name="y">センターのy座標</param>
        /// <param name="z">センターのz座標</param>
        public static void setCenter(float x, float y, float z)
        {// static
            TUPanelWF.s_fCenterX = x;
            TUPanelWF.s_fCenterY = y;
            TUPanelWF.s_fCenterZ = z;
        }
        /// <summary>
        /// クライアント領域のサイズ変更
        /// </summary>
        /// <param name="width">クライアント領域の横方向の幅</param>
        /// <param name="height">クライアント領域の縦方向の幅</param>
        public void setClientSize(int width, int height)
        {
            // The flag is set before resizing. If the size actually changes, assigning ClientSize
            // runs OnSizeChanged, which notifies the listener and invalidates.
            s_bClientSize = true;
            Size clientSize = new Size(width, height);
            ClientSize = clientSize;
        }
        /// <summary>
        /// 1回目のみクライアント領域のサイズ変更
        /// </summary>
        /// <param name="width">クライアント領域の横方向の幅</param>
        /// <param name="height">クライアント領域の縦方向の幅</param>
        public void setClientSizeFirst( int width, int height)
        {
            // Example: a first call with 640x480 resizes the form and sets the flag; a later call
            // with 800x600 leaves the size as it is.
            if (!s_bClientSize)
            {
                setClientSize(width, height);
            }
        }

        /// <summary>
        /// 左上を (x, y) にしてウインドウを動かす
        /// </summary>
        public void setDesktopLocation(int x, int y)
        {
            // DesktopLocation is measured in desktop working-area coordinates, which leave out
            // areas such as the taskbar.
            Point loc = new Point(x, y);
            DesktopLocation = loc;
        }

        public static float s_fCenterX;

        public static float s_fCenterY;

        public static float s_fCenterZ;
    }
}
