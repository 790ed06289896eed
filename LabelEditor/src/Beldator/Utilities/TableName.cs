using System;
using LabelEditor;

namespace Beldator.Utilities
{
    /// <summary>
    /// A table or view of a data source. Sorts tables before views, then by name regardless of
    /// case (names differing only in case by ordinal).
    /// </summary>
    public class TableName : IComparable<TableName>, IComparable
    {
        public TableType Type { get; set; }
        public string Name { get; set; }

        public TableName() { }
        public TableName(TableType type, string name)
        {
            Type = type;
            Name = name;
        }

        public int CompareTo(TableName other)
        {
            if (other == null) return 1;
            int ret = Type.CompareTo(other.Type);
            if (ret != 0) return ret;
            ret = string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
            if (ret != 0) return ret;
            return string.CompareOrdinal(Name, other.Name);
        }

        public int CompareTo(object other)
        {
            return CompareTo(other as TableName);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
