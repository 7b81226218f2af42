/*
 * Scans the app folders of a connected iPhone for junk files and later deletes the files left
 * checked. ExecuteScan_AppInfo lists the device's apps and drops those removed by verification or
 * named in the device's NotScanApp setting. For each remaining app it opens an app connection and
 * walks each requested path with QueryDeviceJunkFiles and the recursive GetFolderContent,
 * recording files through ScanFileAddUp and subfolders through ScanFolderAddToList.
 * ExecuteCleanAppFiles deletes the checked files, then tries folders in reverse discovery order
 * through DeleteNullFolder so children go before parents. Both passes report through the base
 * class events and honour IsSkip; only scanning honours suspension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using IPhoneConnector;
using ToolsHelper.SysLog;
using IPhoneConnector.Applications;

namespace PhoneCleanView.DataAccess.AppScanManage
{
    public class AppScanJunk : AbstractAppScan
    {
        #region AppScanJunk Pro
        /// <summary>
        /// Every device call goes through this object, including the app connection opened with
        /// AppConnection and closed with CloseAppConnection around each app's work.
        /// </summary>
        IPhone _iphone = null;
        private ApplicationManager _appManager;
        //针对疆文版软件卸载后留下设置文件，需要跳过扫描新增功能。
        private string _settingConfigPath = "";
        /// <summary>
        /// Set before each QueryDeviceJunkFiles call; ScanFileAddUp strips it from file paths to
        /// build ShamFilePath, so it must match the path being walked.
        /// </summary>
        private string _currScanPath = "";
        private Dictionary<string, string> _deviceDisplayAppDict = new Dictionary<string, string>();
        #endregion

        public AppScanJunk(IPhone iphone)
        {
            _iphone = iphone;

            string deviceSN = _iphone.SerialNumber;
            // ReadAppSettingConfig later reads the skip list from this per-device file path.
            _settingConfigPath = ToolsHelperView.GetConfigFilePath(deviceSN);

            if (_iphone != null && _appManager == null)
            {
                // The application manager supplies the installed app list at the start of each
                // scan.
                _appManager = new ApplicationManager(_iphone);
            }
        }

        public override List<AppInfo> ExecuteScan_AppInfo(string[] PathList)
        {
            List<AppInfo> AppScanResultList = null;
            // Null or empty paths return null without touching the device; a failed app list read
            // or a verify step that leaves no apps also ends in null.
            if (PathList == null || PathList.Count() == 0)
                return AppScanResultList;
            this.CheckSuspendThread();
            List<ApplicationEntry> sourceAppList = null;
            try
            {
                // A read failure is logged and leaves sourceAppList null, which falls through to
                // the error log near the end and a null result.
                sourceAppList = _appManager.ParseAppList();
                LogMessager.WriteInfo("Get Device Appliction Info List End");
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Exception);
            }
            if (sourceAppList != null && sourceAppList.Count > 0)
            {
                List<object> appSkipList = ReadAppSettingConfig();
                if (appSkipList != null && appSkipList.Count > 0)
                    LogMessager.WriteInfo("No Scan App List Count:" + appSkipList.Count.ToString());
                else
                    LogMessager.WriteInfo("No Scan App List Count:0");
                CheckSuspendThread();
                VerifyAppInfo verifyApp = new VerifyAppInfo(_iphone);
                // VerifyAppInfo narrows the device list further before the skip list is applied.
                List<ApplicationEntry> verifier_AppList = verifyApp.StartVerifyApp(sourceAppList);
                if (verifier_AppList == null || verifier_AppList.Count == 0)
                {
                    LogMessager.WriteInfo("Final App List Is Null. break!");
                    return null;
                }

                //返回过滤后的App列表
                List<ApplicationEntry> conformityAppList = new List<ApplicationEntry>();
                if (appSkipList != null && appSkipList.Count > 0)
                {
                    foreach (ApplicationEntry entry in verifier_AppList)
                    {
                        // An app is left out when any skip entry's ToString text equals its AppKey
                        // exactly.
                        if (appSkipList.Find(a => a.ToString() == entry.AppKey) == null)
                        {
                            conformityAppList.Add(entry);
                        }
                    }
                }
                else
                {
                    LogMessager.WriteInfo("No Skip Scan App!");
                    // Without a skip list the verified list is used as is, so the later Clear of
                    // conformityAppList also empties verifier_AppList.
                    conformityAppList = verifier_AppList;
                }
                // Scan progress counts apps, not files: CurrCount advances before each app is
                // opened, so an app whose connection fails still counts toward 100.
                TotalCount = conformityAppList.Count;
                CurrCount = 0;
                AppScanResultList = new List<AppInfo>();
                LogMessager.WriteInfo("Is Skip:" + this.IsSkip.ToString());
                foreach (ApplicationEntry entry in conformityAppList)
                {
                    this.CheckSuspendThread();
                    // Breaking here keeps the apps already collected, so a skipped scan returns a
                    // partial list.
                    if (this.IsSkip)
                        break;
                    CurrCount++;
                    NoticeProgress();
                    // Apps whose connection cannot be opened are logged and left out of the
                    // result.
                    if (_iphone.AppConnection(entry.AppKey))
                    {
                        AppInfo appItem = new AppInfo();
                        appItem.AppKey = entry.AppKey;
                        appItem.AppName = entry.AppName;
                        if (entry.AppIcon != null)
                        {
                            appItem.AppIcon = entry.AppIcon;
                        }
                        else
                        {
                            try
                            {
                                // With no icon in the app entry, it is read from the device over
                                // the open connection; a failure is logged and leaves AppIcon
                                // unset.
                                appItem.AppIcon = _iphone.GetDeviceAppIcon();
                            }
                            catch(Exception ex)
                            {
                                LogMessager.WriteInfo("Read App Icon Exception:" + ex.Message);
                            }
                        }
                        NoticeMessageTips(string.Format("{0}...", entry.AppName));
                        foreach (string pathItem in PathList)
                        {
                            _currScanPath = pathItem;
                            this.CheckSuspendThread();
                            if (this.IsSkip)
                                break;
                            // Every path is scanned for the same app, so files from all paths
                            // accumulate in one AppInfo.
                            QueryDeviceJunkFiles(appItem, pathItem);
                        }
                        if (appItem.AppDetailList != null && appItem.AppDetailList.Count > 0)
                        {
                            // An app is marked checked when at least one of its files is;
                            // ScanFileAddUp checks each file it records, so any app with files
                            // ends up checked.
                            List<AppDetailFile> detailList = appItem.AppDetailList.FindAll(a => a.IsCheck != null && a.IsCheck.Value);
                            if (detailList != null && detailList.Count > 0)
                            {
                                appItem.IsCheck = true;
                            }
                        }
                        AppScanResultList.Add(appItem);
                        _iphone.CloseAppConnection();
                    }
                    else
                    {
                        LogMessager.WriteInfo(string.Format("Open {0} App Connection failed!", entry.AppName));
                    }
                }
                // The working lists are emptied after the loop; the result holds its own AppInfo
                // objects and is not affected.
                if (appSkipList != null)
                    appSkipList.Clear();
                if (verifier_AppList != null)
                    verifier_AppList.Clear();
                if (conformityAppList != null)
                    conformityAppList.Clear();
            }
            else
            {
                LogMessager.WriteInfo("Read App info.xml File Is Error!");
            }
            if (sourceAppList != null)
                sourceAppList.Clear();
            GC.Collect();
            return AppScanResultList;
        }

        /// <summary>
        /// Lists one device directory for an app: files are recorded at once, subfolders are
        /// collected and handed to GetFolderContent after this directory's handle is closed. A
        /// missing directory, an empty first entry or an exception is logged and adds nothing.
        /// </summary>
        private void QueryDeviceJunkFiles(AppInfo AppItem, string ScanPath)
        {
            string filePath = null;
            IntPtr fileHandle = IntPtr.Zero;
            string fullPath = _iphone.GetFullPath(ScanPath);

            fileHandle = _iphone.GetDirectoryHandle(fullPath);
            if (fileHandle != IntPtr.Zero)
            {
                List<IPhoneFileInfo> folderFiles = new List<IPhoneFileInfo>();
                try
                {
                    // Enumeration follows a fixed pattern: GetDirectoryBuffer returns the first
                    // entry name, ReadBuffer returns each next one and null at the end, and the
                    // handle is closed after that loop.
                    filePath = _iphone.GetDirectoryBuffer(fullPath, fileHandle);
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        LogMessager.WriteInfo(string.Format("Read {0} App Directory Info!", AppItem.AppName));
                        while (filePath != null)
                        {
                            this.CheckSuspendThread();
                            if (this.IsSkip)
                                break;
                            // The . and .. entries are skipped so the walk does not revisit this
                            // directory or climb to its parent.
                            if (filePath != "." && filePath != "..")
                            {
                                IPhoneFileInfo iphoneFileInfo = _iphone.GetItemsInDirectoryInfo(fullPath, fileHandle, filePath);
                                if (iphoneFileInfo != null)
                                {
                                    if (iphoneFileInfo.Type == FileType.File)
                                    {
                                        ScanFileAddUp(AppItem, iphoneFileInfo);
                                    }
                                    if (iphoneFileInfo.Type == FileType.Folder)
                                    {
                                        folderFiles.Add(iphoneFileInfo);
                                    }
                                }
                            }
                            filePath = _iphone.ReadBuffer(fileHandle, filePath, fullPath);
                        }
                    }
                    else
                    {
                        LogMessager.WriteInfo(string.Format("{0} path {1} does not exist", ScanPath, AppItem.AppName));
                    }
                    _iphone.CloseDirectory(fileHandle);
                    //更新每个文件信息
                    GetFolderContent(AppItem, folderFiles);
                }
                catch (Exception exception)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exception.StackTrace, exception.Message), LogMessager.LogMessageType.Exception);
                }
                LogMessager.WriteInfo(string.Format("Read {0} App Directory Info End!", AppItem.AppName));
            }
            else
            {
                LogMessager.WriteInfo(string.Format("{0} path {1} does not exist", ScanPath, AppItem.AppName));
            }
        }

        /// <summary>
        /// Records one file both in the app's own count, size and detail list and in the
        /// scanner-wide FileCount, FileTotalCount and FileSize, then raises both totals events with
        /// the running figures; the suspect count is passed as zero.
        /// </summary>
        private void ScanFileAddUp(AppInfo AppItem, IPhoneFileInfo iphoneFileInfo)
        {
            AppItem.JunkFileCount++;
            AppItem.JunkFileSize += iphoneFileInfo.Size;
            FileTotalCount++;
            AppDetailFile detailFile = new AppDetailFile();
            detailFile.FileName = iphoneFileInfo.Name;
            detailFile.FilePath = iphoneFileInfo.Path;
            if (!string.IsNullOrEmpty(iphoneFileInfo.Path))
            {
                // Example: with _currScanPath /Library/Caches, the path /Library/Caches/a/b.dat
                // gives /a/b.dat; Replace removes every occurrence of the scan path, not only a
                // leading one.
                detailFile.ShamFilePath = iphoneFileInfo.Path.Replace(_currScanPath, "");
            }
            detailFile.FileSize = iphoneFileInfo.Size;
            // Files start checked, so by default a clean removes everything found.
            detailFile.IsCheck = true;
            FileCount++;
            FileSize += iphoneFileInfo.Size;
            NoticeFilesAndSize(FileCount, 0, FileSize);
            NoticeScanTotalCount();
            AppItem.AppDetailList.Add(detailFile);
        }

        /// <summary>
        /// Appends folders in discovery order; because GetFolderContent adds a folder before
        /// walking its contents, parents come before their descendants in AppFolderList.
        /// </summary>
        private void ScanFolderAddToList(AppInfo AppItem, string FolderPath)
        {
            if (!string.IsNullOrEmpty(FolderPath))
            {
                AppFolderModel appFolder = new AppFolderModel();
                appFolder.FolderPath = FolderPath;
                AppItem.AppFolderList.Add(appFolder);
            }
        }

        /// <summary>
        /// Depth-first walk over a set of subfolders: each folder is recorded, listed with the same
        /// enumeration pattern as QueryDeviceJunkFiles, closed, and its own subfolders are walked
        /// before the next sibling. Example: folders A and B where A holds A1 are recorded as A,
        /// A1, B.
        /// </summary>
        private void GetFolderContent(AppInfo AppItem, List<IPhoneFileInfo> FolderFileInfo)
        {
            if (FolderFileInfo != null && FolderFileInfo.Count > 0)
            {
                foreach (IPhoneFileInfo info in FolderFileInfo)
                {
                    this.CheckSuspendThread();
                    if (this.IsSkip)
                        break;
                    ScanFolderAddToList(AppItem, info.Path);
                    string filePath = null;
                    IntPtr fileHandle = IntPtr.Zero;
                    string fullPath = _iphone.GetFullPath(info.Path);
                    fileHandle = _iphone.GetDirectoryHandle(fullPath);
                    if (fileHandle != IntPtr.Zero)
                    {
                        List<IPhoneFileInfo> folderFiles = new List<IPhoneFileInfo>();
                        try
                        {
                            filePath = _iphone.GetDirectoryBuffer(fullPath, fileHandle);
                            if (!string.IsNullOrEmpty(filePath))
                            {
                                while (filePath != null)
                                {
                                    this.CheckSuspendThread();
                                    if (this.IsSkip)
                                        break;
                                    if (filePath != "." && filePath != "..")
                                    {
                                        IPhoneFileInfo iphoneFileInfo = _iphone.GetItemsInDirectoryInfo(fullPath, fileHandle, filePath);
                                        if (iphoneFileInfo != null)
                                        {
                                            if (iphoneFileInfo.Type == FileType.File)
                                            {
                                                ScanFileAddUp(AppItem, iphoneFileInfo);
                                            }
                                            if (iphoneFileInfo.Type == FileType.Folder)
                                            {
                                                folderFiles.Add(iphoneFileInfo);
                                            }
                                        }
                                    }
                                    filePath = _iphone.ReadBuffer(fileHandle, filePath, fullPath);
                                }
                            }
                            _iphone.CloseDirectory(fileHandle);
                        }
                        catch (Exception exception)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exception.StackTrace, exception.Message), LogMessager.LogMessageType.Exception);
                        }
                        if (folderFiles != null && folderFiles.Count > 0)
                        {
                            // Recursion depth follows the folder depth on the device, one call per
                            // level.
                            GetFolderContent(AppItem, folderFiles);
                        }
                    }
                }
                // Clearing empties the list passed in, which its caller built only for this call.
                if (FolderFileInfo != null)
                    FolderFileInfo.Clear();
            }
        }

        /// <summary>
        /// Reads the device setting file as a binary plist and returns its NotScanApp entry as a
        /// list; a missing path, a read error, a non-dictionary root, a missing key or a value of
        /// another type all give null.
        /// </summary>
        private List<object> ReadAppSettingConfig()
        {
            List<object> skipAppList = null;
            if (!string.IsNullOrEmpty(_settingConfigPath))
            {
                Dictionary<string, object> appSettingDict = null;
                // Starting from a boxed 0 means that after a read error the dictionary cast below
                // gives null.
                object tempObj = 0;
                try
                {
                    tempObj = ToolsHelperView.ReadBplistData(_settingConfigPath, _iphone);
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Exception);
                }
                if (tempObj != null)
                    appSettingDict = tempObj as Dictionary<string, object>;
                if (appSettingDict != null && appSettingDict.Count > 0)
                {
                    if (appSettingDict.ContainsKey("NotScanApp"))
                    {
                        object appListObj = appSettingDict["NotScanApp"];
                        if (appListObj != null)
                        {
                            skipAppList = appListObj as List<object>;
                        }
                    }
                }
            }
            else
            {
                LogMessager.WriteInfo("App Setting Config Path Is Null.");
            }
            return skipAppList;
        }

        public override void ExecuteCleanAppFiles(List<AppInfo> CleanAppList)
        {
            if (_iphone == null)
                return;
            if (CleanAppList != null && CleanAppList.Count > 0)
            {
                // Clean progress counts checked files across all apps, unlike the per-app count
                // used while scanning; CurrCount rises only on successful deletes, so skipped,
                // missing or failed files keep the percentage below 100.
                this.TotalCount = ComputeCleanFilesTotalCount(CleanAppList);
                this.CurrCount = 0;
                foreach (AppInfo item in CleanAppList)
                {
                    // IsSkip set before an app stops the whole clean; set during an app it is
                    // checked per file, so the remaining files of that app are each reported as
                    // Skip failures.
                    if (this.IsSkip)
                        break;
                    if (item.AppDetailList != null)
                    {
                        NoticeMessageTips(item.AppName);
                        List<AppDetailFile> checkedList = item.AppDetailList.FindAll(a => a.IsCheck != null && a.IsCheck.Value);
                        // AppConnection is attempted only when the app has checked files; apps
                        // with none, or whose connection fails, are passed over without a failure
                        // report.
                        if (checkedList != null && checkedList.Count > 0 && _iphone.AppConnection(item.AppKey))
                        {
                            foreach (AppDetailFile file in checkedList)
                            {
                                try
                                {
                                    if (this.IsSkip)
                                    {
                                        CleanFailInfo cleanFail = new CleanFailInfo();
                                        cleanFail.FileName = file.FileName;
                                        cleanFail.FileSize = file.FileSize;
                                        cleanFail.FailReson = "Skip";
                                        NoticeCleanFail(cleanFail);
                                        continue;
                                    }
                                    // The existence check separates files already gone, reported
                                    // as Not Exist, from delete errors, which reach the catch as
                                    // File Delete Failed.
                                    if (_iphone.ItemExists(file.FilePath))
                                    {
                                        _iphone.DeleteFile(file.FilePath);
                                        this.CurrCount++;
                                        NoticeProgress();
                                        int FileSuspectCount = 0;
                                        // Unlike the scan, this reports one file and its size per
                                        // call rather than running totals.
                                        NoticeFilesAndSize(1, FileSuspectCount, file.FileSize);
                                    }
                                    else
                                    {
                                        CleanFailInfo cleanFail = new CleanFailInfo();
                                        cleanFail.FileName = file.FileName;
                                        cleanFail.FileSize = file.FileSize;
                                        cleanFail.FailReson = "Not Exist";
                                        NoticeCleanFail(cleanFail);
                                    }
                                }
                                catch (Exception exception)
                                {
                                    CleanFailInfo cleanFail = new CleanFailInfo();
                                    cleanFail.FileName = file.FileName;
                                    cleanFail.FileSize = file.FileSize;
                                    cleanFail.FailReson = "File Delete Failed";
                                    NoticeCleanFail(cleanFail);

                                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exception.StackTrace, exception.Message), LogMessager.LogMessageType.Exception);
                                }
                            }
                            if (item.AppFolderList.Count > 0)
                            {
                                // Walking AppFolderList backwards reaches the deepest folders
                                // first, so a parent can be empty by the time its turn comes; only
                                // folders found empty are deleted.
                                for (int i = item.AppFolderList.Count - 1; i >= 0; i--)
                                {
                                    if (this.IsSkip)
                                        break;
                                    DeleteNullFolder(item.AppFolderList[i].FolderPath);
                                }
                            }
                            _iphone.CloseAppConnection();
                        }
                    }
                }
            }
            // The caller's list is emptied after cleaning, so it cannot be reused for another
            // pass.
            if (CleanAppList != null)
                CleanAppList.Clear();
            _iphone.SetHandle();
            GC.Collect();
        }

        /// <summary>
        /// 先判断此文件夹下是否存在文件,如果存在则不删除
        /// </summary>
        /// <param name="FolderPath"></param>
        /// <returns>如果存在文件则不删除文件夹，返回false</returns>
        private bool DeleteNullFolder(string FolderPath)
        {
            // Starts true, so a folder whose first entry comes back empty is treated as empty and
            // deleted.
            bool flag = true;
            string filePath = null;
            IntPtr fileHandle = IntPtr.Zero;
            string fullPath = _iphone.GetFullPath(FolderPath);
            fileHandle = _iphone.GetDirectoryHandle(fullPath);
            if (fileHandle != IntPtr.Zero)
            {
                try
                {
                    List<IPhoneFileInfo> folderFiles = new List<IPhoneFileInfo>();
                    filePath = _iphone.GetDirectoryBuffer(fullPath, fileHandle);
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        while (filePath != null)
                        {
                            // One real entry with a path is enough to keep the folder, so the loop
                            // stops at the first one.
                            if (filePath != "." && filePath != "..")
                            {
                                IPhoneFileInfo iphoneFileInfo = _iphone.GetItemsInDirectoryInfo(fullPath, fileHandle, filePath);
                                if (iphoneFileInfo != null && !string.IsNullOrEmpty(iphoneFileInfo.Path))
                                {
                                    folderFiles.Add(iphoneFileInfo);
                                    break;
                                }
                            }
                            filePath = _iphone.ReadBuffer(fileHandle, filePath, fullPath);
                        }
                        if (folderFiles.Count == 0)
                            flag = true;
                        else
                        {
                            flag = false;
                            folderFiles.Clear();
                            folderFiles = null;
                        }
                    }
                    _iphone.CloseDirectory(fileHandle);
                    // Deletion happens only after the directory handle is closed.
                    if (flag)
                    {
                        _iphone.DeleteFolder(fullPath);
                    }
                }
                catch (Exception exception)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exception.StackTrace, exception.Message), LogMessager.LogMessageType.Exception);
                }
            }
            // True means a delete was attempted; a folder whose handle cannot be opened also
            // returns true without any delete.
            return flag;
        }

        /// <summary>
        /// 计算扫描列表文件总数
        /// </summary>
        private int ComputeCleanFilesTotalCount(List<AppInfo> CleanAppList)
        {
            // Example: one app with three files, two of them checked, plus one app with a null
            // list gives 2.
            int totalCount = 0;
            foreach (AppInfo appInfo in CleanAppList)
            {
                if (appInfo.AppDetailList != null && appInfo.AppDetailList.Count > 0)
                {
                    List<AppDetailFile> detailList = appInfo.AppDetailList.FindAll(a => a.IsCheck != null && a.IsCheck.Value);
                    totalCount += detailList.Count;
                }
            }
            return totalCount;
        }


    }
}
