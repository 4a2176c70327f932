<%-- Stand-in for the Welririx platform (not the real product): search host page (criteria and result user control of a search applet). --%>
<%@ Page Language="C#" Inherits="Welririx.UI.Web.Site.SearchPage" %>
<%@ Register TagPrefix="wr" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<!DOCTYPE html>
<html>
<head><title>Search</title></head>
<body>
<form id="form1" runat="server">
<wr:UserControlContainer ID="uccSearch" runat="server" />
<wr:NavigationBar ID="nbSearch" runat="server">
  <wr:Button ID="btnSearch" runat="server" Text="Search" Method="PerformSearch" />
  <wr:Button ID="btnSelect" runat="server" Text="Select" Method="OnSearchSelect" />
  <wr:Button ID="btnClose" runat="server" Text="Close" Method="OnSearchClose" />
</wr:NavigationBar>
</form>
</body>
</html>
