using dratanix;
/// <summary>
/// Base of every screen that TUScreen shows (MainCanvas through DJCanvas, and ListViewEx): it is
/// painted (paint), ticked (wm_timer returns the delay in ms to the next tick) and gets the mouse.
/// The mouse position is in TUBase.m_iMouseX/Y when a handler is called.
/// </summary>
public abstract class SurfaceViewEx : Frame
{
	/// <summary>
	/// 1 while a paint has been asked for and not yet done.
	/// </summary>
	public byte m_bWaitingPaint;
	public virtual int wm_timer()
	{
		return 300;
	}
	public virtual void wm_LButtonDown() { }
	public virtual void wm_LButtonUp() { }
	public virtual void wm_RButtonDown() { }
	public virtual void wm_MButtonDown() { }
	public virtual void wm_MouseMove() { }
	/// <summary>
	/// n is the number of wheel steps, positive away from the user.
	/// </summary>
	public virtual void wm_MouseWheel(int n) { }
}
