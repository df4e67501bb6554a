/*
 * Declares an HTTP connection contract on top of nsj.Connection, with request method, headers,
 * connect, input and output streams and close, plus a POST method-name constant.
 */
namespace dratanix
{
	public interface HttpConnection:nsj.Connection
	{
		void  close();
		void  connect();
		void  setRequestMethod(string method);
		void  setRequestProperty(string key, string value);
		nsj.InputStream openInputStream();
		nsj.OutputStream openOutputStream();
		
		new static string POST = "POST";
	}
}
