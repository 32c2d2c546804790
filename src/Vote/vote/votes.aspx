<%@ Page Language="C#" AutoEventWireup="true" Inherits="Vote.Votes" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>投票</title></head>
<body>
<form id="Form1" runat="server">
    <div class="status"><asp:Label ID="status" runat="server" /></div>
    <asp:DataList ID="dl_staff" runat="server" RepeatColumns="4" RepeatDirection="Horizontal">
        <ItemTemplate>
            <div class="candidate">
                <a href='userinfo.aspx?id=<%# Eval("id") %>&amp;poid=<%# Eval("sid") %>'><img src='<%# Eval("image_small") %>' alt="" width="90" height="120" /></a><br />
                <a class="name" href='userinfo.aspx?id=<%# Eval("id") %>&amp;poid=<%# Eval("sid") %>'><%# Eval("username") %></a>
                <span class="dept"><%# Eval("dept") %></span>
            </div>
        </ItemTemplate>
    </asp:DataList>
    <p><a href='result.aspx?sid=<%= Request.QueryString["sid"] %>'>查看投票结果</a></p>
    <div class="copyright"><asp:Label ID="copyright" runat="server" /></div>
</form>
</body>
</html>
