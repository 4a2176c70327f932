// Stand-in for the Welririx platform (not the real product): attribute metadata and value conversions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Welririx.Core.Attributes;
using Welririx.Core.Business;

namespace Welririx.Core.Data
{
    /// <summary>One mapped (or plain in-memory) property of a component class.</summary>
    internal sealed class PropMap
    {
        public string Name;
        public PropertyInfo Property;
        public Type Type;
        public string Column;
        public bool IsKey;
        public bool IsReference;
        public bool IsCollection;
        public string ChildColumn;

        public bool IsMapped { get { return Column != null; } }

        /// <summary>The class the reference or collection property points to.</summary>
        public ComponentMap Target
        {
            get
            {
                if (IsReference)
                {
                    return ComponentMap.For(Type);
                }
                if (IsCollection)
                {
                    return ComponentMap.For(ComponentMap.ItemTypeOf(ServerApplication.FindComponentType(Type)));
                }
                return null;
            }
        }

        /// <summary>CLR type of the column value (a reference's key type; enums as int).</summary>
        public Type ValueType
        {
            get
            {
                if (IsReference)
                {
                    ComponentMap target = Target;
                    return target != null && target.Key != null ? target.Key.ValueType : typeof(string);
                }
                Type type = Nullable.GetUnderlyingType(Type) ?? Type;
                return type.IsEnum ? typeof(int) : type;
            }
        }
    }

    /// <summary>Table, key and properties of a component class, read from its attributes.</summary>
    internal sealed class ComponentMap
    {
        private static readonly Dictionary<Type, ComponentMap> s_maps = new Dictionary<Type, ComponentMap>();

        public Type Type;
        public string Name;
        public string Table;
        public PropMap Key;
        public List<PropMap> Properties = new List<PropMap>();
        private Dictionary<string, PropMap> m_byName = new Dictionary<string, PropMap>(StringComparer.OrdinalIgnoreCase);

        public IEnumerable<PropMap> Columns { get { return Properties.Where(p => p.IsMapped); } }

        public PropMap Find(string name)
        {
            PropMap prop;
            return name != null && m_byName.TryGetValue(name, out prop) ? prop : null;
        }

        /// <summary>Map of a component class or interface; null when it has no class.</summary>
        public static ComponentMap For(Type type)
        {
            Type concrete = ServerApplication.FindComponentType(type);
            if (concrete == null)
            {
                return null;
            }
            lock (s_maps)
            {
                ComponentMap map;
                if (!s_maps.TryGetValue(concrete, out map))
                {
                    map = Build(concrete);
                    s_maps[concrete] = map;
                }
                return map;
            }
        }

        /// <summary>Map of a component named within a product: ("CDR.Building", "Inspection") -> Welririx.CDR.Building.Inspection.</summary>
        public static ComponentMap ForName(string product, string componentName)
        {
            string ns = string.IsNullOrEmpty(product) ? "Welririx" : (product.StartsWith("Welririx", StringComparison.Ordinal) ? product : "Welririx." + product);
            Type type = ServerApplication.FindComponentType(ns + "." + componentName);
            return type == null ? null : For(type);
        }

