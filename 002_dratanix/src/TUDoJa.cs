// interfaces for TU-DoJa
namespace dratanix
{
  //! Soft key listener
  public interface SoftListener {
    //! Soft key pressed
    void _pressSoft(int key);
  }
  //! Timer listener
  public interface TimerListener
  {
    //! タイマー終了
    void timerExpired(Timer source);
  }
  // for TU3DLib
  public interface Graphics3D {
    /// <summary>
    /// TU3DLib.addLight always passes null for the transform.
    /// </summary>
    void addLight(Light light, Transform transform);
    void flushBuffer();
    /// <summary>
    /// TU3DLib.renderG3D passes the group returned by TU3DBuf.getGroup here.
    /// </summary>
    void renderObject3D(DrawableObject3D obj, Transform transform);
    void setTransform(Transform t);
    void setPerspectiveView(float zNear, float zFar, float angle);
    /// <summary>
    /// Takes an integer size; TU3DLib.setParallelView truncates its float arguments before calling.
    /// </summary>
    void setParallelView(int width, int height);
    /// <summary>
    /// TU3DLib.setFog passes a newly created Fog on each call.
    /// </summary>
    void setFog(Fog fog);
    /// <summary>
    /// Called through TU3DLib.checkLight.
    /// </summary>
    void _checkLight();
  };

  //! Interface for using OpenGL ES
  public interface GraphicsOGL
  {
    void beginDrawing();
    void endDrawing();

    // OpenGL ES API

    void glLoadIdentity();
    void glMatrixMode(int mode);
    void glFrustumf(float left, float right, float bottom, float top, float znear, float zfar);
    void glOrthof(float left, float right, float bottom, float top, float znear, float zfar);
    void glClear(int mask);
    void glLightfv(int light, int pname, float[] @params);
    void glTexSubImage2D(int target, int level, int xoffset, int yoffset, int width, int height, int format, int type, DirectBuffer pixels);
  };

}
