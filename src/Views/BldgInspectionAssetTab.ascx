<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wr:EditBox ID="ebAssetID" runat="server" Label="Asset" Bind="Inspection.BuildingApplication.Asset.AssetID" ReadOnly="true" PopupMethod="OnAssetInfoViewer" />
