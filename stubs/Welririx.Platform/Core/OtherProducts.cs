// Stand-in for the Welririx platform (not the real product): components of other products (Resources, Property, AssetManagement).
using Welririx.Core;
using Welririx.Core.Attributes;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Resources
{
    public interface IEmployee : IComponent
    {
        string EmployeeID { get; set; }
        string Name { get; }
        bool IsInspector { get; }
    }

    [Table("EMPLOYEE")]
    public class Employee : Component, IEmployee
    {
        [Column("EMPLOYEEID", IsKey = true)]
        public string EmployeeID { get { return Get<string>(); } set { Set(value); } }

        [Column("NAME")]
        public string Name { get { return Get<string>(); } set { Set(value); } }

        [Column("ISINSPECTOR")]
        public bool IsInspector { get { return Get<bool>(); } set { Set(value); } }
    }
}

namespace Welririx.Property
{
    public interface IAddress : IComponent
    {
        int AddressKey { get; set; }
        string Street { get; }
        string City { get; }
        Result GetSearchParams(string product, string commonId, DBOperativeCollection selectColumns, object criteria, object options, bool compact, bool includeKey);
        Result AddTablesToSchema(SchemaLoader loader, string product, string commonId, ref CDBSchema schema);
    }

    [Table("ADDRESS")]
    public class Address : Component, IAddress
    {
        [Column("ADDRKEY", IsKey = true)]
        public int AddressKey { get { return Get<int>(); } set { Set(value); } }

        [Column("STREET")]
        public string Street { get { return Get<string>(); } set { Set(value); } }

        [Column("CITY")]
        public string City { get { return Get<string>(); } set { Set(value); } }

        /// <summary>Adds the address display columns (key, street, city) under the address at commonId to selectColumns.</summary>
        public Result GetSearchParams(string product, string commonId, DBOperativeCollection selectColumns, object criteria, object options, bool compact, bool includeKey)
        {
            if (selectColumns == null)
            {
                return Result.Error("No select list for the address columns.");
            }
            selectColumns.Add(new IDOperativeByCommonID(product, commonId + ".AddressKey"));
            selectColumns.Add(new IDOperativeByCommonID(product, commonId + ".Street"));
            selectColumns.Add(new IDOperativeByCommonID(product, commonId + ".City"));
            return Result.Success;
        }

        /// <summary>Adds the address table at commonId to the schema.</summary>
        public Result AddTablesToSchema(SchemaLoader loader, string product, string commonId, ref CDBSchema schema)
        {
            return loader.AddToSchemaByCommonID(product, commonId, ref schema);
        }
    }

    public interface IParcel : IComponent
    {
        int ParcelKey { get; set; }
        string ParcelNumber { get; }
    }

    [Table("PARCEL")]
    public class Parcel : Component, IParcel
    {
        [Column("PARCELKEY", IsKey = true)]
        public int ParcelKey { get { return Get<int>(); } set { Set(value); } }

        [Column("PARCELNO")]
        public string ParcelNumber { get { return Get<string>(); } set { Set(value); } }
    }

    public interface IProperty : IComponent
    {
        int PropertyKey { get; set; }
        string PropertyID { get; }
    }

    [Table("PROPERTY")]
    public class Property : Component, IProperty
    {
        [Column("PROPERTYKEY", IsKey = true)]
        public int PropertyKey { get { return Get<int>(); } set { Set(value); } }

        [Column("PROPERTYID")]
        public string PropertyID { get { return Get<string>(); } set { Set(value); } }
    }
}

namespace Welririx.AssetManagement
{
    public interface IAsset : IComponent
    {
        int AssetKey { get; set; }
        string AssetID { get; }
    }

    [Table("ASSET")]
    public class Asset : Component, IAsset
    {
        [Column("ASSETKEY", IsKey = true)]
        public int AssetKey { get { return Get<int>(); } set { Set(value); } }

        [Column("ASSETID")]
        public string AssetID { get { return Get<string>(); } set { Set(value); } }
    }
}
