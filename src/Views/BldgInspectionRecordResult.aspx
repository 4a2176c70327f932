<%@ Page Language="C#" EnableViewState="false" Inherits="Welririx.CDR.Building.BldgInspectionRecordResult" %>
<html>
<body>
<form id="form1" runat="server">
<wr:NavigationBar ID="nbBldgInspectionRecordResult" runat="server">
	<wr:Button ID="btnAssignInspection" runat="server" Text="Save" Method="OnRecordResultSave" />
	<wr:Button ID="btnSaveClose" runat="server" Text="Save &amp; Close" Method="OnClickRecordCodeViolationSaveAndClose" />
	<wr:Button ID="button1" runat="server" Text="Application" Method="OnApplicationViewer" />
	<wr:Button ID="button2" runat="server" Text="Close" Method="OnClose" />
</wr:NavigationBar>
<wr:Label ID="lblMobileInfo" runat="server" />
<wr:GroupBox ID="GroupBox1" runat="server" Text="Inspection">
	<wr:EditBox ID="ebInspectionNo" runat="server" Label="Inspection #" Bind="Inspection.InspectionKey" ReadOnly="true" />
	<wr:EditBox ID="ebInspectionType" runat="server" Label="Inspection Type" Bind="Inspection.InspectionType.Code" ReadOnly="true" />
	<wr:EditBox ID="ebInspTypeNo" runat="server" Label="Inspection Type #" Bind="Inspection.InspectionTypeNumber" ReadOnly="true" />
	<wr:EditBox ID="ebApplicationNumber" runat="server" Label="A/P #" Bind="Inspection.BuildingApplication.ApplicationNumber" ReadOnly="true" />
	<wr:EditBox ID="ebReviewNo" runat="server" Label="Review #" ReadOnly="true" />
	<wr:EditBox ID="ebLocation" runat="server" Label="Location" Bind="Inspection.Location" ReadOnly="true" />
</wr:GroupBox>
<wr:TabPane ID="tpResultInfo" runat="server"><wr:TabPage ID="tpgProblems" runat="server" Text="Results" Moniker="Welririx.CDR.Building.BldgInspectionRecordResultApplet" Method="Rule_swpResults" /><wr:TabPage ID="tpgComments" runat="server" Text="Comments" Moniker="Welririx.CDR.Building.BldgInspectionRecordResultApplet" Method="Rule_swpComments" /><wr:TabPage ID="tpgApplViewer9" runat="server" Text="Inspection Details" Moniker="Welririx.CDR.Building.BldgInspectionRecordResultApplet" Method="Rule_swpInspectionDetails" /><wr:TabPage ID="tpgApplViewer8" runat="server" Text="Application Details" Moniker="Welririx.CDR.Building.BldgInspectionRecordResultApplet" Method="Rule_swpApplicationDetails" /><wr:TabPage ID="tpgAttachments" runat="server" Text="Attachments" Moniker="Welririx.CDR.Building.BldgInspectionRecordResultApplet" Method="Rule_swpAttachments" /><wr:TabPage ID="tpgConditions" runat="server" Text="Conditions" Moniker="Welririx.CDR.Building.BldgInspectionRecordResultApplet" Method="Rule_swpConditions" /><wr:TabPage ID="tpgLog" runat="server" Text="Log" Moniker="Welririx.CDR.Building.BldgInspectionRecordResultApplet" Method="Rule_swpLog" /><wr:TabPage ID="tpgCodeViolations" runat="server" Text="Code Violations" Moniker="Welririx.CDR.Building.BldgInspectionRecordResultApplet" Method="Rule_swpCodeViolations" /></wr:TabPane>
</form>
</body>
</html>
