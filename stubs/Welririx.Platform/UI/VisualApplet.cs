// Stand-in for the Welririx platform (not the real product): the applet base classes (controller of one window each).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
    /// <summary>A window an applet opened (top of Windows is the one showing).</summary>
    public class AppletWindow
    {
        public string Url { get; set; }
        public string Title { get; set; }
        public bool Modal { get; set; }
        public bool Loaded { get; set; }
    }

    /// <summary>
    /// Applet base. The platform (or a test) creates it by moniker, calls SetDefaultValues and an InitView
    /// overload (Start); InitView opens a window; the page's first load runs InitialLoad; buttons call public
    /// methods by name (CallMethod).
    /// </summary>
    public abstract class VisualApplet
    {
        private static int s_counter;
        private readonly Hashtable m_state = new Hashtable();
        private readonly List<VisualDelegate> m_children = new List<VisualDelegate>();
        private AppletHost m_host;

        protected VisualApplet()
        {
            InstanceId = "a" + System.Threading.Interlocked.Increment(ref s_counter) + "x" + Guid.NewGuid().ToString("N").Substring(0, 8);
            VContext = new VisualContext(InstanceId);
            CompList = new ComponentList();
            Windows = new List<AppletWindow>();
            Messages = new List<string>();
            ValidationMessages = new Dictionary<string, string>();
            ClientCommands = new List<ClientCommand>();
            Page = new PageCommands(ClientCommands);
            Binds = new Dictionary<string, string>();
            RequiredControls = new List<string>();
            LoadedContents = new Dictionary<string, string>();
        }

        /// <summary>Creates (and registers in the current host) the applet named by its class name.</summary>
        public static VisualApplet Create(string moniker)
        {
            return AppletHost.Current.Create(moniker);
        }

        #region Read-outs for pages and tests

        public string InstanceId { get; private set; }
        public virtual string Moniker { get { return GetType().FullName; } }
        public VisualApplet Parent { get; private set; }
        internal EventDelegate OnCloseDelegate { get; private set; }

        /// <summary>The windows this applet opened, the showing one last.</summary>
        public List<AppletWindow> Windows { get; private set; }

        /// <summary>Url of the last window opened (app-relative, without aid).</summary>
        public string OpenedUrl { get; private set; }

        /// <summary>True once the applet closed (CloseView / CloseModalView of its last window).</summary>
        public bool IsClosed { get; private set; }

        /// <summary>Every message and error box the applet opened.</summary>
        public List<string> Messages { get; private set; }

        /// <summary>Validation messages of the current request by control id.</summary>
        public Dictionary<string, string> ValidationMessages { get; private set; }

        /// <summary>Commands for the view page (Page.AddCommand, ShowControl, SetControlAttribute, SetCurrentTab).</summary>
        public List<ClientCommand> ClientCommands { get; private set; }

        /// <summary>Control id -> bind of the bound controls the pages showed.</summary>
        public Dictionary<string, string> Binds { get; private set; }
        public List<string> RequiredControls { get; private set; }

        /// <summary>Container client id -> user control path loaded into it (tabs, user control containers).</summary>
        public Dictionary<string, string> LoadedContents { get; private set; }

        internal AppletHost Host
        {
            get
            {
                if (m_host == null)
                {
                    m_host = AppletHost.Current;
                    VContext.Session = m_host.Session;
                }
                return m_host;
            }
            set { m_host = value; }
        }

        /// <summary>The url the browser shows for the top window: url?aid=InstanceId.</summary>
        public string CurrentUrl
        {
            get { return Windows.Count == 0 ? null : WithAid(Windows[Windows.Count - 1].Url); }
        }

        internal string WithAid(string url)
        {
            return url + (url.Contains("?") ? "&" : "?") + "aid=" + InstanceId;
        }

        /// <summary>SetDefaultValues, then the InitView overload that fits args (or takes them as one object[]).</summary>
        public Result Start(params object[] args)
        {
            Result result = SetDefaultValues();
            if (result.IsSuccess)
            {
                object[] initArgs = args ?? new object[0];
                object[] callArgs;
                if (initArgs.Length > 1 && MethodBinder.Find(GetType(), "InitView", initArgs, true, out callArgs) == null)
                {
                    initArgs = new object[] { initArgs };
                }
                result = CallMethod("InitView", initArgs);
            }
            return result;
        }

        /// <summary>Calls the applet method (public or protected) named name with the overload that fits args.</summary>
        public Result CallMethod(string name, params object[] args)
        {
            object[] callArgs;
            MethodInfo method = MethodBinder.Find(GetType(), name, args ?? new object[0], true, out callArgs);
            if (method == null)
            {
                return new Result(1, ResultSeverity.Error, "Applet " + Moniker + " has no method " + name + " for these arguments.");
            }
            return MethodBinder.Invoke(this, method, callArgs);
        }

        public bool HasMethod(string name)
        {
            return GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(m => m.Name == name);
        }

        internal Result RunInitialLoad()
        {
            return InitialLoad();
        }

        internal Result RunDeleteGridRows(GridState gs)
        {
            return DeleteGridRows(gs);
        }

        internal Result RunRetrieveStateSettings()
        {
            return RetrieveStateSettings();
        }

        internal void RunSaveStateSettings(bool final)
        {
            SaveStateSettings(final);
        }

        #endregion

        #region Properties the module uses

        public VisualContext VContext { get; private set; }
        public ComponentList CompList { get; private set; }
        public PageCommands Page { get; private set; }
        public IAccessUser CurrentUser { get { return Host.User; } }

        /// <summary>Folder of the product's pages: "~/" + last segment of the applet's namespace (~/Building).</summary>
        public string PagePath
        {
            get
            {
                string ns = GetType().Namespace ?? "";
                return "~/" + ns.Substring(ns.LastIndexOf('.') + 1);
            }
        }

        protected virtual string PageUrl { get { return PagePath + "/" + GetType().Name + ".aspx"; } }

        public string DefaultTitle { get; set; }
        public bool IsClean { get; set; }
        public bool PerformToWindow { get; set; }
        public PageValidationMode PageValidationMode { get; set; }

        /// <summary>True while the applet's own view page handles the request (server controls exist).</summary>
        public bool InViewPage { get { return VContext.Page != null; } }

        public IEnumerable<VisualDelegate> ChildDelegates { get { return m_children.ToList(); } }

        #endregion

        #region Overridables

        protected virtual Result SetDefaultValues()
        {
            return Result.Success;
        }

        public virtual Result InitView()
        {
            return Result.Success;
        }

        public virtual Result InitView(object key)
        {
            return InitView();
        }

        protected virtual Result InitialLoad()
        {
            return Result.Success;
        }

        protected virtual void CleanUpStateSettings()
        {
        }

        protected virtual Result RetrieveStateSettings()
        {
            return Result.Success;
        }

        protected virtual void SaveStateSettings(bool final)
        {
        }

        /// <summary>Deletes the rows of gs.DeletedKeys: for a grid bound to a component collection the components too.</summary>
        protected virtual Result DeleteGridRows(GridState gs)
        {
            Result result = Result.Success;
            foreach (object key in gs.DeletedKeys)
            {
                if (gs.IsDone(key))
                {
                    continue;
                }
                IEnumerable collection = BindPath.ReadCollection(CompList, gs.Bind);
                if (collection != null)
                {
                    IComponent item = collection.OfType<IComponent>().FirstOrDefault(c => GridState.SameKey(c.PrimaryKey, key));
                    if (item != null)
                    {
                        result += item.Delete();
                        MethodInfo remove = collection.GetType().GetMethods().FirstOrDefault(m => m.Name == "Remove" && m.GetParameters().Length == 1);
                        if (remove != null)
                        {
                            remove.Invoke(collection, new object[] { item });
                        }
                    }
                }
                gs.RemoveRow(key);
            }
            return result;
        }

        public virtual Result GetMainBusObjPageCollection(out BusObjPageCollection coll)
        {
            coll = new BusObjPageCollection();
            return Result.Success;
        }

        #endregion

        #region State and control values

        public object GetStateValue(string key)
        {
            return key == null ? null : m_state[key];
        }

        public void SaveStateValue(string key, object value)
        {
            m_state[key] = value;
        }

        public void ClearStateValue(string key)
        {
            m_state.Remove(key);
        }

        public object GetControlValue(string controlId)
        {
            string key = ResolveKey(controlId);
            return key == null ? null : VContext.ControlValues[key];
        }

        public object GetControlValueContaining(string idFragment)
        {
            string key = FindKeyContaining(idFragment);
            return key == null ? null : VContext.ControlValues[key];
        }

        public T GetControlValueContaining<T>(string idFragment)
        {
            object value = GetControlValueContaining(idFragment);
            return value is T ? (T)value : default(T);
        }

        public T GetControlValContaining<T>(string idFragment)
        {
            return GetControlValueContaining<T>(idFragment);
        }

        /// <summary>Sets a control value (and the bound component property when the control has a Bind).</summary>
        public Result SetControlValue(string controlId, object value)
        {
            Result result = Result.Success;
            string key = ResolveKey(controlId) ?? controlId;
            if (string.IsNullOrEmpty(key))
            {
                return result;
            }
            VContext.ControlValues[key] = value ?? "";
            if (value is GridState)
            {
                ((GridState)value).Owner = this;
            }
            string bind;
            if (Binds.TryGetValue(key, out bind) && !(value is GridState))
            {
                string error;
                if (!BindPath.Write(CompList, bind, value, out error))
                {
                    result = new Result(2, ResultSeverity.Error, error);
                }
            }
            return result;
        }

        public Result SetControlValueContaining(string idFragment, string value)
        {
            string key = FindKeyContaining(idFragment);
            return key == null ? Result.Success : SetControlValue(key, value);
        }

        public void SetControlAttribute(string controlId, string attribute, object value)
        {
            Page.AddCommand(new CmdSetControlAttribute(controlId, attribute, value));
        }

        public Result ShowControl(string controlId, bool visible)
        {
            return Page.AddCommand(new CmdSetControlAttribute(controlId, "Visible", visible));
        }

        public void SetCurrentTab(string tabPaneId, string tabPageId)
        {
            Page.AddCommand(new CmdSetCurrentTab(tabPaneId, tabPageId));
        }

        /// <summary>Client id of the control with that id on the current page (or among the control values); null when absent.</summary>
        public string GetDecoratedName(string controlId)
        {
            if (string.IsNullOrEmpty(controlId))
            {
                return null;
            }
            if (VContext.Page != null)
            {
                Control control = WebPageHelper.FindById(VContext.Page, controlId);
                return control == null ? null : control.ClientID;
            }
            if (VContext.ControlValues.ContainsKey(controlId))
            {
                return controlId;
            }
            return KeyEndingWith(controlId);
        }

        public Control FindControl(string id)
        {
            return VContext.Page == null || string.IsNullOrEmpty(id) ? null : WebPageHelper.FindById(VContext.Page, id);
        }

        public T FindControl<T>(string id) where T : Control
        {
            return FindControl(id) as T;
        }

        public Result SetValidationMessage(string controlId, string message)
        {
            ValidationMessages[controlId ?? ""] = message;
            return Result.Success;
        }

        /// <summary>False when a validation message is pending or a required control is empty (messages set for those).</summary>
        public bool ValidatePageControls()
        {
            foreach (string key in RequiredControls)
            {
                object value = VContext.ControlValues[key];
                if (value == null || value.ToString().Trim().Length == 0)
                {
                    SetValidationMessage(key, "A value is required.");
                }
            }
            return ValidationMessages.Count == 0;
        }

        private string ResolveKey(string controlId)
        {
            if (string.IsNullOrEmpty(controlId))
            {
                return null;
            }
            if (VContext.ControlValues.ContainsKey(controlId))
            {
                return controlId;
            }
            string decorated = GetDecoratedName(controlId);
            if (decorated != null && VContext.ControlValues.ContainsKey(decorated))
            {
                return decorated;
            }
            return KeyEndingWith(controlId);
        }

        private string KeyEndingWith(string controlId)
        {
            return VContext.ControlValues.Keys.Cast<object>().Select(k => k.ToString()).FirstOrDefault(k => k.EndsWith("_" + controlId));
        }

        private string FindKeyContaining(string idFragment)
        {
            if (string.IsNullOrEmpty(idFragment))
            {
                return null;
            }
            List<string> keys = VContext.ControlValues.Keys.Cast<object>().Select(k => k.ToString()).OrderBy(k => k.Length).ToList();
            return keys.FirstOrDefault(k => k.EndsWith(idFragment)) ?? keys.FirstOrDefault(k => k.Contains(idFragment));
        }

        #endregion

        #region Windows, messages, children

        public Result OpenWindow(string url, int width, int height)
        {
            return PushWindow(url, DefaultTitle, false);
        }

        public Result OpenModalWindow(string url, int width, int height, string title)
        {
            return PushWindow(url, title, true);
        }

        private Result PushWindow(string url, string title, bool modal)
        {
            Windows.Add(new AppletWindow { Url = url, Title = title ?? DefaultTitle, Modal = modal });
            OpenedUrl = url;
            Host.NextUrl = WithAid(url);
            return Result.Success;
        }

        /// <summary>Closes the showing window; the applet's last window closes the applet and calls the opener back with values.</summary>
        public Result CloseModalView(params object[] values)
        {
            return CloseWindow(false, true, null, values ?? new object[0]);
        }

        /// <summary>Closes the showing window and runs methodName(args) on the applet that shows next (this one, or the opener).</summary>
        public Result CloseModalView(string methodName, params object[] args)
        {
            return CloseWindow(false, false, methodName, args ?? new object[0]);
        }

        /// <summary>Closes every window of the applet and calls the opener back with no values.</summary>
        public Result CloseView()
        {
            return CloseWindow(true, true, null, new object[0]);
        }

        /// <summary>Closes every window of the applet; notify calls the opener back with values.</summary>
        public Result CloseView(bool notify, object[] values)
        {
            return CloseWindow(true, notify, null, values ?? new object[0]);
        }

        private Result CloseWindow(bool all, bool notify, string methodName, object[] values)
        {
            Result result = Result.Success;
            if (Windows.Count > 0)
            {
                Windows.RemoveAt(Windows.Count - 1);
            }
            if (all)
            {
                Windows.Clear();
            }
            if (Windows.Count > 0)
            {
                Host.NextUrl = CurrentUrl;
                if (methodName != null)
                {
                    result = CallMethod(methodName, values);
                }
                return result;
            }
            Close();
            VisualApplet parent = Parent;
            Host.NextUrl = parent != null && parent.Windows.Count > 0 ? parent.CurrentUrl : "~/Default.aspx";
            if (parent != null)
            {
                try
                {
                    if (methodName != null)
                    {
                        result = parent.CallMethod(methodName, values);
                    }
                    else if (notify && OnCloseDelegate != null)
                    {
                        result = OnCloseDelegate(values);
                    }
                }
                catch (Exception ex)
                {
                    result = parent.OpenErrorBox(ex);
                }
            }
            return result;
        }

        /// <summary>Removes the applet from its host and its opener's children and cleans up its state.</summary>
        internal void Close()
        {
            if (IsClosed)
            {
                return;
            }
            IsClosed = true;
            Windows.Clear();
            CleanUpStateSettings();
            Host.Remove(this);
            if (Parent != null)
            {
                Parent.m_children.RemoveAll(c => c.AppletID == InstanceId);
            }
        }

        public Result OpenMessageBox(string message)
        {
            Messages.Add(message);
            Host.PendingMessages.Add(message);
            return Result.Success;
        }

        public Result OpenErrorBox(Exception ex)
        {
            return OpenMessageBox("Error: " + (ex == null ? "" : ex.Message));
        }

        /// <summary>
        /// Creates the child applet (this one kept as its opener), runs SetDefaultValues and the InitView
        /// overload that fits args; the browser follows the window it opens. onClose runs when it closes.
        /// </summary>
        public Result CallChildApplet(string moniker, EventDelegate onClose, params object[] args)
        {
            Result result;
            VisualApplet child = Host.Create(moniker);
            child.Parent = this;
            child.OnCloseDelegate = onClose;
            child.VContext.SourceID = VContext.SourceID;
            m_children.Add(new VisualDelegate(moniker, child.InstanceId));
            GridState source = VContext.ControlValues[VContext.SourceID ?? ""] as GridState;
            if (PendingZoomKeys == null && source != null)
            {
                PendingZoomKeys = new ArrayList(source.Rows.Select(r => r.Key).ToList());
            }
            if (PendingZoomKeys != null && child is InfoViewerApplet)
            {
                ((InfoViewerApplet)child).InfoKeys = PendingZoomKeys;
            }
            PendingZoomKeys = null;
            try
            {
                result = child.Start(args);
            }
            catch (Exception ex)
            {
                result = OpenErrorBox(ex);
            }
            if (child.Windows.Count == 0 && !child.IsClosed)
            {
                child.Close();
            }
            return result;
        }

        /// <summary>Keys of the grid a zoom came from, handed to an info viewer child for next/previous.</summary>
        internal ArrayList PendingZoomKeys { get; set; }

        /// <summary>Runs methodName on the opener when it has such a method.</summary>
        public Result CallParentDelegate(string methodName)
        {
            if (Parent != null && Parent.HasMethod(methodName))
            {
                return Parent.CallMethod(methodName);
            }
            return Result.Success;
        }

        /// <summary>Child views read their components on their next render; loaded child collections are read again then.</summary>
        public Result ToChildApplets()
        {
            foreach (DictionaryEntry entry in CompList)
            {
                Component component = entry.Value as Component;
                if (component != null)
                {
                    component.DropChildren();
                }
            }
            return Result.Success;
        }

        /// <summary>Callback for popups of other products: writes the returned value into the control that opened it.</summary>
        public Result SystemPopupClosed(params object[] values)
        {
            if (values != null && values.Length > 0 && VContext.SourceID != null)
            {
                GridState grid = values[0] as GridState;
                object value = grid != null ? grid.SelectedKey : values[0];
                if (value != null)
                {
                    return SetControlValue(VContext.SourceID, Converter.CastToString(value));
                }
            }
            return Result.Success;
        }

        /// <summary>Runs methodName(args) on the applet named by context.AppletID.</summary>
        public static Result CallEventProc(VisualContext context, string methodName, object callback, params object[] args)
        {
            VisualApplet applet = AppletHost.Current.Find(context.AppletID);
            return applet == null ? Result.Success : applet.CallMethod(methodName, args);
        }

        #endregion

        #region Components and strings

        public object NewComponent(string moniker)
        {
            return ServerApplication.NewComponent(moniker, null, CurrentUser);
        }

        public object NewComponent(string moniker, object user)
        {
            return ServerApplication.NewComponent(moniker, null, CurrentUser);
        }

        public T NewComponent<T>()
        {
            return ServerApplication.NewComponent<T>();
        }

        /// <summary>The applet assembly's local string for key (the key itself when there is none).</summary>
        public string LoadLocalString(string key)
        {
            return LocalStrings.Get(GetType().Assembly, key) ?? key;
        }

        /// <summary>Formats the local string of key with args into output.</summary>
        public Result LoadLocalString(ref string output, string key, params object[] args)
        {
            string text = LocalStrings.Get(GetType().Assembly, key);
            if (text == null)
            {
                output = key;
                return new Result(3, ResultSeverity.Warning, "No local string " + key);
            }
            try
            {
                output = args == null || args.Length == 0 ? text : string.Format(text, args);
            }
            catch (FormatException)
            {
                output = text;
            }
            return Result.Success;
        }

        /// <summary>Loads a user control into the tab page tabKey (client id or id); the page reloads it on later requests.</summary>
        public Result FillTab(string sourceId, string tabKey, string ascxPath)
        {
            Control tab = FindControl(tabKey);
            TabPage page = tab as TabPage;
            if (page != null)
            {
                return page.LoadContent(ascxPath);
            }
            LoadedContents[tabKey ?? ""] = ascxPath;
            return Result.Success;
        }

        #endregion
    }

    /// <summary>An applet shown inside a host page of the platform (the calendar).</summary>
    public abstract class ContainedVisualApplet : VisualApplet
    {
    }

    /// <summary>An applet opened by another one (popups).</summary>
    public abstract class ChildVisualApplet : VisualApplet
    {
    }
}
