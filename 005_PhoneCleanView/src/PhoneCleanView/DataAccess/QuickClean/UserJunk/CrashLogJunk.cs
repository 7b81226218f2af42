/*
 * Finds and removes crash log files on a connected device through a separate crash log connection
 * handle. ScanJunkFilesData opens the handle and lists the top-level entries. ScanDirectoryInfo
 * walks directories recursively, and every regular file goes through ScanFileAddUpToList, which
 * builds ScanFileList and raises count and size notifications. CleanJunkFilesData must run after a
 * scan because it reuses the stored device; it opens its own handle, deletes only the ScanFileList
 * entries whose IsCheck is set, and closes the handle at the end. ChangeFilesCheckStatus sets
 * IsCheck on every scanned entry, which decides what a later clean removes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPhoneConnector;
using System.Threading;
using ToolsHelper.SysLog;
using PhoneCleanView.Utilities;
using PhoneCleanView.Model;

namespace PhoneCleanView.DataAccess.QuickClean.UserJunk
{
    /// <summary>
    /// Logfile(日志文件)分析
    /// </summary>
    public class CrashLogJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Device stored by the scan; CleanJunkFilesData has no parameter and depends on this value
        /// being set first.
        /// </summary>
        private IPhone _iphone;
        public override void ScanJunkFilesData(IPhone iphone)
        {
            _iphone = iphone;
            if (_iphone != null)
            {
                CheckSuspendThread();
                // This handle is passed to every listing, info, delete and close call below; a
                // zero handle means no connection, and the method then only reports completion.
                IntPtr ptrAfcCrashLog = _iphone.OpenUsbCrashLogConnect();
                if (ptrAfcCrashLog != IntPtr.Zero)
                {
                    // The list is created only when absent, so entries from an earlier scan on the
                    // same object stay in it and new ones are appended.
                    if (this.ScanFileList == null)
                    {
                        this.ScanFileList = new List<ScanFileInfo>();
                    }
                    List<string> list = _iphone.ReadDeviceCrashLog(ptrAfcCrashLog);
                    if (list != null && list.Count > 0)
                    {
                        // Counters are reset only when the device returns at least one entry;
                        // TotalCount is the number of top-level entries, not the number of files
                        // found under them.
                        this.CurrCount = 0;
                        this.SuspectCount = 0;
                        this.TotalCount = list.Count;
                        foreach (string s in list)
                        {
                            CheckSuspendThread();
                            // Breaking out of the loop still lets the handle be closed and the
                            // completion notice be raised below.
                            if (IsSkip) break;
                            IPhoneFileInfo info = _iphone.GetCrashLogFileInfo(ptrAfcCrashLog, s);
                            if (info != null)
                            {
                                if (info.Type == FileType.FILE_REGULAR)
                                {
                                    ScanFileAddUpToList(info);
                                }
                                if (info.Type == FileType.FILE_DIRECTORY)
                                {
                                    ScanDirectoryInfo(ptrAfcCrashLog, info.Path);
                                }
                                // Progress advances once per top-level entry, after any recursion
                                // into it has finished; entries whose info comes back null do not
                                // advance it.
                                this.CurrCount++;
                                // The double cast keeps the division from being integer: with 3 of
                                // 12 entries done it gives 25, where int division would give 0.
                                this.ProgressVal = (double)CurrCount / TotalCount * 100;
                                NoticeProgressMessage(ProgressVal);
                                Thread.Sleep(100);
                            }
                        }
                    }
                    if (this._iphone != null)
                    {
                        this._iphone.CloseUsbCrashLogConnect(ptrAfcCrashLog);
                    }

                }
            }
            NoticeScanComplete();
        }
    
        /// <summary>
        /// 递归扫描指定文件下的文件
        /// </summary>
        /// <param name="scanPath"></param>
        private void ScanDirectoryInfo(IntPtr afcconn, string scanPath)
        {
            // Depth-first walk over the same handle: regular files are recorded, subdirectories
            // are recursed into, and other entry types are ignored. IsSkip returns from each
            // level, so the whole recursion unwinds.
            List<string> childFileInfo = _iphone.ReadChildDirectory(afcconn, scanPath);
            if (childFileInfo != null && childFileInfo.Count > 0)
            {
                foreach (string item in childFileInfo)
                {
                    if (IsSkip) return;
                    IPhoneFileInfo value = _iphone.GetCrashLogFileInfo(afcconn, item);
                    if (value != null)
                    {
                        if (value.Type == FileType.FILE_REGULAR)
                        {
                            ScanFileAddUpToList(value);
                        }
                        if (value.Type == FileType.FILE_DIRECTORY)
                        {
                            ScanDirectoryInfo(afcconn, value.Path);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 扫描文件显示界面
        /// </summary>
        /// <param name="item"></param>
        private void ScanFileAddUpToList(IPhoneFileInfo iphoneFileInfo)
        {
            if (iphoneFileInfo != null)
            {
                string name = string.IsNullOrEmpty(iphoneFileInfo.Name) ? "" : iphoneFileInfo.Name;
                //扫描路径中是否包含security.log文件，包含的话跳过
                if (!string.IsNullOrEmpty(name) && name.Contains("security.log"))
                {
                    return;
                }
                // Files of size zero are neither listed nor counted, so they are never offered for
                // deletion.
                if (iphoneFileInfo.Size > 0)
                {
                    NoticeTipMessage(iphoneFileInfo.Name);
                    this.FileCount += 1;
                    this.FileSize += iphoneFileInfo.Size;
                    ScanFileInfo item = new ScanFileInfo();
                    item.FileName = iphoneFileInfo.Name;
                    item.FilePath = iphoneFileInfo.Path;
                    item.FileSize = iphoneFileInfo.Size;
                    this.ScanFileList.Add(item);
                    // FileTotalCount mirrors FileCount, and the notification passes running totals
                    // rather than per-file amounts.
                    this.FileTotalCount = this.FileCount;
                    NoticeFileTotalCount();
                    NoticeFileCountAndSize(FileCount, SuspectCount, FileSize);
                }
            }
        }


        #region 清理Logfile(日志文件)

        /// <summary>
        /// 清理文件-2015-2-4
        /// </summary>
        public override void CleanJunkFilesData()
        {
            IntPtr ptrAfcCrashLog = IntPtr.Zero;
            try
            {
                // If no scan has stored a device, _iphone is null and this call throws; the catch
                // logs it, and the zero handle makes the method skip straight to the completion
                // notice.
                ptrAfcCrashLog = _iphone.OpenUsbCrashLogConnect();
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("Stack:{0},Message:{1}", ex.StackTrace, ex.Message));
                ptrAfcCrashLog = IntPtr.Zero;
            }
            if (this.CleanFailedList == null)
            {
                this.CleanFailedList = new List<CleanFailInfo>();
            }
            if (ptrAfcCrashLog != IntPtr.Zero)
            {
                if (this.ScanFileList != null && this.ScanFileList.Count > 0)
                {
                    List<ScanFileInfo> filterCleanList = this.ScanFileList.FindAll(s => s.IsCheck == true);
                    if (filterCleanList != null && filterCleanList.Count > 0)
                    {
                        this.CurrCount = 0;
                        this.TotalCount = filterCleanList.Count;
                        foreach (ScanFileInfo item in filterCleanList)
                        {
                            // Once skipping starts, every remaining checked item is still visited
                            // and recorded as a skipped failure, so the failure list covers all
                            // checked files that were not deleted.
                            if (IsSkip)
                            {
                                this.CleanFailCount++;
                                CleanFailInfo cleanFailInfo = new CleanFailInfo();
                                cleanFailInfo.FileName = item.FileName;
                                cleanFailInfo.FileSize = item.FileSize;
                                cleanFailInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                                this.CleanFailedList.Add(cleanFailInfo);
                            }
                            else
                            {
                                try
                                {
                                    NoticeTipMessage(item.FileName);
                                    _iphone.DeleteCrashLogFile(ptrAfcCrashLog, item.FilePath);
                                    // Progress and counts advance only after a delete returns
                                    // without throwing; a throwing delete lands in the catch with
                                    // the unknown reason and does not move progress.
                                    this.CurrCount++;
                                    this.ProgressVal = (double)CurrCount / TotalCount * 100;
                                    NoticeProgressMessage(ProgressVal);
                                    int suspectCount = 0;
                                    if (item.IsSuspect)
                                    {
                                        suspectCount = 1;
                                    }
                                    // Unlike the scan, this reports one file and its own size per
                                    // delete, with the suspect count set to 1 only for items
                                    // marked suspect.
                                    NoticeFileCountAndSize(1, suspectCount, item.FileSize);
                                    Thread.Sleep(100);
                                }
                                catch (Exception)
                                {
                                    this.CleanFailCount++;
                                    CleanFailInfo cleanFailInfo = new CleanFailInfo();
                                    cleanFailInfo.FileName = item.FileName;
                                    cleanFailInfo.FileSize = item.FileSize;
                                    cleanFailInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");
                                    this.CleanFailedList.Add(cleanFailInfo);
                                }
                            }
                        }
                    }
                }
                this._iphone.CloseUsbCrashLogConnect(ptrAfcCrashLog);
            }
            NoticeCleanComplete();
        }
        #endregion

        /// <summary>
        /// 对象上所有文件的复选状态发生改变
        /// </summary>
        /// <param name="isChecked"></param>
        public override void ChangeFilesCheckStatus(bool? isChecked) 
        {
            // A null argument is treated as checking every entry.
            bool checkStatus = true;
            if (isChecked != null)
            {
                checkStatus = isChecked.Value;
            }
            if (ScanFileList != null)
            {
                foreach (ScanFileInfo item in ScanFileList)
                {
                    item.IsCheck = checkStatus;
                }
            }
        }
    }
}
