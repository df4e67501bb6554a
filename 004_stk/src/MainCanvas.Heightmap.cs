/*
 * Loads a bitmap into the map's height levels from each pixel's BT.709 luminance, then
 * reclassifies map cells by height. The two loaders differ only in how luminance is scaled. Both
 * clip the copy to the map extent, flip it vertically and end with renewMap. CSVtoArray turns a
 * comma-separated string of integers into an array.
 */
using nstu;
using jp.sytelio.free.stk;
using J_String = nsj.String;
internal partial class MainCanvas : CanvasEx {
  public unsafe void loadBMP8(sbyte* fn) {
    nstu.TUBMP tubmp1;

    int k;
    nsj.InputStream inputStream = null;
    tubmp1 = null;
    inputStream = (nsj.InputStream)new nsj.FileInputStream(fn);
    tubmp1 = new nstu.TUBMP(inputStream);
    // The row limit is the smaller of the map's last row index and the bitmap's last row, so
    // neither side is overrun.
    if (Sub.s_iMY < tubmp1.getHeight() - 1) {
      k = Sub.s_iMY;
    } else {
      k = tubmp1.getHeight() - 1;
    }
    int j = k, i;
    // Bitmap row i goes to map row j - i, flipping the image: with j = 99, bitmap row 99 fills map
    // row 0.
    for (i = j; i >= 0; i--) {
      int m;
      if (Sub.s_iMX < tubmp1.getWidth() - 1) {
        m = Sub.s_iMX;
      } else {
        m = tubmp1.getWidth() - 1;
      }
      int n = m;
      int l = n;
      for (; l >= 0; l--) {
        // Luminance maps to -1280..1280, so Y = 0.5 gives level 0.
        Map.setSLv(j - i, l, (short)(int)(nstu.TUJLib.BT709_RGBtoY(tubmp1.getCode(l, i)) * 256.0 * 10.0D - 1280.0D));
      }
    }
    inputStream.close();
    renewMap();
  }

  public unsafe void loadBMP16(sbyte* fn) {
    nstu.TUBMP tubmp1;

    int k;
    nsj.InputStream inputStream = null;
    tubmp1 = null;
    inputStream = (nsj.InputStream)new nsj.FileInputStream(fn);
    tubmp1 = new nstu.TUBMP(inputStream);
    if (Sub.s_iMY < tubmp1.getHeight() - 1) {
      k = Sub.s_iMY;
    } else {
      k = tubmp1.getHeight() - 1;
    }
    int j = k, i;
    for (i = j; i >= 0; i--) {
      int m;
      if (Sub.s_iMX < tubmp1.getWidth() - 1) {
        m = Sub.s_iMX;
      } else {
        m = tubmp1.getWidth() - 1;
      }
      int n = m;
      int l = n;
      for (; l >= 0; l--) {
        // Luminance scaled to the full short range: 0 gives -32768, and 1 is capped at 32767.
        Map.setSLv(j - i, l, (short)System.Math.Min((int)(nstu.TUJLib.BT709_RGBtoY(tubmp1.getCode(l, i)) * 65536.0D - 32768.0D), 32767));
      }
    }
    inputStream.close();
    renewMap();
  }

  /// <summary>
  /// An empty string gives null. A field with no digits gives atoi's value, and a trailing comma
  /// ends the loop on the terminator.
  /// </summary>
  public unsafe int[] CSVtoArray(sbyte* s) {
    int[] c = null;

    if (*s == 0)
      return null;
    c = new int[0];
    while (*s != 0) {
      c = TUJLib.aht(c, Module1.atoi(s));
      sbyte* p = Module1.strchr(s, 44);

      if (p == null)
        break;
      s = p + 1;
    }
    return c;
  }

  public void renewMap() {
    int j;
    int i = Sub.s_iMY;
    // The pre-decrement visits rows s_iMY - 1 down to 0, one fewer than the loaders write.
    while (--i >= 0) {
      j = Sub.s_iMX;
      while (--j >= 0) {
        int k = Map.getMZMax(i, j);

        // Cells wholly below zero get type 0 and cells touching zero get 3. Sloped cells get 6 if
        // their height spread is under 100, else 3, and horizontal cells above zero keep their
        // type.
        if (k < 0) {
          jp.sytelio.free.stk.MapBase.setTyp(i, j, 0);
        } else if (Map.getMZMin(i, j) <= 0) {
          jp.sytelio.free.stk.MapBase.setTyp(i, j, 3);
        } else if (Map.isHorizontal(i, j) == 0) {
          Map.removeTanbo(i, j);
          if (Map.diffMZ(i, j) < 100) {
            jp.sytelio.free.stk.MapBase.setTyp(i, j, 6);
          } else {
            jp.sytelio.free.stk.MapBase.setTyp(i, j, 3);
          }
        }
      }
    }
  }

  public static char[] g_wca1 = new char[1];
  public static char[] g_wca3 = new char[3];
  public static char[] g_putTrainState_TN = new char[3];
  public static readonly J_String m_sIME = new J_String();
}
