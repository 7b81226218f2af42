/*
 * Finds files under two fixed device folders, records each one as a ScanFileInfo, and later
 * deletes the ones marked IsCheck. ScanJunkFilesData stores the device and, for each root that
 * exists, StartScanPhotoTHMB lists the root's direct entries and then walks each subfolder depth
 * first through ScanDirectoryInfo and ScanChildDirectoryInfo. Every file, at any depth, passes
 * through ScanFileAddUpToList, which updates the running counts and raises notifications.
 * CleanJunkFilesData works on the device kept by an earlier scan and does nothing when none was
 * given. The shared IsSkip flag, checked between entries, cuts scanning short and makes cleaning
 * log each remaining selected file as skipped.
 */
using IPhoneConnector;
using System;
using System.Collections.Generic;
using ToolsHelper;
using ToolsHelper.SysLog;
using PhoneCleanView.Utilities;


namespace PhoneCleanView.DataAccess.QuickClean.PhotoClean
{
    public class PhotoCachesJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Root path being scanned, set for each root in ScanJunkFilesData and read by
        /// StartScanPhotoTHMB, so it has to be assigned before that call.
        /// </summary>
        private string _scanPath = "";

        /// <summary>
        /// Device kept from the last ScanJunkFilesData call; CleanJunkFilesData deletes from this
        /// same device, so cleaning targets the device that was scanned.
        /// </summary>
        private IPhone _iphone;

        /// <summary>
        /// Thumbnail and backup cache folders to scan
        /// </summary>
        private string[] _scanPathList = new string[] { @"/DCIM/.THMB", @"/Books/Backup" };

