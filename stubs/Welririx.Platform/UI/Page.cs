// Stand-in for the Welririx platform (not the real product): the view page base and its request flow.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// A view page. Each request: find the applet by aid (or create the one named by Applet), copy posted values
    /// into the control values and bound component properties, run InitialLoad on a window's first load (then the
    /// tabs' Rule_ methods), run the clicked button / grid delete / zoom, follow a window the applet opened or
    /// closed; otherwise fill the controls from the components, apply the page commands and show the messages.
    /// </summary>
    public class Page : System.Web.UI.Page
    {
        private bool m_redirecting;

        /// <summary>Boxes whose text the last post refused: their text is written and checked again even when unchanged.</summary>
        private HashSet<string> m_refused = new HashSet<string>();

        public string HeaderTitle { get; set; }

        /// <summary>Moniker of the applet the page creates when it is opened without aid.</summary>
        public string Applet { get; set; }

        public VisualApplet CurrentApplet { get; private set; }

        /// <summary>False for platform pages that work without an applet (home, messages).</summary>
        protected virtual bool NeedsApplet { get { return true; } }

        protected AppletHost Host { get { return AppletHost.Current; } }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            CurrentApplet = Host.Find(Request.QueryString["aid"]);
            if (CurrentApplet == null)
            {
                if (!string.IsNullOrEmpty(Applet))
                {
                    VisualApplet applet = Host.Create(Applet);
                    Host.NextUrl = null;
                    RunSafely(applet, () => applet.Start());
                    if (applet.Windows.Count == 0)
                    {
                        applet.Windows.Add(new AppletWindow { Url = Request.AppRelativeCurrentExecutionFilePath, Title = HeaderTitle });
                    }
                    Redirect(Host.NextUrl ?? applet.CurrentUrl);
                }
                else if (NeedsApplet)
                {
                    Host.PendingMessages.Add("This window's applet is no longer open (" + Request.QueryString["aid"] + ").");
                    Redirect("~/Message.aspx");
                }
                return;
            }
            CurrentApplet.VContext.Page = this;
            AppletWindow top = CurrentApplet.Windows.LastOrDefault();
            if (top == null || !SamePath(top.Url, Request.AppRelativeCurrentExecutionFilePath))
            {
                CurrentApplet.Windows.Add(new AppletWindow { Url = Request.AppRelativeCurrentExecutionFilePath, Title = HeaderTitle });
            }
            RestoreContents();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (CurrentApplet == null || m_redirecting)
            {
                return;
            }
            VisualApplet applet = CurrentApplet;
            bool post = Request.HttpMethod == "POST";
            RunSafely(applet, () => applet.RunRetrieveStateSettings());
            if (post)
            {
                m_refused = new HashSet<string>(applet.ValidationMessages.Keys);
                applet.ValidationMessages.Clear();
            }
            List<string> selectionChanged = RegisterControls(this, post);
            AppletWindow top = applet.Windows.LastOrDefault();
            if (top != null && !top.Loaded)
            {
                top.Loaded = true;
                RunSafely(applet, () => applet.RunInitialLoad());
                RunTabRules();
                RegisterControls(this, false);
                KeepFirstLoadChanges();
            }
            if (post)
            {
                HandlePost(selectionChanged);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!m_redirecting && Host.NextUrl != null)
            {
                string target = Host.NextUrl;
                Host.NextUrl = null;
                Redirect(target);
            }
            if (m_redirecting)
            {
                return;
            }
            if (CurrentApplet != null)
            {
                RegisterControls(this, false);
                Fill();
                ApplyCommands();
                RunSafely(CurrentApplet, () => { CurrentApplet.RunSaveStateSettings(false); return Result.Success; });
            }
            InsertTop(TopHtml());
            base.OnPreRender(e);
        }

        protected override void OnUnload(EventArgs e)
        {
            if (CurrentApplet != null && CurrentApplet.VContext.Page == this)
            {
                CurrentApplet.VContext.Page = null;
            }
            base.OnUnload(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!m_redirecting)
            {
                base.Render(writer);
            }
        }

        /// <summary>Extra html at the top of the form (title, toolbar, messages).</summary>
        protected virtual string TopHtml()
        {
            StringBuilder html = new StringBuilder();
            string title = HeaderTitle;
            AppletWindow top = CurrentApplet == null ? null : CurrentApplet.Windows.LastOrDefault();
            if (string.IsNullOrEmpty(title) && top != null)
            {
                title = top.Title;
            }
            html.Append("<p><a href=\"" + ResolveUrl("~/Default.aspx") + "\">Home</a></p>");
            if (!string.IsNullOrEmpty(title))
            {
                html.Append("<h1>" + HttpUtility.HtmlEncode(title) + "</h1>");
            }
            List<string> messages = Host.PendingMessages.ToList();
            Host.PendingMessages.Clear();
            if (CurrentApplet != null)
            {
                foreach (KeyValuePair<string, string> pair in CurrentApplet.ValidationMessages)
                {
                    if (pair.Key.Length == 0 || !(WebPageHelper.FindById(this, pair.Key) is EditBox))
                    {
                        messages.Add(pair.Value);
                    }
                }
            }
            if (messages.Count > 0)
            {
                html.Append("<div class=\"messages\" style=\"border:1px solid #c00;padding:4px\">");
                foreach (string message in messages)
                {
                    html.Append("<p class=\"message\">" + HttpUtility.HtmlEncode(message) + "</p>");
                }
                html.Append("</div>");
            }
            return html.ToString();
        }

        /// <summary>Platform pages handle their own posted fields here (after the page's buttons).</summary>
        protected virtual void HandleSitePost()
        {
        }

        /// <summary>Runs an applet call; a failure's description or an exception becomes a message.</summary>
        protected Result RunSafely(VisualApplet applet, Func<Result> call)
        {
            Result result;
            try
            {
                result = call() ?? Result.Success;
                if (!result.IsSuccess && !string.IsNullOrEmpty(result.Description))
                {
                    Host.PendingMessages.Add(result.Description);
                }
            }
            catch (Exception ex)
            {
                result = new Result(5, ResultSeverity.Error, ex.Message, ex);
                applet.OpenErrorBox(ex);
            }
            return result;
        }

        protected void Redirect(string url)
        {
            m_redirecting = true;
            Response.Redirect(ResolveUrl(url), false);
            Context.ApplicationInstance.CompleteRequest();
        }

        private static bool SamePath(string url, string path)
        {
            string a = url.Split('?')[0];
            return string.Equals(a, path, StringComparison.OrdinalIgnoreCase);
        }

        private void RestoreContents()
        {
            for (int pass = 0; pass < 3; pass++)
            {
                bool loaded = false;
                foreach (KeyValuePair<string, string> pair in CurrentApplet.LoadedContents.ToList())
                {
                    System.Web.UI.Control container = WebPageHelper.All(this).FirstOrDefault(c => c.ID != null && c.ClientID == pair.Key);
                    if (container != null && !container.Controls.OfType<System.Web.UI.Control>().Any(c => c.ID == container.ID + "_uc"))
                    {
                        ContentLoader.Load(container, pair.Value, false);
                        loaded = true;
                    }
                }
                if (!loaded)
                {
                    break;
                }
            }
        }

        /// <summary>Puts each value control in the control values (posted value on a post; else its current value when absent).</summary>
        internal List<string> RegisterControls(System.Web.UI.Control root, bool post)
        {
            List<string> selectionChanged = new List<string>();
            VisualApplet applet = CurrentApplet;
            if (applet == null)
            {
                return selectionChanged;
            }
            System.Collections.Hashtable values = applet.VContext.ControlValues;
            foreach (System.Web.UI.Control control in WebPageHelper.All(root).ToList())
            {
                if (control.ID == null)
                {
                    continue;
                }
                string key = control.ClientID;
                EditBox edit = control as EditBox;
                CheckBox check = control as CheckBox;
                SearchRange range = control as SearchRange;
                Grid grid = control as Grid;
                if (edit != null)
                {
                    Remember(applet, key, edit.Bind, edit.Required);
                    string posted = post && Request.Form[edit.UniqueID] != null ? Request.Form[edit.UniqueID].Replace("\r\n", "\n") : null;
                    if (posted != null)
                    {
                        string previous = values[key] as string ?? "";
                        values[key] = posted;
                        if (posted != previous || m_refused.Contains(key))
                        {
                            WriteBound(applet, key, edit.Bind, posted);
                            edit.RaiseChanged();
                        }
                    }
                    else if (!values.ContainsKey(key))
                    {
                        values[key] = HasComponent(applet, edit.Bind) ? BindPath.Format(BindPath.Read(applet.CompList, edit.Bind)) : edit.Text ?? "";
                    }
                }
                else if (check != null)
                {
                    Remember(applet, key, check.Bind, false);
                    if (post && Request.Form[check.UniqueID + "$present"] != null)
                    {
                        bool posted = Request.Form[check.UniqueID] != null;
                        bool changed = !(values[key] is bool) || (bool)values[key] != posted;
                        values[key] = posted;
                        if (changed)
                        {
                            WriteBound(applet, key, check.Bind, posted);
                        }
                    }
                    else if (!values.ContainsKey(key))
                    {
                        object bound = HasComponent(applet, check.Bind) ? BindPath.Read(applet.CompList, check.Bind) : null;
                        values[key] = bound is bool ? (bool)bound : check.Checked;
                    }
                }
                else if (range != null)
                {
                    Remember(applet, key, range.Bind, false);
                    if (post && Request.Form[range.UniqueID + "$from"] != null)
                    {
                        values[key] = new SearchRangeValue(Request.Form[range.UniqueID + "$from"], Request.Form[range.UniqueID + "$to"]);
                    }
                    else if (!values.ContainsKey(key))
                    {
                        values[key] = new SearchRangeValue("", "");
                    }
                }
                else if (grid != null)
                {
                    GridState state = grid.State;
                    if (post && Request.Form[grid.UniqueID + "$present"] != null)
                    {
                        string[] selected = Request.Form.GetValues(grid.UniqueID + "$sel") ?? new string[0];
                        string before = string.Join("|", state.SelectedRows.Cast<GridState.GridRow>().Select(r => GridState.KeyText(r.Key)));
                        state.SetSelection(selected);
                        string after = string.Join("|", state.SelectedRows.Cast<GridState.GridRow>().Select(r => GridState.KeyText(r.Key)));
                        if (before != after && !string.IsNullOrEmpty(grid.SelectMethod))
                        {
                            selectionChanged.Add(grid.SelectMethod + "|" + key);
                        }
                    }
                }
            }
            return selectionChanged;
        }

        /// <summary>The browser keeps what the first load hid or disabled; later renders of the page redo it by command.</summary>
        private void KeepFirstLoadChanges()
        {
            foreach (System.Web.UI.WebControls.WebControl control in WebPageHelper.All(this).OfType<System.Web.UI.WebControls.WebControl>().Where(c => c.ID != null).ToList())
            {
                foreach (CmdSetControlAttribute command in new[] { new CmdSetControlAttribute(control.ClientID, "Visible", false), new CmdSetControlAttribute(control.ClientID, "Enabled", false) })
                {
                    bool changed = command.Attribute == "Visible" ? !control.Visible && control.Parent.Visible : !control.Enabled;
                    if (changed && !CurrentApplet.ClientCommands.Any(c => c.Key == command.Key))
                    {
                        CurrentApplet.Page.AddCommand(command);
                    }
                }
            }
        }

        private static void Remember(VisualApplet applet, string key, string bind, bool required)
        {
            if (!string.IsNullOrEmpty(bind))
            {
                applet.Binds[key] = bind;
            }
            if (required && !applet.RequiredControls.Contains(key))
            {
                applet.RequiredControls.Add(key);
            }
        }

        private static bool HasComponent(VisualApplet applet, string bind)
        {
            return !string.IsNullOrEmpty(bind) && bind.Contains(".") && applet.CompList.GetByID(bind.Split('.')[0]) != null;
        }

        private static void WriteBound(VisualApplet applet, string key, string bind, object value)
        {
            string error;
            if (HasComponent(applet, bind) && !BindPath.Write(applet.CompList, bind, value, out error))
            {
                applet.SetValidationMessage(key, error);
            }
        }

        /// <summary>Runs the Rule_* method of each tab page that names this applet (keys[0] = the tab's client id).</summary>
        private void RunTabRules()
        {
            foreach (TabPage tab in WebPageHelper.All(this).OfType<TabPage>().ToList())
            {
                if (tab.Moniker == CurrentApplet.Moniker && tab.Method != null && tab.Method.StartsWith("Rule_") && CurrentApplet.HasMethod(tab.Method))
                {
                    CurrentApplet.VContext.SourceID = tab.ClientID;
                    TabPage target = tab;
                    RunSafely(CurrentApplet, () => CurrentApplet.CallMethod(target.Method, target.ClientID));
                }
            }
        }

        private void HandlePost(List<string> selectionChanged)
        {
            VisualApplet applet = CurrentApplet;
            foreach (System.Web.UI.Control control in WebPageHelper.All(this).ToList())
            {
                Button button = control as Button;
                EditBox edit = control as EditBox;
                Grid grid = control as Grid;
                if (button != null && Request.Form[button.UniqueID] != null && !string.IsNullOrEmpty(button.Method))
                {
                    if (button.Method == "UpdateRule" && applet.ValidationMessages.Count > 0)
                    {
                        // As in the platform's update flow, a record with a refused posted value is not updated.
                        continue;
                    }
                    applet.VContext.SourceID = button.ClientID;
                    System.Web.UI.Control argument = string.IsNullOrEmpty(button.CommandArgument) ? null : WebPageHelper.FindById(this, button.CommandArgument);
                    RunSafely(applet, () => argument == null ? applet.CallMethod(button.Method) : applet.CallMethod(button.Method, argument.ClientID));
                }
                else if (edit != null && Request.Form[edit.UniqueID + "$popup"] != null)
                {
                    applet.VContext.SourceID = edit.ClientID;
                    RunSafely(applet, () => applet.CallMethod(edit.PopupMethod));
                }
                else if (grid != null && Request.Form[grid.UniqueID + "$del"] != null)
                {
                    GridState state = grid.State;
                    state.BeginDelete();
                    applet.VContext.SourceID = grid.ClientID;
                    if (state.DeletedKeys.Count > 0)
                    {
                        RunSafely(applet, () => applet.RunDeleteGridRows(state));
                    }
                }
            }
            foreach (string changed in selectionChanged)
            {
                string[] parts = changed.Split('|');
                applet.VContext.SourceID = parts[1];
                RunSafely(applet, () => applet.CallMethod(parts[0]));
            }
            string zoom = Request.Form["wrzoom"];
            if (zoom != null)
            {
                Zoom(zoom);
            }
            string info = Request.Form["wrinfo"];
            InfoViewerApplet viewer = applet as InfoViewerApplet;
            if (info != null && viewer != null)
            {
                applet.VContext.SourceID = "wrinfo";
                if (info == "Next")
                {
                    RunSafely(applet, () => viewer.MoveNext());
                }
                else if (info == "Previous")
                {
                    RunSafely(applet, () => viewer.MovePrevious());
                }
                else if (info == "Edit" && this is InfoViewerPage)
                {
                    RunSafely(applet, () => viewer.InfoEditButtonClicked(((InfoViewerPage)this).EditApplet));
                }
            }
            HandleSitePost();
        }

        /// <summary>Zoom button: "grid client id|column index|row index" -> CallChildApplet(column.Zoom, null, zoom column value).</summary>
        private void Zoom(string zoom)
        {
            string[] parts = zoom.Split('|');
            int column, row;
            GridState state = parts.Length == 3 ? CurrentApplet.VContext.ControlValues[parts[0]] as GridState : null;
            if (state == null || !int.TryParse(parts[1], out column) || !int.TryParse(parts[2], out row) || column >= state.Columns.Count || row >= state.Rows.Count)
            {
                return;
            }
            GridState.ColumnInfo info = state.Columns[column];
            Func<GridState.GridRow, object> valueOf = r =>
            {
                object v = GridState.RawValue(r, info.ZoomColumn);
                if (v == null)
                {
                    GridState.GridCell cell = r.Cells[info.Bind] ?? r.Cells[info.ID];
                    v = cell == null ? null : cell.Value;
                }
                return v;
            };
            CurrentApplet.VContext.SourceID = parts[0];
            CurrentApplet.PendingZoomKeys = new System.Collections.ArrayList(state.Rows.Select(valueOf).ToList());
            object value = valueOf(state.Rows[row]);
            RunSafely(CurrentApplet, () => CurrentApplet.CallChildApplet(info.Zoom, null, value));
        }

        /// <summary>Bound controls show their component's value; others their control value.</summary>
        private void Fill()
        {
            VisualApplet applet = CurrentApplet;
            System.Collections.Hashtable values = applet.VContext.ControlValues;
            foreach (System.Web.UI.Control control in WebPageHelper.All(this).ToList())
            {
                if (control.ID == null)
                {
                    continue;
                }
                string key = control.ClientID;
                EditBox edit = control as EditBox;
                CheckBox check = control as CheckBox;
                SearchRange range = control as SearchRange;
                Grid grid = control as Grid;
                if (edit != null)
                {
                    if (HasComponent(applet, edit.Bind) && !applet.ValidationMessages.ContainsKey(key))
                    {
                        values[key] = BindPath.Format(BindPath.Read(applet.CompList, edit.Bind));
                    }
                    edit.Text = values[key] as string ?? "";
                    string message;
                    edit.ValidationMessage = applet.ValidationMessages.TryGetValue(key, out message) ? message : null;
                }
                else if (check != null)
                {
                    object bound = HasComponent(applet, check.Bind) ? BindPath.Read(applet.CompList, check.Bind) : null;
                    if (bound is bool)
                    {
                        values[key] = bound;
                    }
                    check.Checked = values[key] is bool && (bool)values[key];
                }
                else if (range != null)
                {
                    range.Value = values[key] as SearchRangeValue;
                }
                else if (grid != null)
                {
                    GridState state = grid.State;
                    System.Collections.IEnumerable collection = BindPath.ReadCollection(applet.CompList, state.Bind);
                    if (collection != null)
                    {
                        state.LoadFrom(collection);
                    }
                }
            }
        }

        private void ApplyCommands()
        {
            foreach (ClientCommand command in CurrentApplet.ClientCommands.ToList())
            {
                System.Web.UI.Control target = string.IsNullOrEmpty(command.Target) ? null : WebPageHelper.FindById(this, command.Target);
                CmdSetInternalButtonDisabled disable = command as CmdSetInternalButtonDisabled;
                CmdShowTab showTab = command as CmdShowTab;
                CmdSetControlAttribute attribute = command as CmdSetControlAttribute;
                CmdSetActionButtonCommandsVisibility visibility = command as CmdSetActionButtonCommandsVisibility;
                if (disable != null && target is System.Web.UI.WebControls.WebControl)
                {
                    ((System.Web.UI.WebControls.WebControl)target).Enabled = !disable.Disabled;
                }
                else if (showTab != null && target != null)
                {
                    target.Visible = showTab.Visible;
                }
                else if (visibility != null && target != null)
                {
                    target.Visible = visibility.Visible;
                }
                else if (attribute != null && target != null)
                {
                    ApplyAttribute(target, attribute.Attribute, attribute.Value);
                }
                else if (command is CmdUpdateRecordSuccess)
                {
                    Host.PendingMessages.Add("The record was saved.");
                }
                if (command.OneShot)
                {
                    CurrentApplet.ClientCommands.Remove(command);
                }
            }
        }

        private static void ApplyAttribute(System.Web.UI.Control target, string attribute, object value)
        {
            bool flag = value is bool && (bool)value;
            if (attribute == "Visible" || attribute == "CanView")
            {
                target.Visible = flag;
            }
            else if (attribute == "Enabled" && target is System.Web.UI.WebControls.WebControl)
            {
                ((System.Web.UI.WebControls.WebControl)target).Enabled = flag;
            }
            else if (attribute == "Required" && target is EditBox)
            {
                ((EditBox)target).Required = flag;
            }
        }

        private void InsertTop(string html)
        {
            System.Web.UI.Control parent = (System.Web.UI.Control)Form ?? this;
            parent.Controls.AddAt(0, new LiteralControl(html));
        }
    }

    /// <summary>A record viewer page: adds the Previous / Next (/ Edit when EditApplet is set) toolbar.</summary>
    public class InfoViewerPage : Page
    {
        /// <summary>Moniker of the edit applet the Edit button opens (InfoEditButtonClicked); none = no Edit button.</summary>
        public string EditApplet { get; set; }

        /// <summary>The toolbar's Previous/Next are left out when the view has buttons with Method MovePrevious/MoveNext.</summary>
        protected override string TopHtml()
        {
            bool ownButtons = WebPageHelper.All(this).OfType<Button>().Any(b => b.Method == "MoveNext");
            string toolbar = (ownButtons ? "" : "<input type=\"submit\" name=\"wrinfo\" value=\"Previous\" /> <input type=\"submit\" name=\"wrinfo\" value=\"Next\" />")
                + (string.IsNullOrEmpty(EditApplet) ? "" : " <input type=\"submit\" name=\"wrinfo\" value=\"Edit\" />");
            return base.TopHtml() + (toolbar.Length == 0 ? "" : "<div class=\"infoviewer\">" + toolbar + "</div>");
        }
    }
}
