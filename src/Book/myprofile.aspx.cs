/*
 * Shows the signed-in user's record in a DetailsView, and sends anyone whose UserHelper.GetUserId
 * is zero or less to the login page instead.
 */
using System;
using System.Web.Security;
using System.Web.UI.WebControls;

namespace Book
{
    public class MyProfile : System.Web.UI.Page
    {
        protected DetailsView dv_user;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (UserHelper.GetUserId <= 0)
            {
                FormsAuthentication.RedirectToLoginPage();
                // RedirectToLoginPage does not end the response, so this return is what skips the
                // data binding.
                return;
            }
            dv_user.DataSource = UsersHelper.GetUserInfoById(UserHelper.GetUserId);
            dv_user.DataBind();
        }
    }
}
