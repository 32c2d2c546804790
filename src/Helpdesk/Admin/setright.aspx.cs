/*
 * Lets an administrator choose the roles of a single user, whose id comes from the id query
 * string. On the first GET the role picker is filled with every RoleName, the user's current roles
 * are preselected, and the user's display name is shown. The button saves the picker's selection
 * through UsersHelper.UpdateUserRoles.
 */
#region

using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Zalvatro;

#endregion

namespace  Helpdesk.Admin
{

    public class Setright : Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label lbl_username;
        protected Zalvatro.Controls.ListPicker ctlRoles;
        protected System.Web.UI.WebControls.Button Button1;

        /// <summary>
        /// Page_Load sets this on every request, including postbacks, and it runs before
        /// Button1_Click, so the click handler always sees the same user id.
        /// </summary>
        int uid = 0;


#region 页面设置
        protected void Page_Load(object sender, EventArgs e)
        {

            // int.Parse throws if id is missing or not a number, so the page needs a valid numeric
            // id.
            uid = int.Parse(Request.QueryString["id"]);
            if (!IsPostBack)
            {
                ctlRoles.DataSource = UsersHelper.GetAllRoles().DefaultView;
                ctlRoles.DataField = "RoleName";
                // The current roles come back as one comma-joined string. Splitting it gives names
                // to match against RoleName, and this must happen before DataBind.
                ctlRoles.SelectedItems = UsersHelper.GetUserRolesString(uid).Split(',');
                ctlRoles.DataBind();
                DataTable dt = UsersHelper.GetUserInfoById(uid);
                // When the id matches no user, the label stays empty.
                if (dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    lbl_username.Text = dr["displayname"].ToString();
                }
            }
        }
#endregion

        protected void Button1_Click(object sender, EventArgs e)
        {
            UsersHelper.UpdateUserRoles(uid, ctlRoles.SelectedItems);
            Helper.Result(this, "操作成功");
        }
    }


}
