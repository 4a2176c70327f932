<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wr:HTMLComments ID="hcComments" runat="server" Label="Comments" Bind="Inspection.Comments" />
