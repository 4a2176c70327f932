<%@ Page Language="C#" EnableViewState="false" Inherits="Welririx.CDR.Building.BldgInspectionDetailLog" %>
<html>
<body>
<form id="form1" runat="server">
<wr:NavigationBar ID="nbDetail" runat="server">
	<wr:Button ID="button1" runat="server" Text="Close" Method="CloseView" />
</wr:NavigationBar>
<wr:GroupBox ID="GroupBox1" runat="server" Text="Inspection Detail">
	<wr:EditBox ID="ebDescription" runat="server" Label="Description" Bind="Detail.InspectionDetailType.Description" ReadOnly="true" />
</wr:GroupBox>
<wr:Grid ID="gDetailsLog" runat="server" Bind="DetailLog" KeyColumn="LOGKEY">
	<wr:GridColumn ID="gridColumn1" runat="server" Header="Date" Bind="InspectionDetailLog.LogDateTime" />
	<wr:GridColumn ID="gridColumn2" runat="server" Header="By" Bind="InspectionDetailLog.LoggedBy.EmployeeID" />
	<wr:GridColumn ID="gridColumn3" runat="server" Header="Entry" Bind="InspectionDetailLog.Description" />
</wr:Grid>
</form>
</body>
</html>
