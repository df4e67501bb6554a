/// <summary>
/// Stack of screens. Only the top one, s_vCurrent, gets the timer ticks, input and paint; a screen
/// sets s_bClose to be popped (stk5k8a.wm_timer pops it), and the one beneath becomes current again.
/// </summary>
public class TUScreen
{
	public static SurfaceViewEx s_vCurrent;
	public static int s_bClose;
	public static System.Collections.Generic.Stack<SurfaceViewEx> s_vStack = new System.Collections.Generic.Stack<SurfaceViewEx>();
	public static void pushCurrent(SurfaceViewEx v)
	{
		if (s_vCurrent != null) s_vStack.Push(s_vCurrent);
		s_vCurrent = v;
	}
	public static void popCurrent()
	{
		s_vCurrent = s_vStack.Count > 0 ? s_vStack.Pop() : null;
	}
}
