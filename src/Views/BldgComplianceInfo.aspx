<%@ Page Language="C#" EnableViewState="false" Inherits="Welririx.CDR.Building.BldgComplianceInfo" %>
<html>
<body>
<form id="form1" runat="server">
<wr:NavigationBar ID="NBBldgComplianceInfo" runat="server">
	<wr:Button ID="btnOk" runat="server" Text="OK" Method="OnComplyOkay" />
	<wr:Button ID="btnCancel" runat="server" Text="Cancel" Method="OnCancelClick" />
</wr:NavigationBar>
<wr:TextTemplate ID="ttComplianceInfo" runat="server" Text="The result complies: enter the status for the open code violations." />
<wr:EditBox ID="EBViolationStatus" runat="server" Label="Violation Status" Bind="InspectionCodeViolation.ViolationStatus.Code" />
<wr:EditBox ID="EBStatusDateTime" runat="server" Label="Status Date" Bind="InspectionCodeViolation.StatusDateTime" />
</form>
</body>
</html>
