<%@ Page Language="C#" AutoEventWireup="true" Inherits="Purchase.Admin.about" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>关于</title>
<script src="/javascript/jquery/jquery.min.js"></script></head>
<body>
<h1>关于本系统</h1>
<p>员工投票系统：投票分类、投票主题、候选人、评论与投票人员导入，以及用户、角色和部门管理。</p>
<div id="contents"></div>
<asp:Label ID="copyright" runat="server" />
</body></html>
