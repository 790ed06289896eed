/*
 * Orders two DataTables by shape first and content second: column count, row count, column names
 * by ordinal comparison, then each cell's text row by row, left to right. It stops at the first
 * difference.
 */
using System;
using System.Data;

namespace Beldator.Helpers
{
    public static class DataTableExtension
    {
        /// <summary>
        /// 0 when both tables hold the same columns and the same values; otherwise the first
        /// difference decides (a null other sorts first).
        /// </summary>
        public static int CompareTo(this DataTable table, DataTable other)
        {
            if (ReferenceEquals(table, other)) return 0;
            if (other == null) return 1;

            // A 3-column table against a 4-column one gives a negative result before any names or
            // rows are read.
            int ret = table.Columns.Count.CompareTo(other.Columns.Count);
            if (ret != 0) return ret;
            ret = table.Rows.Count.CompareTo(other.Rows.Count);
            if (ret != 0) return ret;

            for (int c = 0; c < table.Columns.Count; c++)
            {
                ret = string.CompareOrdinal(table.Columns[c].ColumnName, other.Columns[c].ColumnName);
                if (ret != 0) return ret;
            }
            for (int r = 0; r < table.Rows.Count; r++)
            {
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    // Cells compare only as text, so the number 1 equals the string "1", and
                    // DBNull equals an empty string because both convert to "".
                    ret = string.CompareOrdinal(Convert.ToString(table.Rows[r][c]), Convert.ToString(other.Rows[r][c]));
                    if (ret != 0) return ret;
                }
            }
            return 0;
        }
    }
}
