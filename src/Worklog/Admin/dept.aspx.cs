/*
 * Page class pairing a DetailsView and a GridView with a SqlDataSource. The load handler is empty,
 * so all data work comes from the controls' declared settings.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace  Worklog.Admin
{
    public class dept : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.DetailsView DetailsView1;
        protected System.Web.UI.WebControls.GridView GridView1;
        protected System.Web.UI.WebControls.SqlDataSource SqlDataSource1;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
