using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Vote.Tests
{
    public class UserAdminTests
    {
        static string Uid(string username)
        {
            return Db.Scalar("select uid from users_users where username=@p0", username).ToString();
        }

        static void AddUser(Browser b, string username, string displayname)
        {
            b.Get("admin/usersEdit.aspx");
            b.Submit("username", username, "password", "pw", "email", username + "@example.com", "txt_displayname", displayname, "txt_department", "人事部", "add", "添加");
        }

        [Fact]
        public void UserIsAddedShownUpdatedWithFlagsAndDeleted()
        {
            Db.Exec("delete from users_dept; insert into users_dept(catname, orderid) values('财务部', 2); insert into users_dept(catname, orderid) values('人事部', 1)");
            Browser b = new Browser();
            AddUser(b, "edit1", "编辑一");
            Assert.Contains("添加成功", b.Html);
            Assert.Contains("<DIV class=menuItem id=dept0>人事部</DIV>     <DIV class=menuItem id=dept1>财务部</DIV>", b.Html);
            AddUser(b, "edit1", "编辑二");
            Assert.Contains("用户名存在", b.Html);
            string uid = Uid("edit1");
            b.Get("admin/usersEdit.aspx?id=" + uid);
            Assert.Contains("value=\"编辑一\"", b.Html);
            b.Submit("txt_department", "财务部", "cb_ismgr", "on", "cb_isstaff", "on", "update", "更新");
            Assert.Contains("更新成功", b.Html);
            var row = Db.Table("select * from users_users where uid=@p0", uid).Rows[0];
            Assert.Equal(new object[] { "财务部", 1, 0, 1 }, new[] { row["department"], row["ismgr"], row["issec"], row["isstaff"] });
            Assert.Contains("您好", AccountTests.SignIn("edit1", "pw").Html);
            b.Submit("password", "pw2", "update", "更新");
            Assert.Contains("您好", AccountTests.SignIn("edit1", "pw2").Html);
            b.Submit("del", "删除");
            Assert.Equal(0, Db.Table("select * from users_users where uid=@p0", uid).Rows.Count);
        }

        [Fact]
        public void UserListSearchesAndLinksEditAndRights()
        {
            Browser b = new Browser();
            AddUser(b, "list_abc", "列表甲");
            AddUser(b, "list_xyz", "列表乙");
            b.Get("admin/users.aspx");
            Assert.Contains("列表甲", b.Html);
            Assert.Contains("列表乙", b.Html);
            b.Submit("txtSearch", "abc", "btnSearch", "搜索");
            Assert.Contains("列表甲", b.Html);
            Assert.DoesNotContain("列表乙", b.Html);
            Assert.Contains("href=\"usersEdit.aspx?id=" + Uid("list_abc") + "\"", b.Html);
            Assert.Contains("href=\"setright.aspx?id=" + Uid("list_abc") + "\"", b.Html);
            Assert.Contains("href=\"usersEdit.aspx\"", b.Html);
        }

        [Fact]
        public void RolesAreAddedRenamedDeletedAndSystemRoleIsLocked()
        {
            Browser b = new Browser();
            b.Get("admin/editroles.aspx");
            b.Submit("txtNewRole", "审核员", "btnAdd", "添加角色");
            b.Submit("txtNewRole", "编辑员", "btnAdd", "添加角色");
            string[] names = b.Cells("RoleList", 1);
            Assert.Equal("administrators", names[0]);
            Assert.Contains("审核员", names);
            Assert.Equal(Enumerable.Repeat("否", names.Length - 1), b.Cells("RoleList", 2).Skip(1));
            Assert.Equal(new[] { "是", "", "" }, new[] { 2, 3, 4 }.Select(i => b.Cells("RoleList", i)[0]));
            int row = System.Array.IndexOf(names, "审核员");
            b.Click("编辑", row - 1);
            b.Click("更新", 0, b.Inputs("RoleList$")[0], "复核员");
            Assert.Contains("复核员", b.Cells("RoleList", 1));
            b.Click("删除", System.Array.IndexOf(b.Cells("RoleList", 1), "编辑员") - 1);
            names = b.Cells("RoleList", 1);
            Assert.DoesNotContain("编辑员", names);
            Assert.DoesNotContain("审核员", names);
        }

        [Fact]
        public void SetRightGivesAdministratorsRoleAndTheAdminLink()
        {
            AccountTests.Register("right1", "pw", "权限一");
            UsersHelper.CreateRoles("观察员");
            Browser b = new Browser();
            b.Get("admin/setright.aspx?id=" + Uid("right1"));
            Assert.Contains("权限一", b.Html);
            var boxes = Regex.Matches(b.Html, "name=\"(ctlRoles\\$\\d+)\" value=\"([^\"]+)\"").Cast<Match>().ToDictionary(m => m.Groups[2].Value, m => m.Groups[1].Value);
            b.Submit(boxes["administrators"], "administrators", boxes["观察员"], "观察员", "Button1", "保存");
            Assert.Contains("操作成功", b.Html);
            Assert.Equal("administrators,观察员", UsersHelper.GetUserRolesString(int.Parse(Uid("right1"))));
            b.Get("admin/setright.aspx?id=" + Uid("right1"));
            Assert.Equal(2, Regex.Matches(b.Html, "checked=\"checked\"").Count);
            Assert.Contains("管理中心", AccountTests.SignIn("right1", "pw").Html);
        }

        [Fact]
        public void DepartmentsAreInsertedListedEditedAndDeleted()
        {
            Db.Exec("delete from users_dept");
            VoteAdminTests.InsertEditDelete("admin/dept.aspx", "研发部", "市场部", "技术部");
            Assert.Equal("3", Db.Scalar("select orderid from users_dept where catname=@p0", "技术部").ToString());
        }
    }
}
