<%@ Page Language="C#" EnableViewState="false" Inherits="Welririx.CDR.Building.CreateBldgInspection" %>
<html>
<body>
<form id="form1" runat="server">
<wr:Header ID="hdrCreateBldgInspection" runat="server" Text="Create Building Inspection" />
<wr:NavigationBar ID="nbCreateBldgInspection" runat="server">
	<wr:Button ID="btnSave" runat="server" Text="Save" Method="OnSave" />
	<wr:Button ID="btnClose" runat="server" Text="Close" Method="OnClose" />
</wr:NavigationBar>
<wr:GroupBox ID="gbInspectionInfo" runat="server" Text="Inspection">
	<wr:NavigationBar ID="nbCreateBldgInspType" runat="server" />
	<wr:EditBox ID="ebInspectionType" runat="server" Label="Inspection Type" Bind="Inspection.InspectionType.Code" PopupMethod="OnInspectionTypePopup" />
	<wr:EditBox ID="ebApplicationNumber" runat="server" Label="A/P #" Bind="Inspection.BuildingApplication.ApplicationNumber" />
	<wr:EditBox ID="ebLocation" runat="server" Label="Location" Bind="Inspection.Location" />
	<wr:EditBox ID="ebAssignedTo" runat="server" Label="Inspector" Bind="Inspection.AssignedTo.EmployeeID" />
	<wr:EditBox ID="ebCallDateTime" runat="server" Label="Call Date" Bind="Inspection.CallDateTime" />
	<wr:EditBox ID="ebScheduledDateTime" runat="server" Label="Scheduled" Bind="Inspection.ScheduledDateTime" />
	<wr:EditBox ID="ebTimePreference" runat="server" Label="Time Preference" Bind="Inspection.TimePreference" />
	<wr:HTMLComments ID="hcComments" runat="server" Label="Comments" Bind="Inspection.Comments" />
</wr:GroupBox>
<wr:GroupBox ID="Groupbox2" runat="server" Text="Attachments">
	<wr:AttachmentsCtl ID="AttachmentsCtl1" runat="server" />
</wr:GroupBox>
</form>
</body>
</html>
