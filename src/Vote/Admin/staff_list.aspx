<%@ Page Language="C#" AutoEventWireup="true" Inherits="Vote.Admin.stafflist" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>候选人</title></head>
<body>
<form id="form1" runat="server">
    <asp:DropDownList ID="ddl_cat" runat="server" AutoPostBack="True" OnSelectedIndexChanged="ddl_cat_SelectedIndexChanged" />
    <asp:DropDownList ID="ddl_archives" runat="server" AutoPostBack="True" OnSelectedIndexChanged="ddl_archives_SelectedIndexChanged" />
    <asp:Button ID="lb1" runat="server" Text="按排序" OnClick="lb1_Click" />
    <asp:Button ID="lb2" runat="server" Text="按票数" OnClick="lb2_Click" />
    <a href="AddStaff.aspx">添加候选人</a>
    <asp:DataList ID="dl_lists" runat="server">
        <ItemTemplate>
            <a class="name" href='AddStaff.aspx?id=<%# Eval("id") %>'><%# Eval("username") %></a> <%# Eval("dept") %> 排序 <%# Eval("orderid") %> 票数 <span class="polling"><%# Eval("polling") %></span>
        </ItemTemplate>
    </asp:DataList>
</form>
</body></html>
