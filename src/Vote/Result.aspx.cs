/*
 * Shows the candidates of one vote subject in a DataList. The subject id comes from the sid query
 * string. Without sid, the page takes the first current subject in category order, then the newest
 * subject, and finally -1, which binds an empty list.
 */
#region

using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Zalvatro;

#endregion

namespace  Vote
{
    public class Result : Page
    {
       
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected DataList dl_lists;

        protected void Page_Load(object sender, EventArgs e)
        {
            int poid = -1;
            if (Request.QueryString["sid"] == null)
            {
                object id = DBHelper.Instance.ExeScalar(
                    @" select top 1 vote_subject.id from vote_subject 
left join vote_category on vote_subject.catid=vote_category.id

where iscurrent=1 order by vote_category.orderid asc 
");
                if (id == null)
                {
                    // This fallback is used only when no subject is flagged iscurrent.
                    id = DBHelper.Instance.ExeScalar(@" select top 1 id from vote_subject  order by id desc ");
                }
                if (id == null)
                {
                    poid = -1;
                }
                else
                {
                    poid = int.Parse(id.ToString());
                }

            }
            else
            {
                // A non-numeric sid makes TryParse set poid to 0 instead of throwing, so
                // candidates with sid 0 are bound.
                int.TryParse(Request.QueryString["sid"], out poid);
            }
            Bind(poid);

        }


        public void Bind(int poid)
        {
            // poid is an int, so it is added to the query as plain digits. Results come back in
            // orderid order.
            string sql = @" select * from vote_candidate where sid=" + poid + " order by orderid asc";
            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            dl_lists.DataSource = ds;
            dl_lists.DataBind();

        }

    }
}
