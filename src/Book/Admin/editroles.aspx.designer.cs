namespace Book.Admin
{
    public partial class Editroles
    {
        protected global::System.Web.UI.WebControls.GridView RoleList;
        protected global::System.Web.UI.WebControls.Panel pnlAddRole;
        protected global::System.Web.UI.WebControls.TextBox txtNewRole;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.Button btnAdd;
    }
}
