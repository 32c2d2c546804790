/*
 * Lists the candidates of one vote subject in dl_lists, chosen through a category list and a
 * dependent subject list. Bind reads the selected subject and orders candidates by orderid, or by
 * descending polling once lb2 sets ViewState "o"; lb1 clears it again. Every selection change ends
 * in Bind, so the list follows the current values of both lists.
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

namespace Vote.Admin
{
    public partial class stafflist : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Categories, subjects and candidates are bound in this order because each one reads
            // the selection of the one before.
            if (!Page.IsPostBack)
            {
                BindBig();
                BindSmallCat();
            }

            if (!Page.IsPostBack)
            {
                Bind();
            }
        }
        public void BindBig()
        {
            ddl_cat.DataSource = DBHelper.Instance.ExeDataSet(" select id,name from vote_category order by orderid asc ");
            ddl_cat.DataTextField = "name";
            ddl_cat.DataValueField = "id";
            ddl_cat.DataBind();
        }
        public void BindSmallCat()
        {
            if (ddl_cat.SelectedIndex != -1)
            {

                ddl_archives.DataSource = DBHelper.Instance.ExeDataSet(" select id,votename from vote_subject where catid=" + int.Parse(ddl_cat.SelectedItem.Value) + " order by iscurrent desc, id desc ");
                ddl_archives.DataTextField = "votename";
                ddl_archives.DataValueField = "id";
                ddl_archives.DataBind();
            }
        }
        protected void ddl_cat_SelectedIndexChanged(object sender, EventArgs e)
        {

           
            // Subjects are rebound first so that Bind reads a subject of the new category.
            BindSmallCat();
            Bind();
           
        }
        public void Bind()
        {
            string sql= "";
            // sid becomes -1 when ddl_archives is empty, and the query runs with that value.
            int sid = ddl_archives.SelectedItem == null ? -1 : int.Parse(ddl_archives.SelectedItem.Value);

            sql = " select * from vote_candidate where sid=" + sid + " order by orderid asc";
            // ViewState keeps the sort choice across postbacks of this page; any non-null value
            // selects descending polling order.
            if (ViewState["o"] != null)
            {
                sql = " select * from vote_candidate  where sid=" + sid + " order by polling desc ";
            }
            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            dl_lists.DataSource = ds;
            dl_lists.DataBind();
        }



        protected void ddl_archives_SelectedIndexChanged(object sender, EventArgs e)
        {
            Bind();
           
        }


        protected void lb1_Click(object sender, EventArgs e)
        {
            ViewState["o"] = null;
            Bind();
        }
        protected void lb2_Click(object sender, EventArgs e)
        {
            ViewState["o"] = 1;
            Bind();

        }
    }
}
