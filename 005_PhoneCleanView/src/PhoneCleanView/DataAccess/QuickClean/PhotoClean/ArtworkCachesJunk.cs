/*
 * Finds and removes the artwork and book-thumbnail cache files on a connected device.
 * ScanJunkFilesData lists each of two fixed root folders once, without recursion.
 * StartScanArtworkCaches then walks every subfolder it found, recursively, through
 * ScanDirectoryInfo and ScanChildDirectoryInfo. Every file met along the way goes into
 * ScanFileList through ScanFileAddUpToList, and every folder opened goes into _folderPath.
 * CleanJunkFilesData depends on state left by a scan (_iphone and _folderPath): it deletes the
 * checked entries, then passes the recorded folders to DeleteNullFolder in reverse order. IsSkip
 * is shared with the base class; it ends scanning early and makes the clean record the remaining
 * files as failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPhoneConnector;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.DataAccess.QuickClean.PhotoClean
{
    public class ArtworkCachesJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// The _scan path
        /// </summary>
        private string _scanPath = "";

        /// <summary>
        /// The _scan path list
        /// </summary>
        private string[] _scanPathList = new string[] 
        { 
            "/iTunes_Control/iTunes/Artwork/Caches",
            "/Books/Thumbnails"
        };
        
        /// <summary>
        /// The iphone object
        /// </summary>
        private IPhone _iphone;
        /// <summary>
        /// The folder path
        /// </summary>
        private List<string> _folderPath = new List<string>();
        /// <summary>
        /// Scans the junk files data.
        /// </summary>
        /// <param name="iphone">The iphone.</param>
        public override void ScanJunkFilesData(IPhone iphone)
        {
            // The device is stored before the null check, so a scan with no device leaves _iphone
            // null and a later clean does nothing.
            _iphone = iphone;
            if (_iphone != null)
            {
                CheckSuspendThread();

                // Created only when missing. Entries from an earlier scan are kept and new files
                // are appended after them.
                if (ScanFileList == null)
                    ScanFileList = new List<ScanFileInfo>();

                List<IPhoneFileInfo> ArtworkList = new List<IPhoneFileInfo>();
                for (int i = 0; i < _scanPathList.Length; i++)
                {
                    try
                    {
                        _scanPath = _scanPathList[i];
                        // A root that is not a directory on this device is skipped and is not
                        // recorded in _folderPath.
                        if (!_iphone.IsDirectory(_scanPath))
                        {
                            continue;
                        }
                        // The root is recorded before its contents, so it is the last folder
                        // handed to DeleteNullFolder during a clean.
                        _folderPath.Add(_scanPath);
                        // In this non-recursive pass, files lying directly in the root are added
                        // to ScanFileList now. The root's direct subfolders are returned for the
                        // progress-tracked second pass.
                        List<IPhoneFileInfo> folderlist = ScanDirectoryInfo(_scanPath, false);
                        if (folderlist == null || folderlist.Count <= 0)
                            continue;
                        ArtworkList.AddRange(folderlist);
                    }
                    catch (Exception e)
                    {
                        // An error on one root sets IsSkip. The loop still visits the other roots,
                        // but the listing loops in ScanDirectoryInfo break at the first real
                        // entry, and StartScanArtworkCaches returns before doing any work.
                        IsSkip = true;
                        ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Stack:{0},Message{1}", e.StackTrace, e.Message));
                    }
                }

                // With no subfolders there is no second pass, so no progress messages are sent and
                // TotalCount keeps its earlier value.
                if (ArtworkList.Count > 0)
                    StartScanArtworkCaches(ArtworkList);
            }
            // Runs in every case, even with a null device, so the UI is always told that the scan
            // finished.
            IsChecked = true;
            NoticeScanComplete();
        }

        /// <summary>
        /// Starts the scan artwork caches.
        /// </summary>
        /// <param name="FolderList">The folder list.</param>
        private void StartScanArtworkCaches(List<IPhoneFileInfo> FolderList)
        {
            // Progress is CurrCount divided by the number of top-level subfolders, times 100.
            // ScanChildDirectoryInfo at level 0 also advances the same CurrCount.
            TotalCount = FolderList.Count;
            CurrCount = 0;
            SuspectCount = 0;

            foreach (var folder in FolderList)
            {
                // Once IsSkip is set, the remaining folders are neither scanned nor reported as
                // progress.
                if (IsSkip)
                    return;
                ScanDirectoryInfo(folder.Path, true);
                CurrCount++;
                ProgressVal = ((double)CurrCount / (double)TotalCount) * 100;
                NoticeProgressMessage(ProgressVal);
            }
        }

        /// <summary>
        /// Scans the directory information.
        /// </summary>
        /// <param name="scanPath">The scan path.</param>
        /// <param name="isRecursion">if set to <c>true</c> [is recursion].</param>
        /// <returns>List{IPhoneFileInfo}.</returns>
        private List<IPhoneFileInfo> ScanDirectoryInfo(string scanPath, bool isRecursion)
        {
            // Stays null if the directory cannot be opened, if its first entry is empty, or if an
            // error occurs before the list is created. Both callers treat null as having no
            // subfolders.
            List<IPhoneFileInfo> FolderFileInfo = null;

            string fullPath = _iphone.GetFullPath(scanPath);
            IntPtr dic = _iphone.GetDirectoryHandle(fullPath);
            // A zero handle means the folder could not be opened. The method logs this and returns
            // null, so the folder is not recorded.
            if (dic == IntPtr.Zero)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Path does not exist!");
                return null;
            }

            try
            {
                // This returns the first entry name. Later names come from ReadBuffer until it
                // returns null. An empty first name is treated as an empty folder, and the handle
                // is still closed below.
                string item = _iphone.GetDirectoryBuffer(fullPath, dic);

                if (!string.IsNullOrEmpty(item))
                {
                    // Only recursive calls record the folder here, because ScanJunkFilesData
                    // already recorded each root before its non-recursive call.
                    if (isRecursion)
                        _folderPath.Add(scanPath);

                    FolderFileInfo = new List<IPhoneFileInfo>();
                    while (item != null)
                    {
                        // The self and parent entries are passed over; following them would
                        // revisit this folder or walk back up the tree.
                        if (item == "." || item == "..")
                        {
                            item = _iphone.ReadBuffer(dic, item, fullPath);
                            continue;
                        }

                        // The skip check runs between entries. Breaking out leaves the entries
                        // read so far in place and still closes the handle.
                        CheckSuspendThread();
                        if (IsSkip)
                            break;

                        IPhoneFileInfo iphoneFileInfo = _iphone.GetItemsInDirectoryInfo(fullPath, dic, item);

                        if (iphoneFileInfo != null)
                        {
                            // Entries that are neither files nor directories are ignored.
                            if (iphoneFileInfo.Type == FileType.File)
                                ScanFileAddUpToList(iphoneFileInfo);

                            if (iphoneFileInfo.Type == FileType.Directory)
                                FolderFileInfo.Add(iphoneFileInfo);
                        }
                        item = _iphone.ReadBuffer(dic, item, fullPath);
                    }
                }
                _iphone.CloseDirectory(dic);
                // Child folders are scanned after this handle is closed, so the parent's handle is
                // not held open during the descent.
                if (isRecursion)
                    ScanChildDirectoryInfo(FolderFileInfo, 0);
            }

            catch (System.Exception ex_0)
            {
                System.String messgae = "StackTrace:" + ex_0.StackTrace + "---" + "Message:" + ex_0.Message;
                ToolsHelper.SysLog.LogMessager.Write(messgae, ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
            }
            // Returns the folder's direct subfolders. ScanJunkFilesData uses this result only
            // after the non-recursive call.
            return FolderFileInfo;
        }
        

        /// <summary>
        /// Scans the file add up to list.
        /// </summary>
        /// <param name="iphoneFileInfo">The iphone file information.</param>
        private void ScanFileAddUpToList(IPhoneFileInfo iphoneFileInfo)
        {
            // FileCount and FileSize are running totals for the whole scan, not per folder.
            NoticeTipMessage(iphoneFileInfo.Name);
            FileCount++;
            FileSize += iphoneFileInfo.Size;

            ScanFileInfo file = new ScanFileInfo();
            if (!string.IsNullOrEmpty(iphoneFileInfo.Path))
            {
                string fileName = "";
                // The display name is the path with its root prefix removed, so
                // "/Books/Thumbnails/a/b.jpg" becomes "/a/b.jpg". A path containing neither word
                // ends up with an empty name.
                if (iphoneFileInfo.Path.Contains("Caches"))
                    fileName = iphoneFileInfo.Path.Replace("/iTunes_Control/iTunes/Artwork/Caches", "");
                else if (iphoneFileInfo.Path.Contains("Thumbnails"))
                    fileName = iphoneFileInfo.Path.Replace("/Books/Thumbnails", "");
                file.FileName = fileName;
            }
            else
            {
                file.FileName = iphoneFileInfo.Name;
            }
            file.FilePath = iphoneFileInfo.Path;
            file.FileSize = iphoneFileInfo.Size;
            // Thumbnail bytes are read from the device while scanning and stored on the entry,
            // using the full device path.
            file.ImgDataByte = ImageThumbnailTool.GetPhotoThumbnailData(_iphone, file.FilePath);
            ScanFileList.Add(file);
            FileTotalCount++;
            NoticeFileTotalCount();

            // 扫描到垃圾文件时通知UI界面
            NoticeFileCountAndSize(FileCount, 0, FileSize);// suspect
        }
        
        /// <summary>
        /// Scans the child directory information.
        /// </summary>
        /// <param name="FolderFileInfo">The folder file information.</param>
        /// <param name="level">The level.</param>
        private void ScanChildDirectoryInfo(List<IPhoneFileInfo> FolderFileInfo, int level)
        {
            // Level is 0 for the list passed from ScanDirectoryInfo and 1 for every deeper call.
            // Only level 0 advances progress: once for each folder in that list, whether or not it
            // could be opened.
            if (FolderFileInfo == null || FolderFileInfo.Count <= 0)
                return;
            foreach (var item in FolderFileInfo)
            {
                CheckSuspendThread();
                if (IsSkip)
                    return;

                string file = _iphone.GetFullPath(item.Path);
                IntPtr dic = _iphone.GetDirectoryHandle(file);

                if (dic != IntPtr.Zero)
                {
                    // The folder is recorded before its children are read, which keeps parents
                    // ahead of children for the reverse pass in CleanJunkFilesData.
                    _folderPath.Add(item.Path);
                    List<IPhoneFileInfo> childFolderInfo = new List<IPhoneFileInfo>();

                    try
                    {
                        string str = _iphone.GetDirectoryBuffer(file, dic);

                        if (!string.IsNullOrEmpty(str))
                        {
                            while (str != null)
                            {
                                if (str == "." || str == "..")
                                {
                                    str = _iphone.ReadBuffer(dic, str, file);
                                    continue;
                                }
                                CheckSuspendThread();
                                if (IsSkip)
                                    break;
                                try
                                {
                                    IPhoneFileInfo iphoneFileInfo = _iphone.GetItemsInDirectoryInfo(file, dic, str);

                                    if (iphoneFileInfo != null)
                                    {
                                        if (iphoneFileInfo.Type == FileType.File)
                                        {
                                            ScanFileAddUpToList(iphoneFileInfo);
                                        }
                                        else if (iphoneFileInfo.Type == FileType.Directory)
                                        {
                                            childFolderInfo.Add(iphoneFileInfo);
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    // A failure on a single entry sets IsSkip. The loop then
                                    // breaks at the next entry, and every scanning loop winds
                                    // down.
                                    IsSkip = true;
                                }

                                str = _iphone.ReadBuffer(dic, str, file);
                            }
                        }
                        _iphone.CloseDirectory(dic);
                    }
                    catch (System.Exception ex_0)
                    {
                        System.String messgae = "StackTrace:" + ex_0.StackTrace + "---" + "Message:" + ex_0.Message;
                        ToolsHelper.SysLog.LogMessager.Write(messgae, ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                    }

                    // Recursion happens after CloseDirectory and has no depth limit; its depth
                    // follows the device's folder tree.
                    if (childFolderInfo != null && childFolderInfo.Count > 0)
                    {
                        ScanChildDirectoryInfo(childFolderInfo, 1);
                    }
                }

                if(level == 0)
                {
                    CurrCount++;
                    ProgressVal = ((double)CurrCount / (double)TotalCount) * 100;
                    NoticeProgressMessage(ProgressVal);
                }
            }
        }

        /// <summary>
        /// 清理垃圾文件
        /// </summary>
        public override void CleanJunkFilesData()
        {
            // Without a scanned device, the method returns before logging and without calling
            // NoticeCleanComplete.
            if (_iphone == null)
                return;

            if (CleanFailedList == null)
            {
                CleanFailedList = new List<CleanFailInfo>();
            }

            ToolsHelper.SysLog.LogMessager.WriteInfo("----------------------Clean artwork caches start--------------------------");
            if (ScanFileList != null && ScanFileList.Count > 0)
            {
                #region 选中要清理的文件
                // Only entries the user left checked are cleaned. FindAll returns an empty list
                // rather than null when none match.
                List<ScanFileInfo> tempScanFileList = ScanFileList.FindAll(f => f.IsCheck); 
                #endregion

                #region 清理选中的文件
                if (tempScanFileList != null && tempScanFileList.Count > 0)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo(
                        "ArtWork Caches selected count:" + tempScanFileList.Count);
                    // Progress counts over the selected files only. With 5 selected, each
                    // successful delete adds 20 points, and failures do not advance CurrCount.
                    CurrCount = 0;
                    TotalCount = tempScanFileList.Count;
                    foreach (var file in tempScanFileList)
                    {
                        // Once IsSkip is set, each remaining file is recorded as a skip failure
                        // instead of being deleted.
                        if (IsSkip)
                        {
                            CleanFailCount++;
                            CleanFailInfo tmpCleanFailInfo = new CleanFailInfo()
                            {
                                FileName = file.FileName,
                                FileSize = file.FileSize,
                                FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip"),
                            };
                            CleanFailedList.Add(tmpCleanFailInfo);
                            continue;
                        }

                        try
                        {
                            // Existence is checked first, so a file that is already gone becomes a
                            // not-exist failure instead of a delete attempt.
                            if (_iphone.ItemExists(file.FilePath))
                            {
                                NoticeTipMessage(file.FileName);
                                _iphone.DeleteItem(file.FilePath);//删除each file

                                CurrCount++;
                                ProgressVal = ((double)CurrCount / (double)TotalCount) * 100;
                                NoticeProgressMessage(ProgressVal);
                                int suspect = 0;
                                if (file.IsSuspect)
                                    suspect = 1;
                                // Reports one removed file, whether it was flagged suspect, and
                                // its size to the UI.
                                NoticeFileCountAndSize(1, suspect, file.FileSize);
                            }
                            else
                            {
                                CleanFailCount++;
                                CleanFailInfo tmpCleanFailInfo = new CleanFailInfo
                                {
                                    FileName = file.FileName,
                                    FileSize = file.FileSize,
                                    FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist")
                                };
                                CleanFailedList.Add(tmpCleanFailInfo);
                                ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("{0} does not exist!", file.FilePath));
                                NoticeTipMessage(file.FilePath + " path does not exist!");
                            }
                        }
                        catch (Exception)
                        {
                            CleanFailCount++;
                            CleanFailInfo tmpCleanFailInfo = new CleanFailInfo
                            {
                                FileName = file.FileName,
                                FileSize = file.FileSize,
                                FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow")
                            };
                            CleanFailedList.Add(tmpCleanFailInfo);
                        }
                    }

                    // 从后往前遍历数组 获取子文件夹路径
                    if (_folderPath.Count > 0)
                    {
                        // Walking backwards hands each child folder to DeleteNullFolder before its
                        // parent, since folders were appended as they were opened.
                        for (int i = _folderPath.Count - 1; i >= 0; i--)
                        {
                            if (IsSkip)
                                break;

                            ToolsHelperView.DeleteNullFolder(_folderPath[i], _iphone);
                        }
                        // Clearing here means a second clean without a new scan has no folders to
                        // process.
                        _folderPath.Clear();
                    }
                    // finally 释放内存
                    GC.Collect();
                }
                #endregion
            }
            else
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo(
                        "ArtWork Caches selected count:0");
            }
            ToolsHelper.SysLog.LogMessager.WriteInfo("----------------------Clean artwork caches complete--------------------------");
            NoticeCleanComplete();
        }

        /// <summary>
        /// 设置全部文件是否选中
        /// </summary>
        /// <param name="isChecked">true or false.</param>
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // A null or true argument checks every entry; only an explicit false unchecks them.
            bool needsCheck = true;
            if (isChecked.HasValue == true && isChecked.Value == false)
            {
                needsCheck = false;
            }

            if (ScanFileList != null)
            {
                foreach (ScanFileInfo f in ScanFileList)
                {
                    f.IsCheck = needsCheck;
                }
            }
        }

    }
}
