<%@ Page Language="C#" EnableViewState="false" Inherits="Welririx.CDR.Building.BldgInspectionViewer" EditApplet="Welririx.CDR.Building.BldgInspectionViewerApplet" %>
<html>
<body>
<form id="form1" runat="server">
<wr:NavigationBar ID="nbBldgInspectionViewer" runat="server">
	<wr:Button ID="btPrevious" runat="server" Text="Previous" Method="MovePrevious" />
	<wr:Button ID="btNext" runat="server" Text="Next" Method="MoveNext" />
	<wr:Button ID="btSave" runat="server" Text="Save" Method="UpdateRule" />
	<wr:Button ID="btApplication" runat="server" Text="Application" Method="OnApplicationViewer" />
	<wr:Button ID="btReports" runat="server" Text="Reports" />
	<wr:Button ID="btClose" runat="server" Text="Close" Method="CloseView" />
</wr:NavigationBar>
<wr:NavigationBar ID="btAction" runat="server">
	<wr:Button ID="mcInspRecordResults" runat="server" Text="Record Results" Method="OnInspRecordResults" />
</wr:NavigationBar>
<wr:TabPane ID="tpInspApplInfo" runat="server"><wr:TabPage ID="tabPage1" runat="server" Text="Inspection" Moniker="Welririx.CDR.Building.BldgInspectionViewerApplet" Method="Rule_swpInsp" /><wr:TabPage ID="tabPage2" runat="server" Text="Application" Moniker="Welririx.CDR.Building.BldgInspectionViewerApplet" Method="Rule_swpInfo" /><wr:TabPage ID="tabPage3" runat="server" Text="Site" Moniker="Welririx.CDR.Building.BldgInspectionViewerApplet" Method="Rule_swpSite" /><wr:TabPage ID="tabPage4" runat="server" Text="Results" Moniker="Welririx.CDR.Building.BldgInspectionViewerApplet" Method="Rule_swpResults" /><wr:TabPage ID="tabPage5" runat="server" Text="Code Violations" Moniker="Welririx.CDR.Building.BldgInspectionViewerApplet" Method="Rule_swpCodeViol" /><wr:TabPage ID="tabPage6" runat="server" Text="Attachments" Moniker="Welririx.CDR.Building.BldgInspectionViewerApplet" Method="Rule_swpAttachments" /><wr:TabPage ID="tabPage7" runat="server" Text="Log" Moniker="Welririx.CDR.Building.BldgInspectionViewerApplet" Method="Rule_swpLog" /><wr:TabPage ID="tpgApplViewer9" runat="server" Text="Inspection Details" Moniker="Welririx.CDR.Building.BldgInspectionViewerApplet" Method="Rule_swpInspectionDetails" /><wr:TabPage ID="tpgApplViewer8" runat="server" Text="Application Details" Moniker="Welririx.CDR.Building.BldgInspectionViewerApplet" Method="Rule_swpApplicationDetails" /><wr:TabPage ID="tabHistory" runat="server" Text="History" Moniker="Welririx.CDR.Building.BldgInspectionViewerApplet" Method="Rule_swpHistory" /><wr:TabPage ID="tabAsset" runat="server" Text="Asset" Moniker="Welririx.CDR.Building.BldgInspectionViewerApplet" Method="Rule_swpAssetInformation" /><wr:TabPage ID="tabPageHidden" runat="server" Text="No Access" Moniker="Welririx.CDR.Building.BldgInspectionViewerApplet" Method="Rule_swpPermission" /></wr:TabPane>
</form>
</body>
</html>
