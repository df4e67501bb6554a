using dratanix;
using nstu;
using jp.sytelio.free.stk;
using jp.sytelio.free.tugame;
using TUOGL = nstu.TUOGL;

/// <summary>
/// The 3D views of the map (m_sba[5] 2 and 3, the quarter views, and 4, the full 3D view, also
/// while a train, traveler or car is followed) and the normals of the buildings they draw.
/// </summary>
internal partial class MainCanvas : CanvasEx
{
  /// <summary>
  /// Draws the map in 3D around the view centre (m_la[15]/m_la[16] in thousandths, the height in
  /// m_lMCZ). The eye turns round it by m_swa[3] (half degrees), and rises by m_iVA against the
  /// 13856 of get3DPosY/X: the quarter views look along that line in parallel projection, the 3D
  /// view from m_swa[2] * 90 away in perspective, with the fog of renewBlockSize. A follow view
  /// (m_iTrainView above 0, m_bTravelerView, m_carView) looks from the followed object, m_iVV
  /// above it and m_iVH to its side, turned by m_iVR from its heading and tilted m_iVA / 100
  /// degrees from straight down. The city comes from Put3D:
  /// blocks not built yet are counted into m_iPut3DCreate, which wm_timer builds a few of per tick.
  /// Then trains, platforms and (but from a followed object) the cursor; the 2D projection is set
  /// back for the windows.
  /// </summary>
  public unsafe void putMap3D()
  {
    int v = m_sba[5] & 7;
    int w = getWidth();
    int h = getHeight();
    float cy = m_la[15] / 1000f;
    float cx = m_la[16] / 1000f;
    float cz = m_lMCZ / 1000f;
    // clears to sky blue with depth test, back-face culling and LIGHT0
    new Graphics3D(0.8f, 0.9f, 1.0f);
    Module1.glDisable(Module1.GL_CULL_FACE);
    byte follow = (byte)(m_iTrainView > 0 || m_bTravelerView != 0 || m_carView != null ? 1 : 0);
    if (follow != 0) {
      setPerspectiveView(10.0f, 32767.0f, w, h, 48.0f);
      float d = m_iVR;
      if (m_iTrainView > 0) {
        d += Train.getAngleYX360(m_iTrainIdx, 0);
      }
      float p = m_iVA / 100.0f;
      float ez = cz + m_iVV;
      // m_iVH to the right of the way the eye looks
      float ey = m_sdwa[15] - FastMath.cos(d) * m_iVH;
      float ex = m_sdwa[16] + FastMath.sin(d) * m_iVH;
      TUOGL.s_gluLookAt(ex, ey, ez, ex + FastMath.cos(d) * FastMath.sin(p) * 100, ey + FastMath.sin(d) * FastMath.sin(p) * 100, ez - FastMath.cos(p) * 100, 0, 0, 1);
    } else {
      float ly = get3DPosY();
      float lx = get3DPosX();
      float l = (float)nsj.Math.sqrt((double)ly * ly + (double)lx * lx + (double)m_iVA * m_iVA);
      if (v == 4) {
        setPerspectiveView(10.0f, 32767.0f, w, h, 48.0f);
        l = l / (m_swa[2] * 90);
      } else {
        // the shorter side shows as many cells as the tile map at this zoom
        int n = w < h ? w : h;
        setParallelView(m_swa[2] * m_swa[6] * 10 / 8 * w / n, m_swa[2] * m_swa[6] * 10 / 8 * h / n);
        l = l / 16000;
      }
      TUOGL.s_gluLookAt(cx + lx / l, cy + ly / l, cz + m_iVA / l, cx, cy, cz, 0, 0, 1);
    }
    if (m_bBuNorNow != 0) {
      TUGraphicsOGL.setLightAmbient(Module1.GL_LIGHT0, 0xFFFFFFFFu, 0.5f);
      TUGraphicsOGL.setLightDirectional(Module1.GL_LIGHT0, 0xFFFFFFFFu, 0.7f, 0.3f, 0.5f, 1.0f);
    }
    if (v == 4) {
      float* c = stackalloc float[4];
      c[0] = 0.8f;
      c[1] = 0.9f;
      c[2] = 1.0f;
      c[3] = 1.0f;
      TUGraphicsOGL.setFogLinear(m_fFogStart, m_fFogEnd, c);
    }
    // the transparency toggles (m_sba[27]) and the normals rebuild the cached blocks; the rail
    // colour by speed (m_sba[14]) is taken by the blocks built from now on
    Put3D.start(m_texMain[0], Put3D.s_exclusion, m_bBuNorNow, (byte)(m_sba[14] != 0 ? 1 : 0), m_sba[27]);
    m_iPut3DCreate = Put3D.putAll(0);
    putTrain3D();
    putForm3D();
    if (follow == 0) {
      putCursor3D();
    }
    Module1.glDisable(OpenGL.GL_FOG);
    Module1.glDisable(Module1.GL_DEPTH_TEST);
    Graphics_GL.initOGL();
  }

