<%@ Page Language="C#" AutoEventWireup="true" EnableSessionState="false" Inherits="TA_UI_Database_Configuration" %>
<%-- No session: saving rewrites web.config, which restarts the application while the request still runs --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Database Configuration</title></head>
<body>
<form id="form1" runat="server">
    <img id="IMG2" runat="server" alt="" />
    <h2>Database Configuration</h2>
    <table>
        <tr><td>Server Name</td><td><asp:TextBox ID="txtServerName" runat="server" /></td></tr>
        <tr><td>Database Name</td><td><asp:TextBox ID="txtDatabaseName" runat="server" /></td></tr>
        <tr><td>Database User Name</td><td><asp:TextBox ID="txtDBUserName" runat="server" /></td></tr>
        <tr><td>Database Password</td><td><asp:TextBox ID="txtDBPassword" runat="server" TextMode="Password" /></td></tr>
        <tr><td>Super Admin User Name</td><td><asp:TextBox ID="txtTCUserName" runat="server" /></td></tr>
        <tr><td>Super Admin Password</td><td><asp:TextBox ID="txtTCPassword" runat="server" TextMode="Password" /></td></tr>
    </table>
    <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
    <asp:Button ID="btnBack" runat="server" Text="Back" OnClick="btnBack_Click" />
</form>
</body>
</html>
