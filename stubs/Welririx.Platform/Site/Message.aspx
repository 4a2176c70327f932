<%-- Stand-in for the Welririx platform (not the real product): message and error display. --%>
<%@ Page Language="C#" Inherits="Welririx.UI.Web.Site.MessagePage" %>
<!DOCTYPE html>
<html>
<head><title>Message</title></head>
<body>
<form id="form1" runat="server">
<p><a href="Default.aspx">Back to the home page</a></p>
</form>
</body>
</html>
