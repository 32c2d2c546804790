namespace Vote
{
    public partial class Userinfo
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.WebControls.FormView fv_detail;
        protected global::System.Web.UI.WebControls.Label lblcommset;
        protected global::System.Web.UI.WebControls.Panel pnlcomm;
        protected global::System.Web.UI.WebControls.Label lblcount;
        protected global::System.Web.UI.WebControls.DataList dl_commlist;
        protected global::SiteUtils.CollectionPager cp;
        protected global::System.Web.UI.WebControls.TextBox nickname;
        protected global::System.Web.UI.WebControls.TextBox contents;
        protected global::System.Web.UI.WebControls.Button Button1;
    }
}
