<%@ Page Language="C#" AutoEventWireup="true" Inherits="Vote.Admin.Login" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>管理登录</title></head>
<body>
<form id="form1" runat="server">
    管理密码：<asp:TextBox ID="password" runat="server" TextMode="Password" />
    <asp:Button ID="Button1" runat="server" Text="登录" OnClick="Button1_Click" />
</form>
</body></html>
