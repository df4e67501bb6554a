/*
 * Bundles a texture, a light and two views, and forwards the steps of shadow setup to them. Each
 * method returns this, so the calls can be chained.
 */
namespace jp.sytelio.free.tugame
{
    public class TUShadow
    {
        public TUTexture m_tex;
        public TULight m_light;
        public TUView m_viewShadow;
        public TUView m_viewCamera;
        public double[] m_daModelviewMatrix;

        public TUShadow Bind()
        {
            m_tex.Bind();
            return this;
        }

        public TUShadow Frustum()
        {
            // Frustum and Perspective both use m_viewShadow, not m_viewCamera, and pass true.
            m_tex.Frustum(m_viewShadow, true);
            return this;
        }

        public TUShadow LookAt(double centerx, double centery, double centerz, double upx, double upy, double upz)
        {
            // Stores the matrix returned by the light in m_daModelviewMatrix, replacing any
            // earlier one.
            m_daModelviewMatrix = m_light.LookAt(centerx, centery, centerz, upx, upy, upz);
            return this;
        }

        public TUShadow Perspective()
        {
            m_tex.Perspective(m_viewShadow, true);
            return this;
        }

        public TUShadow Viewport()
        {
            m_tex.Viewport(true);
            return this;
        }

    }

}
