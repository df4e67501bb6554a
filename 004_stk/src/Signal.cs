/*
 * Manages a growable table of slot states where a negative entry marks a free slot; add reuses the
 * lowest free slot or grows the table by one, and remove frees a slot.
 */
using TUJLib = nstu.TUJLib;
class Signal {
    public static sbyte[] m_st;
    public static int add() {
        int num = 0;
        // Scans for the lowest free slot; if there is none, num ends equal to size, for example 3
        // for a full three-slot table.
        while (num < Signal.size() && Signal.isValid(num) != 0) {
            num++;
        }
        if (num == Signal.size()) {
            Signal.resize(num + 1);
        }
        Signal.m_st[num] = 5;
        return num;
    }
    public static byte isValid(int n) {
        byte result;
        if (n >= 0 && n < Signal.size() && Signal.m_st[n] >= 0) {
            result = 1;
        } else {
            result = 0;
        }
        return result;
    }
    public static byte remove(int n) {
        byte result;
        if (n < 0 || n >= Signal.size()) {
            result = 0;
        } else {
            Signal.m_st[n] = -1;
            result = 1;
        }
        return result;
    }
    public static void resize(int n) {
        Signal.m_st = TUJLib.arrayresize<sbyte>(Signal.m_st, n, -1);
    }
    public static void setSt(int n, int v) {
        if (Signal.isValid(n) != 0) {
            Signal.m_st[n] = (sbyte)v;
        }
    }
    public static int size() {
        int result;
        // A null table counts as empty, so the first add grows it to one slot.
        if (Signal.m_st == null) {
            result = 0;
        } else {
            result = Signal.m_st.Length;
        }
        return result;
    }
}
