using Xunit;

namespace Vote.Tests
{
    public class AdminPagesTests
    {
        [Fact]
        public void AdminSignInWithRightPasswordOpensAdminCentre()
        {
            Browser b = new Browser();
            b.Get("admin/login.aspx");
            b.Submit("password", "admin", "Button1", "登录");
            Assert.EndsWith("/admin/default.aspx", b.Url.AbsolutePath);
            Assert.Contains("管理中心", b.Html);
            b.Get("admin/viewcom.aspx");
            Assert.Equal("/admin/viewcom.aspx", b.Url.AbsolutePath);
            b.Get("admin/viewvote.aspx");
            Assert.Equal("/admin/viewvote.aspx", b.Url.AbsolutePath);
        }

        [Fact]
        public void AdminSignInWithWrongPasswordIsRefused()
        {
            Browser b = new Browser();
            b.Get("admin/login.aspx");
            b.Submit("password", "wrong", "Button1", "登录");
            Assert.EndsWith("/admin/login.aspx", b.Url.AbsolutePath);
            Assert.Contains("密码不正确", b.Html);
        }

        [Theory]
        [InlineData("admin/viewcom.aspx")]
        [InlineData("admin/viewvote.aspx")]
        public void AdminPagesSendVisitorWithoutSessionToAccessDeny(string page)
        {
            Browser b = new Browser();
            b.Get(page);
            Assert.Equal("/admin/accessdeny.aspx", b.Url.AbsolutePath);
            Assert.Contains("您没有权限访问此页面", b.Html);
        }

        [Fact]
        public void AboutAndDenyPagesOpen()
        {
            Browser b = new Browser();
            b.Get("admin/about.aspx");
            Assert.Equal(200, (int)b.Status);
            Assert.Contains("关于本系统", b.Html);
            b.Get("vote/deny.aspx");
            Assert.Equal(200, (int)b.Status);
            Assert.Contains("没有权限", b.Html);
        }
    }
}
