/*
 * Sets a new password from a reset link: the uid and code from the query string and the typed
 * password go to UsersHelper.GetPwd, and an alert follows, which also redirects to login.aspx only
 * on success.
 */
using System;
using System.Web.UI.WebControls;

namespace Book
{
    public class Chagepwd : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected TextBox password;
        protected Button submit;

        protected void submit_Click(object sender, EventArgs e)
        {
            if (UsersHelper.GetPwd(int.Parse(Request.QueryString["uid"]), Request.QueryString["code"], password.Text))
            {
                Helper.Result(this, "密码已修改，请登录", "login.aspx");
            }
            else
            {
                Helper.Result(this, "验证码错误或已过期");
            }
        }
    }
}
