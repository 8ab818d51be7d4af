// Stand-in replacement of LINQ to SQL's System.Data.Linq written for this project, handing on to Microsoft.Data.Sqlite:
// the mapping attributes that WSOnlineModel.cs uses.
using System;

namespace System.Data.Linq.Mapping
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TableAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ColumnAttribute : Attribute
    {
        public string Storage { get; set; }
        public string DbType { get; set; }
        public bool CanBeNull { get; set; } = true;
        public bool IsPrimaryKey { get; set; }
    }
}
