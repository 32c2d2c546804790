<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book.Admin.Editroles" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>角色管理</title></head>
<body>
<form id="form1" runat="server">
    <asp:GridView ID="RoleList" runat="server" DataKeyNames="id" AutoGenerateColumns="False"
        OnRowEditing="RoleList_EditCommand" OnRowDataBound="RoleList_RowDataBound" OnRowUpdating="RoleList_RowUpdating"
        OnRowDeleting="RoleList_RowDeleting" OnRowCancelingEdit="RoleList_RowCancelingEdit">
        <Columns>
            <asp:BoundField DataField="id" HeaderText="编号" ReadOnly="True" />
            <asp:BoundField DataField="rolename" HeaderText="角色名称" />
            <asp:BoundField DataField="issystem" HeaderText="系统角色" ReadOnly="True" />
            <asp:CommandField ShowEditButton="True" EditText="编辑" UpdateText="更新" CancelText="取消" />
            <asp:CommandField ShowDeleteButton="True" DeleteText="删除" />
        </Columns>
    </asp:GridView>
    <asp:Panel ID="pnlAddRole" runat="server">
        <asp:TextBox ID="txtNewRole" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtNewRole" ErrorMessage="请输入角色名称" />
        <asp:Button ID="btnAdd" runat="server" Text="添加角色" OnClick="btnAdd_Click" />
    </asp:Panel>
</form>
</body></html>
