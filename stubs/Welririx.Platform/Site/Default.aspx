<%-- Stand-in for the Welririx platform (not the real product): home page launching the module's top-level applets. --%>
<%@ Page Language="C#" Inherits="Welririx.UI.Web.Site.HomePage" %>
<!DOCTYPE html>
<html>
<head><title>Building inspections</title></head>
<body>
<form id="form1" runat="server">
<h1>Building inspections</h1>
<ul>
  <li><a id="lnkScheduleSearch" href="Default.aspx?launch=Welririx.CDR.Building.BldgInspectionScheduleSearchApplet">Schedule search</a></li>
  <li><a id="lnkCalendar" href="Calendar.aspx">Inspection calendar</a></li>
  <li><a id="lnkToDo" href="ToDo.aspx">Inspector to-do list</a></li>
  <li><a id="lnkCreate" href="Building/CreateBldgInspection.aspx">Create inspection</a></li>
</ul>
</form>
<form id="viewer" method="get" action="Default.aspx">
  <input type="hidden" name="launch" value="Welririx.CDR.Building.BldgInspectionViewerApplet" />
  Inspection viewer, inspection key: <input type="text" name="key" size="6" /> <input type="submit" value="Open" />
</form>
<form id="record" method="get" action="Default.aspx">
  <input type="hidden" name="launch" value="Welririx.CDR.Building.BldgInspectionRecordResultApplet" />
  Record result, inspection key: <input type="text" name="key" size="6" /> <input type="submit" value="Open" />
</form>
</body>
</html>
