// Stand-in for the Welririx platform (not the real product): SqlBuilder, DataSource, SchemaLoader, CDBSchema and the pagers.
using System;
using System.Collections.Generic;
using System.Data;
using Welririx.Core.Data.Paging;

namespace Welririx.Core.Data
{
    /// <summary>Collects tables, columns, where operatives and order for one query, then runs it.</summary>
    public class SqlBuilder
    {
        private string m_product;
        private readonly List<string> m_tables = new List<string>();
        private readonly DBOperativeCollection m_select = new DBOperativeCollection();
        private readonly DBOperativeCollection m_order = new DBOperativeCollection();
        private DBOperativeCollection m_where;

        public SqlBuilder(Provider provider)
        {
        }

        public int MaxRecords { get; set; }

        public void InitializeQuery()
        {
            m_product = null;
            m_tables.Clear();
            m_where = null;
            while (m_select.Count > 0)
            {
                m_select.RemoveAt(0);
            }
            while (m_order.Count > 0)
            {
                m_order.RemoveAt(0);
            }
        }

        public void SetAllWhereOperatives(DBOperativeCollection where)
        {
            m_where = where;
        }

        public void AddTableToQuery(string product, string commonId)
        {
            m_product = m_product ?? product;
            m_tables.Add(commonId);
        }

        public void AddSelectColumn(string product, string commonId)
        {
            m_product = m_product ?? product;
            m_select.Add(new IDOperativeByCommonID(product, commonId));
        }

        public void AddOrderBy(string product, string commonId)
        {
            m_order.Add(new IDOperativeByCommonID(product, commonId));
        }

        public Result ExecuteSql(out DataSetPager pager)
        {
            DataTablePager table;
            string root = m_tables.Count > 0 ? m_tables[0] : null;
            Result result = QueryRunner.Select(m_product, root, m_select, m_where, m_order, m_tables, MaxRecords, out table);
            pager = new DataSetPager();
            if (table != null)
            {
                pager.Tables.Add(table);
            }
            return result;
        }
    }

    /// <summary>The tables (as common IDs) a DataSource query may use.</summary>
    public class CDBSchema
    {
        public CDBSchema(string product)
        {
            Product = product;
            CommonIds = new List<string>();
        }

        public string Product { get; private set; }
        public List<string> CommonIds { get; private set; }
    }

    public class SchemaLoader
    {
        public SchemaLoader(Provider provider)
        {
        }

        /// <summary>Starts a new schema whose root is the component of commonId.</summary>
        public Result GenerateSchemaByCommonID(string product, string commonId, ref CDBSchema schema)
        {
            schema = new CDBSchema(product);
            return AddToSchemaByCommonID(product, commonId, ref schema);
        }

        public Result AddToSchemaByCommonID(string product, string commonId, ref CDBSchema schema)
        {
            Result result = Result.Success;
            try
            {
                if (schema == null)
                {
                    schema = new CDBSchema(product);
                }
                QueryPlan plan = new QueryPlan(QueryPlan.RootOf(product, commonId));
                plan.Resolve(commonId, true);
                schema.CommonIds.Add(commonId);
            }
            catch (Exception ex)
            {
                result = Result.Error("Cannot add '" + commonId + "' to the schema", ex);
            }
            return result;
        }
    }

    public class DataSource
    {
        private CDBSchema m_schema;

        /// <summary>Row cap (0 = none).</summary>
        public int MaxRecords { get; set; }

        public Result Init(CDBSchema schema, Provider provider)
        {
            m_schema = schema;
            return Result.Success;
        }

        /// <summary>Runs select/where/orderBy (orderBy may be null) into pager.Tables[0].</summary>
        public Result Select_AsSingleTable(DBOperativeCollection select, DBOperativeCollection where, DBOperativeCollection orderBy, ref DataSetPager pager)
        {
            DataTablePager table;
            string product = m_schema != null ? m_schema.Product : null;
            if (product == null)
            {
                IDOperativeByCommonID first = select != null && select.Count > 0 ? select[0] as IDOperativeByCommonID : null;
                product = first == null ? null : first.Product;
            }
            Result result = QueryRunner.Select(product, null, select, where, orderBy, m_schema == null ? null : m_schema.CommonIds, MaxRecords, out table);
            pager = new DataSetPager();
            if (table != null)
            {
                pager.Tables.Add(table);
            }
            return result;
        }
    }
}

namespace Welririx.Core.Data.Paging
{
    public class DataSetPager
    {
        public DataSetPager()
        {
            Tables = new List<DataTablePager>();
        }

        public List<DataTablePager> Tables { get; private set; }
    }

    /// <summary>A result table; remembers the common ID each column came from.</summary>
    public class DataTablePager : DataTable
    {
        private readonly Dictionary<string, string> m_commonIds = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string CommonIdOf(string column)
        {
            string commonId;
            return column != null && m_commonIds.TryGetValue(column, out commonId) ? commonId : null;
        }

        internal void SetCommonId(string column, string commonId)
        {
            m_commonIds[column] = commonId;
        }
    }
}
