<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="bldg" TagName="CodeViolationGrid" Src="BldgInspectionCodeViolationGrid.ascx" %>
<bldg:CodeViolationGrid ID="ucCodeViolationGrid" runat="server" />
