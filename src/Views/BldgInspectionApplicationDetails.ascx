<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wr:NavigationBar ID="nbApplicationDetails" runat="server">
	<wr:Button ID="btnAddDetail" runat="server" Text="Add" Method="OnAddDetail" />
	<wr:Button ID="btnEditDetail" runat="server" Text="Edit" Method="OnEditDetail" />
</wr:NavigationBar>
<wr:Grid ID="gridApplicationDetails" runat="server" Bind="Inspection.BuildingApplication.ApplicationDetails" KeyColumn="APBLDGDTLKEY" AllowDelete="true">
	<wr:GridColumn ID="gcKey" runat="server" Header="" Bind="ApplicationDetail.ApplicationDetailKey" HideAlways="true" />
	<wr:GridColumn ID="gcDescription" runat="server" Header="Application Detail" Bind="ApplicationDetail.ApplicationDetailType.Description" />
</wr:Grid>
