<%-- Stand-in for the Welririx platform (not the real product): calendar host page (month summary, week detail, open, move). --%>
<%@ Page Language="C#" Inherits="Welririx.UI.Web.Site.CalendarPage" %>
<!DOCTYPE html>
<html>
<head><title>Inspection calendar</title></head>
<body>
<form id="form1" runat="server">
<asp:Literal ID="litCalendar" runat="server" />
</form>
</body>
</html>
