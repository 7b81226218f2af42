/*
 * Scans and cleans SMS content from the device's SMS database file, whose path comes from
 * ConfigureTool. ScanJunkFilesData creates the shared SmsDataBase object, or reuses an existing
 * one, and routes its progress, size/count and message events to the base-class notifications. It
 * then stores the result of QuerySMSSafeDeleteContent in SmsSafeDeleteChatList and unhooks those
 * handlers. CleanJunkFilesData hooks handlers for the clean phase, passes that list to
 * DeleteSafeSMSDBContent and records each failure reported through CleanFailedInfoEvent. Cleaning
 * deletes nothing unless a scan has first produced a non-empty list.
 */
using IPhoneConnector;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean
{
    public class SMSDeleteJunk : AbstractDeviceJunk
    {
        #region 变量
       
        private IPhone _iphone = null;
        /// <summary>
        /// True during a scan and false once cleaning starts. CleanEventRegister reads it to decide
        /// which DeepCleanSizeAndCountEvent handler to remove, so it must match the handler that
        /// was actually attached.
        /// </summary>
        private bool _isScanData = true;
        #endregion
        string SMSDBPath = "";
        public SMSDeleteJunk():base()
        {
        }
        public override void ScanJunkFilesData(IPhone iphone)
        {
            _isScanData = true;
            _iphone = iphone;
            // For the ProxyVersion_JP build, devices with major version 13 or above are not
            // scanned and completion is reported at once. For example, ProductVersion "13.2" gives
            // Major 13. ProductVersion must parse as a System.Version, with at least major and
            // minor parts, or the constructor throws.
            if (CustomizedVersionHelper.softwareVersion == EnumVersion.ProxyVersion_JP && new Version(iphone.DeviceBaseInfo.ProductVersion).Major >= 13)
            {
                NoticeScanComplete();
                return;
            } 
            if (!IsSkip)
            {
                ConfigureTool configureTool = ConfigureTool.CreateInstence();
                SMSDBPath = configureTool.GetSMSDBPath();
                if (!string.IsNullOrEmpty(SMSDBPath) && File.Exists(SMSDBPath))
                {
                    string portableDeviceId = _iphone.DeviceBaseInfo.DeviceUuid;
                    // An existing SmsDataBase is kept rather than rebuilt, so a later scan
                    // attaches its handlers to the same object. A new one is built from the device
                    // UUID and the local database path.
                    if (SmsDataBase == null)
                    {
                        SmsDataBase = SMSHelperClass.CreateSMSDBClass(_iphone, portableDeviceId, SMSDBPath);
                    }
                    if (SmsDataBase != null)
                    {
                        // Publishes the database object on the ConfigureTool instance in addition
                        // to making it the current scan object.
                        configureTool.SmsDataBaseObject = SmsDataBase;
                        CurrScanObj = SmsDataBase;
                        SmsDataBase.ProgressEvent += new AbstractDataDB.ProgressHandler(SmsDataBase_ProgressEvent);
                        SmsDataBase.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(SmsDataBase_DeepCleanSizeAndCountEvent);
                        SmsDataBase.IsQueryAtta = isQueryAtta;
                        SmsDataBase.IsQuerydelete = IsQueryDelete;
                        SmsDataBase.CallMessageEvent += new AbstractDataDB.CallMessageHandler(SmsDataBase_SMSMessageEvent);
                        NoticeTipMessage("Start Scanning...");
                        // IsSkip is tested again right before the query. If a skip was requested
                        // during setup, the query is avoided but CleanEventRegister below still
                        // removes the handlers.
                        if (!IsSkip)
                        {
                            try
                            {
                                SmsSafeDeleteChatList = SmsDataBase.QuerySMSSafeDeleteContent();
                            }
                            catch (Exception ex)
                            {
                                // A failed query leaves the list null, which makes the guard in
                                // CleanJunkFilesData skip deletion entirely.
                                SmsSafeDeleteChatList = null;

                                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                            }
                        }
                        // Unhooking after the scan stops later clean-phase events from being added
                        // into the scan totals a second time.
                        CleanEventRegister();
                    }
                }
            }
            NoticeScanComplete();
        }

        /// <summary>
        /// Accumulates running totals across events. For example, events (100, 1) then (50, 2) give
        /// FileSize 150 and FileCount 3, and FileTotalCount follows FileCount.
        /// </summary>
        private void SmsDataBase_DeepCleanSizeAndCountEvent(long size, int count)
        {
            this.FileSize += size;
            this.FileCount += count;
            this.FileTotalCount = FileCount;
            NoticeFileTotalCount();
            NoticeFileCountAndSize(this.FileCount, 0, this.FileSize);
        }

        private void SmsDataBase_ProgressEvent(double ProgressVal)
        {
            NoticeProgressMessage(ProgressVal);
        }
        private void SmsDataBase_SMSMessageEvent(string tipsMessage)
        {
            NoticeTipMessage(tipsMessage);
        }

        #region 清理缓存数据
        /// <summary>
        /// During cleaning, forwards each event's own count and size rather than running totals.
        /// </summary>
        private void CleanSmsDataBase_DeepCleanSizeAndCountEvent(long size, int count)
        {
            NoticeFileCountAndSize(count, 0, size);
        }

        /// <summary>
        /// Each removal uses a delegate for the same method on this instance, which equals the
        /// earlier subscription, so that subscription is removed.
        /// </summary>
        private void CleanEventRegister()
        {
            SmsDataBase.ProgressEvent -= new AbstractDataDB.ProgressHandler(SmsDataBase_ProgressEvent);
            SmsDataBase.CallMessageEvent -= new AbstractDataDB.CallMessageHandler(SmsDataBase_SMSMessageEvent);
            if(_isScanData)
            {
                SmsDataBase.DeepCleanSizeAndCountEvent -= new AbstractDataDB.DeepCleanSizeAndCountHandler(SmsDataBase_DeepCleanSizeAndCountEvent);
            }
            else
            {
                SmsDataBase.DeepCleanSizeAndCountEvent -= new AbstractDataDB.DeepCleanSizeAndCountHandler(CleanSmsDataBase_DeepCleanSizeAndCountEvent);
            }
        }
        #endregion

        public override void CleanJunkFilesData()
        {
            if (CleanFailedList == null)
            {
                CleanFailedList = new List<CleanFailInfo>();
            }
            // CleanFailedList is created first so the failure handler always has a list to add to,
            // even when the guard below skips deletion.
            if (SmsDataBase != null && SmsSafeDeleteChatList != null && SmsSafeDeleteChatList.Count > 0)
            {
                _isScanData = false;
                SmsDataBase.ProgressEvent += new AbstractDataDB.ProgressHandler(SmsDataBase_ProgressEvent);
                SmsDataBase.DeepCleanSizeAndCountEvent += new AbstractDataDB.DeepCleanSizeAndCountHandler(CleanSmsDataBase_DeepCleanSizeAndCountEvent);
                SmsDataBase.CallMessageEvent += new AbstractDataDB.CallMessageHandler(SmsDataBase_SMSMessageEvent);
                SmsDataBase.CleanFailedInfoEvent += new AbstractDataDB.CleanFailedInfoHandler(Webmail_CleanFailedInfoEvent);
                try
                {
                    // IsCleanDeleteData is the value last set by ChangeFilesCheckStatus.
                    SmsDataBase.DeleteSafeSMSDBContent(SmsSafeDeleteChatList, IsCleanDeleteData);
                }
                catch(Exception ex)
                {
                    // Exceptions are logged and swallowed, so handlers are still removed and
                    // NoticeCleanComplete still fires.
                    ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                }
                CleanEventRegister();
            }
            NoticeCleanComplete();
        }

        private void Webmail_CleanFailedInfoEvent(CleanFailInfo cleanFailInfo)
        {
            CleanFailCount++;
            CleanFailedList.Add(cleanFailInfo);
        }

        #region Check List
        /// <summary>
        /// 修改Check状态
        /// </summary>
        /// <param name="isChecked"></param>
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // A null (indeterminate) state counts as checked; only an explicit false unchecks. The
            // result drives both IsCleanDeleteData and every ScanFileList item.
            bool checkStatus = (isChecked == null || isChecked == true) ? true : false;
            IsCleanDeleteData = checkStatus;
            if (ScanFileList != null)
            {
                foreach (ScanFileInfo appScanFile in ScanFileList)
                {
                    appScanFile.IsCheck = checkStatus;
                }
            }
        }
        #endregion
    }
}
