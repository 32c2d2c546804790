<%@ Page Language="C#" AutoEventWireup="true" Inherits="Vote.Admin.viewvote" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>查看投票</title></head>
<body>
<form id="form1" runat="server">
    <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="False" EmptyDataText="没有候选人">
        <Columns>
            <asp:BoundField DataField="votename" HeaderText="投票主题" />
            <asp:BoundField DataField="username" HeaderText="候选人" />
            <asp:BoundField DataField="dept" HeaderText="部门" />
            <asp:BoundField DataField="polling" HeaderText="票数" />
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:con %>"
        SelectCommand="select vote_subject.votename, vote_candidate.username, vote_candidate.dept, vote_candidate.polling from vote_candidate inner join vote_subject on vote_candidate.sid = vote_subject.id order by vote_subject.id desc, vote_candidate.polling desc" />
</form>
</body></html>
