/*
 * Reads the recent-apps list from a plist file on disk, builds one AppInfoModel per app key that
 * the device reports a display name for, and can later remove chosen apps and save the file again.
 * ReadBackgroundRunningApps must run first because it parses the file into _dictionaryData.
 * DeleteBackgroundRunningApss edits that same parsed tree in place, and WriteAppleSpringboardPlist
 * serializes it and replaces the file. Both reading and writing pass the plist bytes through
 * IPhone conversion calls. Progress, the current app name, and size and count totals go out
 * through the base class notice events, and IsSkip stops a pass early.
 */
using System;
using System.Collections.Generic;
using IPhoneConnector;
using IPhoneConnector.Applications;
using ToolsHelper.Plist;
using System.IO;
using ToolsHelper.SysLog;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.DataAccess.DeepClean.SystemClean.RunningAppDB
{
    public class RunningAppsManage : AbstractDataDB
    {
        private IPhone _iphone;
        private ApplicationManager _appManager;

        private bool _isHighDisplays = false;//是不是高版本的系统
        /// <summary>
        /// Parsed root dictionary of the plist, shared between the read and delete passes.
        /// DeleteBackgroundRunningApss returns at once while this is null, so it does nothing until
        /// a read has parsed the file.
        /// </summary>
        private Dictionary<string, object> _dictionaryData;//配置文件总的结构字典
        private string _filePath = "";

        public RunningAppsManage(IPhone iphone, string FilePath)
        {
            // The path is only stored here. It is checked for emptiness and existence later, when
            // the file is read.
            _filePath = FilePath;
            _iphone = iphone;
            // _appManager is created only when a device is passed in, so it stays null otherwise.
            if (_iphone != null)
            {
                _appManager = new ApplicationManager(_iphone);
            }
        }

        /// <summary>
        /// 获取后台运行的程序
        /// </summary>
        public List<AppInfoModel> ReadBackgroundRunningApps()
        {
            // The result list stays empty when the file is missing, cannot be parsed, is not a
            // dictionary, or has none of the three known keys. A skip seen at the start of a key's
            // branch returns null instead of this list.
            List<AppInfoModel> AppInfoList = new List<AppInfoModel>();
            object objData = ReadAppleSpringboardPlist();
            if (objData != null)
            {
                //将保存配置文件的数据集合转换为字典
                _dictionaryData = objData as Dictionary<string, object>;
                if (_dictionaryData != null && _dictionaryData.Count > 0)
                {
                    // reading becomes false only after the SBRecentDisplays pass has opened the
                    // icon connection. When that happens, the file's other two layouts are not
                    // read. If that connection could not be opened, control falls through to the
                    // other keys.
                    bool reading = true; //解析开关
                    #region IOS4版本解析_保存的是所有程序
                    // Under SBRecentDisplays each entry is a plain value whose ToString is the app
                    // key.
                    if (_dictionaryData.ContainsKey("SBRecentDisplays"))
                    {
                        object RecentDisplaysdata = _dictionaryData["SBRecentDisplays"];
                        if (RecentDisplaysdata != null)
                        {
                            if (IsSkip)
                                return null;

                            List<object> LstDisplaysData = RecentDisplaysdata as List<object>;
                            if (LstDisplaysData != null && LstDisplaysData.Count > 0)
                            {
                                // Progress counts every list entry, including keys the device has
                                // no name for. With 4 entries it reports 25, 50, 75 and 100 even
                                // if only two apps end up in the list.
                                _currCount = 0;
                                _totalCount = LstDisplaysData.Count;
                                // The icon connection must be open before GetAppIconData is
                                // called. It is closed after the loop at the end of each branch.
                                if (_iphone.InitAppIconSpringBoard())
                                {
                                    // Maps app keys to display names. Entries whose key is absent
                                    // from this map are left out of the result but still move the
                                    // progress forward.
                                    Dictionary<string, string> AppKeyName = _iphone.GetAppKeyAndDisplayName();
                                    if (AppKeyName != null && AppKeyName.Count > 0)
                                    {
                                        foreach (var item in LstDisplaysData)
                                        {
                                            if (IsSkip)
                                                break;

                                            string AppKey = item.ToString();
                                            if (!string.IsNullOrEmpty(AppKey) && AppKeyName.ContainsKey(AppKey))
                                            {
                                                //过滤一些需要显示的程序
                                                string AppName = AppKeyName[AppKey] != null ? AppKeyName[AppKey].ToString() : "";
                                                NoticeCallMessageEvent(AppName);

                                                //AppInfomodel
                                                AppInfoModel infomodel = new AppInfoModel();
                                                // AppSize becomes the icon's byte length, so a
                                                // 5120-byte icon gives 5120. It stays 0 when no icon
                                                // comes back.
                                                byte[] IconDatas = GetAppIconData(AppKey);
                                                infomodel.AppKey = AppKey;
                                                infomodel.AppName = AppName;
                                                infomodel.AppIcons = IconDatas;
                                                if (IconDatas != null)
                                                {
                                                    infomodel.AppSize = IconDatas.Length;
                                                }
                                                AppInfoList.Add(infomodel);

                                                // Each listed app adds its size and a count of 1 to
                                                // the running totals.
                                                NoticeDeepCleanSizeAndCountEvent(infomodel.AppSize, 1);
                                            }

                                            _currCount++;
                                            var progressV = ((double)_currCount / (double)_totalCount) * 100;
                                            NoticeProgressEvent(progressV);
                                        }
                                    }
                                    _iphone.CloseAppIconconnect();
                                    reading = false;//ios4 方式读取到了
                                }
                            }
                        }
                    }
                    #endregion

                    // Because of the else-if, SBRecentDisplayItems and
                    // SBRecentAppLayoutsPlistRepresentation are exclusive. The layout key is read
                    // only when SBRecentDisplayItems is absent, and neither is read once the
                    // SBRecentDisplays pass has set reading to false.
                    if (_dictionaryData.ContainsKey("SBRecentDisplayItems") && reading)
                    {
                        object RecentDisplaysdataItem = _dictionaryData["SBRecentDisplayItems"];
                        if (RecentDisplaysdataItem != null)
                        {
                            if (IsSkip)
                                return null;

                            List<object> objLstDisplayItems = RecentDisplaysdataItem as List<object>;
                            if (objLstDisplayItems != null && objLstDisplayItems.Count > 0)
                            {
                                _currCount = 0;
                                _totalCount = objLstDisplayItems.Count;
                                if (_iphone.InitAppIconSpringBoard())
                                {
                                    // Set for both newer layouts, so it marks a list that did not
                                    // come from SBRecentDisplays.
                                    _isHighDisplays = true;
                                    Dictionary<string, string> AppKeyName = _iphone.GetAppKeyAndDisplayName();
                                    if (AppKeyName != null && AppKeyName.Count > 0)
                                    {
                                        foreach (var item in objLstDisplayItems)
                                        {
                                            if (IsSkip)
                                                break;

                                            // Each SBRecentDisplayItems entry is itself a list,
                                            // and its element at index 1 is the app key.
                                            string AppKey = ((item as List<object>)[1]).ToString();
                                            if (!string.IsNullOrEmpty(AppKey) && AppKeyName.ContainsKey(AppKey))
                                            {
                                                string AppName = AppKeyName[AppKey] != null ? AppKeyName[AppKey].ToString() : "";
                                                NoticeCallMessageEvent(AppName);

                                                //AppInfomodel
                                                AppInfoModel infomodel = new AppInfoModel();

                                                byte[] IconDatas = GetAppIconData(AppKey);
                                                infomodel.AppKey = AppKey;
                                                infomodel.AppName = AppName;
                                                infomodel.AppIcons = IconDatas;
                                                if (IconDatas != null)
                                                {
                                                    infomodel.AppSize = IconDatas.Length;
                                                }
                                                AppInfoList.Add(infomodel);

                                                NoticeDeepCleanSizeAndCountEvent(infomodel.AppSize, 1);
                                            }

                                            _currCount++;
                                            var progressV = ((double)_currCount / (double)_totalCount) * 100;
                                            NoticeProgressEvent(progressV);
                                        }
                                    }
                                    _iphone.CloseAppIconconnect();
                                }
                            }
                        }
                    }
                    else if (_dictionaryData.ContainsKey("SBRecentAppLayoutsPlistRepresentation") && reading)
                    {
                        object RecentAppLayoutsPlistRepresentation = _dictionaryData["SBRecentAppLayoutsPlistRepresentation"];
                        if (RecentAppLayoutsPlistRepresentation != null)
                        {
                            if (IsSkip)
                                return null;

                            List<object> LstDisplaysData = RecentAppLayoutsPlistRepresentation as List<object>;
                            if (LstDisplaysData != null && LstDisplaysData.Count > 0)
                            {
                                _currCount = 0;
                                _totalCount = LstDisplaysData.Count;
                                if (_iphone.InitAppIconSpringBoard())
                                {
                                    _isHighDisplays = true;
                                    Dictionary<string, string> AppKeyName = _iphone.GetAppKeyAndDisplayName();
                                    if (AppKeyName != null && AppKeyName.Count > 0)
                                    {
                                        foreach (var item in LstDisplaysData)
                                        {
                                            if (IsSkip)
                                                break;

                                            // Each layout is a dictionary. The app key is reached
                                            // through RolesAndItems[0][1][1], three nested lists
                                            // deep, and each level must cast to List<object> or
                                            // the entry is passed over.
                                            var LayoutDict = item as Dictionary<string, object>;
                                            if (LayoutDict != null && LayoutDict.ContainsKey("RolesAndItems"))
                                            {
                                                var RolesAndItemsdata = LayoutDict["RolesAndItems"] as List<object>;
                                                if (RolesAndItemsdata != null)
                                                {
                                                    var RolesAndItemsdata2 = RolesAndItemsdata[0] as List<object>;
                                                    if (RolesAndItemsdata2 != null)
                                                    {
                                                        var RolesAndItemsdata3 = RolesAndItemsdata2[1] as List<object>;
                                                        if (RolesAndItemsdata3 != null)
                                                        {
                                                            string AppKey = RolesAndItemsdata3[1].ToString();
                                                            if (!string.IsNullOrEmpty(AppKey) && AppKeyName.ContainsKey(AppKey))
                                                            {
                                                                string AppName = AppKeyName[AppKey] != null ? AppKeyName[AppKey].ToString() : "";
                                                                NoticeCallMessageEvent(AppName);

                                                                //AppInfomodel
                                                                AppInfoModel infomodel = new AppInfoModel();
                                                                byte[] IconDatas = GetAppIconData(AppKey);
                                                                infomodel.AppKey = AppKey;
                                                                infomodel.AppName = AppName;
                                                                infomodel.AppIcons = IconDatas;
                                                                if (IconDatas != null)
                                                                {
                                                                    infomodel.AppSize = IconDatas.Length;
                                                                }
                                                                AppInfoList.Add(infomodel);
                                                                NoticeDeepCleanSizeAndCountEvent(infomodel.AppSize, 1);
                                                            }

                                                            // Here progress advances only for layouts whose
                                                            // nested path resolved. Entries without
                                                            // RolesAndItems or with a different shape do not
                                                            // increase _currCount.
                                                            _currCount++;
                                                            var progressV = ((double)_currCount / (double)_totalCount) * 100;
                                                            NoticeProgressEvent(progressV);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    _iphone.CloseAppIconconnect();
                                }

                            }
                        }
                    }
                }
            }
            // The model list is returned in plist order, one entry per matched key. A key that
            // appears twice in the plist gives two entries.
            return AppInfoList;
        }

        /// <summary>
        /// 获取到SB的Plist解析后的数据
        /// </summary>
        private object ReadAppleSpringboardPlist()
        {
            object objReadData = null;
            // Returns null when the path is empty or the file does not exist. A conversion or
            // parse exception is logged and also yields null.
            if (string.IsNullOrEmpty(_filePath))
                return null;

            if (File.Exists(_filePath))
            {
                FileStream fs = new FileStream(_filePath, FileMode.Open, FileAccess.ReadWrite);
                BinaryReader br = new BinaryReader(fs);
                // The whole file is read in one call, sized by the stream length cast to Int32.
                // The reader and the stream are closed before the bytes are used.
                Byte[] SBData = br.ReadBytes((Int32)fs.Length);
                br.Close();
                fs.Close();

                // The bytes go through the device's conversion call before PListReadWrite parses
                // them. Without a device the file is still read, but nothing is parsed and null is
                // returned.
                if (_iphone != null)
                {
                    try
                    {
                        Byte[] decodeXMLData = _iphone.FormatPlistToXMLData(SBData);
                        if (decodeXMLData != null)
                            objReadData = PListReadWrite.readPlist(decodeXMLData);
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                    }
                }
                return objReadData;
            }
            return null;
        }

        /// <summary>
        /// 获取应用程序图标的数据
        /// </summary>
        private byte[] GetAppIconData(string AppKey)
        {
            byte[] iconData = null;
            try
            {
                // If the first call returns null, the icon connection is closed, reopened and
                // asked once more, which gives one retry per app. Exceptions are logged and give
                // null, so a failed icon never stops the listing.
                iconData = _iphone.GetAppIconDatas(AppKey);
                if (iconData == null)
                {
                    _iphone.CloseAppIconconnect();
                    if (_iphone.InitAppIconSpringBoard())
                    {
                        iconData = _iphone.GetAppIconDatas(AppKey);
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                iconData = null;
            }
            return iconData;
        }

        /// <summary>
        /// 删除后台运行的程序
        /// </summary>
        public void DeleteBackgroundRunningApss(List<AppInfoModel> AppInfoList)
        {
            // Needs _dictionaryData from an earlier ReadBackgroundRunningApps. The removals below
            // change that parsed tree, and the file is written once, after the loop.
            if (_dictionaryData == null)
                return;

            if (AppInfoList != null && AppInfoList.Count > 0)
            {
                double progressV = 0;
                _currCount = 0;
                _totalCount = AppInfoList.Count;
                foreach (AppInfoModel infomodel in AppInfoList)
                {
                    // After a skip, each remaining app is reported through CleanFailedEvent with
                    // the skip reason instead of being removed. The plist is still written
                    // afterwards with the removals made before the skip.
                    if (IsSkip)
                    {
                        CleanFailInfo failInfo = new CleanFailInfo();
                        failInfo.FileName = infomodel.AppName;
                        failInfo.FileSize = infomodel.AppSize;
                        failInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                        CleanFailedEvent(failInfo);
                    }
                    else
                    {
                        NoticeCallMessageEvent(infomodel.AppName);
                        _currCount++;

                        // On the last item the previous value is sent again rather than 100, and
                        // the final 100 comes only after the write. For 4 items the sequence is
                        // 25, 50, 75, 75, then 100; for a single item it is 0, then 100.
                        if (_currCount == _totalCount)
                        {
                            NoticeProgressEvent(progressV);
                        }
                        else
                        {
                            progressV = ((double)_currCount / (double)_totalCount) * 100;
                            NoticeProgressEvent(progressV);
                        }

                        // Unchecked apps still count toward progress, but they stay in the plist
                        // and add nothing to the totals.
                        if (infomodel.IsChecked)
                        {
                            object item = null;
                            // Keys are tried in this order, and only the first key present is
                            // edited: SBRecentDisplayItems, then SBRecentDisplays, then the app
                            // layouts. The read pass tries SBRecentDisplays first instead.
                            if (_dictionaryData.ContainsKey("SBRecentDisplayItems"))
                            {
                                object objItemsdata = _dictionaryData["SBRecentDisplayItems"];
                                if (objItemsdata != null)
                                {
                                    var LstItems = objItemsdata as List<object>;
                                    for (int i = 0; i < LstItems.Count; i++)
                                    {
                                        // Looks for the first entry whose element at index 1
                                        // equals the app key. Only that entry is removed.
                                        string AppKey = ((LstItems[i] as List<object>)[1]).ToString();
                                        if (!string.IsNullOrEmpty(AppKey) && infomodel.AppKey.Equals(AppKey))
                                        {
                                            item = LstItems[i];
                                            break;
                                        }
                                    }

                                    if (item != null)
                                    {
                                        LstItems.Remove(item);
                                        // When an item entry is removed, SBRecentDisplayItemRoles
                                        // also loses one element from its end, so both lists
                                        // shrink by one together.
                                        if (_dictionaryData.ContainsKey("SBRecentDisplayItemRoles"))
                                        {
                                            var LstItemRoles = _dictionaryData["SBRecentDisplayItemRoles"] as List<object>;
                                            LstItemRoles.RemoveAt(LstItemRoles.Count - 1);
                                        }
                                    }
                                }
                            }
                            else if (_dictionaryData.ContainsKey("SBRecentDisplays"))
                            {
                                object objDisplaysdata = _dictionaryData["SBRecentDisplays"];
                                if (objDisplaysdata != null)
                                {
                                    var LstDisplays = objDisplaysdata as List<object>;
                                    if (!string.IsNullOrEmpty(infomodel.AppKey))
                                    {
                                        // List.Remove takes out only the first string equal to the
                                        // key. A key that is not in the list leaves it unchanged.
                                        LstDisplays.Remove(infomodel.AppKey);
                                    }
                                }
                            }
                            else if (_dictionaryData.ContainsKey("SBRecentAppLayoutsPlistRepresentation"))
                            {
                                object objAppLayoutsdata = _dictionaryData["SBRecentAppLayoutsPlistRepresentation"];
                                if (objAppLayoutsdata != null)
                                {
                                    var LstAppLayouts = objAppLayoutsdata as List<object>;
                                    if (LstAppLayouts != null && LstAppLayouts.Count > 0)
                                    {
                                        // Layouts are matched through the same
                                        // RolesAndItems[0][1][1] path used when reading. A layout
                                        // whose nested lists do not cast is left in place.
                                        for (int i = 0; i < LstAppLayouts.Count; i++)
                                        {
                                            var LayoutDict = LstAppLayouts[i] as Dictionary<string, object>;
                                            if (LayoutDict != null && LayoutDict.ContainsKey("RolesAndItems"))
                                            {
                                                var RolesAndItemsdata = LayoutDict["RolesAndItems"] as List<object>;
                                                if (RolesAndItemsdata != null)
                                                {
                                                    var RolesAndItemsdata2 = RolesAndItemsdata[0] as List<object>;
                                                    if (RolesAndItemsdata2 != null)
                                                    {
                                                        var RolesAndItemsdata3 = RolesAndItemsdata2[1] as List<object>;
                                                        if (RolesAndItemsdata3 != null)
                                                        {
                                                            string AppKey = RolesAndItemsdata3[1].ToString();
                                                            if (infomodel.AppKey == AppKey)
                                                            {
                                                                LstAppLayouts.RemoveAt(i);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Totals are reported for every checked app, whether or not a matching
                            // entry was found in the plist.
                            NoticeDeepCleanSizeAndCountEvent(infomodel.AppSize, 1);
                        }
                    }
                }
                // All removals are saved in one write, and the final progress of 100 follows it.
                WriteAppleSpringboardPlist();
                NoticeProgressEvent(100);
            }
        }

        /// <summary>
        /// 将修改后的Plist文件重新写入到设备中
        /// </summary>
        private void WriteAppleSpringboardPlist()
        {
            // Nothing is written if the file no longer exists at _filePath, so the edits remain
            // only in memory.
            if (File.Exists(_filePath))
            {
                // Serializes the whole edited dictionary, not just the changed lists. The bytes
                // are then passed through the device conversion before they replace the file.
                byte[] byteBinaryData = PListReadWrite.writeBinary(_dictionaryData);
                if (byteBinaryData != null && byteBinaryData.Length > 0)
                {
                    byte[] byteFormatData = _iphone.FormatPlistFromXMLData(byteBinaryData);
                    if (byteFormatData != null && byteFormatData.Length > 0)
                    {
                        // The old file is deleted only once the new bytes exist, so a failed
                        // serialization or conversion leaves it in place.
                        File.Delete(_filePath);
                        // The file is recreated at the same path and the converted bytes are
                        // written in full before the writer and the stream are closed.
                        FileStream fs = File.Create(_filePath);
                        BinaryWriter bw = new BinaryWriter(fs);
                        bw.Write(byteFormatData);
                        bw.Close();
                        fs.Close();
                    }
                }
            }
        }
    }
}
