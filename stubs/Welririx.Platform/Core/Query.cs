// Stand-in for the Welririx platform (not the real product): common-ID resolution and SQL generation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Welririx.Core.Data.Paging;

namespace Welririx.Core.Data
{
    /// <summary>A common ID resolved to a SQL column.</summary>
    internal sealed class ResolvedColumn
    {
        public string Sql;
        public string Column;
        public Type Type;
        public bool IsKeyOrReference;
        public string CommonId;
    }

    internal sealed class QueryException : Exception
    {
        public QueryException(string message) : base(message) { }
    }

    /// <summary>Builds one SELECT rooted at a component: the root table aliased by its own name, LEFT JOINs along references and collections.</summary>
    internal sealed class QueryPlan
    {
        private readonly Dictionary<string, string> m_aliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly StringBuilder m_joins = new StringBuilder();

        public QueryPlan(ComponentMap root)
        {
            if (root == null || root.Table == null)
            {
                throw new QueryException("The query root is not a mapped component.");
            }
            Root = root;
            Parameters = new List<object>();
        }

        public ComponentMap Root { get; private set; }
        public List<object> Parameters { get; private set; }
        public bool HasCollectionJoin { get; private set; }

        /// <summary>Root component of a common ID in a product, e.g. ("CDR.Building", "Inspection.X") -> Inspection.</summary>
        public static ComponentMap RootOf(string product, string commonId)
        {
            string name = (commonId ?? "").Split('.')[0].Trim();
            ComponentMap map = ComponentMap.ForName(product, name);
            if (map == null)
            {
                throw new QueryException("No component '" + name + "' in product '" + product + "'.");
            }
            return map;
        }

        public string From
        {
            get { return " FROM " + Root.Table + m_joins; }
        }

        public string Param(object value)
        {
            Parameters.Add(DbValues.ToDb(value));
            return "@p" + (Parameters.Count - 1);
        }

        /// <summary>Resolves "Root.Prop.Prop..." to a column; joinLast also joins a final reference or collection.</summary>
        public ResolvedColumn Resolve(string commonId, bool joinLast)
        {
            string[] parts = (commonId ?? "").Split('.');
            if (!string.Equals(parts[0].Trim(), Root.Name, StringComparison.OrdinalIgnoreCase))
            {
                throw new QueryException("Common ID '" + commonId + "' does not start at '" + Root.Name + "'.");
            }
            ComponentMap map = Root;
            string alias = Root.Table;
            string path = Root.Name;
            if (parts.Length == 1)
            {
                return KeyColumn(map, alias, commonId);
            }
            for (int i = 1; i < parts.Length; i++)
            {
                bool last = i == parts.Length - 1;
                PropMap prop = map.Find(parts[i].Trim());
                if (prop == null)
                {
                    throw new QueryException("'" + map.Name + "' has no mapped property '" + parts[i] + "' (" + commonId + ").");
                }
                path += "." + prop.Name;
                if (prop.IsReference)
                {
                    ComponentMap target = prop.Target;
                    if (last && !joinLast)
                    {
                        // The path ends at the reference: its foreign-key column.
                        return new ResolvedColumn { Sql = alias + "." + prop.Column, Column = prop.Column, Type = prop.ValueType, IsKeyOrReference = true, CommonId = commonId };
                    }
                    if (target == null || target.Table == null)
                    {
                        throw new QueryException("The reference '" + path + "' has no mapped class.");
                    }
                    if (i + 1 == parts.Length - 1 && target.Key != null && target.Find(parts[i + 1].Trim()) == target.Key)
                    {
                        // Ref.Key is the foreign-key column itself (named by the referenced key column).
                        return new ResolvedColumn { Sql = alias + "." + prop.Column, Column = target.Key.Column, Type = target.Key.ValueType, IsKeyOrReference = true, CommonId = commonId };
                    }
                    alias = Join(path, target.Table, "{0}." + target.Key.Column + " = " + alias + "." + prop.Column);
                    map = target;
                    if (last)
                    {
                        return KeyColumn(map, alias, commonId);
                    }
                }
                else if (prop.IsCollection)
                {
                    ComponentMap target = prop.Target;
                    if (target == null || target.Table == null || map.Key == null)
                    {
                        throw new QueryException("The collection '" + path + "' has no mapped item class.");
                    }
                    alias = Join(path, target.Table, "{0}." + prop.ChildColumn + " = " + alias + "." + map.Key.Column);
                    HasCollectionJoin = true;
                    map = target;
                    if (last)
                    {
                        return KeyColumn(map, alias, commonId);
                    }
                }
                else
                {
                    if (!last)
                    {
                        throw new QueryException("'" + path + "' is not a reference (" + commonId + ").");
                    }
                    return new ResolvedColumn { Sql = alias + "." + prop.Column, Column = prop.Column, Type = prop.ValueType, IsKeyOrReference = prop.IsKey, CommonId = commonId };
                }
            }
            throw new QueryException("Cannot resolve '" + commonId + "'.");
        }

