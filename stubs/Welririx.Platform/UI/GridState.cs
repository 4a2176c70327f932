// Stand-in for the Welririx platform (not the real product): the state of a grid (columns, rows, selection, deleted keys).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Controls
{
    /// <summary>What a grid holds between requests; kept in the applet's control values under the grid's client id.</summary>
    public class GridState
    {
        private readonly List<GridRow> m_rows = new List<GridRow>();
        private readonly List<string> m_selected = new List<string>();
        private readonly HashSet<string> m_done = new HashSet<string>();

        public GridState(string id)
        {
            ID = id;
            Columns = new List<ColumnInfo>();
            DeletedKeys = new ArrayList();
            CanAdd = true;
            CanDelete = true;
        }

        /// <summary>The grid's decorated (client) id.</summary>
        public string ID { get; private set; }

        /// <summary>Component collection the rows come from (CompList id[.property path]); null = rows from AddData.</summary>
        public string Bind { get; set; }
        public string KeyColumn { get; set; }

        /// <summary>Data column the rows are ordered by on AddData.</summary>
        public string SortColumn { get; set; }
        public bool MultiSelect { get; set; }
        public bool CanAdd { get; set; }
        public bool CanDelete { get; set; }
        public List<ColumnInfo> Columns { get; private set; }
        public ArrayList DeletedKeys { get; private set; }

        public IList<GridRow> Rows { get { return m_rows; } }

        public SelectedRowCollection SelectedRows
        {
            get { return new SelectedRowCollection(m_rows.Where(r => m_selected.Contains(KeyText(r.Key))).ToList()); }
        }

        public object SelectedKey
        {
            get
            {
                GridRow row = m_rows.FirstOrDefault(r => m_selected.Contains(KeyText(r.Key)));
                return row == null ? null : row.Key;
            }
        }

        public object[] SelectedKeys
        {
            get { return SelectedRows.Select(r => r.Key).ToArray(); }
        }

        public ColumnInfo AddColumn(string id, string header, string bind)
        {
            ColumnInfo column = new ColumnInfo { ID = id, Header = header, Bind = bind };
            Columns.Add(column);
            return column;
        }

        public Result AddData(DataTablePager table)
        {
            return AddData(table, false);
        }

        /// <summary>Replaces the rows with the table's (every caller passes append false); selections of vanished rows are dropped.</summary>
        public Result AddData(DataTablePager table, bool append)
        {
            m_rows.Clear();
            if (table != null)
            {
                foreach (DataRow dataRow in table.Rows)
                {
                    if (dataRow.RowState == DataRowState.Deleted)
                    {
                        continue;
                    }
                    Hashtable raw = new Hashtable(StringComparer.OrdinalIgnoreCase);
                    foreach (DataColumn dataColumn in table.Columns)
                    {
                        object value = dataRow[dataColumn];
                        raw[dataColumn.ColumnName] = value is DBNull ? null : value;
                        string commonId = table.CommonIdOf(dataColumn.ColumnName);
                        if (!string.IsNullOrEmpty(commonId) && !raw.ContainsKey(commonId))
                        {
                            raw[commonId] = raw[dataColumn.ColumnName];
                        }
                    }
                    AddRow(raw);
                }
            }
            if (SortColumn != null)
            {
                List<GridRow> sorted = m_rows.OrderBy(r => RawValue(r, SortColumn)).ToList();
                m_rows.Clear();
                m_rows.AddRange(sorted);
            }
            KeepExistingSelections();
            return Result.Success;
        }

        /// <summary>Rebuilds the rows from the bound component collection.</summary>
        internal void LoadFrom(IEnumerable collection)
        {
            m_rows.Clear();
            foreach (object item in collection)
            {
                Hashtable raw = new Hashtable(StringComparer.OrdinalIgnoreCase);
                foreach (ColumnInfo column in Columns)
                {
                    object value = BindPath.ReadOnItem(item, column.Bind);
                    raw[column.ID ?? column.Bind] = value;
                    if (column.Bind != null)
                    {
                        raw[column.Bind] = value;
                    }
                }
                IComponent component = item as IComponent;
                object key = component == null ? null : component.PrimaryKey;
                if (KeyColumn != null && raw.ContainsKey(KeyColumn))
                {
                    key = raw[KeyColumn];
                }
                raw["__KEY"] = key;
                AddRow(raw);
            }
            KeepExistingSelections();
        }

        private void AddRow(Hashtable raw)
        {
            GridRow row = new GridRow();
            row.Raw = raw;
            foreach (ColumnInfo column in Columns)
            {
                row.Cells.Add(new GridCell(column, ValueOf(raw, column)));
            }
            row.Key = raw.ContainsKey("__KEY") ? raw["__KEY"] : KeyOf(raw);
            m_rows.Add(row);
        }

        private object KeyOf(Hashtable raw)
        {
            if (KeyColumn != null)
            {
                if (raw.ContainsKey(KeyColumn))
                {
                    return raw[KeyColumn];
                }
                ColumnInfo column = Columns.FirstOrDefault(c => c.ID == KeyColumn);
                if (column != null)
                {
                    return ValueOf(raw, column);
                }
            }
            return m_rows.Count;
        }

        private static object ValueOf(Hashtable raw, ColumnInfo column)
        {
            if (column.Source == "Welririx.Property.AddressColumnsApplet" && raw.ContainsKey(column.Bind + ".Street"))
            {
                return string.Join(", ", new[] { raw[column.Bind + ".Street"], raw[column.Bind + ".City"] }.Where(v => v != null));
            }
            if (column.Bind != null && raw.ContainsKey(column.Bind))
            {
                return raw[column.Bind];
            }
            return column.ID != null && raw.ContainsKey(column.ID) ? raw[column.ID] : null;
        }

        /// <summary>Value of a row's column by data column name, common id or grid column id.</summary>
        public static object RawValue(GridRow row, string column)
        {
            return column != null && row.Raw.ContainsKey(column) ? row.Raw[column] : null;
        }

        public void ClearSelections()
        {
            m_selected.Clear();
        }

        /// <summary>Sets the selection from the keys' text (what the page posts).</summary>
        public void SetSelection(IEnumerable<string> keys)
        {
            m_selected.Clear();
            m_selected.AddRange(keys.Where(k => k != null).Distinct());
        }

        public bool IsSelected(GridRow row)
        {
            return m_selected.Contains(KeyText(row.Key));
        }

        /// <summary>The applet whose control values hold this state (rows of a bound grid are read from its CompList).</summary>
        internal VisualApplet Owner { get; set; }

        /// <summary>Re-reads the rows from the bound component collection.</summary>
        public Result Refresh(bool reload)
        {
            IEnumerable collection = Owner == null ? null : BindPath.ReadCollection(Owner.CompList, Bind);
            if (collection != null)
            {
                LoadFrom(collection);
            }
            return Result.Success;
        }

        /// <summary>Starts a delete of the selected rows: DeletedKeys = their keys.</summary>
        internal void BeginDelete()
        {
            DeletedKeys = new ArrayList(SelectedKeys);
            m_done.Clear();
        }

        internal bool IsDone(object key)
        {
            return !m_done.Add(KeyText(key));
        }

        internal void RemoveRow(object key)
        {
            m_rows.RemoveAll(r => SameKey(r.Key, key));
            m_selected.Remove(KeyText(key));
        }

        public static string KeyText(object key)
        {
            return key == null ? "" : Convert.ToString(key, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static bool SameKey(object a, object b)
        {
            return KeyText(a).Trim() == KeyText(b).Trim();
        }

        private void KeepExistingSelections()
        {
            HashSet<string> keys = new HashSet<string>(m_rows.Select(r => KeyText(r.Key)));
            m_selected.RemoveAll(k => !keys.Contains(k));
        }

        /// <summary>A grid column as the state remembers it.</summary>
        public class ColumnInfo
        {
            public string ID { get; set; }
            public string Header { get; set; }
            public string Bind { get; set; }
            public string Zoom { get; set; }
            public string ZoomColumn { get; set; }
            public bool Hidden { get; set; }

            /// <summary>SourceMoniker of the column: Welririx.Property.AddressColumnsApplet shows the address as "street, city".</summary>
            public string Source { get; set; }
        }

        public class GridRow
        {
            public GridRow()
            {
                Cells = new GridCellCollection();
            }

            public object Key { get; internal set; }
            public GridCellCollection Cells { get; private set; }
            internal Hashtable Raw { get; set; }
        }

        public class GridCell
        {
            public GridCell(ColumnInfo column, object value)
            {
                Column = column;
                Value = value;
            }

            public ColumnInfo Column { get; private set; }
            public object Value { get; set; }
        }

        /// <summary>Cells of a row; also indexed by a column's bind (or id).</summary>
        public class GridCellCollection : List<GridCell>
        {
            public GridCell this[string bindOrId]
            {
                get { return this.FirstOrDefault(c => c.Column.Bind == bindOrId) ?? this.FirstOrDefault(c => c.Column.ID == bindOrId); }
            }
        }

        public class SelectedRowCollection : IEnumerable
        {
            private readonly List<GridRow> m_list;

            internal SelectedRowCollection(List<GridRow> list)
            {
                m_list = list;
            }

            public int Count { get { return m_list.Count; } }
            public GridRow this[int index] { get { return m_list[index]; } }

            public IEnumerator GetEnumerator()
            {
                return m_list.GetEnumerator();
            }

            internal IEnumerable<object> Select(Func<GridRow, object> selector)
            {
                return m_list.Select(selector);
            }
        }
    }
}
