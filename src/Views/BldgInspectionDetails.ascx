<%@ Control Language="C#" Inherits="Welririx.CDR.Building.BldgInspectionDetailsViewer" %>
<wr:NavigationBar ID="nbInspectionDetails" runat="server">
	<wr:Button ID="btnAddInspectionDetail" runat="server" Text="Add" Method="OnAddInspectionDetail" />
</wr:NavigationBar>
<wr:Grid ID="gridInspectionDetails" runat="server" Bind="Inspection.InspectionDetails" KeyColumn="APBLDGINSPDTLKEY" AllowDelete="true">
	<wr:GridColumn ID="gcKey" runat="server" Header="Detail #" Bind="InspectionDetail.InspectionDetailKey" Zoom="Welririx.CDR.Building.BldgInspectionDetailLogApplet" />
	<wr:GridColumn ID="gridColumn1" runat="server" Header="Inspection Detail" Bind="InspectionDetail.InspectionDetailType.Description" />
</wr:Grid>
