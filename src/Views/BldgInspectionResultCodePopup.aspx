<%@ Page Language="C#" EnableViewState="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<html>
<body>
<form id="form1" runat="server">
<wr:NavigationBar ID="nbResultCodePopup" runat="server">
	<wr:Button ID="btnSearch" runat="server" Text="Search" Method="OnInspectionResultSearch" />
	<wr:Button ID="btnClear" runat="server" Text="Clear" Method="OnClearSearchCriteria" />
	<wr:Button ID="btnSelect" runat="server" Text="Select" Method="OnInspectionResultSelect" />
	<wr:Button ID="btnClose" runat="server" Text="Close" Method="OnInspectionResultClose" />
</wr:NavigationBar>
<wr:GroupBox ID="gbSearchCriteria" runat="server" Text="Search Criteria">
	<wr:EditBox ID="ebResultCode" runat="server" Label="Result Code" Bind="InspectionResult.Code" />
	<wr:EditBox ID="ebCodeDesc" runat="server" Label="Description" Bind="InspectionResult.Description" />
	<wr:CheckBox ID="ckEffectiveOnly" runat="server" Text="Effective only" Checked="true" />
</wr:GroupBox>
<wr:Grid ID="gInspResult" runat="server" Bind="InspectionResults" KeyColumn="CODE" AllowDelete="true">
	<wr:GridColumn ID="gcCode" runat="server" Header="Code" Bind="InspectionResult.Code" />
	<wr:GridColumn ID="gcDescription" runat="server" Header="Description" Bind="InspectionResult.Description" />
</wr:Grid>
</form>
</body>
</html>
