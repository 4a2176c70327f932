// Stand-in for the Welririx platform (not the real product): the session-held applet registry and applet contexts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using Welririx.Core;
using Welririx.Core.AccessControl;

namespace Welririx.UI.Web
{
    /// <summary>Session values shared by every applet of one session (VContext.Session).</summary>
    public class SessionBag
    {
        private readonly Hashtable m_values = new Hashtable();

        public object this[string key]
        {
            get { return key == null ? null : m_values[key]; }
            set { m_values[key] = value; }
        }

        public void Remove(string key)
        {
            if (key != null)
            {
                m_values.Remove(key);
            }
        }
    }

    /// <summary>An applet's context: its instance id, session, current page, source control and control values.</summary>
    public class Context
    {
        public Context(string instanceId)
        {
            InstanceId = instanceId;
            ControlValues = new Hashtable();
        }

        public string InstanceId { get; private set; }
        public SessionBag Session { get; internal set; }

        /// <summary>The view page handling the current request for this applet (null outside a request).</summary>
        public System.Web.UI.Page Page { get; internal set; }

        /// <summary>Client id of the control that raised the current event.</summary>
        public string SourceID { get; set; }

        /// <summary>Control values keyed by client id: string (edit boxes), bool (check boxes), GridState (grids).</summary>
        public Hashtable ControlValues { get; internal set; }

        public static IAccessUser CurrentUser
        {
            get { return AppletHost.Current.User; }
        }
    }

    public class VisualContext : Context
    {
        internal VisualContext(string instanceId) : base(instanceId)
        {
        }

        /// <summary>The context used to call an event method on another applet (VisualApplet.CallEventProc).</summary>
        public VisualContext(string instanceId, System.Web.UI.Page page, object session, string appletId, string moniker, object source, object values)
            : base(instanceId)
        {
            Page = page;
            AppletID = appletId;
        }

        public string AppletID { get; private set; }
    }

    /// <summary>
    /// The applets of one session. In a web request it lives in the ASP.NET session; without HttpContext
    /// (tests) a single in-memory host is used, replaced by Reset().
    /// </summary>
    public class AppletHost
    {
        private const string SessionKey = "Welririx.AppletHost";
        private static AppletHost s_memoryHost;
        private readonly Dictionary<string, VisualApplet> m_applets = new Dictionary<string, VisualApplet>();
        private IAccessUser m_user;

        public AppletHost()
        {
            Session = new SessionBag();
            PendingMessages = new List<string>();
        }

        /// <summary>Signed-in user for every host when set (tests); otherwise Web.config appSetting Welririx.User.</summary>
        public static IAccessUser DefaultUser { get; set; }

        public static AppletHost Current
        {
            get
            {
                HttpContext http = HttpContext.Current;
                if (http != null && http.Session != null)
                {
                    AppletHost host = http.Session[SessionKey] as AppletHost;
                    if (host == null)
                    {
                        host = new AppletHost();
                        http.Session[SessionKey] = host;
                    }
                    return host;
                }
                if (s_memoryHost == null)
                {
                    s_memoryHost = new AppletHost();
                }
                return s_memoryHost;
            }
        }

        /// <summary>Starts a fresh in-memory host (no applets, empty session).</summary>
        public static AppletHost Reset()
        {
            s_memoryHost = new AppletHost();
            return s_memoryHost;
        }

        public SessionBag Session { get; private set; }

        public IAccessUser User
        {
            get
            {
                if (DefaultUser != null)
                {
                    return DefaultUser;
                }
                if (m_user == null)
                {
                    m_user = AccessUser.SignIn(ConfigurationManager.AppSettings["Welririx.User"]);
                }
                return m_user;
            }
        }

        /// <summary>Where the browser goes after the current request (set by OpenWindow and closes); null = stay.</summary>
        public string NextUrl { get; set; }

        /// <summary>Messages not yet shown by a page.</summary>
        public List<string> PendingMessages { get; private set; }

        public IEnumerable<VisualApplet> Applets
        {
            get { return m_applets.Values.ToList(); }
        }

        public VisualApplet Find(string instanceId)
        {
            VisualApplet applet;
            if (instanceId != null && m_applets.TryGetValue(instanceId, out applet))
            {
                return applet;
            }
            return null;
        }

        /// <summary>Creates and registers the applet named by its class name; a moniker with no class here gets the placeholder applet.</summary>
        public VisualApplet Create(string moniker)
        {
            VisualApplet applet;
            Type type = FindAppletType(moniker);
            if (type != null)
            {
                applet = (VisualApplet)Activator.CreateInstance(type);
            }
            else
            {
                applet = new PlaceholderApplet(moniker);
            }
            applet.Host = this;
            applet.VContext.Session = Session;
            m_applets[applet.InstanceId] = applet;
            return applet;
        }

        /// <summary>Creates the applet, runs SetDefaultValues and the InitView overload that fits args.</summary>
        public VisualApplet Launch(string moniker, params object[] args)
        {
            VisualApplet applet = Create(moniker);
            Result result = applet.Start(args);
            if (!result.IsSuccess && result.Description.Length > 0)
            {
                applet.OpenMessageBox(result.Description);
            }
            return applet;
        }

        internal void Remove(VisualApplet applet)
        {
            m_applets.Remove(applet.InstanceId);
        }

        /// <summary>The applet class of that full name (assemblies beside the program are probed); null when none.</summary>
        public static Type FindAppletType(string moniker)
        {
            Type type = ServerApplication.FindComponentType(moniker);
            return type != null && typeof(VisualApplet).IsAssignableFrom(type) ? type : null;
        }
    }

    /// <summary>Stands for an applet of another product: its page names the applet and its arguments.</summary>
    public class PlaceholderApplet : VisualApplet
    {
        private readonly string m_moniker;

        public PlaceholderApplet(string moniker)
        {
            m_moniker = moniker;
            Arguments = new object[0];
        }

        public override string Moniker { get { return m_moniker; } }
        public object[] Arguments { get; private set; }

        public override Result InitView()
        {
            return InitView(new object[0]);
        }

        public override Result InitView(object key)
        {
            return InitView(new object[] { key });
        }

        public Result InitView(params object[] args)
        {
            Arguments = args ?? new object[0];
            return OpenWindow("~/Placeholder.aspx", 600, 400);
        }

        /// <summary>Returns to the opener without calling it back.</summary>
        public Result OnClose()
        {
            return CloseView();
        }
    }
}
