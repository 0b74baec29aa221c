<%@ Page Language="C#" AutoEventWireup="true" Inherits="GetWindows_Login" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Sign in</title></head>
<body><form id="form1" runat="server"></form></body>
</html>
