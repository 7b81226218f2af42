/*
 * Lists every file under the device's /general_storage folder and deletes the ones the user
 * checks. The scan reads the top folder, records its files right away and collects its subfolders.
 * It then goes through those depth-first, adding each file to ScanFileList unchecked and recording
 * each subfolder it opens in _folderPath. Cleaning deletes the checked files one by one and
 * records skips, missing files and errors in CleanFailedList. It then walks _folderPath in
 * reverse, so deeper folders reach DeleteNullFolder before their parents.
 */
using System;
using System.Collections.Generic;
using PhoneCleanView.Utilities;
using System.Windows;
using IPhoneConnector;
using System.Windows.Forms;
using PhoneCleanView.Model;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.QuickClean.UserJunk
{
    public class StorageJunk:AbstractDeviceJunk
    {
        #region 属性定义
        IPhone _iphone = null;
        /// <summary>
        /// Subfolders opened during the scan, in the order they were opened, with each parent ahead
        /// of its children.
        /// </summary>
        List<string> _folderPath = new List<string>();
        #endregion

        /// <summary>
        /// The category is marked unchecked after listing, and every file is added unchecked, so
        /// nothing here is deleted unless the user selects it.
        /// </summary>
        public override void ScanJunkFilesData(IPhone iphone)
        {
            _iphone = iphone;
            if (_iphone != null)
            {
                CheckSuspendThread();
                if (ScanFileList == null)
                {
                    ScanFileList = new List<ScanFileInfo>();
                }
                ScanDirectoryInfo("/general_storage");
                IsChecked = false;
            }
            NoticeScanComplete();
        }
        private void ScanDirectoryInfo( string scanPath)
        {
            // Reads the names of every entry through the directory handle first, then counts files
            // for progress and queues the subfolders, closing the handle before descending into
            // them.
            string iphonePath = _iphone.GetFullPath(scanPath);
            IntPtr folderPtr = _iphone.GetDirectoryHandle(iphonePath);
            if (folderPtr != IntPtr.Zero)
            {
                try
                {
                    List<IPhoneFileInfo> folderList = new List<IPhoneFileInfo>();
                    string dir = _iphone.GetDirectoryBuffer(iphonePath, folderPtr);
                    if (!string.IsNullOrEmpty(dir))
                    {
                        #region 添加当前文件夹的文件夹，文件到对应队列
                        List<IPhoneFileInfo> fileList = new List<IPhoneFileInfo>();
                        // ReadBuffer gives the next entry name and null at the end. "." and ".."
                        // are skipped so the walk does not revisit the same folder or its parent.
                        while (dir != null)
                        {
                            CheckSuspendThread();
                            if (dir != "." && dir != "..")
                            {
                                // A skip request stops reading entries, but the entries already
                                // read are still processed below.
                                if (IsSkip)
                                {
                                    break;
                                }
                                IPhoneConnector.IPhoneFileInfo fileInfo = _iphone.GetItemsInDirectoryInfo(iphonePath, folderPtr, dir);
                                if (fileInfo != null)
                                {
                                    fileList.Add(fileInfo);
                                }
                            }
                            dir = _iphone.ReadBuffer(folderPtr, dir, iphonePath);
                        }
                        if (fileList != null && fileList.Count > 0)
                        {
                            CurrCount = 0;
                            // TotalCount counts the top-level entries, files and folders alike.
                            // Files advance CurrCount here, and each top-level folder advances it
                            // in ScanChildDirectoryInfo. For example, 3 files and 1 folder give 25
                            // per step.
                            TotalCount = fileList.Count;
                            foreach (IPhoneFileInfo fileItem in fileList)
                            {
                                CheckSuspendThread();
                                if (fileItem.Type == IPhoneConnector.FileType.file)
                                {
                                    ScanFileAddUpToList(fileItem);
                                    CurrCount++;
                                    ProgressVal = (double)CurrCount / (double)TotalCount * 100;
                                    NoticeProgressMessage(ProgressVal);
                                }
                                if (fileItem.Type == IPhoneConnector.FileType.folder)
                                {
                                    folderList.Add(fileItem);
                                }
                            }
                        }
                        #endregion
                    }
                    // The handle is closed before descending into subfolders.
                    _iphone.CloseDirectory(folderPtr);
                    ScanChildDirectoryInfo(folderList,0);
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
            }
            else
            {
                LogMessager.WriteInfo("Path does not exist!");
            }
        }
        private void ScanFileAddUpToList(IPhoneConnector.IPhoneFileInfo iphoneFileInfo)
        {
            // Adds one file to ScanFileList unchecked, with /general_storage removed from its
            // display name, so "/general_storage/a/b.dat" shows as "/a/b.dat". FilePath keeps the
            // full path, which is the one used for deletion. The running totals are updated and
            // reported for every file.
            NoticeTipMessage(iphoneFileInfo.Name);
            FileCount++;
            FileSize += iphoneFileInfo.Size;
            ScanFileInfo sfi = new ScanFileInfo();
            if (!string.IsNullOrEmpty(iphoneFileInfo.Path))
            {
                string filePath = iphoneFileInfo.Path.Replace("/general_storage", "");
                sfi.FileName = filePath;
            }
            else
            {
                sfi.FileName = iphoneFileInfo.Name;
            }
            sfi.IsCheck = false;
            sfi.FilePath = iphoneFileInfo.Path;
            sfi.FileSize = iphoneFileInfo.Size;
            ScanFileList.Add(sfi);
            FileTotalCount++;
            NoticeFileTotalCount();
            NoticeFileCountAndSize(FileCount, 0, FileSize);
        }
        private void ScanChildDirectoryInfo(List<IPhoneFileInfo> FolderFileInfo,int level)
        {
            if (FolderFileInfo != null && FolderFileInfo.Count > 0)
            {
                foreach (IPhoneFileInfo item in FolderFileInfo)
                {
                    CheckSuspendThread();
                    // A skip request ends the walk at this depth. Each caller further up checks
                    // IsSkip again before its next folder.
                    if (IsSkip)
                    {
                        return;
                    }
                    string iphonePath = _iphone.GetFullPath(item.Path);
                    IntPtr folderPtr = _iphone.GetDirectoryHandle(iphonePath);
                    if (folderPtr != IntPtr.Zero)
                    {
                        // A folder is recorded only when it opens, so the clean step later
                        // revisits only folders that could be read.
                        _folderPath.Add(item.Path);
                        List<IPhoneFileInfo> folderList = new List<IPhoneFileInfo>();
                        try
                        {
                            string dir = _iphone.GetDirectoryBuffer(iphonePath, folderPtr);
                            if (!string.IsNullOrEmpty(dir))
                            {
                                while (dir != null)
                                {
                                    CheckSuspendThread();
                                    if (dir != "." && dir != "..")
                                    {
                                        if (IsSkip)
                                        {
                                            break;
                                        }
                                        IPhoneConnector.IPhoneFileInfo fileInfo = _iphone.GetItemsInDirectoryInfo(iphonePath, folderPtr, dir);
                                        if (fileInfo != null)
                                        {
                                            if (fileInfo.Type == IPhoneConnector.FileType.file)
                                            {
                                                ScanFileAddUpToList(fileInfo);
                                            }
                                            if (fileInfo.Type == IPhoneConnector.FileType.folder)
                                            {
                                                folderList.Add(fileInfo);
                                            }
                                        }
                                    }
                                    dir = _iphone.ReadBuffer(folderPtr, dir, iphonePath);
                                }
                            }
                            _iphone.CloseDirectory(folderPtr);
                        }
                        catch (Exception ex)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        }
                        if (folderList != null && folderList.Count > 0)
                        {
                            ScanChildDirectoryInfo(folderList, 1);
                        }
                    }
                    // Every top-level folder counts as one progress step, including folders whose
                    // handle could not be opened.
                    if (level == 0)
                    {
                        CurrCount++;
                        ProgressVal = (double)CurrCount / (double)TotalCount * 100;
                        NoticeProgressMessage(ProgressVal);
                    }
                }
            }
        }

        /// <summary>
        /// 清除扫描到的垃圾文件
        /// </summary>
        public override void  CleanJunkFilesData()
        {
            // With no device from a scan, this returns without reporting completion.
            if (_iphone == null)
            {
                return;
            }
            if (CleanFailedList == null)
            {
                CleanFailedList = new List<CleanFailInfo>();
            }
            if (ScanFileList != null && ScanFileList.Count > 0)
            {
                //获取所有的选择要清理的文件
                List<ScanFileInfo> deleteFileList = ScanFileList.FindAll(f => f.IsCheck == true);
                if (deleteFileList != null && deleteFileList.Count > 0)
                {
                    CurrCount = 0;
                    TotalCount = deleteFileList.Count;
                    foreach (ScanFileInfo item in deleteFileList)
                    {
                        // Once a skip is requested, every remaining checked file is recorded as a
                        // failure with the skip reason instead of being deleted.
                        if (IsSkip)
                        {
                            CleanFailCount++;
                            CleanFailInfo cleanFailItem = new CleanFailInfo();
                            cleanFailItem.FileName = item.FileName;
                            cleanFailItem.FileSize = item.FileSize;
                            cleanFailItem.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                            CleanFailedList.Add(cleanFailItem);
                        }
                        else
                        {
                            try
                            {
                                // A file that no longer exists on the device counts as a failure
                                // with the not-exist reason. Only actual deletions advance
                                // progress.
                                if (_iphone.ItemExists(item.FilePath))
                                {
                                    NoticeTipMessage(item.FileName);
                                    _iphone.DeleteItem(item.FilePath);
                                    CurrCount++;
                                    ProgressVal = (double)CurrCount / (double)TotalCount * 100;
                                    NoticeProgressMessage(ProgressVal);
                                    // Reports one file and this file's size, whereas the scan
                                    // reports running totals.
                                    NoticeFileCountAndSize(1, 0, item.FileSize);
                                }
                                else 
                                {
                                    CleanFailCount++;
                                    CleanFailInfo cleanFailItem = new CleanFailInfo();
                                    cleanFailItem.FileName = item.FileName;
                                    cleanFailItem.FileSize = item.FileSize;
                                    cleanFailItem.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                                    CleanFailedList.Add(cleanFailItem);
                                    LogMessager.WriteInfo(string.Format("{0} does not exist!", item.FilePath));
                                    NoticeTipMessage(item.FilePath + " path does not exist!");
                                }
                            }
                            catch (Exception)
                            {
                                // Any exception from the existence check or the delete is recorded
                                // with the unknown reason, and the loop goes on to the next file.
                                CleanFailCount++;
                                CleanFailInfo cleanFailItem = new CleanFailInfo();
                                cleanFailItem.FileName = item.FileName;
                                cleanFailItem.FileSize = item.FileSize;
                                cleanFailItem.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");
                                CleanFailedList.Add(cleanFailItem);
                                continue;
                            }
                        }
                        
                    }

                    #region 删除下载的空文件夹
                    // This folder pass runs only when at least one file was checked for deletion.
                    if (_folderPath.Count>0)
                    {
                        // Walks from the last recorded folder back to the first, so each child
                        // folder is handled before its parent.
                        for (int i = _folderPath.Count - 1; i >= 0; i--)
                        {
                            if (IsSkip)
                            {
                                break;
                            }
                            ToolsHelperView.DeleteNullFolder(_folderPath[i], _iphone);
                        }
                        // Cleared so that a later clean does not revisit folders from this scan.
                        _folderPath.Clear();
                    }
                    #endregion
                    GC.Collect();
                }
            }
            NoticeCleanComplete();
        }
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // A null argument is treated as true: null checks every file and false unchecks every
            // file.
            bool blChecked = isChecked == null ? true : (bool)isChecked;
            if (ScanFileList != null)
            {
                foreach (var item in ScanFileList)
                {
                    item.IsCheck = blChecked;
                }
            }
        }
    }
}
