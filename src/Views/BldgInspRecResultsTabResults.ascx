<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wr:EditBox ID="ebInspectionResult" runat="server" Label="Result" Bind="Inspection.InspectionResult.Code" PopupMethod="OnResultCodePopup" />
<wr:CheckBox ID="cbPartial" runat="server" Text="Partial" Bind="Inspection.IsPartial" />
<wr:EditBox ID="ebInspBy" runat="server" Label="Inspected By" Bind="Inspection.InspectedBy.EmployeeID" />
<wr:EditBox ID="ebInspStartedDate" runat="server" Label="Started" Bind="Inspection.StartDateTime" />
<wr:EditBox ID="ebInspComplDate" runat="server" Label="Completed" Bind="Inspection.CompletedDateTime" />
<wr:EditBox ID="ebInspResultDate" runat="server" Label="Result Date" Bind="Inspection.ResultDateTime" />
<wr:EditBox ID="ebInspHrs" runat="server" Label="Hours" Bind="Inspection.InspectionHours" />
<wr:EditBox ID="ebInspOdometerStart" runat="server" Label="Odometer Start" Bind="Inspection.OdometerStart" />
<wr:EditBox ID="ebInspOdometerStop" runat="server" Label="Odometer Stop" Bind="Inspection.OdometerStop" />
<wr:EditBox ID="ebSameTripInspNo" runat="server" Label="Same Trip Inspection #" Bind="Inspection.SameTripInspection" PopupMethod="OnBldgInspectionPopup" />
