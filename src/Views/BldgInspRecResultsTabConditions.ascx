<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
