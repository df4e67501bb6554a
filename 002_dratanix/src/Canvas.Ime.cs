namespace dratanix
{
	public abstract partial class Canvas
	{
		/// <summary>
		/// The IME edit box TUBase.imeOn opened for this canvas.
		/// </summary>
		public unsafe void* m_procIME;
	}
}
