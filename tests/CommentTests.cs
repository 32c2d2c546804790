/*
 * Tests how candidate pages show, take and page comments and how the admin review page handles
 * them. Each test clears the vote tables, builds its own category, subject and candidate through
 * Db, and inserts comment rows straight into po_comm so the page's filtering can be checked
 * against known ispass values. The subject's commset decides the behaviour: 0 hides comments and
 * the form, 1 shows every comment at once, 2 shows only approved ones.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Vote.Tests
{
    public class CommentTests
    {
        static int Comment(int candidate, string contents, int ispass)
        {
            // The uid column receives the candidate id, and the return is the new comment's
            // identity; ip and location are fixed to the local address.
            return Db.Insert("insert into po_comm(uid, ip, ipaddress, createdate, contents, nickname, ispass) values(@p0, @p1, @p2, getdate(), @p3, @p4, @p5)", candidate, "127.0.0.1", "本机地址", contents, "网友", ispass);
        }

        static int Candidate(int commset, out int sid)
        {
            // Every call makes a new category and subject, so candidates in one test never share a
            // subject's commset.
            sid = Db.Subject(Db.Category("C", 1), "S", 1, commset);
            return Db.Candidate(sid, "cand" + commset, 1);
        }

        [Fact]
        public void CandidatePageShowsCommentsByTheSubjectsSetting()
        {
            Db.ClearVotes();
            Browser b = new Browser();
            foreach (int commset in new[] { 0, 1, 2 })
            {
                int sid;
                int id = Candidate(commset, out sid);
                Comment(id, "passed" + commset, 1);
                Comment(id, "pending" + commset, 0);
                b.Get("vote/userinfo.aspx?id=" + id + "&poid=" + sid);
                Assert.Contains("cand" + commset, b.Html);
                Assert.Equal(commset != 0, b.Html.Contains("name=\"contents\""));
                // Expected order follows insertion, passed before pending, and with commset 2 the
                // pending one is left out.
                string[] expected = commset == 0 ? new string[0] : commset == 1 ? new[] { "passed1", "pending1" } : new[] { "passed2" };
                Assert.Equal(expected, b.Texts("contents"));
            }
        }

        [Fact]
        public void PostedCommentIsShownAtOnceOrAfterApprovalWithItsLocation()
        {
            Db.ClearVotes();
            Browser b = new Browser();
            foreach (int commset in new[] { 1, 2 })
            {
                int sid;
                int id = Candidate(commset, out sid);
                b.Get("vote/userinfo.aspx?id=" + id + "&poid=" + sid);
                b.Submit("nickname", "wang", "contents", "yes" + commset, "Button1", "发表评论");
                Assert.Contains(commset == 1 ? "发布成功" : "发布成功,但是需要审核后显示", b.Html);
                // A posted comment gets the same location label as the seeded local-address rows;
                // one comment per candidate keeps this query to one row.
                Assert.Equal("本机地址", Db.Scalar("select ipaddress from po_comm where uid=@p0", id));
                b.Get("vote/userinfo.aspx?id=" + id + "&poid=" + sid);
                Assert.Equal(commset == 1 ? new[] { "yes1" } : new string[0], b.Texts("contents"));
            }
            Db.Exec("update po_comm set ispass=1 where contents=@p0", "yes2");
            // Reloads the last page, the commset 2 candidate, to see the comment once it is
            // approved in the database.
            b.Get(b.Url.PathAndQuery);
            Assert.Equal(new[] { "yes2" }, b.Texts("contents"));
        }

        [Fact]
        public void CommentsArePagedFiveAPage()
        {
            Db.ClearVotes();
            int sid;
            int id = Candidate(1, out sid);
            for (int i = 1; i <= 7; i++)
            {
                Comment(id, "c" + i, 1);
            }
            Browser b = Browser.Open("vote/userinfo.aspx?id=" + id + "&poid=" + sid);
            Assert.Equal(Enumerable.Range(1, 5).Select(i => "c" + i), b.Texts("contents"));
            // The page shows the total of seven as some element's whole text.
            Assert.Contains(">7<", b.Html);
            // The page-2 link is HTML-decoded so &amp; becomes &, and its leading slash is trimmed
            // so it resolves against Root.
            string next = System.Net.WebUtility.HtmlDecode(Regex.Match(b.Html, "href=\"([^\"]*page=2[^\"]*)\"").Groups[1].Value);
            b.Get(next.TrimStart('/'));
            Assert.Equal(new[] { "c6", "c7" }, b.Texts("contents"));
        }

        [Fact]
        public void CommentReviewApprovesAndDeletesAndViewcomListsNewestFirst()
        {
            Db.ClearVotes();
            int sid;
            int id = Candidate(2, out sid);
            Comment(id, "old", 1);
            Comment(id, "new", 0);
            // comm.aspx opens without the admin sign-in and lists pending comments first, so only
            // "new" shows.
            Browser b = Browser.Open("admin/comm.aspx");
            Assert.Contains("<td>new</td>", b.Html);
            Assert.DoesNotContain("<td>old</td>", b.Html);
            b.Click("通过审核");
            Assert.Equal("1", Db.Scalar("select ispass from po_comm where contents=@p0", "new").ToString());
            Assert.Contains("没有评论", b.Html);
            // Button2 switches the list to approved comments, which now holds both.
            b.Submit("Button2", "已审核");
            Assert.Contains("<td>new</td>", b.Html);
            Assert.Contains("<td>old</td>", b.Html);
            b.Get("admin/login.aspx");
            b.Submit("password", "admin", "Button1", "登录");
            b.Get("admin/viewcom.aspx");
            // viewcom needs the admin sign-in and lists newest first, so "new" comes before "old".
            Assert.Matches("(?s)cand2.*new.*cand2.*old", b.Html);
            b.Get("admin/comm.aspx");
            b.Submit("Button2", "已审核");
            // In the approved list, newest first, the first Delete link belongs to "new".
            b.Click("Delete", 0);
            Assert.Equal("0", Db.Scalar("select count(*) from po_comm where contents=@p0", "new").ToString());
            Assert.Contains("<td>old</td>", b.Html);
        }
    }
}
