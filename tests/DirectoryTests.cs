/*
 * Checks the site in directory mode. A directory account that signs in is greeted by its display
 * name and stored in users_users exactly once. A bulk copy brings in every directory user, and a
 * later partial update keeps the fields it does not set. The user edit page refuses changes. None
 * of the expected names, phones or titles are inserted here, so they depend on the directory the
 * site reads when started with AD=1.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace Vote.Tests
{
    // Run with the site in directory (AD) mode: AD=1, see site.sh.
    public class DirectoryTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this call runs before each test method.
        /// </summary>
        public DirectoryTests()
        {
            Db.Context();
        }

        /// <summary>
        /// Returns the whole users_users row for a username; Rows[0] throws when nothing matches,
        /// so callers need the account to exist already.
        /// </summary>
        static DataRow User(string username)
        {
            return Db.Table("select * from users_users where username=@p0", username).Rows[0];
        }

        [Fact]
        public void DirectoryAccountIsGreetedAndRecordedOnce()
        {
            Browser b = Browser.Open("vote/votes.aspx?sid=-1", "liuna");
            b.Get("vote/votes.aspx?sid=-1");
            Assert.Contains("您好,<a href=../myprofile.aspx >刘娜</a>", b.Html);
            UsersHelper.UpdateUserRoles((int)User("liuna")["uid"], new[] { "administrators" });
            // Opening again after the role change starts a new sign-in, so the admin link asserted
            // next reflects the administrators role just granted.
            b = Browser.Open("vote/votes.aspx?sid=-1", "liuna");
            Assert.Contains("管理中心", b.Get("vote/votes.aspx?sid=-1"));
            // Two sign-ins of the same account must still leave a single row, so the copy is not
            // repeated.
            Assert.Single(Db.Column("select uid from users_users where username=@p0", "liuna"));
            DataRow u = User("liuna");
            // Six columns are compared in this order against the values carried over from the
            // directory entry.
            Assert.Equal(new object[] { "刘娜", "B202", "010-1002", "010-2002", "liuna@vote.local", "秘书" }, new[] { "displayname", "office", "fax", "tel", "email", "title" }.Select(c => u[c]));
            Assert.True((int)u["logintimes"] > 0);
            b = Browser.Open("vote/votes.aspx?sid=-1", "wangfang");
            b.Get("vote/votes.aspx?sid=-1");
            // An account whose directory entry has no display name still gets the greeting link,
            // just with nothing inside it.
            Assert.Contains("您好,<a href=../myprofile.aspx ></a>", b.Html);
        }

        [Fact]
        public void InitDataCopiesAllDirectoryUsersAndUpdateUserADKeepsTheirOtherFields()
        {
            UsersHelper.InitData();
            // Results are ordered by username, so the expected display names follow that order;
            // the empty string belongs to the account without a display name.
            Assert.Equal(new[] { "陈杰", "", "张伟" }, Db.Column("select displayname from users_users where username in (@p0, @p1, @p2) order by username", "zhangwei", "chenjie", "wangfang"));
            int uid = (int)User("chenjie")["uid"];
            UsersHelper.UpdateUserAD(uid, "研发部", "E9", "images/me.jpg", "男", "简介");
            DataRow u = User("chenjie");
            // title is not among UpdateUserAD's arguments, so its directory value must survive
            // next to the five fields written.
            Assert.Equal(new object[] { "研发部", "E9", "images/me.jpg", "男", "简介", "工程师" }, new[] { "department", "staffcode", "avtor", "sex", "intro", "title" }.Select(c => u[c]));
        }

        [Fact]
        public void UsersEditRefusesUpdatesInDirectoryMode()
        {
            UsersHelper.InitData();
            Browser b = Browser.Open("admin/usersEdit.aspx?id=" + User("zhangwei")["uid"], "zhangwei");
            b.Submit("txt_title", "总监", "update", "更新");
            Assert.Contains("AD模式下，请联系管理员到Windows Server上修改", b.Html);
            // The stored title is unchanged, so the refused submit wrote nothing.
            Assert.Equal("经理", User("zhangwei")["title"]);
        }
    }
}
