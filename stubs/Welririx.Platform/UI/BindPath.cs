// Stand-in for the Welririx platform (not the real product): reads and writes component properties named by a control's Bind, local strings, control lookup.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Web.UI;
using Welririx.Core.Business;

namespace Welririx.UI.Web
{
    /// <summary>A bind is "CompList id.Property.Property..." (e.g. Inspection.InspectionResult.Code).</summary>
    internal static class BindPath
    {
        public static object Read(ComponentList list, string bind)
        {
            object target;
            PropertyInfo property;
            if (!Resolve(list, bind, out target, out property))
            {
                return null;
            }
            return property.GetValue(target, null);
        }

        /// <summary>The collection a grid Bind names: a CompList id, or a CompList id with a property path.</summary>
        public static IEnumerable ReadCollection(ComponentList list, string bind)
        {
            if (string.IsNullOrEmpty(bind))
            {
                return null;
            }
            if (bind.IndexOf('.') < 0)
            {
                return list.GetByID(bind) as IEnumerable;
            }
            return Read(list, bind) as IEnumerable;
        }

        /// <summary>Value of the property path after the first segment (the item's component name) on item.</summary>
        public static object ReadOnItem(object item, string bind)
        {
            if (item == null || string.IsNullOrEmpty(bind))
            {
                return null;
            }
            string[] parts = bind.Split('.');
            object value = item;
            for (int i = 1; i < parts.Length && value != null; i++)
            {
                PropertyInfo p = FindProperty(value.GetType(), parts[i]);
                if (p == null)
                {
                    return null;
                }
                value = p.GetValue(value, null);
            }
            return value is IComponent && parts.Length > 1 ? ((IComponent)value).PrimaryKey : value;
        }

        public static bool Write(ComponentList list, string bind, object value, out string error)
        {
            error = null;
            object target;
            PropertyInfo property;
            if (!Resolve(list, bind, out target, out property))
            {
                return true;
            }
            try
            {
                if (typeof(IComponent).IsAssignableFrom(property.PropertyType))
                {
                    IComponent reference = (IComponent)property.GetValue(target, null);
                    if (reference != null)
                    {
                        object old = reference.PrimaryKey;
                        reference.PrimaryKey = Convert(value, old != null ? old.GetType() : typeof(string));
                    }
                    return true;
                }
                if (!property.CanWrite)
                {
                    return true;
                }
                property.SetValue(target, Convert(value, property.PropertyType), null);
                return true;
            }
            catch (Exception ex)
            {
                error = "Invalid value '" + value + "': " + (ex.InnerException ?? ex).Message;
                return false;
            }
        }

        /// <summary>Text shown for a value: dates as yyyy-MM-dd[ HH:mm], DateTime.MinValue and blanks as "".</summary>
        public static string Format(object value)
        {
            if (value == null || value is DBNull)
            {
                return "";
            }
            if (value is IComponent)
            {
                value = ((IComponent)value).PrimaryKey;
            }
            if (value is DateTime)
            {
                DateTime d = (DateTime)value;
                if (d == DateTime.MinValue)
                {
                    return "";
                }
                return d.TimeOfDay == TimeSpan.Zero ? d.ToString("yyyy-MM-dd") : d.ToString("yyyy-MM-dd HH:mm");
            }
            if (value is bool)
            {
                return (bool)value ? "Yes" : "No";
            }
            string text = System.Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
            return text.Trim().Length == 0 ? "" : text;
        }

        public static object Convert(object value, Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                if (value == null || value.ToString().Trim().Length == 0)
                {
                    return null;
                }
                type = underlying;
            }
            if (value != null && type.IsInstanceOfType(value))
            {
                return value;
            }
            string text = value == null ? "" : value.ToString().Trim();
            if (type == typeof(string))
            {
                return text.Length == 0 ? " " : text;
            }
            if (type == typeof(bool))
            {
                return text == "true" || text == "True" || text == "Y" || text == "on" || text == "Yes";
            }
            if (type == typeof(DateTime))
            {
                return text.Length == 0 ? DateTime.MinValue : DateTime.Parse(text, CultureInfo.InvariantCulture);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (text.Length == 0 && type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            if (type == typeof(object))
            {
                int number;
                return int.TryParse(text, out number) ? (object)number : text;
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static bool Resolve(ComponentList list, string bind, out object target, out PropertyInfo property)
        {
            target = null;
            property = null;
            if (list == null || string.IsNullOrEmpty(bind))
            {
                return false;
            }
            string[] parts = bind.Split('.');
            if (parts.Length < 2)
            {
                return false;
            }
            target = list.GetByID(parts[0]);
            for (int i = 1; i < parts.Length && target != null; i++)
            {
                property = FindProperty(target.GetType(), parts[i]);
                if (property == null)
                {
                    return false;
                }
                if (i < parts.Length - 1)
                {
                    target = property.GetValue(target, null);
                }
            }
            return target != null && property != null;
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            PropertyInfo property = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
            if (property != null)
            {
                return property;
            }
            foreach (Type face in type.GetInterfaces())
            {
                property = face.GetProperty(name);
                if (property != null)
                {
                    return property;
                }
            }
            return null;
        }
    }

    /// <summary>Strings of an assembly's embedded *.Strings.resources (the module's Strings.resx).</summary>
    internal static class LocalStrings
    {
        private static readonly Dictionary<Assembly, Dictionary<string, string>> s_cache = new Dictionary<Assembly, Dictionary<string, string>>();

        public static string Get(Assembly assembly, string key)
        {
            Dictionary<string, string> strings;
            lock (s_cache)
            {
                if (!s_cache.TryGetValue(assembly, out strings))
                {
                    strings = Load(assembly);
                    s_cache[assembly] = strings;
                }
            }
            string text;
            return key != null && strings.TryGetValue(key, out text) ? text : null;
        }

        private static Dictionary<string, string> Load(Assembly assembly)
        {
            Dictionary<string, string> strings = new Dictionary<string, string>();
            foreach (string name in assembly.GetManifestResourceNames().Where(n => n.EndsWith("Strings.resources")))
            {
                using (Stream stream = assembly.GetManifestResourceStream(name))
                using (ResourceReader reader = new ResourceReader(stream))
                {
                    IDictionaryEnumerator entries = reader.GetEnumerator();
                    while (entries.MoveNext())
                    {
                        strings[entries.Key.ToString()] = entries.Value as string;
                    }
                }
            }
            return strings;
        }
    }

    internal static class WebPageHelper
    {
        /// <summary>First control under root whose ID or ClientID is id (an "_Outer" suffix names the control itself).</summary>
        public static Control FindById(Control root, string id)
        {
            if (id.EndsWith("_Outer"))
            {
                id = id.Substring(0, id.Length - "_Outer".Length);
            }
            foreach (Control control in All(root))
            {
                if (control.ID == id || (control.ID != null && control.ClientID == id))
                {
                    return control;
                }
            }
            return null;
        }

        public static IEnumerable<Control> All(Control root)
        {
            Stack<Control> stack = new Stack<Control>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                Control control = stack.Pop();
                yield return control;
                if (control.HasControls())
                {
                    for (int i = control.Controls.Count - 1; i >= 0; i--)
                    {
                        stack.Push(control.Controls[i]);
                    }
                }
            }
        }
    }
}
