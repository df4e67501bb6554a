/*
 * Keeps the shared graphics objects and window handles in static fields and turns the raw key
 * table m_sbaKey into a key bit mask. _getKeypadState is reached through DJCanvas.getKeypadState,
 * and CanvasEx.scanKey tests its result against the masks that initKey stores, so each bit set
 * here must match one of those masks. paint hands drawing to whichever view TUScreen.s_vCurrent
 * holds.
 */
using System;
using dratanix;
using nstu;

public unsafe class Activity {
    public static Graphics s_g = new Graphics();
    public static Graphics_GL s_gl = new Graphics_GL();
    public static Graphics3D s_g3 = new Graphics3D();

    public static HINSTANCE__* s_hInstance;	// WIN32 Instance
    public static HWND__* s_hWnd;

    /// <summary>
    /// Indexed by raw key number, with 512 entries; an entry above zero counts as held. Nothing in
    /// this class writes it, and _getKeypadState only reads it.
    /// </summary>
    public static SByte[] m_sbaKey = new SByte[0x200];

    public unsafe static int _getKeypadState() {
        int i3;
        // Each bit is set when the OR of its listed entries is above zero, so any one of several
        // entries can set the same bit.
        if ((m_sbaKey[82]
          | m_sbaKey[1]) > 0) {
            i3 = 1;
        } else {
            i3 = 0;
        }
        int i5;
        if ((m_sbaKey[79]
          | m_sbaKey[59]) > 0) {
            i5 = 1;
        } else {
            i5 = 0;
        }
        int i6;
        if ((m_sbaKey[80]
          | m_sbaKey[60]) > 0) {
            i6 = 1;
        } else {
            i6 = 0;
        }
        int i7;
        if ((m_sbaKey[81]
          | m_sbaKey[61]) > 0) {
            i7 = 1;
        } else {
            i7 = 0;
        }
        int i8;
        if ((m_sbaKey[75]
          | m_sbaKey[62]) > 0) {
            i8 = 1;
        } else {
            i8 = 0;
        }
        int i9;
        if ((m_sbaKey[76]
          | m_sbaKey[63]) > 0) {
            i9 = 1;
        } else {
            i9 = 0;
        }
        int i10;
        if ((m_sbaKey[77]
          | m_sbaKey[64]) > 0) {
            i10 = 1;
        } else {
            i10 = 0;
        }
        int i11;
        if ((m_sbaKey[71]
          | m_sbaKey[65]) > 0) {
            i11 = 1;
        } else {
            i11 = 0;
        }
        int i12;
        if ((m_sbaKey[72]
          | m_sbaKey[66]) > 0) {
            i12 = 1;
        } else {
            i12 = 0;
        }
        int i13;
        if ((m_sbaKey[73]
          | m_sbaKey[67]) > 0) {
            i13 = 1;
        } else {
            i13 = 0;
        }
        int i14;
        if ((m_sbaKey[28]
          | m_sbaKey[44]
          | m_sbaKey[284]) > 0) {
            i14 = 1;
        } else {
            i14 = 0;
        }
        int i15;
        if ((m_sbaKey[309]
          | m_sbaKey[45]) > 0) {
            i15 = 1;
        } else {
            i15 = 0;
        }
        int i16;
        if (m_sbaKey[78] > 0) {
            i16 = 1;
        } else {
            i16 = 0;
        }
        int i17;
        if ((m_sbaKey[55]
          | m_sbaKey[40]
          | m_sbaKey[68]) > 0) {
            i17 = 1;
        } else {
            i17 = 0;
        }
        int i18;
        if ((m_sbaKey[74]
          | m_sbaKey[4]
          | m_sbaKey[87]) > 0) {
            i18 = 1;
        } else {
            i18 = 0;
        }
        int i19;
        if (m_sbaKey[336] > 0) {
            i19 = 1;
        } else {
            i19 = 0;
        }
        int i20;
        if (m_sbaKey[328] > 0) {
            i20 = 1;
        } else {
            i20 = 0;
        }
        int i21;
        if (m_sbaKey[331] > 0) {
            i21 = 1;
        } else {
            i21 = 0;
        }
        int i22;
        if (m_sbaKey[333] > 0) {
            i22 = 1;
        } else {
            i22 = 0;
        }
        // Bits 0 to 11 and 16 to 22 are used, and bits 12 to 15 are never set. Example: entries 82
        // and 336 held and nothing else gives 1 + 524288 = 524289, which scanKey reads as slots 10
        // and 1, and also as slot 5, because m_iaKA[5] includes bit 0.
        int i23 = i3
        + i5 * 2
        + i6 * 4
        + i7 * 8
        + i8 * 16
        + i9 * 32
        + i10 * 64
        + i11 * 128
        + i12 * 256
        + i13 * 512
        + i14 * 1048576
        + i15 * 2097152
        + i16 * 4194304
        + i17 * 1024
        + i18 * 2048
        + i19 * 524288
        + i20 * 131072
        + i21 * 65536
        + i22 * 262144;
        return i23;
    }

    public static void paint(Graphics g) {
        SurfaceViewEx m_e3D;
        m_e3D = TUScreen.s_vCurrent;
        // With no current view, nothing is drawn for this call.
        if (m_e3D == null) return;
        m_e3D.paint(g);
    }
}
