<%@ Page Language="C#" AutoEventWireup="true" Inherits="Landing" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Home</title>
    <script type="text/javascript">
        // Texts for the date and time checks of the page's inputs
        var alertTexts = {};
        function MaxLengthh(maxLength) { alertTexts.maxLength = maxLength; }
        function SetAlertMessages(enterDate, enterToDate) { alertTexts.enterDate = enterDate; alertTexts.enterToDate = enterToDate; }
        function SetAlertCheckDate() { alertTexts.checkDate = Array.prototype.slice.call(arguments); }
    </script>
</head>
<body>
<form id="form1" runat="server">
    <asp:Label ID="lblDemo" runat="server" />
    <input type="hidden" id="Hidden1" runat="server" />
</form>
</body>
</html>
