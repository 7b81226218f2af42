/*
 * Scans a connected iOS device for junk files under given paths inside each app that VerifyAppInfo
 * keeps, then deletes the files left checked. ExecuteScan_AppInfo reads the app list and drops
 * apps named in the device's NotScanApp setting. For each remaining app it opens the app's
 * connection and walks every scan path depth-first through QueryDeviceJunkFiles and
 * GetFolderContent, collecting files and folders per app. ScanFileAddUp updates per-app and
 * inherited totals and sends progress for each file. ExecuteCleanAppFiles reopens each connection,
 * deletes checked files, then removes folders deepest first if they are empty. Both loops check
 * IsSkip, so a cancel stops them early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PhoneCleanUI.Model;
using CalrivioPodLib.Applications;
using CalrivioPodLib;
using ToolsHelper.SysLog;
using IPhoneConnector;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.DataAccess.ScanJunkFile
{
    public class AppScanJunk : AbstractScan
    {
        /// <summary>
        /// _ipod, _appManager and _iphone are set once in the constructor. _iphone is the device
        /// file-system provider cast to IPhone, and it does every directory read, app connection
        /// and delete below.
        /// </summary>
        private CalrivioPodLib.IPod _ipod;
        private IPhone _iphone;
        private ApplicationManager _appManager;
        //默认情况下，扫描应用缓存文件，如果存在则配置文件中NotScanApp要跳过的AppKey清理，如果配置文件不存在，则直接扫描所有App应用。下次清理的时候把要排除的AppKey加进去。
        string _settingConfigPath = "";

        //记录当前的扫描路径
        string _currScanPath = "";

        //缓存文件夹App字段集合
        Dictionary<string, string> _deviceDisplayAppDict = new Dictionary<string, string>();

        /// <summary>
        /// A null ipod leaves every field unset, and a non-iOS device leaves _iphone null.
        /// ExecuteScan_AppInfo then treats every app connection as failed.
        /// </summary>
        public AppScanJunk(CalrivioPodLib.IPod ipod)
        {
            _ipod = ipod;
            if (_ipod != null)
            {
                _appManager = _ipod.ApplicationManager;
                if (_ipod.DeviceInfo.IsIosDevice)
                {
                    // The provider is fetched only for iOS devices. A null provider leaves _iphone
                    // null, while a provider of another type would throw InvalidCastException on
                    // the cast.
                    object provider = _ipod.FileSystem.GetProvider();
                    _iphone = provider != null ? (IPhone)provider : null;
                }
                // The config path is derived from the device serial number and is what
                // ReadAppSettingConfig reads later.
                _settingConfigPath = ToolsHelpeView.GetConfigFilePath(_ipod.DeviceInfo.SerialNumber);
            }
        }
       
        /// <summary>
        /// Returns null when PathList is null or empty, when the app list cannot be read, or when
        /// no app survives verification. Otherwise it returns a list with one AppInfo per app whose
        /// connection opened; this list may be empty if every connection fails or IsSkip is already
        /// set.
        /// </summary>
        public override List<AppInfo> ExecuteScan_AppInfo(string[] PathList)
        {
            List<AppInfo> list = null;
            if (PathList == null || PathList.Count() == 0)
                return list;

            List<ApplicationEntry> appEntryList = null;
            //根据扫描的路径获取Appllication的相关信息
            try
            {
                // If _appManager is null (no ipod), the NullReferenceException lands in the catch
                // below and appEntryList stays null, which ends the scan with a null result.
                appEntryList = _appManager.ParseAppList();
                LogMessager.WriteInfo("Get Device Appliction Info List End");
            }
            catch (Exception e)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---" +
                        "Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.ERROR);
            }

            if (appEntryList != null && appEntryList.Count > 0)
            {
                NoticeMessageTips(LanguageResManager.GetResourceValue("text_id_226"));
                List<object> scanAppList = ReadAppSettingConfig();

                if (scanAppList != null && scanAppList.Count > 0)//在配置文件之中发现跳过的应用
                {
                    LogMessager.WriteInfo("No Scan App List Count:" + scanAppList.Count);
                }
                else
                {
                    LogMessager.WriteInfo("No Scan App List Count:0");
                }
                VerifyAppInfo vai = new VerifyAppInfo(_ipod);
                List<ApplicationEntry> finalAppList = vai.StartVerifyApp(appEntryList);//过滤非第三方应用之后的集合

                if (finalAppList == null || finalAppList.Count == 0)
                {
                    LogMessager.WriteInfo("Final App List Is Null. break!");
                    return null;
                }

                List<ApplicationEntry> listAppEntryEx = new List<ApplicationEntry>();
                if (scanAppList != null && scanAppList.Count > 0)
                {
                    foreach (ApplicationEntry appEntry in finalAppList)
                    {
                        // Each skip entry is matched by its ToString() against AppKey, so an entry
                        // "com.example.app" removes exactly the app whose key is that string; any
                        // app without a match is kept.
                        object tempObj = scanAppList.Find(a => a.ToString() == appEntry.AppKey);
                        if (tempObj == null)
                        {
                            listAppEntryEx.Add(appEntry);
                        }
                    }
                }
                else
                {
                    LogMessager.WriteInfo("No Skip Scan App!");
                    listAppEntryEx = finalAppList;
                }

                // TotalCount and CurrCount drive the per-app progress sent by NoticeProgress.
                // CurrCount rises before the connection attempt, so apps whose connection fails
                // still advance progress.
                TotalCount = listAppEntryEx.Count;
                CurrCount = 0;
                list = new List<AppInfo>();
                LogMessager.WriteInfo("Is Skip:" + IsSkip);
                foreach (ApplicationEntry appEntry in listAppEntryEx)//循环遍历每一个appkey 
                {
                    if (IsSkip) break;
                    CurrCount++;
                    NoticeProgress();  //显示扫描后文件数和文件大小设备第几个Application和总共几个Application 
                    //少数应用不连接会导致，缓存相关文件获取出现乱码，这里要做处理
                    if (_iphone != null && _iphone.AppConnection(appEntry.AppKey))
                    {
                        // Everything in this branch runs while the app connection is open;
                        // CloseAppConnection at the end releases it before the next app is opened.
                        AppInfo appInfoItem = new AppInfo();
                        appInfoItem.AppKey = appEntry.AppKey;
                        appInfoItem.AppName = appEntry.AppName;

                        //如果appEntry.AppIcon为空，则尝试从设备中读
                        if (appEntry.AppIcon != null)
                            appInfoItem.AppIcon = appEntry.AppIcon;
                        else
                        {
                            try
                            {
                                appInfoItem.AppIcon = _iphone.GetDeviceAppIcon();
                            }
                            catch (Exception ex)
                            {
                                //从设备中读图标失败，这个应用缓存是建立在无图标的情况上，存在并不影响清理操作
                                LogMessager.WriteInfo("Read App Icon Exception:" + ex.Message);
                            }
                        }
                        NoticeMessageTips(appEntry.AppName + "...");
                        foreach (string scanPath in PathList)
                        {
                            // _currScanPath must be set before the walk, because ScanFileAddUp
                            // strips it from each file path to build ShamFilePath.
                            _currScanPath = scanPath;
                            if (IsSkip) break;
                            //查询设备中某一个App中的Path目录下的Junk文件
                            QueryDeviceJunkFiles(appInfoItem, scanPath);
                        }
                        // ScanFileAddUp marks every file checked, so any app with at least one
                        // junk file ends up checked itself; apps with none keep whatever IsCheck
                        // AppInfo starts with.
                        if (appInfoItem.AppDetailList != null && appInfoItem.AppDetailList.Count > 0)
                        {
                            List<AppDetailFile> tempAppDFList = appInfoItem.AppDetailList.FindAll(a => a.IsCheck == true);
                            if (tempAppDFList != null && tempAppDFList.Count > 0)
                                appInfoItem.IsCheck = true;
                        }
                        list.Add(appInfoItem);
                        _iphone.CloseAppConnection();
                    }
                    else
                    {
                        LogMessager.WriteInfo("Open " + appEntry.AppName + " App Connection failed!");
                    }
                }

                // The working lists are cleared once the app loop ends; the returned AppInfo list
                // is a separate list and is left intact.
                if (scanAppList != null) scanAppList.Clear();
                if (finalAppList != null) finalAppList.Clear();
                if (listAppEntryEx != null) listAppEntryEx.Clear();
            }
            else
            {
                LogMessager.WriteInfo("Read App info.xml File Is Error!");
            }
            if (appEntryList != null) appEntryList.Clear();

            GC.Collect();
            return list;
        }

        /// <summary>
        /// 根据由路径递归查找Device中的文件
        /// </summary>
        /// <param name="AppItem">已选中的AppInfo</param>
        /// <param name="ScanPath">设备中垃圾文件路径</param>
        private void QueryDeviceJunkFiles(AppInfo AppItem, string ScanPath)
        {
            // Opens the scan path of the currently connected app; a zero handle means the path
            // could not be opened, and that case is only logged.
            string fullPath = _iphone.GetFullPath(ScanPath);
            IntPtr handleIntptr = _iphone.GetDirectoryHandle(fullPath);
            if (handleIntptr != IntPtr.Zero)
            {
                List<IPhoneFileInfo> FolderFileInfo = new List<IPhoneFileInfo>();
                try
                {
                    // The loop treats each returned string as one entry name: GetDirectoryBuffer
                    // gives the first and ReadBuffer the next, and the loop ends when ReadBuffer
                    // returns null. An empty first result is logged as a missing path.
                    string fileBuf = _iphone.GetDirectoryBuffer(fullPath, handleIntptr);

                    if (!string.IsNullOrEmpty(fileBuf))
                    {
                        LogMessager.WriteInfo(string.Format("Read {0} App Directory Info!", AppItem.AppName));
                        while (fileBuf != null)
                        {
                            if (IsSkip) break;
                            // The . and .. entries are skipped so the walk never revisits the
                            // current or parent directory.
                            if ((fileBuf != ".") && (fileBuf != ".."))
                            {
                                IPhoneFileInfo fileInfo = _iphone.GetItemsInDirectoryInfo(fullPath, handleIntptr, fileBuf);
                                if (fileInfo != null)
                                {
                                    //文件
                                    if (fileInfo.Type == FileType.FILE)
                                        ScanFileAddUp(AppItem, fileInfo);
                                    //文件夹
                                    if (fileInfo.Type == FileType.FOLDER)
                                        FolderFileInfo.Add(fileInfo);
                                }
                            }
                            fileBuf = _iphone.ReadBuffer(handleIntptr, fileBuf, fullPath);
                        }
                    }
                    else
                    {
                        LogMessager.WriteInfo(string.Format("{0} path {1} does not exist", ScanPath, AppItem.AppName));
                    }
                    // The handle is closed before GetFolderContent descends, so nested folders are
                    // opened only after this handle is released.
                    _iphone.CloseDirectory(handleIntptr);
                    //获取FolderPath文件夹下的所有子目录和文件
                    GetFolderContent(AppItem, FolderFileInfo);
                }
                catch (Exception e)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---" +
                            "Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.ERROR);
                }

                LogMessager.WriteInfo(string.Format("Read {0} App Directory Info End!", AppItem.AppName));
            }
            else
            {
                LogMessager.WriteInfo(string.Format("{0} path {1} does not exist", ScanPath, AppItem.AppName));
            }
        }
        /// <summary>
        /// 扫描文件结果进行汇总
        /// </summary>
        private void ScanFileAddUp(AppInfo AppItem, IPhoneFileInfo iphoneFileInfo)
        {
            // Each file adds 1 and its size to the app totals, to FileTotalCount, and to FileCount
            // and FileSize, which are then reported. For example, files of 100 and 250 bytes leave
            // JunkFileCount 2 and JunkFileSize 350 for the app.
            AppItem.JunkFileCount++;
            AppItem.JunkFileSize += iphoneFileInfo.Size;
            FileTotalCount++;

            //AppDetail存储信息
            AppDetailFile appDetailFile = new AppDetailFile();
            appDetailFile.FileName = iphoneFileInfo.Name;
            appDetailFile.FilePath = iphoneFileInfo.Path;
            if (!string.IsNullOrEmpty(iphoneFileInfo.Path))
            {
                // ShamFilePath is the path with the current scan root removed: scan path
                // "/Library/Caches" and file "/Library/Caches/a/b.dat" give "/a/b.dat". Replace
                // removes every occurrence, not just a leading one.
                appDetailFile.ShamFilePath = iphoneFileInfo.Path.Replace(_currScanPath, "");
            }
            appDetailFile.FileSize = iphoneFileInfo.Size;
            // New files start checked, which is what makes the owning app checked after its scan.
            appDetailFile.IsCheck = true;

            FileCount++;
            FileSize += iphoneFileInfo.Size;
            //发送更新扫描量信息委托
            NoticeFilesAndSize(FileCount, 0, FileSize);
            //总数量
            NoticeScanTotalCount();

            AppItem.AppDetailList.Add(appDetailFile);
        }

        /// <summary>
        /// Records a folder path for the empty-folder pass during cleaning; empty or null paths are
        /// ignored.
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
        /// 获取指定的文件夹列表下的所有子目录和文件。扫不到文件就递归，相当于深度遍历文件夹
        /// </summary>
        private void GetFolderContent(AppInfo AppItem, List<IPhoneFileInfo> FolderFileInfo)
        {
            // Walks each folder in FolderFileInfo: it records the folder, reads its entries,
            // tallies files through ScanFileAddUp and gathers subfolders, then recurses into those
            // before moving to the next sibling. This gives AppFolderList a pre-order in which
            // every folder appears before its own subfolders, and ExecuteCleanAppFiles reverses
            // that order. Recursion depth follows the folder depth on the device.
            if (FolderFileInfo != null && FolderFileInfo.Count > 0)
            {
                foreach (IPhoneFileInfo folderInfo in FolderFileInfo)
                {
                    if (IsSkip) break;
                    // The folder is added before it is opened, so a folder that cannot be opened
                    // is still listed for the empty-folder pass.
                    ScanFolderAddToList(AppItem, folderInfo.Path);
                    string fullPath = _iphone.GetFullPath(folderInfo.Path);
                    IntPtr handleIntptr = _iphone.GetDirectoryHandle(fullPath);

                    if (handleIntptr != IntPtr.Zero)//打开文件夹成功
                    {
                        List<IPhoneFileInfo> ret = new List<IPhoneFileInfo>();
                        try
                        {
                            string fileBuf = _iphone.GetDirectoryBuffer(fullPath, handleIntptr);

                            if (!string.IsNullOrEmpty(fileBuf))
                            {
                                while (fileBuf != null)
                                {
                                    if (IsSkip) break;

                                    if ((fileBuf != ".") && (fileBuf != ".."))
                                    {
                                        IPhoneFileInfo fileInfo = _iphone.GetItemsInDirectoryInfo(fullPath, handleIntptr, fileBuf);
                                        if (fileInfo != null)
                                        {
                                            //文件
                                            if (fileInfo.Type == FileType.FILE)
                                                ScanFileAddUp(AppItem, fileInfo);
                                            //文件夹
                                            if (fileInfo.Type == FileType.FOLDER)
                                                ret.Add(fileInfo);
                                        }
                                    }
                                    fileBuf = _iphone.ReadBuffer(handleIntptr, fileBuf, fullPath);
                                }
                            }
                            _iphone.CloseDirectory(handleIntptr);
                        }
                        catch (Exception e)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---" +
                                "Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.ERROR);
                        }

                        // Subfolders are walked only after this folder's handle is closed. The
                        // subfolders gathered so far are still walked even if reading this folder
                        // threw.
                        if (ret != null && ret.Count > 0)
                        {
                            GetFolderContent(AppItem, ret);
                        }
                    }
                }
                // The caller's list is cleared after the walk, so the caller cannot reuse
                // FolderFileInfo afterwards.
                if (FolderFileInfo != null) FolderFileInfo.Clear();
            }
        }

        /// <summary>
        /// 读取并检查App的配置文件，从中去掉不需要清理的App的键名e.g com.tagstand.launcher-Tagstand;com.gopro.GoProStudio-GoPro Studio
        /// </summary>
        /// <returns></returns>
        private List<object> ReadAppSettingConfig()
        {
            // Returns null when there is no config path, the file cannot be read, the result is
            // not a dictionary, it lacks a NotScanApp key, or that value is not a List<object>.
            List<object> scanAppList = null;
            if (!string.IsNullOrEmpty(_settingConfigPath))//存在配置文件
            {
                Dictionary<string, object> bplistDict = null;
                // Starts as a boxed 0, so if the read throws, the as-cast below yields null
                // instead of a dictionary.
                object resObj = 0;
                try
                {
                    resObj = ToolsHelpeView.ReadBplistData(_settingConfigPath, _iphone);
                }
                catch (Exception e)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---" +
                        "Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.ERROR);
                }
                if (resObj != null) bplistDict = resObj as Dictionary<string, object>;
                if (bplistDict != null && bplistDict.Count > 0)
                {
                    if (bplistDict.ContainsKey("NotScanApp"))
                    {
                        object valObj = bplistDict["NotScanApp"];
                        if (valObj != null)
                            scanAppList = valObj as List<object>;
                    }
                }
            }
            else
            {
                LogMessager.WriteInfo("App Setting Config Path Is Null.");
            }

            return scanAppList;
        }


        /// <summary>
        /// 清理App文件和文件夹
        /// </summary>
        /// <param name="CleanAppList"></param>
        public override void ExecuteCleanAppFiles(List<AppInfo> CleanAppList)
        {
            // Without an IPhone provider nothing is deleted, and the caller's list is left as it
            // was.
            if (_iphone == null) return;
            if (CleanAppList != null && CleanAppList.Count > 0)
            {
                NoticeMessageTips(LanguageResManager.GetResourceValue("text_id_93_1"));
                //计算全部应用需清理文件数
                TotalCount = ComputeCleanFilesTotalCount(CleanAppList);
                // TotalCount, set just above, counts checked files across all apps, so progress is
                // per file: two apps with 3 and 5 checked files give TotalCount 8.
                CurrCount = 0;
                //循环清理每个App中的文件
                foreach (AppInfo appInfo in CleanAppList)
                {
                    if (IsSkip) break;
                    if (appInfo.AppDetailList != null)
                    {
                        NoticeMessageTips(appInfo.AppName);
                        List<AppDetailFile> tempAppDFList = appInfo.AppDetailList.FindAll(a => a.IsCheck == true);
                        if (tempAppDFList != null && tempAppDFList.Count > 0)
                        {
                            //需要清理的应用缓存文件和文件夹
                            if (_iphone.AppConnection(appInfo.AppKey))
                            {
                                foreach (AppDetailFile adFile in tempAppDFList)
                                {
                                    try
                                    {
                                        if (IsSkip) break;
                                        // Each delete has its own try, so a failing file is logged
                                        // and the loop goes on. CurrCount and the reported totals
                                        // rise only after DeleteFile returns.
                                        _iphone.DeleteFile(adFile.FilePath);
                                        CurrCount++;
                                        NoticeProgress();
                                        int intNegativeNum = 0;
                                        // Reports one deleted file with its size as recorded at
                                        // scan time; the size is not read again from the device.
                                        NoticeFilesAndSize(1, intNegativeNum, adFile.FileSize);
                                    }
                                    catch (Exception e)
                                    {
                                        LogMessager.Write(string.Format("StackTrace:{0}---" + 
                                            "Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.ERROR);
                                    }

                                }
                                //循环清理空文件夹
                                if (appInfo.AppFolderList.Count > 0)
                                {
                                    // Iterating backwards deletes subfolders before their parents,
                                    // since AppFolderList lists each folder before its subfolders,
                                    // so a parent can be empty by the time it is tried. Folders
                                    // that still hold entries are left alone.
                                    for (int i = appInfo.AppFolderList.Count - 1; i >= 0; i--)
                                    {
                                        if (IsSkip) break;
                                        DeleteNullFolder(appInfo.AppFolderList[i].FolderPath);
                                    }
                                }
                                _iphone.CloseAppConnection();
                            }
                        }
                    }
                }
            }

            // The caller's list is emptied after cleaning, including when IsSkip stopped the
            // cleaning early.
            if (CleanAppList != null)
                CleanAppList.Clear();

            GC.Collect();
        }
        /// <summary>
        /// 清理文件夹,文件夹中有文件则文件夹删除失败
        /// </summary>
        /// <param name="FolderPath"></param>
        private bool DeleteNullFolder(string FolderPath)
        {
            // Deletes FolderPath only when reading it finds no entry, other than . and .., that
            // has a non-empty path. Returns true when the folder looked empty or could not be
            // opened, and false when an entry was found.
            bool isExistFile = true;
            string fullPath = _iphone.GetFullPath(FolderPath);
            IntPtr handleIntptr = _iphone.GetDirectoryHandle(fullPath);

            if (handleIntptr != IntPtr.Zero)//打开文件夹成功
            {
                try
                {
                    List<IPhoneFileInfo> ret = new List<IPhoneFileInfo>();
                    string fileBuf = _iphone.GetDirectoryBuffer(fullPath, handleIntptr);

                    if (!string.IsNullOrEmpty(fileBuf))
                    {
                        while (fileBuf != null)
                        {
                            if ((fileBuf != ".") && (fileBuf != ".."))
                            {
                                IPhoneFileInfo fileInfo = _iphone.GetItemsInDirectoryInfo(fullPath, handleIntptr, fileBuf);
                                if (fileInfo != null && !string.IsNullOrEmpty(fileInfo.Path))
                                {
                                    ret.Add(fileInfo);
                                    // One real entry is enough to keep the folder, so the scan
                                    // stops at the first one.
                                    break;
                                }
                            }
                            fileBuf = _iphone.ReadBuffer(handleIntptr, fileBuf, fullPath);
                        }
                        if (ret.Count == 0)
                            isExistFile = true;
                        else
                        {
                            isExistFile = false;
                            ret.Clear();
                            ret = null;
                        }
                    }

                    _iphone.CloseDirectory(handleIntptr);

                    // The delete happens after the handle is closed. An empty first read leaves
                    // isExistFile true, so that folder is deleted as well.
                    if (isExistFile)
                    {
                        _iphone.DeleteFolder(fullPath);
                    }
                }
                catch (Exception e)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---" +
                        "Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.ERROR);
                }
            }
            return isExistFile;
        }
        

        /// <summary>
        /// 计算App清理的文件总数
        /// </summary>
        /// <param name="CleanAppList"></param>
        private int ComputeCleanFilesTotalCount(List<AppInfo> CleanAppList)
        {
            // Counts only checked files in each app's AppDetailList; apps with a null or empty
            // list add nothing. The caller checks CleanAppList for null before calling.
            int totalCount = 0;
            foreach (AppInfo appInfo in CleanAppList)
            {
                if (appInfo.AppDetailList != null && appInfo.AppDetailList.Count > 0)
                {
                    List<AppDetailFile> tempAppDFList = appInfo.AppDetailList.FindAll(a => a.IsCheck == true);
                    totalCount += tempAppDFList.Count;
                }
            }
            return totalCount;
        }
    }
}
