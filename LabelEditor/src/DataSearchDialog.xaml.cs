using System;
using System.Data;
using System.Windows;

namespace LabelEditor
{
    /// <summary>
    /// Finds the next record whose field contains the given text, ignoring case, and moves the
    /// data manager to it. The search starts after the current record and wraps to the first.
    /// </summary>
    public partial class DataSearchDialog : Window
    {
        /// <summary>
        /// Records are read in blocks of this many rows.
        /// </summary>
        private const int BlockRows = 1000;

        private DataManager dataManager;

        public DataSearchDialog(DataManager dataManager)
        {
            InitializeComponent();
            this.dataManager = dataManager;
            if (dataManager.DataTableDesc != null && dataManager.DataTableDesc.FieldCount > 0)
            {
                foreach (FieldName field in dataManager.DataTableDesc.Fields)
                    cboField.Items.Add(field);
                cboField.SelectedIndex = 0;
            }
            btnFind.IsEnabled = cboField.Items.Count > 0;
            txtValue.Focus();
        }

        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            FieldName field = cboField.SelectedItem as FieldName;
            int row = FindRow(field.Ordinal, txtValue.Text);
            txtNotFound.Visibility = row < 0 ? Visibility.Visible : Visibility.Hidden;
            if (row >= 0)
                dataManager.MoveTo(row);
        }

        /// <summary>
        /// Returns the row of the first match after the current row, wrapping round, or -1.
        /// </summary>
        private int FindRow(int ordinal, string value)
        {
            int total = dataManager.DataTotalRows;
            // n counts the rows after the current one; the current row itself comes last.
            for (int n = 1; n <= total; )
            {
                int start = (dataManager.CurrentRow + n) % total;
                int rows = Math.Min(BlockRows, Math.Min(total - start, total - n + 1));
                DataTable block = dataManager.FetchData(start, rows);
                if (block == null)
                    return -1;
                for (int i = 0; i < block.Rows.Count && i < rows; i++)
                {
                    if (ordinal < block.Columns.Count && block.Rows[i][ordinal].ToString().IndexOf(value, StringComparison.CurrentCultureIgnoreCase) >= 0)
                        return start + i;
                }
                n += rows;
            }
            return -1;
        }
    }
}
