<%@ Page Language="C#" EnableViewState="false" Inherits="Welririx.CDR.Building.BldgInspectionDetailsPopup" %>
<html>
<body>
<form id="form1" runat="server">
<wr:NavigationBar ID="PageNavBar" runat="server">
	<wr:Button ID="NavBarSelectButton" runat="server" Text="Select" Method="OnGridSelected" />
	<wr:Button ID="button1" runat="server" Text="Cancel" Method="CloseModalView" />
</wr:NavigationBar>
<wr:Grid ID="InspectionDetailTypeGrid" runat="server" KeyColumn="APBLDGINSPDTLTYPEKEY" SelectMethod="OnRowSelected">
	<wr:GridColumn ID="gridColumn1" runat="server" Header="Key" Bind="InspectionDetailType.InspectionDetailTypeKey" HideAlways="true" />
	<wr:GridColumn ID="gridColumn2" runat="server" Header="Description" Bind="InspectionDetailType.Description" />
	<wr:GridColumn ID="gridColumn3" runat="server" Header="Add-On Condition" Bind="InspectionDetailType.AddOnConditionFormula.HandlerDisplayName" />
	<wr:GridColumn ID="gridColumn4" runat="server" Header="Order" Bind="InspectionDetailType.DisplayOrder" />
	<wr:GridColumn ID="gridColumn5" runat="server" Header="Page" Bind="InspectionDetailType.PagePath" HideAlways="true" />
	<wr:GridColumn ID="intName" runat="server" Header="Class" Bind="InspectionDetailType.ClassName" HideAlways="true" />
	<wr:GridColumn ID="gridColumn6" runat="server" Header="Access" Bind="InspectionDetailType.AccessItem" HideAlways="true" />
</wr:Grid>
</form>
</body>
</html>
