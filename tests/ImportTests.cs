using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Vote.Tests
{
    public class ImportTests
    {
        static Browser Import(string file, params string[] fields)
        {
            Browser b = new Browser();
            b.Get("admin/imports.aspx");
            string path = Db.WebRoot + "../../../tests/data/" + file;
            var files = file == null ? null : new Dictionary<string, Tuple<string, byte[]>> { { "fudExcel", Tuple.Create(file, File.Exists(path) ? File.ReadAllBytes(path) : new byte[1]) } };
            b.Submit(files, fields.Concat(new[] { "Button1", "导入" }).ToArray());
            return b;
        }

        [Fact]
        public void ImportsRowsWithStaffCodeFromXlsxAndXlsAndEmptiesFirstWhenTicked()
        {
            Db.Exec("delete from vote_users");
            Assert.Contains("alert('导入成功');location.href='voteuser.aspx'", Import("voters.xlsx").Html);
            Import("voters.xls");
            Browser b = new Browser();
            b.Get("admin/voteuser.aspx");
            Assert.Equal(new[] { "张一", "张三", "李一", "李二" }, VoteAdminTests.Cells(b.Html, "GridView1", 0));
            Assert.Equal(new[] { "E001", "E003", "E101", "E102" }, VoteAdminTests.Cells(b.Html, "GridView1", 1));
            Assert.Equal("333", Db.Scalar("select pwd from vote_users where staffcode='E003'"));
            Import("voters.xls", "cb_deleteannual", "on");
            b.Get("admin/voteuser.aspx");
            Assert.Equal(new[] { "李一", "李二" }, VoteAdminTests.Cells(b.Html, "GridView1", 0));
        }

        [Fact]
        public void ImportAnswersMissingFileWrongTypeAndMissingSheet()
        {
            Assert.Contains("请选择上传文件！", Import(null).Html);
            Assert.Contains("上传文件扩展必须是(xls/xlsx)文件！", Import("voters.txt").Html);
            Assert.Contains("没有找到‘投票人员模板’工作表", Import("nosheet.xlsx").Html);
        }
    }
}
