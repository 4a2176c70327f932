<%-- Stand-in for the Welririx platform (not the real product): page shown for an applet of another product. --%>
<%@ Page Language="C#" Inherits="Welririx.UI.Web.Site.PlaceholderPage" %>
<%@ Register TagPrefix="wr" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<!DOCTYPE html>
<html>
<head><title>Other product</title></head>
<body>
<form id="form1" runat="server">
<p>This applet belongs to another product of the platform and is not part of this module.</p>
<asp:Literal ID="litApplet" runat="server" />
<wr:Button ID="btnClose" runat="server" Text="Close" Method="OnClose" />
</form>
</body>
</html>
