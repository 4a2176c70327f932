<%@ Control Language="C#" Inherits="Welririx.CDR.Building.BldgInspectionPopup" %>
<wr:GroupBox ID="gbSearchCriteria" runat="server" Text="Search Criteria">
	<wr:SearchRange ID="srInspNo" runat="server" Label="Inspection #" Bind="Inspection.InspectionKey" />
	<wr:EditBox ID="ebInspType" runat="server" Label="Inspection Type" Bind="Inspection.InspectionType.Code" />
	<wr:EditBox ID="ebApplicationNumber" runat="server" Label="A/P #" Bind="Inspection.BuildingApplication.ApplicationNumber" />
	<wr:UserControlContainer ID="uccAddress" runat="server" />
</wr:GroupBox>
<wr:SearchGridLayout ID="RG" runat="server" />
<wr:Grid ID="gdSearch" runat="server" KeyColumn="APBLDGINSPKEY">
	<wr:GridColumn ID="gridColumn1" runat="server" Header="Inspection #" Bind="Inspection.InspectionKey" />
	<wr:GridColumn ID="gridColumn2" runat="server" Header="Inspection Type" Bind="Inspection.InspectionType.Code" />
	<wr:GridColumn ID="gridColumn3" runat="server" Header="A/P #" Bind="Inspection.BuildingApplication.ApplicationNumber" />
	<wr:GridColumn ID="gridColumn4" runat="server" Header="Scheduled" Bind="Inspection.ScheduledDateTime" />
	<wr:GridColumn ID="gridColumn5" runat="server" Header="Inspector" Bind="Inspection.AssignedTo.EmployeeID" />
	<wr:GridColumn ID="gridColumn6" runat="server" Header="Location" Bind="Inspection.Location" />
	<wr:GridColumn ID="gridColumn10" runat="server" Header="Result" Bind="Inspection.InspectionResult.Code" />
	<wr:GridColumn ID="gcApplKey" runat="server" Header="" Bind="Inspection.BuildingApplication.BuildingApplicationKey" HideAlways="true" />
</wr:Grid>
