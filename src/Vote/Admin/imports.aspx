<%@ Page Language="C#" AutoEventWireup="true" Inherits="Vote.Admin.imports" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>导入投票人员</title></head>
<body>
<form id="form1" runat="server">
    <p>Excel 文件中工作表“投票人员模板”的列：姓名、员工号、部门、密码。</p>
    <asp:FileUpload ID="fudExcel" runat="server" />
    <asp:CheckBox ID="cb_deleteannual" runat="server" Text="导入前清空投票人员" />
    <asp:Button ID="Button1" runat="server" Text="导入" OnClick="btnUpload_Click" />
    <a href="voteuser.aspx">投票人员</a>
</form>
</body></html>
