using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Vote.Tests
{
    public class VoteAdminTests
    {
        public static string[] Cells(string html, string grid, int column)
        {
            string table = Regex.Match(html, "<table[^>]*id=\"" + grid + "\".*?</table>", RegexOptions.Singleline).Value;
            return Regex.Matches(table, "<tr[^>]*>\\s*(<td[^>]*>.*?</td>)+\\s*</tr>", RegexOptions.Singleline).Cast<Match>()
                .Select(r => Regex.Replace(r.Groups[1].Captures[column].Value, "<[^>]+>", "").Trim()).ToArray();
        }

        static string[] Names(string html)
        {
            return Regex.Matches(html, "class=\"name\"[^>]*>([^<]*)<").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void CategoriesAreInsertedListedEditedAndDeleted()
        {
            Db.ClearVotes();
            Browser b = new Browser();
            b.Get("admin/votecategory.aspx");
            string[] fields = b.Inputs("DetailsView1$");
            b.Click("Insert", 0, fields[0], "甲类", fields[1], "2");
            b.Click("Insert", 0, fields[0], "乙类", fields[1], "1");
            Assert.Equal(new[] { "乙类", "甲类" }, Cells(b.Html, "GridView1", 2));
            b.Click("Edit", 0);
            string[] edit = b.Inputs("GridView1$");
            b.Click("Update", 0, edit[0], "丙类", edit[1], "3");
            Assert.Equal(new[] { "甲类", "丙类" }, Cells(b.Html, "GridView1", 2));
            b.Click("Delete", 0);
            Assert.Equal(new[] { "丙类" }, Cells(b.Html, "GridView1", 2));
            Assert.Equal("3", Db.Scalar("select orderid from vote_category where name=@p0", "丙类").ToString());
        }

        [Fact]
        public void SubjectsAreInsertedInTheirCategoriesEditedAndDeleted()
        {
            Db.ClearVotes();
            int a = Db.Category("甲类", 1);
            int c = Db.Category("乙类", 2);
            Browser b = new Browser();
            b.Get("admin/votedate.aspx");
            string[] fields = b.Inputs("DetailsView1$");
            b.Click("Insert", 0, "DetailsView1$ddl_catid", c.ToString(), "DetailsView1$ddl_commset", "2", fields[0], "乙类主题", fields[1], "1");
            b.Click("Insert", 0, "DetailsView1$ddl_catid", a.ToString(), "DetailsView1$ddl_commset", "1", fields[0], "甲类主题", fields[1], "0");
            Assert.Equal(new[] { "甲类主题", "乙类主题" }, Cells(b.Html, "GridView1", 1));
            Assert.Equal(new[] { "甲类", "乙类" }, Cells(b.Html, "GridView1", 2));
            Assert.Equal(new[] { "1", "2" }, Cells(b.Html, "GridView1", 3));
            b.Click("Edit", 1);
            string[] edit = b.Inputs("GridView1$");
            b.Click("Update", 0, edit[0], "乙类新主题", edit[1], "0", edit[2], "1");
            Assert.Equal("0", Db.Scalar("select commset from vote_subject where votename=@p0 and catid=@p1", "乙类新主题", c).ToString());
            b.Click("Delete", 0);
            Assert.Equal(new[] { "乙类新主题" }, Cells(b.Html, "GridView1", 1));
        }

        [Fact]
        public void SettingCurrentSubjectLeavesOtherCategoryAlone()
        {
            Db.ClearVotes();
            int a = Db.Category("甲类", 1);
            int c = Db.Category("乙类", 2);
            int a1 = Db.Subject(a, "甲一", 1);
            int a2 = Db.Subject(a, "甲二", 0);
            int c1 = Db.Subject(c, "乙一", 1);
            Browser b = new Browser();
            b.Get("admin/currentvote.aspx");
            Assert.Equal(new[] { "甲二", "甲一" }, Cells(b.Html, "GridView1", 0));
            Assert.Matches("(?s)ImageButton1[^>]*src=\"style/gray.jpg\".*ImageButton1[^>]*src=\"style/green.jpg\"", b.Html);
            string button = Regex.Match(b.Html, "name=\"([^\"]*ImageButton1)\"").Groups[1].Value;
            b.Submit(button + ".x", "3", button + ".y", "3");
            Assert.Equal("1", Db.Scalar("select iscurrent from vote_subject where id=@p0", a2).ToString());
            Assert.Equal("0", Db.Scalar("select iscurrent from vote_subject where id=@p0", a1).ToString());
            Assert.Equal("1", Db.Scalar("select iscurrent from vote_subject where id=@p0", c1).ToString());
            Assert.Matches("(?s)ImageButton1[^>]*src=\"style/green.jpg\".*ImageButton1[^>]*src=\"style/gray.jpg\"", b.Html);
            b.Submit("DropDownList1", c.ToString(), "__EVENTTARGET", "DropDownList1");
            Assert.Equal(new[] { "乙一" }, Cells(b.Html, "GridView1", 0));
        }

        [Fact]
        public void CandidateListOrdersByOrderOrPollingPerSubject()
        {
            Db.ClearVotes();
            int sid = Db.Subject(Db.Category("甲类", 1), "甲主题", 1);
            Db.Candidate(sid, "甲", 1, 5);
            Db.Candidate(sid, "乙", 2, 9);
            Db.Candidate(sid, "丙", 3, 1);
            int other = Db.Category("乙类", 2);
            Db.Candidate(Db.Subject(other, "乙主题", 1), "丁", 1);
            Browser b = new Browser();
            b.Get("admin/staff_list.aspx");
            Assert.Equal(new[] { "甲", "乙", "丙" }, Names(b.Html));
            Assert.Contains("AddStaff.aspx?id=", b.Html);
            b.Submit("lb2", "按票数");
            Assert.Equal(new[] { "乙", "甲", "丙" }, Names(b.Html));
            b.Submit("lb1", "按排序");
            Assert.Equal(new[] { "甲", "乙", "丙" }, Names(b.Html));
            b.Submit("ddl_cat", other.ToString(), "__EVENTTARGET", "ddl_cat");
            Assert.Equal(new[] { "丁" }, Names(b.Html));
        }

        static string[] CandidateFields(string name, string dept)
        {
            return new[] { "username", name, "staffcode", "S1", "dept", dept, "orderid", "1", "image_small", "/s.jpg", "image_big", "/b.jpg", "intro", "简介" };
        }

        [Fact]
        public void CandidateIsAddedEditedAndDeletedAndDuplicateRefused()
        {
            Db.ClearVotes();
            int sid = Db.Subject(Db.Category("甲类", 1), "甲主题", 1);
            Browser b = new Browser();
            b.Get("admin/AddStaff.aspx");
            b.Submit(CandidateFields("张三", "研发部").Concat(new[] { "createBTN", "添加" }).ToArray());
            Assert.Contains("操作成功", b.Html);
            b.Submit(CandidateFields("李四", "市场部").Concat(new[] { "createBTN", "添加" }).ToArray());
            b.Submit(CandidateFields("张三", "市场部").Concat(new[] { "createBTN", "添加" }).ToArray());
            Assert.Contains("用户名已经存在", b.Html);
            Assert.Equal("2", Db.Scalar("select count(*) from vote_candidate where sid=@p0", sid).ToString());
            string id = Db.Scalar("select id from vote_candidate where username=@p0", "张三").ToString();
            b.Get("admin/AddStaff.aspx?id=" + id);
            Assert.Contains("value=\"研发部\"", b.Html);
            b.Submit("dept", "财务部", "updateBTN", "更新");
            Assert.Contains("location.href='staff_list.aspx'", b.Html);
            Assert.Equal("财务部", Db.Scalar("select dept from vote_candidate where id=@p0", id));
            b.Get("admin/AddStaff.aspx?id=" + id);
            b.Submit("cancelBTN", "删除");
            Assert.Equal("0", Db.Scalar("select count(*) from vote_candidate where id=@p0", id).ToString());
        }

        [Fact]
        public void UploadedPhotoIsCroppedToSmallJpegAndHandedBack()
        {
            MemoryStream png = new MemoryStream();
            new Bitmap(200, 200).Save(png, ImageFormat.Png);
            Browser b = new Browser();
            b.Get("admin/upload.aspx");
            b.Submit(new Dictionary<string, Tuple<string, byte[]>> { { "fudPhoto", Tuple.Create("photo.png", png.ToArray()) } }, "btnUpload", "上传");
            Assert.Equal("/admin/upload2.aspx", b.Url.AbsolutePath);
            string big = Regex.Match(b.Html, "src='(/uploads/" + DateTime.Now.ToString("yyyy-MM") + "/[^']+)'").Groups[1].Value;
            Assert.True(File.Exists(Db.WebRoot + big));
            b.Submit("x1", "10", "y1", "20", "x2", "110", "y2", "150", "Button1", "裁剪");
            string small = Regex.Match(b.Html, "getElementById\\('image_small'\\).value='([^']+)'").Groups[1].Value;
            Assert.Contains("getElementById('image_big').value='" + big + "'", b.Html);
            using (Image thumb = Image.FromFile(Db.WebRoot + small))
            {
                Assert.Equal(new Size(90, 120), thumb.Size);
                Assert.Equal(ImageFormat.Jpeg, thumb.RawFormat);
            }
        }
    }
}
