// Stand-in for the Welririx platform (not the real product): the web controls of the views (plain System.Web controls plus Bind/Method).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Controls
{
    public enum DataType { String, Numeric }

    /// <summary>Text box bound to a component property (Bind = "CompList id.Property..."); PopupMethod renders a "..." button.</summary>
    public class EditBox : System.Web.UI.WebControls.TextBox
    {
        public string Bind { get; set; }
        public string Label { get; set; }
        public string PopupMethod { get; set; }
        public bool Required { get; set; }
        internal string ValidationMessage { get; set; }

        internal void RaiseChanged()
        {
            OnTextChanged(EventArgs.Empty);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(Label))
            {
                writer.Write("<label for=\"" + ClientID + "\">" + HttpUtility.HtmlEncode(Label) + (Required ? " *" : "") + "</label> ");
            }
            if (TextMode == System.Web.UI.WebControls.TextBoxMode.MultiLine)
            {
                writer.Write("<textarea name=\"" + UniqueID + "\" id=\"" + ClientID + "\" rows=\"" + Rows + "\" cols=\"" + Columns + "\"" + (ReadOnly ? " readonly=\"readonly\"" : "")
                    + (Enabled ? "" : " disabled=\"disabled\"") + ">\n" + HttpUtility.HtmlEncode(Text) + "</textarea>");
            }
            else
            {
                base.Render(writer);
            }
            if (!string.IsNullOrEmpty(PopupMethod))
            {
                writer.Write(" <input type=\"submit\" name=\"" + UniqueID + "$popup\" value=\"...\" />");
            }
            if (!string.IsNullOrEmpty(ValidationMessage))
            {
                writer.Write(" <span class=\"validation\" style=\"color:red\">" + HttpUtility.HtmlEncode(ValidationMessage) + "</span>");
            }
            writer.Write("<br />");
        }
    }

    public class HTMLComments : EditBox
    {
        public HTMLComments()
        {
            TextMode = System.Web.UI.WebControls.TextBoxMode.MultiLine;
            Rows = 4;
            Columns = 60;
        }
    }

    public class CheckBox : System.Web.UI.WebControls.CheckBox
    {
        public string Bind { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "$present\" value=\"1\" /><br />");
        }
    }

    public class Label : System.Web.UI.WebControls.Label
    {
    }

    public class Header : System.Web.UI.WebControls.Label
    {
        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.H2; } }
    }

    public class TextTemplate : System.Web.UI.WebControls.Label
    {
    }

    /// <summary>Submit button running the public applet method named by Method (with the client id of the control CommandArgument names).</summary>
    public class Button : System.Web.UI.WebControls.Button
    {
        public Button()
        {
            UseSubmitBehavior = true;
            CausesValidation = false;
        }

        public string Method { get; set; }
    }

    public class TextButton : Button
    {
    }

    /// <summary>A panel whose markup Text becomes a fieldset legend.</summary>
    public class GroupBox : System.Web.UI.WebControls.Panel
    {
        public string Text
        {
            get { return GroupingText; }
            set { GroupingText = value; }
        }
    }

    public class NavigationBar : System.Web.UI.WebControls.Panel
    {
    }

    public class SearchGridLayout : System.Web.UI.WebControls.Panel
    {
    }

    public class MapDrawer : System.Web.UI.WebControls.Panel
    {
    }

    public class AttachmentsCtl : System.Web.UI.WebControls.Panel
    {
        public int ViewAccessId { get; set; }
        public int DeleteAccessId { get; set; }
        public int AddAccessId { get; set; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<em>Attachments (not part of the stand-in)</em>");
            base.RenderContents(writer);
        }
    }

    /// <summary>Holds a user control loaded by path (LoadContent); the page reloads it on later requests.</summary>
    public class UserControlContainer : System.Web.UI.WebControls.Panel
    {
        public Result LoadContent(string ascxPath)
        {
            return ContentLoader.Load(this, ascxPath, true);
        }
    }

    /// <summary>Tab pages; only TabPage children are kept (markup whitespace is dropped).</summary>
    [ParseChildren(false)]
    public class TabPane : System.Web.UI.WebControls.Panel
    {
        protected override void AddParsedSubObject(object obj)
        {
            if (obj is TabPage)
            {
                base.AddParsedSubObject(obj);
            }
        }
    }

    /// <summary>A tab: Moniker/Method name the applet rule (Rule_*) that fills it; LoadContent loads a user control.</summary>
    public class TabPage : System.Web.UI.WebControls.Panel
    {
        public string Text
        {
            get { return GroupingText; }
            set { GroupingText = value; }
        }

        public string Moniker { get; set; }
        public string Method { get; set; }
        public string AppletId { get; set; }

        public Result LoadContent(string ascxPath)
        {
            return ContentLoader.Load(this, ascxPath, true);
        }
    }

    /// <summary>From/to criteria for one bind.</summary>
    public class SearchRangeValue
    {
        public SearchRangeValue(string from, string to)
        {
            From = from ?? "";
            To = to ?? "";
        }

        public string From { get; private set; }
        public string To { get; private set; }
    }

    public class SearchRange : System.Web.UI.WebControls.WebControl
    {
        public string Bind { get; set; }
        public string Label { get; set; }
        internal SearchRangeValue Value { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            SearchRangeValue value = Value ?? new SearchRangeValue("", "");
            writer.Write("<span id=\"" + ClientID + "\">" + HttpUtility.HtmlEncode(Label ?? ID) + " from <input type=\"text\" name=\"" + UniqueID + "$from\" value=\""
                + HttpUtility.HtmlAttributeEncode(value.From) + "\" /> to <input type=\"text\" name=\"" + UniqueID + "$to\" value=\""
                + HttpUtility.HtmlAttributeEncode(value.To) + "\" /></span><br />");
        }
    }

    /// <summary>A grid column (markup child of Grid, or built by code).</summary>
    public class GridColumn : System.Web.UI.Control
    {
        public GridColumn()
        {
        }

        public GridColumn(string id, string header, string bind)
        {
            ID = id;
            Header = header;
            Bind = bind;
        }

        public string Header { get; set; }
        public string Bind { get; set; }
        public string Zoom { get; set; }
        public string ZoomColumn { get; set; }
        public DataType DataType { get; set; }
        public int DecimalPlaces { get; set; }
        public string Moniker { get; set; }
        public string SourceMoniker { get; set; }
        public string SourceMode { get; set; }
        public int Width { get; set; }
        private bool m_hideAlways;

        /// <summary>Markup sets it once; a change by code afterwards sticks in the grid's state for the later requests.</summary>
        public bool HideAlways
        {
            get { return m_hideAlways; }
            set
            {
                m_hideAlways = value;
                Grid grid = Parent as Grid;
                GridState.ColumnInfo column = grid == null ? null : grid.State.Columns.FirstOrDefault(c => c.ID == ID);
                if (column != null)
                {
                    column.Hidden = value;
                }
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
        }
    }

    /// <summary>
    /// A grid rendered from its GridState: a select box per row, zoom buttons on zoom columns, a delete button
    /// when AllowDelete. Bind names a component collection (rows re-read on each render); otherwise rows come from AddData.
    /// </summary>
    [ParseChildren(false)]
    public class Grid : System.Web.UI.WebControls.WebControl
    {
        private readonly List<GridColumn> m_columns = new List<GridColumn>();
        private GridState m_state;

        public string Bind { get; set; }
        public string KeyColumn { get; set; }
        public bool MultiSelect { get; set; }
        public bool AllowDelete { get; set; }

        /// <summary>Applet method run when the selection changes (the select boxes then submit the form).</summary>
        public string SelectMethod { get; set; }
        public bool UseBindForId { get; set; }
        public string SortColumn { get; set; }
        public int ViewAccessID { get; set; }
        public int DeleteAccessID { get; set; }
        public int AddAccessID { get; set; }

        public List<GridColumn> Columns { get { return m_columns; } }

        /// <summary>The state kept in the applet's control values under this grid's client id.</summary>
        public GridState State
        {
            get
            {
                if (m_state == null)
                {
                    Page page = base.Page as Page;
                    VisualApplet applet = page == null ? null : page.CurrentApplet;
                    if (applet != null)
                    {
                        m_state = applet.VContext.ControlValues[ClientID] as GridState;
                    }
                    if (m_state == null)
                    {
                        m_state = new GridState(ClientID);
                        if (applet != null)
                        {
                            applet.VContext.ControlValues[ClientID] = m_state;
                        }
                    }
                }
                if (m_state.Owner == null && base.Page is Page)
                {
                    m_state.Owner = ((Page)base.Page).CurrentApplet;
                }
                SyncColumns();
                return m_state;
            }
        }

        public Result AddData(DataTablePager table)
        {
            return State.AddData(table);
        }

        protected override void AddParsedSubObject(object obj)
        {
            GridColumn column = obj as GridColumn;
            if (column != null)
            {
                m_columns.Add(column);
                Controls.Add(column);
            }
        }

        /// <summary>Columns of the control win; a grid with none (built by code earlier) gets them back from its state.</summary>
        private void SyncColumns()
        {
            GridState state = m_state;
            state.Bind = Bind ?? state.Bind;
            state.KeyColumn = KeyColumn ?? state.KeyColumn;
            state.SortColumn = SortColumn ?? state.SortColumn;
            state.MultiSelect = MultiSelect || state.MultiSelect;
            if (m_columns.Count > 0)
            {
                bool same = state.Columns.Count == m_columns.Count && state.Columns.Select(c => c.ID).SequenceEqual(m_columns.Select(c => c.ID));
                if (!same)
                {
                    state.Columns.Clear();
                    foreach (GridColumn c in m_columns)
                    {
                        state.Columns.Add(new GridState.ColumnInfo { ID = c.ID, Header = c.Header, Bind = c.Bind ?? "", Zoom = c.Zoom, ZoomColumn = c.ZoomColumn, Hidden = c.HideAlways, Source = c.SourceMoniker });
                    }
                }
            }
            else
            {
                foreach (GridState.ColumnInfo c in state.Columns)
                {
                    m_columns.Add(new GridColumn(c.ID, c.Header, c.Bind) { Zoom = c.Zoom, ZoomColumn = c.ZoomColumn, HideAlways = c.Hidden, SourceMoniker = c.Source });
                }
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            GridState state = State;
            List<GridState.ColumnInfo> shown = state.Columns.Where(c => !c.Hidden).ToList();
            writer.Write("<div id=\"" + ClientID + "_Outer\"><input type=\"hidden\" name=\"" + UniqueID + "$present\" value=\"1\" />");
            writer.Write("<table id=\"" + ClientID + "\" border=\"1\" cellspacing=\"0\" cellpadding=\"3\"><tr><th></th>");
            foreach (GridState.ColumnInfo column in shown)
            {
                writer.Write("<th>" + HttpUtility.HtmlEncode(column.Header ?? column.ID) + "</th>");
            }
            writer.Write("</tr>");
            string submit = string.IsNullOrEmpty(SelectMethod) ? "" : " onclick=\"this.form.submit()\"";
            for (int r = 0; r < state.Rows.Count; r++)
            {
                GridState.GridRow row = state.Rows[r];
                writer.Write("<tr><td><input type=\"" + (state.MultiSelect ? "checkbox" : "radio") + "\" name=\"" + UniqueID + "$sel\" value=\""
                    + HttpUtility.HtmlAttributeEncode(GridState.KeyText(row.Key)) + "\"" + (state.IsSelected(row) ? " checked=\"checked\"" : "") + submit + " /></td>");
                foreach (GridState.ColumnInfo column in shown)
                {
                    int c = state.Columns.IndexOf(column);
                    GridState.GridCell cell = row.Cells.FirstOrDefault(x => x.Column.ID == column.ID && x.Column.Bind == column.Bind);
                    string text = HttpUtility.HtmlEncode(BindPath.Format(cell == null ? null : cell.Value));
                    if (!string.IsNullOrEmpty(column.Zoom))
                    {
                        writer.Write("<td><button type=\"submit\" name=\"wrzoom\" value=\"" + ClientID + "|" + c + "|" + r + "\">" + (text.Length == 0 ? "&gt;" : text) + "</button></td>");
                    }
                    else
                    {
                        writer.Write("<td>" + text + "</td>");
                    }
                }
                writer.Write("</tr>");
            }
            writer.Write("</table>");
            if (AllowDelete && state.CanDelete && DeleteAccessID != -1)
            {
                writer.Write("<input type=\"submit\" name=\"" + UniqueID + "$del\" value=\"Delete selected\" />");
            }
            writer.Write("</div>");
        }
    }

    /// <summary>Loads user controls into containers and remembers them in the applet so later requests reload them.</summary>
    internal static class ContentLoader
    {
        public static Result Load(System.Web.UI.Control container, string ascxPath, bool remember)
        {
            Result result = Result.Success;
            Page page = container.Page as Page;
            try
            {
                container.Controls.Clear();
                System.Web.UI.Control content = container.Page.LoadControl(ascxPath);
                content.ID = container.ID + "_uc";
                container.Controls.Add(content);
                if (page != null && page.CurrentApplet != null)
                {
                    if (remember)
                    {
                        page.CurrentApplet.LoadedContents[container.ClientID] = ascxPath;
                    }
                    page.RegisterControls(content, false);
                }
            }
            catch (Exception ex)
            {
                result = new Result(4, ResultSeverity.Error, "Cannot load " + ascxPath + ": " + ex.Message, ex);
            }
            return result;
        }
    }
}