        private static ResolvedColumn KeyColumn(ComponentMap map, string alias, string commonId)
        {
            if (map.Key == null)
            {
                throw new QueryException("'" + map.Name + "' has no key column.");
            }
            return new ResolvedColumn { Sql = alias + "." + map.Key.Column, Column = map.Key.Column, Type = map.Key.ValueType, IsKeyOrReference = true, CommonId = commonId };
        }

        private string Join(string path, string table, string onFormat)
        {
            string alias;
            if (!m_aliases.TryGetValue(path, out alias))
            {
                alias = "J" + (m_aliases.Count + 1);
                m_aliases[path] = alias;
                m_joins.Append(" LEFT JOIN " + table + " " + alias + " ON " + string.Format(CultureInfo.InvariantCulture, onFormat, alias));
            }
            return alias;
        }

        /// <summary>The WHERE text of the operatives ("" when none). Items are joined by AND; a nest joins by its JoinToRest.</summary>
        public string Where(DBOperativeCollection ops)
        {
            return ops == null ? "" : Build(ops, Concatinator.And);
        }

        private string Build(DBOperativeCollection ops, Concatinator join)
        {
            string text = null;
            bool hasOr = false;
            foreach (DBOperative op in ops)
            {
                string part = null;
                Concatinator connector = join;
                IDOperativeByCommonID byId = op as IDOperativeByCommonID;
                IDOpNestCollection nest = op as IDOpNestCollection;
                IDOpFreeForm free = op as IDOpFreeForm;
                ColumnEquals column = op as ColumnEquals;
                if (column != null)
                {
                    part = Root.Table + "." + column.Column + " = " + Param(column.Value);
                }
                else if (byId != null && byId.HasComparison)
                {
                    part = Condition(byId);
                }
                else if (free != null && !string.IsNullOrWhiteSpace(free.Sql))
                {
                    part = "(" + free.Sql + ")";
                }
                else if (nest != null)
                {
                    string inner = Build(nest.Items, nest.JoinInside);
                    part = inner.Length == 0 ? null : "(" + inner + ")";
                    connector = nest.JoinToRest;
                }
                if (part == null)
                {
                    continue;
                }
                if (text == null)
                {
                    text = part;
                }
                else if (connector == Concatinator.Or)
                {
                    text = text + " OR " + part;
                    hasOr = true;
                }
                else
                {
                    text = (hasOr ? "(" + text + ")" : text) + " AND " + part;
                    hasOr = false;
                }
            }
            return text ?? "";
        }

        private string Condition(IDOperativeByCommonID op)
        {
            ResolvedColumn column = Resolve(op.QualifiedCommonID, false);
            object value = op.Value;
            string col = column.Sql;
            switch (op.Operator)
            {
                case ComparisonOperator.IsNull:
                    return NoValue(value) ? Empty(column) : col + " IS " + Param(value);
                case ComparisonOperator.IsNotNull:
                    return "NOT " + Empty(column);
                case ComparisonOperator.Equals:
                    if (value == null)
                    {
                        return Empty(column);
                    }
                    return DbValues.IsList(value) ? In(col, value, false) : col + " = " + Param(value);
                case ComparisonOperator.NotEqual:
                    return value == null ? "NOT " + Empty(column) : "(" + col + " <> " + Param(value) + " OR " + col + " IS NULL)";
                case ComparisonOperator.LessThanEquals:
                    return col + " <= " + Param(value);
                case ComparisonOperator.GreaterThanEquals:
                    return col + " >= " + Param(value);
                case ComparisonOperator.LessThan:
                    return col + " < " + Param(value);
                case ComparisonOperator.GreaterThan:
                    return col + " > " + Param(value);
                case ComparisonOperator.InList:
                    return In(col, value, false);
                case ComparisonOperator.NotIn:
                    return In(col, value, true);
                case ComparisonOperator.STARTSWITH:
                    return col + " LIKE " + Param(Converter.CastToString(value) + "%");
                case ComparisonOperator.Like:
                    string pattern = Converter.CastToString(value);
                    if (pattern.IndexOf('%') < 0 && pattern.IndexOf('_') < 0)
                    {
                        pattern = "%" + pattern + "%";
                    }
                    return col + " LIKE " + Param(pattern);
                default:
                    throw new QueryException("Unsupported operator " + op.Operator + ".");
            }
        }