        /// <summary>Item type of a ComponentCollection&lt;T&gt; class (T), or null.</summary>
        public static Type ItemTypeOf(Type collectionType)
        {
            for (Type t = collectionType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ComponentCollection<>))
                {
                    return t.GetGenericArguments()[0];
                }
            }
            return null;
        }

        private static ComponentMap Build(Type type)
        {
            ComponentMap map = new ComponentMap();
            Type itemType = ItemTypeOf(type);
            if (itemType != null)
            {
                // A collection class is queried as its item.
                ComponentMap item = For(itemType);
                map.Type = type;
                map.Name = item == null ? type.Name : item.Name;
                map.Table = item == null ? null : item.Table;
                map.Key = item == null ? null : item.Key;
                return map;
            }
            map.Type = type;
            map.Name = type.Name;
            TableAttribute table = (TableAttribute)type.GetCustomAttributes(typeof(TableAttribute), true).FirstOrDefault();
            map.Table = table == null ? null : table.Name;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (PropertyInfo info in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (map.m_byName.ContainsKey(info.Name) || info.GetIndexParameters().Length > 0)
                    {
                        continue;
                    }
                    PropMap prop = new PropMap { Name = info.Name, Property = info, Type = info.PropertyType };
                    ColumnAttribute column = (ColumnAttribute)info.GetCustomAttributes(typeof(ColumnAttribute), true).FirstOrDefault();
                    CollectionAttribute collection = (CollectionAttribute)info.GetCustomAttributes(typeof(CollectionAttribute), true).FirstOrDefault();
                    if (column != null)
                    {
                        prop.Column = column.Name;
                        prop.IsKey = column.IsKey;
                        prop.IsReference = typeof(IComponent).IsAssignableFrom(info.PropertyType);
                    }
                    else if (collection != null)
                    {
                        prop.IsCollection = true;
                        prop.ChildColumn = collection.ChildColumn;
                    }
                    else
                    {
                        continue;
                    }
                    map.Properties.Add(prop);
                    map.m_byName[prop.Name] = prop;
                    if (prop.IsKey && map.Key == null)
                    {
                        map.Key = prop;
                    }
                }
            }
            return map;
        }
    }

    /// <summary>Conversions between property values and the database (DESIGN 4 conventions).</summary>
    internal static class DbValues
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>A value as a SQL parameter: enum -> int, bool -> Y/N, DateTime -> text (MinValue -> NULL), component -> its key.</summary>
        public static object ToDb(object value)
        {
            if (value == null || value is DBNull)
            {
                return DBNull.Value;
            }
            IComponent component = value as IComponent;
            if (component != null)
            {
                return ToDb(component.PrimaryKey);
            }
            if (value is Enum)
            {
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            if (value is bool)
            {
                return (bool)value ? "Y" : "N";
            }
            if (value is DateTime)
            {
                DateTime date = (DateTime)value;
                return date == DateTime.MinValue ? (object)DBNull.Value : date.ToString(DateFormat, CultureInfo.InvariantCulture);
            }
            if (value is decimal || value is float)
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            return value;
        }

        /// <summary>The value of a mapped property as stored (blank key/reference strings -> " ").</summary>
        public static object ToDb(object value, PropMap prop)
        {
            if ((prop.IsKey || prop.IsReference) && prop.ValueType == typeof(string))
            {
                object key = ToDb(value);
                return key is DBNull || key.ToString().Length == 0 ? " " : key;
            }
            return ToDb(value);
        }

        public static List<object> ToParameters(object[] values)
        {
            List<object> list = new List<object>();
            if (values != null)
            {
                foreach (object value in values)
                {
                    list.Add(ToDb(value));
                }
            }
            return list;
        }

        /// <summary>A database value as the CLR type (NULL -> default; key/reference strings read " " when blank).</summary>
        public static object FromDb(object value, Type type, bool blankAsSpace)
        {
            Type underlying = Nullable.GetUnderlyingType(type);
            if (value == null || value is DBNull)
            {
                if (underlying != null || !type.IsValueType)
                {
                    return type == typeof(string) ? (blankAsSpace ? " " : "") : null;
                }
                return type == typeof(DateTime) ? DateTime.MinValue : Activator.CreateInstance(type);
            }
            type = underlying ?? type;
            if (type == typeof(string))
            {
                string text = value is DateTime ? ((DateTime)value).ToString(DateFormat, CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
                return blankAsSpace && text.Length == 0 ? " " : text;
            }
            if (type == typeof(object))
            {
                return value;
            }
            if (type == typeof(bool))
            {
                string text = value.ToString().Trim().ToUpperInvariant();
                return text == "Y" || text == "1" || text == "T" || text == "TRUE" || text == "YES";
            }
            if (type == typeof(DateTime))
            {
                if (value is DateTime)
                {
                    return value;
                }
                DateTime date;
                string text = value.ToString().Trim();
                if (DateTime.TryParseExact(text, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                    || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    return date;
                }
                return DateTime.MinValue;
            }
            if (type.IsEnum)
            {
                if (value is string && !IsNumber((string)value))
                {
                    return Enum.Parse(type, ((string)value).Trim(), true);
                }
                return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (type == typeof(int))
            {
                return Converter.CastToInt(value);
            }
            if (value is string && ((string)value).Trim().Length == 0)
            {
                return Activator.CreateInstance(type);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static bool IsNumber(string text)
        {
            long n;
            return long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n);
        }

        /// <summary>Key equality across int/long/enum/string forms.</summary>
        public static bool KeyEquals(object a, object b)
        {
            object x = ToDb(a);
            object y = ToDb(b);
            if (x is DBNull || y is DBNull)
            {
                return x is DBNull && y is DBNull;
            }
            if (IsNumeric(x) && IsNumeric(y))
            {
                return Convert.ToDecimal(x, CultureInfo.InvariantCulture) == Convert.ToDecimal(y, CultureInfo.InvariantCulture);
            }
            return string.Equals(Convert.ToString(x, CultureInfo.InvariantCulture).Trim(), Convert.ToString(y, CultureInfo.InvariantCulture).Trim(), StringComparison.Ordinal);
        }

        private static bool IsNumeric(object value)
        {
            return value is int || value is long || value is short || value is byte || value is double || value is decimal;
        }

        /// <summary>Whether a key value names a record: int above 1, non-blank string, any enum.</summary>
        public static bool IsKeySet(object key)
        {
            if (key == null || key is DBNull)
            {
                return false;
            }
            if (key is Enum)
            {
                return true;
            }
            if (key is string)
            {
                return ((string)key).Trim().Length > 0;
            }
            if (IsNumeric(key))
            {
                return Convert.ToDecimal(key, CultureInfo.InvariantCulture) > 1;
            }
            return true;
        }

        public static bool IsList(object value)
        {
            return value is IEnumerable && !(value is string);
        }
    }
}
