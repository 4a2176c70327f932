<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wr:EditBox ID="ebInspectionNo" runat="server" Label="Inspection #" Bind="Inspection.InspectionKey" ReadOnly="true" />
<wr:EditBox ID="ebInspectionType" runat="server" Label="Inspection Type" Bind="Inspection.InspectionType.Code" ReadOnly="true" />
<wr:EditBox ID="ebInspTypeNo" runat="server" Label="Inspection Type #" Bind="Inspection.InspectionTypeNumber" ReadOnly="true" />
<wr:EditBox ID="ebApplicationNumber" runat="server" Label="A/P #" Bind="Inspection.BuildingApplication.ApplicationNumber" ReadOnly="true" />
<wr:EditBox ID="ebLocation" runat="server" Label="Location" Bind="Inspection.Location" />
<wr:EditBox ID="ebCallDateTime" runat="server" Label="Call Date" Bind="Inspection.CallDateTime" />
<wr:EditBox ID="ebScheduledDateTime" runat="server" Label="Scheduled" Bind="Inspection.ScheduledDateTime" />
<wr:EditBox ID="ebTimePreference" runat="server" Label="Time Preference" Bind="Inspection.TimePreference" />
<wr:EditBox ID="ebAssignedTo" runat="server" Label="Inspector" Bind="Inspection.AssignedTo.EmployeeID" />
<wr:EditBox ID="ebScheduledBy" runat="server" Label="Scheduled By" Bind="Inspection.ScheduledBy.EmployeeID" ReadOnly="true" />
<wr:HTMLComments ID="hcComments" runat="server" Label="Comments" Bind="Inspection.Comments" />
