/*
 * Finds photo files on a connected iPhone that the device's photo database does not list, and
 * deletes the ones the user leaves checked. ScanJunkFilesData handles each of two root folders in
 * turn. For each root it asks PhotoDBTool for a local copy of the photo database, reads every
 * directory/file pair from its asset table into _photoDBPath, and then walks the root and all its
 * subfolders through the IPhone handle calls. Each file passes through ScanFileAddUpToList, which
 * keeps it in ScanFileList only when DetermineIsinvalid finds an image extension and no matching
 * database path. CleanJunkFilesData later deletes the checked entries, and the scan must run first
 * because it is what stores the device in _iphone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Data.SQLite;
using ToolsHelper.SysLog;
using System.Timers;
using IPhoneConnector;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using PhoneCleanView.DataAccess.QuickClean.PhotoClean;
namespace PhoneCleanView.DataAccess.QuickClean.InvalidData
{
    /// <summary>
    /// Scan results, counters and progress state (ScanFileList, FileCount, IsSkip and the like) are
    /// inherited from AbstractDeviceJunk; this class fills and reads them.
    /// </summary>
    public class PhotoInvalidJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Shared by scan and clean: ScanJunkFilesData sets it, and CleanJunkFilesData does nothing
        /// while it is null.
        /// </summary>
        private IPhone _iphone;
        string _scanPath = "";
        string _localDBPath = "";
        /// <summary>
        /// Every file path the photo database knows, each built as '/' + ZDIRECTORY + '/' +
        /// ZFILENAME; a device photo whose path is absent from this list is reported.
        /// </summary>
        List<string> _photoDBPath;
        /// <summary>
        /// Open only between OpenDBCon and CloseDBCon inside QueryPhotoDBData; CheckTableExist
        /// returns false while it is null.
        /// </summary>
        protected SQLiteConnection dbConnection;
        /// <summary>
        /// Roots scanned in turn; each root is walked together with all its subfolders.
        /// </summary>
        string[] _scanPathList = { "/DCIM/", "/PhotoData/Sync/" };
        List<string> _folderPath = new List<string>();
        /// <summary>
        /// Asset table queried for paths; ScanJunkFilesData switches it to ZASSET for iOS 14 and
        /// later.
        /// </summary>
        string _AssetTable = "ZGENERICASSET";
        private Version currentVersion;
        /// <summary>
        /// Reads the local database copy at _localDBPath and fills _photoDBPath; OpenDBCon,
        /// CheckTableExist and the query must run in that order, because the check and the query
        /// both use the shared dbConnection.
        /// </summary>
        private void QueryPhotoDBData()
        {
            // Rebuilt on every call. If the database cannot be opened or the asset table is
            // missing, the list stays empty, and no file is then treated as invalid.
            _photoDBPath = new List<string>();
            if (OpenDBCon())
            {
                if (CheckTableExist(_AssetTable))
                {
                    LogMessager.WriteInfo("--------------Query PhotoDB Datas---------------");
                    // The left join keeps assets that have no additional-attributes row; only
                    // ZDIRECTORY and ZFILENAME are read below, and rows where either is null are
                    // already excluded in SQL.
                    using (SQLiteCommand cmd = new SQLiteCommand("select b.Z_PK,b.ZORIGINALFILESIZE,a.ZDIRECTORY,a.ZFILENAME " +
                        "from " + _AssetTable + " as a " +
                        "left join ZADDITIONALASSETATTRIBUTES b ON a.zadditionalattributes=b.Z_PK where " +
                         "a.ZDIRECTORY is not null and ZFILENAME is not null", dbConnection))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    // Guards against a missing value turning into a null string;
                                    // empty values are then skipped as well.
                                    string name = reader["ZFILENAME"] != null ? reader["ZFILENAME"].ToString() : "";
                                    string dir = reader["ZDIRECTORY"] != null ? reader["ZDIRECTORY"].ToString() : "";
                                    if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(dir))
                                    {
                                        StringBuilder sbPath = new StringBuilder();
                                        // Example: directory DCIM/100APPLE and file IMG_0001.JPG
                                        // give /DCIM/100APPLE/IMG_0001.JPG, which must equal the
                                        // device path exactly for the file to count as known.
                                        sbPath.Append("/");
                                        sbPath.Append(dir);
                                        sbPath.Append("/");
                                        sbPath.Append(name);
                                        _photoDBPath.Add(sbPath.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached only when the open succeeded; a failed OpenDBCon has already disposed
                // the connection and set it to null.
                CloseDBCon();
            }
            LogMessager.WriteInfo("--------------Query PhotoDB Datas End---------------");
        }
        /// <summary>
        /// Returns true when any table's name contains tableName, because the parameter is wrapped
        /// in % wildcards for LIKE; a longer table name that contains ZASSET also matches.
        /// </summary>
        protected bool CheckTableExist(string tableName)
        {

            if (dbConnection == null)
            {
                return false;
            }
            bool result = false;
            StringBuilder sqlBuilder = new StringBuilder("SELECT tbl_name FROM sqlite_master WHERE type='table' and tbl_name like @tableName");
            using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
            {
                cmd.Parameters.AddWithValue("@tableName", "%" + tableName + "%");
                // ExecuteScalar gives the first column of the first row, so any matching row makes
                // the result true.
                if (cmd.ExecuteScalar() != null)
                {
                    result = true;
                }
            }
            LogMessager.WriteInfo(string.Format("Check {0} Table Exist:{1}", tableName, result));
            return result;
        }
        #region DataBase Method
        /// <summary>
        /// Returns false without touching dbConnection when the path is empty or the file does not
        /// exist, so callers must check the result before using the connection.
        /// </summary>
        protected bool OpenDBCon()
        {
            bool bResult = false;
            if (string.IsNullOrEmpty(_localDBPath))
            {
                return false;
            }
            if (!File.Exists(_localDBPath))
            {
                LogMessager.WriteInfo(string.Format("Check {0} DB Is Not Exist!", _localDBPath));
                return false;
            }
            try
            {
                // Version=3 selects the SQLite 3 format; the path is placed in the connection
                // string as it stands.
                dbConnection = new SQLiteConnection("Data Source=" + _localDBPath + ";Version=3;");
                dbConnection.Open();
                bResult = true;
            }
            catch
            {
                LogMessager.WriteInfo("Open Database Is Error.DataBase Path:" + _localDBPath);
                dbConnection.Dispose();
                dbConnection = null;
                bResult = false;
            }
            return bResult;
        }
        /// <summary>
        /// Closes and disposes the connection but leaves the field set; the next OpenDBCon replaces
        /// it with a new connection.
        /// </summary>
        protected void CloseDBCon()
        {
            if (dbConnection != null)
            {
                dbConnection.Close();
                dbConnection.Dispose();
            }
        }
        #endregion


        /// <summary>
        /// Runs the whole scan and raises NoticeScanComplete at the end, even when iphone is null.
        /// An existing ScanFileList is kept, so its entries remain alongside the new ones.
        /// </summary>
        public override void ScanJunkFilesData(IPhone iphone)
        {
            _iphone = iphone;
            if (_iphone != null)
            {
                #region MyRegion
                if (ScanFileList == null)
                {
                    ScanFileList = new List<ScanFileInfo>();
                }
                for (int i = 0; i < _scanPathList.Length; i++)
                {
                    _scanPath = _scanPathList[i];
                    // The database is fetched and queried again for each root, so _photoDBPath is
                    // rebuilt before every directory walk; when no database is returned, that root
                    // is not walked at all.
                    DBPathModel dbpath = PhotoDBTool.CreateInstence().GetPhotoDataBase(iphone);
                    if (dbpath != null)
                    {
                        // Example: ProductVersion 14.2 parses to Major 14 and selects ZASSET; 13.7
                        // keeps the previous table name.
                        Version.TryParse(iphone.DeviceBaseInfo.ProductVersion, out currentVersion);
                        if(currentVersion.Major >= 14)
                        {
                            _AssetTable = "ZASSET";
                        }
                        _localDBPath = dbpath.LocalDBPath;
                        // With an empty local path the query is skipped, and _photoDBPath keeps
                        // whatever an earlier root left; if it is still null, no file is reported.
                        if (!string.IsNullOrEmpty(_localDBPath))
                        {
                            QueryPhotoDBData();
                        }
                        ScanDirectoryInfo(_scanPath);
                    }
                }
                #endregion

            }
            NoticeScanComplete();
        }
        /// <summary>
        /// Lists the top level of one root. Entries are read one by one through the directory
        /// handle, files are checked at once, and folders are collected for ScanChildDirectoryInfo,
        /// which runs after the handle is closed.
        /// </summary>
        private void ScanDirectoryInfo(string scanPath)
        {
            List<IPhoneFileInfo> FolderFileInfo = null;
            string fullPath = _iphone.GetFullPath(scanPath);
            IntPtr services = _iphone.GetDirectoryHandle(fullPath);
            if (services != IntPtr.Zero)
            {
                try
                {
                    string currPath = _iphone.GetDirectoryBuffer(fullPath, services);
                    if (!string.IsNullOrEmpty(currPath))
                    {
                        FolderFileInfo = new List<IPhoneFileInfo>();
                        List<IPhoneFileInfo> FilesInfoList = new List<IPhoneFileInfo>();
                        // The loop advances through entry names until ReadBuffer yields null; the
                        // . and .. entries are read past without being examined.
                        while (currPath != null)
                        {
                            if (currPath != "." && currPath != "..")
                            {
                                // A skip request stops the listing here, and the same check in the
                                // next loop stops the processing as well.
                                if (IsSkip) { break; }
                                IPhoneFileInfo info = _iphone.GetItemsInDirectoryInfo(fullPath, services, currPath);
                                if (info != null)
                                {
                                    FilesInfoList.Add(info);
                                }
                            }
                            currPath = _iphone.ReadBuffer(services, currPath, fullPath);
                        }
                        if (FilesInfoList != null && FilesInfoList.Count > 0)
                        {
                            // Progress here counts checked files against all top-level entries,
                            // folders included; for example, 10 entries of which 6 are plain files
                            // end at 60.
                            CurrCount = 0;
                            TotalCount = FilesInfoList.Count;
                            foreach (IPhoneFileInfo currInfo in FilesInfoList)
                            {
                                if (IsSkip) { break; }
                                if (currInfo.Type == FileType.FILETYPE_IS_FILE)
                                {
                                    // Names containing .sqlitedb are left out of both the check
                                    // and the progress count.
                                    if (!string.IsNullOrEmpty(currInfo.Name)
                                        && !currInfo.Name.Contains(".sqlitedb"))
                                    {
                                        ScanFileAddUpToList(currInfo);
                                        CurrCount++;
                                        ProgressVal = ((double)CurrCount / (double)TotalCount) * 100;
                                        NoticeProgressMessage(ProgressVal);
                                    }
                                }
                                if (currInfo.Type == FileType.FILETYPE_IS_FOLDER)
                                {
                                    FolderFileInfo.Add(currInfo);
                                }
                            }
                        }
                    }
                    // Subfolders are walked only after this handle is closed; an exception above
                    // ends the walk of this root and is logged.
                    _iphone.CloseDirectory(services);
                    ScanChildDirectoryInfo(FolderFileInfo);
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }

            }
            else
            {
                LogMessager.WriteInfo("Path does not exist!");
            }
        }
        /// <summary>
        /// Walks each folder in the list depth first: it lists the folder, checks its files, then
        /// recurses into the subfolders it found before moving to the next sibling. Files found
        /// here do not update the progress value, and .sqlitedb names are not filtered out.
        /// </summary>
        private void ScanChildDirectoryInfo(List<IPhoneFileInfo> FolderFileInfo)
        {
            if (FolderFileInfo != null && FolderFileInfo.Count > 0)
            {
                foreach (IPhoneFileInfo currInfo in FolderFileInfo)
                {
                    // Checked before each folder and again before each entry read below; IsSkip
                    // ends the whole walk.
                    CheckSuspendThread();
                    if (IsSkip) { return; }
                    string childFullPath = _iphone.GetFullPath(currInfo.Path);
                    // Folders whose handle cannot be obtained are passed over without logging.
                    IntPtr services = _iphone.GetDirectoryHandle(childFullPath);
                    if (services != IntPtr.Zero)
                    {
                        _folderPath.Add(currInfo.Path);
                        List<IPhoneFileInfo> FolderFileInfo2 = new List<IPhoneFileInfo>();
                        // An exception while listing one folder is logged, and the subfolders
                        // already collected for it are still walked afterwards.
                        try
                        {
                            string currPath2 = _iphone.GetDirectoryBuffer(childFullPath, services);
                            if (!string.IsNullOrEmpty(currPath2))
                            {
                                while (currPath2 != null)
                                {
                                    CheckSuspendThread();
                                    if (currPath2 != "." && currPath2 != "..")
                                    {
                                        if (IsSkip) { break; }
                                        IPhoneFileInfo info = _iphone.GetItemsInDirectoryInfo(childFullPath, services, currPath2);
                                        if (info != null)
                                        {
                                            if (info.Type == FileType.FILETYPE_IS_FILE)
                                            {
                                                ScanFileAddUpToList(info);
                                            }
                                            if (info.Type == FileType.FILETYPE_IS_FOLDER)
                                            {
                                                FolderFileInfo2.Add(info);
                                            }
                                        }
                                    }
                                    currPath2 = _iphone.ReadBuffer(services, currPath2, childFullPath);
                                }
                            }
                            _iphone.CloseDirectory(services);
                        }
                        catch (Exception ex)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        }
                        #region Recursive all child folder
                        if (FolderFileInfo2 != null && FolderFileInfo2.Count > 0)
                        {
                            ScanChildDirectoryInfo(FolderFileInfo2);
                        }
                        #endregion
                    }
                }
            }
        }
        /// <summary>
        /// Only .jpg, .png, .gif and .bmp count as photos; the extension is lower-cased first, so
        /// IMG_0001.JPG passes.
        /// </summary>
        private bool VerifyFileIsPhoto(string filePath)
        {
            bool bResult = false;
            string extension = System.IO.Path.GetExtension(filePath).ToLower();
            if (extension == ".jpg" || extension == ".png" || extension == ".gif" ||
                extension == ".bmp")
            {
                bResult = true;
            }
            else
            {
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Adds a file to the results only when DetermineIsinvalid reports it; FileCount, FileSize
        /// and FileTotalCount are raised together, and listeners are notified of each addition.
        /// </summary>
        private void ScanFileAddUpToList(IPhoneFileInfo iphoneFileInfo)
        {
            string path = iphoneFileInfo.Path;
            if (DetermineIsinvalid(path))
            {
                NoticeTipMessage(iphoneFileInfo.Name);
                FileCount++;
                FileSize += iphoneFileInfo.Size;
                ScanFileInfo fileInfo = new ScanFileInfo();
                // FileName carries the full device path when one exists, falling back to the bare
                // name.
                if (!string.IsNullOrEmpty(iphoneFileInfo.Path))
                {
                    string FileDescription = iphoneFileInfo.Path;
                    fileInfo.FileName = FileDescription;
                }
                else
                {
                    fileInfo.FileName = iphoneFileInfo.Name;
                }
                fileInfo.FilePath = iphoneFileInfo.Path;
                fileInfo.FileSize = iphoneFileInfo.Size;
                ScanFileList.Add(fileInfo);
                FileTotalCount += 1;
                NoticeFileTotalCount();
                NoticeFileCountAndSize(FileCount, 0, FileSize);
            }
        }

        /// <summary>
        /// Returns true only when the path has a photo extension, is not empty and matches no entry
        /// of _photoDBPath under exact, case-sensitive comparison; for example,
        /// /DCIM/100APPLE/IMG_0001.JPG missing from the list gives true, and the same path present
        /// gives false.
        /// </summary>
        private bool DetermineIsinvalid(string syncFilePath)
        {
            bool bresult = true;
            if (!VerifyFileIsPhoto(syncFilePath))
            {
                bresult = false;
                return bresult;
            }
            if (!string.IsNullOrEmpty(syncFilePath))
            {
                // An empty list means the database could not be read, so no photo path is
                // reported invalid.
                if (_photoDBPath != null && _photoDBPath.Count > 0)
                {
                    foreach (string iphonePath in _photoDBPath)
                    {
                        if (object.Equals(syncFilePath, iphonePath.ToString()))
                        {
                            bresult = false;
                            break;
                        }
                    }
                }
                else
                {
                    bresult = false;
                }
            }
            else
            {
                bresult = false;
            }
            return bresult;
        }

        /// <summary>
        /// Deletes every checked scan entry from the device and records each one that cannot be
        /// deleted in CleanFailedList with a localized reason: skip requested, file missing, or an
        /// exception.
        /// </summary>
        public override void CleanJunkFilesData()
        {
            #region Clean Data
            if (_iphone == null) return;
            if (CleanFailedList == null) { CleanFailedList = new List<CleanFailInfo>(); }
            if (ScanFileList != null && ScanFileList.Count > 0)
            {
                List<ScanFileInfo> CleanFileInfoList = ScanFileList.FindAll(f => f.IsCheck == true);
                if (CleanFileInfoList != null && CleanFileInfoList.Count > 0)
                {
                    CurrCount = 0;
                    TotalCount = CleanFileInfoList.Count;
                    foreach (var file in CleanFileInfoList)
                    {
                        // After a skip request the remaining checked files are not touched but are
                        // each logged as failed, so every checked entry ends up either deleted or
                        // in the failed list.
                        if (IsSkip)
                        {
                            CleanFailCount++;
                            var infoModel = new CleanFailInfo();
                            infoModel.FileName = file.FileName;
                            infoModel.FileSize = file.FileSize;
                            infoModel.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                            CleanFailedList.Add(infoModel);
                            continue;
                        }
                        try
                        {
                            if (_iphone.ItemExists(file.FilePath))
                            {
                                NoticeTipMessage(file.FileName);
                                _iphone.DeleteItem(file.FilePath);
                                CurrCount++;
                                // Progress counts only deletions; for example, 3 of 4 checked
                                // files deleted and 1 missing ends at 75.
                                ProgressVal = ((double)CurrCount / (double)TotalCount) * 100;
                                NoticeProgressMessage(ProgressVal);
                                // Reports one file and its size for each deletion.
                                NoticeFileCountAndSize(1, 0, file.FileSize);
                            }
                            else
                            {
                                CleanFailCount++;
                                var infoModel = new CleanFailInfo();
                                infoModel.FileName = file.FileName;
                                infoModel.FileSize = file.FileSize;
                                infoModel.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                                CleanFailedList.Add(infoModel);
                                LogMessager.WriteInfo(string.Format("{0} does not exist!", file.FilePath));
                                NoticeTipMessage(file.FilePath + " path does not exist!");
                            }
                        }
                        catch (Exception)
                        {
                            CleanFailCount++;
                            var infoModel = new CleanFailInfo();
                            infoModel.FileName = file.FileName;
                            infoModel.FileSize = file.FileSize;
                            infoModel.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");
                            CleanFailedList.Add(infoModel);
                        }
                    }
                    GC.Collect();
                }
            }
            NoticeCleanComplete();
            #endregion
        }
        /// <summary>
        /// A null state is treated as checked: null and true both set IsCheck to true on every
        /// entry, and false clears it.
        /// </summary>
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            bool tempStatus = !isChecked.HasValue || isChecked.Value ? true : false;
            if (ScanFileList != null)
            {
                foreach (ScanFileInfo file in ScanFileList)
                {
                    file.IsCheck = tempStatus;
                }
            }
        }
    }
}