        private static bool NoValue(object value)
        {
            if (value == null || value is DBNull)
            {
                return true;
            }
            string text = value as string;
            return text != null && (text.Trim().Length == 0 || string.Equals(text.Trim(), "null", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>IS NULL; a text column also counts '' and ' ' as empty, a reference or key int column also counts 0 and 1 (DESIGN 4).</summary>
        private static string Empty(ResolvedColumn column)
        {
            if (column.Type == typeof(string))
            {
                return "(" + column.Sql + " IS NULL OR TRIM(" + column.Sql + ") = '')";
            }
            if (column.IsKeyOrReference && column.Type == typeof(int))
            {
                return "(" + column.Sql + " IS NULL OR " + column.Sql + " <= 1)";
            }
            return column.Sql + " IS NULL";
        }

        private string In(string col, object value, bool negate)
        {
            List<string> names = new List<string>();
            if (DbValues.IsList(value))
            {
                foreach (object item in (IEnumerable)value)
                {
                    names.Add(Param(item));
                }
            }
            else if (value != null)
            {
                names.Add(Param(value));
            }
            if (names.Count == 0)
            {
                return negate ? "1 = 1" : "1 = 0";
            }
            return col + (negate ? " NOT IN (" : " IN (") + string.Join(", ", names) + ")";
        }

        public List<object[]> Read(string sql)
        {
            return Provider.Default.Read(sql, Parameters);
        }
    }

    /// <summary>Runs a select described by operatives and returns a table whose columns are named by the DB column.</summary>
    public static class QueryRunner
    {
        public static Result Select(string product, DBOperativeCollection selectColumns, DBOperativeCollection where, DBOperativeCollection orderBy, int maxRecords, out DataTablePager table)
        {
            return Select(product, null, selectColumns, where, orderBy, null, maxRecords, out table);
        }

        /// <summary>Same, with the root component named and extra common IDs whose tables are joined.</summary>
        public static Result Select(string product, string rootCommonId, DBOperativeCollection selectColumns, DBOperativeCollection where, DBOperativeCollection orderBy, IEnumerable<string> tables, int maxRecords, out DataTablePager table)
        {
            Result result = Result.Success;
            table = null;
            try
            {
                string root = rootCommonId ?? FirstCommonId(selectColumns) ?? FirstCommonId(where) ?? (tables == null ? null : tables.FirstOrDefault());
                if (root == null)
                {
                    return Result.Error("The query names no component.");
                }
                QueryPlan plan = new QueryPlan(QueryPlan.RootOf(product, root));
                List<ResolvedColumn> columns = new List<ResolvedColumn>();
                if (selectColumns != null)
                {
                    foreach (DBOperative op in selectColumns)
                    {
                        IDOperativeByCommonID byId = op as IDOperativeByCommonID;
                        if (byId != null)
                        {
                            columns.Add(plan.Resolve(byId.QualifiedCommonID, false));
                        }
                    }
                }
                if (columns.Count == 0)
                {
                    columns.AddRange(plan.Root.Columns.Select(p => plan.Resolve(plan.Root.Name + "." + p.Name, false)));
                }
                if (tables != null)
                {
                    foreach (string path in tables)
                    {
                        plan.Resolve(path, true);
                    }
                }
                string whereText = plan.Where(where);
                string order = OrderBy(plan, orderBy);
                string sql = "SELECT " + (plan.HasCollectionJoin ? "DISTINCT " : "") + string.Join(", ", columns.Select(c => "+" + c.Sql)) + plan.From
                    + (whereText.Length > 0 ? " WHERE " + whereText : "") + order + (maxRecords > 0 ? " LIMIT " + maxRecords : "");
                table = ToTable(columns, plan.Read(sql));
                if (table.Rows.Count == 0)
                {
                    result = Result.NoDataFound();
                }
            }
            catch (Exception ex)
            {
                table = null;
                result = Result.Error("Query failed", ex);
            }
            return result;
        }

        internal static string FirstCommonId(DBOperativeCollection ops)
        {
            if (ops == null)
            {
                return null;
            }
            foreach (DBOperative op in ops)
            {
                IDOperativeByCommonID byId = op as IDOperativeByCommonID;
                if (byId != null)
                {
                    return byId.QualifiedCommonID;
                }
                IDOpNestCollection nest = op as IDOpNestCollection;
                string inner = nest == null ? null : FirstCommonId(nest.Items);
                if (inner != null)
                {
                    return inner;
                }
            }
            return null;
        }

        internal static string OrderBy(QueryPlan plan, DBOperativeCollection orderBy)
        {
            List<string> order = new List<string>();
            if (orderBy != null)
            {
                foreach (DBOperative op in orderBy)
                {
                    IDOperativeByCommonID byId = op as IDOperativeByCommonID;
                    if (byId != null)
                    {
                        order.Add(plan.Resolve(byId.QualifiedCommonID, false).Sql);
                    }
                }
            }
            return order.Count == 0 ? "" : " ORDER BY " + string.Join(", ", order);
        }

        private static DataTablePager ToTable(List<ResolvedColumn> columns, List<object[]> rows)
        {
            DataTablePager table = new DataTablePager();
            foreach (ResolvedColumn column in columns)
            {
                string name = column.Column;
                for (int n = 2; table.Columns.Contains(name); n++)
                {
                    name = column.Column + "_" + n;
                }
                table.Columns.Add(name, column.Type);
                table.SetCommonId(name, column.CommonId);
            }
            foreach (object[] raw in rows)
            {
                DataRow row = table.NewRow();
                for (int i = 0; i < columns.Count; i++)
                {
                    row[i] = raw[i] == null || raw[i] is DBNull ? DBNull.Value : DbValues.FromDb(raw[i], columns[i].Type, columns[i].IsKeyOrReference);
                }
                table.Rows.Add(row);
            }
            return table;
        }
    }
}
