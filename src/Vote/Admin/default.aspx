<%@ Page Language="C#" AutoEventWireup="true" Inherits="Vote.Admin.Default" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>管理中心</title></head>
<body>
<form id="form1" runat="server">
    <h1>管理中心</h1>
    <ul>
        <li><a href="votecategory.aspx">投票分类</a></li>
        <li><a href="votedate.aspx">投票主题</a></li>
        <li><a href="currentvote.aspx">当前投票</a></li>
        <li><a href="staff_list.aspx">候选人</a></li>
        <li><a href="AddStaff.aspx">添加候选人</a></li>
        <li><a href="comm.aspx">评论审核</a></li>
        <li><a href="viewcom.aspx">查看评论</a></li>
        <li><a href="viewvote.aspx">查看投票</a></li>
        <li><a href="imports.aspx">导入投票人员</a></li>
        <li><a href="voteuser.aspx">投票人员</a></li>
        <li><a href="users.aspx">用户管理</a></li>
        <li><a href="usersEdit.aspx">添加用户</a></li>
        <li><a href="editroles.aspx">角色管理</a></li>
        <li><a href="dept.aspx">部门管理</a></li>
        <li><a href="about.aspx">关于</a></li>
        <li><a href="login.aspx">登录</a></li>
        <li><a href="accessdeny.aspx">无权访问</a></li>
    </ul>
    <asp:Label ID="versioncheck" runat="server" />
</form>
</body></html>
