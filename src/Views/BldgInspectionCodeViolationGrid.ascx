<%@ Control Language="C#" Inherits="Welririx.CDR.Building.BldgInspectionCodeViolationGrid" %>
<wr:Grid ID="gInspCodeViols" runat="server" Bind="Inspection.InspectionCodeViolations" KeyColumn="CODEVIOLKEY">
	<wr:GridColumn ID="gcCodeViolation" runat="server" Header="Violation" Bind="InspectionCodeViolation.CodeViolation" />
	<wr:GridColumn ID="gcViolationDateTime" runat="server" Header="Date" Bind="InspectionCodeViolation.ViolationDateTime" />
	<wr:GridColumn ID="gcLocation" runat="server" Header="Location" Bind="InspectionCodeViolation.Location" />
	<wr:GridColumn ID="gcViolationStatus" runat="server" Header="Status" Bind="InspectionCodeViolation.ViolationStatus.Code" />
	<wr:GridColumn ID="gcStatusDateTime" runat="server" Header="Status Date" Bind="InspectionCodeViolation.StatusDateTime" />
</wr:Grid>
