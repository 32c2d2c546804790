<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book.Login" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>登录</title></head>
<body>
<form id="form1" runat="server">
    用户名：<asp:TextBox ID="username" runat="server" /><br />
    密码：<asp:TextBox ID="password" runat="server" TextMode="Password" /><br />
    <asp:Button ID="submit" runat="server" Text="登录" OnClick="submit_Click" />
    <a href="register.aspx">注册</a>
</form>
</body></html>
