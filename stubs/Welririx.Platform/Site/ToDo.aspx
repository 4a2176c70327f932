<%-- Stand-in for the Welririx platform (not the real product): to-do list host page. --%>
<%@ Page Language="C#" Inherits="Welririx.UI.Web.Site.ToDoPage" %>
<%@ Register TagPrefix="wr" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<!DOCTYPE html>
<html>
<head><title>To-do list</title></head>
<body>
<form id="form1" runat="server">
<wr:Grid ID="gBldgInspections" runat="server" />
<asp:Literal ID="litCommands" runat="server" />
</form>
</body>
</html>
