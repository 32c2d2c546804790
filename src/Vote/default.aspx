<%@ Page Language="C#" AutoEventWireup="true" Inherits="Vote.Default" %>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>投票系统</title></head>
<body><form id="form1" runat="server"></form></body></html>
