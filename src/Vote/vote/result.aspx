<%@ Page Language="C#" AutoEventWireup="true" Inherits="Vote.Result" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>投票结果</title></head>
<body>
<form id="Form1" runat="server">
    <asp:DataList ID="dl_lists" runat="server">
        <HeaderTemplate><table><tr><th>候选人</th><th>部门</th><th>票数</th></tr></HeaderTemplate>
        <ItemTemplate><tr class="result"><td class="name"><%# Eval("username") %></td><td><%# Eval("dept") %></td><td class="polling"><%# Eval("polling") %></td></tr></ItemTemplate>
        <FooterTemplate></table></FooterTemplate>
    </asp:DataList>
</form>
</body>
</html>
