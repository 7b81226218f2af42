/*
 * Builds the list of per-app notification store files for a deep clean, then deletes the ones the
 * user checked. ReadAppPushStore first loads the installed apps' keys and display names from the
 * device. It then turns each entry of the path dictionary given at construction into a model with
 * its file size. Each file is read as a binary plist through the device's XML conversion and
 * decoded with NSArchiverFormatHelper into messages, an app title and an icon. Files that read but
 * decode to nothing are removed from the result, while files that cannot be read at all stay in
 * it. DeletePushStoreFile takes that list, deletes the checked files and records each deletion in
 * the configuration plist. Both passes report progress through the base class counters and events,
 * and both react to IsSkip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using ToolsHelper.Plist;
using ToolsHelper.SysLog;
using PhoneCleanView.DataAccess.Parsers;

namespace PhoneCleanView.DataAccess.DeepClean.SystemClean.IOSNotificationDB
{
    public class IOSNotificationManage : AbstractDataDB
    {
        /// <summary>
        /// Device connection. When null, app names, plist conversion and icons are all unavailable,
        /// so ReadBPList returns null for every file.
        /// </summary>
        private IPhoneConnector.IPhone _iphone = null;
        /// <summary>
        /// Maps app key to display name. It starts empty so lookups still work when the device
        /// query fails or is never made.
        /// </summary>
        private Dictionary<string, string> _appDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Maps a store key to its local file path. The key doubles as the fallback app key and
        /// title.
        /// </summary>
        private Dictionary<string, string> _pushStoreList = null;
        
        public IOSNotificationManage(IPhoneConnector.IPhone iphone, Dictionary<string, string> PushStoreList) {
            _iphone = iphone;
            _pushStoreList = PushStoreList;
        }

        /// <summary>
        /// Opens the icon service, reads the key-to-name map and closes it again. If the service
        /// does not open or a call throws, the map keeps its earlier contents (empty on first use)
        /// and the error is only logged.
        /// </summary>
        private void GetDeviceInstallAppInfo() {
            if (_iphone != null) {
                try {
                    if (_iphone.InitAppIconSpringBoard()) {
                        _appDictionary = _iphone.GetAppKeyAndDisplayName();
                        _iphone.CloseAppIconconnect();
                    }
                } catch (Exception ex) {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                }
            }
        }

        public List<AppPushStoreModel> ReadAppPushStore() {
            LogMessager.WriteInfo("Get Device Install AppInfo");
            // Must run before the parse loop, because GetPushStoreArchiverContent resolves titles
            // and icons through _appDictionary.
            GetDeviceInstallAppInfo();

            List<AppPushStoreModel> AppPushStoreList = new List<AppPushStoreModel>();
            if (_pushStoreList != null && _pushStoreList.Count > 0) {
                foreach (KeyValuePair<string, string> keyValue in _pushStoreList) {
                    // Breaking here keeps the models already built, and they still enter the parse
                    // loop below, which checks IsSkip again.
                    if (IsSkip) {
                        break;
                    }

                    AppPushStoreModel item = new AppPushStoreModel();
                    // Length throws if the path does not exist, and nothing in this method catches
                    // it, so the exception reaches the caller.
                    FileInfo fileinfo = new FileInfo(keyValue.Value);
                    item.FileKey = keyValue.Key;
                    item.FileSize = fileinfo.Length;
                    item.FilePath = keyValue.Value;
                    AppPushStoreList.Add(item);
                }

                if (AppPushStoreList != null && AppPushStoreList.Count > 0) {
                    List<AppPushStoreModel> noparseFiles = new List<AppPushStoreModel>();
                    // _totalCount is the number of models, so a skip in the middle leaves the
                    // reported progress below 100.
                    _currCount = 0;
                    _totalCount = AppPushStoreList.Count;

                    foreach (AppPushStoreModel item in AppPushStoreList) {
                        if (IsSkip) {
                            break;
                        }

                        // Null when the path is empty or missing, no device is set, conversion
                        // fails or reading throws. Such items are neither counted toward the clean
                        // size nor removed from the list.
                        object resultObj = ReadBPList(item.FilePath);
                        if (resultObj != null) {
                            NSArchiverFormatHelper helper = new NSArchiverFormatHelper(resultObj);
                            object formartobj = null;
                            try {
                                // A decoding exception is logged and leaves formartobj null, so
                                // the item is treated as unparsed and removed later.
                                formartobj = helper.FormatNSArchiverData();
                            } catch (Exception ex) {
                                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                            }

                            if (formartobj != null) {
                                GetPushStoreArchiverContent(item, formartobj);

                                // For example, an archive holding three notification dictionaries
                                // gives a count of 3.
                                item.PushMsgCount = item.PushMessageList != null ? item.PushMessageList.Count : 0;
                                // Only decoded files add their size and one file to the deep-clean
                                // totals.
                                NoticeDeepCleanSizeAndCountEvent(item.FileSize, 1);
                            } else {
                                noparseFiles.Add(item);
                            }

                            // AppTitle is whatever the last notification entry set, or still unset
                            // if the archive held no dictionaries.
                            NoticeCallMessageEvent(item.AppTitle);
                        }

                        _currCount++;
                        // For example, after 2 of 8 files: 2 / 8 * 100 = 25.0.
                        double porgress = (double)_currCount / (double)_totalCount * 100;
                        NoticeProgressEvent(porgress);
                    }

                    // Removal is done after the loop because removing items from a list while
                    // enumerating it would throw InvalidOperationException.
                    if (noparseFiles != null && noparseFiles.Count > 0) {
                        foreach (AppPushStoreModel item in noparseFiles) {
                            AppPushStoreList.Remove(item);
                        }
                    }
                }
            }

            return AppPushStoreList;
        }

        /// <summary>
        /// Expects the decoded root to be a List&lt;object&gt; of notification dictionaries;
        /// anything else leaves the item unchanged. Each dictionary adds one PushMessageModel. The
        /// title, app key and icon are recomputed for every entry, so the last entry's values are
        /// the ones that remain.
        /// </summary>
        private void GetPushStoreArchiverContent(AppPushStoreModel item, object resultobj) {
            List<object> NotificationlistGroup = resultobj as List<object>;
            if (NotificationlistGroup != null && NotificationlistGroup.Count > 0) {
                foreach (object nitem in NotificationlistGroup) {
                    PushMessageModel pushmsgItem = new PushMessageModel();
                    // An element that is not a dictionary is passed over, since the caller catches
                    // only the decoding step, not this one.
                    Dictionary<string, object> dic = nitem as Dictionary<string, object>;
                    if (dic == null) {
                        continue;
                    }
                    if (dic.ContainsKey("AppNotificationMessage")) {
                        pushmsgItem.PushMessage = dic["AppNotificationMessage"] != null ? dic["AppNotificationMessage"].ToString() : "";
                    }
                    if (dic.ContainsKey("AppNotificationCreationDate")) {
                        // Casting to uint drops the fraction. A zero or negative time leaves
                        // CreateTimeStr unset.
                        pushmsgItem.CreateTime = dic["AppNotificationCreationDate"] != null ? Convert.ToDouble(dic["AppNotificationCreationDate"]) : 0.0;
                        if (pushmsgItem.CreateTime > 0) {
                            DateTime createdt = Helpers.GetDateTimeFromTimeStamp2001((uint)pushmsgItem.CreateTime);
                            pushmsgItem.CreateTimeStr = createdt.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                    }

                    string AppKey = "";
                    if (dic.ContainsKey("AppNotificationTitle")) {
                        item.AppTitle = dic["AppNotificationTitle"] != null ? dic["AppNotificationTitle"].ToString() : "";
                        // Reverse lookup by display name. If two apps share a name, First takes
                        // whichever comes first in the dictionary's enumeration.
                        if (!string.IsNullOrEmpty(item.AppTitle) && _appDictionary.Count > 0 && _appDictionary.ContainsValue(item.AppTitle) == true) {
                            KeyValuePair<string, string> val = _appDictionary.First(a => a.Value == item.AppTitle);
                            if (!string.IsNullOrEmpty(val.Key)) {
                                AppKey = val.Key;
                            }
                        }
                    }

                    // Fallback when the title is absent or matches no app. If FileKey is a known
                    // app key, its display name becomes the title; otherwise FileKey itself does.
                    // In both cases FileKey becomes the app key.
                    if (string.IsNullOrEmpty(AppKey)) {
                        if (_appDictionary.ContainsKey(item.FileKey)) {
                            KeyValuePair<string, string> val = _appDictionary.First(a => a.Key == item.FileKey);
                            if (!string.IsNullOrEmpty(val.Key)) {
                                item.AppTitle = val.Value;
                            }
                        } else {
                            item.AppTitle = item.FileKey;
                        }

                        AppKey = item.FileKey;
                    }

                    // The icon service is opened and closed once per notification, so an archive
                    // with n entries fetches the same icon n times.
                    if (!string.IsNullOrEmpty(AppKey) && _iphone != null) {
                        bool flag = _iphone.InitAppIconSpringBoard();
                        if (flag) {
                            item.AppIcons = GetAppIconData(AppKey);
                            _iphone.CloseAppIconconnect();
                        }
                    }
                    item.PushMessageList.Add(pushmsgItem);
                }
            }
        }

        /// <summary>
        /// Reads the whole file, has the device convert it to XML plist data and parses that with
        /// PListReadWrite. Exceptions are logged and give null.
        /// </summary>
        private object ReadBPList(string plistPath) {
            object obj = null;
            if (!string.IsNullOrEmpty(plistPath)) {
                if (File.Exists(plistPath)) {
                    try {
                        FileStream fs = new FileStream(plistPath, FileMode.Open, FileAccess.ReadWrite);
                        BinaryReader bread = new BinaryReader(fs);
                        // The int cast limits the read to files under 2 GB.
                        byte[] retData = bread.ReadBytes((int)fs.Length);
                        bread.Close();
                        fs.Close();

                        if (_iphone != null) {
                            byte[] xmldata = _iphone.FormatPlistToXMLData(retData);
                            if (xmldata != null) {
                                obj = PListReadWrite.readPlist(xmldata);
                            }
                        }
                    } catch (Exception ex) {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                    }
                    return obj;
                } else {
                    return null;
                }
            } else {
                return null;
            }
        }

        /// <summary>
        /// The caller has already opened the icon service. If the first fetch gives null, the
        /// service is reopened and the fetch tried once more. A throw anywhere gives null after
        /// logging.
        /// </summary>
        private byte[] GetAppIconData(string AppKey) {
            byte[] imgdata = null;
            try {
                imgdata = _iphone.GetAppIconDatas(AppKey);
                if (imgdata == null) {
                    _iphone.CloseAppIconconnect();
                    if (_iphone.InitAppIconSpringBoard()) {
                        imgdata = _iphone.GetAppIconDatas(AppKey);
                    }
                }
            } catch (Exception ex) {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                imgdata = null;
            }

            return imgdata;
        }

        /// <summary>
        /// Once IsSkip is set, every remaining item is reported as skipped instead of breaking out
        /// of the loop, and progress stops advancing. Unchecked items advance progress but are left
        /// untouched.
        /// </summary>
        public void DeletePushStoreFile(List<AppPushStoreModel> AppPushStoreList) {
            if (AppPushStoreList != null && AppPushStoreList.Count > 0) {
                _currCount = 0;
                _totalCount = AppPushStoreList.Count;
                foreach (AppPushStoreModel m in AppPushStoreList) {
                    if (IsSkip) {
                        CleanFailInfo info = new CleanFailInfo();
                        info.FileName = m.AppTitle;
                        info.FileSize = m.FileSize;
                        info.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                        CleanFailedEvent(info);
                    }else{
                        if (m.IsChecked.Value) {
                            try {
                                NoticeCallMessageEvent(m.AppTitle);
                                if (File.Exists(m.FilePath)) {
                                    File.Delete(m.FilePath);
                                    // The size is counted only after File.Delete returns, so a
                                    // failed delete never adds to the cleaned totals.
                                    NoticeDeepCleanSizeAndCountEvent(m.FileSize, 1);

                                    // If this step throws, the file is already deleted and
                                    // counted, yet the catch below still reports it as a failure.
                                    CreateConfigFileModel(m);
                                } else {
                                    CleanFailInfo info = new CleanFailInfo();
                                    info.FileName = m.AppTitle;
                                    info.FileSize = m.FileSize;
                                    info.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                                    CleanFailedEvent(info);
                                }
                            } catch (Exception ex) {
                                CleanFailInfo info = new CleanFailInfo();
                                info.FileName = m.AppTitle;
                                info.FileSize = m.FileSize;
                                info.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");
                                CleanFailedEvent(info);

                                LogMessager.WriteInfo(ex.ToString());
                            }
                        }

                        _currCount++;
                        double porgress = (double)_currCount / (double)_totalCount * 100;
                        NoticeProgressEvent(porgress);
                    }
                }
            }

        }

        /// <summary>
        /// Appends a Delete entry for the removed file to the configuration plist held by
        /// ConfigureTool. Only the file-name part of the path is stored: for a path ending in
        /// "/x.pushstore", the name is "x.pushstore". Domain and RealFullName are fixed.
        /// </summary>
        private void CreateConfigFileModel(AppPushStoreModel AppPushStoreItem) {
            ConfigureTool cfgTools = ConfigureTool.CreateInstence();
            ConfigFileModel fileitem = new ConfigFileModel();
            fileitem.ExecuteType = Convert.ToInt32(ExecuteType.Delete);
            if (!string.IsNullOrEmpty(AppPushStoreItem.FilePath)) {
                string filename = System.IO.Path.GetFileName(AppPushStoreItem.FilePath);
                fileitem.FileName = filename;
            }
            fileitem.DomainName = "HomeDomain";
            fileitem.RealFullName = ".pushstore";

            cfgTools.AddContentToConfigPlist(fileitem);
        }
    }

}
