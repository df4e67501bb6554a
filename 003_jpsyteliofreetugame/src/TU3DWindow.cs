/*
 * Holds an optional 3D drawer and passes each draw call to its draw3D; with none set, draw does
 * nothing.
 */
namespace jp.sytelio.free.tugame
{

    public class TU3DWindow
    {
        private ITUDraw3D m_tud3d = null;

        public TU3DWindow(ITUDraw3D tud3d)
        {
            this.m_tud3d = tud3d;
        }

        public void draw()
        {
            if (m_tud3d != null)
            {
                m_tud3d.draw3D();
            }
        }

    }

}
