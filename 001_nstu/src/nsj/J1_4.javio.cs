namespace nsj
{
	/// <summary>
	/// Byte input over a .NET stream. read() gives 0..255, or -1 at the end; read(b) gives the
	/// count read, or -1 at the end.
	/// </summary>
	public partial class InputStream : Object
	{
		public global::System.IO.Stream m_s;

		public InputStream(global::System.IO.Stream s)
		{
			m_s = s;
		}

		public virtual int read()
		{
			int b = m_s.ReadByte();
			return b;
		}

		public virtual int read(sbyte[] b)
		{
			int n = read(b, 0, b.Length);
			return n;
		}

		public virtual int read(sbyte[] b, int off, int len)
		{
			int n = m_s.Read((byte[])(object)b, off, len);
			if (n == 0 && len > 0)
			{
				n = -1;
			}
			return n;
		}

		public virtual long skip(long n)
		{
			long i = 0;
			if (m_s.CanSeek)
			{
				i = global::System.Math.Min(n, m_s.Length - m_s.Position);
				m_s.Seek(i, global::System.IO.SeekOrigin.Current);
				return i;
			}
			while (i < n && m_s.ReadByte() >= 0)
			{
				i++;
			}
			return i;
		}

		/// <summary>
		/// The bytes left, for a stream that knows its length; 0 for one that does not.
		/// </summary>
		public virtual int available()
		{
			int n = 0;
			if (m_s.CanSeek)
			{
				n = (int)(m_s.Length - m_s.Position);
			}
			return n;
		}

		public virtual void close()
		{
			m_s.Close();
		}
	}

	public class OutputStream : Object
	{
		public global::System.IO.Stream m_s;

		public OutputStream(global::System.IO.Stream s)
		{
			m_s = s;
		}

		public virtual void write(int b)
		{
			m_s.WriteByte((byte)b);
		}

		public virtual void write(sbyte[] b)
		{
			write(b, 0, b.Length);
		}

		public virtual void write(sbyte[] b, int off, int len)
		{
			m_s.Write((byte[])(object)b, off, len);
		}

		public virtual void close()
		{
			m_s.Close();
		}
	}

	/// <summary>
	/// A missing file throws FileNotFoundException, which is an IOException.
	/// </summary>
	public class FileInputStream : InputStream
	{
		public FileInputStream(string name) : base(_open(name, global::System.IO.FileMode.Open, global::System.IO.FileAccess.Read))
		{
		}

		public unsafe FileInputStream(sbyte* name) : this(new string(name))
		{
		}

		/// <summary>
		/// The folder of a file that may be made is made as needed.
		/// </summary>
		internal static global::System.IO.Stream _open(string name, global::System.IO.FileMode mode, global::System.IO.FileAccess access)
		{
			try
			{
				if (mode != global::System.IO.FileMode.Open)
				{
					global::System.IO.Directory.CreateDirectory(global::System.IO.Path.GetDirectoryName(global::System.IO.Path.GetFullPath(name)));
				}
				return new global::System.IO.FileStream(name, mode, access, global::System.IO.FileShare.ReadWrite);
			}
			catch (global::System.IO.IOException)
			{
				throw new FileNotFoundException();
			}
			catch (global::System.UnauthorizedAccessException)
			{
				throw new FileNotFoundException();
			}
		}
	}

	public class FileOutputStream : OutputStream
	{
		public FileOutputStream(string name) : base(FileInputStream._open(name, global::System.IO.FileMode.Create, global::System.IO.FileAccess.Write))
		{
		}

		public unsafe FileOutputStream(sbyte* name) : this(new string(name))
		{
		}
	}

	public class ByteArrayInputStream : InputStream
	{
		public ByteArrayInputStream(sbyte[] buf) : base(new global::System.IO.MemoryStream((byte[])(object)buf, false))
		{
		}
	}

	/// <summary>
	/// Reads Java's big-endian forms. Running out of bytes in the middle of a value throws
	/// EOFException.
	/// </summary>
	public class DataInputStream : InputStream
	{
		public InputStream m_is;

		public DataInputStream(InputStream @is) : base(@is.m_s)
		{
			m_is = @is;
		}

		public override int read()
		{
			int b = m_is.read();
			return b;
		}

		public override int read(sbyte[] b, int off, int len)
		{
			int n = m_is.read(b, off, len);
			return n;
		}

		/// <summary>
		/// Fills v with big-endian shorts and returns how many were read.
		/// </summary>
		public int read(short[] v)
		{
			int i;
			for (i = 0; i < v.Length; i++)
			{
				v[i] = readShort();
			}
			return i;
		}

		public override long skip(long n)
		{
			long i = m_is.skip(n);
			return i;
		}

		public override int available()
		{
			int n = m_is.available();
			return n;
		}

		public override void close()
		{
			m_is.close();
		}

		private int _readU8()
		{
			int b = m_is.read();
			if (b < 0)
			{
				throw new EOFException();
			}
			return b;
		}

		public sbyte readByte()
		{
			sbyte b = (sbyte)_readU8();
			return b;
		}

		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U2)]
		public char readChar()
		{
			char c = (char)readShort();
			return c;
		}

		public short readShort()
		{
			int b0 = _readU8();
			short s = (short)(b0 << 8 | _readU8());
			return s;
		}

		public int readInt()
		{
			int i = readShort() << 16;
			i = i | (readShort() & 0xffff);
			return i;
		}

		public long readLong()
		{
			long l = (long)readInt() << 32;
			l = l | (readInt() & 0xffffffffL);
			return l;
		}
	}

	/// <summary>
	/// Writes Java's big-endian forms.
	/// </summary>
	public partial class DataOutputStream : OutputStream
	{
		public OutputStream m_os;

		public DataOutputStream(OutputStream os) : base(os.m_s)
		{
			m_os = os;
		}

		public override void write(int b)
		{
			m_os.write(b);
		}

		public override void write(sbyte[] b, int off, int len)
		{
			m_os.write(b, off, len);
		}

		public override void close()
		{
			m_os.close();
		}

		public void writeByte(int v)
		{
			write(v);
		}

		public void writeShort(int v)
		{
			write(v >> 8);
			write(v);
		}

		public void writeInt(int v)
		{
			writeShort(v >> 16);
			writeShort(v);
		}

		public void writeLong(long v)
		{
			writeInt((int)(v >> 32));
			writeInt((int)v);
		}
	}

	public interface Connection
	{
		void close();
	}

	/// <summary>
	/// The Generic Connection Framework's opener. resource:///path is a file under the folder
	/// res/ beside the program (the data that ships with it); scratchpad:///n;pos=p is the file
	/// scratchpad_n.bin in the folder data/ beside the program, made when missing and opened at
	/// byte p; http(s) URLs go through System.Net; any other name is a plain file. A file that is
	/// not there throws an IOException.
	/// </summary>
	public class Connector : Object
	{
		public const int READ_WRITE = 3;

		public static string s_sResDir = global::System.IO.Path.Combine(global::System.AppDomain.CurrentDomain.BaseDirectory, "res") + "/";
		public static string s_sDataDir = global::System.AppDomain.CurrentDomain.BaseDirectory + "data/";

		public static Connection open(string name, int mode, byte timeouts)
		{
			if (name.StartsWith("http://") || name.StartsWith("https://"))
			{
				Connection c = new HttpConnectionNet(name);
				return c;
			}
			throw new ConnectionNotFoundException();
		}

		public static InputStream openInputStream(string name)
		{
			global::System.IO.Stream s;
			if (name.StartsWith("resource:///"))
			{
				s = FileInputStream._open(s_sResDir + name.Substring(12), global::System.IO.FileMode.Open, global::System.IO.FileAccess.Read);
			}
			else if (name.StartsWith("scratchpad:///"))
			{
				// "scratchpad:///0;pos=16": scratchpad 0, from byte 16.
				string[] sa = name.Substring(14).Split(';');
				s = FileInputStream._open(s_sDataDir + "scratchpad_" + sa[0] + ".bin", global::System.IO.FileMode.OpenOrCreate, global::System.IO.FileAccess.ReadWrite);
				if (sa.Length > 1 && sa[1].StartsWith("pos="))
				{
					s.Seek(long.Parse(sa[1].Substring(4)), global::System.IO.SeekOrigin.Begin);
				}
			}
			else
			{
				s = FileInputStream._open(name, global::System.IO.FileMode.Open, global::System.IO.FileAccess.Read);
			}
			InputStream @is = new InputStream(s);
			return @is;
		}

		public static DataInputStream openDataInputStream(string name)
		{
			DataInputStream dis = new DataInputStream(openInputStream(name));
			return dis;
		}
	}

	/// <summary>
	/// An HTTP request through System.Net: the body written to openOutputStream is sent by
	/// connect, and openInputStream reads the reply. A failed request throws IOException.
	/// </summary>
	public class HttpConnectionNet : Object, dratanix.HttpConnection
	{
		public global::System.Net.HttpWebRequest m_req;
		public global::System.IO.MemoryStream m_body;
		public global::System.Net.WebResponse m_res;

		public HttpConnectionNet(string url)
		{
			m_req = (global::System.Net.HttpWebRequest)global::System.Net.WebRequest.Create(url);
		}

		public void setRequestMethod(string method)
		{
			m_req.Method = method;
		}

		public void setRequestProperty(string key, string value)
		{
			if (key == "Content-Type")
			{
				m_req.ContentType = value;
			}
			else
			{
				m_req.Headers[key] = value;
			}
		}

		public OutputStream openOutputStream()
		{
			m_body = new global::System.IO.MemoryStream();
			OutputStream os = new OutputStream(m_body);
			return os;
		}

		public void connect()
		{
			try
			{
				if (m_body != null)
				{
					byte[] ba = m_body.ToArray();
					using (global::System.IO.Stream s = m_req.GetRequestStream())
					{
						s.Write(ba, 0, ba.Length);
					}
				}
				m_res = m_req.GetResponse();
			}
			catch (global::System.Net.WebException)
			{
				throw new IOException();
			}
		}

		public InputStream openInputStream()
		{
			if (m_res == null)
			{
				connect();
			}
			InputStream @is = new InputStream(m_res.GetResponseStream());
			return @is;
		}

		public void close()
		{
			if (m_res != null)
			{
				m_res.Close();
			}
		}
	}
}
