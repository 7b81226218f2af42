/*
 * Holds the shared state and plumbing for one scan-and-clean item: subclasses implement scanning,
 * cleaning and check-state changes, and store what they find in the list properties declared here.
 * While a subclass works it reports through the Notice* helpers, which raise events that
 * ScanDeviceData subscribes to for the duration of one item. NoticeScanComplete must come last,
 * because its CompleteEvent is what lets the caller move on to the next item. Pausing uses the
 * IsSuspend flag and one AutoResetEvent: worker code calls CheckSuspendThread at its checkpoints,
 * and ResetThread releases it. Stopping sets IsSkip flags, which SetScanSkip forwards to the
 * nested app scanner and to the deep-clean manager named by CurrScanObj.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using PhoneCleanView.Utilities;
using PhoneCleanView.DataAccess.AppScanManage;
using PhoneCleanView.Model;
using ToolsHelper.SysLog;
using PhoneCleanView.DataAccess.QuickClean.UserJunk;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.CallHistoryDB;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.NoteDB;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.VoiceMailDB;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.ContactDB;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB;
using PhoneCleanView.DataAccess.DeepClean.SystemClean.RunningAppDB;
using PhoneCleanView.DataAccess.DeepClean.SystemClean.IOSNotificationDB;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCookieDB;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.BrowsingHistoryDB;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCachesDB;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariHistoryDB;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.WebMailDB;
using PhoneCleanView.DataAccess.DeepClean.SystemClean.AppReaminFilesDB;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean;
using PhoneCleanView.DataAccess.QuickClean.PhotoClean;

namespace PhoneCleanView.DataAccess
{
    /// <summary>
    /// Base for every scan item that ScanDeviceData creates by type name; a subclass must have a
    /// public parameterless constructor and derive from this class for that creation and cast to
    /// work.
    /// </summary>
    public abstract class AbstractDeviceJunk
    {
        #region 属性定义

        //当前文件是否是疑似垃圾
        public bool IsSuspect = false;

        private DailyScanType _categoryName;

        private List<AppInfo> _scanAppResult;
        /// <summary>
        /// ScanDeviceData.LoopScan overwrites IsQueryDelete and isQueryAtta from the ScanItemModel
        /// before calling ScanJunkFilesData, so these defaults apply only when an instance is used
        /// outside that loop.
        /// </summary>
        public bool IsQueryDelete = true;
        public bool isQueryAtta = true;
        public bool IsCleanDeleteData = true;

        #region 数据列表
        /// <summary>
        /// These result lists start out null and stay null until set through their properties. Only
        /// ScanFileList, CleanFailedList, PhotoCleanDatas and SmsChatList are created empty by this
        /// class.
        /// </summary>
        private List<RadioHistoryModel> _radioHistoryList;
        private List<SMSChatModel> _smsSafeDeleteChatList; //clean delete sms data

        private List<SMSAttachment> _smsAttachmentList;
        private List<SuspendStateModel> _suspendStateList;
        private CookieModel _cookiePageModel;
        private List<HistoryDataModel> _historyDataList;
        private List<CacheGroupsModel> _cacheGroupsList;
        private List<AppPushStoreModel> _appPushStoreList;
        private List<AppInfoModel> _runningAppList;
        private List<CallContactModel> _callContactList; //all contacts call datas
        private List<CallContactModel> _safeDeleteCallContactList; //clean delete contacts data
        private List<NoteModel> _safeDelteNoteList;
        private List<NoteModel> _noteList;
        private List<NoteAttachment> _noteAttachmentList;
        private List<VoiceMailModel> _voiceMailList;
        private List<ContactModel> _contactList;
        private List<MailModel> _mailModelList;
        private List<AppRemainModel> _appRemainList;

        #endregion

        #endregion

        #region 公开信息
        #region 属性封装

        /// <summary>
        /// CheckBox是否选中
        /// </summary>
        private bool? _isChecked = true;

        /// <summary>
        /// respective the someone item's status name
        /// </summary>
        public DailyScanType CategoryName
        {
            get { return _categoryName; }
            set { _categoryName = value; }
        }

        private string _className = "";
        /// <summary>
        /// SetScanSkip forwards IsSkip to this nested scanner, and ScanDeviceData also suspends and
        /// resumes it for items whose ScanFatherClass is AppJunk.
        /// </summary>
        public AbstractAppScan Abstractscan { get; set; }

        public bool? IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        public string ClassName
        {
            get { return _className; }
            set { _className = value; }
        }

        public List<AppInfo> ScanAppResult
        {
            get { return _scanAppResult; }
            set { _scanAppResult = value; }
        }

        public List<RadioHistoryModel> RadioHistoryList
        {
            get { return _radioHistoryList; }
            set { _radioHistoryList = value; }
        }


        public List<ScanFileInfo> ScanFileList
        {
            get { return _scanFileList; }
            set { _scanFileList = value; }
        }

        #region  scan fail file path info to clean
        private List<ScanFileInfo> _scanFileList = new List<ScanFileInfo>();
        #endregion

        private List<CleanFailInfo> _cleanFailedList = new List<CleanFailInfo>();
        /// <summary>
        /// The setter accepts any list, including null, and replaces the empty list created by the
        /// field initializer.
        /// </summary>
        public List<CleanFailInfo> CleanFailedList
        {
            get { return _cleanFailedList; }
            set { _cleanFailedList = value; }
        }

        public List<PhotoCleanData> PhotoCleanDatas
        {
            get { return _photocleanDatas; }
            set { _photocleanDatas = value; }
        }
        private List<PhotoCleanData> _photocleanDatas = new List<PhotoCleanData>();

        public List<SMSChatModel> SmsChatList
        {
            get { return _smsChatList; }
            set { _smsChatList = value; }
        }
        private List<SMSChatModel> _smsChatList = new List<SMSChatModel>();

        public List<SMSChatModel> SmsSafeDeleteChatList
        {
            get { return _smsSafeDeleteChatList; }
            set { _smsSafeDeleteChatList = value; }
        }

        #region 短信附件信息
        public List<SMSAttachment> SmsAttachmentList
        {
            get { return _smsAttachmentList; }
            set { _smsAttachmentList = value; }
        }
        #endregion

        public List<SuspendStateModel> SuspendStateList
        {
            get { return _suspendStateList; }
            set { _suspendStateList = value; }
        }

        public CookieModel CookiePageModel
        {
            get { return _cookiePageModel; }
            set { _cookiePageModel = value; }
        }

        public List<HistoryDataModel> HistoryDataList
        {
            get { return _historyDataList; }
            set { _historyDataList = value; }
        }

        public List<CacheGroupsModel> CacheGroupsList
        {
            get { return _cacheGroupsList; }
            set { _cacheGroupsList = value; }
        }

        public List<AppPushStoreModel> AppPushStoreList
        {
            get { return _appPushStoreList; }
            set { _appPushStoreList = value; }
        }

        public List<AppInfoModel> RunningAppList
        {
            get { return _runningAppList; }
            set { _runningAppList = value; }
        }

        public List<CallContactModel> CallContactList
        {
            get { return _callContactList; }
            set { _callContactList = value; }
        }

        public List<CallContactModel> SafeDeleteCallContactList
        {
            get { return _safeDeleteCallContactList; }
            set { _safeDeleteCallContactList = value; }
        }

        public List<NoteModel> SafeDeleteNoteList
        {
            get { return _safeDelteNoteList; }
            set { _safeDelteNoteList = value; }
        }

        public List<NoteModel> NoteList
        {
            get { return _noteList; }
            set { _noteList = value; }
        }

        #region 备忘录附件信息

        public List<NoteAttachment> NoteAttachmentList
        {
            get { return _noteAttachmentList; }
            set { _noteAttachmentList = value; }
        }
        #endregion

        public List<VoiceMailModel> VoiceMailList
        {
            get { return _voiceMailList; }
            set { _voiceMailList = value; }
        }

        public List<ContactModel> ContactList
        {
            get { return _contactList; }
            set { _contactList = value; }
        }


        public List<MailModel> MailModelList
        {
            get { return _mailModelList; }
            set { _mailModelList = value; }
        }

        public List<AppRemainModel> AppRemainList
        {
            get { return _appRemainList; }
            set { _appRemainList = value; }
        }
        #endregion
        #endregion

        #region 通知
        /// <summary>
        /// These delegate types belong to this class; ScanDeviceData wraps its handler methods in
        /// them when it subscribes.
        /// </summary>
        public delegate void CaptureProgressHandler(double ProgressVal);
        public delegate void CaptureMessageHandler(string Message);
        public delegate void CaptureFileCountSizeHandler(int fileCount, int suspectCount, long fileSize);
        public delegate void CaptureScanFileTotalCountHandler(int fileTotalCount);

        public delegate void CompleteHandler();
        public delegate void CleanCompleteHandler();

        public event CaptureProgressHandler CaptureProgressEvent;
        public event CaptureMessageHandler CaptureMessageEvent;
        public event CaptureFileCountSizeHandler CaptureFileCountSizeEvent;
        public event CaptureScanFileTotalCountHandler CaptureScanFileTotalCountEvent;
        public event CompleteHandler CompleteEvent;
        public event CleanCompleteHandler CleanCompleteEvent;
        /// <summary>
        /// 进度通知
        /// </summary>
        /// <param name="progressVal">当前进度</param>
        public void NoticeProgressMessage(double progressVal)
        {
            // The events are raised on the caller's thread, and the null check skips the call when
            // nobody has subscribed.
            if (CaptureProgressEvent != null)
            {
                CaptureProgressEvent(progressVal);
            }
        }

        /// <summary>
        /// 消息通知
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
        /// 文件数量和大小通知
        /// </summary>
        /// <param name="fileCount"></param>
        /// <param name="fileSize"></param>
        public void NoticeFileCountAndSize(int fileCount, int suspectCount, long fileSize)
        {
            if (CaptureFileCountSizeEvent != null)
            {
                CaptureFileCountSizeEvent(fileCount, suspectCount, fileSize);
            }
        }

        /// <summary>
        /// 文件总数通知
        /// </summary>
        public void NoticeFileTotalCount()
        {
            // This reports the FileTotalCount field as it stands, so a subclass sets that field
            // before calling; ScanDeviceData adds the totals of items already finished before
            // passing the value on.
            if (CaptureScanFileTotalCountEvent != null)
            {
                CaptureScanFileTotalCountEvent(this.FileTotalCount);
            }
        }


        /// <summary>
        ///扫描完成通知
        /// </summary>
        public void NoticeScanComplete()
        {
            // Progress is forced to 100 before completion is announced. For example, if
            // ProgressVal is 87.5 it becomes 100 and one extra progress event is raised; at 100 or
            // above no progress event is sent. CompleteEvent fires last because its handler in
            // ScanDeviceData may start the next item.
            if (ProgressVal < 100)
            {
                ProgressVal = 100;
                NoticeProgressMessage(100);

            }
            if (CompleteEvent != null)
            {
                CompleteEvent();
            }

        }

        /// <summary>
        /// 清理完成通知
        /// </summary>
        public void NoticeCleanComplete()
        {
            if (CleanCompleteEvent != null)
            {
                CleanCompleteEvent();
            }
        }

        /// <summary>
        /// These counters are plain public fields with no locking. ScanDeviceData reads FileSize
        /// and FileCount when the item completes, to build its running totals.
        /// </summary>
        public int TotalCount = 0;
        public int CurrCount = 0;
        public int SuspectCount = 0;
        public int CleanFailCount = 0;
        public int FileTotalCount = 0;

        public int FileCount = 0;
        public int AttachmentCount = 0;
        public int SafeDeleteCount = 0;


        public long FileSize = 0;
        public long AttachmentFileSize = 0;
        public long SafeDeleteFileSize = 0;
        /// <summary>
        /// ScanDeviceData overwrites CleanFileSize with the size carried by each
        /// NoticeFileCountAndSize call, so it holds the last size reported.
        /// </summary>
        public long CleanFileSize = 0;

        #endregion

        /// <summary>
        /// A percentage; only NoticeScanComplete changes it in this class, raising it to 100 when
        /// it is lower.
        /// </summary>
        public double ProgressVal = 0;

        /// <summary>
        /// Set by SetScanSkip and by ScanDeviceData.StopScan. Subclasses are expected to poll it,
        /// since nothing here interrupts running work.
        /// </summary>
        public bool IsSkip = false;

        /// <summary>
        /// While this is true, CheckSuspendThread blocks on autoReset. ScanDeviceData.Suspend sets
        /// it and Begin clears it.
        /// </summary>
        public bool IsSuspend = false;

        /// <summary>
        /// Created unsignaled. Each Set releases one waiting thread and the event then resets on
        /// its own. A Set with no thread waiting leaves the event signaled, so the next WaitOne
        /// returns at once.
        /// </summary>
        public AutoResetEvent autoReset = new AutoResetEvent(false);

        #region ScanDevice/App

        /// <summary>
        /// the object will be used by scan process when user stops scanning and  clean operation procedure.
        /// </summary>
        public Object CurrScanObj;

        /// <summary>
        /// Deep-clean managers that subclasses may assign; SetDeepSkip flags the one whose type
        /// matches CurrScanObj.
        /// </summary>
        public IOSNotificationManage PushStoreManage { get; set; }
        public CallHistoryManage CallHistory { get; set; }
        public NoteManage Note { get; set; }
        public VoiceMailManage VoiceMail { get; set; }
        public ContactManage Contact { get; set; }
        public SMSDBAbstract SmsDataBase { get; set; }
        public RunningAppsManage RunningApps { get; set; }
        public SafariCookieManage Safaricookie { get; set; }
        public SuspendStateManage SuspendState { get; set; }
        public WebAppCacheManage WebAppCache { get; set; }
        public WebHistoryManage Webhistory { get; set; }
        public WebEmailHistory Webmail { get; set; }
        public AppRemainManage RemainManage { get; set; }

        #region clean option
        /// <summary>
        /// ScanDeviceData moves on to the next item only when CompleteEvent fires or this method
        /// throws, so an implementation must end by calling NoticeScanComplete.
        /// </summary>
        public abstract void ScanJunkFilesData(IPhoneConnector.IPhone iphone);
        public abstract void CleanJunkFilesData();
        #endregion

        public abstract void ChangeFilesCheckStatus(bool? isChecked);

        /// <summary>
        /// user trans to scan item stopped
        /// </summary>
        public void SetScanSkip()
        {
            // The stop request goes three ways: this item's own flag, the nested app scanner, and
            // the deep-clean manager that is running now.
            this.IsSkip = true;

            if (Abstractscan != null)
            {
                Abstractscan.IsSkip = true;
            }
            SetDeepSkip();
        }

        private void SetDeepSkip()
        {
            // The first matching type wins, and IsSkip is set on the matching property rather than
            // on CurrScanObj itself. When CurrScanObj is null, or the matching property is null,
            // no manager is flagged. SMSDBAbstract is tested with "is", so any derived SMS
            // database type matches it.
            if (CurrScanObj != null)
            {
                if (CurrScanObj is IOSNotificationManage)
                {
                    if (PushStoreManage != null)
                        PushStoreManage.IsSkip = true;
                }
                else if (CurrScanObj is CallHistoryManage)
                {
                    if (CallHistory != null)
                        CallHistory.IsSkip = true;
                }
                else if (CurrScanObj is SMSDBAbstract)
                {
                    if (SmsDataBase != null)
                        SmsDataBase.IsSkip = true;
                }
                else if (CurrScanObj is RunningAppsManage)
                {
                    if (RunningApps != null)
                        RunningApps.IsSkip = true;
                }
                else if (CurrScanObj is SafariCookieManage)
                {
                    if (Safaricookie != null)
                        Safaricookie.IsSkip = true;
                }
                else if (CurrScanObj is SuspendStateManage)
                {
                    if (SuspendState != null)
                        SuspendState.IsSkip = true;
                }
                else if (CurrScanObj is WebAppCacheManage)
                {
                    if (WebAppCache != null)
                        WebAppCache.IsSkip = true;
                }
                else if (CurrScanObj is WebHistoryManage)
                {
                    if (Webhistory != null)
                        Webhistory.IsSkip = true;
                }
                else if (CurrScanObj is WebEmailHistory)
                {
                    if (Webmail != null)
                        Webmail.IsSkip = true;
                }
                else if (CurrScanObj is NoteManage)
                {
                    if (Note != null)
                        Note.IsSkip = true;
                }
                else if (CurrScanObj is VoiceMailManage)
                {
                    if (VoiceMail != null)
                        VoiceMail.IsSkip = true;
                }
                else if (CurrScanObj is ContactManage)
                {
                    if (Contact != null)
                        Contact.IsSkip = true;
                }
            }
        }

        /// <summary>
        /// Copy the restore file back over the given backup path
        /// </summary>
        /// <param name="restorePath"></param>
        public void CopyBackFileToUpdateFolder(string restorePath)
        {
            // The given path is the destination, and the source is found by replacing every
            // case-sensitive "Backup" in it with "Restore". For example, D:\Backup\a.db is
            // restored from D:\Restore\a.db. If that source file does not exist, nothing is
            // changed and an info line is logged.
            string filePath = "";
            if (!string.IsNullOrEmpty(restorePath))
            {
                filePath = restorePath.Replace("Backup", "Restore");
                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    try
                    {
                        // File.Copy without the overwrite flag throws when the destination exists,
                        // so the old file is deleted first. If the copy then fails, the
                        // destination is left deleted.
                        if (File.Exists(restorePath))
                        {
                            File.Delete(restorePath);
                        }
                        File.Copy(filePath, restorePath);
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and swallowed, so callers get no sign of whether the
                        // copy succeeded.
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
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

        #region thread pause and continue

        /// <summary>
        /// 继续扫描/清理指定的任务
        /// </summary>
        public void ResetThread()
        {
            // This releases a worker blocked in CheckSuspendThread. It does not clear IsSuspend,
            // so callers clear that flag first, as ScanDeviceData.Begin does.
            if (autoReset != null)
            {
                autoReset.Set();
            }
        }

        /// <summary>
        /// 判断当前任务，状态为：挂起的话，触发等待事件
        /// </summary>
        public void CheckSuspendThread()
        {
            // Worker code calls this at its own checkpoints. It blocks until ResetThread signals
            // the event, and IsSuspend is not checked again after waking.
            if (this.IsSuspend && autoReset!=null)
            {
                autoReset.WaitOne();
            }
        }
        #endregion
    }
}
