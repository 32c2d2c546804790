<%@ Page Language="C#" AutoEventWireup="true" Inherits="Vote.Admin.accessdeny" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>无权访问</title></head>
<body><form id="form1" runat="server"><p>您没有权限访问此页面，请先<a href="login.aspx">登录</a>。</p></form></body></html>
