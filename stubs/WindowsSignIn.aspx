<%@ Page Language="C#" AutoEventWireup="false" Inherits="WindowsSignIn" %>
<%-- Stand-in sign-in behind the Windows identity: see WindowsSignIn.aspx.cs --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Sign in</title></head>
<body><form id="form1" runat="server"></form></body>
</html>
