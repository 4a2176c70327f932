<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wr:Grid ID="gInspLog" runat="server" Bind="Inspection.Log" KeyColumn="LOGKEY">
	<wr:GridColumn ID="gcLogDateTime" runat="server" Header="Date" Bind="InspectionLog.LogDateTime" />
	<wr:GridColumn ID="gcLoggedBy" runat="server" Header="By" Bind="InspectionLog.LoggedBy.EmployeeID" />
	<wr:GridColumn ID="gcDescription" runat="server" Header="Entry" Bind="InspectionLog.Description" />
</wr:Grid>
