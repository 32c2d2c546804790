/*
 * Checks the admin area's gate: protected pages send an anonymous visitor to the access-denied
 * page until the admin password form is passed, after which the same Browser, keeping its cookies,
 * reaches them. It also checks that the about page, its script and the vote deny page load.
 */
using Xunit;

namespace Vote.Tests
{
    public class AdminPagesTests
    {
        [Fact]
        public void AdminPagesNeedTheAdminPasswordSignIn()
        {
            Browser b = new Browser();
            foreach (string page in new[] { "admin/viewcom.aspx", "admin/viewvote.aspx", "admin/imports.aspx" })
            {
                b.Get(page);
                Assert.Equal("/admin/accessdeny.aspx", b.Url.AbsolutePath);
                Assert.Contains("您没有权限访问此页面", b.Html);
            }
            b.Get("admin/login.aspx");
            b.Submit("password", "wrong", "Button1", "登录");
            Assert.Contains("alert('密码不正确')", b.Html);
            b.Submit("password", "admin", "Button1", "登录");
            Assert.Equal("/admin/default.aspx", b.Url.AbsolutePath);
            Assert.Contains("管理中心", b.Html);
            foreach (string page in new[] { "admin/viewcom.aspx", "admin/viewvote.aspx" })
            {
                b.Get(page);
                Assert.Equal("/" + page, b.Url.AbsolutePath);
            }
        }

        [Fact]
        public void AboutAndDenyPagesOpen()
        {
            Browser b = Browser.Open("admin/about.aspx");
            Assert.Contains("关于本系统", b.Html);
            // The script path is taken from the page with its leading slash dropped so Get
            // resolves it against Root.
            b.Get(System.Text.RegularExpressions.Regex.Match(b.Html, "<script src=\"/([^\"]+)\"").Groups[1].Value);
            Assert.Contains("jQuery", b.Html);
            b.Get("vote/deny.aspx");
            Assert.Equal(200, b.Status);
            Assert.Contains("没有权限", b.Html);
        }
    }
}
