using nstu;
/// <summary>
/// The ground of a block and the lit material colour.
/// </summary>
internal partial class Put3D
{
  /// <summary>
  /// One ground tile per map cell of the block, at the cell's mean height; a road cell gets the
  /// road mesh instead: the crossing, the curve or the straight piece turned to the road's
  /// direction. Positions are relative to the block's origin, like addObject3D.
  /// </summary>
  public void addObject3DGround(byte nor, int by, int bx)
  {
    int n = s_iBlockSize / Map.m_ms;
    for (int my = by * n; my < by * n + n; my++) {
      for (int mx = bx * n; mx < bx * n + n; mx++) {
        if (Map.isMYX(my, mx) == 0) {
          continue;
        }
        int z = Map.getMZ(my, mx);
        int y = my * Map.m_ms - getRY();
        int x = mx * Map.m_ms - getRX();
        if (Map.isRoad(my, mx) == 0) {
          m_3dg.addElement(s_3dGround, nor, z, y, x, 0.0D, 0.0D, 1.0D, 1.0D, 8960819);
        } else if (Map.isRoadCross(my, mx) != 0) {
          m_3dg.addElement(s_3dRoadC, nor, z, getY_my(my), getX_mx(mx), 0.0D);
        } else if (Map.isRoadCurve(my, mx) != 0) {
          m_3dg.addElement(s_3dRoadL, nor, z, getY_my(my), getX_mx(mx), Map.getRoadAngle(my, mx) * System.Math.PI / 180.0D);
        } else {
          m_3dg.addElement(s_3dRoadH, nor, z, getY_my(my), getX_mx(mx), Map.getRoadD(my, mx) * System.Math.PI / 180.0D);
        }
      }
    }
  }

  /// <summary>
  /// Sets the lit material (ambient and diffuse) to 0xRRGGBB with the given alpha.
  /// </summary>
  public static void m_glMaterialfv(int rgb, float alpha)
  {
    TUOGL.m_glMaterialfv(rgb, alpha);
  }
}
