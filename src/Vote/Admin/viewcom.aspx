<%@ Page Language="C#" AutoEventWireup="true" Inherits="Vote.Admin.viewcom" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>查看评论</title></head>
<body>
<form id="form1" runat="server">
    <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="False" EmptyDataText="没有评论">
        <Columns>
            <asp:BoundField DataField="candidate" HeaderText="候选人" />
            <asp:BoundField DataField="nickname" HeaderText="昵称" />
            <asp:BoundField DataField="contents" HeaderText="内容" />
            <asp:BoundField DataField="ipaddress" HeaderText="来自" />
            <asp:BoundField DataField="createdate" HeaderText="时间" />
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:con %>"
        SelectCommand="select po_comm.*, vote_candidate.username as candidate from po_comm left join vote_candidate on po_comm.uid = vote_candidate.id order by po_comm.id desc" />
</form>
</body></html>
