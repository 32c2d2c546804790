<%@ Page Language="C#" AutoEventWireup="true" Inherits="Zennemex.Admin.Upload" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>上传照片</title></head>
<body>
<form id="form1" runat="server">
    <asp:FileUpload ID="fudPhoto" runat="server" />
    <asp:Button ID="btnUpload" runat="server" Text="上传" OnClick="btnUpload_Click" />
</form>
</body></html>
