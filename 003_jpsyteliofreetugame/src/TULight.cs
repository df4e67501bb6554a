namespace jp.sytelio.free.tugame
{
    /// <summary>
    /// A light seen as a camera, for shadow maps: it stands at its position and looks at a centre.
    /// </summary>
    public class TULight
    {
        public double m_dX, m_dY, m_dZ;

        /// <summary>
        /// Loads the light's view into the modelview matrix and returns that matrix (16 values,
        /// column-major).
        /// </summary>
        unsafe public double[] LookAt(double centerx, double centery, double centerz, double upx, double upy, double upz)
        {
            double[] da = new double[16];
            Module1.glMatrixMode(OpenGL.GL_MODELVIEW);
            Module1.glLoadIdentity();
            Module1.gluLookAt(m_dX, m_dY, m_dZ, centerx, centery, centerz, upx, upy, upz);
            fixed (double* dp = da)
            {
                Module1.glGetDoublev(0x0BA6, dp); // GL_MODELVIEW_MATRIX
            }
            return da;
        }
    }
}
