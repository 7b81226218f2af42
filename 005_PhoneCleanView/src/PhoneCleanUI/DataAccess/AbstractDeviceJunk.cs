/*
 * Abstract base for one category of device junk. It holds the scan counters, the lists of scan
 * results and one manager object per deep-clean category, all as public members that subclasses
 * and callers set and read directly. A subclass implements ScanJunkFilesData and
 * CleanJunkFilesData and reports through the Notice methods, each of which raises its event only
 * when a handler is attached. SetScanSkip stops the work by raising IsSkip on this object, on
 * Abstractscan and on the manager that matches CurrScanObj. CopyBackFileToUpdateFolder overwrites
 * a file with its counterpart found under the "Restore" form of its path.
 */
using System.Collections.Generic;
using PhoneCleanUI.DataAccess.QuickClean;
using PhoneCleanUI.DataAccess.ScanJunkFile;
using PhoneCleanUI.Model;
using CalrivioPodLib;
using PhoneCleanUI.DataAccess.DeepClean.PushStore;
using PhoneCleanUI.DataAccess.DeepClean.AppRemainFiles;
using PhoneCleanUI.DataAccess.DeepClean.RunningApps;
using PhoneCleanUI.DataAccess.DeepClean.SafariCookie;
using System.IO;
using PhoneCleanUI.DataAccess.DeepClean.SurplusFiles;
using PhoneCleanUI.DataAccess.DeepClean.SafariWebEmail;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.DataAccess
{
    /// <summary>
    /// 设备垃圾数据模型抽象类
    /// </summary>
    public abstract class AbstractDeviceJunk
    {
        #region 变量
        //--扫描及状态
        public int TotalCount;
        /// <summary>
        /// TotalCount and CurrCount are the denominator and numerator that subclasses use for
        /// ProgressVal. StorageJunk resets them at the start of each counted pass and computes
        /// CurrCount / TotalCount * 100.
        /// </summary>
        public int CurrCount;
        /// <summary>
        /// Passed as the second argument of NoticeFileCountAndSize. StorageJunk always sends 0 for
        /// it, so any other value comes from another subclass.
        /// </summary>
        public int SuspectCount;
        /// <summary>
        /// Raised through NoticeFileTotalCount, which reads this field rather than taking a
        /// parameter, so the field must be updated before that call.
        /// </summary>
        public int FileTotalCount;//物理文件个数
        /// <summary>
        /// FileCount and FileSize are running totals that nothing in this class resets. A second
        /// scan on the same instance keeps adding to the old values.
        /// </summary>
        public int FileCount;
        public long FileSize;
        /// <summary>
        /// A percentage from 0 to 100 when set by StorageJunk, for example 3 of 4 items gives 75.
        /// </summary>
        public double ProgressVal;
        /// <summary>
        /// Checked by the scan and clean loops between items. Only SetScanSkip sets it here, and
        /// nothing in this class clears it, so an instance stays stopped once it is skipped.
        /// </summary>
        public bool IsSkip; //状态

        /// <summary>
        /// abstractscan
        /// </summary>
        private AbstractScan abstractscan;

        /// <summary>
        /// Abstractscan 系统垃圾扫描
        /// </summary>
        public AbstractScan Abstractscan
        {
            // Only SetScanSkip uses this here, and it skips the object when it is null.
            get { return abstractscan; }
            set { abstractscan = value; }
        }

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string _className = "";
        /// <summary>
        /// _className
        /// </summary>
        public string ClassName
        {
            get { return _className; }
            set { _className = value; }
        }

        /// <summary>
        /// This and the other result lists start out null. A subclass must create a list before
        /// adding to it, as StorageJunk does for ScanFileList before it scans.
        /// </summary>
        private List<AppInfo> _scanAppResult;
        /// <summary>
        /// _scanAppResult
        /// </summary>
        public List<AppInfo> ScanAppResult
        {
            get { return _scanAppResult; }
            set { _scanAppResult = value; }
        }

        private List<RadioHistoryModel> _radioHistoryList;
        /// <summary>
        /// _radioHistoryList
        /// </summary>
        public List<RadioHistoryModel> RadioHistoryList
        {
            get { return _radioHistoryList; }
            set { _radioHistoryList = value; }
        }

        /// <summary>
        /// Filled by StorageJunk during the scan. The entries whose IsCheck is true are the ones
        /// its CleanJunkFilesData deletes.
        /// </summary>
        private List<ScanFileInfo> _scanFileList;
        /// <summary>
        /// _scanFileList
        /// </summary>
        public List<ScanFileInfo> ScanFileList
        {
            get { return _scanFileList; }
            set { _scanFileList = value; }
        }

        private List<PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB.SMSChatModel> _smsChatModel;
        /// <summary>
        /// _smsChatModel
        /// </summary>
        public List<PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB.SMSChatModel> SmsChatModel
        {
            get { return _smsChatModel; }
            set { _smsChatModel = value; }
        }

        private List<SuspendStateModel> _suspendStateList;
        /// <summary>
        /// _suspendStateList
        /// </summary>
        public List<SuspendStateModel> SuspendStateList
        {
            get { return _suspendStateList; }
            set { _suspendStateList = value; }
        }

        /// <summary>
        /// A single model rather than a list, unlike the other results.
        /// </summary>
        private CookieModel _cookiePageModel;
        /// <summary>
        /// _cookiePageModel
        /// </summary>
        public CookieModel CookiePageModel
        {
            get { return _cookiePageModel; }
            set { _cookiePageModel = value; }
        }

        private List<HistoryDataModel> _historyDataList;
        /// <summary>
        /// _historyDataList
        /// </summary>
        public List<HistoryDataModel> HistoryDataList
        {
            get { return _historyDataList; }
            set { _historyDataList = value; }
        }

        private List<CacheGroupsModel> _cacheGroupsList;
        /// <summary>
        /// _cacheGroupsList
        /// </summary>
        public List<CacheGroupsModel> CacheGroupsList
        {
            get { return _cacheGroupsList; }
            set { _cacheGroupsList = value; }
        }

        private List<AppPushStoreModel> _appPushStoreList;
        /// <summary>
        /// _appPushStoreList
        /// </summary>
        public List<AppPushStoreModel> AppPushStoreList
        {
            get { return _appPushStoreList; }
            set { _appPushStoreList = value; }
        }

        private List<AppInfoModel> _runningAppList;
        /// <summary>
        /// _runningAppList
        /// </summary>
        public List<AppInfoModel> RunningAppList
        {
            get { return _runningAppList; }
            set { _runningAppList = value; }
        }

        private List<CallContactModel> _callContactList;
        /// <summary>
        /// _callContactList
        /// </summary>
        public List<CallContactModel> CallContactList
        {
            get { return _callContactList; }
            set { _callContactList = value; }
        }

        private List<MailModel> _mailModelList;
        /// <summary>
        /// _mailModelList
        /// </summary>
        public List<MailModel> MailModelList
        {
            get { return _mailModelList; }
            set { _mailModelList = value; }
        }

        private List<AppRemainModel> _appRemainList;
        /// <summary>
        /// _appRemainList
        /// </summary>
        public List<AppRemainModel> AppRemainList
        {
            get { return _appRemainList; }
            set { _appRemainList = value; }
        }

        private List<SurplusFileModel> _surplusFileList;
        /// <summary>
        /// _surplusFileList
        /// </summary>
        public List<SurplusFileModel> SurplusFileList
        {
            get { return _surplusFileList; }
            set { _surplusFileList = value; }
        }

        /// <summary>
        /// 当前扫描的垃圾类别
        /// </summary>
        public object CurrScanObj;

        /// <summary>
        /// pushStoreManage
        /// </summary>
        private PushStoreManage _pushStoreManage;
        /// <summary>
        /// PushStoreManage
        /// </summary>
        public PushStoreManage PushStoreManage
        {
            // This is one of the eight manager properties that SetDeepSkip can reach. It sets
            // IsSkip on this property, not on CurrScanObj itself, so the two must refer to the
            // same instance for the running scan to stop.
            get { return _pushStoreManage; }
            set { _pushStoreManage = value; }
        }

        private CallHistoryManage _callHistory;
        /// <summary>
        /// CallHistory
        /// </summary>
        public CallHistoryManage CallHistory
        {
            // Reached by SetDeepSkip when CurrScanObj is a CallHistoryManage.
            get { return _callHistory; }
            set { _callHistory = value; }
        }

        private SMSDBAbstract _smsDataBase;
        /// <summary>
        /// SmsDataBase
        /// </summary>
        public SMSDBAbstract SmsDataBase
        {
            // Reached by SetDeepSkip when CurrScanObj is an SMSDBAbstract or a type derived from
            // it, because the `is` test matches subclasses.
            get { return _smsDataBase; }
            set { _smsDataBase = value; }
        }

        private RunningAppsManage _runningApps;
        /// <summary>
        /// RunningApps
        /// </summary>
        public RunningAppsManage RunningApps
        {
            get { return _runningApps; }
            set { _runningApps = value; }
        }

        private SafaricookieManage _safaricookie;
        /// <summary>
        /// Safaricookie
        /// </summary>
        public SafaricookieManage Safaricookie
        {
            get { return _safaricookie; }
            set { _safaricookie = value; }
        }

        private SuspendStateManage _suspendState;
        /// <summary>
        /// SuspendState
        /// </summary>
        public SuspendStateManage SuspendState
        {
            get { return _suspendState; }
            set { _suspendState = value; }
        }

        private WebAppCacheManage _webAppCache;
        /// <summary>
        /// WebAppCache
        /// </summary>
        public WebAppCacheManage WebAppCache
        {
            get { return _webAppCache; }
            set { _webAppCache = value; }
        }

        private WebHistoryManage _webhistory;
        /// <summary>
        /// Webhistory
        /// </summary>
        public WebHistoryManage Webhistory
        {
            get { return _webhistory; }
            set { _webhistory = value; }
        }

        private WebEmailHistory _webmail;
        /// <summary>
        /// Webmail
        /// </summary>
        public WebEmailHistory Webmail
        {
            // Webmail, RemainManage and SurplusFile are not among the types SetDeepSkip tests, so
            // SetScanSkip never sets their IsSkip.
            get { return _webmail; }
            set { _webmail = value; }
        }

        private AppRemainManage _remainManage;
        /// <summary>
        /// RemainManage
        /// </summary>
        public AppRemainManage RemainManage
        {
            get { return _remainManage; }
            set { _remainManage = value; }
        }

        private SurplusFileManage _surplusFile;
        /// <summary>
        /// SurplusFile
        /// </summary>
        public SurplusFileManage SurplusFile
        {
            get { return _surplusFile; }
            set { _surplusFile = value; }
        }
        #endregion 

        #region 抽象方法

        /// <summary>
        /// 扫描垃圾文件数据
        /// </summary>
        public abstract void ScanJunkFilesData(ImobiePodLib.IPod ipod);

        /// <summary>
        /// 清理垃圾文件数据
        /// </summary>
        public abstract void CleanJunkFilesData();
        #endregion

        #region 线程通信
        
        /// <summary>
        /// delegate
        /// </summary>
        /// <param name="ProgressVal"></param>
        public delegate void CaptureProgressHandler(double ProgressVal);
        /// <summary>
        /// CaptureProgressEvent
        /// </summary>
        public event CaptureProgressHandler CaptureProgressEvent;
        /// <summary>
        /// delegate
        /// </summary>
        /// <param name="Message"></param>
        public delegate void CaptureMessageHandler(string Message);
        /// <summary>
        /// CaptureMessageEvent
        /// </summary>
        public event CaptureMessageHandler CaptureMessageEvent;
        /// <summary>
        /// delegate
        /// </summary>
        /// <param name="fileCount"></param>
        /// <param name="suspectCount"></param>
        /// <param name="fileSize"></param>
        public delegate void CaptureFileCountSizeHandler(int fileCount, int suspectCount, long fileSize);
        /// <summary>
        /// CaptureFileCountSizeEvent
        /// </summary>
        public event CaptureFileCountSizeHandler CaptureFileCountSizeEvent;
        /// <summary>
        /// delegate
        /// </summary>
        /// <param name="fileTotalCount"></param>
        public delegate void CaptureScanFileTotalCountHandler(int fileTotalCount);
        /// <summary>
        /// CaptureScanFileTotalCountEvent
        /// </summary>
        public event CaptureScanFileTotalCountHandler CaptureScanFileTotalCountEvent;
        /// <summary>
        /// delegate
        /// </summary>
        public delegate void CompleteHandler();
        /// <summary>
        /// CompleteEvent
        /// </summary>
        public event CompleteHandler CompleteEvent;
        /// <summary>
        /// delegate
        /// </summary>
        public delegate void CleanCompleteHandler();
        /// <summary>
        /// CleanCompleteEvent
        /// </summary>
        public event CleanCompleteHandler CleanCompleteEvent;


        /// <summary>
        /// NoticeProgressMessage
        /// </summary>
        /// <param name="progressVal"></param>
        public void NoticeProgressMessage(double progressVal)
        {
            // The event field is null when no handler is subscribed. Invoking it without this
            // check would throw NullReferenceException, so the notice is simply dropped instead.
            if (CaptureProgressEvent != null)
            {
                CaptureProgressEvent(progressVal);
            }
        }
        /// <summary>
        /// NoticeTipMessage
        /// </summary>
        /// <param name="message"></param>
        public void NoticeTipMessage(string message)
        {
            if (CaptureMessageEvent != null)
            {
                CaptureMessageEvent(message);
            }
        }
        /// <summary>
        /// NoticeFileCountAndSize
        /// </summary>
        /// <param name="fileCount"></param>
        /// <param name="suspectCount"></param>
        /// <param name="fileSize"></param>
        public void NoticeFileCountAndSize(int fileCount, int suspectCount, long fileSize)
        {
            if (CaptureFileCountSizeEvent != null)
            {
                CaptureFileCountSizeEvent(fileCount, suspectCount, fileSize);
            }
        }
        /// <summary>
        /// NoticeFileTotalCount
        /// </summary>
        public void NoticeFileTotalCount()
        {
            if (CaptureScanFileTotalCountEvent != null)
            {
                // Sends the current FileTotalCount, so callers increment the field first, as
                // StorageJunk does for each file it finds.
                CaptureScanFileTotalCountEvent(FileTotalCount);
            }
        }
        /// <summary>
        /// NoticeScanComplete
        /// </summary>
        public void NoticeScanComplete()
        {
            if (CompleteEvent != null)
            {
                CompleteEvent();
            }
        }
        /// <summary>
        /// NoticeCleanComplete
        /// </summary>
        public void NoticeCleanComplete()
        {
            if (CleanCompleteEvent != null)
            {
                CleanCompleteEvent();
            }
        }

        /// <summary>
        /// SetScanSkip
        /// </summary>
        public void SetScanSkip()
        {
            // The local flag is raised first so this object's own loops stop even when
            // Abstractscan and CurrScanObj are null.
            this.IsSkip = true;
            if (Abstractscan != null)
            {
                Abstractscan.IsSkip = true;
            }
            // Stops the deep-clean manager currently running in addition to the quick-scan
            // objects.
            SetDeepSkip();
        }

        /// <summary>
        /// SetDeepSkip
        /// </summary>
        private void SetDeepSkip()
        {
            // The chain tests the runtime type of CurrScanObj, and the first match wins. If
            // CurrScanObj is null or of any other type, nothing is set.
            if (CurrScanObj != null)
            {
                // The flag goes on the PushStoreManage property and not on CurrScanObj. If the
                // property is null the call does nothing, even though CurrScanObj matched.
                if (CurrScanObj is PushStoreManage)
                {
                    if (PushStoreManage != null)
                    {
                        PushStoreManage.IsSkip = true;
                    }
                }
                else if (CurrScanObj is CallHistoryManage)
                {
                    if (CallHistory != null)
                    {
                        CallHistory.IsSkip = true;
                    }
                }
                else if (CurrScanObj is SMSDBAbstract)
                {
                    if (SmsDataBase != null)
                    {
                        SmsDataBase.IsSkip = true;
                    }
                }
                else if (CurrScanObj is RunningAppsManage)
                {
                    if (RunningApps != null)
                    {
                        RunningApps.IsSkip = true;
                    }
                }
                else if (CurrScanObj is SafaricookieManage)
                {
                    if (Safaricookie != null)
                    {
                        Safaricookie.IsSkip = true;
                    }
                }
                else if (CurrScanObj is SuspendStateManage)
                {
                    if (SuspendState != null)
                    {
                        SuspendState.IsSkip = true;
                    }
                }
                else if (CurrScanObj is WebAppCacheManage)
                {
                    if (WebAppCache != null)
                    {
                        WebAppCache.IsSkip = true;
                    }
                }
                else if (CurrScanObj is WebHistoryManage)
                {
                    if (Webhistory != null)
                    {
                        Webhistory.IsSkip = true;
                    }
                }
            }

        }

        /// <summary>
        /// 将需要清理的文件拷贝回Update文件夹中
        /// 清理Cookie数据的方法，清理后需要拷回的文件
        /// </summary>
        public void CopyBackFileToUpdateFolder(string restorePath)
        {
            //更新文件路径
            string updatePath = "";

            // A null or empty path is only logged. Nothing is copied and no exception is raised.
            if (!string.IsNullOrEmpty(restorePath))
            {
                //获取更新文件路径
                updatePath = restorePath.Replace("Backup", "Restore");

                // The Replace swaps every case-sensitive "Backup" for "Restore". For example,
                // "C:\x\Backup\Cookies.db" becomes "C:\x\Restore\Cookies.db", and that file must
                // exist or only an info line is logged.
                if (!string.IsNullOrEmpty(updatePath) && File.Exists(updatePath))
                {
                    try
                    {
                        if (File.Exists(restorePath))
                        {
                            // File.Copy without the overwrite argument throws if the destination
                            // exists, so the old file is deleted first.
                            File.Delete(restorePath);
                        }
                        File.Copy(updatePath, restorePath); //拷贝Cookie文件						
                    }
                    catch (System.Exception ex)
                    {
                        // Any IO failure during delete or copy is logged and swallowed, so the
                        // caller gets no sign that the copy-back failed.
                        LogMessager.Write((string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message)),
                                LogMessager.LogMessageType.Error);
                    }
                }
                else
                {
                    LogMessager.WriteInfo("PhoneClean Backup Cookie File Path Not Exist!");
                }

            }
            else
            {
                LogMessager.WriteInfo("Cookie File Path Not Exist!");
            }
        }
	#endregion

        #region 构造函数
        /// <summary>
        /// Protected, so instances come only from subclasses such as StorageJunk.
        /// </summary>
        protected AbstractDeviceJunk() { }
        #endregion
    }
}
