/*
 * Reads push-notification store files, which are binary plists at local paths, turns each into an
 * AppPushStoreModel holding its messages, app title and icon, and later queues checked files for
 * deletion in a config plist. ReadAppPushStore first loads an app-key-to-display-name map from the
 * connected phone. It then builds one model per path and parses each file through ReadBPList and
 * NSArchiverFormatHelper. GetPushStoreArchiverContent fills in the messages and looks up icons
 * through that map. ReadAppPushStore and DeletePushStoreFile share the CurrCount/TotalCount
 * progress counters and raise the same three events for progress percent, size/count and app
 * title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ImobiePodLib;
using System.IO;
using PhoneCleanUI.Utilities;
using ToolsHelper.SysLog;
using ToolsHelper.Plist;
using System.Threading;
using ToolsHelper;
using PhoneCleanUI.Model;
using ImobiePodLib.Parsers;

namespace PhoneCleanUI.DataAccess.DeepClean.PushStore
{
    public class PushStoreManage
    {
        private ImobiePodLib.IPod _ipod = null;
        /// <summary>
        /// Set only when the device's file system provider is non-null; every phone call in this
        /// class (icons, plist conversion) goes through this field.
        /// </summary>
        private IPhoneConnector.IPhone _iphone;
        private List<string> _pushStoreList;
        /// <summary>
        /// Reset at the start of each read or delete pass, so the two passes must not run at the
        /// same time on one instance.
        /// </summary>
        private int CurrCount;
        private int TotalCount;
        /// <summary>
        /// Checked before each file in both loops of ReadAppPushStore, and not checked by
        /// DeletePushStoreFile; if it is set during parsing, records not yet reached are still
        /// returned, without messages.
        /// </summary>
        private bool _isSkip = false;
        /// <summary>
        /// 跳过监听
        /// </summary>
        public bool IsSkip
        {
            get { return _isSkip; }
            set { _isSkip = value; }
        }
        public delegate void ProgressHandler(double ProgressVal);
        public event ProgressHandler ProgressEvent;
        public delegate void PushStoreCountSizeHandler(long fileSize, int fileCount);
        public event PushStoreCountSizeHandler PushStoreCountSizeEvent;
        public delegate void PushStoreMessageHandler(string messageTips);
        public event PushStoreMessageHandler PushStoreMessageEvent;

        /// <summary>
        /// Maps app key to display name; it stays empty unless GetDeviceInstallAppInfo succeeds,
        /// and while it is empty every icon lookup is skipped.
        /// </summary>
        private Dictionary<string, string> _appDictionary = new Dictionary<string, string>();
        public PushStoreManage(ImobiePodLib.IPod ipod, List<string> PushStoreList)
        {
            this._ipod = ipod;
            this._pushStoreList = PushStoreList;
            if (_ipod!=null)
	        {
                var provider = _ipod.FileSystem.GetProvider();
                // This is an explicit cast, so a non-null provider of another type throws
                // InvalidCastException out of the constructor.
                _iphone = provider != null ? (IPhoneConnector.IPhone)provider : null;
	        }
        }

        /// <summary>
        /// 获得app与键值之间的对应关系
        /// 调用时机：在扫描推送记录的方法调用之前
        /// </summary>
        private void GetDeviceInstallAppInfo()
        {
            if (_iphone!=null)
            {
                try
                {
                    // The map is read only if the springboard connection opens, and the connection
                    // is closed right after; on an exception the map keeps its previous (empty)
                    // content.
                    if (_iphone.InitAppIconSpringBoard())
                    {
                        _appDictionary = _iphone.GetAppKeyAndDisplayName();
                        _iphone.CloseAppIconconnect();
                    }
                }
                catch (Exception ex)
                {

                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
            }
        }

        /// <summary>
        /// 解压出推送记录的内容
        /// </summary>
        public List<AppPushStoreModel> ReadAppPushStore()
        {
            GetDeviceInstallAppInfo();
            List<AppPushStoreModel> pushRecordList = new List<AppPushStoreModel>();
            // A null or empty path list yields an empty result list.
            if (_pushStoreList!=null&&_pushStoreList.Count>0)
            {
                //
                //填充基本的数据
                //
                foreach (var item in _pushStoreList)
                {
                    if (IsSkip)
                        break;
                    AppPushStoreModel model = new AppPushStoreModel();
                    // FileInfo.Length throws for a missing file, and nothing here catches it, so
                    // every path must exist.
                    FileInfo pushStoreFile = new FileInfo(item);
                    // FileKey is the bare file name without its directory.
                    model.FileKey = pushStoreFile.Name;
                    model.FileSize = pushStoreFile.Length;
                    model.FilePath = item;
                    pushRecordList.Add(model);                  
                }

                if (pushRecordList != null && pushRecordList.Count > 0)
                {
                    // Failed items are collected and removed after the loop, because removing from
                    // pushRecordList while enumerating it would throw.
                    List<AppPushStoreModel> emptyAppPushStoreList = new List<AppPushStoreModel>();
                    CurrCount = 0;
                    TotalCount = pushRecordList.Count;
                    foreach (var item in pushRecordList)
                    {
                        if (IsSkip)
                            break;
                        //读取Bplist文件
                        var obj = ReadBPList(item.FilePath);
                        // A file that cannot be read gives null here; it is neither reported nor
                        // removed, so it stays in the result with no messages.
                        if (obj!=null)
                        {
                            //格式化数据
                            NSArchiverFormatHelper nsHelper = new NSArchiverFormatHelper(obj);
                            object resultobj = null;
                            try
                            {
                                resultobj= nsHelper.FormatNSArchiverData();
                            }
                            catch (Exception ex)
                            {
                                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                            }
                            //获取数据
                            if (resultobj!=null)
                            {
                                //
                                //格式转化
                                //
                                GetPushStoreArchiverContent(item, resultobj);
                                //默认填充项：文件推送记录条数=每个推送文件推出来的推送记录的条数
                                item.PushMsgCount = item.PushMessageList!=null? item.PushMessageList.Count:0;

                                // Each parsed file is reported with count 1, so the listener adds
                                // up the totals itself.
                                if (PushStoreCountSizeEvent != null)
                                    PushStoreCountSizeEvent(item.FileSize, 1);
                 
                            }
                            else
                            {
                                //
                                //格式转化失败的数据
                                //
                                emptyAppPushStoreList.Add(item);
                            }
                            if (PushStoreMessageEvent!=null)
                            {
                                // AppTitle is the title of the last message that had one, and it
                                // can be null if none did.
                                this.PushStoreMessageEvent(item.AppTitle);
                            }
                           
                        }
                        //
                        //进度条
                        //
                        CurrCount++;
                        // Example: with 3 files, the second one gives 2/3*100 ≈ 66.67; unreadable
                        // files still advance the progress.
                        double progress = ((double)CurrCount / (double)TotalCount) * 100;

                        if (ProgressEvent != null)
                            this.ProgressEvent(progress);
                        // This adds a 100 ms pause per file, so 50 files take at least 5 extra
                        // seconds.
                        Thread.Sleep(100);
                    }

                    //
                    //从原来的数据中删除格式转化失败的数据
                    //
                    if (emptyAppPushStoreList!=null&&emptyAppPushStoreList.Count>0)
                    {
                        foreach (var item in emptyAppPushStoreList)
                        {
                            pushRecordList.Remove(item);
                        }
                    }

               }
            }
            return pushRecordList;
        }

        /// <summary>
        /// 解压推送记录的内容
        /// </summary>
        /// <param name="item"></param>
        /// <param name="resultobj"></param>
        private void GetPushStoreArchiverContent(AppPushStoreModel item, object resultobj)
        {
            // A result that is not a List<object> leaves the item with no messages and
            // PushMsgCount 0, yet it is still kept and reported.
            var listobj = resultobj as List<object>;
            if (listobj != null && listobj.Count > 0)
            {
                foreach (var obj in listobj)
                {
                    //解析到的推送Model
                    PushMessageModel pushMsgModel = new PushMessageModel();
                    // An element that is not a Dictionary<string, object> is skipped, since this
                    // method is called outside any try block.
                    var dict = obj as Dictionary<string, object>;
                    if (dict == null)
                        continue;
                    //推送的消息
                    if (dict.ContainsKey("AppNotificationMessage"))
                        pushMsgModel.PushMessage = dict["AppNotificationMessage"] != null ? dict["AppNotificationMessage"].ToString() : "";
                   
                    //推送的时间
                    if (dict.ContainsKey("AppNotificationCreationDate"))
                    {
                        pushMsgModel.CreateTime = dict["AppNotificationCreationDate"] != null ? Convert.ToDouble(dict["AppNotificationCreationDate"]) : 0;
                        if (pushMsgModel.CreateTime > 0)
                        {
                            // The uint cast drops the fraction, so 700000000.75 becomes 700000000
                            // seconds before conversion.
                            DateTime dt = Helpers.GetDateTimeFromTimeStamp2001((uint)pushMsgModel.CreateTime);
                            pushMsgModel.CreateTimeStr = dt.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                    }
                    if (dict.ContainsKey("AppNotificationTitle"))
                    {
                        // Each titled message overwrites item.AppTitle and can also replace the
                        // icon, so the last titled message decides both.
                        item.AppTitle = dict["AppNotificationTitle"] != null ? dict["AppNotificationTitle"].ToString() : "";
                        //计算应用图标
                        if (!string.IsNullOrEmpty(item.AppTitle) && _appDictionary.Count > 0)
                        {
                            // _iphone needs no null check here, since a non-empty map can only
                            // come from GetDeviceInstallAppInfo with _iphone set; a connection is
                            // opened and closed for each titled message.
                            if (_iphone.InitAppIconSpringBoard())
                            {
                                if (_appDictionary.ContainsValue(item.AppTitle))
                                {
                                    // The lookup is by display name, so when two apps share a
                                    // name, the first one in dictionary order supplies the key.
                                    var key = _appDictionary.First(a => a.Value == item.AppTitle);
                                    if (!string.IsNullOrEmpty(key.Key))
                                    {
                                        item.AppIcons = GetAppIconData(key.Key);   
                                    }
                                    
                                }  
                                _iphone.CloseAppIconconnect(); 
                            }             
                        }
                    }
                    
                    //将解析到的Model放到PushRecordModel中的推送记录集中
                    item.PushMessageList.Add(pushMsgModel);
                }
            }
        }

        #region read bpplist data
        /// <summary>
        /// 读取BP-list
        /// </summary>
        /// <param name="plistPath"></param>
        /// <returns></returns>
        private object ReadBPList(string plistPath)
        {
            object obj = null;
            if (string.IsNullOrEmpty(plistPath))
            {
                return null;
            }
            //
            //如果plist文件存在则先读取plist为原始二进制数据
            //
            if (File.Exists(plistPath))
            {
                try
                {

                    // The file is opened ReadWrite, so a read-only or locked file throws; that is
                    // caught below and gives null.
                    FileStream fileStream = new FileStream(plistPath, FileMode.Open, FileAccess.ReadWrite);
                    BinaryReader reader = new BinaryReader(fileStream);
                    // The whole file is read into memory in one call, with its length cast to int.
                    byte[] pingfengOrginalData = reader.ReadBytes((int)fileStream.Length);
                    reader.Close();
                    fileStream.Close();

                    if (_ipod != null && pingfengOrginalData != null)
                    {
                        // The device connector turns the binary plist into XML bytes, and only
                        // those bytes are parsed into the object tree.
                        byte[] b = _iphone.FormatPlistToXMLData(pingfengOrginalData);
                        if (b != null)
                        {
                            obj = ToolsHelper.Plist.PListReadWrite.readPlist(b);
                        }
                    }
                }
                catch (Exception ex)
                {

                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
                // obj is null after any failure, whether conversion returned null or an exception
                // was logged.
                return obj;
            }
            return null;

        }
        #endregion

        /// <summary>
        /// 根据AppKey获取app图标data
        /// </summary>
        /// <param name="AppKey"></param>
        /// <returns></returns>
        private byte[] GetAppIconData(string AppKey)
        {
            byte[] iconData = null;
            try
            {
               
                // A null result triggers one reconnect and one retry; any exception yields null,
                // so the caller only ever gets bytes or null.
                iconData = _iphone.GetAppIconDatas(AppKey);
                if (iconData==null)
                {
                    // This closes and reopens the springboard connection that the caller opened;
                    // the caller still closes it afterwards.
                    _iphone.CloseAppIconconnect();
                    if (_iphone.InitAppIconSpringBoard())
                    {
                        iconData = _iphone.GetAppIconDatas(AppKey);
                    }
                }
            }
            catch (Exception ex)
            {
                iconData = null;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            } 
            return iconData;
        }


        /// <summary>
        /// 删除推送记录文件
        /// </summary>
        /// <param name="AppPushStoreList"></param>
        public void DeletePushStoreFile(List<AppPushStoreModel> AppPushStoreList)
        {
            // No file is deleted here; for each checked item whose file still exists, a delete
            // entry is written through CreateConfigFileModel, and unchecked items only advance
            // progress.
            if (AppPushStoreList != null && AppPushStoreList.Count > 0)
            {
                CurrCount = 0;
                TotalCount = AppPushStoreList.Count;
                foreach (var item in AppPushStoreList)
                {
                    if (item.IsChecked)
                    {
                        if (File.Exists(item.FilePath))
                        {
                            if (PushStoreCountSizeEvent != null)
                                PushStoreCountSizeEvent(item.FileSize, 1);
                            CreateConfigFileModel(item);
                        }
                        
                        // This fires for every checked item, even when its file no longer exists
                        // and nothing was queued.
                        if (PushStoreMessageEvent != null)
                        {
                            this.PushStoreMessageEvent(item.AppTitle);
                        }
                    }
                    CurrCount++;
                    double progress = ((double)CurrCount / (double)TotalCount) * 100;

                    if (ProgressEvent != null)
                        this.ProgressEvent(progress);
                    Thread.Sleep(100);

                }
            }
        }

        /// <summary>
        /// 创建configfilemodel
        /// </summary>
        /// <param name="AppPushStoreItem"></param>
        private void CreateConfigFileModel(AppPushStoreModel AppPushStoreItem)
        {
            var configureTool = ConfigureTool.CreateInstence();
            ConfigFileModel configFileModel = new ConfigFileModel();

            // Each entry carries the Delete execute type, the bare file name, the fixed HomeDomain
            // domain and the ".pushstore" real name.
            configFileModel.ExecuteType = Convert.ToInt32(ExecuteType.Delete);
           
            // When FilePath is empty, FileName keeps the model's default; DeletePushStoreFile
            // calls this only after File.Exists, so a path is present there.
            if (!string.IsNullOrEmpty(AppPushStoreItem.FilePath))
            {
                string appDataBase = Path.GetFileName(AppPushStoreItem.FilePath);
                configFileModel.FileName = appDataBase;
            }
            configFileModel.DomainName = "HomeDomain";
            configFileModel.RealFullName = ".pushstore";
            configureTool.AddContentToConfigPlist(configFileModel);
        }
    }
}
