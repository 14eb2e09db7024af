// Stand-in for LINQ to SQL's mapping attributes on the phone (System.Data.Linq.Mapping), read by the SQLite
// replacement of DataContext.
using System;

namespace System.Data.Linq.Mapping
{
    public enum AutoSync
    {
        Default,
        OnInsert
    }

    /// <summary>
    /// Unlike LINQ to SQL's TableAttribute, this stub has no Name property, so a table name cannot
    /// be set.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TableAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ColumnAttribute : Attribute
    {
        public bool IsPrimaryKey { get; set; }
        public bool IsDbGenerated { get; set; }
        public string DbType { get; set; }
        public bool CanBeNull { get; set; }
        public AutoSync AutoSync { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AssociationAttribute : Attribute
    {
        public string Storage { get; set; }
        public string ThisKey { get; set; }
        public string OtherKey { get; set; }
        public bool IsForeignKey { get; set; }
    }
}
