/*
 * Shows vote subjects in GridView1 and lets an administrator mark one subject as current within
 * its category.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Vote.Admin
{
    public partial class Votelist : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = e.Row.DataItem as DataRowView;

                GridViewRow row = e.Row;
                ImageButton ImageButton1 = row.FindControl("ImageButton1") as ImageButton;
                // ImageButton1 shows the gray image when iscurrent is "0" and the green one for
                // any other value.
                if (drv["iscurrent"].ToString()=="0")
                {
                   ImageButton1.ImageUrl = "style/gray.jpg";
                }
                else
                {
                    ImageButton1.ImageUrl = "style/green.jpg";
                }
                
               
            }
        }
        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "setcurrent")
            {
                // The batch finds the subject's catid, sets iscurrent to 0 for every subject in
                // that category and then to 1 for the chosen one. For example, choosing subject 7
                // in category 2 clears all of category 2 and marks only 7. GridView1.DataBind then
                // redraws the indicators.
                string sql = " declare @catid int\r\ndeclare @id int \r\nset @id=" + int.Parse(e.CommandArgument.ToString()) + @"

select @catid=catid from vote_subject where id=@id
update vote_subject  set iscurrent=0 where catid=@catid
update vote_subject set iscurrent=1 where id=@id
";
                DBHelper.Instance.ExeNonquery(sql);
                GridView1.DataBind();
            }
        }
    }
}
