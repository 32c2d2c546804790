/*
 * Exercises sign-up, sign-in, sign-out, profile and password recovery through the running site,
 * driving pages with Browser and seeding or inspecting state with Db. Register and SignIn return
 * the Browser left on whatever page the post ended on after redirects, so tests assert on its Url,
 * Html and cookies. The recovery test also calls UsersHelper in process, which needs Db.Context to
 * have set up a request first, and reads the sent mail from a directory of saved messages.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Vote.Tests
{
    public class AccountTests
    {
        public static Browser Register(string username, string password, string displayname)
        {
            Browser b = Browser.Open("register.aspx");
            b.Submit("username", username, "password", password, "confirmpassword", password, "email", username + "@example.com",
                "txt_displayname", displayname, "txt_department", "研发部", "submit", "注册");
            return b;
        }

        public static Browser SignIn(string username, string password)
        {
            Browser b = Browser.Open("login.aspx");
            b.Submit("username", username, "password", password, "submit", "登录");
            return b;
        }

        [Fact]
        public void RegisterSignsNewUserInAndRefusesTakenName()
        {
            Browser b = Register("zhangsan", "pw1", "张三");
            Assert.StartsWith("/vote/votes.aspx", b.Url.PathAndQuery);
            Assert.Contains("张三", b.Html);
            Assert.NotNull(b.Cookie(".VOTEAUTH"));
            // Same username with a different password and display name: the site must stay on
            // register.aspx with its taken-name message instead of signing in.
            b = Register("zhangsan", "pw2", "张三二");
            Assert.EndsWith("/register.aspx", b.Url.AbsolutePath);
            Assert.Contains("用户名存在", b.Html);
        }

        [Fact]
        public void SignInGreetsByDisplayNameAndShowsAdminLinkOnlyToAdministrators()
        {
            Register("lisi", "secret", "李四");
            Browser b = SignIn("lisi", "wrong");
            Assert.EndsWith("/login.aspx", b.Url.AbsolutePath);
            Assert.Contains("用户名或密码不正确", b.Html);
            b = SignIn("lisi", "secret");
            Assert.StartsWith("/vote/votes.aspx", b.Url.PathAndQuery);
            Assert.Contains("您好,<a href=../myprofile.aspx >李四</a>", b.Html);
            Assert.DoesNotContain("管理中心", b.Html);
            // Grants the administrators role straight in the database, then signs in again so a
            // fresh page is rendered for the account with its new role.
            Db.Exec("insert into users_usersinroles(uid, rolename) values((select uid from users_users where username=@p0), @p1)", "lisi", "administrators");
            b = SignIn("lisi", "secret");
            Assert.Contains("<a href='../admin/'>管理中心</a>", b.Html);
        }

        [Fact]
        public void SignOutExpiresCookiesAndReturnsHome()
        {
            Browser b = Register("wangwu", "pw", "王五");
            b.Get("Logout.aspx");
            // Visited holds every hop of the last Get, so this checks that logging out passed
            // through the home page.
            Assert.Contains("/default.aspx", b.Visited);
            Assert.Null(b.Cookie("userinfo"));
            Assert.Contains("请登录", b.Html);
        }

        [Fact]
        public void MyProfileShowsOwnRecordOrSendsToLogin()
        {
            Browser b = Browser.Open("myprofile.aspx");
            Assert.Equal("/login.aspx", b.Url.AbsolutePath);
            b = Register("zhaoliu", "pw", "赵六");
            b.Get("myprofile.aspx");
            Assert.Contains("赵六", b.Html);
            Assert.Contains("研发部", b.Html);
        }

        static string MailBody(string file)
        {
            // Takes the block of base64 lines that follows a line ending in "base64" and a blank
            // line, i.e. the encoded body of the saved message; line breaks are stripped before
            // decoding it as UTF-8.
            string body = Regex.Match(File.ReadAllText(file), "base64\r?\n\r?\n([A-Za-z0-9+/=\r\n]+)").Groups[1].Value;
            return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(body.Replace("\r", "").Replace("\n", "")));
        }

        [Fact]
        public void PasswordRecoveryMailLinkChangesPasswordAndWrongCodeIsRefused()
        {
            Register("sunqi", "old", "孙七");
            // SendCode runs in this process, so it gets a fresh request context before it is
            // called.
            Db.Context();
            Assert.True(UsersHelper.SendCode("sunqi@example.com"));
            // The newest file by write time is taken as this test's mail, which holds because
            // tests run one at a time.
            string mail = new DirectoryInfo("/tmp/vote-mail").GetFiles().OrderBy(f => f.LastWriteTime).Last().FullName;
            string link = Regex.Match(MailBody(mail), "href=(http://[^ >]+)").Groups[1].Value;
            // Replacing only the digits after code= keeps the rest of the link valid, so the
            // refusal shows that the code itself is checked.
            Browser b = Browser.Open(Regex.Replace(link, "code=\\d+", "code=1234567"));
            b.Submit("password", "hacked", "submit", "修改密码");
            Assert.Contains("验证码错误或已过期", b.Html);
            b.Get(link);
            b.Submit("password", "new", "submit", "修改密码");
            Assert.Contains("密码已修改", b.Html);
            // Opening the same link after a successful change must fail, so a code works only
            // once.
            b.Get(link);
            Assert.Contains("验证码错误或已过期", b.Submit("password", "again", "submit", "修改密码"));
            Assert.Contains("您好", SignIn("sunqi", "new").Html);
            Assert.Contains("用户名或密码不正确", SignIn("sunqi", "old").Html);
        }
    }
}
