/*
 * Checks the typed name and password with UsersHelper.Login, where any positive result counts as
 * success. On success the browser goes to the return URL that forms authentication gives (or its
 * default page), otherwise an alert reports the failure.
 */
using System;
using System.Web.Security;
using System.Web.UI.WebControls;

namespace Book
{
    public class Login : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected TextBox username;
        protected TextBox password;
        protected Button submit;

        protected void submit_Click(object sender, EventArgs e)
        {
            if (UsersHelper.Login(username.Text, password.Text) > 0)
            {
                Response.Redirect(FormsAuthentication.GetRedirectUrl(username.Text, true));
            }
            else
            {
                Helper.Result(this, "用户名或密码不正确");
            }
        }
    }
}
