<%@ Page Language="C#" AutoEventWireup="true" Inherits="Zennemex.Admin.Upload2" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><meta charset="utf-8" /><title>裁剪照片</title></head>
<body>
<form id="cropForm" runat="server">
    <img id="photo" src='<%= Session["orginFile"] %>' alt="" /><br />
    左上 x1 <input type="text" name="x1" value="0" /> y1 <input type="text" name="y1" value="0" />
    右下 x2 <input type="text" name="x2" value="90" /> y2 <input type="text" name="y2" value="120" />
    <asp:Button ID="Button1" runat="server" Text="裁剪" OnClick="Button1_Click" />
    <asp:Label ID="imgsmall" runat="server" Text="image_small" Visible="False" />
    <asp:Label ID="imgbig" runat="server" Text="image_big" Visible="False" />
</form>
</body></html>
