// Stand-in for the Welririx platform (not the real product): query operatives (select/where/order items).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Welririx.Core.Data
{
    /// <summary>Comparison of an operative; alias spellings share a value.</summary>
    public enum ComparisonOperator
    {
        Equals = 0,
        EqualTo = Equals,
        EQUALTO = Equals,
        Equal = Equals,
        IsNull = 1,
        IsNULL = IsNull,
        IS = IsNull,
        LessThanEquals = 2,
        LESSTHANEQUAL = LessThanEquals,
        LessThanOrEqual = LessThanEquals,
        GreaterThanEquals = 3,
        GreaterThan = 4,
        GREATERTHAN = GreaterThan,
        LessThan = 5,
        InList = 6,
        NotIn = 7,
        STARTSWITH = 8,
        Like = 9,
        NotEqual = 10,
        IsNotNull = 11
    }

    public enum Concatinator
    {
        And = 0,
        STANDARD = And,
        Or = 1,
        OR = Or
    }

    public abstract class DBOperative
    {
        /// <summary>The compared value (null when none).</summary>
        public object Value { get; set; }
    }

    /// <summary>A column named by a common ID ("Component.Property.Property..."), with an optional comparison.</summary>
    public class IDOperativeByCommonID : DBOperative
    {
        public IDOperativeByCommonID(string product, string commonId) : this(product, commonId, ComparisonOperator.Equals, null)
        {
            HasComparison = false;
        }

        public IDOperativeByCommonID(string product, string commonId, ComparisonOperator op) : this(product, commonId, op, null) { }

        public IDOperativeByCommonID(string product, string commonId, ComparisonOperator op, object value)
        {
            Product = product;
            QualifiedCommonID = commonId;
            Operator = op;
            Value = value;
            HasComparison = true;
        }

        public string Product { get; set; }

        /// <summary>The common ID without the product, e.g. "Inspection.InspectionType.Code".</summary>
        public string QualifiedCommonID { get; set; }

        public ComparisonOperator Operator { get; set; }

        internal bool HasComparison { get; private set; }

        public override string ToString()
        {
            return Product + ":" + QualifiedCommonID + " " + Operator + " " + Value;
        }
    }

    /// <summary>A table for the FROM clause.</summary>
    public class IDOperative : DBOperative
    {
        public IDOperative(string product, string tableName)
        {
        }
    }

    /// <summary>SQL text used as given in the WHERE clause.</summary>
    public class IDOpFreeForm : DBOperative
    {
        public IDOpFreeForm(string sql)
        {
            Sql = sql;
        }

        public string Sql { get; private set; }
    }

    /// <summary>A parenthesised group: items joined by JoinInside, the group joined to the preceding items by JoinToRest.</summary>
    public class IDOpNestCollection : DBOperative
    {
        public IDOpNestCollection(DBOperativeCollection items, Concatinator joinInside, Concatinator joinToRest)
        {
            Items = items ?? new DBOperativeCollection();
            JoinInside = joinInside;
            JoinToRest = joinToRest;
        }

        public DBOperativeCollection Items { get; private set; }
        public Concatinator JoinInside { get; private set; }
        public Concatinator JoinToRest { get; private set; }
    }

    /// <summary>Internal: a root-table column equal to a value (parameterised).</summary>
    internal sealed class ColumnEquals : DBOperative
    {
        public ColumnEquals(string column, object value)
        {
            Column = column;
            Value = value;
        }

        public string Column { get; private set; }
    }

    public class DBOperativeCollection : IEnumerable
    {
        private readonly List<DBOperative> m_items = new List<DBOperative>();

        public int Count { get { return m_items.Count; } }

        public DBOperative this[int index] { get { return m_items[index]; } }

        public void Add(DBOperative op)
        {
            if (op != null)
            {
                m_items.Add(op);
            }
        }

        /// <summary>Adds a comparison written as a lambda: x => x.A.B op value (null -> IS NULL). The root is T's name without the leading I.</summary>
        public void Add<T>(Expression<Func<T, bool>> predicate)
        {
            Add(LambdaOperative.From(typeof(T), predicate.Body, predicate.Parameters[0]));
        }

        public void RemoveAt(int index)
        {
            m_items.RemoveAt(index);
        }

        public IEnumerator GetEnumerator()
        {
            return m_items.GetEnumerator();
        }
    }

    /// <summary>Turns a lambda body into an IDOperativeByCommonID.</summary>
    internal static class LambdaOperative
    {
        public static DBOperative From(Type rootType, Expression body, ParameterExpression parameter)
        {
            body = Strip(body);
            if (body.NodeType == ExpressionType.AndAlso || body.NodeType == ExpressionType.OrElse)
            {
                BinaryExpression both = (BinaryExpression)body;
                DBOperativeCollection items = new DBOperativeCollection();
                items.Add(From(rootType, both.Left, parameter));
                items.Add(From(rootType, both.Right, parameter));
                return new IDOpNestCollection(items, body.NodeType == ExpressionType.AndAlso ? Concatinator.And : Concatinator.Or, Concatinator.And);
            }
            if (body.NodeType == ExpressionType.MemberAccess && Strip(body).Type == typeof(bool))
            {
                string boolPath = Path(body, parameter);
                if (boolPath != null)
                {
                    return Make(rootType, boolPath, ComparisonOperator.Equals, true);
                }
            }
            BinaryExpression binary = body as BinaryExpression;
            if (binary == null)
            {
                throw new NotSupportedException("Unsupported predicate: " + body);
            }
            ComparisonOperator op;
            switch (binary.NodeType)
            {
                case ExpressionType.Equal: op = ComparisonOperator.Equals; break;
                case ExpressionType.NotEqual: op = ComparisonOperator.NotEqual; break;
                case ExpressionType.GreaterThan: op = ComparisonOperator.GreaterThan; break;
                case ExpressionType.GreaterThanOrEqual: op = ComparisonOperator.GreaterThanEquals; break;
                case ExpressionType.LessThan: op = ComparisonOperator.LessThan; break;
                case ExpressionType.LessThanOrEqual: op = ComparisonOperator.LessThanEquals; break;
                default: throw new NotSupportedException("Unsupported comparison: " + binary.NodeType);
            }
            string path = Path(binary.Left, parameter);
            Expression other = binary.Right;
            if (path == null)
            {
                path = Path(binary.Right, parameter);
                other = binary.Left;
                op = Flip(op);
            }
            if (path == null)
            {
                throw new NotSupportedException("The predicate compares no member of its parameter: " + body);
            }
            object value = Expression.Lambda(Expression.Convert(other, typeof(object))).Compile().DynamicInvoke();
            if (value == null)
            {
                op = op == ComparisonOperator.NotEqual ? ComparisonOperator.IsNotNull : ComparisonOperator.IsNull;
            }
            return Make(rootType, path, op, value);
        }

        private static DBOperative Make(Type rootType, string path, ComparisonOperator op, object value)
        {
            string name = rootType.Name;
            if (rootType.IsInterface && name.Length > 1 && name[0] == 'I' && char.IsUpper(name[1]))
            {
                name = name.Substring(1);
            }
            string ns = rootType.Namespace ?? "";
            string product = ns.StartsWith("Welririx.", StringComparison.Ordinal) ? ns.Substring("Welririx.".Length) : ns;
            return new IDOperativeByCommonID(product, name + "." + path, op, value);
        }

        private static ComparisonOperator Flip(ComparisonOperator op)
        {
            switch (op)
            {
                case ComparisonOperator.GreaterThan: return ComparisonOperator.LessThan;
                case ComparisonOperator.LessThan: return ComparisonOperator.GreaterThan;
                case ComparisonOperator.GreaterThanEquals: return ComparisonOperator.LessThanEquals;
                case ComparisonOperator.LessThanEquals: return ComparisonOperator.GreaterThanEquals;
                default: return op;
            }
        }

        private static Expression Strip(Expression e)
        {
            while (e.NodeType == ExpressionType.Convert || e.NodeType == ExpressionType.ConvertChecked || e.NodeType == ExpressionType.Quote)
            {
                e = ((UnaryExpression)e).Operand;
            }
            return e;
        }

        /// <summary>"A.B.C" for x.A.B.C on the parameter, else null.</summary>
        private static string Path(Expression e, ParameterExpression parameter)
        {
            List<string> names = new List<string>();
            e = Strip(e);
            while (e is MemberExpression)
            {
                MemberExpression member = (MemberExpression)e;
                names.Insert(0, member.Member.Name);
                e = Strip(member.Expression);
            }
            return e == parameter && names.Count > 0 ? string.Join(".", names) : null;
        }
    }
}
