/*
 * Wraps two network actions: a form-encoded HTTP POST that returns the start of the response body,
 * and handing a URL to the browser before ending the application.
 */
using System;
using nsj;
using nstu;

namespace dratanix
{
    #pragma warning disable 108

    public class DJLibNet : nsj.Object
    {
        public static sbyte[] httpPost(string url, sbyte[] prm)
        {
            sbyte[] ret = null; 
            HttpConnection hc = null; 
            nsj.OutputStream os = null; 
            nsj.InputStream i = null; 

            // One read into a 4096-byte buffer is made, so a longer body is cut off, and the
            // result is trimmed to the count read; any IOException yields null.
            ret = new sbyte[4096];
            try{
                hc = (HttpConnection) nsj.Connector.open(url, nsj.Connector.READ_WRITE, (byte)1);
                hc.setRequestMethod(HttpConnection.POST);
                hc.setRequestProperty("Content-Type", "application/x-www-form-urlencoded");

                os = hc.openOutputStream();
                os.write(prm);
                os.close();

                hc.connect();
                i = hc.openInputStream();
                int lsize = i.read(ret);
                i.close();
                hc.close();
                ret = TUJLib.arrayresize(ret, lsize);
            }catch (nsj.IOException){
                ret = null;
            }
            return ret;
        }

        public static sbyte[] httpPost(string url, nsj.String prm)
        {
            sbyte[] ret = httpPost(url, prm.getBytes());
            return ret;
        }

        public static void launch(string url)
        {
            string[] args;
            args = new string[1];
            args[0] = url;
            IApplication.getCurrentApp().launch(IApplication.LAUNCH_BROWSER, args);
            // The application terminates right after asking for the browser launch.
            IApplication.getCurrentApp().terminate();
        }
    }
}
