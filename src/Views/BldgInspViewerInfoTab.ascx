<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wr:EditBox ID="ebApplicationName" runat="server" Label="Building Name" Bind="Inspection.BuildingApplication.ApplicationName" ReadOnly="true" />
<wr:EditBox ID="ebWorkType" runat="server" Label="Work Type" Bind="Inspection.BuildingApplication.WorkType" ReadOnly="true" />
<wr:EditBox ID="ebWorkTypeDesc" runat="server" Label="Work Type Description" ReadOnly="true" />
<wr:EditBox ID="ebOccupancyType" runat="server" Label="Occupancy Type" Bind="Inspection.BuildingApplication.OccupancyType" ReadOnly="true" />
<wr:EditBox ID="ebOccupancyTypeDesc" runat="server" Label="Occupancy Type Description" ReadOnly="true" />
<wr:EditBox ID="ebPriority" runat="server" Label="Priority" Bind="Inspection.BuildingApplication.Priority" ReadOnly="true" />
<wr:EditBox ID="ebPriorityDesc" runat="server" Label="Priority Description" ReadOnly="true" />
<wr:EditBox ID="ebCalculatedValuation" runat="server" Label="Calculated Valuation" Bind="Inspection.BuildingApplication.CalculatedValuation" ReadOnly="true" />
<wr:EditBox ID="ebDeclaredValuation" runat="server" Label="Declared Valuation" Bind="Inspection.BuildingApplication.DeclaredValuation" ReadOnly="true" />
<wr:EditBox ID="ebBuildingArea" runat="server" Label="Building Area" Bind="Inspection.BuildingApplication.BuildingArea" ReadOnly="true" />
<wr:EditBox ID="ebNoOfPlans" runat="server" Label="Number of Plans" Bind="Inspection.BuildingApplication.NumberOfPlans" ReadOnly="true" />
<wr:EditBox ID="ebNoOfPages" runat="server" Label="Number of Pages" Bind="Inspection.BuildingApplication.NumberOfPages" ReadOnly="true" />
<wr:HTMLComments ID="ebComments" runat="server" Label="Application Comments" Bind="Inspection.BuildingApplication.Comments" />