        /// <summary>
        /// Gathers the path of every directory listed with recursion on; nothing in this class
        /// clears it, so it grows across scans.
        /// </summary>
        private List<string> _folderPath = new List<string>();
        /// <summary>
        /// Start scanning
        /// </summary>
        public override void ScanJunkFilesData(IPhone iphone)
        {
            _iphone = iphone;
            // When the device is null nothing is scanned, yet NoticeScanComplete below still
            // fires, so listeners get a completion notice either way.
            if (_iphone != null)
            {
                CheckSuspendThread();
                // The list is created only when it is missing and is not cleared here, so a
                // repeated scan appends to the results already present.
                if (ScanFileList == null)
                {
                    ScanFileList = new List<Model.ScanFileInfo>();
                }

                for (int index = 0; index < _scanPathList.Length; index++)
                {
                    try
                    {
                        _scanPath = _scanPathList[index];
                        // Roots that are not directories on the device are passed over with no
                        // notice or log entry.
                        if (_iphone.IsDirectory(_scanPath))//Judging whether the directory exists
                        {
                            StartScanPhotoTHMB(_scanPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception on one root sets IsSkip, so later loops stop at their next
                        // IsSkip check and, while the flag stays set, cleaning records every
                        // selected file as skipped; the for loop still moves on to the next root.
                        IsSkip = true;
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Scan photo caches exception:" + ex.Message);
                    }
                }
            }
            NoticeScanComplete();
        }


        private void StartScanPhotoTHMB(string scanPath)
        {
            // The non-recursive call records files sitting directly in the root and returns only
            // its subfolders; it returns null if the directory cannot be opened or is empty, and
            // progress is then left untouched.
            List<IPhoneFileInfo> FolderFileInfo = ScanDirectoryInfo(_scanPath, false);
            if (FolderFileInfo != null && FolderFileInfo.Count > 0)
            {
                // Progress is measured in top-level subfolders and starts over for each root. For
                // example, with 4 subfolders it reads 25, 50, 75 and then 100 as each subfolder's
                // whole subtree is finished.
                TotalCount = FolderFileInfo.Count;
                CurrCount = 0;
                SuspectCount = 0;
                foreach (var FolderInfo in FolderFileInfo)
                {
                    CheckSuspendThread();
                    if (IsSkip)
                    {
                        break;
                    }
                    // With recursion on, this lists the folder, records its files and descends
                    // into all of its subfolders before returning, so one step covers a whole
                    // subtree.
                    ScanDirectoryInfo(FolderInfo.Path, true);

                    CurrCount++;
                    ProgressVal = (double)CurrCount / (double)TotalCount * 100;
                    NoticeProgressMessage(ProgressVal);
                }
            }
        }
        /// <summary>
        /// Method for obtaining file information
        /// </summary>
        /// <param name="isRecursion">IsRecursion</param>
        /// <param name="scanPath">File Path</param>
        /// <returns></returns>
        private List<IPhoneFileInfo> ScanDirectoryInfo(string scanPath, bool isRecursion)
        {
            // Stays null when the handle is zero, when the first entry is null or empty, or when
            // an exception is thrown before the list is built, so callers must check for null.
            List<IPhoneFileInfo> FolderFileInfo = null;
            string tempForDir = _iphone.GetFullPath(scanPath);
            IntPtr HandleForDir = _iphone.GetDirectoryHandle(tempForDir);
            if (HandleForDir != IntPtr.Zero)
            {
                try
                {
                    // GetDirectoryBuffer yields the first entry name and ReadBuffer yields the
                    // next one, with null ending the loop. The . and .. entries are passed over so
                    // the walk never revisits the current or parent directory.
                    string FileCurrent = _iphone.GetDirectoryBuffer(tempForDir, HandleForDir);
                    if (!string.IsNullOrEmpty(FileCurrent))
                    {
                        if (isRecursion)
                        {
                            _folderPath.Add(scanPath);
                        }
                        FolderFileInfo = new List<IPhoneFileInfo>();
                        while (FileCurrent != null)
                        {
                            if (FileCurrent != "." && FileCurrent != "..")
                            {
                                CheckSuspendThread();
                                if (IsSkip)
                                {
                                    // Breaking here leaves the list partly filled. With recursion
                                    // on, the partial list is still handed to
                                    // ScanChildDirectoryInfo, whose own IsSkip check stops it at
                                    // once.
                                    break;
                                }
                                IPhoneFileInfo fileInfo = _iphone.GetItemsInDirectoryInfo(tempForDir, HandleForDir, FileCurrent);
                                if (fileInfo != null)
                                {
                                    if (fileInfo.Type == FileType.File)
                                    {
                                        ScanFileAddUpToList(fileInfo);
                                    }
                                    if (fileInfo.Type == FileType.Folder)
                                    {
                                        FolderFileInfo.Add(fileInfo);
                                    }
                                }
                            }
                            FileCurrent = _iphone.ReadBuffer(HandleForDir, FileCurrent, tempForDir);
                        }
                    }

                    _iphone.CloseDirectory(HandleForDir);
                    if (isRecursion)
                    {
                        ScanChildDirectoryInfo(FolderFileInfo);
                    }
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
            return FolderFileInfo;
        }

        /// <summary>
        /// Each found file adds one to FileCount and adds its size to FileSize, totals that run
        /// across both roots. Listeners receive the running totals, not the increment: after files
        /// of 10 and 30 bytes they get FileCount 2 and FileSize 40.
        /// </summary>
        private void ScanFileAddUpToList(IPhoneFileInfo iphoneFileInfo)
        {
            NoticeTipMessage(iphoneFileInfo.Name);

            FileCount++;
            FileSize += iphoneFileInfo.Size;
            Model.ScanFileInfo scanFileInfo = new Model.ScanFileInfo();
            scanFileInfo.FileName = iphoneFileInfo.Name;
            scanFileInfo.FilePath = iphoneFileInfo.Path;
            scanFileInfo.FileSize = iphoneFileInfo.Size;
            ScanFileList.Add(scanFileInfo);

            FileTotalCount = FileCount;//Total number of files found
            NoticeFileTotalCount();

            NoticeFileCountAndSize(FileCount, SuspectCount, FileSize);
        }
        /// <summary>
        /// Walks depth first. Each folder is opened, its files are recorded and its subfolders are
        /// collected, and those subfolders are fully descended before the next sibling. A folder
        /// whose handle is zero is skipped silently and is not added to _folderPath.
        /// </summary>
        private void ScanChildDirectoryInfo(List<IPhoneFileInfo> FolderFileInfo)
        {
            if (FolderFileInfo != null && FolderFileInfo.Count > 0)
            {
                foreach (var FolderInfo in FolderFileInfo)
                {
                    CheckSuspendThread();
                    if (IsSkip)
                    {
                        break;
                    }
                   
                    string childTempDir = _iphone.GetFullPath(FolderInfo.Path);
                    IntPtr childHandleForDir = _iphone.GetDirectoryHandle(childTempDir);
                    if (childHandleForDir != IntPtr.Zero)
                    {
                        _folderPath.Add(FolderInfo.Path);
                        List<IPhoneFileInfo> ChildfolderList = new List<IPhoneFileInfo>();
                        try
                        {
                            string childFileCurrent = _iphone.GetDirectoryBuffer(childTempDir, childHandleForDir);
                            if (!string.IsNullOrEmpty(childFileCurrent))
                            {
                                while (childFileCurrent != null)
                                {
                                    CheckSuspendThread();
                                    if (childFileCurrent != "." && childFileCurrent != "..")
                                    {
                                        if (IsSkip)
                                        {
                                            // This break ends only the current listing. The
                                            // directory is still closed and the collected
                                            // subfolders are still passed to the recursive call,
                                            // where the foreach check stops further work.
                                            break;
                                        }

                                        IPhoneFileInfo fileInfo = _iphone.GetItemsInDirectoryInfo(childTempDir, childHandleForDir, childFileCurrent);
                                        if (fileInfo != null)
                                        {
                                            if (fileInfo.Type == FileType.File)
                                            {
                                                ScanFileAddUpToList(fileInfo);
                                            }
                                            if (fileInfo.Type == FileType.Folder)
                                            {
                                                ChildfolderList.Add(fileInfo);
                                            }
                                        }    
                                    }
                                    childFileCurrent = _iphone.ReadBuffer(childHandleForDir, childFileCurrent, childTempDir);
                                }
                            }

                            _iphone.CloseDirectory(childHandleForDir);
                        }
                        catch (Exception ex)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        }
                        if (ChildfolderList != null && ChildfolderList.Count > 0)
                        {
                            ScanChildDirectoryInfo(ChildfolderList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Start cleaning
        /// </summary>
        public override void CleanJunkFilesData()
        {
            if (_iphone == null)
            {
                return;
            }
            if (CleanFailedList == null)
            {
                CleanFailedList = new List<Model.CleanFailInfo>();
            }
            ToolsHelper.SysLog.LogMessager.WriteInfo("----------------------Clean photo caches start--------------------------");
            if (ScanFileList != null && ScanFileList.Count > 0)
            {
                // Only entries with IsCheck set are deleted, and TotalCount becomes the selected
                // count, so progress is relative to the selection.
                List<PhoneCleanView.Model.ScanFileInfo> QuickScanFileList = ScanFileList.FindAll(f => f.IsCheck == true);
                ToolsHelper.SysLog.LogMessager.WriteInfo("Photo Caches selected count:" + QuickScanFileList.Count.ToString());
                if (QuickScanFileList != null && QuickScanFileList.Count > 0)
                {
                    CurrCount = 0;
                    TotalCount = QuickScanFileList.Count;
                    foreach (var fileItem in QuickScanFileList)
                    {
                        // Once IsSkip is set the loop does not break. Every remaining selected
                        // file becomes a failure entry with the skip reason, so CleanFailedList
                        // accounts for all of them.
                        if (IsSkip)//cancel
                        {
                            CleanFailCount++;
                            var cleanFaileItem = new Model.CleanFailInfo();
                            cleanFaileItem.FileName = fileItem.FileName;
                            cleanFaileItem.FileSize = fileItem.FileSize;
                            cleanFaileItem.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                            CleanFailedList.Add(cleanFaileItem);
                        }
                        else
                        {
                            try
                            {
                                if (_iphone.ItemExists(fileItem.FilePath))
                                {
                                    NoticeTipMessage(fileItem.FileName);
                                    _iphone.DeleteItem(fileItem.FilePath);//Delete file
                                    // Progress advances only on a successful deletion, so failures
                                    // leave it below 100. For example, 10 selected files with 2
                                    // missing end at 8 / 10 * 100 = 80.
                                    CurrCount++;
                                    ProgressVal = (double)CurrCount / (double)TotalCount * 100;
                                    NoticeProgressMessage(ProgressVal);

                                    long tempCount = 0;
                                    if (fileItem.IsSuspect)
                                    {
                                        tempCount = 1;
                                    }
                                    // Unlike scanning, this reports a per-file increment: one
                                    // file, one suspect when IsSuspect is set, and that file's
                                    // size.
                                    NoticeFileCountAndSize(1, (int)tempCount, fileItem.FileSize);
                                }
                                else
                                {
                                    CleanFailCount++;
                                    var cleanFaileItem = new Model.CleanFailInfo();
                                    cleanFaileItem.FileName = fileItem.FileName;
                                    cleanFaileItem.FileSize = fileItem.FileSize;
                                    cleanFaileItem.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                                    CleanFailedList.Add(cleanFaileItem);
                                    ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("{0} does not exist!", fileItem.FilePath));
                                    NoticeTipMessage(fileItem.FilePath + " path does not exist!");
                                }
                            }
                            catch (Exception)
                            {
                                // Any exception from the existence check or the deletion records
                                // the file with the unknown reason, and the loop carries on with
                                // the next file.
                                CleanFailCount++;
                                var cleanFaileItem = new Model.CleanFailInfo();
                                cleanFaileItem.FileName = fileItem.FileName;
                                cleanFaileItem.FileSize = fileItem.FileSize;
                                cleanFaileItem.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");
                                CleanFailedList.Add(cleanFaileItem);
                            }
                        }
                    }       
                    GC.Collect();//Release memory
                }
            }
            else
            {
               ToolsHelper.SysLog.LogMessager.WriteInfo("Photo Caches selected count:0");
            }

            ToolsHelper.SysLog.LogMessager.WriteInfo("----------------------Clean photo caches complete--------------------------");
            // Raised whether or not any files were selected, but not when _iphone is null, where
            // the method returns before any notice.
            NoticeCleanComplete();
        }
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // A null argument counts as checked, so null and true both select every scanned file
            // and false clears them all. Nothing happens when no scan list exists.
            var _isChecked = true;
            if (isChecked != null)
            {
                _isChecked = (bool)isChecked;
            }
            if (ScanFileList != null)
            {
                foreach (var item in ScanFileList)
                {
                    item.IsCheck = _isChecked;
                }
            }
        }
    }
}
