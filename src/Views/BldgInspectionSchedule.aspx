<%@ Page Language="C#" EnableViewState="false" Inherits="Welririx.CDR.Building.BldgInspectionSchedule" %>
<html>
<body>
<form id="form1" runat="server">
<wr:NavigationBar ID="nbBldgInspSchedule" runat="server">
	<wr:Button ID="btnSave" runat="server" Text="Save" Method="OnSave" />
	<wr:Button ID="btnClose" runat="server" Text="Close" Method="OnClose" />
</wr:NavigationBar>
<wr:GroupBox ID="Groupbox1" runat="server" Text="Call">
	<wr:CheckBox ID="cbCallDate" runat="server" Text="Apply" />
	<wr:EditBox ID="ebCallDateTime" runat="server" Label="Call Date" />
</wr:GroupBox>
<wr:GroupBox ID="Groupbox2" runat="server" Text="Schedule">
	<wr:CheckBox ID="cbScheduleDate" runat="server" Text="Apply" />
	<wr:EditBox ID="ebScheduledDateTime" runat="server" Label="Scheduled" />
	<wr:CheckBox ID="cbTimePref" runat="server" Text="Apply" />
	<wr:EditBox ID="ebTimePreference" runat="server" Label="Time Preference" />
	<wr:CheckBox ID="cbAssignedTo" runat="server" Text="Apply" />
	<wr:EditBox ID="ebAssignedTo" runat="server" Label="Inspector" />
</wr:GroupBox>
<wr:GroupBox ID="Groupbox5" runat="server" Text="Comments">
	<wr:CheckBox ID="cbComments" runat="server" Text="Apply" />
	<wr:HTMLComments ID="hcComments" runat="server" Label="Comments" />
</wr:GroupBox>
</form>
</body>
</html>
