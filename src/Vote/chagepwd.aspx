<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book.Chagepwd" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>重设密码</title></head>
<body>
<form id="form1" runat="server">
    新密码：<asp:TextBox ID="password" runat="server" TextMode="Password" />
    <asp:Button ID="submit" runat="server" Text="修改密码" OnClick="submit_Click" />
</form>
</body></html>
