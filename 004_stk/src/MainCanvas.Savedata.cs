using DataInputStream = nsj.DataInputStream;
using DataOutputStream = nsj.DataOutputStream;

/// <summary>
/// The save data lives in scratchpad 0 (nsj.Connector); pos is the byte it starts at.
/// </summary>
partial class MainCanvas : CanvasEx
{
	public DataInputStream openSavedataInput(int pos)
	{
		return nsj.Connector.openDataInputStream("scratchpad:///0;pos=" + pos);
	}

	public DataOutputStream openSavedataOutput(int pos)
	{
		// Connector opens the scratchpad for reading and writing; its stream is written through.
		return new DataOutputStream(new nsj.OutputStream(nsj.Connector.openInputStream("scratchpad:///0;pos=" + pos).m_s));
	}
}
