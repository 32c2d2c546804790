// Stand-in for IIS Windows authentication, active only in directory (AD) mode: the visitor's account name comes
// from a Basic authorization header and Context.User becomes DOMAIN\account, as under Windows sign-in;
// a request without one is answered 401 with a Basic challenge. The password is not checked here.
using System;
using System.Security.Principal;
using System.Text;
using System.Web;

namespace Stubs
{
    public class WindowsSignInModule : IHttpModule
    {
        public void Init(HttpApplication app)
        {
            app.AuthenticateRequest += Authenticate;
        }

        public void Dispose()
        {
        }

        void Authenticate(object sender, EventArgs e)
        {
            if (!Helper.IsUseAd)
            {
                return;
            }
            HttpApplication app = (HttpApplication)sender;
            string header = app.Request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic "))
            {
                app.Response.StatusCode = 401;
                app.Response.SuppressFormsAuthenticationRedirect = true;
                app.Response.AddHeader("WWW-Authenticate", "Basic realm=\"VOTE\"");
                app.CompleteRequest();
                return;
            }
            string account = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(':')[0];
            app.Context.User = new GenericPrincipal(new GenericIdentity("VOTE\\" + account), new string[0]);
        }
    }
}
