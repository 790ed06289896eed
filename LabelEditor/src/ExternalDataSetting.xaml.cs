using System.Collections;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Beldator.Utilities;

namespace LabelEditor
{
    /// <summary>
    /// Shows an external data source with the first rows of a table, lets the user pick the table,
    /// and on OK makes it the data manager's source; Remove disconnects the data manager.
    /// </summary>
    public partial class ExternalDataSetting : Window
    {
        /// <summary>
        /// How many rows the preview shows.
        /// </summary>
        private const int PreviewRows = 20;

        private DataManager dataManager;
        private ExternalDataType dataType;
        private string connectionString;
        /// <summary>
        /// The table shown in the preview, and its first rows.
        /// </summary>
        private TableName shownTable;
        private DataTable shownData;

        /// <summary>
        /// Shows the data manager's current source.
        /// </summary>
        public ExternalDataSetting(DataManager dataManager)
            : this(dataManager, dataManager.ExternalDataType, dataManager.ConnectionString.GetActualName(DataManager.theLabelFile))
        {
        }

        /// <summary>
        /// Shows a new source: a file name, or an ODBC connection string.
        /// </summary>
        public ExternalDataSetting(DataManager dataManager, ExternalDataType dataType, string connectionString)
        {
            InitializeComponent();
            this.dataManager = dataManager;
            this.dataType = dataType;
            this.connectionString = connectionString;
            btnRemove.IsEnabled = dataManager.ExternalDataType != ExternalDataType.None;
            if (dataType == ExternalDataType.None)
                return;

            // The table list comes with the rows of the current table, or of the first one when
            // the source is new.
            bool sameSource = dataType == dataManager.ExternalDataType && dataManager.DataTableDesc != null && dataManager.DataTableDesc.Name != null;
            ArrayList tables = new ArrayList();
            ODBCSourceTypeDesc sourceTypeDesc = new ODBCSourceTypeDesc();
            Fetch(new TableName(TableType.Table, sameSource ? dataManager.DataTableDesc.Name.Name : string.Empty), tables, sourceTypeDesc);
            txtSource.Text = string.IsNullOrEmpty(sourceTypeDesc.DataSource) ? connectionString : sourceTypeDesc.DataSource + ": " + sourceTypeDesc.Database;
            foreach (TableName table in tables)
            {
                cboTable.Items.Add(table);
                if (shownTable != null && table.Name == shownTable.Name)
                {
                    shownTable = table;
                    cboTable.SelectedItem = table;
                }
            }
        }

        /// <summary>
        /// Reads the first rows of a table into the preview; the source may settle the name.
        /// OK is offered only for a table that could be read.
        /// </summary>
        private void Fetch(TableName table, ArrayList tables, ODBCSourceTypeDesc sourceTypeDesc)
        {
            int startRow = 0, totalRows = 0;
            shownData = DataManager.FetchData(dataType, connectionString, table, ref startRow, PreviewRows, sourceTypeDesc, tables, ref totalRows);
            shownTable = shownData == null ? null : table;
            gridPreview.ItemsSource = shownData == null ? null : shownData.DefaultView;
            txtUnreadable.Visibility = shownData == null ? Visibility.Visible : Visibility.Collapsed;
            btnOK.IsEnabled = shownData != null && !string.IsNullOrEmpty(table.Name);
        }

        private void cboTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TableName table = cboTable.SelectedItem as TableName;
            if (table != null && table != shownTable)
                Fetch(table, null, null);
        }

        /// <summary>
        /// A source or table other than the data manager's replaces it and starts at the first
        /// record; the same one keeps the current record.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (dataType != dataManager.ExternalDataType || connectionString != dataManager.ConnectionString.GetActualName(DataManager.theLabelFile)
                || dataManager.DataTableDesc == null || dataManager.DataTableDesc.Name == null || shownTable.Name != dataManager.DataTableDesc.Name.Name)
            {
                ArrayList fields = new ArrayList();
                foreach (DataColumn column in shownData.Columns)
                    fields.Add(new FieldName(column));
                dataManager.ClearCache();
                dataManager.ExternalDataType = dataType;
                dataManager.ConnectionString = new SuperFileName(DataManager.theLabelFile, connectionString);
                dataManager.DataTableDesc = new TableDesc(shownTable, fields);
                dataManager.CurrentRow = 0;
                dataManager.CacheData();
            }
            DialogResult = true;
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            // The type goes first: while the cache is still there, its change empties the current
            // values, so the items show their field marks again.
            dataManager.ExternalDataType = ExternalDataType.None;
            dataManager.ClearCache();
            dataManager.ConnectionString = null;
            dataManager.DataTableDesc = null;
            dataManager.DataTotalRows = 0;
            dataManager.CurrentRow = 0;
            DialogResult = true;
        }
    }
}
