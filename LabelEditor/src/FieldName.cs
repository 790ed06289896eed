using System;
using System.Data;

namespace LabelEditor
{
    /// <summary>
    /// Sorts by displayed text first, so lists show columns alphabetically as the user sees them.
    /// </summary>
    public class FieldName : IComparable<FieldName>, IComparable
    {
        public string DbName { get; set; }
        public string Caption { get; set; }
        public int Ordinal { get; set; }
        public string ShownName
        {
            get
            {
                // An empty caption falls back to the database name, so a caption of "" never shows
                // as a blank entry.
                if (!string.IsNullOrEmpty(Caption)) return Caption;
                return DbName;
            }
        }

        public FieldName() { }
        public FieldName(string dbName, string caption, int ordinal)
        {
            DbName = dbName;
            Caption = caption;
            Ordinal = ordinal;
        }
        public FieldName(DataColumn col)
        {
            DbName=col.ColumnName;
            Caption=col.Caption;
            Ordinal=col.Ordinal;
        }
        
        //0 - эквивалентны, -1 - this левее, 1 - this правее
        //this<=>other
        public int CompareTo(FieldName other)
        {
            // A null other sorts before this instance, as the ordering contract requires.
            if (other == null) return 1;

            //Сравниваем по отображаемой части (Caption или DbName)
            int ret = string.Compare(ShownName, other.ShownName, true);
            if (ret != 0) return ret;

            //Если части отображения равны, то сравнивает по DbName
            ret = string.Compare(DbName, other.DbName, true);
            if (ret != 0) return ret;

            //Если это тоже равно, то сравниваем по Caption
            ret = string.Compare(Caption, other.Caption, true);
            if (ret != 0) return ret;

            //Если и это равно, то проверяем порядковый номер
            return Ordinal-other.Ordinal;
        }
        /// <summary>
        /// A non-FieldName argument becomes null, so this instance compares greater rather than
        /// throwing.
        /// </summary>
        public int CompareTo(object other)
        {
            return CompareTo(other as FieldName);
        }

        public override string ToString()
        {
            return ShownName;
        }
    }
}
