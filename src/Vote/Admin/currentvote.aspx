<%@ Page Language="C#" AutoEventWireup="true" Inherits="Vote.Admin.Votelist" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>当前投票</title></head>
<body>
<form id="form1" runat="server">
    <asp:DropDownList ID="DropDownList1" runat="server" DataSourceID="SqlDataSource2" DataTextField="name" DataValueField="id" AutoPostBack="True" />
    <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" DataKeyNames="id" AutoGenerateColumns="False"
        OnRowDataBound="GridView1_RowDataBound" OnRowCommand="GridView1_RowCommand">
        <Columns>
            <asp:BoundField DataField="votename" HeaderText="投票主题" />
            <asp:TemplateField HeaderText="当前">
                <ItemTemplate>
                    <asp:ImageButton ID="ImageButton1" runat="server" CommandName="setcurrent" CommandArgument='<%# Eval("id") %>' AlternateText="设为当前" />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:con %>"
        SelectCommand="select * from vote_subject where catid=@catid order by id desc">
        <SelectParameters>
            <asp:ControlParameter Name="catid" ControlID="DropDownList1" PropertyName="SelectedValue" />
        </SelectParameters>
    </asp:SqlDataSource>
    <asp:SqlDataSource ID="SqlDataSource2" runat="server" ConnectionString="<%$ ConnectionStrings:con %>"
        SelectCommand="select id, name from vote_category order by orderid asc" />
</form>
</body></html>
