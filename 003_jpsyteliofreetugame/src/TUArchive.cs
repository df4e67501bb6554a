using System;
using System.IO;
using System.Text;

namespace jp.sytelio.free.tugame
{
	/// <summary>
	/// Writes zip-style entries of stored data to a stream; no central directory or end record is
	/// written here.
	/// </summary>
	public class TUArchive
	{
	    private Stream m_s;

	    public TUArchive(string s)
	    {
	        // Create empties an existing file, so nothing of it is left after what is written.
	        this.m_s = File.Create(s);
	    }

	    public TUArchive(Stream s)
	    {
	        this.m_s = s;
	    }

	    /// <summary>
	    /// Flushes and closes the stream, which ends the file of the path constructor.
	    /// </summary>
	    public void close()
	    {
	        this.m_s.Close();
	    }

	    public void write(byte[] buf)
	    {
	        this.m_s.Write(buf, 0, buf.Length);
	    }

	    public void write(string val)
	    {
	        // Strings are written as ASCII, one byte per character, with no length prefix or
	        // terminator.
	        this.m_s.Write(getBytes(val), 0, length(val));
	    }

        public void write(short val)
        {
            // BitConverter follows machine byte order, which is little-endian on the usual Windows
            // targets, matching the zip format.
            this.m_s.Write(BitConverter.GetBytes(val), 0, 2);
        }

        public void write(int val)
        {
            this.m_s.Write(BitConverter.GetBytes(val), 0, 4);
        }

	    public void write(byte[] buf, string fname)
	    {
            // Field order follows a zip local file header: signature, version 10, flags, method 0
            // for stored, time, date, the data's CRC-32, the two sizes, the name length and the extra
            // length.
            write(0x04034B50);
            write((short)0x0A);
	        write((short) 0);
	        write((short) 0);
	        write((short) 0);
	        write((short) 0);
	        write(System.IO.Hashing.Crc32.Hash(buf));
	        // Stored data is uncompressed, so both the compressed and uncompressed sizes equal
	        // buf.Length.
	        write(buf.Length);
	        write(buf.Length);
	        write((short) length(fname));
	        write((short) 0);
	        write(fname);
            write(buf);
	    }

        public static int length(string s)
        {
            return getBytes(s).Length;
        }

	    public static byte[] getBytes(string s)
        {
            return Encoding.ASCII.GetBytes(s);
        }
	}
}
