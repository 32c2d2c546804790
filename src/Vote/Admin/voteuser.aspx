<%@ Page Language="C#" AutoEventWireup="true" Inherits="Vote.Admin.voteuser" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>投票人员</title></head>
<body>
<form id="form1" runat="server">
    <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="False" EmptyDataText="没有投票人员">
        <Columns>
            <asp:BoundField DataField="username" HeaderText="姓名" />
            <asp:BoundField DataField="staffcode" HeaderText="员工号" />
            <asp:BoundField DataField="dept" HeaderText="部门" />
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:con %>"
        SelectCommand="select * from vote_users order by id asc" />
    <a href="imports.aspx">导入</a>
</form>
</body></html>
