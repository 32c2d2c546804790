namespace Vote.Admin
{
    public partial class stafflist
    {
        protected global::System.Web.UI.WebControls.Button lb1;
        protected global::System.Web.UI.WebControls.Button lb2;
        protected global::System.Web.UI.WebControls.DropDownList ddl_cat;
        protected global::System.Web.UI.WebControls.DropDownList ddl_archives;
        protected global::System.Web.UI.WebControls.DataList dl_lists;
    }
}
