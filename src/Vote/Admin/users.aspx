<%@ Page Language="C#" AutoEventWireup="true" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>用户管理</title></head>
<body>
<form id="form1" runat="server">
    <asp:TextBox ID="txtSearch" runat="server" /> <asp:Button ID="btnSearch" runat="server" Text="搜索" />
    <a href="usersEdit.aspx">添加用户</a>
    <asp:GridView ID="GridView1" runat="server" DataSourceID="ObjectDataSource1" AutoGenerateColumns="False" EmptyDataText="没有用户">
        <Columns>
            <asp:BoundField DataField="username" HeaderText="用户名" />
            <asp:BoundField DataField="displayname" HeaderText="姓名" />
            <asp:BoundField DataField="deptname" HeaderText="部门" />
            <asp:BoundField DataField="email" HeaderText="邮箱" />
            <asp:HyperLinkField Text="编辑" DataNavigateUrlFields="uid" DataNavigateUrlFormatString="usersEdit.aspx?id={0}" />
            <asp:HyperLinkField Text="权限" DataNavigateUrlFields="uid" DataNavigateUrlFormatString="setright.aspx?id={0}" />
        </Columns>
    </asp:GridView>
    <asp:ObjectDataSource ID="ObjectDataSource1" runat="server" TypeName="UsersHelper" SelectMethod="GetAllUsers">
        <SelectParameters>
            <asp:ControlParameter Name="searchkey" ControlID="txtSearch" PropertyName="Text" Type="String" />
        </SelectParameters>
    </asp:ObjectDataSource>
</form>
</body></html>
