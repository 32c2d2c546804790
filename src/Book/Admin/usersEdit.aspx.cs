/*
 * Edits one user picked by the id query-string value, or creates a user when id is absent or not
 * positive. On first load it writes a menu of department names from users_dept into lb_dept as raw
 * DIV markup. It then switches the buttons and the username box between add mode and edit mode
 * and, in edit mode, fills the form from UsersHelper.GetUserInfoById. The update, add and delete
 * handlers pass the form values to UsersHelper and report through Helper.Result.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Book.Admin
{
    public partial class EditUser : System.Web.UI.Page
    {
        /// <summary>
        /// uid is parsed again on every request, postbacks included, so the click handlers use the
        /// same id; a non-numeric id makes int.Parse throw.
        /// </summary>
        int uid = 0;
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["id"] != null)
            {
                uid = int.Parse(Request.QueryString["id"]);
            }
            if (!Page.IsPostBack)
            {
                DataSet depts = DBHelper.Instance.ExeDataSet(" select catname from users_dept order by orderid asc");

                int i = 0;

                foreach (DataRow dr in depts.Tables[0].Rows)
                {

                    // Each department is appended to lb_dept.Text with an id built from i; two
                    // departments give DIVs with ids dept0 and dept1 in orderid order.
                    lb_dept.Text = lb_dept.Text + "     <DIV class=menuItem id=dept" + i + ">" + dr["catname"] + "</DIV>";
                    i++;

                }
            }
            if (!Page.IsPostBack)
            {
                // uid stays 0 when no id is given, which selects add mode with an editable
                // username.
                if (uid <= 0)
                {
                    update.Visible = false;
                    del.Visible = false;
                    add.Visible = true;
                    username.ReadOnly = false;

                }
                else
                {
                    // An existing user's name is read-only, yet UpdateUser still receives it from
                    // this box.
                    username.ReadOnly = true;
                    update.Visible = true;
                    del.Visible = true;
                    add.Visible = false;



                    DataTable userdt = UsersHelper.GetUserInfoById(uid);
                    // When no row is found the form stays empty while the update and delete
                    // buttons remain shown.
                    if (userdt.Rows.Count > 0)
                    {
                        DataRow row = userdt.Rows[0];
                        username.Text = row["username"].ToString();
                        email.Text = row["email"].ToString();
                        txt_department.Text = row["department"].ToString();
                        txt_displayname.Text = row["displayname"].ToString();
                        tel.Text = row["tel"].ToString();
                        fax.Text = row["fax"].ToString();
                        office.Text = row["office"].ToString();
                        txt_title.Text = row["title"].ToString();
                        txt_staffcode.Text = row["staffcode"].ToString();

                        image_small.Text = row["avtor"].ToString();
                        txt_intro.Text = row["intro"].ToString();
                        // Flags are stored as text and count as checked only when they equal "1".
                        cb_issec.Checked = row["issec"].ToString() == "1";
                        cb_ismgr.Checked = row["ismgr"].ToString() == "1";
                        cb_isstaff.Checked = row["isstaff"].ToString() == "1";
                        try
                        {
                            // FindByValue returns null when the stored value matches no list item;
                            // the empty catch then leaves the default selection.
                            ddl_sex.Items.FindByValue(row["sex"].ToString()).Selected = true;
                        }
                        catch { }
                    }
                }
            }
            

        }

       
        protected void update_Click(object sender, EventArgs e)
        {
            string isstaff = cb_isstaff.Checked ? "1" : "0";
            string ismgr = cb_ismgr.Checked ? "1" : "0";
            string issec = cb_issec.Checked ? "1" : "0";

            // In this mode nothing is written and only a message is shown.
            if (Helper.IsUseAd)
            {
                Helper.Result(this, "AD模式下，请联系管理员到Windows Server上修改");
                return;
            }

            // Profile fields and the password box go through UpdateUser; the three flags follow as
            // "1" or "0" strings through a separate UpdateProp call.
            UsersHelper.UpdateUser(uid, username.Text, password.Text, email.Text,
                txt_department.Text,
                txt_displayname.Text,
                   tel.Text, fax.Text, office.Text,
                   txt_title.Text, txt_staffcode.Text,
                   image_small.Text, ddl_sex.SelectedItem.Value,
                   txt_intro.Text);
            UsersHelper.UpdateProp(uid, ismgr, issec, isstaff);
            Helper.Result(this, "更新成功");
        }

        protected void add_Click(object sender, EventArgs e)
        {
            // A positive return counts as success and anything else is reported as a taken user
            // name; the check boxes and the sex list are not passed when adding.
            int i = UsersHelper.AddUser(username.Text, password.Text,
                txt_displayname.Text,
                office.Text, fax.Text, tel.Text, email.Text, txt_department.Text,
                image_small.Text, "",
                txt_title.Text, txt_staffcode.Text, txt_intro.Text);
            if (i > 0)
            {
                Helper.Refresh("users_users_");
                Helper.Result(this, "添加成功");
            }
            else
            {
                Helper.Result(this, "用户名存在");
            }
        }

        protected void del_Click(object sender, EventArgs e)
        {
            // Deletes by the uid from the query string and shows the same message as update.
            UsersHelper.DeleteUser(uid);
            Helper.Result(this, "更新成功");
        }
    }
}
