<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wr:EditBox ID="ebAddress" runat="server" Label="Address" Bind="Inspection.BuildingApplication.Address.Street" ReadOnly="true" PopupMethod="OnAddressInfoViewer" />
<wr:EditBox ID="ebParcel" runat="server" Label="Parcel" Bind="Inspection.BuildingApplication.Parcel.ParcelNumber" ReadOnly="true" PopupMethod="OnParcelInfoViewer" />
<wr:EditBox ID="ebPropertyID" runat="server" Label="Property" Bind="Inspection.BuildingApplication.Property.PropertyID" ReadOnly="true" PopupMethod="OnPropertyInfoViewer" />
<wr:EditBox ID="ebApplLocation" runat="server" Label="Location" Bind="Inspection.BuildingApplication.ApplicationLocation" ReadOnly="true" />
<wr:EditBox ID="ebAsset" runat="server" Label="Asset" Bind="Inspection.BuildingApplication.Asset.AssetID" ReadOnly="true" PopupMethod="OnAssetInfoViewer" />
