namespace Vote.Admin
{
    public partial class Addstaff
    {
        protected global::System.Web.UI.WebControls.DropDownList ddl_cat;
        protected global::System.Web.UI.WebControls.DropDownList ddl_archives;
        protected global::System.Web.UI.WebControls.TextBox username;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredEnName;
        protected global::System.Web.UI.WebControls.TextBox staffcode;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredCnName;
        protected global::System.Web.UI.WebControls.TextBox dept;
        protected global::System.Web.UI.WebControls.TextBox orderid;
        protected global::System.Web.UI.WebControls.TextBox image_small;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredImage;
        protected global::System.Web.UI.WebControls.TextBox image_big;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.TextBox intro;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredIntro;
        protected global::System.Web.UI.WebControls.Button createBTN;
        protected global::System.Web.UI.WebControls.Button updateBTN;
        protected global::System.Web.UI.WebControls.Button cancelBTN;
    }
}
