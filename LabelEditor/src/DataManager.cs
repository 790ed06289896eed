/*
 * Loads rows from an external data source, which may be a spreadsheet, a desktop database, a text
 * file or an ODBC connection, into a cached DataTable window, and exposes one current row as a
 * list of strings that label fields read through GetExternalDataValue. MoveTo and its wrappers
 * move CurrentRow inside that window. When the row falls outside it, they reload from the source,
 * and near the window's edges they queue a 300-row prefetch. CacheData is the one path that
 * replaces the cache, the table description, the total row count and the watched file, all through
 * the static FetchData. FetchData tries the ExcelHelper reader, then ODBC drivers, then
 * spreadsheet COM automation, and keeps the first table that is not null. After each load a
 * FileSystemWatcher on the source file triggers a reload one second after the last change, and
 * dependency-property callbacks recompute CurrentValues, so the order of assignments in CacheData
 * matters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.ComponentModel;
using LabelEditor.Objects;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Beldator.Helpers;
using Beldator.Utilities;
using System.Collections;
using MethodInvoker = System.Windows.Forms.MethodInvoker;

namespace LabelEditor
{
    /// <summary>
    /// Shared through the static theDataManager instance that the field-value delegate reads.
    /// saveAsBag and SetSuperFileNameForOpenBag adjust the connection when a label is saved to or
    /// opened from a bag location.
    /// </summary>
    public class DataManager : PropertyChangedObject, ISaveAsUpdateBag, IOpenAsBag
    {
        /// <summary>
        /// Window sizes in rows: a prefetch keeps CachePrevRows before and CacheNextRows after the
        /// current row, 300 in all, and CacheData(int) starts CachePrevRows before its base row.
        /// </summary>
        public const int CachePrevRows = 100;
        public const int CacheNextRows = 200;

        /// <summary>
        /// Each constructor call assigns a fresh GUID string, so each instance gets its own key.
        /// </summary>
        public string dataKey = "";

        public DataManager()
        {
            dataKey = Guid.NewGuid().ToString();
        }

        [Description("外部数据类型。")]
        public ExternalDataType ExternalDataType
        {
            get { return (ExternalDataType)GetValue(ExternalDataTypeProperty); }
            // None is the registered default, so assigning it clears the local value instead of
            // storing it. Any change runs OnCurrentRowChanged, which recomputes CurrentValues for
            // the new type and empties them for None when a cache exists.
            set { if (value == ExternalDataType.None) ClearValue(ExternalDataTypeProperty); else SetValue(ExternalDataTypeProperty, value); }
        }
        public static readonly DependencyProperty ExternalDataTypeProperty = DependencyProperty.Register("ExternalDataType", typeof(ExternalDataType), typeof(DataManager), new PropertyMetadata(ExternalDataType.None, OnCurrentRowChanged));

        [Description("外部数据连接字符串，对于文件类型，是文件的路径名称。")]
        public SuperFileName ConnectionString
        {
            get { return (SuperFileName)GetValue(ConnectionStringProperty); }
            // Assigning a name that compares equal does nothing. Null or an empty name clears the
            // property, so the getter then falls back to SuperFileName.Empty.
            set { if (value != null && value.CompareTo(ConnectionString) == 0) return; if (value == null || value.IsEmpty) ClearValue(ConnectionStringProperty); else SetValue(ConnectionStringProperty, value); }
        }
        public static readonly DependencyProperty ConnectionStringProperty = DependencyProperty.Register("ConnectionString", typeof(SuperFileName), typeof(DataManager), new PropertyMetadata(SuperFileName.Empty));
        
        /// <summary>
        /// Sets BagPath on the object ConnectionString currently holds instead of assigning a new
        /// one, so the setter's equality check and clearing are not involved.
        /// </summary>
        public void SetSuperFileNameForOpenBag(string BagPath)
        {
            ConnectionString.BagPath = BagPath;
        }

        [Description("当前选中数据表的结构定义。")]
        public TableDesc DataTableDesc
        {
            get { return (TableDesc)GetValue(DataTableDescProperty); }
            // A description that CompareTo reports as equal is ignored. Null clears the property,
            // which also drops the field-name map through the change callback.
            set { if (value != null && value.CompareTo(DataTableDesc) == 0) return; if (value == null) ClearValue(DataTableDescProperty); else SetValue(DataTableDescProperty, value); }
        }
        public static readonly DependencyProperty DataTableDescProperty = DependencyProperty.Register("DataTableDesc", typeof(TableDesc), typeof(DataManager), new PropertyMetadata(null, OnDataTableDescChanged));
        protected static void OnDataTableDescChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DataManager).OnDataTableDescChanged(e.OldValue as TableDesc, e.NewValue as TableDesc);
        }
        /// <summary>
        /// Rebuilds _fieldNameToOrdinal from the new description with each ShownName upper-cased as
        /// key, so lookups ignore case. A later field whose upper-cased name matches an earlier one
        /// overwrites it. A description without fields leaves an empty map, so every lookup then
        /// returns -1.
        /// </summary>
        protected void OnDataTableDescChanged(TableDesc oldValue, TableDesc newValue)
        {
            if (newValue == null)
            {
                _fieldNameToOrdinal = null;
                return;
            }

            // An equal description keeps the map already built.
            if (newValue.CompareTo(oldValue) == 0) return;

            _fieldNameToOrdinal = new Dictionary<string, int>();

            if (newValue.FieldCount <= 0)
                return;

            foreach (FieldName field in newValue.Fields)
                _fieldNameToOrdinal[field.ShownName.ToUpper()] = field.Ordinal;
        }
        /// <summary>
        /// Null until a description is set, and reset to null when the description is cleared.
        /// </summary>
        protected Dictionary<string, int> _fieldNameToOrdinal;
        /// <summary>
        /// Upper-cases the requested name before the lookup, so "price" finds a field shown as
        /// "Price". Returns -1 when no description is set or the name is unknown.
        /// </summary>
        protected int GetFieldOrdinal(string fieldName)
        {
            if (_fieldNameToOrdinal == null)
                return -1;

            fieldName = fieldName.ToUpper();

            if (_fieldNameToOrdinal.ContainsKey(fieldName))
                return _fieldNameToOrdinal[fieldName];
            
            return -1;
        }

        [Description("当前选中表的数据行数。")]
        public int DataTotalRows
        {
            get { return (int)GetValue(DataTotalRowsProperty); }
            // Zero or a negative count clears the property back to the default 0.
            set { if (value <= 0) ClearValue(DataTotalRowsProperty); else SetValue(DataTotalRowsProperty, value); }
        }
        public static readonly DependencyProperty DataTotalRowsProperty = DependencyProperty.Register("DataTotalRows", typeof(int), typeof(DataManager), new PropertyMetadata(0));

        [Description("当前数据行的行号，0 表示第一行，>= DataRows 表示已经到数据行尾，没有数据了。")]
        public int CurrentRow
        {
            get { return (int)GetValue(CurrentRowProperty); }
            // Zero and negative values clear to the default 0, so the getter never returns a
            // negative row. A real change runs UpdateCurrentRowValues through OnCurrentRowChanged.
            set { if (value <= 0) ClearValue(CurrentRowProperty); else SetValue(CurrentRowProperty, value); }
        }
        public static readonly DependencyProperty CurrentRowProperty = DependencyProperty.Register("CurrentRow", typeof(int), typeof(DataManager), new PropertyMetadata(0, OnCurrentRowChanged));
        protected static void OnCurrentRowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DataManager).UpdateCurrentRowValues();
        }
        /// <summary>
        /// Moves to a row and reports whether that row is cached afterwards. A row outside the
        /// cache, or an empty cache, reloads synchronously. Inside a cache of 300 rows or more, a
        /// single step forward onto the row 5 before the cache end (CacheNextRows / 40) queues a
        /// 300-row reload starting 100 rows back. A single step back onto the row 5 after the cache
        /// start (CachePrevRows / 20) queues one starting 200 rows back. Both reloads run at
        /// ApplicationIdle, so the move itself is not delayed.
        /// </summary>
        public bool MoveTo(int currentRow)
        {
            if (currentRow < 0) return false;
            if (CacheCount <= 0 || currentRow < CacheStartRow || currentRow >= CacheStartRow + CacheCount)
            {
                // A miss reloads through CacheData(currentRow), starting 100 rows before the
                // target. If the load fails, the method returns false and CurrentRow is unchanged.
                if (!CacheData(currentRow)) return false;
            }
            else if (CacheCount >= CachePrevRows + CacheNextRows)
            {
                // Example: the cache starts at 1000 with 300 rows, and moving from 1294 to 1295
                // (1000 + 300 - 5) queues CacheData(1195, 300). The window then becomes rows 1195
                // to 1494 if the source has them.
                if (currentRow == CurrentRow + 1 && currentRow == CacheStartRow + CacheCount - CacheNextRows / 40)
                {
                    Dispatcher.BeginInvoke(new MethodInvoker(delegate
                    {
                        CacheData(Math.Max(0, currentRow - CachePrevRows), CachePrevRows + CacheNextRows);
                    }), DispatcherPriority.ApplicationIdle);
                }
                else if (currentRow == CurrentRow - 1 && currentRow == CacheStartRow + CachePrevRows / 20)
                {
                    // Example: the cache starts at 1000, and moving from 1006 to 1005 queues
                    // CacheData(805, 300), covering rows 805 to 1104 so there is room behind the
                    // current row.
                    Dispatcher.BeginInvoke(new MethodInvoker(delegate
                    {
                        CacheData(Math.Max(0, currentRow - CacheNextRows), CachePrevRows + CacheNextRows);
                    }), DispatcherPriority.ApplicationIdle);
                }
            }

            // This check runs again after any load. A row past the last cached row, such as one
            // beyond the data end, returns false and leaves CurrentRow as it was.
            if (currentRow < CacheStartRow || currentRow >= CacheStartRow + CacheCount)
                return false;

            CurrentRow = currentRow;
            // Called explicitly because the CurrentRow callback fires only when the value changes,
            // for example when the target is already the current row after a reload.
            UpdateCurrentRowValues();
            return true;
        }
        public bool MoveFirst()
        {
            return MoveTo(0);
        }
        public bool MovePrev()
        {
            // At row 0 this asks for row -1, which MoveTo rejects.
            return MoveTo(CurrentRow - 1);
        }
        public bool MoveNext()
        {
            return MoveTo(CurrentRow + 1);
        }
        public bool MoveLast()
        {
            // With no rows, DataTotalRows is 0, so this asks for row -1 and returns false.
            return MoveTo(DataTotalRows - 1);
        }

        [Description("当前数据行的所有列的数据。")]
        public ArrayList CurrentValues
        {
            get { return (ArrayList)GetValue(CurrentValuesProperty); }
            // Null or an empty list clears the property. A list with the same count whose items
            // all compare equal as strings, checked from the last item back, is ignored, so
            // OnCurrentValuesChanged only fires for a real change of data.
            set
            {
                if (value == null || value.Count <= 0) { ClearValue(CurrentValuesProperty); return; }
                ArrayList oldValues = CurrentValues;
                if (oldValues != null && oldValues.Count == value.Count)
                {
                    int i = value.Count - 1;
                    while (i >= 0 && string.Compare(value[i] as string, oldValues[i] as string) == 0) i--;
                    if (i < 0) return;
                }
                SetValue(CurrentValuesProperty, value);
            }
        }
        public static readonly DependencyProperty CurrentValuesProperty = DependencyProperty.Register("CurrentValues", typeof(ArrayList), typeof(DataManager), new PropertyMetadata(null, OnCurrentValuesChanged));
        protected static void OnCurrentValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Each stored change is announced as an InfoChangeType.DatabaseData change through
            // SystemInfo.NotifyChange.
            SystemInfo.NotifyChange(InfoChangeType.DatabaseData);
        }
        /// <summary>
        /// Copies the current cached row into CurrentValues as strings, turning database nulls into
        /// empty strings. Nothing happens without a cache, or when CurrentRow is outside
        /// DataTotalRows or the cached window, so CurrentValues keeps its previous contents. With
        /// ExternalDataType None the values are cleared instead.
        /// </summary>
        protected void UpdateCurrentRowValues()
        {
            if (CacheTable == null) return;

            if (ExternalDataType == ExternalDataType.None)
            {
                CurrentValues = null;
                return;
            }

            if (CurrentRow < 0 || CurrentRow >= DataTotalRows) return;
            if (CurrentRow < CacheStartRow || CurrentRow >= CacheStartRow + CacheTable.Rows.Count) return;
            ArrayList values = new ArrayList();
            // The cache index is relative to CacheStartRow: row 1205 with the cache starting at
            // 1195 is CacheTables.Rows[10].
            DataRow row = CacheTable.Rows[CurrentRow - CacheStartRow];
            for (int i = 0; i < CacheTable.Columns.Count; i++)
            {
                if (row.IsNull(i))
                    values.Add(string.Empty);
                else
                    values.Add(row[i].ToString());
            }
            CurrentValues = values;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataTable CacheTable
        {
            get { return (DataTable)GetValue(CacheTableProperty); }
            // A table that CompareTo reports as equal is ignored. Any change runs
            // OnCurrentRowChanged, so a new table recomputes CurrentValues against whatever
            // CacheStartRow holds at that moment.
            protected set { if (value != null && value.CompareTo(CacheTable) == 0) return; if (value == null) ClearValue(CacheTableProperty); else SetValue(CacheTableProperty, value); }
        }
        protected static readonly DependencyProperty CacheTableProperty = DependencyProperty.Register("CacheTable", typeof(DataTable), typeof(PropertyChangedObject), new PropertyMetadata(null, OnCurrentRowChanged));

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int CacheStartRow
        {
            get { return (int)GetValue(CacheStartRowProperty); }
            // Zero and negative values clear back to the default 0.
            protected set { if (value <= 0) ClearValue(CacheStartRowProperty); else SetValue(CacheStartRowProperty, value); }
        }
        protected static readonly DependencyProperty CacheStartRowProperty = DependencyProperty.Register("CacheStartRow", typeof(int), typeof(PropertyChangedObject), new PropertyMetadata(0));

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int CacheCount
        {
            // Number of cached rows, 0 when no table is cached. MoveTo and EnsureCache use it as
            // the window length.
            get
            {
                if (CacheTable == null) return 0;
                return CacheTable.Rows.Count;
            }
        }

        /// <summary>
        /// Path of the label file. baseFileName returns it so GetActualName can resolve the
        /// connection's file against it.
        /// </summary>
        public static string theLabelFile = string.Empty;
        /// <summary>
        /// Created when the class is initialized; the ExternalDataValue delegate set in the static
        /// constructor reads this field on every call.
        /// </summary>
        public static DataManager theDataManager = new DataManager();
        protected static string baseFileName { get { return theLabelFile; } }

        static DataManager()
        {
            // Database fields of items read the row of whichever data manager is current.
            DataProperty.ExternalDataValue = delegate(string fieldName, ref string value) { return theDataManager.GetExternalDataValue(fieldName, ref value); };
        }

        /// <summary>
        /// Rebases a file-backed connection when the label file moves. The actual file, resolved
        /// against the old base, goes into a new SuperFileName built from the new base. An
        /// unchanged base (compared without case) is left alone, as are None and ODBC, whose
        /// connection string is not a file.
        /// </summary>
        public void UpdateActualDataFile(string oldBaseFile, string newBaseFile)
        {
            if (string.Equals(oldBaseFile, newBaseFile, StringComparison.OrdinalIgnoreCase)) return;

            switch (ExternalDataType)
            {
                case ExternalDataType.None:
                case ExternalDataType.ODBC:
                    break;
                default:
                    ConnectionString = new SuperFileName(newBaseFile, ConnectionString.GetActualName(oldBaseFile));
                    break;
            }
        }

        /// <summary>
        /// Copies the data file into the save location and points the connection at the copy. The
        /// source file is looked up under OpenFileCacheTempPath through GetAbsoluteFileName. An
        /// empty name from CopyFile leaves the connection unchanged; otherwise AbsoluteName and
        /// RelativeName are both set to the returned name.
        /// </summary>
        public void saveAsBag(string SavePath, string OpenFileCacheTempPath)
        {
            if (ConnectionString.AbsoluteName != "")
            {
                string cachedFile = FileName.GetAbsoluteFileName(OpenFileCacheTempPath, ConnectionString.AbsoluteName);
                string bagName = CommonLibrary.Comm.FileBagHelp.CopyFile(SavePath, cachedFile);
                if (bagName != "")
                {
                    ConnectionString.AbsoluteName = bagName;
                    ConnectionString.RelativeName = bagName;
                    // A text source's table is its file, which may have been copied under a free name.
                    if (ExternalDataType == ExternalDataType.Text && DataTableDesc != null)
                        DataTableDesc = new TableDesc(new TableName(TableType.Table, bagName.TrimStart('\\')), DataTableDesc.Fields);
                }
            }
        }

        /// <summary>
        /// Reloads the window around the current row.
        /// </summary>
        public bool CacheData()
        {
            return CacheData(CurrentRow);
        }
        /// <summary>
        /// Loads up to 10000 rows starting CachePrevRows before baseRow, clamped at 0: baseRow 50
        /// starts at 0 and baseRow 5000 starts at 4900.
        /// </summary>
        public bool CacheData(int baseRow)
        {
            return CacheData(Math.Max(baseRow - CachePrevRows, 0), 10000);
        }
        /// <summary>
        /// Replaces the cache with fetched rows and updates the description, the total and
        /// CurrentRow to match. It returns false, leaving the cache as it was, when there is no
        /// data type, file name or table name, or when every reader fails. The reader may move
        /// startRow back when the window would run past the end, and CacheStartRow records where
        /// the rows really start.
        /// </summary>
        public bool CacheData(int startRow, int maxRows)
        {
            // watchedFile stays null on every early return, so the finally block then stops any
            // file watcher.
            string watchedFile = null;
            try
            {
                if (ExternalDataType == ExternalDataType.None) return false;
                // The connection's actual file is resolved against theLabelFile through
                // baseFileName.
                string fileName = ConnectionString.GetActualName(baseFileName);
                if (string.IsNullOrEmpty(fileName) || DataTableDesc == null || DataTableDesc.Name == null || string.IsNullOrEmpty(DataTableDesc.Name.Name)) return false;

                int totalRows = DataTotalRows;
                ODBCSourceTypeDesc sourceTypeDesc = new ODBCSourceTypeDesc();
                // FetchData may rewrite startRow and totalRows. sourceTypeDesc.Database receives
                // the file or database that was read, and it becomes the watched path.
                DataTable newTable = FetchData(ExternalDataType, fileName, DataTableDesc.Name, ref startRow, maxRows, sourceTypeDesc, null, ref totalRows);
                watchedFile = sourceTypeDesc.Database;
                if (newTable == null) return false;

                ArrayList fields = new ArrayList();
                foreach (DataColumn field in newTable.Columns)
                {
                    fields.Add(new FieldName(field));
                }
                // The description is rebuilt from the fetched columns, and when they differ from
                // the old ones the field-name map is rebuilt too.
                DataTableDesc = new TableDesc(DataTableDesc.Name, fields);

                DataTotalRows = totalRows;
                // CacheTable is assigned before CacheStartRow, so its callback computes values
                // with the old start. The explicit UpdateCurrentRowValues below recomputes them
                // once all three values are set.
                CacheTable = newTable;
                CacheStartRow = startRow;

                // CurrentRow is clamped into the fetched window: with rows 4700 to 4999 cached,
                // row 100 becomes 4700 and row 6000 becomes 4999. An empty fetch puts CurrentRow
                // on the last row of the reported total, or on 0.
                if (CacheTable.Rows.Count > 0)
                {
                    if (CurrentRow < startRow)
                        CurrentRow = startRow;
                    else if (CurrentRow >= startRow + CacheTable.Rows.Count)
                        CurrentRow = startRow + CacheTable.Rows.Count - 1;
                }
                else
                {
                    CurrentRow = Math.Max(0, totalRows - 1);
                }

                UpdateCurrentRowValues();
                return true;
            }
            finally
            {
                // Runs on success and on every return. A null path stops the watcher, and an
                // existing file is watched. A name that is neither an existing file nor a folder,
                // such as a server's database@server description, also stops the watcher.
                StartFileWatcher(watchedFile);
            }
        }

        /// <summary>
        /// Fetches rows for a caller without replacing the cache, and returns null on any failure.
        /// When the source reports a row count other than DataTotalRows, the cache is reloaded with
        /// CacheData() so the stored total follows the source.
        /// </summary>
        public DataTable FetchData(int startRow, int maxRows)
        {
            try
            {
                if (ExternalDataType == ExternalDataType.None) return null;
                string fileName = ConnectionString.GetActualName(baseFileName);
                if (string.IsNullOrEmpty(fileName) || DataTableDesc == null || DataTableDesc.Name == null || string.IsNullOrEmpty(DataTableDesc.Name.Name)) return null;

                int totalRows = DataTotalRows;
                // requestedStart keeps the start asked for, because the fetch may move startRow
                // backward.
                int requestedStart = startRow;
                DataTable nextTable = FetchData(ExternalDataType, fileName, DataTableDesc.Name, ref startRow, maxRows, null, null, ref totalRows);
                if (nextTable != null)
                {
                    // Drops rows the reader added by moving startRow back. For example, asking for
                    // 100 rows from 200 when there are 250 makes the driver start at 150, so the
                    // first 50 rows are removed and the result begins at row 200.
                    while (startRow < requestedStart)
                    {
                        nextTable.Rows.RemoveAt(0);
                        startRow++;
                    }
                }
                if (nextTable != null && totalRows != DataTotalRows)
                {
                    CacheData();
                }

                return nextTable;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Drops the cached rows. CurrentValues and CurrentRow stay as they were, because the
        /// CacheTable callback finds no table and returns at once.
        /// </summary>
        public void ClearCache()
        {
            CacheTable = null;
            CacheStartRow = 0;
        }

        /// <summary>
        /// Makes sure rows startRow to startRow + rows - 1 are cached, returning true at once when
        /// they already are. Shorter requests are widened to 300 rows, with about a third of the
        /// padding placed before the start. Example: startRow 1000 with 50 rows pads 250 rows,
        /// moves the start back by 250 * 100 / 300 = 83 to 917, and loads 300 rows.
        /// </summary>
        public bool EnsureCache(int startRow, int rows)
        {
            if (startRow >= CacheStartRow && startRow + rows <= CacheStartRow + CacheCount)
                return true;

            const int MinimalCacheRows = CachePrevRows + CacheNextRows;

            if (rows < MinimalCacheRows)
            {
                startRow -= (int)((double)(MinimalCacheRows - rows) * CachePrevRows / MinimalCacheRows);
                // Clamped so that a request near the top of the data starts at row 0.
                if (startRow < 0)
                    startRow = 0;
                rows = MinimalCacheRows;
            }

            return CacheData(startRow, rows);
        }

        #region file watcher
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected FileSystemWatcher fileWatcher;
        /// <summary>
        /// Watches the data source so edits to it reload the cache. A null or empty name unhooks
        /// the handlers and disposes any watcher. An existing file is watched through its folder,
        /// with its own name as filter; an existing folder is watched for all files; anything else
        /// stops watching. A watcher already on the same path and filter (compared without case) is
        /// kept; otherwise it is replaced.
        /// </summary>
        protected void StartFileWatcher(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                if (fileWatcher == null)
                    return;
                fileWatcher.Created -= new FileSystemEventHandler(fileWatcher_Changed);
                fileWatcher.Changed -= new FileSystemEventHandler(fileWatcher_Changed);
                fileWatcher.Deleted -= new FileSystemEventHandler(fileWatcher_Changed);
                fileWatcher.Renamed -= new RenamedEventHandler(fileWatcher_Renamed);
                fileWatcher.Dispose();
                fileWatcher = null;
                return;
            }

            string path = null, filter = null;
            if (File.Exists(fileName))
            {
                path = FileName.GetFilePath(fileName);
                filter = Path.GetFileName(fileName);
            }
            else if (Directory.Exists(fileName))
            {
                path = fileName;
                filter = "*.*";
            }

            if (string.IsNullOrEmpty(path))
            {
                StartFileWatcher(null);
                return;
            }

            if (fileWatcher != null && fileWatcher.Path.Equals(path, StringComparison.OrdinalIgnoreCase) && fileWatcher.Filter.Equals(filter, StringComparison.OrdinalIgnoreCase))
                return;

            StartFileWatcher(null);
            fileWatcher = new FileSystemWatcher(path, filter);
            fileWatcher.IncludeSubdirectories = false;
            // Subfolders are not watched. Name, size and last-write changes of matching entries
            // raise the events hooked below.
            fileWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Size | NotifyFilters.LastWrite;
            fileWatcher.Created += new FileSystemEventHandler(fileWatcher_Changed);
            fileWatcher.Changed += new FileSystemEventHandler(fileWatcher_Changed);
            fileWatcher.Deleted += new FileSystemEventHandler(fileWatcher_Changed);
            fileWatcher.Renamed += new RenamedEventHandler(fileWatcher_Renamed);
            fileWatcher.EnableRaisingEvents = true;
        }
        private void fileWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            // A rename is handled like any other change; the event arguments are not used.
            fileWatcher_Changed(sender, null);
        }
        /// <summary>
        /// FileSystemWatcher raises events on worker threads, so the timer is started through the
        /// Dispatcher. Each event restarts the one-second timer, so a burst of writes causes a
        /// single reload one second after the last event.
        /// </summary>
        private void fileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new MethodInvoker(delegate
                {
                    StartRefreshTimer(1000);
                }));
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected DispatcherTimer refreshTimer;
        /// <summary>
        /// A positive delay restarts the single refresh timer with that interval, creating it and
        /// hooking refreshTimer_Tick on first use. Zero or less unhooks, stops and discards the
        /// timer. Example: 1000 ms gives an interval of 1 second and 0 milliseconds.
        /// </summary>
        private void StartRefreshTimer(int milliseconds)
        {
            if (milliseconds > 0)
            {
                if (refreshTimer == null)
                {
                    refreshTimer = new DispatcherTimer();
                    refreshTimer.Tick += new EventHandler(refreshTimer_Tick);
                }
                else
                {
                    refreshTimer.Stop();
                }
                refreshTimer.Interval = new TimeSpan(0, 0, 0, milliseconds / 1000, milliseconds % 1000);
                refreshTimer.Start();
            }
            else
            {
                if (refreshTimer == null)
                    return;
                refreshTimer.Tick -= new EventHandler(refreshTimer_Tick);
                refreshTimer.Stop();
                refreshTimer = null;
            }
        }
        /// <summary>
        /// Fires once: the timer is discarded first, then CacheData() reloads around the current
        /// row when the application is idle.
        /// </summary>
        private void refreshTimer_Tick(object sender, EventArgs e)
        {
            StartRefreshTimer(0);
            Dispatcher.BeginInvoke(new MethodInvoker(delegate
            {
                CacheData();
            }), DispatcherPriority.ApplicationIdle);
        }
        #endregion

        /// <summary>
        /// Reads rows by trying the ExcelHelper reader, then ODBC drivers, then spreadsheet
        /// automation, and returns the first table that is not null. Exceptions from each reader
        /// are discarded and count as a null result, so null means all three failed. startRow and
        /// totalRows come back as the successful reader set them. When dataTables is given it
        /// receives table names, and a reader that fails after listing may already have added some.
        /// </summary>
        public static DataTable FetchData(ExternalDataType dataType, string connectionString, TableName tableName, ref int startRow, int maxRows, ODBCSourceTypeDesc sourceTypeDesc, ArrayList dataTables, ref int totalRows)
        {
            DataTable result = null;
            try
            {
                // FetchDataNPOI does not look at dataType, so this reader is tried first for every
                // kind of source, ODBC included.
                result = FetchDataNPOI(dataType, connectionString, tableName, ref startRow, maxRows, sourceTypeDesc, dataTables, ref totalRows);
            }
            catch (Exception) { }
            if (result == null)
            {
                try
                {
                    result = FetchDataDriver(dataType, connectionString, tableName, ref startRow, maxRows, sourceTypeDesc, dataTables, ref totalRows);
                }
                catch (Exception) { }
            }

            if (result == null)
            {
                try
                {
                    result = FetchDataInterop(dataType, connectionString, tableName, ref startRow, maxRows, sourceTypeDesc, dataTables, ref totalRows);
                }
                catch (Exception) { }
            }

            return result;
        }

        /// <summary>
        /// Reads up to maxRows rows from the file in connectionString through ExcelHelper. It
        /// passes tableName.Name as the helper's table name and copies the name the helper ends up
        /// with back into tableName. startRow is first clamped with the caller's totalRows: 250
        /// known rows and maxRows 10000 give 0. totalRows is then replaced by the helper's own
        /// count.
        /// </summary>
        public static DataTable FetchDataNPOI(ExternalDataType dataType, string connectionString, TableName tableName, ref int startRow, int maxRows, ODBCSourceTypeDesc sourceTypeDesc, ArrayList dataTables, ref int totalRows)
        {
            CommonLibrary.Comm.ExcelHelper xlhelper = new CommonLibrary.Comm.ExcelHelper();
            xlhelper.tableName = tableName.Name;
            if (startRow > totalRows - maxRows)
                startRow = Math.Max(0, totalRows - maxRows);

            DataTable dt = xlhelper.ImportExcel(connectionString, 0, startRow, maxRows, true);
            tableName.Name = xlhelper.tableName;
            if (dataTables != null)
            {
                foreach (string s in xlhelper.SheetTableList)
                {
                    dataTables.Add(new TableName(TableType.Table, s));
                }
            }

            if (sourceTypeDesc != null)
            {
                sourceTypeDesc.Database = connectionString;
                // The file path is reported as Database, so CacheData watches the file itself.
                sourceTypeDesc.DataSource = ExternalDataType.Excel.ToString();
            }

            totalRows = xlhelper.totalRows;
            return dt;
        }

        /// <summary>
        /// Reads a whole worksheet through COM automation. A null tableName returns an empty table
        /// without opening anything. The sheet is matched by name without case, and an empty name
        /// selects the first sheet and is written back into tableName. Every sheet name is added to
        /// dataTables when a list is given. Any exception, or a workbook that does not open, leads
        /// to null.
        /// </summary>
        public static DataTable FetchDataInterop(ExternalDataType dataType, string connectionString, TableName tableName, ref int startRow, int maxRows, ODBCSourceTypeDesc sourceTypeDesc, ArrayList dataTables, ref int totalRows)
        {
            if (tableName == null) return new DataTable();

            using (new OverrideBusyCursor())
            {
                try
                {
                    object none = System.Reflection.Missing.Value;
                    // The spreadsheet processes already running are the user's and are left alone.
                    int[] userExcel = Array.ConvertAll(Process.GetProcessesByName("excel"), p => p.Id);
                    // The COM object created from this class id is cast to the automation
                    // Application type and kept hidden while reading.
                    Microsoft.Office.Interop.Excel.Application excel = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                    if (excel == null)
                        return null;
                    excel.Visible = false;
                    excel.UserControl = true;

                    // The third argument opens the workbook read-only.
                    Microsoft.Office.Interop.Excel.Workbook workbook = excel.Application.Workbooks.Open(connectionString, none, true, none, none, none, none, none, none, true, none, none, none, none, none);

                    if (workbook != null)
                    {
                        excel.Visible = false;
                        Microsoft.Office.Interop.Excel.Worksheet sheet = null;
                        for (int s = 1; s <= workbook.Worksheets.Count; s++)
                        {
                            string sheetName = ((Microsoft.Office.Interop.Excel.Worksheet)workbook.Worksheets[s]).Name;
                            if (s == 1 && string.IsNullOrEmpty(tableName.Name))
                                tableName.Name = sheetName;
                            if (!string.IsNullOrEmpty(tableName.Name) && tableName.Name.ToLower() == sheetName.ToLower())
                                sheet = (Microsoft.Office.Interop.Excel.Worksheet)workbook.Worksheets[s];
                            if (dataTables != null)
                            {
                                dataTables.Add(new TableName(TableType.Table, sheetName));
                            }
                        }

                        DataTable dt = null;
                        if (sheet != null)
                        {
                            // The sheet's extent comes from CurrentRegion. Row 1 supplies the
                            // column names from the cells' displayed text, and rows 2 to rowNumber
                            // become data, so a region of 5 rows gives 4 data rows. All values are
                            // taken as displayed text.
                            int rowNumber = sheet.Cells.CurrentRegion.Rows.Count;
                            int columnNumber = sheet.Cells.CurrentRegion.Columns.Count;
                            if (rowNumber > 0 && columnNumber > 0)
                            {
                                dt = new DataTable();
                                for (int c = 1; c <= columnNumber; c++)
                                {
                                    Microsoft.Office.Interop.Excel.Range colR = (Microsoft.Office.Interop.Excel.Range)sheet.Cells[1, c];
                                    string colName = colR.Text.ToString();
                                    dt.Columns.Add(colName);
                                }
                                for (int r = 2; r <= rowNumber; r++)
                                {
                                    DataRow newRow = dt.NewRow();
                                    for (int c = 1; c <= columnNumber; c++)
                                    {
                                        Microsoft.Office.Interop.Excel.Range colR = (Microsoft.Office.Interop.Excel.Range)sheet.Cells[r, c];
                                        string colValue = colR.Text.ToString();
                                        newRow[c - 1] = colValue;
                                    }
                                    dt.Rows.Add(newRow);
                                }

                                // Every row is returned regardless of startRow and maxRows, so
                                // the rows start at the first.
                                startRow = 0;

                                if (sourceTypeDesc != null)
                                {
                                    sourceTypeDesc.Database = connectionString;
                                    sourceTypeDesc.DataSource = ExternalDataType.Excel.ToString();
                                }

                                // totalRows equals the rows read, since the whole sheet forms the
                                // window.
                                totalRows = dt.Rows.Count;
                            }
                        }

                        // The automation instance is shut down before the process sweep, and
                        // GC.Collect afterwards lets the runtime wrappers of the COM objects be
                        // released.
                        excel.Quit();
                        excel = null;
                        // This ends only the processes named excel that were started since.
                        foreach (Process process in Process.GetProcessesByName("excel"))
                        {
                            if (Array.IndexOf(userExcel, process.Id) < 0)
                                process.Kill();
                        }
                        GC.Collect();

                        // dt is null when no sheet matched or the region was empty, and that null
                        // reaches the caller.
                        return dt;
                    }
                }
                catch { }
            }
            return null;
        }

        /// <summary>
        /// Reads rows through ODBC. Each file type tries an older driver name, then a newer one,
        /// and keeps the first connection that opens; ODBC uses connectionString as given. The
        /// method then fills sourceTypeDesc, lists tables into dataTables, counts the rows of
        /// tableName, clamps startRow and fills a DataTable with that window. A null tableName
        /// returns an empty table after listing. Any exception returns null, and the connection is
        /// closed in finally.
        /// </summary>
        public static DataTable FetchDataDriver(ExternalDataType dataType, string connectionString, TableName tableName, ref int startRow, int maxRows, ODBCSourceTypeDesc sourceTypeDesc, ArrayList dataTables, ref int totalRows)
        {
            string trace = "";
            if (dataType == ExternalDataType.None) return null;
            if (string.IsNullOrEmpty(connectionString)) return null;

            using (new OverrideBusyCursor())
            {

                System.Data.Odbc.OdbcConnection odbcConn = null;
                try
                {
                    string folder, extension;
                    switch (dataType)
                    {
                        case ExternalDataType.Excel:
                            if (File.Exists(connectionString))
                            {
                                // The doubled braces in the format string put single braces around
                                // the driver name. The ?? operator tries the second driver only
                                // when the first connection does not open.
                                odbcConn = OpenOdbcConnection(string.Format("Driver={{{0}}};DBQ={1};ReadOnly=1;", "Microsoft Excel Driver (*.xls)", connectionString))
                                    ?? OpenOdbcConnection(string.Format("Driver={{{0}}};DBQ={1};ReadOnly=1;", "Microsoft Excel Driver (*.xls, *.xlsx, *.xlsm, *.xlsb)", connectionString));
                            }
                            break;
                        case ExternalDataType.Access:
                            if (File.Exists(connectionString))
                            {
                                odbcConn = OpenOdbcConnection(string.Format("Driver={{{0}}};DBQ={1};ReadOnly=1;", "Microsoft Access Driver (*.mdb)", connectionString))
                                    ?? OpenOdbcConnection(string.Format("Driver={{{0}}};DBQ={1};ReadOnly=1;", "Microsoft Access Driver (*.mdb, *.accdb)", connectionString));
                            }
                            break;
                        case ExternalDataType.Text:
                            if (File.Exists(connectionString))
                            {
                                folder = FileName.GetFilePath(connectionString);
                                extension = Path.GetExtension(connectionString);
                                // The driver is given the extension without its dot: data.csv
                                // gives csv, and a file without an extension gives *.
                                if (string.IsNullOrEmpty(extension)) { extension = "*"; }
                                else if (extension[0] == '.') { extension = extension.Substring(1); }
                                odbcConn = OpenOdbcConnection(string.Format("Driver={{{0}}};DefaultDir={1};Extensions={2};FIL=text;", "Microsoft Text Driver (*.txt, *.csv)", folder, extension))
                                    ?? OpenOdbcConnection(string.Format("Driver={{{0}}};DefaultDir={1};Extensions={2};FIL=text;", "Microsoft Access Text Driver (*.txt, *.csv)", folder, extension));
                            }
                            break;
                        case ExternalDataType.ODBC:
                            odbcConn = OpenOdbcConnection(connectionString);
                            break;
                        default:
                            return null;
                    }

                    if (odbcConn == null) return null;

                    // For drivers whose names start with SQLS or SQLNC, Database becomes
                    // database@server, which is not a path, so CacheData stops watching. Text
                    // sources report their file path, which the watcher can follow.
                    if (sourceTypeDesc != null)
                    {
                        if (odbcConn.Driver.StartsWith("SQLS", StringComparison.OrdinalIgnoreCase))
                        {
                            sourceTypeDesc.Database = string.Format("{0}@{1}", odbcConn.Database, odbcConn.DataSource);
                            sourceTypeDesc.DataSource = "SQL Server";
                        }
                        else if (odbcConn.Driver.StartsWith("SQLNC", StringComparison.OrdinalIgnoreCase))
                        {
                            sourceTypeDesc.Database = string.Format("{0}@{1}", odbcConn.Database, odbcConn.DataSource);
                            sourceTypeDesc.DataSource = "SQL Native Client";
                        }
                        else if (dataType == ExternalDataType.Text)
                        {
                            sourceTypeDesc.Database = connectionString;
                            sourceTypeDesc.DataSource = odbcConn.DataSource;
                        }
                        else
                        {
                            sourceTypeDesc.Database = odbcConn.Database;
                            sourceTypeDesc.DataSource = odbcConn.DataSource;
                            trace = "1-";
                        }
                    }

                    if (dataTables != null)
                    {
                        // Text sources list only their own file, and a successful catalog query
                        // covers ODBC. Otherwise the Tables and Views schema collections are read.
                        bool listSchemaTables = true;
                        switch (dataType)
                        {
                            case ExternalDataType.Text:
                                dataTables.Add(new TableName(TableType.Table, Path.GetFileName(connectionString)));
                                listSchemaTables = false;
                                break;
                            case ExternalDataType.ODBC:
                                // Reads user objects from the sys.all_objects catalog view. Any
                                // object whose type description contains VIEW is listed as a view
                                // and the rest as tables. If the query fails it returns null, and
                                // the schema collections are used instead.
                                DataTable catalog = OpenOdbcReaderTable(odbcConn, "select name, type_desc from sys.all_objects where is_ms_shipped = 0 and (type_desc like '%TABLE%' or type_desc like '%VIEW%')");
                                if (catalog != null) {
                                    foreach (DataRow dr in catalog.Rows)
                                    {
                                        bool isView = dr["type_desc"].ToString().IndexOf("VIEW", StringComparison.OrdinalIgnoreCase) >= 0;
                                        dataTables.Add(new TableName(isView ? TableType.View : TableType.Table, dr["name"].ToString()));
                                    }
                                    listSchemaTables = false;
                                }
                                break;
                        }
                        if (listSchemaTables)
                        {
                            try
                            {
                                bool isAccess = odbcConn.DataSource.Equals("ACCESS", StringComparison.OrdinalIgnoreCase);
                                DataTable dataStruct = odbcConn.GetSchema("Tables");
                                if (dataStruct != null && dataStruct.Rows.Count > 0)
                                {
                                    int tableType = dataStruct.Columns.IndexOf("TABLE_TYPE");
                                    foreach (DataRow dr in dataStruct.Rows)
                                    {
                                        // System tables are skipped only when the data source is
                                        // ACCESS and the schema has a TABLE_TYPE column.
                                        if (tableType < 0 || !isAccess || string.Compare(dr[tableType].ToString(), "SYSTEM TABLE", true) != 0)
                                        {
                                            trace += "2-";
                                            dataTables.Add(new TableName(TableType.Table, dr["TABLE_NAME"].ToString()));
                                        }
                                    }
                                }
                            }
                            catch { }

                            try
                            {
                                DataTable viewStruct = odbcConn.GetSchema("Views");
                                if (viewStruct != null && viewStruct.Rows.Count > 0)
                                {
                                    trace += "3-";
                                    foreach (DataRow dr in viewStruct.Rows)
                                    {
                                        dataTables.Add(new TableName(TableType.View, dr["TABLE_NAME"].ToString()));
                                    }
                                }
                            }
                            catch { }
                        }
                        // For spreadsheet sources, entries named Sheet… are dropped when counting
                        // their rows fails or gives 0. The loop runs backward so that RemoveAt
                        // does not shift entries still to be checked.
                        if (dataTables.Count > 0 && odbcConn.DataSource.StartsWith("EXCEL", StringComparison.OrdinalIgnoreCase))
                        {
                            trace += "4-";
                            for (int i = dataTables.Count - 1; i >= 0; i--)
                            {
                                string sheetName = (dataTables[i] as TableName).Name;
                                trace += "-" + sheetName;
                                if (sheetName.StartsWith("Sheet", StringComparison.OrdinalIgnoreCase))
                                {
                                    int? scalarValue = ExecuteOdbcScalar(odbcConn, "select count(*) from " + QuoteTableName(sheetName) + ";");
                                    if (!scalarValue.HasValue || scalarValue.Value <= 0) dataTables.RemoveAt(i);
                                }
                            }
                        }
                        // ArrayList.Sort orders the names by TableName's own comparison.
                        dataTables.Sort();
                    }

                    if (tableName == null)
                    {
                        return new DataTable();
                    }

                    trace += "5-tableName=" + tableName.Name;

                    // If the named table cannot be counted, a caller that passed a list gets the
                    // first listed table instead, and its name is written back into tableName.
                    // Without a list the result is null, and with an empty list it is an empty
                    // table.
                    int? rowCountResult = ExecuteOdbcScalar(odbcConn, "select count(*) from " + QuoteTableName(tableName.Name) + ";");
                    if (!rowCountResult.HasValue)
                    {
                        if (dataTables == null)
                        {
                            return null;
                        }
                        else if (dataTables.Count <= 0)
                        {
                            return new DataTable();
                        }
                        tableName.Name = (dataTables[0] as TableName).Name;
                        rowCountResult = ExecuteOdbcScalar(odbcConn, "select count(*) from " + QuoteTableName(tableName.Name) + ";");
                        if (!rowCountResult.HasValue)
                        {
                            return null;
                        }
                    }
                    trace += "6-";
                    totalRows = rowCountResult.Value;

                    // Moves the window back so it ends at the last row: 5000 rows with startRow
                    // 4900 and maxRows 300 start at 4700. A maxRows larger than the total starts
                    // at 0.
                    if (startRow > totalRows - maxRows)
                        startRow = Math.Max(0, totalRows - maxRows);

                    DataTable table = new DataTable(tableName.Name);
                    using (var dataAdapter = new System.Data.Odbc.OdbcDataAdapter("select * from " + QuoteTableName(tableName.Name) + ";", odbcConn))
                    {
                        // Fill skips startRow records and adds at most maxRows rows.
                        dataAdapter.Fill(startRow, maxRows, table);
                    }

                    trace += "61-dataTable1=" + table.Rows.Count + "sql = select * from \"" + tableName.Name + "\";";
                    // For text sources, each column that came back as a non-string type, or that
                    // has no ColN entry in the schema.ini of the source folder, gets "name Char
                    // Width 255" written. The window is then read again so that the columns come
                    // back as character data.
                    if (odbcConn.DataSource.StartsWith("TEXT", StringComparison.OrdinalIgnoreCase) && table.Columns != null && table.Columns.Count > 0)
                    {
                        bool schemaChanged = false;
                        IniFile schemaIni = new IniFile(FileName.GetSafePath(odbcConn.Database) + "schema.ini");
                        foreach (DataColumn dc in table.Columns)
                        {
                            // Entries are numbered from 1, so the first column is Col1.
                            string key = string.Format("Col{0}", dc.Ordinal + 1);
                            if (dc.DataType != typeof(string) || string.IsNullOrEmpty(schemaIni.GetValueS(tableName.Name, key)))
                            {
                                schemaChanged = true;
                                schemaIni.SetValue(tableName.Name, key, string.Format("{0} Char Width 255", dc.ColumnName));
                            }
                        }
                        trace += "7-";
                        if (schemaChanged)
                        {
                            // A new table is used so the second Fill does not append to the rows
                            // of the first read.
                            table = new DataTable(tableName.Name);
                            using (var dataAdapter = new System.Data.Odbc.OdbcDataAdapter("select * from " + QuoteTableName(tableName.Name) + ";", odbcConn))
                            {
                                dataAdapter.Fill(startRow, maxRows, table);
                            }
                        }
                    }

                    trace += "8-";
                    return table;
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    if (odbcConn != null)
                    {
                        // Errors from Close or Dispose are ignored so they do not replace the
                        // table being returned.
                        try
                        {
                            odbcConn.Close();
                            odbcConn.Dispose();
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Works like FetchDataInterop but treats row 1 as data. Columns are named F1, F2 and so
        /// on, and every row of the region becomes a table row. There is no catch here, so
        /// exceptions reach the caller.
        /// </summary>
        public static DataTable FetchDataInteropWithoutHeader(ExternalDataType dataType, string connectionString, TableName tableName, ref int startRow, int maxRows, ODBCSourceTypeDesc sourceTypeDesc, ArrayList dataTables, ref int totalRows)
        {
            if (tableName == null) return new DataTable();

            using (new OverrideBusyCursor())
            {
                object none = System.Reflection.Missing.Value;
                int[] userExcel = Array.ConvertAll(Process.GetProcessesByName("excel"), p => p.Id);
                Microsoft.Office.Interop.Excel.Application excel = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                if (excel == null)
                    return null;
                excel.Visible = false;
                excel.UserControl = true;

                Microsoft.Office.Interop.Excel.Workbook workbook = excel.Application.Workbooks.Open(connectionString, none, true, none, none, none, none, none, none, true, none, none, none, none, none);

                if (workbook != null)
                {
                    excel.Visible = false;
                    Microsoft.Office.Interop.Excel.Worksheet sheet = null;
                    for (int s = 1; s <= workbook.Worksheets.Count; s++)
                    {
                        string sheetName = ((Microsoft.Office.Interop.Excel.Worksheet)workbook.Worksheets[s]).Name;
                        if (s == 1 && string.IsNullOrEmpty(tableName.Name))
                            tableName.Name = sheetName;
                        if (!string.IsNullOrEmpty(tableName.Name) && tableName.Name.ToLower() == sheetName.ToLower())
                            sheet = (Microsoft.Office.Interop.Excel.Worksheet)workbook.Worksheets[s];
                        if (dataTables != null)
                        {
                            dataTables.Add(new TableName(TableType.Table, sheetName));
                        }
                    }

                    DataTable dt = null;
                    if (sheet != null)
                    {
                        dt = new DataTable();
                        for (int c = 1; c <= sheet.Cells.CurrentRegion.Columns.Count; c++)
                        {
                            //一次性动态增加列，后面赋值时可以不用判断列数是否存在
                            dt.Columns.Add("F" + c.ToString());  
                        }
                        int rows = sheet.Cells.CurrentRegion.Rows.Count;
                        for (int r = 1; r <= rows; r++)
                        {
                            DataRow newRow = dt.NewRow();
                            for (int c = 1, m = sheet.Cells.CurrentRegion.Columns.Count; c <= m; c++)
                            {
                                Microsoft.Office.Interop.Excel.Range colR = (Microsoft.Office.Interop.Excel.Range)sheet.Cells[r, c];
                                string colValue = colR.Text.ToString();
                                newRow[c - 1] = colValue;
                            }
                            dt.Rows.Add(newRow);
                        }

                        startRow = 0;

                        if (sourceTypeDesc != null)
                        {
                            sourceTypeDesc.Database = connectionString;
                            sourceTypeDesc.DataSource = ExternalDataType.Excel.ToString();
                        }

                        totalRows = dt.Rows.Count;
                    }

                    excel.Quit();
                    excel = null;
                    foreach (Process process in Process.GetProcessesByName("excel"))
                    {
                        if (Array.IndexOf(userExcel, process.Id) < 0)
                            process.Kill();
                    }
                    GC.Collect();

                    return dt;
                }
            }

            return null;
        }

        /// <summary>
        /// Wraps a name in double quotes and doubles any quote inside it, so a"b becomes "a""b" and
        /// null becomes "".
        /// </summary>
        private static string QuoteTableName(string name)
        {
            return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Returns an open connection, or null when construction or Open throws or the connection
        /// stays closed.
        /// </summary>
        private static System.Data.Odbc.OdbcConnection OpenOdbcConnection(string connectionString)
        {
            try
            {
                var conn = new System.Data.Odbc.OdbcConnection(connectionString);
                conn.Open();
                if (conn.State == ConnectionState.Closed) return null;
                return conn;
            }
            catch { return null; }
        }

        /// <summary>
        /// Fills a table with the full query result, or returns null on any error.
        /// </summary>
        private static DataTable OpenOdbcReaderTable(System.Data.Odbc.OdbcConnection connection, string readerQuery)
        {
            try
            {
                using (System.Data.Odbc.OdbcDataAdapter odbcDataAdapter = new System.Data.Odbc.OdbcDataAdapter(readerQuery, connection))
                {
                    DataTable table = new DataTable();
                    odbcDataAdapter.Fill(table);
                    return table;
                }
            }
            catch { return null; }
        }

        /// <summary>
        /// Runs a query and parses its first value as an int, so a count of 42 returns 42. It
        /// returns null when there is no value, the value's text is not an integer, or the command
        /// throws.
        /// </summary>
        private static int? ExecuteOdbcScalar(System.Data.Odbc.OdbcConnection connection, string query)
        {
            try
            {
                object value = new System.Data.Odbc.OdbcCommand(query, connection).ExecuteScalar();
                if (value == null) return null;
                int scalarValue = 0;
                if (!int.TryParse(value.ToString(), out scalarValue)) return null;
                return scalarValue;
            }
            catch { return null; }
        }

        #region ShowExternalDataProperty
        /// <summary>
        /// Opens the external data settings dialog on this manager and returns the dialog's result.
        /// </summary>
        public bool ShowExternalDataProperty(DependencyObject owner)
        {
            return new ExternalDataSetting(this).ShowDialog(owner);
        }
        /// <summary>
        /// Opens the same dialog, preset with a data type and a connection string.
        /// </summary>
        public bool ShowExternalDataProperty(ExternalDataType dataType, string connectionString, DependencyObject owner)
        {
            return new ExternalDataSetting(this, dataType, connectionString).ShowDialog(owner);
        }
        #endregion

        #region SearchExternalData
        /// <summary>
        /// Opens the data search dialog on this manager and returns its result.
        /// </summary>
        public bool SearchExternalData(DependencyObject owner)
        {
            return new DataSearchDialog(this).ShowDialog(owner);
        }
        #endregion

        #region GetExternalDataValue
        /// <summary>
        /// Answers a label field lookup. When the field is known, the current row has a value at
        /// its ordinal and a data type is set, value becomes that text and the result is true. For
        /// example, field "Price" at ordinal 2 with current values A, B, 9.50 yields 9.50.
        /// Otherwise value becomes DataProperty.CombineFieldMark(fieldName) and the result is
        /// false.
        /// </summary>
        public bool GetExternalDataValue(string fieldName, ref string value)
        {
            int ordinal = GetFieldOrdinal(fieldName);
            if (ordinal >= 0 && CurrentValues != null && ordinal < CurrentValues.Count && ExternalDataType != ExternalDataType.None)
            {
                value = CurrentValues[ordinal] as string;
                return true;
            }
            value = DataProperty.CombineFieldMark(fieldName);
            return false;
        }
        #endregion
    }
}
