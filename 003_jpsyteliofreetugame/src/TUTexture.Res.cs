using System.Drawing;
using System.IO;

namespace jp.sytelio.free.tugame
{
	/// <summary>
	/// Textures read from a BMP (or other image) file or stream.
	/// </summary>
	public partial class TUTexture
	{
		/// <summary>
		/// A "resource:///x" name is the file res/x beside the program; any other name is a file
		/// path. A missing file throws an IOException.
		/// </summary>
		public TUTexture(string name) : this(new MemoryStream(File.ReadAllBytes(name.StartsWith("resource:///") ? Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "res", name.Substring(12)) : name)))
		{
		}

		/// <summary>
		/// Reads the whole image from the stream, which stays open.
		/// </summary>
		public TUTexture(Stream s)
		{
			MemoryStream ms = new MemoryStream();
			s.CopyTo(ms);
			m_bmp = new Bitmap(new Bitmap(ms));
		}
	}
}
