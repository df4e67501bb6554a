/*
 * Application class over Activity; getCurrentApp returns whatever s_o holds, and _wm_size records
 * the new size in TUBase.
 */
using dratanix;
using nstu;

public class IApplication :
		Activity {
	public static int LAUNCH_BROWSER = 1;

    public static IApplication s_o;
    public static IApplication getCurrentApp() {
        IApplication midlet3;
        midlet3 = s_o;
        return midlet3;
    }

    public unsafe static void _wm_size(int height, int width) {
        TUBase.s_iHeight = height;
        TUBase.s_iWidth = width;
    }
}
