<%@ Control Language="C#" Inherits="Welririx.CDR.Building.BldgInspectionScheduleSearchParcel" %>
<wr:NavigationBar ID="nbSearchBldgAppl" runat="server">
	<wr:Button ID="button1" runat="server" Text="Schedule Inspections" Method="OnScheduleInspection" />
</wr:NavigationBar>
<wr:GroupBox ID="gbAPSearchCriteria" runat="server" Text="Application">
	<wr:EditBox ID="ebApNumber" runat="server" Label="A/P #" Bind="Inspection.BuildingApplication.ApplicationNumber" PopupMethod="BldgApplicationsPopup" />
	<wr:EditBox ID="ebApplType" runat="server" Label="Application Type" Bind="Inspection.BuildingApplication.ApplicationType.ApplicationType" />
	<wr:EditBox ID="ebPriority" runat="server" Label="Priority" Bind="Inspection.BuildingApplication.Priority" />
	<wr:EditBox ID="ebParcel" runat="server" Label="Parcel" Bind="Inspection.BuildingApplication.Parcel.ParcelNumber" />
</wr:GroupBox>
<wr:GroupBox ID="gbInspSearchCriteria" runat="server" Text="Inspection">
	<wr:EditBox ID="ebInspType" runat="server" Label="Inspection Type" Bind="Inspection.InspectionType.Code" />
	<wr:EditBox ID="ebAssignedTo" runat="server" Label="Inspector" Bind="Inspection.AssignedTo.EmployeeID" />
	<wr:SearchRange ID="srScheduleDate" runat="server" Label="Scheduled" Bind="Inspection.ScheduledDateTime" />
	<wr:EditBox ID="ebInspResult" runat="server" Label="Result" Bind="Inspection.InspectionResult.Code" />
	<wr:CheckBox ID="cbUnscheduledOnly" runat="server" Text="Unscheduled only" />
	<wr:CheckBox ID="cbUnassignedOnly" runat="server" Text="Unassigned only" />
</wr:GroupBox>
<wr:SearchGridLayout ID="RG" runat="server" />
<wr:Grid ID="gBldgInspections" runat="server" KeyColumn="APBLDGINSPKEY" MultiSelect="true">
	<wr:GridColumn ID="gcInspectionKey" runat="server" Header="Inspection #" Bind="Inspection.InspectionKey" Zoom="Welririx.CDR.Building.BldgInspectionViewerApplet" ZoomColumn="APBLDGINSPKEY" />
	<wr:GridColumn ID="gcInspType" runat="server" Header="Inspection Type" Bind="Inspection.InspectionType.Code" />
	<wr:GridColumn ID="gcApNumber" runat="server" Header="A/P #" Bind="Inspection.BuildingApplication.ApplicationNumber" />
	<wr:GridColumn ID="gcAppType" runat="server" Header="Application Type" Bind="Inspection.BuildingApplication.ApplicationType.ApplicationType" />
	<wr:GridColumn ID="gcApplStatus" runat="server" Header="Status" Bind="Inspection.BuildingApplication.BuildingApplicationStatus.Code" />
	<wr:GridColumn ID="gcLocation" runat="server" Header="Location" Bind="Inspection.Location" />
	<wr:GridColumn ID="gcScheduled" runat="server" Header="Scheduled" Bind="Inspection.ScheduledDateTime" />
	<wr:GridColumn ID="gcAssignedTo" runat="server" Header="Inspector" Bind="Inspection.AssignedTo.EmployeeID" />
</wr:Grid>
