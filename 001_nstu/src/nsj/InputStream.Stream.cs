namespace nsj
{
	public partial class InputStream
	{
		/// <summary>
		/// An InputStream where a .NET Stream is asked for (003's TUTexture reads images from one):
		/// the stream it reads from.
		/// </summary>
		public static implicit operator global::System.IO.Stream(InputStream @is)
		{
			return @is.m_s;
		}
	}
}
