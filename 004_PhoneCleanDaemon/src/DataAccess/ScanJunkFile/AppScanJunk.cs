/*
 * Walks the sandbox of every installed app on a device and removes the files under given relative
 * folders, or only reports them when IsRealAppDelete is off. ExecuteScan_AppInfo takes the app
 * list from the DeviceAppCaches singleton or, on a miss, from the device's application content
 * parsed by PraseAppXml. It drops apps named in the NotScanApp list of a per-device settings
 * plist, then opens a per-app connection for each app and calls QueryDeviceJunkFiles for each
 * path. That method and GetFolderContent walk folders depth first, raising OnDeleteAppFile for
 * each file and recording each subfolder in the app's AppFolderList. The shared IsSkip flag aborts
 * the whole run.
 */
using IPhoneConnector;
using PhoneCleanDaemon.Model;
using PhoneCleanDaemon.ToolHelper;
using PhoneCleanDaemon.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using ToolsHelper.Plist;
using ToolsHelper.SysLog;

namespace PhoneCleanDaemon.DataAccess.ScanJunkFile
{
    public class AppScanJunk : AbstractScan
    {
        IPhone _iphone;

        /// <summary>
        /// Location of the per-device settings plist, resolved once from the serial number in the
        /// constructor and read by ReadAppSettingConfig.
        /// </summary>
        string _settingConfigPath = "";

        string _currScanPath = "";

        Dictionary<string, string> _deviceDisplayAppDict = new Dictionary<string, string>();

        /// <summary>
        /// iphone must not be null, since its SerialNumber is read here.
        /// </summary>
        public AppScanJunk(IPhone iphone)
        {
            this._iphone = iphone;
            this._settingConfigPath = ToolsHelpeView.GetAppSettingConfigFilePath(this._iphone.SerialNumber);
        }

