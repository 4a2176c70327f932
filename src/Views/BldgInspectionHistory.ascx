<%@ Control Language="C#" Inherits="BuildingApplicationInspectionApplet.BldgInspectionHistory" %>
<wr:Label ID="recordResultsLink" runat="server"><wr:Button ID="btnRecordResults" runat="server" Text="Record Results" Method="OnRecordResult" /></wr:Label>
<wr:Grid ID="historyGrid" runat="server" Bind="Inspection.BuildingApplication.Inspections" KeyColumn="APBLDGINSPKEY" MultiSelect="true">
	<wr:GridColumn ID="gcKey" runat="server" Header="Inspection #" Bind="Inspection.InspectionKey" />
	<wr:GridColumn ID="gcType" runat="server" Header="Type" Bind="Inspection.InspectionType.Code" />
	<wr:GridColumn ID="gcTypeNo" runat="server" Header="Type #" Bind="Inspection.InspectionTypeNumber" />
	<wr:GridColumn ID="gcPartial" runat="server" Header="Partial" Bind="Inspection.IsPartial" />
	<wr:GridColumn ID="gcResult" runat="server" Header="Result" Bind="Inspection.InspectionResult.Code" />
	<wr:GridColumn ID="gcResultDate" runat="server" Header="Result Date" Bind="Inspection.ResultDateTime" />
	<wr:GridColumn ID="gcResultBy" runat="server" Header="Result By" Bind="Inspection.ResultBy.EmployeeID" />
	<wr:GridColumn ID="gdAssignedTo" runat="server" Header="Assigned To" Bind="Inspection.AssignedTo.EmployeeID" />
	<wr:GridColumn ID="gcCallDateTime" runat="server" Header="Called" Bind="Inspection.CallDateTime" />
	<wr:GridColumn ID="gcCallBy" runat="server" Header="Called By" Bind="Inspection.CallBy.EmployeeID" />
	<wr:GridColumn ID="gcScheduleDate" runat="server" Header="Scheduled" Bind="Inspection.ScheduledDateTime" />
	<wr:GridColumn ID="gcScheduledBy" runat="server" Header="Scheduled By" Bind="Inspection.ScheduledBy.EmployeeID" />
	<wr:GridColumn ID="gcTimePreference" runat="server" Header="Time Preference" Bind="Inspection.TimePreference" />
	<wr:GridColumn ID="gcInspectedBy" runat="server" Header="Inspected By" Bind="Inspection.InspectedBy.EmployeeID" />
	<wr:GridColumn ID="gcStartDateTime" runat="server" Header="Started" Bind="Inspection.StartDateTime" />
	<wr:GridColumn ID="gcCompletedDateTime" runat="server" Header="Completed" Bind="Inspection.CompletedDateTime" />
	<wr:GridColumn ID="gcLocation" runat="server" Header="Location" Bind="Inspection.Location" />
	<wr:GridColumn ID="gcComments" runat="server" Header="Comments" Bind="Inspection.Comments" />
</wr:Grid>
