<%@ Page Language="C#" EnableViewState="false" Inherits="Welririx.CDR.Building.BldgComplianceInfoReInspection" %>
<html>
<body>
<form id="form1" runat="server">
<wr:NavigationBar ID="nbComplianceReInspection" runat="server">
	<wr:Button ID="btnOk" runat="server" Text="OK" Method="OnReInspectionOkay" />
	<wr:Button ID="btnCancel" runat="server" Text="Cancel" Method="OnCancelClick" />
</wr:NavigationBar>
<wr:GroupBox ID="gbCompliance" runat="server" Text="Compliance">
	<wr:EditBox ID="EBViolationStatus" runat="server" Label="Violation Status" Bind="InspectionCodeViolation.ViolationStatus.Code" />
	<wr:EditBox ID="EBStatusDateTime" runat="server" Label="Status Date" Bind="InspectionCodeViolation.StatusDateTime" />
</wr:GroupBox>
<wr:GroupBox ID="gbReInspection" runat="server" Text="Re-Inspection">
	<wr:EditBox ID="ebScheduledDateTime" runat="server" Label="Scheduled" Bind="ReInspection.ScheduledDateTime" />
	<wr:EditBox ID="ebAssignedTo" runat="server" Label="Inspector" Bind="ReInspection.AssignedTo.EmployeeID" />
</wr:GroupBox>
</form>
</body>
</html>
