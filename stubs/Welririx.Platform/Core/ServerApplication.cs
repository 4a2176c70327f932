// Stand-in for the Welririx platform (not the real product): ServerApplication (component factory, dates, handlers).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Core
{
    public static class ServerApplication
    {
        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        private static readonly object s_lock = new object();
        private static bool s_probed;

        private static string s_databasePath;

        /// <summary>The SQLite file (tests set it). When unset, read from appSetting Welririx.Database (in a web site "~/" is mapped and ~/App_Data/building.db is the default).</summary>
        public static string DatabasePath
        {
            get
            {
                if (s_databasePath == null)
                {
                    string configured = System.Configuration.ConfigurationManager.AppSettings["Welririx.Database"];
                    if (System.Web.Hosting.HostingEnvironment.IsHosted)
                    {
                        configured = configured ?? "~/App_Data/building.db";
                        if (configured.StartsWith("~", StringComparison.Ordinal))
                        {
                            configured = System.Web.Hosting.HostingEnvironment.MapPath(configured);
                        }
                    }
                    return configured;
                }
                return s_databasePath;
            }
            set { s_databasePath = value; }
        }

        public static DateTime GetDateToday() { return DateTime.Today; }

        public static DateTime GetDateNow() { return DateTime.Now; }

        public static object NewComponent(string moniker)
        {
            return NewComponent(moniker, null, null);
        }

        /// <summary>Creates the class named by moniker (or by an interface name); null when there is none.</summary>
        public static object NewComponent(string moniker, object parent, object user)
        {
            Type type = FindComponentType(moniker);
            if (type == null)
            {
                return null;
            }
            return Create(type, user);
        }

        public static T NewComponent<T>()
        {
            Type type = FindComponentType(typeof(T));
            return type == null ? default(T) : (T)Create(type, null);
        }

        internal static object Create(Type type, object user)
        {
            object instance = Activator.CreateInstance(type, true);
            Component component = instance as Component;
            if (component != null)
            {
                component.SetUser(ToUserInfo(user));
            }
            return instance;
        }

        internal static UserInfo ToUserInfo(object user)
        {
            if (user is UserInfo)
            {
                return (UserInfo)user;
            }
            IAccessUser accessUser = user as IAccessUser;
            return accessUser != null ? accessUser.UserInfo : null;
        }

        public static Type FindComponentType(Type type)
        {
            if (type == null)
            {
                return null;
            }
            if (!type.IsInterface && !type.IsAbstract)
            {
                return type;
            }
            return FindComponentType(type.FullName);
        }

        /// <summary>Class of that full name, or for an interface name (IX) the class X of the same namespace; null when none.</summary>
        public static Type FindComponentType(string fullNameOrInterface)
        {
            if (string.IsNullOrEmpty(fullNameOrInterface))
            {
                return null;
            }
            lock (s_lock)
            {
                Type found;
                if (s_types.TryGetValue(fullNameOrInterface, out found))
                {
                    return found;
                }
                found = Lookup(fullNameOrInterface);
                if (found == null && !s_probed)
                {
                    s_probed = true;
                    ProbeAssemblies();
                    found = Lookup(fullNameOrInterface);
                }
                if (found != null)
                {
                    s_types[fullNameOrInterface] = found;
                }
                return found;
            }
        }

        private static Type Lookup(string name)
        {
            Type type = FindType(name);
            if (type != null && type.IsClass && !type.IsAbstract)
            {
                return type;
            }
            int dot = name.LastIndexOf('.');
            string simple = name.Substring(dot + 1);
            if (simple.Length > 1 && simple[0] == 'I' && char.IsUpper(simple[1]))
            {
                string className = name.Substring(0, dot + 1) + simple.Substring(1);
                type = FindType(className);
                if (type != null && type.IsClass && !type.IsAbstract)
                {
                    return type;
                }
            }
            return null;
        }

        /// <summary>A type by full name in any loaded assembly.</summary>
        internal static Type FindType(string fullName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                {
                    continue;
                }
                Type type = assembly.GetType(fullName, false);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        /// <summary>Loads the assemblies beside the program (and in bin/) that are not loaded yet.</summary>
        private static void ProbeAssemblies()
        {
            HashSet<string> loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name), StringComparer.OrdinalIgnoreCase);
            List<string> folders = new List<string> { AppDomain.CurrentDomain.BaseDirectory };
            if (!string.IsNullOrEmpty(AppDomain.CurrentDomain.RelativeSearchPath))
            {
                folders.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppDomain.CurrentDomain.RelativeSearchPath));
            }
            foreach (string folder in folders)
            {
                if (!Directory.Exists(folder))
                {
                    continue;
                }
                foreach (string file in Directory.GetFiles(folder, "Welririx*.dll"))
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    if (loaded.Contains(name))
                    {
                        continue;
                    }
                    try
                    {
                        Assembly.Load(AssemblyName.GetAssemblyName(file));
                        loaded.Add(name);
                    }
                    catch (Exception)
                    {
                        // Not a loadable assembly: skip it.
                    }
                }
            }
        }

        /// <summary>Runs the static method named by the HANDLER row's METHOD ("Namespace.Class.Method"); output = its return value.</summary>
        public static Result InvokeSpecificEvent(int handlerKey, UserInfo userInfo, out object output, params object[] args)
        {
            Result result = Result.Success;
            output = null;
            try
            {
                object method = Provider.Default.ExecuteScalar("SELECT METHOD FROM HANDLER WHERE HANDLERKEY = @p0", handlerKey);
                if (method == null)
                {
                    // No handler row (a key of 1 or less): nothing to run, no output.
                    return result;
                }
                string methodName = method == null ? "" : method.ToString().Trim();
                int dot = methodName.LastIndexOf('.');
                if (dot <= 0)
                {
                    return Result.Error("Handler " + handlerKey + " has no method.");
                }
                Type type = FindType(methodName.Substring(0, dot));
                if (type == null)
                {
                    return Result.Error("Handler " + handlerKey + ": class " + methodName.Substring(0, dot) + " not found.");
                }
                args = args ?? new object[0];
                string name = methodName.Substring(dot + 1);
                MethodInfo target = type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == name && m.GetParameters().Length == args.Length)
                    .FirstOrDefault(m => Welririx.UI.Web.MethodBinder.Fits(m.GetParameters(), args, args.Length, out int exact));
                if (target == null)
                {
                    return Result.Error("Handler " + handlerKey + ": no static method " + methodName + " taking " + args.Length + " arguments.");
                }
                output = target.Invoke(null, args);
            }
            catch (TargetInvocationException ex)
            {
                result = Result.Error("Handler " + handlerKey + " failed", ex.InnerException ?? ex);
            }
            catch (Exception ex)
            {
                result = Result.Error("Handler " + handlerKey + " failed", ex);
            }
            return result;
        }

        public static SchemaLoader GetSchemaLoader(Provider provider)
        {
            return new SchemaLoader(provider);
        }
    }
}
