<%@ Page Language="C#" EnableViewState="false" Inherits="Welririx.UI.Web.Controls.Page" Applet="Welririx.CDR.Building.BldgInspectionCheckToDoListApplet" %>
<html>
<body>
<form id="form1" runat="server">
<wr:NavigationBar ID="nbToDoList" runat="server">
	<wr:Button ID="btnReload" runat="server" Text="Reload" Method="ReloadInspection" />
	<wr:Button ID="btnRecordResults" runat="server" Text="Record Results" Method="OnRecordResult" CommandArgument="gBldgInspections" />
</wr:NavigationBar>
<wr:EditBox ID="ebInspector" runat="server" Label="Inspector" Bind="Inspection.AssignedTo.EmployeeID" PopupMethod="InspectorPopupSearch" />
<wr:Grid ID="gBldgInspections" runat="server" KeyColumn="APBLDGINSPKEY" SortColumn="SCHEDDTTM">
	<wr:GridColumn ID="APBLDGINSPKEY" runat="server" Header="Inspection #" Bind="Inspection.InspectionKey" Zoom="Welririx.CDR.Building.BldgInspectionViewerApplet" ZoomColumn="APBLDGINSPKEY" />
	<wr:GridColumn ID="ADDRKEY" runat="server" Header="Address" Bind="Inspection.BuildingApplication.Address" SourceMoniker="Welririx.Property.AddressColumnsApplet" SourceMode="Compact" />
	<wr:GridColumn ID="LOC" runat="server" Header="Location" Bind="Inspection.Location" />
	<wr:GridColumn ID="INSPTYPE" runat="server" Header="Inspection Type" Bind="Inspection.InspectionType.Code" />
	<wr:GridColumn ID="TYPENO" runat="server" Header="Inspection Type #" Bind="Inspection.InspectionTypeNumber" />
	<wr:GridColumn ID="SCHEDDTTM" runat="server" Header="Scheduled On" Bind="Inspection.ScheduledDateTime" />
	<wr:GridColumn ID="APNO" runat="server" Header="A/P #" Bind="Inspection.BuildingApplication.ApplicationNumber" Zoom="Welririx.CDR.Building.BldgApplicationViewerApplet" ZoomColumn="APBLDGKEY" />
	<wr:GridColumn ID="APTYPE" runat="server" Header="Application Type" Bind="Inspection.BuildingApplication.ApplicationType.ApplicationType" />
	<wr:GridColumn ID="APBLDGKEY" runat="server" Header="" Bind="Inspection.BuildingApplication.BuildingApplicationKey" HideAlways="true" />
</wr:Grid>
</form>
</body>
</html>
