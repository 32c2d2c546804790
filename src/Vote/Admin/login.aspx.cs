/*
 * Admin login: the typed password is compared with the "password" app setting, and a match sets
 * Session "admin" before redirecting to default.aspx.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Vote.Admin
{
    public partial class Login : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            if (this.password.Text == System.Web.Configuration.WebConfigurationManager.AppSettings["password"].ToString())
            {
                // viewcom and viewvote check only that this session value is not null.
                Session["admin"] = "Admin";
                Response.Redirect("default.aspx");
            }
            else
            {
                // A wrong password registers an alert script under the key "error", and the user
                // stays on the login page.
                Page.RegisterClientScriptBlock("error", "<script>alert('密码不正确')</script>");
            }
        }
    }
}
