<%@ Page Language="C#" AutoEventWireup="true" Inherits="Help_Help" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Help</title></head>
<body>
<form id="form1" runat="server">
    <asp:SiteMapPath ID="site" runat="server" />
    <h2><asp:Label ID="lbl_Header" runat="server" Text="Help" /></h2>
    <p>Contact your administrator for help with the application.</p>
</form>
</body>
</html>
