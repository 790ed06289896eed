/*
 * Holds one print job's label image and carries it from a rendered bitmap or image file, through
 * cache files on disk, to the printer command bytes, with a status value that other threads poll.
 * A constructor either writes the bitmap as strip files under a shared CacheTemp GUID folder or
 * records existing files, leaving the status at Initialise. SetPrintCmd then has the printer
 * object read those files into one command and raises the status to WaitExecutePrint. The printing
 * side reads asynPrintCmd, which blocks until that point. Disposing the cache runs CleanCache,
 * which deletes the files, detaches the item from the controller and marks CompletePrint.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows;
using System.IO;
using CommonLibrary.Comm;
using System.Threading;
using System.Runtime.CompilerServices;

namespace LabelEditor.BLL {
    public class PrintItemCache : IDisposable {
        /// <summary>
        /// MovedataM uses canvas, cavnvasKey, dataKey and dataN, together with the static
        /// DesignerCanvas keys, to move the shared data manager to record dataN.
        /// </summary>
        public DesignerCanvas canvas;
        /// <summary>
        /// Static, so every cache shares one GUID folder name; CachedPath replaces it when it is
        /// empty or its folder is gone.
        /// </summary>
        public static string _cachedPath = string.Empty;
        public long SequenceDataN = -1;

        public string dataKey = "";
        public string cavnvasKey = "";
        /// <summary>
        /// -1 means no record; MovedataM acts only for values of 0 or more.
        /// </summary>
        public int dataN = -1;

        /// <summary>
        /// 移动到
        /// </summary>
        public void MovedataM() {
            // Acts only while the designer's current canvasKey and the data manager's dataKey
            // still equal the keys stored here, so a cache made for another canvas or data set
            // never moves the shared position; any exception is swallowed.
            try {
                if (canvas != null && DesignerCanvas.canvasKey == cavnvasKey) {
                    var dataM = DesignerCanvas.theDataManager;

                    if (dataN >= 0 && dataKey != null && dataKey == dataM.dataKey && canvas != null) {
                        // Dispatcher.Invoke runs the move on the canvas's UI thread and waits for
                        // it; the keys and CacheCount are checked again there because they may
                        // change before the delegate runs.
                        canvas.Dispatcher.Invoke(new Action(() =>
                        {
                            if (dataM != null && dataKey == dataM.dataKey && dataM.CacheCount > 0 && dataN >= 0) {
                                dataM.MoveTo(dataN);
                            }
                        }));
                    }
                }
            } catch { }
        }
        /// <summary>
        /// Returns the one shared cache folder under CacheTemp, ending in a backslash; a fresh GUID
        /// folder is created when none is set yet or the old folder was deleted. One thread at a
        /// time, so threads that find none set all get the same new folder.
        /// </summary>
        public static string CachedPath {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get {
                string folder = "";
                // Folders live under CacheTemp in the application base directory; with _cachedPath
                // set and its folder present, the result is that folder plus a backslash and
                // nothing is created.
                string parentFolder = AppDomain.CurrentDomain.BaseDirectory + "CacheTemp\\";
                if (_cachedPath != string.Empty) {
                    folder = parentFolder + _cachedPath;
                    if (Directory.Exists(folder)) {
                        return folder + "\\";
                    }
                }

                // A new GUID is drawn until no folder of that name exists, and _cachedPath is
                // updated each time, so the stored name always matches the folder created below.
                do {
                    _cachedPath = Guid.NewGuid().ToString();
                    folder = parentFolder + _cachedPath;
                } while (Directory.Exists(folder)); //有可能数据冲突

                Directory.CreateDirectory(folder);
                return folder + "\\";
            }
        }
        public PrintItemCasheStatus printItemCasheStatus {
            get { return _printItemCasheStatus; }
            set { _printItemCasheStatus = value; }
        }

        /// <summary>
        /// Each cache gets its own ItemCache- prefixed GUID; every constructor sets it, so the
        /// CacheId getter creates one only if _CacheId is still empty.
        /// </summary>
        private string GetCacheId() {
            return "ItemCache-" + Guid.NewGuid().ToString();
        }
        private string _CacheId = "";
        public string CacheId {
            get {
                if (_CacheId == string.Empty) {
                    _CacheId =  GetCacheId();
                }
                return _CacheId;
            }
        }
        private PrintItemCasheStatus _printItemCasheStatus;

        private byte[] _printCmd;
        public byte[] PrintCmd {
            get { return _printCmd; }
            set { _printCmd = value; }
        }
        private readonly object LockCacheWaitExecutePrint = new object();

        public byte[] asynPrintCmd {
            get {
                // Polls every 100 ms with no time limit until another call raises the status to
                // WaitExecutePrint or beyond; the lock lets only one reader wait at a time.
                lock (LockCacheWaitExecutePrint) {
                    int WaitTime = 0;
                    while (printItemCasheStatus < PrintItemCasheStatus.WaitExecutePrint) {
                        WaitTime++;
                        Thread.Sleep(100);
                    }
                    // A GiveUp status yields null; otherwise the data manager is first moved to
                    // this item's record and then the command is returned.
                    if (printItemCasheStatus == PrintItemCasheStatus.GiveUp) {
                        return null;
                    }
                    MovedataM();
                    return _printCmd;
                }
            }
        }

        private readonly object LockCacheInitialise = new object();
        private string[] _cacheFiles;
        
        public string[] asynCacheFiles {
            get {
                // Same pattern as asynPrintCmd, but waits only for Initialise, the status set once
                // the cache files are saved or given; SetPrintCmd reads it, so that call blocks
                // until the files exist.
                lock (LockCacheInitialise) {
                    int WaitTime = 0;
                    while (printItemCasheStatus < PrintItemCasheStatus.Initialise) {
                        WaitTime++;
                        Thread.Sleep(100);
                    }
                    if (printItemCasheStatus == PrintItemCasheStatus.GiveUp) {
                        return null;
                    }
                    return _cacheFiles;
                }
            }
        }

        public string[] CacheFiles {
            get { return _cacheFiles; }
            set { _cacheFiles = value; }
        }
        /// <summary>
        /// Tells whether CacheFiles hold full paths (true) or bare file names inside CachedPath
        /// (false); SetPrintCmd and CleanCache both resolve entries by it.
        /// </summary>
        protected bool _absFilePath;
        /// <summary>
        /// Total size of the cached files in whole kilobytes, each file's byte length divided by
        /// 1024 before summing.
        /// </summary>
        protected int _fileSize;
        public int FileSize {
            get { return _fileSize; }
        }
        public bool AbsFilePath {
            set { _absFilePath = value; }
        }
        /// <summary>
        /// The bitmap and image-path constructors test this in their bodies, after the initialiser
        /// has run, so they take the cache-file branch.
        /// </summary>
        private bool isCache = true;
        public bool IsCache {
            get { return isCache; }
            set { isCache = value; }
        }
        private bool _IsCacheFileAbsoluteFilepath = false;
        public bool IsCacheFileAbsoluteFilepath {
            get { return _IsCacheFileAbsoluteFilepath; }
            set { _IsCacheFileAbsoluteFilepath = value; }
        }
        private PrintController _printController;
        protected AsbPtPrint _ptPrint;
        public PrintController printController {
            set { _printController = value; }
        }
        /// <summary>
        /// Sets only the printer and id; the status keeps its default value and no files are set,
        /// so the blocking getters wait until something else advances the status.
        /// </summary>
        public PrintItemCache(AsbPtPrint ptPrint) {
            _ptPrint = ptPrint;
            _CacheId = GetCacheId();
        }
        public PrintItemCache(BitmapSource bitmap, AsbPtPrint ptPrint) {
            _ptPrint = ptPrint;
            _CacheId = GetCacheId();
            // Writes the bitmap as strip files and sets Initialise or Error; the command itself is
            // built later by SetPrintCmd.
            if (isCache) {
                SavePrintBitmapSource(bitmap);
            } else {
                _printCmd = _ptPrint.GetPrintImageCmd(bitmap);
                printItemCasheStatus = PrintItemCasheStatus.WaitExecutePrint;
            }
        }
        public PrintItemCache(string imagePath, AsbPtPrint ptPrint) {
            _ptPrint = ptPrint;
            _CacheId = GetCacheId();
            if (isCache) {
                // Records the existing file by its absolute path without copying it, so CleanCache
                // later deletes that very file.
                SavePrintBitmapSource(imagePath);
            } else {
                _printCmd = _ptPrint.GetPrintImageCmd(imagePath);
                printItemCasheStatus = PrintItemCasheStatus.WaitExecutePrint;
            }
        }
        /// <summary>
        /// For files already on disk the status goes straight to Initialise, and the flag decides
        /// whether entries are full paths or names under CachedPath.
        /// </summary>
        public PrintItemCache(string[] cacheFiles, AsbPtPrint ptPrint, bool isCacheFileAbsoluteFilepath = true) {
            _ptPrint = ptPrint;
            _CacheId = GetCacheId();
            IsCache = true;
            CacheFiles = cacheFiles;
            _absFilePath = isCacheFileAbsoluteFilepath;
            printItemCasheStatus = PrintItemCasheStatus.Initialise;
        }


        public bool SetPrintCmd() {
            try {
                // With isCache true the || skips asynCacheFiles here, and the next line blocks on
                // it until the files are saved.
                if (isCache || (asynCacheFiles != null)) {
                    string[] cacheFiles = asynCacheFiles;
                    string[] CachedFilePaths = null;
                    if (_absFilePath) {
                        CachedFilePaths = cacheFiles;
                    } else {
                        // Bare names are joined to the shared folder, so a strip named n is read
                        // from CachedPath + n.
                        CachedFilePaths = new string[cacheFiles.Length];
                        for (int i = 0; i < cacheFiles.Length; i++) {
                            CachedFilePaths[i] = CachedPath + cacheFiles[i];
                        }
                    }
                    _printCmd = _ptPrint.GetPrintImageCmd(CachedFilePaths);
                    // Raising the status here is what releases threads waiting in asynPrintCmd.
                    printItemCasheStatus = PrintItemCasheStatus.WaitExecutePrint;
                    return true;
                }
                // Reached only when isCache is false and no files are available: waits at most 20
                // polls of 500 ms, ten seconds in all, then still ends as Error with false.
                var WaitTime = 0;
                while (printItemCasheStatus < PrintItemCasheStatus.WaitExecutePrint && WaitTime < 20) {
                    WaitTime++;
                    Thread.Sleep(500);
                }
            } catch (Exception ex) {
                // Any failure marks Error and deletes the cache files; CleanCache sets
                // CompletePrint, and the line after the finally makes the status Error again.
                printItemCasheStatus = PrintItemCasheStatus.Error;
                CleanCache();
            } finally {
                // Runs on success too, forcing a full collection after the image data read while
                // building the command.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
            printItemCasheStatus = PrintItemCasheStatus.Error;
            return false;
        }

        protected void SavePrintBitmapSource(string imagePath) {
            try {
                _absFilePath = true;
                if (File.Exists(imagePath)) {
                    // Integer division already rounds down, so a 5000-byte file counts as 4 KB.
                    _fileSize = (int)(Math.Floor((double)(new FileInfo(imagePath).Length / 1024)));
                    CacheFiles = new string[] { imagePath };
                    printItemCasheStatus = PrintItemCasheStatus.Initialise;
                } else {
                    printItemCasheStatus = PrintItemCasheStatus.Error;
                }
            } catch {
                printItemCasheStatus = PrintItemCasheStatus.Error;
                CleanCache();
            }
        }

        protected void SavePrintBitmapSource(BitmapSource bitmap) {
            try {
                _absFilePath = false;
                // The hyphen-free GUID is the base name for the strips ImageUtils.SaveBitmaps
                // writes into the shared folder; the printer's CutCacheHeightpx is passed on when
                // positive, otherwise -1.
                var fileName = Guid.NewGuid().ToString().Replace("-", "");
                string filePath = CachedPath + fileName;
                string[] filePathArry = null;
                if (_ptPrint.CutCacheHeightpx > 0) {
                    filePathArry = ImageUtils.SaveBitmaps(bitmap, filePath, "", _ptPrint.CutCacheHeightpx, 30);
                } else {
                    filePathArry = ImageUtils.SaveBitmaps(bitmap, filePath, "", -1, 30);
                }
                // Only file names are kept, at the same index as the returned path; a path whose
                // file is missing leaves a null entry and adds nothing to _fileSize.
                string[] CacheFilesArry = new string[filePathArry.Length];
                int i = 0;
                foreach (string stripPath in filePathArry) {
                    if (File.Exists(stripPath)) {
                        _fileSize += (int)(Math.Floor((double)(new FileInfo(stripPath).Length / 1024)));
                        CacheFilesArry[i] = Path.GetFileName(stripPath);
                    }
                    i++;
                }
                CacheFiles = CacheFilesArry;
                SetCacheFilesSaved();
            } catch (Exception ex) {
                printItemCasheStatus = PrintItemCasheStatus.Error;
                CleanCache();
            }finally {
                // The bitmap is frozen and memory is collected even on failure; setting the
                // parameter to null affects only this method's copy of the reference.
                bitmap.Freeze();
                bitmap = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        /// <summary>
        /// Marks the saved cache files ready, or deletes them when the job was given up (cleaned)
        /// while they were made, as nothing reads them then.
        /// </summary>
        protected void SetCacheFilesSaved() {
            if (printItemCasheStatus >= PrintItemCasheStatus.CompletePrint) {
                CleanCache();
            } else {
                printItemCasheStatus = PrintItemCasheStatus.Initialise;
            }
        }

        public void CleanCache() {
            // Clears the command and deletes each cache file, resolving bare names through
            // CachedPath; errors while deleting are ignored.
            try {
                _printCmd = null;
                if (_cacheFiles != null && _cacheFiles.Length > 0) {
                    foreach (string cacheFile in _cacheFiles) {
                        string cacheFilePath = _absFilePath ? cacheFile : CachedPath + cacheFile;
                        if (File.Exists(cacheFilePath)) {
                            File.Delete(cacheFilePath);
                        }
                    }
                }
            } catch {
            } finally {
                // Always runs: detaches this item from the controller, if one was set, and sets
                // CompletePrint, which SetCacheFilesSaved reads as given up.
                if (_printController != null) {
                    _printController.RemovePVCache(this);
                }
                printItemCasheStatus = PrintItemCasheStatus.CompletePrint;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        public void Dispose() {
            // Disposing deletes the files, so a using block around an item, as in
            // T3200Print.PrintImageBody, removes its cache once it has printed.
            CleanCache();
        }
    }
}
