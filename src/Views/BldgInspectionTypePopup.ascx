<%@ Control Language="C#" Inherits="Welririx.CDR.Building.BldgInspectionTypePopup" %>
<wr:EditBox ID="ebInspType" runat="server" Label="Inspection Type" Bind="InspectionType.Code" />
<wr:EditBox ID="ebInspTypeDescription" runat="server" Label="Description" Bind="InspectionType.Description" />
<wr:CheckBox ID="ckEffectiveOnly" runat="server" Text="Effective only" Checked="true" />
<wr:UserControlContainer ID="uccAddress" runat="server" />
<wr:SearchGridLayout ID="RG" runat="server" />
<wr:Grid ID="gdSearch" runat="server" KeyColumn="INSPTYPE">
	<wr:GridColumn ID="gridColumn1" runat="server" Header="Code" Bind="InspectionType.Code" />
	<wr:GridColumn ID="gcDescription" runat="server" Header="Description" Bind="InspectionType.Description" />
	<wr:GridColumn ID="gcApplicationType" runat="server" Header="Application Type" Bind="InspectionType.ApplicationType.ApplicationType" HideAlways="true" />
	<wr:GridColumn ID="gridColumn2" runat="server" Header="Effective" Bind="InspectionType.EffectiveDate" />
	<wr:GridColumn ID="gridColumn3" runat="server" Header="Expires" Bind="InspectionType.ExpireDate" />
	<wr:GridColumn ID="gridColumn4" runat="server" Header="" Bind="InspectionType.InspectionTypeKey" HideAlways="true" />
	<wr:GridColumn ID="gcApplKey" runat="server" Header="" Bind="InspectionType.ApplicationType.ApplicationTypeKey" HideAlways="true" />
</wr:Grid>
