/*
 * Static front end for 3D drawing. It holds one shared Graphics3D, a reusable Transform, the
 * parallel-view size and the fog, and forwards calls to that Graphics3D or to TUOGL. setGraphics3D
 * must run before any method that uses s_g3d. Model drawing goes from render(TUModel) to
 * TUModel.getTU3DBuf and then to render(TU3DBuf), which tries renderOGL and falls back to
 * renderG3D when it returns 0.
 */
using nsj;
using nstu;

namespace dratanix
{

//! 3D周りの管理クラス
public class TU3DLib : nsj.Object {
  public static Graphics3D s_g3d;
  /// <summary>
  /// Shared scratch transform: renderTranslate and renderTranslateRotate reset and overwrite it on
  /// every call, so it only holds the last placement.
  /// </summary>
  public static Transform s_tra = new Transform();

  /// <summary>
  /// Passed to TU3DBuf.getGroup; renderG3D replaces 0 with 1 before using it.
  /// </summary>
  public static float s_ma;
  /// <summary>
  /// Last parallel-view size, truncated to int by setParallelView and reset to 0 whenever
  /// setGraphics3D switches to a different Graphics3D.
  /// </summary>
  public static int s_iPVWidth,
		    s_iPVHeight;

  public static float s_fFontSize;

  public static Fog s_fog;

  //! ライトを追加
  public static void addLight(Light li) {
    // The light is added with a null transform.
    s_g3d.addLight(li, null);
  }
  //! ライト設定
  public static void checkLight() {
    s_g3d._checkLight();
  }
  //! 画面クリア
  public static void clear() {
    TUOGL.clear();
  }
  //! 画面消去色
  public static void clearColor(int argb) {
  }
  //! 画面消去色ARGB1555
  public static void clearColorARGB1555(int a, int r, int g, int b) {
  }
  //! 2D線画
  public static void drawLine(float startX, float startY, float stopX, float stopY, int argb, float ps) {
    TUOGL.drawLine(startX, startY, stopX, stopY, argb, ps);
  }
  //! 2D矩形描画、塗りつぶし
  public static void fillRect(float x, float y, float width, float height, int argb) {
    TUOGL.fillRect(x, y, width, height, argb);
  }
  //! 画面切替え
  public static void flushBuffer() {
    s_g3d.flushBuffer();
  }
  //! グラフィクスの取得
  public static Graphics getGraphics() {
    return (Graphics)s_g3d;
  }
  //! 視点設定
  public static void lookAt(float px, float py, float pz, float lx, float ly, float lz, float ux, float uy, float uz) {
    TUOGL.s_gluLookAt(px,py,pz, lx,ly,lz, ux,uy,uz);
  }
  //! TU3DBufを3次元描画
  public static void render(TU3DBuf t3, Transform tra) {
    // renderOGL returns 0 as shown, so drawing goes through renderG3D.
    if(renderOGL(t3, tra) == 0) {
      renderG3D(t3, tra);
    }
  }
  //! TUModelを3次元描画
  public static void render(TUModel tm, Transform tra, int nor) {
    render(tm.getTU3DBuf(nor), tra);
  }
  //! 座標指定して描画
  public static void renderTranslate(TUModel tm, float x, float y, float z, int nor) {
    if(tm==null) {
      return;
    }
    s_tra.setIdentity();
    s_tra.translate(x, y, z);
    render(tm, s_tra, nor);
  }
  //! 座標，オブジェクト自身回転指定して描画
  public static void renderTranslateRotate(TUModel tm, float x, float y, float z, float rx, float ry, float rz, float a, int nor) {
    if(tm==null) {
      return;
    }
    s_tra.setIdentity();
    s_tra.translate(x, y, z);
    // The translation is applied before the rotation on the same transform.
    s_tra.rotate(rx, ry, rz, a);
    render(tm, s_tra, nor);
  }
  //! OpenGL ES対応端末で、OpenGL ESで3次元描画
  public static byte renderOGL(TU3DBuf t3, Transform tra) {
    byte ret = 0;
    return ret;
  }
  //! OpenGL ES対応端末でなくても、Graphics3D(jsr184)で3次元描画
  public static byte renderG3D(TU3DBuf t3, Transform tra) {
    // Returns 0 without drawing when no Graphics3D is set or the buffer is null; getTU3DBuf yields
    // null when a model has no triangles for the requested normal type.
    if(s_g3d==null || t3==null) {
      return 0;
    }
    if(s_ma==0)
    {
      s_ma = 1;
    }
    s_g3d.renderObject3D(t3.getGroup(s_ma), tra);
    return 1;
  }
  //! OpenGL ES対応端末(beta)
  //!	rgb:フォグ色
  //!	linear:0:指数関数で霧を描画、1:線形関数で霧を描画
  public static void setFog(int rgb, byte linear) {
    // Each call replaces s_fog with a new Fog; setFogDensity and setFogLinear act on s_fog, so
    // setFog must have run first or they dereference null.
    s_fog = new Fog();
    s_fog.setColor(rgb);
    if(linear != 0)
    {
      s_fog.setMode(Fog.LINEAR);
    }
    else
    {
      s_fog.setMode(Fog.EXPONENTIAL);
    }
    s_g3d.setFog(s_fog);
  }
  //! OpenGL ES対応端末(beta)
  //! Set fog parameter density.
  public static void setFogDensity(float density) {
    s_fog.setDensity(density);
  }
  //! OpenGL ES対応端末(beta)
  //! Set fog parameter znear, zfar.
  public static void setFogLinear(float znear, float zfar) {
    s_fog.setLinear(znear, zfar);
  }
  //! Graphics3Dを指定設定
  public static void setGraphics3D(Graphics3D g) {
    // Only a different object resets the stored view size; passing the same one keeps it.
    if(s_g3d!=g) {
      s_g3d = g;
      s_iPVWidth = 0;
      s_iPVHeight = 0;
    }
  }
  //! Graphicsを指定設定
  public static void setGraphics3D(Graphics g) {
    setGraphics3D((Graphics3D)g);
  }
  //! 平行投影ビュー設定
  public static void setParallelView(float width, float height) {
    // The cast truncates, so for example 240.9 becomes 240.
    s_iPVWidth = (int)width;
    s_iPVHeight = (int)height;
    s_g3d.setParallelView((int)width, (int)height);
  }
  //! 透視投影ビュー設定
  public static void setPerspectiveView(float zNear, float zFar, float angle) {
    s_g3d.setPerspectiveView(zNear, zFar, angle);
  }
  //! TransformをGraphics3Dに設定
  public static void setTransform(Transform t) {
    s_g3d.setTransform(t);
  }
}
}
