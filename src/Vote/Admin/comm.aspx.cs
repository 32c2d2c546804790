/*
 * Switches the comment grid between two filters by changing the ispass select parameter of
 * SqlDataSource1.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Vote.Admin
{
    public partial class Comm : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        protected void Button1_Click(object sender, EventArgs e)
        {

            // Button1 selects rows with ispass "0" and Button2 rows with ispass "1"; changing the
            // parameter makes the data source rebind the grid.
            SqlDataSource1.SelectParameters["ispass"].DefaultValue = "0";
        }

        protected void Button2_Click(object sender, EventArgs e)
        {
            SqlDataSource1.SelectParameters["ispass"].DefaultValue = "1";
        }

    }
}
