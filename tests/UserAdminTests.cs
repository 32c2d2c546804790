/*
 * Tests the user, role, rights and department admin pages through Browser and checks the tables
 * after each step. AddUser fills the add form of usersEdit.aspx with the fixed password pw and
 * department HR. The tests cover duplicate names, editing flags and passwords, and searching the
 * user list. They also cover renaming and deleting roles while administrators stays locked, and
 * granting roles on setright.aspx. Department rows are handled by the shared
 * VoteAdminTests.InsertEditDelete.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Vote.Tests
{
    public class UserAdminTests
    {
        /// <summary>
        /// Returned as a string because the uid is only spliced into URLs or parsed again by the
        /// caller.
        /// </summary>
        static string Uid(string username)
        {
            return Db.Scalar("select uid from users_users where username=@p0", username).ToString();
        }

        static void AddUser(Browser b, string username, string displayname)
        {
            b.Get("admin/usersEdit.aspx");
            b.Submit("username", username, "password", "pw", "email", username + "@example.com", "txt_displayname", displayname, "txt_department", "HR", "add", "添加");
        }

        [Fact]
        public void UserIsAddedShownUpdatedWithFlagsAndDeleted()
        {
            // Fin gets orderid 2 and HR gets 1, so the department menu must list HR first, as
            // asserted after the add.
            Db.Exec("delete from users_dept; insert into users_dept(catname, orderid) values(@p0, 2); insert into users_dept(catname, orderid) values(@p1, 1)", "Fin", "HR");
            Browser b = new Browser();
            AddUser(b, "edit1", "Edit1");
            Assert.Contains("添加成功", b.Html);
            Assert.Contains("<DIV class=menuItem id=dept0>HR</DIV>     <DIV class=menuItem id=dept1>Fin</DIV>", b.Html);
            // The same username with another display name must be refused.
            AddUser(b, "edit1", "Edit2");
            Assert.Contains("用户名存在", b.Html);
            string uid = Uid("edit1");
            b.Get("admin/usersEdit.aspx?id=" + uid);
            Assert.Contains("value=\"Edit1\"", b.Html);
            // Checkboxes are posted with the value on; cb_issec is not sent, so issec is expected
            // to be stored as 0.
            b.Submit("txt_department", "Fin", "cb_ismgr", "on", "cb_isstaff", "on", "update", "更新");
            Assert.Contains("更新成功", b.Html);
            var row = Db.Table("select * from users_users where uid=@p0", uid).Rows[0];
            Assert.Equal(new object[] { "Fin", 1, 0, 1 }, new[] { row["department"], row["ismgr"], row["issec"], row["isstaff"] });
            Assert.Contains("您好", AccountTests.SignIn("edit1", "pw").Html);
            // Posting only a new password changes it, proven by signing in with pw2.
            b.Submit("password", "pw2", "update", "更新");
            Assert.Contains("您好", AccountTests.SignIn("edit1", "pw2").Html);
            // Deleting from the edit page leaves no row for the uid.
            b.Submit("del", "删除");
            Assert.Equal(0, Db.Table("select * from users_users where uid=@p0", uid).Rows.Count);
        }

        [Fact]
        public void UserListSearchesAndLinksEditAndRights()
        {
            Browser b = new Browser();
            AddUser(b, "list_abc", "ListA");
            AddUser(b, "list_xyz", "ListB");
            b.Get("admin/users.aspx");
            Assert.Contains("ListB", b.Html);
            // Search matches part of the username, so abc finds only list_abc.
            b.Submit("txtSearch", "abc", "btnSearch", "搜索");
            Assert.Contains("ListA", b.Html);
            Assert.DoesNotContain("ListB", b.Html);
            Assert.Contains("href=\"usersEdit.aspx?id=" + Uid("list_abc") + "\"", b.Html);
            Assert.Contains("href=\"setright.aspx?id=" + Uid("list_abc") + "\"", b.Html);
        }

        [Fact]
        public void RolesAreAddedRenamedDeletedAndSystemRoleIsLocked()
        {
            Browser b = Browser.Open("admin/editroles.aspx");
            b.Submit("txtNewRole", "auditor", "btnAdd", "添加角色");
            b.Submit("txtNewRole", "editor", "btnAdd", "添加角色");
            // Column 1 holds role names, and administrators is listed first.
            string[] names = b.Cells("RoleList", 1);
            Assert.Equal("administrators", names[0]);
            // Every role but the first reads 否 in column 2. Administrators reads 是 and has empty
            // columns 3 and 4, which hold no links for that row.
            Assert.Equal(Enumerable.Repeat("否", names.Length - 1), b.Cells("RoleList", 2).Skip(1));
            Assert.Equal(new[] { "是", "", "" }, new[] { 2, 3, 4 }.Select(i => b.Cells("RoleList", i)[0]));
            int row = System.Array.IndexOf(names, "auditor");
            // Click indexes count only rows that have the link; administrators has none, so a
            // role's link index is its row minus one.
            b.Click("编辑", row - 1);
            // In edit mode the first RoleList input is the name box.
            b.Click("更新", 0, b.Inputs("RoleList$")[0], "reviewer");
            Assert.Contains("reviewer", b.Cells("RoleList", 1));
            b.Click("删除", System.Array.IndexOf(b.Cells("RoleList", 1), "editor") - 1);
            names = b.Cells("RoleList", 1);
            Assert.DoesNotContain("editor", names);
            // auditor is gone because it was renamed to reviewer.
            Assert.DoesNotContain("auditor", names);
        }

        [Fact]
        public void SetRightGivesAdministratorsRoleAndTheAdminLink()
        {
            AccountTests.Register("right1", "pw", "Right1");
            UsersHelper.CreateRoles("watcher");
            Browser b = Browser.Open("admin/setright.aspx?id=" + Uid("right1"));
            Assert.Contains("Right1", b.Html);
            // Maps each checkbox's value, the role name, to its generated ctlRoles$n field name,
            // since n depends on role order.
            var boxes = Regex.Matches(b.Html, "name=\"(ctlRoles\\$\\d+)\" value=\"([^\"]+)\"").Cast<Match>().ToDictionary(m => m.Groups[2].Value, m => m.Groups[1].Value);
            // Only the ticked boxes are posted, the way a browser sends checkboxes.
            b.Submit(boxes["administrators"], "administrators", boxes["watcher"], "watcher", "Button1", "保存");
            Assert.Contains("操作成功", b.Html);
            // Roles are read back comma-joined with no spaces.
            Assert.Equal("administrators,watcher", UsersHelper.GetUserRolesString(int.Parse(Uid("right1"))));
            b.Get("admin/setright.aspx?id=" + Uid("right1"));
            // Exactly the two saved roles come back checked.
            Assert.Equal(2, Regex.Matches(b.Html, "checked=\"checked\"").Count);
            // The administrators role makes the admin link appear after signing in.
            Assert.Contains("管理中心", AccountTests.SignIn("right1", "pw").Html);
        }

        [Fact]
        public void DepartmentsAreInsertedListedEditedAndDeleted()
        {
            Db.Exec("delete from users_dept");
            VoteAdminTests.InsertEditDelete("admin/dept.aspx", "RD", "Sales", "Tech");
            // The renamed row keeps the order id 3 typed during the edit.
            Assert.Equal("3", Db.Scalar("select orderid from users_dept where catname=@p0", "Tech").ToString());
        }
    }
}
