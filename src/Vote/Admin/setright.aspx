<%@ Page Language="C#" AutoEventWireup="true" Inherits="Helpdesk.Admin.Setright" %>
<%@ Register TagPrefix="zc" Namespace="Zalvatro.Controls" Assembly="Vote" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>设置权限</title></head>
<body>
<form id="form1" runat="server">
    用户：<asp:Label ID="lbl_username" runat="server" />
    <zc:ListPicker ID="ctlRoles" runat="server" />
    <asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" />
    <a href="users.aspx">返回用户列表</a>
</form>
</body></html>
