namespace Vote.Admin
{
    public partial class Default
    {
        protected global::System.Web.UI.WebControls.Label versioncheck;
    }
}
