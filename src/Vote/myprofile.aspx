<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book.MyProfile" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>我的资料</title></head>
<body>
<form id="form1" runat="server">
    <asp:DetailsView ID="dv_user" runat="server" AutoGenerateRows="False">
        <Fields>
            <asp:BoundField DataField="username" HeaderText="用户名" />
            <asp:BoundField DataField="displayname" HeaderText="姓名" />
            <asp:BoundField DataField="email" HeaderText="邮箱" />
            <asp:BoundField DataField="deptname" HeaderText="部门" />
            <asp:BoundField DataField="tel" HeaderText="电话" />
            <asp:BoundField DataField="fax" HeaderText="传真" />
            <asp:BoundField DataField="office" HeaderText="办公室" />
            <asp:BoundField DataField="title" HeaderText="职位" />
            <asp:BoundField DataField="staffcode" HeaderText="员工号" />
            <asp:BoundField DataField="intro" HeaderText="简介" />
            <asp:BoundField DataField="lastlogin" HeaderText="最后登录" />
        </Fields>
    </asp:DetailsView>
    <a href="vote/">返回投票</a> <a href="Logout.aspx">退出</a>
</form>
</body></html>
