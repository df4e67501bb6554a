/*
 * Fetches an HTTP response through TUFile.connectHttp and returns its first read, at most 1024
 * bytes, as a string; an IOException yields null.
 */
using System;
using nsj;
using dratanix;
using J_String = nsj.String;
unsafe class ComLib
{
	unsafe internal static J_String connectHttp(sbyte* s, sbyte[] b)
	{
		HttpConnection c = null;
		J_String s2 = null;
		sbyte[] b2 = null;
		InputStream d = null;
		try
		{
			c = TUFile.connectHttp(s, b);
			b2 = new sbyte[1024];
			d = c.openInputStream();
			int i = d.read(b2);
			d.close();
			s2 = new J_String(b2, 0, i < 0 ? 0 : i);
			c.close();
		}
		catch(IOException)
		{
			return null;
		}
		return s2;
	}
}
