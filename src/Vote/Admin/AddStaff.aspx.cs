/*
 * Creates, edits or deletes a vote candidate in vote_candidate, where each candidate belongs to a
 * subject (sid) and each subject to a category. Two cascading lists drive this: BindBig fills
 * ddl_cat with categories and BindSmallCat fills ddl_archives with the subjects of the chosen
 * category, so BindBig must run first. With an id in the query string the page works in edit mode,
 * preselecting the candidate's category, filling the fields from its row and showing update and
 * delete buttons. Without one it shows only the create button.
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
    public partial class Addstaff : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // Categories are bound first because the category lookup below and BindSmallCat
                // both read ddl_cat.
                BindBig();

                if (Request.QueryString["id"] != null)
                {
                    try
                    {
                        // The candidate id leads to its category by joining candidate.sid to
                        // subject.id and subject.catid to category.id; any failure here, such as
                        // no matching row or list item, is swallowed and the first category stays
                        // selected.
                        string id = DBHelper.Instance.ExeScalar(" SELECT     vote_category.id                      FROM          vote_subject  INNER JOIN                      vote_category ON vote_category.id = vote_subject.catid INNER JOIN                      vote_candidate ON vote_subject.id = vote_candidate.sid  where vote_candidate.id=" + int.Parse(Request.QueryString["id"])).ToString();
                        ddl_cat.Items.FindByValue(id).Selected = true;
                    }
                    catch { }
                }

                // Subjects load after the category is chosen, so ddl_archives lists the subjects
                // of the candidate's own category.
                BindSmallCat();
            }

            // Button visibility is set on every request, postbacks included, because it depends
            // only on whether id is present.
            if (Request.QueryString["id"] != null)
            {
                createBTN.Visible = false;
                updateBTN.Visible = true;
                cancelBTN.Visible = true;
                if (!Page.IsPostBack)
                {
                    DataSet ds = DBHelper.Instance.ExeDataSet("select * from vote_candidate where id=" + int.Parse(Request.QueryString["id"]));
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        // Response.Redirect ends the request here, so the reads below run only
                        // when a row exists.
                        Response.Redirect("staff_list.aspx");
                    }
                    username.Text = ds.Tables[0].Rows[0]["username"].ToString();
                    staffcode.Text = ds.Tables[0].Rows[0]["staffcode"].ToString();
                    intro.Text = ds.Tables[0].Rows[0]["intro"].ToString();
                    image_small.Text = ds.Tables[0].Rows[0]["image_small"].ToString();
                    image_big.Text = ds.Tables[0].Rows[0]["image_big"].ToString();
                    dept.Text = ds.Tables[0].Rows[0]["dept"].ToString();
                    orderid.Text = ds.Tables[0].Rows[0]["orderid"].ToString();
                    // The user name is locked in edit mode, and the update statement never changes
                    // it.
                    username.Enabled = false;
                    try
                    {
                        // Setting a sid that is not in the loaded list throws; the catch then
                        // keeps the list's default subject.
                        ddl_archives.SelectedValue = ds.Tables[0].Rows[0]["sid"].ToString();
                    }
                    catch { }
                }

            }
            else
            {
                username.Enabled = true;
                createBTN.Visible = true;
                updateBTN.Visible = false;
                cancelBTN.Visible = false;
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
            // SelectedIndex is -1 only when ddl_cat has no items, and then ddl_archives keeps what
            // it held. Subjects come with the current one first, then by descending id.
            if (ddl_cat.SelectedIndex != -1)
            {

                ddl_archives.DataSource = DBHelper.Instance.ExeDataSet(" select id,votename from vote_subject where catid=" + int.Parse(ddl_cat.SelectedItem.Value) + " order by iscurrent desc, id desc ");
                ddl_archives.DataTextField = "votename";
                ddl_archives.DataValueField = "id";
                ddl_archives.DataBind();
            }
        }
        protected void createBTN_Click(object sender, EventArgs e)
        {
            // A candidate needs a subject, so creation stops when the chosen category has none.
            if (ddl_archives.SelectedItem == null)
            {
                Helper.Result(this, "请先添加投票主题");
                return;
            }
            // Duplicates are checked per subject, so the same trimmed name may exist under another
            // sid; quotes are doubled so the name stays inside the SQL string literal.
            string sql = " select count(*) from vote_candidate where username='" + username.Text.Trim().Replace("'", "''") + "' and sid=" + int.Parse(ddl_archives.SelectedItem.Value);
            string count = DBHelper.Instance.ExeScalar(sql).ToString();
            if (int.Parse(count) > 0)
            {
                Helper.Result(this, "用户名已经存在");
                return;
            }


            // The insert takes every value as a SqlParameter, with orderid and sid passed as the
            // text of their controls.
            SqlParameter[] pars =
             {
                 new SqlParameter("@username", username.Text),                 
                 new SqlParameter("@staffcode",staffcode.Text),
                 new SqlParameter("@dept", dept.Text),
                 new SqlParameter("@intro",intro.Text),
                 new SqlParameter("@image_big",image_big.Text),
                 new SqlParameter("@image_small",image_small.Text),                 
                 new SqlParameter("@orderid",orderid.Text),
                 new SqlParameter("@sid",ddl_archives.SelectedItem.Value)
             };
            sql = @"
            insert into vote_candidate(username,staffcode,dept,intro,image_small,image_big, orderid, sid)values
              (@username,@staffcode,@dept,@intro,@image_small,@image_big,@orderid,@sid )
             ";
            DBHelper.Instance.ExeNonquery(sql, pars);
            // The form is not cleared after the insert, so the next candidate starts from the same
            // category, subject and field values.
            Helper.Result(this, "操作成功,您可以继续添加候选人");


        }
        protected void updateBTN_Click(object sender, EventArgs e)
        {


            // Update writes every field except username, keyed by the id query-string value, and
            // can move the candidate to another subject through sid.
            SqlParameter[] pars =
             {
                 new SqlParameter("@id",Request.QueryString["id"]),
                 new SqlParameter("@staffcode",staffcode.Text),
                 new SqlParameter("@dept", dept.Text),
                 new SqlParameter("@intro",intro.Text),
                 new SqlParameter("@image_big",image_big.Text),
                 new SqlParameter("@image_small",image_small.Text),                 
                 new SqlParameter("@orderid",orderid.Text),
                 new SqlParameter("@sid",ddl_archives.SelectedItem.Value)
             };
            string sql = @"
           update vote_candidate set 
          staffcode=@staffcode,
          intro=@intro, 
          image_small=@image_small, 
          image_big=@image_big,
          dept=@dept,
          orderid=@orderid,
          sid=@sid
          where  id=@id
             ";
            DBHelper.Instance.ExeNonquery(sql, pars);
            Helper.Result(this, "操作成功", "staff_list.aspx");


        }
        protected void cancelBTN_Click(object sender, EventArgs e)
        {
            // The cancel button deletes the candidate with the query-string id and then passes
            // staff_list.aspx to Helper.Result.
            DBHelper.Instance.ExeNonquery(" delete from vote_candidate where id=" + int.Parse(Request.QueryString["id"]));
            Helper.Result(this, "操作成功", "staff_list.aspx");
        }

        protected void ddl_cat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reloads the subject list for the newly chosen category.
            BindSmallCat();
        }
    }
}
