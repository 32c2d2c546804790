/*
 * Shows one po_staff record picked by the id query-string value, together with the comments posted
 * about it, and lets visitors post a new comment. The commset value of the po_config row picked by
 * poid controls comments. "0" hides the comment panel, "1" lists all comments, and any other value
 * lists only those with ispass=1. The value is kept in lblcommset so the post handler can choose
 * its message after a postback.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace Vote
{
    public partial class Userinfo : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // Both id and poid must be numeric, or int.Parse throws.
                string sql = " select * from po_staff where id=" + int.Parse(Request.QueryString["id"]);
                fv_detail.DataSource = DBHelper.Instance.ExeDataSet(sql);
                fv_detail.DataBind();

                BindComm();


            }
        }
        public void BindComm()
        {
            string sql = " SELECT    * FROM         po_config  where id=" + int.Parse(Request.QueryString["poid"]);
            DataSet ds=DBHelper.Instance.ExeDataSet(sql);
            // The config row for poid must exist, because Rows[0] is read without a check.
            string commset = ds.Tables[0].Rows[0]["commset"].ToString();
            lblcommset.Text = commset;
            if (commset == "0")
            {
                pnlcomm.Visible = false;
            }
            else
            {
                pnlcomm.Visible = true;
            }
            if (commset == "1")
            {
                sql = " select * from po_comm where uid=" + int.Parse(Request.QueryString["id"]);
                 ds=DBHelper.Instance.ExeDataSet(sql);
                lblcount.Text = ds.Tables[0].Rows.Count.ToString();
                // lblcount shows the total number of loaded comments, while Helper.PagedList
                // receives the pager cp, the DataList and the full set.
                Helper.PagedList(cp, dl_commlist, ds);
            }
            else
            {
                sql = " select * from po_comm where ispass=1 and  uid=" + int.Parse(Request.QueryString["id"]);
                 ds = DBHelper.Instance.ExeDataSet(sql);
                lblcount.Text = ds.Tables[0].Rows.Count.ToString();
                Helper.PagedList(cp, dl_commlist, ds);


            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            string hostip = System.Web.HttpContext.Current.Request.UserHostAddress;
            // The poster's address and a data file under app_data go to IPLocation.IPLocate, and
            // both the raw address and its result are stored.
            string ipaddress = IPLocation.IPLocation.IPLocate(Server.MapPath("~/app_data/qqwry.dat"), hostip);

            // New comments are always inserted with ispass=0, so under any commset except "1" they
            // stay hidden until ispass changes.
            string sql = " insert into po_comm(uid,ip,ipaddress,createdate,contents,nickname,ispass) values(@uid,@ip,@ipaddress,@createdate,@contents,@nickname,0)";

            SqlParameter[] pars =
                {
                    new SqlParameter("@uid", Request.QueryString["id"]),
                    new SqlParameter("@ip", hostip),
                    new SqlParameter("@ipaddress", ipaddress),
                    new SqlParameter("@createdate",DateTime.Now),
                    new SqlParameter("@contents",contents.Text),
                    new SqlParameter("@nickname",nickname.Text)
                };
            DBHelper.Instance.ExeNonquery(sql, pars);

            // No message is shown for other commset values, and the list is not rebound here, so a
            // new comment appears only after BindComm runs on a later first load.
            if (lblcommset.Text == "1")
            {

                Helper.Result(this, "发布成功");
                return;
            }
            if (lblcommset.Text == "2")
            {
                Helper.Result(this, "发布成功,但是需要审核后显示");
                return;
            }

        }
    }
}
