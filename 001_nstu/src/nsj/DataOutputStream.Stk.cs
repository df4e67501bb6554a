namespace nsj
{
	public partial class DataOutputStream
	{
		/// <summary>
		/// len shorts of b from off, each as writeShort (the form DataInputStream.read(short[]) reads).
		/// </summary>
		public void write(short[] b, int off, int len)
		{
			for (int i = off; i < off + len; i++)
			{
				writeShort(b[i]);
			}
		}
	}
}
