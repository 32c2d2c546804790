<%@ Page Language="C#" AutoEventWireup="true" Inherits="Vote.deny" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>无权访问</title></head>
<body><form id="form1" runat="server"><p>对不起，您没有权限访问此页面。</p><p><a href="default.aspx">返回投票首页</a></p></form></body></html>
