/*
 * Chooses which vote subject to open and redirects to votes.aspx with it. The first choice is a
 * current subject, taken from the category that sorts first by orderid; failing that, the subject
 * with the highest id; failing both, sid=-1 signals that no subject exists.
 */
#region

using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Zalvatro;

#endregion

namespace  Vote.vote
{

    public class _default : Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
       
        protected void Page_Load(object sender, EventArgs e)
        {
            //先查当前活动是否存在 不存在再查最大的那个 再不行就提示没有活动
            object id = DBHelper.Instance.ExeScalar(
                @" select top 1 vote_subject.id from vote_subject 
left join vote_category on vote_subject.catid=vote_category.id

where iscurrent=1 order by vote_category.orderid asc  ");
                // ExecuteScalar gives null when no row comes back and DBNull when the selected
                // value is null, and both mean that no subject was found.
                if (id == null || id == DBNull.Value)
                {
                    id = DBHelper.Instance.ExeScalar(@" select top 1 id from vote_subject  order by id desc ");
                }
                if (id == null || id == DBNull.Value)
                {
                    // Response.Redirect ends the response by default, so the redirect below is not
                    // reached while id is still null.
                    Response.Redirect("votes.aspx?sid=-1");
                }

                Response.Redirect("votes.aspx?sid=" + id.ToString());



            

        }
    }
}