  /// <summary>
  /// Every car of every train on the rails, in its train's colour (setPrimitiveTrainClr): the
  /// spec's middle-car model between the ends, turned along the car, reversed cars backwards.
  /// </summary>
  public void putTrain3D()
  {
    for (int ti = 0; ti < Train.size(); ti++) {
      if (Train.isArrange(ti) == 0) {
        continue;
      }
      int typ = Train.m_Typ[ti];
      setPrimitiveTrainClr(typ, Train.m_Clr[ti]);
      for (int s = 0; Train.getRSIndex(ti, s) >= 0; s++) {
        TU3D t3 = TrainSpec.getTU3D(typ, Train.isMiddle(ti, s) != 0 ? 1 : 0);
        if (t3 == null) {
          continue;
        }
        Transform tr = new Transform();
        tr.translate(Train.getRCXf(ti, s), Train.getRCYf(ti, s), Train.getRCZf(ti, s));
        tr.rotate(0, 0, 1, Train.getAngleYX360(ti, s) + (Train.isReverse(ti, s) != 0 ? 180 : 0));
        renderObject3D(t3.getGroup(m_sba[5] >= 3 ? (byte)1 : (byte)0), tr);
      }
    }
  }

  /// <summary>
  /// Platforms and yards as flat strips beside their rail, as putFormH draws them on the route
  /// map: a third of a mesh to the side, half a mesh wide (yards a third of that).
  /// </summary>
  public void putForm3D()
  {
    for (int fb = 0; fb < FoBuild.size(); fb++) {
      if (FoBuild.isValid(fb) == 0) {
        continue;
      }
      int ri = FoBuild.getRI(fb);
      float fy = FoBuild.m_fy[fb];
      float fx = FoBuild.m_fx[fb];
      float ty = FoBuild.m_ty[fb];
      float tx = FoBuild.m_tx[fb];
      float l = (float)nsj.Math.sqrt((double)(ty - fy) * (ty - fy) + (double)(tx - fx) * (tx - fx));
      if (l == 0) {
        continue;
      }
      float uy = (ty - fy) / l;
      float ux = (tx - fx) / l;
      float a = m_swa[6] / 3.0f;
      float b = m_swa[6] / 2.0f;
      if (FoBuild.isYard(fb) != 0) {
        a = a / 3;
        b = b / 3;
      }
      // from a - b / 2 to a + b / 2 across the rail, a little over it
      float n0 = a - b / 2;
      float n1 = a + b / 2;
      int fz = Rail.getZ(ri, (int)fy, (int)fx) + 5;
      int tz = Rail.getZ(ri, (int)ty, (int)tx) + 5;
      PrimitiveEx pr = new PrimitiveEx(4, 1024, 1);
      pr.getColorArray()[0] = FoBuild.isYard(fb) != 0 ? 0x999999 : 0xFFFFFF;
      int[] va = pr.getVertexArray();
      va[0] = (int)(fx - uy * n0);  va[1] = (int)(fy + ux * n0);  va[2] = fz;
      va[3] = (int)(tx - uy * n0);  va[4] = (int)(ty + ux * n0);  va[5] = tz;
      va[6] = (int)(tx - uy * n1);  va[7] = (int)(ty + ux * n1);  va[8] = tz;
      va[9] = (int)(fx - uy * n1);  va[10] = (int)(fy + ux * n1); va[11] = fz;
      renderObject3D(pr, null);
    }
  }

  /// <summary>
  /// The cursor as a column over the ground: the point cursor (m_grCursorR) at m_sdwa[13],
  /// m_sdwa[14] while it is in use (m_bCursorR), else the mesh cursor (m_grCursorM) on the cell
  /// m_swa[4], m_swa[5]; and the cells a region selection collected in m_iaUseMesh.
  /// </summary>
  public void putCursor3D()
  {
    Transform tr = new Transform();
    if (m_bCursorR != 0) {
      tr.translate(m_sdwa[14], m_sdwa[13], Map.getZ_RYX(m_sdwa[13], m_sdwa[14]));
      renderObject3D(m_grCursorR, tr);
    } else if (Map.isMYX(m_swa[4], m_swa[5]) != 0) {
      tr.translate(m_swa[5] * m_swa[6] + m_swa[6] / 2, m_swa[4] * m_swa[6] + m_swa[6] / 2, Map.getMZ(m_swa[4], m_swa[5]));
      renderObject3D(m_grCursorM, tr);
    }
    for (int i = 0; m_iaUseMesh != null && i + 1 < m_iaUseMesh.Length; i += 2) {
      tr = new Transform();
      tr.translate(m_iaUseMesh[i + 1] * m_swa[6], m_iaUseMesh[i] * m_swa[6], Map.getMZ(m_iaUseMesh[i], m_iaUseMesh[i + 1]));
      renderObject3D(m_prSelectRegion, tr);
    }
  }

  /// <summary>
  /// The buildings, ground and rails of the 3D city with normals (nor 1, the lit views 3 and 4)
  /// or without (the quarter view 2): Put3D drops its cached blocks when this changes them.
  /// </summary>
  public void setPrimitiveBuilding(byte nor)
  {
    m_bBuNorNow = nor;
    Put3D.start(m_texMain[0], Put3D.s_exclusion, nor, (byte)(m_sba[14] != 0 ? 1 : 0), m_sba[27]);
  }
}
