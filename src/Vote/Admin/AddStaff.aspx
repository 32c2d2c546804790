<%@ Page Language="C#" AutoEventWireup="true" Inherits="Vote.Admin.Addstaff" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>候选人</title></head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>分类</td><td><asp:DropDownList ID="ddl_cat" runat="server" AutoPostBack="True" OnSelectedIndexChanged="ddl_cat_SelectedIndexChanged" /></td></tr>
<tr><td>投票主题</td><td><asp:DropDownList ID="ddl_archives" runat="server" /></td></tr>
<tr><td>姓名</td><td><asp:TextBox ID="username" runat="server" /><asp:RequiredFieldValidator ID="RequiredEnName" runat="server" ControlToValidate="username" ErrorMessage="请输入姓名" /></td></tr>
<tr><td>员工号</td><td><asp:TextBox ID="staffcode" runat="server" /><asp:RequiredFieldValidator ID="RequiredCnName" runat="server" ControlToValidate="staffcode" ErrorMessage="请输入员工号" /></td></tr>
<tr><td>部门</td><td><asp:TextBox ID="dept" runat="server" /></td></tr>
<tr><td>排序</td><td><asp:TextBox ID="orderid" runat="server" Text="0" /></td></tr>
<tr><td>小照片</td><td><asp:TextBox ID="image_small" runat="server" /><asp:RequiredFieldValidator ID="RequiredImage" runat="server" ControlToValidate="image_small" ErrorMessage="请上传照片" />
    <a href="#" onclick="window.open('upload.aspx','upload','width=800,height=600');return false;">上传照片</a></td></tr>
<tr><td>大照片</td><td><asp:TextBox ID="image_big" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="image_big" ErrorMessage="请上传照片" /></td></tr>
<tr><td>简介</td><td><asp:TextBox ID="intro" runat="server" TextMode="MultiLine" /><asp:RequiredFieldValidator ID="RequiredIntro" runat="server" ControlToValidate="intro" ErrorMessage="请输入简介" /></td></tr>
</table>
<asp:Button ID="createBTN" runat="server" Text="添加" OnClick="createBTN_Click" />
<asp:Button ID="updateBTN" runat="server" Text="更新" OnClick="updateBTN_Click" />
<asp:Button ID="cancelBTN" runat="server" Text="删除" OnClick="cancelBTN_Click" CausesValidation="False" />
<a href="staff_list.aspx">返回候选人列表</a>
</form>
</body></html>
