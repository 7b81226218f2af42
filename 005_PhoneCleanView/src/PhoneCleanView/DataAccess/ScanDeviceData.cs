/*
 * Runs the selected scan items one after another on a single device. For each ScanItemModel it
 * creates an AbstractDeviceJunk subclass by type name, copies the item settings onto it,
 * subscribes to its events and starts its scan. Progress, message, size and count events from the
 * running item are passed on, with sizes and counts added to the totals of items already finished.
 * When an item completes, ScanItemCompleteEvent hands its results out and LoopScan is called again
 * for the next index, until the last item or a stop raises ScanCompleteEvnet. Begin, Suspend and
 * StopScan act on whichever item is current.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using PhoneCleanView.Utilities;
using ToolsHelper.SysLog;
using PhoneCleanView.DataAccess.QuickClean.PhotoClean;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.VoiceMailDB;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.ContactDB;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.NoteDB;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.CallHistoryDB;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.WebMailDB;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariHistoryDB;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCachesDB;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.BrowsingHistoryDB;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCookieDB;
using PhoneCleanView.DataAccess.DeepClean.SystemClean.RunningAppDB;
using PhoneCleanView.DataAccess.DeepClean.SystemClean.IOSNotificationDB;
using PhoneCleanView.DataAccess.DeepClean.SystemClean.AppReaminFilesDB;
using PhoneCleanView.DataAccess.QuickClean.UserJunk;
using System.Data.SQLite;

namespace PhoneCleanView.DataAccess
{
    /// <summary>
    /// One instance walks its item list once, because _scanIndex only moves forward and is never
    /// reset.
    /// </summary>
    public class ScanDeviceData
    {
        #region 属性
        public delegate void CaptureProgressHandler(double progress);

        public delegate void CaptureMessageHandler(string message);
        public delegate void CaptureFileCountSizeHandler(int fileCount, int suspectCount, long fileSize);
        public delegate void CaptureScanFileTotalCountHandler(int totalCount);

        /// <summary>
        /// Passes both the model and the finished instance, so listeners can read the result lists
        /// and counters the item filled.
        /// </summary>
        public delegate void ScanItemCompleteHandler(ScanItemModel scanItem, AbstractDeviceJunk scanDeviceJunk);

        public delegate void ScanCompleteHandler();

        public event CaptureProgressHandler CaptureProgressEvent;

        public event CaptureMessageHandler CaptureMessageEvent;

        public event CaptureFileCountSizeHandler CaptureFileCountSizeEvent;
        public event CaptureScanFileTotalCountHandler CaptureScanFileTotalCountEvent;

        public event ScanItemCompleteHandler ScanItemCompleteEvent;

        /// <summary>
        /// Raised once the last item finishes, or as soon as the current item completes after
        /// StopScan, or after the last item fails to be created.
        /// </summary>
        public event ScanCompleteHandler ScanCompleteEvnet;

        /// <summary>
        /// The item now scanning; each LoopScan replaces it, and it is kept after completion so
        /// listeners and Begin, Suspend and StopScan still see it.
        /// </summary>
        private AbstractDeviceJunk _currDeviceJunk;

        private List<ScanItemModel> _classNameList;

        private ScanItemModel _scanItemModel;

        private int _scanIndex = 0;

        private IPhoneConnector.IPhone _iphone = null;

        /// <summary>
        /// Set only by StopScan, and only when an item exists; it is checked at the start of
        /// LoopScan and again when an item completes.
        /// </summary>
        private bool _isStop = false;
        #endregion

        #region 构造函数
        /// <summary>
        /// With this constructor the item list stays null, so LoopScan logs and returns without
        /// raising any event.
        /// </summary>
        public ScanDeviceData()
        {
        }


        public ScanDeviceData(List<ScanItemModel> classNameList, IPhoneConnector.IPhone iphone)
        {
            _iphone = iphone;
            _classNameList = classNameList;
        }
        #endregion

        #region 判断选中项
        /// <summary>
        /// Starts the item at _scanIndex. The next item is started from deviceJunk_CompleteEvent,
        /// or directly here when creation fails, so control moves through the list by recursion
        /// rather than by a loop.
        /// </summary>
        public void LoopScan()
        {
            if (_isStop)
            {
                LogMessager.WriteInfo("Scan Device Stop.");
                return;
            }
            if (_classNameList == null || _classNameList.Count == 0)
            {
                LogMessager.WriteInfo("Scan Item List Is Null.");
                return;
            }
            _scanItemModel = _classNameList[_scanIndex];

            string currProgramName = "PhoneClean";
            try
            {
                // The type named by AssemblyPath is looked up in the assembly loaded by the name
                // "PhoneClean". CreateInstance returns null when no such type exists, and that
                // leads to the else branch below.
                _currDeviceJunk = (AbstractDeviceJunk)Assembly.Load(currProgramName).CreateInstance(_scanItemModel.AssemblyPath);
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            if (_currDeviceJunk != null)
            {

                try
                {
                    // Settings are copied before the scan starts because ScanJunkFilesData reads
                    // them.
                    _currDeviceJunk.ClassName = _scanItemModel.ClassName;
                    _currDeviceJunk.isQueryAtta = _scanItemModel.IsQueryAttData;
                    _currDeviceJunk.IsQueryDelete = _scanItemModel.IsQueryDeleteData;

                    _currDeviceJunk.CaptureProgressEvent += new AbstractDeviceJunk.CaptureProgressHandler(deviceJunk_CaptureProgressEvent);
                    _currDeviceJunk.CaptureMessageEvent += new AbstractDeviceJunk.CaptureMessageHandler(deviceJunk_CaptureMessageEvent);
                    _currDeviceJunk.CaptureFileCountSizeEvent += new AbstractDeviceJunk.CaptureFileCountSizeHandler(deviceJunk_CaptureFileCountSizeEvent);
                    _currDeviceJunk.CaptureScanFileTotalCountEvent += new AbstractDeviceJunk.CaptureScanFileTotalCountHandler(deviceJunk_CaptureScanFileTotalCountEvent);
                    _currDeviceJunk.CompleteEvent += deviceJunk_CompleteEvent;

                    // If the item scans and calls NoticeScanComplete on this same thread, the next
                    // LoopScan runs inside this call, so the call stack grows with each item.
                    _currDeviceJunk.ScanJunkFilesData(_iphone);
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Stack Error:" + ex.StackTrace + "，Error Message:" + ex.Message);
                    // A thrown scan is treated as completed, so its handlers are removed and the
                    // chain goes on to the next item.
                    deviceJunk_CompleteEvent();
                }
            }
            else
            {
                LogMessager.WriteInfo("Assembly Load " + currProgramName + " CreateInstance " + _scanItemModel.AssemblyPath + " Failed.");
                // When an item cannot be created, it is skipped: the loop either finishes or goes
                // on to the next index, without raising ScanItemCompleteEvent.
                if (_isStop || _scanIndex == (_classNameList.Count - 1))
                {
                    if (ScanCompleteEvnet != null)
                    {
                        ScanCompleteEvnet();
                    }
                }
                else
                {
                    _scanIndex++;
                    LoopScan();
                }
            }

        }

        /// <summary>
        /// Only writes a log line; no cleaning is started here.
        /// </summary>
        public void LoopClean()
        {
            LogMessager.WriteInfo("-----------------------------Start Clean Option Items-----------------------------");
        }

        /// <summary>
        /// Scan Item Complete Method
        /// </summary>
        private void deviceJunk_CompleteEvent()
        {
            if (_currDeviceJunk != null)
            {
                // Handlers are removed before going on, so a later event from this finished item
                // cannot reach the forwarding methods, which read the new current item.
                _currDeviceJunk.CaptureProgressEvent -= deviceJunk_CaptureProgressEvent;
                _currDeviceJunk.CaptureMessageEvent -= deviceJunk_CaptureMessageEvent;
                _currDeviceJunk.CaptureFileCountSizeEvent -= deviceJunk_CaptureFileCountSizeEvent;
                _currDeviceJunk.CaptureScanFileTotalCountEvent -= deviceJunk_CaptureScanFileTotalCountEvent;

                _currDeviceJunk.CompleteEvent -= deviceJunk_CompleteEvent;

            }
            if (ScanItemCompleteEvent != null)
            {
                ScanItemCompleteEvent(_scanItemModel, _currDeviceJunk);
            }
            Debug.WriteLine("Scan Index:" + _scanIndex);
            #region 计算总大小、总文件数
            // Running totals of finished items. For example, after items of 300 and 200 bytes,
            // totalSize is 500 and is used as the base for the next item's size reports.
            totalSize += _currDeviceJunk.FileSize;
            totalCount += _currDeviceJunk.FileCount;
            #endregion

            if (_isStop)
            {
                if (ScanCompleteEvnet != null)
                {
                    ScanCompleteEvnet();
                }
            }
            else
            {
                if (_scanIndex == (_classNameList.Count - 1))
                {
                    if (ScanCompleteEvnet != null)
                    {
                        ScanCompleteEvnet();
                    }
                }
                else
                {
                    _scanIndex++;
                    LoopScan();
                }
            }


        }

        private void deviceJunk_CaptureProgressEvent(double progressVal)
        {
            if (CaptureProgressEvent != null)
            {
                CaptureProgressEvent(progressVal);
            }
        }
        /// <summary>
        /// Builds a resource key from the class name. For example, "Cookies" becomes
        /// "scan_cookies", and its localized value is returned.
        /// </summary>
        private string MatchingScanItemName(string className)
        {
            string classNamelow = className.ToLower();
            classNamelow = string.Format("scan_{0}", classNamelow);
            string rtValue = LangResManager.GetResourceValue(classNamelow);
            return rtValue;
        }
        /// <summary>
        /// The item's own message text is ignored; the text shown is the localized "scanning"
        /// format filled with the current item's display name.
        /// </summary>
        private void deviceJunk_CaptureMessageEvent(string messageTips)
        {
            if (CaptureMessageEvent != null)
            {
                string scanItem = _scanItemModel.ClassName.ToString();
                string scanItemResource = MatchingScanItemName(scanItem);
                string displayMsg = string.Format(LangResManager.GetResourceValue("IMB_Quick_Clean_Scanning"), scanItemResource);

                CaptureMessageEvent(displayMsg);
            }
        }

        /// <summary>
        /// 当前项扫描文件时
        /// </summary>
        /// <param name="fileCount"></param>
        /// <param name="fileSize"></param>
        private void deviceJunk_CaptureFileCountSizeEvent(int fileCount, int suspectCount, long fileSize)
        {
            // The current item's CleanFileSize is overwritten with each reported size.
            _currDeviceJunk.CleanFileSize = fileSize;
            if (CaptureFileCountSizeEvent != null)
            {
                // Adds the finished items' bytes to the current item's running size. For example,
                // with totalSize 500 and a report of 40, listeners receive 540, while the counts
                // are passed on unchanged.
                CaptureFileCountSizeEvent(fileCount, suspectCount, (totalSize + fileSize));//当前扫描的总文件大小
            }

        }

        /// <summary>
        /// 扫描文件总数
        /// </summary>
        /// <param name="fileTotalCount"></param>
        private void deviceJunk_CaptureScanFileTotalCountEvent(int fileTotalCount)
        {
            if (CaptureScanFileTotalCountEvent != null)
            {
                // Adds the file count of finished items. For example, with totalCount 12 and an
                // item reporting 5, listeners receive 17.
                CaptureScanFileTotalCountEvent(totalCount + fileTotalCount);
            }
        }

        #endregion

        #region member attribute.
        private long totalSize = 0;
        private int totalCount = 0;
        #endregion member attribute.

        #region 任务启动、挂起、停止

        /// <summary>
        /// 继续扫描
        /// </summary>
        public void Begin()
        {
            // Clears the suspend flags and then signals the events, so a worker waiting in
            // CheckSuspendThread wakes up. The nested scanner is resumed only for AppJunk items.
            if (_currDeviceJunk != null)
            {
                _currDeviceJunk.IsSuspend = false;
                if (_scanItemModel.ScanFatherClass == ScanFatherEnum.AppJunk)
                {
                    if (_currDeviceJunk != null)
                    {
                        if (_currDeviceJunk.Abstractscan != null)
                        {
                            _currDeviceJunk.Abstractscan.IsSuspend = false;
                            _currDeviceJunk.Abstractscan.ResetThread();
                        }
                    }
                }
                _currDeviceJunk.ResetThread();
            }
        }


        /// <summary>
        /// 挂起指定任务
        /// </summary>
        public void Suspend()
        {
            // Only sets flags. Workers pause the next time they call CheckSuspendThread, so a scan
            // between checkpoints keeps running until then.
            if (_currDeviceJunk != null)
            {
                if (_scanItemModel.ScanFatherClass == ScanFatherEnum.AppJunk)
                {
                    if (_currDeviceJunk != null)
                    {
                        if (_currDeviceJunk.Abstractscan != null)
                        {
                            _currDeviceJunk.Abstractscan.IsSuspend = true;
                        }
                    }
                }

                _currDeviceJunk.IsSuspend = true;
            }
        }

        /// <summary>
        /// 停止指定任务
        /// </summary>
        public void StopScan()
        {
            // Sets IsSkip on the current item, and on its nested scanner for AppJunk items, and
            // sets _isStop. When that item completes, ScanCompleteEvnet is raised instead of
            // starting the next item. With no current item, nothing is set.
            if (_currDeviceJunk != null)
            {
                if (_scanItemModel.ScanFatherClass == ScanFatherEnum.AppJunk)
                {
                    if (_currDeviceJunk != null)
                    {
                        if (_currDeviceJunk.Abstractscan != null)
                        {
                            _currDeviceJunk.Abstractscan.IsSkip = true;

                        }
                    }
                }
                _currDeviceJunk.IsSkip = true;

                _isStop = true;
            }

        }
        #endregion

    }
}
