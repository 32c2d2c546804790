/*
 * Tests the admin import that loads voters into vote_users from an uploaded Excel file. Xlsx
 * builds a minimal workbook in memory with one named sheet of inline strings. Import signs in as
 * admin, opens imports.aspx and posts the file with any extra fields, and the tests then read the
 * voter list page or the table. They cover xlsx and xls input, emptying the table before import
 * when the checkbox is ticked, and the error answers.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace Vote.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// Writes only workbook.xml, its relationships and one sheet; the sheet name is set in
        /// workbook.xml so the import's sheet lookup can be tested. Cell text is inserted as it is,
        /// so values must not contain XML markup characters.
        /// </summary>
        static byte[] Xlsx(string sheet, params string[][] rows)
        {
            MemoryStream ms = new MemoryStream();
            // leaveOpen is true so ms outlives the archive; disposing the archive finishes the
            // zip, which is why ToArray comes after the using block.
            using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                Action<string, string> add = (name, xml) => { using (StreamWriter w = new StreamWriter(zip.CreateEntry(name).Open())) w.Write(xml); };
                string ns = "http://schemas.openxmlformats.org/";
                add("xl/workbook.xml", "<workbook xmlns=\"" + ns + "spreadsheetml/2006/main\" xmlns:r=\"" + ns + "officeDocument/2006/relationships\"><sheets><sheet name=\"" + sheet + "\" sheetId=\"1\" r:id=\"r1\"/></sheets></workbook>");
                add("xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"" + ns + "package/2006/relationships\"><Relationship Id=\"r1\" Type=\"" + ns + "officeDocument/2006/relationships/worksheet\" Target=\"sheet1.xml\"/></Relationships>");
                add("xl/sheet1.xml", "<worksheet xmlns=\"" + ns + "spreadsheetml/2006/main\"><sheetData>" + string.Concat(rows.Select(r => "<row>" + string.Concat(r.Select(c => "<c t=\"inlineStr\"><is><t>" + c + "</t></is></c>")) + "</row>")) + "</sheetData></worksheet>");
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Header row the import expects: name, staff code, department, password.
        /// </summary>
        static readonly string[] Head = { "姓名", "员工号", "部门", "密码" };

        // data/voters.xls: an Excel 97 (BIFF8) workbook stream, without the compound-document wrapper Excel adds.
        static Browser Import(string file, byte[] data, params string[] fields)
        {
            Browser b = Browser.Open("admin/login.aspx");
            b.Submit("password", "admin", "Button1", "登录");
            b.Get("admin/imports.aspx");
            // The import button name and caption are appended last, so every call posts the import
            // action.
            fields = fields.Concat(new[] { "Button1", "导入" }).ToArray();
            // Without a file the form is posted bare, which triggers the missing-file answer or,
            // with the checkbox on, shows what emptying alone does.
            if (file == null)
            {
                b.Submit(fields);
                return b;
            }
            // Null data means the named file is read from tests/data relative to the web root.
            b.Upload("fudExcel", file, data ?? File.ReadAllBytes(Db.WebRoot + "../../tests/data/" + file), fields);
            return b;
        }

        [Fact]
        public void ImportsRowsWithStaffCodeFromXlsxAndXlsAndEmptiesFirstWhenTicked()
        {
            Db.Exec("delete from vote_users");
            // The second data row has an empty staff code and, as the list below shows, is not
            // imported.
            Assert.Contains("alert('导入成功');location.href='voteuser.aspx'", Import("voters.xlsx", Xlsx("投票人员模板", Head, new[] { "张一", "E001", "研发部", "111" }, new[] { "张二", "", "市场部", "222" }, new[] { "张三", "E003", "财务部", "333" })).Html);
            Import("voters.xls", null);
            // Ticking the checkbox without a file leaves the table as it is: the rows from both
            // imports are still listed.
            Import(null, null, "cb_deleteannual", "on");
            Browser b = Browser.Open("admin/voteuser.aspx");
            Assert.Equal(new[] { "张一", "张三", "李一", "李二" }, b.Cells("GridView1", 0));
            Assert.Equal(new[] { "E001", "E003", "E101", "E102" }, b.Cells("GridView1", 1));
            Assert.Equal("333", Db.Scalar("select pwd from vote_users where staffcode=@p0", "E003"));
            // With the checkbox ticked and a file, existing rows are removed first, so only the
            // xls rows remain.
            Import("voters.xls", null, "cb_deleteannual", "on");
            b.Get("admin/voteuser.aspx");
            Assert.Equal(new[] { "李一", "李二" }, b.Cells("GridView1", 0));
        }

        [Fact]
        public void ImportAnswersMissingFileWrongTypeAndMissingSheet()
        {
            Assert.Contains("请选择上传文件！", Import(null, null).Html);
            // The extension is rejected before any content is read, so one byte of data is enough.
            Assert.Contains("上传文件扩展必须是(xls/xlsx)文件！", Import("voters.txt", new byte[1]).Html);
            Assert.Contains("没有找到‘投票人员模板’工作表", Import("nosheet.xlsx", Xlsx("Sheet1", Head, new[] { "王一", "E201", "研发部", "1" })).Html);
        }
    }
}
