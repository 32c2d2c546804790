namespace Vote.Admin
{
    public partial class accessdeny
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
