/*
 * Signs the current user out through UsersHelper.Logout and then always redirects to default.aspx.
 * Any exception from the logout call is swallowed, so the redirect still happens.
 */
#region

using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Zalvatro;

#endregion

namespace  Helpdesk
{
    public class Logout : Page
    {
        
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                UsersHelper.Logout();
            }
            catch (Exception)
            {

            }
            Response.Redirect("default.aspx");
        }
    }
}
