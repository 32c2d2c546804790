/*
 * Opens the response stream of an HTTP request to a URL, optionally through a proxy. The proxy
 * switch, address, port and credentials come from ~/app_data/proxy.xml. The caller must close the
 * returned stream.
 */
using System.Data;
using System.Data.SqlClient;
using Zalvatro;
using System.Net;
using System.IO;


public class VoteHelper
{ 
    public static Stream GetResponseStream(string url)
    {
        Stream s = null;
        DataTable dtconfig = Helper.ReadConfigXml("~/app_data/proxy.xml");
        bool isuseproxy = (Helper.ReadConfigValue(dtconfig,"isuseproxy").ToString()=="1") ;
        string ip = Helper.ReadConfigValue(dtconfig, "ip").ToString();
        // The port is parsed even when the proxy is off, so a non-numeric value throws before any
        // request is made.
        int port = int.Parse(Helper.ReadConfigValue(dtconfig, "port").ToString());
        string proxyusername = Helper.ReadConfigValue(dtconfig, "proxyusername").ToString();
        string proxypassword = Helper.ReadConfigValue(dtconfig, "proxypassword").ToString();
        if (isuseproxy )
        {
            WebProxy proxy = new WebProxy(ip, port);
            proxy.Credentials = new NetworkCredential(proxyusername, proxypassword);
            proxy.BypassProxyOnLocal = true;
            // Setting DefaultWebProxy changes the proxy for every later WebRequest in the process,
            // not just this one.
            WebRequest.DefaultWebProxy = proxy;
            WebRequest wrq = WebRequest.Create(url);
            // The 60-second timeout is set only on the proxy path. The direct path keeps the
            // default timeout.
            wrq.Timeout = 60 * 1000;
            HttpWebResponse hs = (HttpWebResponse)wrq.GetResponse();
            s = hs.GetResponseStream();
        }
        else
        {
            WebRequest wrq = WebRequest.Create(url);
            wrq.Credentials = CredentialCache.DefaultCredentials;
            HttpWebResponse hs = (HttpWebResponse)wrq.GetResponse();
            s = hs.GetResponseStream();
        }

        return s;
    }  
}
