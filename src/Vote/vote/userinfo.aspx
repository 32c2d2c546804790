<%@ Page Language="C#" AutoEventWireup="true" Inherits="Vote.Userinfo" %>
<%@ Register TagPrefix="cc1" Namespace="SiteUtils" Assembly="Vote" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>候选人</title></head>
<body>
<form id="Form1" runat="server">
    <asp:FormView ID="fv_detail" runat="server">
        <ItemTemplate>
            <img src='<%# Eval("image_big") %>' alt="" />
            <h2 class="candidate"><%# Eval("username") %></h2>
            <p>员工号：<%# Eval("staffcode") %> 部门：<%# Eval("dept") %> 票数：<%# Eval("polling") %></p>
            <div class="intro"><%# Eval("intro") %></div>
        </ItemTemplate>
    </asp:FormView>
    <asp:Label ID="lblcommset" runat="server" Visible="False" />
    <asp:Panel ID="pnlcomm" runat="server">
        <h3>评论（<asp:Label ID="lblcount" runat="server" />条）</h3>
        <asp:DataList ID="dl_commlist" runat="server">
            <ItemTemplate>
                <div class="comment"><span class="nickname"><%# Eval("nickname") %></span>（<%# Eval("ipaddress") %> <%# Eval("createdate") %>）：<span class="contents"><%# Eval("contents") %></span></div>
            </ItemTemplate>
        </asp:DataList>
        <cc1:CollectionPager ID="cp" runat="server" PageSize="5" />
        <p>昵称：<asp:TextBox ID="nickname" runat="server" /></p>
        <p><asp:TextBox ID="contents" runat="server" TextMode="MultiLine" /></p>
        <asp:Button ID="Button1" runat="server" Text="发表评论" OnClick="Button1_Click" />
    </asp:Panel>
    <a href='votes.aspx?sid=<%= Request.QueryString["poid"] %>'>返回投票</a>
</form>
</body>
</html>
