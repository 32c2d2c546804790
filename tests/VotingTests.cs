/*
 * Checks the public pages: where the home page sends visitors, which candidates the voting page
 * shows and in what order, and which subject's poll counts the result page lists. Each test runs
 * Db.ClearVotes first and seeds categories, subjects and candidates with the Db helpers.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Vote.Tests
{
    public class VotingTests
    {
        [Fact]
        public void HomeRedirectsToCurrentSubjectOfFirstCategoryElseNewestElseMinusOne()
        {
            Db.ClearVotes();
            // Category B is created first but has order 2, so A, with order 1, is the first
            // category.
            int second = Db.Category("B", 2);
            int first = Db.Category("A", 1);
            Db.Subject(second, "B1", 1);
            int current = Db.Subject(first, "A1", 1);
            int newest = Db.Subject(first, "A2", 0);
            Browser b = Browser.Open("");
            // The home request passes through /vote/ before landing on the current subject of
            // category A.
            Assert.Equal("/vote/votes.aspx?sid=" + current, b.Url.PathAndQuery);
            Assert.Contains("/vote/", b.Visited);
            Db.Exec("update vote_subject set iscurrent=0");
            b.Get("");
            // With no current subject, the newest subject A2 is chosen.
            Assert.Equal("/vote/votes.aspx?sid=" + newest, b.Url.PathAndQuery);
            Db.ClearVotes();
            b.Get("");
            // With nothing left, the redirect uses sid=-1 and that page still answers 200.
            Assert.Equal("/vote/votes.aspx?sid=-1", b.Url.PathAndQuery);
            Assert.Equal(200, b.Status);
        }

        [Fact]
        public void VotingPageListsFirstEightCandidatesByOrder()
        {
            Db.ClearVotes();
            int sid = Db.Subject(Db.Category("分类", 1), "主题", 1);
            // Orders are shuffled so only sorting yields 1 to 8; orders 9 and 10 fall outside the
            // first eight.
            foreach (int order in new[] { 5, 10, 1, 7, 3, 9, 2, 8, 4, 6 })
            {
                Db.Candidate(sid, "候选" + order, order);
            }
            int other = Db.Subject(Db.Category("其他", 2), "其他主题", 0);
            Db.Candidate(other, "别的", 0);
            Browser b = Browser.Open("vote/votes.aspx?sid=" + sid);
            Assert.Equal(Enumerable.Range(1, 8).Select(i => "候选" + i), b.Texts("name"));
            Assert.Contains("userinfo.aspx?id=", b.Html);
            Assert.Contains("&amp;poid=" + sid, b.Html);
            Assert.Contains("result.aspx?sid=" + sid, b.Html);
            Assert.Contains("请登录", b.Html);
            Assert.Contains("示例团队1.0.0.0", b.Html);
        }

        [Fact]
        public void ResultPageShowsPollingOfGivenOrCurrentSubject()
        {
            Db.ClearVotes();
            int cat = Db.Category("分类", 1);
            int past = Db.Subject(cat, "往期", 0);
            int current = Db.Subject(cat, "本期", 1);
            Db.Candidate(past, "甲", 1, 12);
            Db.Candidate(current, "乙", 2, 30);
            Db.Candidate(current, "丙", 1, 7);
            Browser b = Browser.Open("vote/result.aspx?sid=" + past);
            // Candidates of the current subject are left out when sid names the past one.
            Assert.Equal(new[] { "甲" }, b.Texts("name"));
            Assert.Contains(">12<", b.Html);
            b.Get("vote/result.aspx");
            // Without sid the current subject is used; 丙, with order 1, comes before 乙 despite
            // fewer votes.
            Assert.Equal(new[] { "丙", "乙" }, b.Texts("name"));
            Assert.Contains(">30<", b.Html);
        }
    }
}
