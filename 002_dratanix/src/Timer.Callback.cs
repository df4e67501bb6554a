namespace dratanix
{
	public partial class Timer
	{
		/// <summary>
		/// The timer started last, the one whose time s_lpTimeProc reports.
		/// </summary>
		public static Timer s_o;
		/// <summary>
		/// The timeSetEvent callback. It runs on the stand-in's timer thread, as a multimedia timer's
		/// callback runs on its own thread.
		/// </summary>
		public static LPTIMECALLBACK s_lpTimeProc = _timeProc;
		/// <summary>
		/// The id of the event start() set.
		/// </summary>
		public uint m_uiID;
		public void stop() {
			nsj.lib.timeKillEvent(m_uiID);
		}
		public static void _timeProc(uint uTimerID, uint uMsg, uint dwUser, uint dw1, uint dw2) {
			s_o.m_listener.timerExpired(s_o);
		}
	}
}
