/*
 * Finds and removes files under the device's /Downloads folder by enumerating directory handles.
 * ScanDirectoryInfo reads the top level, records its regular files except names containing
 * .sqlitedb, and hands its subdirectories to ScanChildDirectoryInfo. ScanChildDirectoryInfo
 * recurses and records every regular file below them, adding each opened subdirectory path to
 * _folderPath. Both levels feed ScanFileAddUpToList, which fills ScanFileList and raises count and
 * size notifications. CleanJunkFilesData needs a prior scan for the stored device; it deletes the
 * checked entries that still exist, then passes the recorded folders to
 * ToolsHelperView.DeleteNullFolder in reverse order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPhoneConnector;
using ToolsHelper.SysLog;
using System.Threading;
using PhoneCleanView.Utilities;
using PhoneCleanView.Model;

namespace PhoneCleanView.DataAccess.QuickClean.UserJunk
{
    /// <summary>
    /// 下载临时文件
    /// Download（缓存文件）分析
    /// </summary>
    public class DownloadTempJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Device stored by the scan and reused by CleanJunkFilesData, which returns early while it
        /// is null.
        /// </summary>
        private IPhone _iphone;

        /// <summary>
        /// Device paths of every subdirectory the scan opened, in the order visited, so a parent
        /// always comes before its children; the clean walks it backwards and then clears it.
        /// </summary>
        private List<string> _folderPath = new List<string>();

        /// <summary>
        /// 扫描缓存文件
        /// </summary>
        public override void ScanJunkFilesData(IPhone iphone)
        {
            this._iphone = iphone;
            if (this._iphone != null)
            {
                CheckSuspendThread();
                if (this.ScanFileList == null)
                {
                    this.ScanFileList = new List<ScanFileInfo>();
                }
                // Only /Downloads is scanned; ScanFileAddUpToList strips this same prefix when it
                // builds display names.
                ScanDirectoryInfo("/Downloads");
            }
            NoticeScanComplete();
        }

        /// <summary>
        /// 递归扫描指定文件下的文件
        /// </summary>
        /// <param name="scanPath"></param>
        private void ScanDirectoryInfo(string scanPath)
        {
            List<IPhoneFileInfo> childDeviceFileInfo = null;
            // The scan path is turned into a full path before a handle is requested; a zero handle
            // means the folder could not be opened, and only a log line is written.
            string fullpath = _iphone.GetFullPath(scanPath);
            IntPtr ptrDir = _iphone.GetDirectoryHandle(fullpath);
            if (ptrDir != IntPtr.Zero)
            {
                try
                {
                    // GetDirectoryBuffer returns the first entry name and ReadBuffer each
                    // following one, with null ending the walk. An empty first entry leaves
                    // childDeviceFileInfo null, which ScanChildDirectoryInfo accepts as nothing to
                    // do.
                    string dirItem = _iphone.GetDirectoryBuffer(fullpath, ptrDir);
                    if (!string.IsNullOrEmpty(dirItem))
                    {
                        childDeviceFileInfo = new List<IPhoneFileInfo>();
                        // Top-level entries are gathered first so that TotalCount can be set to
                        // their number before any progress is reported.
                        List<IPhoneFileInfo> rootFileInfoList = new List<IPhoneFileInfo>();
                        while (dirItem != null)
                        {
                            CheckSuspendThread();
                            // The self and parent entries are skipped; otherwise the walk would
                            // revisit the same directory or an outer one.
                            if (dirItem != "." && dirItem != "..")
                            {
                                if (IsSkip) break;
                                IPhoneFileInfo info = _iphone.GetItemsInDirectoryInfo(fullpath, ptrDir, dirItem);
                                if (info != null)
                                {
                                    rootFileInfoList.Add(info);
                                }
                            }
                            dirItem = _iphone.ReadBuffer(ptrDir, dirItem, fullpath);
                        }
                        //第一级
                        if (rootFileInfoList != null && rootFileInfoList.Count > 0)
                        {
                            this.CurrCount = 0;
                            // TotalCount counts both files and folders at the top level. Files
                            // advance progress in this loop, and folders advance it in
                            // ScanChildDirectoryInfo at level 0. With 3 files and 2 folders,
                            // progress reaches 60 after this loop and 100 after both folders are
                            // walked.
                            this.TotalCount = rootFileInfoList.Count;
                            foreach (IPhoneFileInfo item in rootFileInfoList)
                            {
                                CheckSuspendThread();
                                if (IsSkip) break;
                                // Names containing .sqlitedb are skipped only at this top level;
                                // files inside subfolders are recorded without that check.
                                if (item.Type == FileType.FILE_REGULAR && !string.IsNullOrEmpty(item.Name) && !item.Name.Contains(".sqlitedb"))
                                {
                                    ScanFileAddUpToList(item);
                                    this.CurrCount++;
                                    this.ProgressVal = (double)CurrCount / TotalCount * 100;
                                    NoticeProgressMessage(ProgressVal);
                                }
                                if (item.Type == FileType.FILE_DIRECTORY)
                                {
                                    childDeviceFileInfo.Add(item);
                                }
                            }

                        }
                    }
                    // Closing before recursing means the subdirectory walk does not run while this
                    // handle is open.
                    this._iphone.CloseDirectory(ptrDir);
                    ScanChildDirectoryInfo(childDeviceFileInfo, 0);
                }
                catch (Exception ex)
                {
                    // Any exception while reading the top level is logged, and it also ends the
                    // scan of this path, including the subdirectory walk that sits inside the same
                    // try.
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                }
            }
            else
            {
                LogMessager.WriteInfo("Path does not exist!");
            }
        }

        /// <summary>
        /// 扫描文件显示界面
        /// </summary>
        /// <param name="item"></param>
        private void ScanFileAddUpToList(IPhoneFileInfo iphoneFileInfo)
        {
            // Every regular file reaching this method is recorded regardless of size, and the
            // suspect count passed on is 0.
            NoticeTipMessage(iphoneFileInfo.Name);
            this.FileCount += 1;
            this.FileSize += iphoneFileInfo.Size;
            ScanFileInfo item = new ScanFileInfo();
            if (!string.IsNullOrEmpty(iphoneFileInfo.Path))
            {
                // The display name drops the /Downloads prefix, so /Downloads/a/b.txt becomes
                // /a/b.txt, while FilePath keeps the full device path used for the existence check
                // and the deletion.
                string path = iphoneFileInfo.Path.Replace("/Downloads", "");
                item.FileName =path;
            }
            else
            {
                item.FileName = iphoneFileInfo.Name;
            }
            
            item.FilePath = iphoneFileInfo.Path;
            item.FileSize = iphoneFileInfo.Size;
            this.ScanFileList.Add(item);
            this.FileTotalCount += 1;
            NoticeFileTotalCount();
            NoticeFileCountAndSize(FileCount, 0, FileSize);
        }

        /// <summary>
        /// 判断是最外层的文件还是子文件，特别是最外层文件处理
        /// </summary>
        /// <param name="FolderFileInfo"></param>
        /// <param name="level">0：第一层 其他层为1</param>
        private void ScanChildDirectoryInfo(List<IPhoneFileInfo> FolderFileInfo,int level)
        {
            // Depth-first walk over a list of folders: each one is opened, its regular files are
            // recorded, and its subfolders are collected and then walked with level 1.
            if (FolderFileInfo != null && FolderFileInfo.Count > 0)
            {
                foreach (IPhoneFileInfo item in FolderFileInfo)
                {
                    CheckSuspendThread();
                    if (IsSkip) return;
                    string childfullpath = _iphone.GetFullPath(item.Path);
                    IntPtr childPtrDir = _iphone.GetDirectoryHandle(childfullpath);
                    if (childPtrDir != IntPtr.Zero)
                    {
                        // The path is recorded only once its handle opens and before its children
                        // are walked, which gives _folderPath its parent-before-child order.
                        this._folderPath.Add(item.Path);
                        List<IPhoneFileInfo> childFileInfo = new List<IPhoneFileInfo>();
                        string childDirItem;
                        try
                        {
                            childDirItem = _iphone.GetDirectoryBuffer(childfullpath, childPtrDir);
                            if (!string.IsNullOrEmpty(childDirItem))
                            {
                                while (childDirItem != null)
                                {
                                    CheckSuspendThread();
                                    if (childDirItem != "." && childDirItem != "..")
                                    {
                                        if (IsSkip) break;
                                        IPhoneFileInfo childItem = _iphone.GetItemsInDirectoryInfo(childfullpath, childPtrDir, childDirItem);
                                        if (childItem != null)
                                        {
                                            if (childItem.Type == FileType.FILE_REGULAR)
                                            {
                                                this.ScanFileAddUpToList(childItem);
                                            }
                                            if (childItem.Type == FileType.FILE_DIRECTORY)
                                            {
                                                childFileInfo.Add(childItem);
                                            }
                                        }
                                    }
                                    childDirItem = _iphone.ReadBuffer(childPtrDir, childDirItem, childfullpath);
                                }
                            }
                            this._iphone.CloseDirectory(childPtrDir);
                        }
                        catch (Exception ex)
                        {
                            // A read failure in one folder is logged, and the walk still continues
                            // with the subfolders collected so far and then with the next sibling.
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                        }

                        if (childFileInfo != null && childFileInfo.Count > 0)
                        {
                            ScanChildDirectoryInfo(childFileInfo, 1);
                        }

                    }
                    // Only the direct subfolders of /Downloads pass level 0, so progress advances
                    // once per top-level folder however deep its recursion goes, followed by a 100
                    // ms pause.
                    if (level == 0)
                    {
                        this.CurrCount++;
                        this.ProgressVal = (double)CurrCount / TotalCount * 100;
                        NoticeProgressMessage(ProgressVal);
                        Thread.Sleep(100);
                    }
                }
            }
        }

        #region  清理缓存文件
        /// <summary>
        /// 清理文件
        /// </summary>
        public override void CleanJunkFilesData()
        {
            // With no stored device the method returns before NoticeCleanComplete is raised.
            if (this._iphone == null)
            {
                return;
            }
            if (this.CleanFailedList == null)
            {
                this.CleanFailedList = new List<CleanFailInfo>();
            }
            if (this.ScanFileList != null && this.ScanFileList.Count > 0)
            {
                List<ScanFileInfo> filterCleanList = this.ScanFileList.FindAll(f => f.IsCheck);
                if (filterCleanList != null && filterCleanList.Count > 0)
                {
                    this.CurrCount = 0;
                    this.TotalCount = filterCleanList.Count;
                    foreach (ScanFileInfo info in filterCleanList)
                    {
                        // Once skipping starts, every remaining checked item is still visited and
                        // recorded as a skipped failure rather than the loop breaking.
                        if (IsSkip)
                        {
                            this.CleanFailCount++;
                            CleanFailInfo cleanFailInfo = new CleanFailInfo();
                            cleanFailInfo.FileName = info.FileName;
                            cleanFailInfo.FileSize = info.FileSize;
                            cleanFailInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                            this.CleanFailedList.Add(cleanFailInfo);
                        }
                        else
                        {
                            try
                            {
                                // Items removed since the scan are recorded with the not-exist
                                // reason instead of failing on delete, and they are also logged
                                // and shown as a tip.
                                if (_iphone.ItemExists(info.FilePath))
                                {
                                    NoticeTipMessage(info.FileName);
                                    _iphone.DeleteItem(info.FilePath);
                                    this.CurrCount++;
                                    this.ProgressVal = (double)CurrCount / TotalCount * 100;
                                    NoticeProgressMessage(ProgressVal);
                                    // Reports one file and its size per delete, unlike the running
                                    // totals sent during the scan; progress moves only for items
                                    // that existed.
                                    NoticeFileCountAndSize(1, 0, info.FileSize);
                                }
                                else
                                {
                                    this.CleanFailCount++;
                                    CleanFailInfo cleanFailInfo = new CleanFailInfo();
                                    cleanFailInfo.FileName = info.FileName;
                                    cleanFailInfo.FileSize = info.FileSize;
                                    cleanFailInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                                    this.CleanFailedList.Add(cleanFailInfo);
                                    LogMessager.WriteInfo(string.Format("{0} does not exist!", info.FilePath));
                                    NoticeTipMessage(string.Format("{0} path does not exist!", info.FilePath));
                                }
                            }
                            catch (Exception)
                            {
                                this.CleanFailCount++;
                                CleanFailInfo cleanFailInfo = new CleanFailInfo();
                                cleanFailInfo.FileName = info.FileName;
                                cleanFailInfo.FileSize = info.FileSize;
                                cleanFailInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");
                                this.CleanFailedList.Add(cleanFailInfo);
                            }
                        }
                    }
                    //清理空目录
                    if (this._folderPath.Count > 0)
                    {
                        // Folder cleanup runs only when at least one entry was checked. Walking
                        // backwards passes each child folder to DeleteNullFolder before its
                        // parent, since children were recorded after their parent.
                        for (int i = this._folderPath.Count - 1; i >= 0; i--)
                        {
                            if (IsSkip)
                            {
                                break;
                            }
                            ToolsHelperView.DeleteNullFolder(this._folderPath[i], this._iphone);
                        }
                        // The folder list is cleared even after a skip, so a later clean does not
                        // revisit these paths until another scan records them again.
                        this._folderPath.Clear();
                    }
                    GC.Collect();
                }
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
