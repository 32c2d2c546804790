#region

using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Zalvatro;

#endregion

namespace  Purchase.Admin
{
    public class about : Page
    { 
        protected System.Web.UI.WebControls.Label copyright;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Label renders Text without encoding, so this string reaches the page as a live
            // script; jQuery's $ must already be loaded when it runs.
            copyright.Text = @"<script>
             $.getJSON('http://www.zalvatro.org/update.aspx?t=worklog&jsoncallback=?');
    function checkver(d) {
        $('#contents').html(d.txt);
       }
        </script>
";
        } 
    }
}