        /// <summary>
        /// Returns true without touching the device when IsRealAppDelete is off, so the scan
        /// reports every file as if it were deleted. A device error during a real delete yields
        /// false, and that file is not reported.
        /// </summary>
        bool DeleteAppFile(string filePath)
        {
            if (this._iphone == null) return false;
            if (IsRealAppDelete)
            {
                try
                {
                    this._iphone.DeleteFile(filePath);
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }

        public override List<AppInfo> ExecuteScan_AppInfo(string[] PathList)
        {
            // Returns null when the device info is missing, PathList is null or empty, or no app
            // entries could be obtained.
            if (this._iphone == null || this._iphone.DeviceBaseInfo == null) return null;

            List<AppInfo> result = null;
            if (PathList == null || PathList.Count() == 0) return result;
            string serialNumber = this._iphone.DeviceBaseInfo.SerialNumber;
            // App entries are cached per serial number in the DeviceAppCaches singleton, so the
            // device is queried only when that cache has nothing for this device.
            ToolHelper.DeviceAppCaches deviceAppCaches = ToolHelper.DeviceAppCaches.getInstence();
            List<ApplicationEntry> appEntryObjs = deviceAppCaches.FindAppEntry(serialNumber);
            if (appEntryObjs == null || appEntryObjs.Count == 0)
            {
                try
                {
                    // The do/while(false) block lets the breaks below leave the fetch early. A
                    // null from GetApplicationContent is retried once before giving up.
                    do
                    {
                        if (this._iphone == null) break;
                        byte[] appContentBytes = this._iphone.GetApplicationContent();
                        if (appContentBytes == null)
                        {
                            appContentBytes = this._iphone.GetApplicationContent();
                        }
                        if (appContentBytes == null) break;
                        try
                        {
                            appEntryObjs = PraseAppXml(appContentBytes);
                            // A parsed list, even an empty one, is stored in the shared cache, so
                            // later scans of the same device skip the fetch.
                            deviceAppCaches.AddAppEntry(serialNumber, appEntryObjs);
                        }
                        catch (Exception ex)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                        }
                    } while (false);
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                }
            }

            if (appEntryObjs != null && appEntryObjs.Count > 0)
            {
                List<object> notScanAppList = ReadAppSettingConfig();
                if (notScanAppList != null && notScanAppList.Count > 0)
                {
                    LogMessager.WriteInfo("No Scan App List Count:" + notScanAppList.Count.ToString());
                }
                else
                {
                    LogMessager.WriteInfo("No Scan App List Count:0");
                }

                List<ApplicationEntry> realDeviceApp = new List<ApplicationEntry>();
                if (notScanAppList != null && notScanAppList.Count > 0)
                {
                    foreach (var item in appEntryObjs)
                    {
                        // Skip-list entries are plist objects matched by their string form against
                        // AppKey, so an app is skipped only when its key equals an entry exactly.
                        var skipItem = notScanAppList.Find(a => a.ToString() == item.AppKey);
                        if (skipItem != null) continue;
                        realDeviceApp.Add(item);
                    }
                }
                else
                {
                    LogMessager.WriteInfo("No Skip Scan App!");
                    realDeviceApp = appEntryObjs;
                }

                result = new List<AppInfo>();
                LogMessager.WriteInfo("Is Skip:" + IsSkip.ToString());
                foreach (ApplicationEntry appEntry in realDeviceApp)
                {
                    // IsSkip is checked before each app, before each path, and after the path
                    // loop; once it is set, no further app is opened.
                    if (IsSkip) break;
                    // Each app's sandbox is reached through its own connection opened by AppKey.
                    // An app whose connection fails is logged and not scanned.
                    if (!this._iphone.WifiAppConnection(appEntry.AppKey))
                    {
                        LogMessager.WriteInfo(string.Format("Open {0} App Connection failed!", appEntry.AppName));
                        continue;
                    }

                    AppInfo model = new AppInfo();
                    model.AppKey = appEntry.AppKey;
                    model.AppName = appEntry.AppName;

                    foreach (string path in PathList)
                    {
                        // Paths are tried in order for the same app. An exception from one sets
                        // IsSkip, which ends this app and the whole run.
                        _currScanPath = path;
                        if (IsSkip) break;
                        try
                        {
                            QueryDeviceJunkFiles(model, path);
                        }
                        catch (Exception ex)
                        {
                            IsSkip = true;
                        }
                    }

                    if (IsSkip) break;

                    // The per-app connection is closed before the next app's connection is opened.
                    this._iphone.CloseWifiAppConnection();
                }

                if (notScanAppList != null)
                    notScanAppList.Clear();

                if (realDeviceApp != null)
                    realDeviceApp.Clear();

            }
            else
            {
                LogMessager.WriteInfo("Read App info.xml File Is Error!");
            }

            GC.Collect();

            return result;
        }

        /// <summary>
        /// Lists one path inside the current app's sandbox. Files are handled as entries are read,
        /// folders are collected, and GetFolderContent walks them only after this handle is closed.
        /// A zero handle or an empty first entry is logged as a missing path.
        /// </summary>
        private void QueryDeviceJunkFiles(AppInfo AppItem, string ScanPath)
        {
            string junkPath = _iphone.GetFullPath(ScanPath);
            IntPtr fileDir = this._iphone.GetDirectoryHandle(junkPath);
            if (fileDir != IntPtr.Zero)
            {
                List<IPhoneFileInfo> direcoryList = new List<IPhoneFileInfo>();
                try
                {
                    string item = this._iphone.GetDirectoryBuffer(junkPath, fileDir);
                    if (!string.IsNullOrEmpty(item))
                    {
                        LogMessager.WriteInfo(string.Format("Read {0} App Directory Info!", AppItem.AppName));
                        while (item != null)
                        {
                            if (IsSkip) break;
                            // The self and parent entries are skipped so the walk stays inside
                            // this folder.
                            if (item != "." && item != "..")
                            {
                                try
                                {
                                    IPhoneFileInfo fileInfo = this._iphone.GetItemsInDirectoryInfo(junkPath, fileDir, item);
                                    if (fileInfo != null)
                                    {
                                        // An entry is reported through OnDeleteAppFile only when
                                        // DeleteAppFile returns true.
                                        if (fileInfo.Type == FileType.File && DeleteAppFile(fileInfo.Path))
                                        {
                                            OnDeleteAppFile(fileInfo.Name, fileInfo.Size);
                                        }
                                        if (fileInfo.Type == FileType.Directory)
                                            direcoryList.Add(fileInfo);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure on a single entry stops the entire scan, not just
                                    // this folder.
                                    IsSkip = true;
                                }
                            }
                            item = this._iphone.ReadBuffer(fileDir, item, junkPath);
                        }
                    }
                    else
                    {
                        // This logs the same message as the zero-handle case, so a path that opens
                        // but lists nothing reads the same in the log.
                        LogMessager.WriteInfo(string.Format("{0} path {1} does not exist", ScanPath, AppItem.AppName));
                    }
                    this._iphone.CloseDirectory(fileDir);

                    GetFolderContent(AppItem, direcoryList);
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                }
                LogMessager.WriteInfo(string.Format("Read {0} App Directory Info End!", AppItem.AppName));
            }
            else
            {
                LogMessager.WriteInfo(string.Format("{0} path {1} does not exist", ScanPath, AppItem.AppName));
            }
        }

        /// <summary>
        /// Records a folder path in the app's AppFolderList, ignoring null or empty paths. Folders
        /// are recorded before their contents are read, so a folder that cannot be opened is still
        /// listed.
        /// </summary>
        private void ScanFolderAddToList(AppInfo AppItem, string FolderPath)
        {
            if (!string.IsNullOrEmpty(FolderPath))
            {
                AppFolderModel folderModel = new AppFolderModel();
                folderModel.FolderPath = FolderPath;
                AppItem.AppFolderList.Add(folderModel);
            }
        }

        /// <summary>
        /// Depth-first walk of subfolders for one app. Each folder is recorded and opened, its
        /// files are deleted and reported while listing, and its subfolders are gathered; after its
        /// handle is closed, the method recurses into them. For Library/Caches/A/B, A is recorded
        /// and emptied, then B, before any sibling of A. Exceptions here are logged rather than
        /// setting IsSkip, and the input list is cleared once walked.
        /// </summary>
        private void GetFolderContent(AppInfo AppItem, List<IPhoneFileInfo> FolderFileInfo)
        {
            if (FolderFileInfo != null && FolderFileInfo.Count > 0)
            {
                foreach (var Item in FolderFileInfo)
                {
                    if (IsSkip) break;
                    ScanFolderAddToList(AppItem, Item.Path);
                    string newPath = this._iphone.GetFullPath(Item.Path);
                    IntPtr fileDir = this._iphone.GetDirectoryHandle(newPath);
                    if (fileDir != IntPtr.Zero)
                    {
                        List<IPhoneFileInfo> childFolerList = new List<IPhoneFileInfo>();
                        try
                        {
                            string childItem = this._iphone.GetDirectoryBuffer(newPath, fileDir);
                            if (!string.IsNullOrEmpty(childItem))
                            {
                                while (childItem != null)
                                {
                                    if (IsSkip) break;
                                    if (childItem != "." && childItem != "..")
                                    {
                                        IPhoneFileInfo fileInfo = this._iphone.GetItemsInDirectoryInfo(newPath, fileDir, childItem);
                                        if (fileInfo != null)
                                        {
                                            if (fileInfo.Type == FileType.File && DeleteAppFile(fileInfo.Path))
                                            {
                                                OnDeleteAppFile(fileInfo.Name, fileInfo.Size);
                                            }
                                            if (fileInfo.Type == FileType.Directory)
                                                childFolerList.Add(fileInfo);
                                        }
                                    }
                                    childItem = this._iphone.ReadBuffer(fileDir, childItem, newPath);
                                }
                            }
                            this._iphone.CloseDirectory(fileDir);
                        }
                        catch (Exception ex)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                        }
                        if (childFolerList != null && childFolerList.Count > 0)
                        {
                            GetFolderContent(AppItem, childFolerList);
                        }
                    }
                }
                if (FolderFileInfo != null)
                    FolderFileInfo.Clear();
            }
        }

        /// <summary>
        /// 读取应用程序设置配置文件  用户可以不删除的应用列表
        /// </summary>
        /// <returns></returns>
        private List<object> ReadAppSettingConfig()
        {
            // Returns the NotScanApp array from the settings plist, or null when the path is
            // empty, the read fails, the root is not a dictionary, or the key is absent or not a
            // list. plistData starts as a boxed 0, so after a failed read the as-cast below yields
            // null rather than a dictionary.
            List<object> result = null;
            if (!string.IsNullOrEmpty(this._settingConfigPath))
            {
                Dictionary<string, object> appSettingConfig = null;
                object plistData = 0;
                try
                {
                    plistData = ToolsHelpeView.ReadBplistData(this._settingConfigPath, this._iphone);
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                }
                if (plistData != null)
                    appSettingConfig = plistData as Dictionary<string, object>;

                if (appSettingConfig != null && appSettingConfig.Count > 0 && appSettingConfig.ContainsKey("NotScanApp"))
                {
                    object scanAppObj = appSettingConfig["NotScanApp"];
                    if (scanAppObj != null)
                    {
                        result = scanAppObj as List<object>;
                    }
                }
            }
            else
            {
                LogMessager.WriteInfo("App Setting Config Path Is Null.");
            }
            return result;
        }

        /// <summary>
        /// 转换Xml数据到ApplicationEntry列表
        /// </summary>
        /// <param name="XmlBytes"></param>
        /// <returns></returns>
        private List<ApplicationEntry> PraseAppXml(byte[] XmlBytes)
        {
            List<ApplicationEntry> result = new List<ApplicationEntry>();
            Dictionary<string, object> deviceApp = null;
            try
            {
                // The device-supplied bytes are passed through FormatPlistToXMLData before
                // parsing. A failure here or in the cast is logged, and the method then returns an
                // empty list.
                byte[] plistBytes = this._iphone.FormatPlistToXMLData(XmlBytes);
                if (plistBytes != null && plistBytes.Length > 0)
                {
                    deviceApp = (Dictionary<string, object>)PListReadWrite.readPlist(plistBytes);
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
            }
            if (deviceApp != null && deviceApp.Count > 0)
            {
                ApplicationEntry entry;
                // Each top-level key becomes AppKey. An entry is added even when its value is not
                // a dictionary, leaving only AppKey set.
                foreach (KeyValuePair<string, object> i in deviceApp)
                {
                    entry = new ApplicationEntry();
                    entry.AppKey = i.Key;
                    
                    Dictionary<string, object> appInfoDict = i.Value as Dictionary<string, object>;
                    if (appInfoDict != null && appInfoDict.Count > 0)
                    {
                        // CFBundleDisplayName wins over CFBundleName; with neither present,
                        // AppName stays unset.
                        if (appInfoDict.ContainsKey("CFBundleDisplayName"))
                        {
                            entry.AppName = appInfoDict["CFBundleDisplayName"].ToString();
                        }
                        else if (appInfoDict.ContainsKey("CFBundleName"))
                        {
                            entry.AppName = appInfoDict["CFBundleName"].ToString();
                        }
                        if (appInfoDict.ContainsKey("CFBundleShortVersionString"))
                        {
                            entry.Version = appInfoDict["CFBundleShortVersionString"].ToString();
                            try
                            {
                                // The short version is kept only if System.Version can parse it.
                                // For example, "2.1.0" is kept, while "5" (a single component) or
                                // "2.1 beta" throws, and CFBundleVersion replaces it when present;
                                // otherwise the unparsed string remains.
                                System.Version v = new Version(entry.Version);
                            }
                            catch
                            {
                                if (appInfoDict.ContainsKey("CFBundleVersion"))
                                {
                                    entry.Version = appInfoDict["CFBundleVersion"].ToString();
                                }
                            }
                        }
                        else if (appInfoDict.ContainsKey("CFBundleVersion"))
                        {
                            entry.Version = appInfoDict["CFBundleVersion"].ToString();
                        }
                        if (appInfoDict.ContainsKey("MinimumOSVersion"))
                        {
                            entry.MinimumOSVersion = appInfoDict["MinimumOSVersion"].ToString();
                        }
                        if (appInfoDict.ContainsKey("DTPlatformName"))
                        {
                            entry.DTPlatformName = appInfoDict["DTPlatformName"].ToString();
                        }
                    }
                    result.Add(entry);
                }
            }
            return result;
        }
    }
}
