// Stand-in for the Welririx platform (not the real product): components persisted through attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    public interface IReadOnlyComponent
    {
        Provider GetProvider();
    }

    public interface IComponent : IReadOnlyComponent
    {
        object PrimaryKey { get; set; }
        bool IsLoaded { get; }
        UserInfo UserInfo { get; }
        Result LoadByKey();
        Result Load();
        Result Load(DBOperativeCollection where);
        Result Update();
        Result Add();
        Result Delete();
        Result Clear();
        object GetOriginalDataValue(string propertyName);
    }

    /// <summary>
    /// A row of the table named by [Table]; [Column] properties are its columns (an IComponent-typed one is a reference
    /// holding the referenced key), [Collection] properties the child rows whose column holds this key.
    /// </summary>
    public abstract class Component : IComponent
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
        private Dictionary<string, object> m_original = new Dictionary<string, object>();
        private readonly Dictionary<string, IComponent> m_references = new Dictionary<string, IComponent>();
        private readonly Dictionary<string, object> m_collections = new Dictionary<string, object>();
        private UserInfo m_userInfo;
        private object m_loadedKey;
        private bool m_touched;
        private bool m_loading;

        internal ComponentMap Map { get { return ComponentMap.For(GetType()); } }

        internal void SetUser(UserInfo userInfo)
        {
            m_userInfo = userInfo;
        }

        public UserInfo UserInfo
        {
            get { return m_userInfo ?? (m_userInfo = new UserInfo()); }
        }

        public Provider GetProvider()
        {
            return UserInfo.UsersDefaultProvider;
        }

        protected Provider Provider { get { return GetProvider(); } }

        public bool IsLoaded
        {
            get
            {
                LoadLazily();
                return LoadedFlag;
            }
        }

        internal bool LoadedFlag { get; set; }

        public virtual object PrimaryKey
        {
            get
            {
                PropMap key = Map.Key;
                return key == null ? null : ReadValue(key);
            }
            set
            {
                PropMap key = Map.Key;
                if (key != null)
                {
                    WriteValue(key, value == null ? null : DbValues.FromDb(DbValues.ToDb(value), key.Type, key.ValueType == typeof(string)));
                }
            }
        }

        /// <summary>Reads a property: a reference is never null (created with its key, loads lazily); a collection is bound to this key (it loads when first read).</summary>
        protected T Get<T>([CallerMemberName] string name = null)
        {
            PropMap prop = Map.Find(name);
            if (prop == null)
            {
                object plain;
                return m_values.TryGetValue(name, out plain) && plain != null ? (T)plain : Default<T>();
            }
            if (prop.IsReference)
            {
                return (T)GetReference(prop);
            }
            if (prop.IsCollection)
            {
                return (T)GetCollection(prop);
            }
            if (!prop.IsKey)
            {
                LoadLazily();
            }
            return (T)ReadValue(prop);
        }

        private static T Default<T>()
        {
            return typeof(T) == typeof(string) ? (T)(object)"" : default(T);
        }

        protected void Set<T>(T value, [CallerMemberName] string name = null)
        {
            PropMap prop = Map.Find(name);
            if (prop == null)
            {
                m_values[name] = value;
                return;
            }
            if (prop.IsReference)
            {
                IComponent component = value as IComponent;
                if (component == null)
                {
                    m_references.Remove(prop.Name);
                    m_values[prop.Name] = null;
                }
                else
                {
                    m_references[prop.Name] = component;
                }
                m_touched = true;
                return;
            }
            WriteValue(prop, value);
        }

        private object ReadValue(PropMap prop)
        {
            object value;
            if (m_values.TryGetValue(prop.Name, out value) && value != null)
            {
                return value;
            }
            return DbValues.FromDb(null, prop.Type, prop.IsKey);
        }

        private void WriteValue(PropMap prop, object value)
        {
            if (prop.IsKey)
            {
                if (!DbValues.KeyEquals(ReadValue(prop), value))
                {
                    // A new key: the next read of another property loads that record (unless values are set first).
                    if (LoadedFlag)
                    {
                        LoadedFlag = false;
                        m_touched = false;
                    }
                    m_loadedKey = null;
                }
            }
            else
            {
                m_touched = true;
            }
            m_values[prop.Name] = value;
        }

        private object GetReference(PropMap prop)
        {
            IComponent component;
            if (!m_references.TryGetValue(prop.Name, out component))
            {
                LoadLazily();
                if (!m_references.TryGetValue(prop.Name, out component))
                {
                    component = ServerApplication.Create(ServerApplication.FindComponentType(prop.Type) ?? Fail(prop), m_userInfo) as IComponent;
                    object key;
                    if (m_values.TryGetValue(prop.Name, out key) && key != null)
                    {
                        component.PrimaryKey = key;
                    }
                    m_references[prop.Name] = component;
                }
            }
            return component;
        }

        private static Type Fail(PropMap prop)
        {
            throw new InvalidOperationException("No component class for " + prop.Type.FullName + " (property " + prop.Name + ").");
        }

        private object GetCollection(PropMap prop)
        {
            object collection;
            if (!m_collections.TryGetValue(prop.Name, out collection))
            {
                collection = ServerApplication.Create(ServerApplication.FindComponentType(prop.Type) ?? Fail(prop), m_userInfo);
                IParentBound bound = collection as IParentBound;
                if (bound != null)
                {
                    bound.BindToParent(this, prop.ChildColumn);
                }
                m_collections[prop.Name] = collection;
            }
            return collection;
        }

        /// <summary>Forgets the child collections read so far; they load again when next read.</summary>
        internal void DropChildren()
        {
            m_collections.Clear();
        }

        /// <summary>Loads the record the first time a non-key property is read, when the key names one and nothing was set since.</summary>
        private void LoadLazily()
        {
            if (m_loading || m_touched || LoadedFlag || this is IParentBound || Map.Table == null || Map.Key == null)
            {
                return;
            }
            object key = PrimaryKey;
            if (!DbValues.IsKeySet(key) || (m_loadedKey != null && DbValues.KeyEquals(m_loadedKey, key)))
            {
                return;
            }
            m_loadedKey = key;
            LoadByKey();
        }

        /// <summary>The value of the foreign-key column of a reference.</summary>
        private object ReferenceKey(PropMap prop)
        {
            IComponent component;
            if (m_references.TryGetValue(prop.Name, out component) && component != null)
            {
                return component.PrimaryKey;
            }
            object key;
            return m_values.TryGetValue(prop.Name, out key) ? key : null;
        }

        internal object ColumnValue(PropMap prop)
        {
            return DbValues.ToDb(prop.IsReference ? ReferenceKey(prop) : ReadValue(prop), prop);
        }

        /// <summary>Sets the values from a row read in Map.Columns order.</summary>
        internal void Fill(object[] row)
        {
            m_values.Clear();
            m_references.Clear();
            m_collections.Clear();
            int i = 0;
            foreach (PropMap prop in Map.Columns)
            {
                object raw = row[i++];
                m_values[prop.Name] = prop.IsReference
                    ? (raw == null || raw is DBNull ? null : DbValues.FromDb(raw, prop.ValueType, true))
                    : DbValues.FromDb(raw, prop.Type, prop.IsKey);
            }
            Loaded();
        }

        private void Loaded()
        {
            m_original = new Dictionary<string, object>(m_values);
            LoadedFlag = true;
            m_touched = false;
            m_loadedKey = PrimaryKey;
        }

        internal string SelectList(string alias)
        {
            // Unary + keeps each value's stored type (the reader would otherwise convert by the declared column type).
            return string.Join(", ", Map.Columns.Select(p => "+" + alias + "." + p.Column));
        }

        private Result CheckMapped()
        {
            return Map.Table == null || Map.Key == null ? Result.Error(GetType().Name + " has no [Table] or key [Column].") : null;
        }

        public virtual Result LoadByKey()
        {
            Result result = CheckMapped();
            if (result != null)
            {
                return result;
            }
            result = Result.Success;
            m_loading = true;
            try
            {
                ComponentMap map = Map;
                string sql = "SELECT " + SelectList(map.Table) + " FROM " + map.Table + " WHERE " + map.Table + "." + map.Key.Column + " = @p0";
                List<object[]> rows = Provider.Read(sql, new object[] { ColumnValue(map.Key) });
                m_loadedKey = PrimaryKey;
                if (rows.Count == 0)
                {
                    LoadedFlag = false;
                    result = Result.NoDataFound();
                }
                else
                {
                    Fill(rows[0]);
                }
            }
            catch (Exception ex)
            {
                result = Result.Error("Loading " + GetType().Name + " " + PrimaryKey + " failed", ex);
            }
            finally
            {
                m_loading = false;
            }
            return result;
        }

        /// <summary>Reloads by the current key.</summary>
        public virtual Result Load()
        {
            return LoadByKey();
        }

        /// <summary>Loads the first row matching the operatives (rooted at this component's name).</summary>
        public virtual Result Load(DBOperativeCollection where)
        {
            Result result = CheckMapped();
            if (result != null)
            {
                return result;
            }
            result = Result.Success;
            m_loading = true;
            try
            {
                QueryPlan plan = new QueryPlan(Map);
                string whereText = plan.Where(where);
                string sql = "SELECT " + SelectList(Map.Table) + plan.From + (whereText.Length > 0 ? " WHERE " + whereText : "")
                    + " ORDER BY " + Map.Table + "." + Map.Key.Column + " LIMIT 1";
                List<object[]> rows = plan.Read(sql);
                if (rows.Count == 0)
                {
                    result = Result.NoDataFound();
                }
                else
                {
                    Fill(rows[0]);
                }
            }
            catch (Exception ex)
            {
                result = Result.Error("Loading " + GetType().Name + " failed", ex);
            }
            finally
            {
                m_loading = false;
            }
            return result;
        }

        /// <summary>Writes all mapped columns of this row by key.</summary>
        public virtual Result Update()
        {
            Result result = CheckMapped();
            if (result != null)
            {
                return result;
            }
            result = Result.Success;
            try
            {
                ComponentMap map = Map;
                List<object> parameters = new List<object>();
                List<string> sets = new List<string>();
                foreach (PropMap prop in map.Columns.Where(p => !p.IsKey))
                {
                    parameters.Add(ColumnValue(prop));
                    sets.Add(prop.Column + " = @p" + (parameters.Count - 1));
                }
                parameters.Add(ColumnValue(map.Key));
                string sql = "UPDATE " + map.Table + " SET " + string.Join(", ", sets) + " WHERE " + map.Key.Column + " = @p" + (parameters.Count - 1);
                if (Execute(sql, parameters) == 0)
                {
                    return Result.Error("No " + GetType().Name + " row with key " + PrimaryKey + " to update.");
                }
                Loaded();
            }
            catch (Exception ex)
            {
                result = Result.Error("Updating " + GetType().Name + " failed", ex);
            }
            return result;
        }

        /// <summary>Inserts this row; an int key of 1 or less gets max+1 (at least 2).</summary>
        public virtual Result Add()
        {
            Result result = CheckMapped();
            if (result != null)
            {
                return result;
            }
            result = Result.Success;
            try
            {
                ComponentMap map = Map;
                if (map.Key.ValueType == typeof(int) && !DbValues.IsKeySet(PrimaryKey))
                {
                    object max = Provider.ExecuteScalar("SELECT MAX(" + map.Key.Column + ") FROM " + map.Table);
                    PrimaryKey = Math.Max(2, Converter.CastToInt(max) + 1);
                }
                List<PropMap> columns = map.Columns.ToList();
                List<object> parameters = columns.Select(p => ColumnValue(p)).ToList();
                string sql = "INSERT INTO " + map.Table + " (" + string.Join(", ", columns.Select(p => p.Column)) + ") VALUES ("
                    + string.Join(", ", columns.Select((p, i) => "@p" + i)) + ")";
                Execute(sql, parameters);
                Loaded();
            }
            catch (Exception ex)
            {
                result = Result.Error("Adding " + GetType().Name + " failed", ex);
            }
            return result;
        }

        public virtual Result Delete()
        {
            Result result = CheckMapped();
            if (result != null)
            {
                return result;
            }
            result = Result.Success;
            try
            {
                Execute("DELETE FROM " + Map.Table + " WHERE " + Map.Key.Column + " = @p0", new List<object> { ColumnValue(Map.Key) });
                LoadedFlag = false;
                m_original.Clear();
            }
            catch (Exception ex)
            {
                result = Result.Error("Deleting " + GetType().Name + " failed", ex);
            }
            return result;
        }

        /// <summary>Resets all values (not loaded).</summary>
        public virtual Result Clear()
        {
            m_values.Clear();
            m_original.Clear();
            m_references.Clear();
            m_collections.Clear();
            LoadedFlag = false;
            m_loadedKey = null;
            m_touched = false;
            return Result.Success;
        }

        /// <summary>The value of a property as last loaded or saved.</summary>
        public object GetOriginalDataValue(string propertyName)
        {
            PropMap prop = Map.Find(propertyName);
            object value;
            if (m_original.TryGetValue(prop == null ? propertyName : prop.Name, out value) && value != null)
            {
                return value;
            }
            return prop == null || prop.IsReference ? null : DbValues.FromDb(null, prop.Type, prop.IsKey);
        }

        protected Result ExecuteNonQuery(string sql, params object[] parameters)
        {
            Result result = Result.Success;
            try
            {
                Provider.ExecuteNonQuery(sql, parameters);
            }
            catch (Exception ex)
            {
                result = Result.Error("SQL failed", ex);
            }
            return result;
        }

        protected object ExecuteScalar(string sql, params object[] parameters)
        {
            return Provider.ExecuteScalar(sql, parameters);
        }

        private int Execute(string sql, List<object> parameters)
        {
            return Provider.ExecuteNonQuery(sql, parameters.ToArray());
        }
    }

    internal interface IParentBound
    {
        void BindToParent(Component parent, string childColumn);
    }

    public interface IComponentCollection : IComponent, IEnumerable
    {
        int Count { get; }
        Result Load(DBOperativeCollection from, DBOperativeCollection where);
        Result Load(DBOperativeCollection from, DBOperativeCollection where, DBOperativeCollection orderBy);
    }

    /// <summary>Rows of TItem's table: all, a parent's children (through a [Collection] property), or those matching operatives.</summary>
    public class ComponentCollection<TItem> : Component, IComponentCollection, IParentBound where TItem : class, IComponent
    {
        private readonly List<TItem> m_items = new List<TItem>();
        private Component m_parent;
        private string m_childColumn;

        void IParentBound.BindToParent(Component parent, string childColumn)
        {
            m_parent = parent;
            m_childColumn = childColumn;
        }

        private ComponentMap ItemMap
        {
            get
            {
                ComponentMap map = ComponentMap.For(typeof(TItem));
                if (map == null || map.Table == null)
                {
                    throw new InvalidOperationException("No mapped component class for " + typeof(TItem).FullName + ".");
                }
                return map;
            }
        }

        /// <summary>A parent's children load on first use.</summary>
        private List<TItem> Items
        {
            get
            {
                if (m_parent != null && !LoadedFlag && DbValues.IsKeySet(m_parent.PrimaryKey))
                {
                    Load();
                }
                return m_items;
            }
        }

        public int Count { get { return Items.Count; } }

        public TItem this[int index] { get { return Items[index]; } }

        /// <summary>The parent's key when bound, else null.</summary>
        public override object PrimaryKey
        {
            get { return m_parent == null ? null : m_parent.PrimaryKey; }
            set { }
        }

        public Result Add(TItem item)
        {
            if (item == null)
            {
                return Result.Error("No item to add.");
            }
            Items.Add(item);
            return Result.Success;
        }

        public Result Remove(TItem item)
        {
            Items.Remove(item);
            return Result.Success;
        }

        /// <summary>Sets found to the item with that key, or null.</summary>
        public Result FindByKey(object key, ref TItem found)
        {
            found = Items.FirstOrDefault(i => DbValues.KeyEquals(i.PrimaryKey, key));
            return found == null ? Result.NoDataFound() : Result.Success;
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        public override Result Clear()
        {
            m_items.Clear();
            LoadedFlag = false;
            return Result.Success;
        }

        public override Result LoadByKey()
        {
            return Load();
        }

        /// <summary>The parent's children when bound to a parent, else all rows.</summary>
        public override Result Load()
        {
            DBOperativeCollection where = new DBOperativeCollection();
            if (m_parent != null)
            {
                object key = m_parent.PrimaryKey;
                if (!DbValues.IsKeySet(key))
                {
                    m_items.Clear();
                    LoadedFlag = true;
                    return Result.NoDataFound();
                }
                where.Add(new ColumnEquals(m_childColumn, key));
            }
            return Load(null, where, null);
        }

        public override Result Load(DBOperativeCollection where)
        {
            return Load(null, where, null);
        }

        public Result Load(DBOperativeCollection from, DBOperativeCollection where)
        {
            return Load(from, where, null);
        }

        /// <summary>SELECT DISTINCT of the item table's columns matching where (the root table is aliased by its own name).</summary>
        public Result Load(DBOperativeCollection from, DBOperativeCollection where, DBOperativeCollection orderBy)
        {
            Result result = Result.Success;
            m_items.Clear();
            try
            {
                ComponentMap map = ItemMap;
                QueryPlan plan = new QueryPlan(map);
                string whereText = plan.Where(where);
                string order = QueryRunner.OrderBy(plan, orderBy);
                if (order.Length == 0 && map.Key != null)
                {
                    order = " ORDER BY " + map.Table + "." + map.Key.Column;
                }
                Component probe = (Component)ServerApplication.Create(map.Type, UserInfo);
                string sql = "SELECT DISTINCT " + probe.SelectList(map.Table) + plan.From + (whereText.Length > 0 ? " WHERE " + whereText : "") + order;
                foreach (object[] row in plan.Read(sql))
                {
                    Component item = (Component)ServerApplication.Create(map.Type, UserInfo);
                    item.Fill(row);
                    m_items.Add((TItem)(object)item);
                }
                LoadedFlag = true;
                if (m_items.Count == 0)
                {
                    result = Result.NoDataFound();
                }
            }
            catch (Exception ex)
            {
                result = Result.Error("Loading " + GetType().Name + " failed", ex);
            }
            return result;
        }

        /// <summary>Saves every item (adds those not loaded).</summary>
        public override Result Update()
        {
            Result result = Result.Success;
            foreach (TItem item in m_items)
            {
                result += item.IsLoaded ? item.Update() : item.Add();
            }
            return result;
        }

        public override Result Add()
        {
            return Update();
        }

        public override Result Delete()
        {
            Result result = Result.Success;
            foreach (TItem item in m_items)
            {
                result += item.Delete();
            }
            m_items.Clear();
            return result;
        }
    }

    /// <summary>Components by id (enumerates DictionaryEntry id -> component).</summary>
    public class ComponentList : IEnumerable
    {
        private readonly Hashtable m_items = new Hashtable();

        public int Count { get { return m_items.Count; } }

        public Result Add(IComponent comp, string id)
        {
            m_items[id] = comp;
            return Result.Success;
        }

        /// <summary>Creates the component of that moniker and registers it.</summary>
        public Result Add(string moniker, string id)
        {
            IComponent comp = ServerApplication.NewComponent(moniker) as IComponent;
            if (comp == null)
            {
                return Result.Error("No component " + moniker + ".");
            }
            m_items[id] = comp;
            return Result.Success;
        }

        public IComponent GetByID(string id)
        {
            return id == null ? null : m_items[id] as IComponent;
        }

        public T GetById<T>(string id)
        {
            object comp = id == null ? null : m_items[id];
            return comp is T ? (T)comp : default(T);
        }

        public bool Contains(string id)
        {
            return id != null && m_items.ContainsKey(id);
        }

        public Result Clear()
        {
            m_items.Clear();
            return Result.Success;
        }

        public IEnumerator GetEnumerator()
        {
            return m_items.GetEnumerator();
        }
    }
}
