// Stand-in for the Welririx platform (not the real product): persistence attributes.
using System;

namespace Welririx.Core.Attributes
{
    /// <summary>The table a component class is stored in.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class TableAttribute : Attribute
    {
        public TableAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    /// <summary>The column of a property; on a component-typed property the column holds the referenced key.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class ColumnAttribute : Attribute
    {
        public ColumnAttribute(string name) { Name = name; }
        public string Name { get; private set; }
        public bool IsKey { get; set; }
    }

    /// <summary>A child collection: the child rows whose ChildColumn holds this component's key.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class CollectionAttribute : Attribute
    {
        public CollectionAttribute(string childColumn) { ChildColumn = childColumn; }
        public string ChildColumn { get; private set; }
    }
}
