using dratanix;
using J_String = nsj.String;
/// <summary>
/// The network half of the game's file helpers: the login POST body and the HTTP POST connection
/// (ComLib, MainCanvas.getPostHed).
/// </summary>
unsafe class TUFile
{
	/// <summary>
	/// a becomes the form body "id=..&amp;pass=..&amp;apl=..&amp;cmd=.." followed by "&amp;" and prm
	/// when prm is given.
	/// </summary>
	internal static void getPostHed(ref J_String a, J_String id, J_String pass, J_String apl, J_String cmd, J_String prm)
	{
		string s = "id=" + id._toString() + "&pass=" + pass._toString() + "&apl=" + apl._toString() + "&cmd=" + cmd._toString();
		if (prm != null) s = s + "&" + prm._toString();
		a = new J_String(s);
	}
	/// <summary>
	/// Opens a POST to the URL s with the body b and sends it; the caller reads the reply and
	/// closes the connection.
	/// </summary>
	internal static HttpConnection connectHttp(sbyte* s, sbyte[] b)
	{
		HttpConnection hc = (HttpConnection)nsj.Connector.open(new string(s), nsj.Connector.READ_WRITE, (byte)1);
		hc.setRequestMethod(HttpConnection.POST);
		hc.setRequestProperty("Content-Type", "application/x-www-form-urlencoded");
		nsj.OutputStream os = hc.openOutputStream();
		os.write(b);
		os.close();
		hc.connect();
		return hc;
	}
}
