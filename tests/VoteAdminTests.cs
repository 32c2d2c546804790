/*
 * Tests the vote admin pages: categories, subjects, choosing the current subject, listing and
 * editing candidates, and photo upload with cropping. Most tests first run Db.ClearVotes and seed
 * categories, subjects and candidates with the Db helpers, then act through Browser and confirm in
 * the page or in the tables. InsertEditDelete is also used by the department test in
 * UserAdminTests, which drives dept.aspx through the same DetailsView1 insert fields and GridView1
 * list.
 */
using System;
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
        // Inserts two rows through DetailsView1, renames the first listed, deletes the other (votecategory.aspx, dept.aspx).
        internal static void InsertEditDelete(string page, string first, string second, string renamed)
        {
            Browser b = Browser.Open(page);
            // fields[0] is the name box and fields[1] the order box of the insert form.
            string[] fields = b.Inputs("DetailsView1$");
            b.Click("Insert", 0, fields[0], first, fields[1], "2");
            b.Click("Insert", 0, fields[0], second, fields[1], "1");
            // The list follows the order id, so second, with order 1, comes before first, with
            // order 2.
            Assert.Equal(new[] { second, first }, b.Cells("GridView1", 2));
            // Row 0 is second; renaming it with order 3 moves it after first.
            b.Click("Edit", 0);
            string[] edit = b.Inputs("GridView1$");
            b.Click("Update", 0, edit[0], renamed, edit[1], "3");
            Assert.Equal(new[] { first, renamed }, b.Cells("GridView1", 2));
            // Row 0 is now first, so deleting it leaves only the renamed row.
            b.Click("Delete", 0);
            Assert.Equal(new[] { renamed }, b.Cells("GridView1", 2));
        }

        [Fact]
        public void CategoriesAreInsertedListedEditedAndDeleted()
        {
            Db.ClearVotes();
            InsertEditDelete("admin/votecategory.aspx", "CatA", "CatB", "CatC");
            Assert.Equal("3", Db.Scalar("select orderid from vote_category where name=@p0", "CatC").ToString());
            // After these category changes the candidate list page still answers 200.
            Assert.Equal(200, Browser.Open("admin/staff_list.aspx").Status);
        }

        [Fact]
        public void SubjectsAreInsertedInTheirCategoriesEditedAndDeleted()
        {
            Db.ClearVotes();
            int a = Db.Category("CatA", 1);
            int c = Db.Category("CatB", 2);
            Browser b = Browser.Open("admin/votedate.aspx");
            string[] fields = b.Inputs("DetailsView1$");
            // Drop-downs are posted by their full control names, since Inputs returned only the
            // two text boxes used here.
            b.Click("Insert", 0, "DetailsView1$ddl_catid", c.ToString(), "DetailsView1$ddl_commset", "2", fields[0], "SubB", fields[1], "1");
            b.Click("Insert", 0, "DetailsView1$ddl_catid", a.ToString(), "DetailsView1$ddl_commset", "1", fields[0], "SubA", fields[1], "0");
            // SubA was inserted last but is listed first, in line with its category's order 1;
            // column 3 shows the commset each was given.
            Assert.Equal(new[] { "SubA", "SubB" }, b.Cells("GridView1", 1));
            Assert.Equal(new[] { "CatA", "CatB" }, b.Cells("GridView1", 2));
            Assert.Equal(new[] { "1", "2" }, b.Cells("GridView1", 3));
            // Row 1 is SubB; edit[1] sets commset to 0, which the query then confirms.
            b.Click("Edit", 1);
            string[] edit = b.Inputs("GridView1$");
            b.Click("Update", 0, edit[0], "SubB2", edit[1], "0", edit[2], "1");
            Assert.Equal("0", Db.Scalar("select commset from vote_subject where votename=@p0 and catid=@p1", "SubB2", c).ToString());
            // Deleting row 0 removes SubA, leaving the renamed subject.
            b.Click("Delete", 0);
            Assert.Equal(new[] { "SubB2" }, b.Cells("GridView1", 1));
        }

        [Fact]
        public void SettingCurrentSubjectLeavesOtherCategoryAlone()
        {
            Db.ClearVotes();
            int a = Db.Category("CatA", 1);
            int c = Db.Category("CatB", 2);
            Db.Subject(a, "A1", 1);
            Db.Subject(a, "A2", 0);
            Db.Subject(c, "B1", 1);
            Browser b = Browser.Open("admin/currentvote.aspx");
            // Only the first category's subjects are listed, A2 before A1.
            Assert.Equal(new[] { "A2", "A1" }, b.Cells("GridView1", 0));
            // The current subject A1 shows green and A2 gray; clicking the first button, A2's,
            // swaps the colours.
            Assert.Matches("(?s)ImageButton1[^>]*src=\"style/gray.jpg\".*ImageButton1[^>]*src=\"style/green.jpg\"", b.Html);
            string button = Regex.Match(b.Html, "name=\"([^\"]*ImageButton1)\"").Groups[1].Value;
            // An image button posts its click point as name.x and name.y; Regex.Match picks the
            // first button, which belongs to A2.
            b.Submit(button + ".x", "3", button + ".y", "3");
            // Ids follow insert order: A1 is cleared, A2 set, and B1 in the other category stays
            // current.
            Assert.Equal(new[] { "0", "1", "1" }, Db.Column("select iscurrent from vote_subject order by id"));
            Assert.Matches("(?s)ImageButton1[^>]*src=\"style/green.jpg\".*ImageButton1[^>]*src=\"style/gray.jpg\"", b.Html);
            // Naming DropDownList1 in __EVENTTARGET imitates its automatic postback.
            b.Submit("DropDownList1", c.ToString(), "__EVENTTARGET", "DropDownList1");
            Assert.Equal(new[] { "B1" }, b.Cells("GridView1", 0));
        }

        [Fact]
        public void CandidateListOrdersByOrderOrPollingPerSubject()
        {
            Db.ClearVotes();
            int sid = Db.Subject(Db.Category("CatA", 1), "SubA", 1);
            // The fourth argument is the poll count ranked by 按票数: c2 has 9, c1 5 and c3 1.
            Db.Candidate(sid, "c1", 1, 5);
            Db.Candidate(sid, "c2", 2, 9);
            Db.Candidate(sid, "c3", 3, 1);
            int other = Db.Category("CatB", 2);
            Db.Candidate(Db.Subject(other, "SubB", 1), "c4", 1);
            Browser b = Browser.Open("admin/staff_list.aspx");
            // The default listing follows order id.
            Assert.Equal(new[] { "c1", "c2", "c3" }, b.Texts("name"));
            Assert.Contains("AddStaff.aspx?id=", b.Html);
            b.Submit("lb2", "按票数");
            Assert.Equal(new[] { "c2", "c1", "c3" }, b.Texts("name"));
            b.Submit("lb1", "按排序");
            Assert.Equal(new[] { "c1", "c2", "c3" }, b.Texts("name"));
            // Switching category lists only that category's candidate.
            b.Submit("ddl_cat", other.ToString(), "__EVENTTARGET", "ddl_cat");
            Assert.Equal(new[] { "c4" }, b.Texts("name"));
        }

        /// <summary>
        /// Posts the add form with a fixed staff code, images and order, and returns the response
        /// HTML.
        /// </summary>
        static string AddCandidate(Browser b, string name, string dept)
        {
            return b.Submit("username", name, "staffcode", "S1", "dept", dept, "orderid", "1", "image_small", "/s.jpg", "image_big", "/b.jpg", "intro", "简介", "createBTN", "添加");
        }

        [Fact]
        public void CandidateIsAddedEditedAndDeletedAndDuplicateRefused()
        {
            Db.ClearVotes();
            int sid = Db.Subject(Db.Category("CatA", 1), "SubA", 1);
            Browser b = Browser.Open("admin/AddStaff.aspx");
            Assert.Contains("操作成功", AddCandidate(b, "zhang", "RD"));
            AddCandidate(b, "li", "Sales");
            // A repeated username is refused even with another department.
            Assert.Contains("用户名已经存在", AddCandidate(b, "zhang", "Sales"));
            // Both candidates land under the seeded subject although the form names no subject,
            // and the refused duplicate added no row.
            Assert.Equal(new[] { "RD", "Sales" }, Db.Column("select dept from vote_candidate where sid=@p0", sid));
            string id = Db.Scalar("select id from vote_candidate where username=@p0", "zhang").ToString();
            b.Get("admin/AddStaff.aspx?id=" + id);
            Assert.Contains("value=\"RD\"", b.Html);
            b.Submit("dept", "Fin", "updateBTN", "更新");
            Assert.Contains("location.href='staff_list.aspx'", b.Html);
            Assert.Equal("Fin", Db.Scalar("select dept from vote_candidate where id=@p0", id));
            b.Get("admin/AddStaff.aspx?id=" + id);
            // The button named cancelBTN, captioned 删除, deletes the candidate.
            b.Submit("cancelBTN", "删除");
            Assert.Equal(new[] { "li" }, Db.Column("select username from vote_candidate"));
        }

        [Fact]
        public void UploadedPhotoIsCroppedToSmallJpegAndHandedBack()
        {
            MemoryStream png = new MemoryStream();
            // A blank 200 by 200 PNG is enough, since only size and format of the result are
            // checked.
            new Bitmap(200, 200).Save(png, ImageFormat.Png);
            Browser b = Browser.Open("admin/upload.aspx");
            b.Upload("fudPhoto", "photo.png", png.ToArray(), "btnUpload", "上传");
            Assert.Equal("/admin/upload2.aspx", b.Url.AbsolutePath);
            // The upload is stored under /uploads in a folder named by the current year and month.
            string big = Regex.Match(b.Html, "src='(/uploads/" + DateTime.Now.ToString("yyyy-MM") + "/[^']+)'").Groups[1].Value;
            Assert.True(File.Exists(Db.WebRoot + big));
            // The crop box is 100 by 130 pixels, yet the thumbnail comes out 90 by 120, so the
            // crop is scaled to a fixed size.
            b.Submit("x1", "10", "y1", "20", "x2", "110", "y2", "150", "Button1", "裁剪");
            string small = Regex.Match(b.Html, "getElementById\\('image_small'\\).value='([^']+)'").Groups[1].Value;
            // The result page writes both paths into the image_small and image_big fields by
            // script.
            Assert.Contains("getElementById('image_big').value='" + big + "'", b.Html);
            using (Image thumb = Image.FromFile(Db.WebRoot + small))
            {
                Assert.Equal(new Size(90, 120), thumb.Size);
                Assert.Equal(ImageFormat.Jpeg, thumb.RawFormat);
            }
        }
    }
}
