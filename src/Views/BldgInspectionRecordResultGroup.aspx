<%@ Page Language="C#" EnableViewState="false" Inherits="Welririx.CDR.Building.BldgInspectionRecordResultGroup" %>
<html>
<body>
<form id="form1" runat="server">
<wr:NavigationBar ID="nbInspectionResults" runat="server">
	<wr:Button ID="btnSave" runat="server" Text="Save" Method="OnSave" />
	<wr:Button ID="btnClose" runat="server" Text="Close" Method="OnClose" />
</wr:NavigationBar>
<wr:GroupBox ID="gbMain" runat="server" Text="Result">
	<wr:EditBox ID="ebInspResult" runat="server" Label="Result" Bind="Inspection.InspectionResult.Code" PopupMethod="OnResultCodePopup" />
	<wr:EditBox ID="ebInspBy" runat="server" Label="Inspected By" Bind="Inspection.InspectedBy.EmployeeID" />
	<wr:EditBox ID="ebInspStartedDate" runat="server" Label="Started" Bind="Inspection.StartDateTime" />
	<wr:EditBox ID="ebInspComplDate" runat="server" Label="Completed" Bind="Inspection.CompletedDateTime" />
	<wr:EditBox ID="ebInspResultDate" runat="server" Label="Result Date" Bind="Inspection.ResultDateTime" />
	<wr:EditBox ID="ebInspHrs" runat="server" Label="Hours" Bind="Inspection.InspectionHours" />
	<wr:EditBox ID="ebInspOdometerStart" runat="server" Label="Odometer Start" Bind="Inspection.OdometerStart" />
	<wr:EditBox ID="ebInspOdometerStop" runat="server" Label="Odometer Stop" Bind="Inspection.OdometerStop" />
	<wr:EditBox ID="ebSameTripInspNo" runat="server" Label="Same Trip Inspection #" Bind="Inspection.SameTripInspection" />
</wr:GroupBox>
<wr:UserControlContainer ID="uccSwap" runat="server" />
</form>
</body>
</html>
