/*
 * Calls UsersHelper and UserHelper directly instead of through pages. It checks manager and
 * secretary relations, user lookups, password changes, bulk deletion with and without restarting
 * ids, and how authentication and role checks read the request. Users go straight into users_users
 * with an encrypted password and an email built from the username, and the uid returned feeds the
 * helper calls. Password results are confirmed with AccountTests.SignIn, so those tests also
 * depend on the login page.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using Xunit;

namespace Vote.Tests
{
    public class HelperCallTests
    {
        public HelperCallTests()
        {
            Db.Context();
        }

        /// <summary>
        /// Display name equals the username and the email is the username at example.com; the
        /// password defaults to empty and goes through Helper.Encrypt so that sign-in with the
        /// plain value works. Returns the new uid.
        /// </summary>
        static int User(string username, string dept, string password = "")
        {
            return Db.Insert("insert into users_users(username, password, displayname, department, email) values(@p0, @p1, @p0, @p2, @p3)", username, Helper.Encrypt(password), dept, username + "@example.com");
        }

        /// <summary>
        /// Flattens one column of the first table to strings, so an empty result compares as an
        /// empty array.
        /// </summary>
        static string[] Column(DataSet ds, string column)
        {
            return ds.Tables[0].Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();
        }

        [Fact]
        public void ManagerSecretaryRelationRoundTrip()
        {
            int mgr = User("mgr1", "总部");
            int sec = User("sec1", "总部");
            // Flags are passed as strings; going by the lists each user then appears in, the first
            // marks a manager and the second a secretary.
            UsersHelper.UpdateProp(mgr, "1", "0", "1");
            UsersHelper.UpdateProp(sec, "0", "1", "0");
            // Names come back as display name, department in parentheses and a trailing space;
            // secretaries are compared with Equal, so this user must be the only one.
            Assert.Contains("mgr1 (总部) ", Column(UsersHelper.GetMgr(), "displaynameanddept"));
            Assert.Equal(new[] { "sec1 (总部) " }, Column(UsersHelper.GetSec(), "displaynameanddept"));
            UsersHelper.AddEditRelation(mgr, sec);
            Assert.Equal(new[] { "sec1" }, Column(UsersHelper.GetSecByMgrid(mgr), "username"));
            // DeleteRelation takes only the manager id, after which that manager has no
            // secretaries left.
            UsersHelper.DeleteRelation(mgr);
            Assert.Empty(Column(UsersHelper.GetSecByMgrid(mgr), "username"));
        }

        [Fact]
        public void UserQueriesFindByNameDepartmentAndEmail()
        {
            int abc = User("query_abc", "7");
            User("query_abd", "7");
            User("other_x", "8");
            // GetAllUsers filters on part of the username, so query_ab matches two of the three
            // users.
            Assert.Equal(new[] { "query_abc", "query_abd" }, Column(UsersHelper.GetAllUsers("query_ab"), "username"));
            // GetMyDeptStaff leaves out the user asked about: for query_abc only its department
            // colleague comes back.
            Assert.Equal(new[] { "query_abd" }, UsersHelper.GetMyDeptStaff(abc).Rows.Cast<DataRow>().Select(r => r["username"]));
            Assert.Equal(new[] { "query_abc", "query_abd" }, Column(UsersHelper.GetUsersByDept(7), "username"));
            // An unknown department gives an empty table rather than an error.
            Assert.Empty(Column(UsersHelper.GetUsersByDept(99), "username"));
            Assert.Equal("query_abc", UsersHelper.GetUserInfoByEmail("query_abc@example.com").Rows[0]["username"]);
            // GetAvtor adds a leading slash to a relative path and leaves a rooted one alone:
            // images/a.jpg becomes /images/a.jpg, /b.jpg stays.
            Assert.Equal(new[] { "/images/a.jpg", "/b.jpg" }, new[] { UsersHelper.GetAvtor("images/a.jpg"), UsersHelper.GetAvtor("/b.jpg") });
            UsersHelper.DeleteUser("query_abd");
            Assert.Equal(new[] { "query_abc" }, Column(UsersHelper.GetAllUsers("query_ab"), "username"));
        }

        [Fact]
        public void ChangePwdNeedsTheOldPassword()
        {
            int uid = User("pwd1", "9", "old");
            // A wrong old password returns -1 and leaves the stored password working, as the
            // following sign-in shows.
            Assert.Equal(-1, UsersHelper.ChangePwd(uid, "wrong", "bad"));
            Assert.Contains("您好", AccountTests.SignIn("pwd1", "old").Html);
            Assert.Equal(uid, UsersHelper.ChangePwd(uid, "old", "new"));
            Assert.Contains("您好", AccountTests.SignIn("pwd1", "new").Html);
            Assert.Contains("用户名或密码不正确", AccountTests.SignIn("pwd1", "old").Html);
        }

        [Fact]
        public void DeleteAllUsersKeepsOrRestartsIds()
        {
            int last = User("del1", "9");
            // With false, ids keep counting and the next insert gets last + 1; with true they
            // restart, so the next insert gets 1.
            UsersHelper.DeleteAllUsers(false);
            Assert.Empty(Column(UsersHelper.GetAllUsers(), "uid"));
            Assert.Equal(last + 1, User("del2", "9"));
            UsersHelper.DeleteAllUsers(true);
            Assert.Equal(1, User("del3", "9"));
        }

        [Fact]
        public void RoleChecksReadTheRolesOfTheSignInTicketNotOfTheCookie()
        {
            HttpCookie c = new HttpCookie("userinfo");
            c["userid"] = "5";
            c["roles"] = "Admin";
            c["password"] = Convert.ToBase64String(Encoding.UTF8.GetBytes("pw"));
            // A plain userinfo cookie that claims Admin grants neither authentication nor the
            // role, though Password is still decoded from its Base64 value.
            Db.Context(c);
            Assert.False(UserHelper.IsAuth || UserHelper.IsInRole("admin"));
            Assert.Equal("pw", UserHelper.Password);
            // A forms ticket whose user data holds Admin,编辑 authenticates the user; role matching
            // ignores case but needs the whole name, and IsInAnyRoles succeeds when any
            // comma-separated name matches.
            Db.Context(new HttpCookie(".VOTEAUTH", FormsAuthentication.Encrypt(new FormsAuthenticationTicket(1, "5", DateTime.Now, DateTime.MaxValue, true, "Admin,编辑"))));
            Assert.True(UserHelper.IsInRole("admin") && UserHelper.IsInAnyRoles("guest,编辑") && UserHelper.IsAuth);
            Assert.False(UserHelper.IsInRole("adm") || UserHelper.IsInAnyRoles("guest,user"));
            // With only the ticket cookie present, Password reads as empty.
            Assert.Equal("", UserHelper.Password);
        }
    }
}
