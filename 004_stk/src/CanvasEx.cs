/*
 * Turns the key bit mask from getKeypadState into press states for twenty slots. initKey loads the
 * slot masks. scanKey then runs once per frame with the elapsed time and updates a state per slot
 * in m_sbaKey and a timer per slot in m_swaKey. The isKey methods read slots 0 to 5 of that state.
 * All three arrays are static, so every instance shares them.
 */
using System;
using dratanix;

public abstract class CanvasEx : DJCanvas {
	public static CanvasEx s_ce;

    public static int[] m_iaKA = new int[20];
    public static SByte[] m_sbaKey = new SByte[20];
    public static Int16[] m_swaKey = new Int16[20];

    /// <summary>
    /// Must run before scanKey, because while the masks are still zero every slot reads as
    /// released. Slot 5 covers two bits (2097152 and bit 0), so either one sets it.
    /// </summary>
    public void initKey() {
        m_iaKA[0] = 131072;
        m_iaKA[1] = 0x80000;
        m_iaKA[2] = 65536;
        m_iaKA[3] = 262144;
        m_iaKA[4] = 1048576;
        m_iaKA[5] = 2097153;
        m_iaKA[6] = 1024;
        m_iaKA[7] = 2048;
        m_iaKA[8] = 2097152;
        m_iaKA[9] = 4194304;
        m_iaKA[10] = 1;
        m_iaKA[11] = 2;
        m_iaKA[12] = 4;
        m_iaKA[13] = 8;
        m_iaKA[14] = 16;
        m_iaKA[15] = 32;
        m_iaKA[16] = 64;
        m_iaKA[17] = 128;
        m_iaKA[18] = 256;
        m_iaKA[19] = 512;
    }

    /// <summary>
    /// Tests for state 1 only, so it fires on the first frame of a press and not on repeats;
    /// isKeySelect does the same, while the direction tests also accept state 2.
    /// </summary>
    public Byte isKeyCancel() {
        Byte result;
        if (m_sbaKey[5] == 1) {
            result = 1;
        } else {
            result = 0;
        }
        return result;
    }

    public Byte isKeyDown() {
        Byte result;
        if (m_sbaKey[1] != 0) {
            result = 1;
        } else {
            result = 0;
        }
        return result;
    }

    public Byte isKeyLeft() {
        Byte result;
        if (m_sbaKey[2] != 0) {
            result = 1;
        } else {
            result = 0;
        }
        return result;
    }

    public Byte isKeyRight() {
        Byte result;
        if (m_sbaKey[3] != 0) {
            result = 1;
        } else {
            result = 0;
        }
        return result;
    }

    public Byte isKeySelect() {
        Byte result;
        if (m_sbaKey[4] == 1) {
            result = 1;
        } else {
            result = 0;
        }
        return result;
    }

    public Byte isKeyUp() {
        Byte result;
        if (m_sbaKey[0] != 0) {
            result = 1;
        } else {
            result = 0;
        }
        return result;
    }

    public int scanKey(int ms) {
        int i;
        int i2;
        int result;
        int j = getKeypadState();
        int requested = ms;
        // Clamped to at least 1, so a held key always advances its timer.
        if (ms <= 1) {
            ms = 1;
        } else {
            ms = requested;
        }
        i = 0;
        while (i < 20) {
            if ((j
                    & m_iaKA[i]) == 0) {
                if (m_swaKey[i] > 0) {
                    m_swaKey[i] = 0;
                } else {
                    // While a key is released, its timer counts down by ms but stops at -32768, so
                    // the Int16 does not wrap.
                    if (ms < m_swaKey[i] + 32768) {
                        i2 = ms;
                    } else {
                        i2 = m_swaKey[i] + 32768;
                    }
                    m_swaKey[i] = (Int16)(m_swaKey[i] - i2);
                }
                m_sbaKey[i] = 0;
            } else {
                // State 1 is set only on a fresh press. Later frames give state 0 until the timer
                // reaches 192, then state 2 with the timer reset to 160. With ms = 16, the press
                // starts the timer at 16; the first repeat comes 11 frames later (16 + 16 * 11 =
                // 192), then every 2 frames (176, 192).
                if (m_sbaKey[i] == 0
                        && m_swaKey[i] <= 0) {
                    m_sbaKey[i] = 1;
                    m_swaKey[i] = (Int16)ms;
                } else {
                    m_swaKey[i] = (Int16)(m_swaKey[i] + ms);
                    if (m_swaKey[i] < 192) {
                        m_sbaKey[i] = 0;
                    } else {
                        m_sbaKey[i] = 2;
                        m_swaKey[i] = 160;
                    }
                }
            }
            i++;
        }

        result = j;
        return result;
    }
}
