/*
 * Voting page that binds up to eight candidates of the sid subject and builds the login status
 * links. Once per session, on the first GET, it runs a trial check based on web.config's creation
 * time. Between day 30 and day 40 it shows a commercial-use notice. Up to day 30 it reads a
 * date$message line through VoteHelper and warns when that date is within 15 days or has passed.
 * After day 40 nothing is checked, and fetch errors are ignored.
 */
#region

using System;
using System.IO;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Zalvatro;

#endregion

namespace  Vote
{
    public class Votes : Page
    {


        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.DataList dl_staff;
        protected System.Web.UI.WebControls.Label copyright;
        protected System.Web.UI.WebControls.Label status;
        


            protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                if (Session["ischeck"] == null)
                {
                    DateTime d = System.IO.File.GetCreationTime(Server.MapPath("../web.config"));
                    // Example with web.config created on day 0: day 35 takes the first branch, day
                    // 10 takes the second, and day 45 takes neither.
                    if (d.AddDays(40) > DateTime.Now && DateTime.Now > d.AddDays(30))
                    {
                        Helper.Result(Page, "本系统似乎是在商业使用，如果商业使用，请购买商业版，联系QQ000000000");
                    }
                    else if (d.AddDays(40) > DateTime.Now)
                    {
                        try
                        {
                            System.IO.Stream stream = VoteHelper.GetResponseStream("http://files.example/trial/try.xml?r=" + Guid.NewGuid());

                            System.IO.StreamReader sr = new System.IO.StreamReader(stream);
                            string renewdate = sr.ReadLine();
                            sr.Close();
                            // The part before the first $ must parse as a date, and the part after
                            // it is passed to Helper.Result. A line without $ throws, and the
                            // empty catch below absorbs it.
                            string day = renewdate.Split('$')[0];
                            string msg = renewdate.Split('$')[1];
                            if (DateTime.Parse(day) > DateTime.Now && DateTime.Now > DateTime.Parse(day).AddDays(-15))
                            {
                                Helper.Result(Page, "产品将于" + day + "后到期");
                            }
                            if (DateTime.Now > DateTime.Parse(day))
                            {
                                Helper.Result(Page, "产品已经到期，欢迎购买", msg);
                            }
                        }
                        catch
                        {

                        }

                    }

                    // This is set whichever branch ran, so the check happens at most once per
                    // session.
                    Session["ischeck"] = 1;
                }
                Bind();
                HtmlMeta meta = new HtmlMeta();

                meta.Name = "Generator";
                meta.Content = " 本程序由 http://www.zalvatro.org ";
                this.Header.Controls.Add(meta);


                copyright.Text = "示例团队" + Assembly.GetExecutingAssembly().GetName().Version.ToString();
                // Logged-in users get a profile link and a logout link, with an admin link only
                // for the administrators role. Anonymous users get login and register links.
                if (UserHelper.GetUserId > 0)
                {
                    status.Text = "<span>您好,<a href=../myprofile.aspx >" + UserHelper.GetUserName + "</a></span> ";
                    if (UserHelper.IsInAnyRoles("administrators"))
                    {
                        status.Text += "<a href='../admin/'>管理中心</a>    ";
                    }
                    status.Text += " <a href='../Logout.aspx'>退出</a>";
                }
                else
                {
                    status.Text = "<a href='../login.aspx'>请登录</a>或<a href='../register.aspx'>注册</a>";
                }

            }
        }

        public void Bind()
        {
            // Unlike Result, a missing or non-numeric sid makes int.Parse throw here. TOP 8 caps
            // the list.
            DataSet ds = DBHelper.Instance.ExeDataSet(" select  top 8 * from vote_candidate where sid=" + int.Parse(Request.QueryString["sid"]) + "  order by orderid asc ");
            dl_staff.DataSource = ds;
            dl_staff.DataBind();
        }
    }
}
