<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wr:AttachmentsCtl ID="AttachmentsCtl1" runat="server" />
