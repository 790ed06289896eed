using System;
using System.Collections;
using System.ComponentModel;
using LabelEditor;

namespace Beldator.Utilities
{
    /// <summary>
    /// The chosen table and its fields (FieldName, in column order).
    /// </summary>
    public class TableDesc : IComparable<TableDesc>
    {
        public TableName Name { get; set; }
        /// <summary>
        /// Read-only, so XamlWriter saves its items in the label file only when told to.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ArrayList Fields { get; } = new ArrayList();
        public int FieldCount { get { return Fields.Count; } }

        public TableDesc() { }
        public TableDesc(TableName name, ArrayList fields)
        {
            Name = name;
            Fields.AddRange(fields);
        }

        /// <summary>
        /// 0 when the table and every field match in order; a null other sorts first.
        /// </summary>
        public int CompareTo(TableDesc other)
        {
            if (other == null) return 1;
            int ret = Name == null ? (other.Name == null ? 0 : -1) : Name.CompareTo(other.Name);
            if (ret != 0) return ret;
            ret = FieldCount.CompareTo(other.FieldCount);
            if (ret != 0) return ret;
            for (int i = 0; i < FieldCount; i++)
            {
                ret = ((FieldName)Fields[i]).CompareTo(other.Fields[i]);
                if (ret != 0) return ret;
            }
            return 0;
        }
    }
}
