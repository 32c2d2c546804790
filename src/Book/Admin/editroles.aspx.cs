/*
 * Lets an administrator list, rename, delete and add user roles in the RoleList grid, with all
 * reads and writes going through UsersHelper. Every handler that changes roles calls
 * Helper.Refresh with the "users_roles_" prefix and then Bind, so the grid is rebuilt after each
 * change. The add panel is hidden while a row is in edit mode and shown again when editing ends
 * through update, delete or cancel.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace Book.Admin
{
    public partial class Editroles : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request lets the grid keep its rows across postbacks, so
            // the edit, update and delete events can find the row by index.
            if (!Page.IsPostBack)
            {

                Bind();
            }
        }
        public void Bind()
        {
            RoleList.DataSource = UsersHelper.GetAllRoles();
            RoleList.DataBind();
        }
        #region "RoleList"
        public void RoleList_EditCommand(Object s, GridViewEditEventArgs e)
        {
            // The grid needs a rebind after EditIndex changes so the chosen row renders with its
            // edit text box.
            RoleList.EditIndex = e.NewEditIndex;
            pnlAddRole.Visible = false;

            Bind();
        }
        protected void RoleList_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Rows whose issystem column is the string "1" have cells 3 and 4 emptied, so
                // system roles get no command controls; cell 2 shows a marker for the flag either
                // way.
                DataRowView drv = (DataRowView)e.Row.DataItem;
                // System roles cannot be edited or deleted
                if (drv["issystem"].ToString() == "1")
                {
                    e.Row.Cells[2].Text = "是";
                    e.Row.Cells[3].Controls.Clear();
                    e.Row.Cells[4].Controls.Clear();
                }
                else
                {
                    e.Row.Cells[2].Text = "否";

                }
            }

        }
        protected void RoleList_RowUpdating(Object sender, GridViewUpdateEventArgs e)
        {
            // Get the row being edited
            GridViewRow obRow = RoleList.Rows[e.RowIndex];
            // Lookup the current RoleID
            int intRoleId = int.Parse(RoleList.DataKeys[e.RowIndex].Value.ToString());
            // In edit mode the first control of cell 1 is the TextBox the grid generates, so this
            // cast depends on the column order of the markup.
            string roleName = ((TextBox)obRow.Cells[1].Controls[0]).Text;
            UsersHelper.UpdateRoles(intRoleId, roleName);
            // Leaving edit mode before Bind makes the row render read-only again.
            RoleList.EditIndex = -1;

            Helper.Refresh("users_roles_");
            Bind();
            pnlAddRole.Visible = true;
        }

        protected void RoleList_RowDeleting(Object sender, GridViewDeleteEventArgs e)
        {
            // Lookup the current RoleID
            int intRoleId = int.Parse(RoleList.DataKeys[e.RowIndex].Value.ToString());

            UsersHelper.DeleteRoles(intRoleId);
            Helper.Refresh("users_roles_");
            // Rebind the Grid
            Bind();
            pnlAddRole.Visible = true;
        }
        protected void RoleList_RowCancelingEdit(Object sender, GridViewCancelEditEventArgs e)
        {
            RoleList.EditIndex = -1;

            Bind();
            pnlAddRole.Visible = true;


        }
        protected void btnAdd_Click(Object s, EventArgs e)
        {
            string roleName = txtNewRole.Text;
            UsersHelper.CreateRoles(roleName);
            txtNewRole.Text = "";
            Helper.Refresh("users_roles_");
            Bind();
        }
        #endregion
    }
}
