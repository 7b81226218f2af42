/*
 * Finishes a photo restore on a connected iPhone by moving data from the staged folders whose
 * names end in _1 back into the live photo folders, or by deleting those staged folders.
 * VerifyPhotoExist reports whether any staged folder is present, and DeleteRenamePhoto removes
 * them. ExcuteRenameMethod shows a modal wait dialog whose load event starts a background thread;
 * that thread does the copies and renames and then closes the dialog. ScanDirectoryInfo and
 * ScanChildDirectoryInfo walk /PhotoData_1/Sync, mirroring each directory and copying each file
 * into /PhotoData. All device work goes through the one IPhone given to the constructor, and
 * _photoPath is overwritten by every loop as the folder currently in hand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using IPhoneConnector;
using PhoneCleanView.Model;
using PhoneCleanView.ViewModel.Windows;
using PhoneCleanView.View.Windows;

namespace PhoneCleanView.Utilities
{
    using System.Linq;
    using ToolsHelper;

    public class RenamePhotoAndSync
    {
        /// <summary>
        /// Device connection used for every directory test, copy, rename and delete; it is set once
        /// in the constructor and never replaced.
        /// </summary>
        private IPhone _iphone;

        private string[] _photoFolderList = { "/PhotoData", "/Photos", "/PhotoStreamsData", "/DCIM" };
        /// <summary>
        /// Staged folders handled by copying selected files back into the live tree and then
        /// deleting the staged folder itself.
        /// </summary>
        private string[] _photoRenameFolderList = { "/Photos_1", "/PhotoData_1" };
        /// <summary>
        /// Staged folders handled by deleting the live folder and renaming the staged one into its
        /// place.
        /// </summary>
        private string[] _photoCamerollFolderList = { "/PhotoStreamsData_1", "/DCIM_1" };
        /// <summary>
        /// Holds the folder currently being processed; DeleteRenamePhoto and the rename thread both
        /// overwrite it, so its value only means something inside the loop iteration that set it.
        /// </summary>
        private string _photoPath = string.Empty;

        public RenamePhotoAndSync(IPhone iphone)
        {
            _iphone = iphone;
        }

        public bool VerifyPhotoExist()
        {
            bool Find = false;

            // True as soon as any one of the four staged folders exists; the || chain stops at the
            // first hit, so later folders are not queried.
            if (this._iphone.IsDirectory("/Photos_1") || this._iphone.IsDirectory("/PhotoData_1") || this._iphone.IsDirectory("/DCIM_1") || this._iphone.IsDirectory("/PhotoStreamsData_1"))
            {
                Find = true;
            }

            return Find;
        }

        /// <summary>
        /// 删除photos_1,photoData_1,PhotoStreamsData_1,DCIM_1
        /// </summary>
        public void DeleteRenamePhoto()
        {
            // Each folder gets its own try block, so a failure on one is logged and the loop moves
            // on to the next, and a folder that is absent is skipped without error.
            for (int i = 0; i < this._photoRenameFolderList.Length; i++)
            {
                try
                {
                    this._photoPath = this._photoRenameFolderList[i];
                    if (this._iphone.IsDirectory(this._photoPath))
                    {
                        ToolsHelperView.DeleteFolder(this._photoPath);
                    }
                }
                catch (Exception e)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Delete photo caches exception:" + e.Message);
                }
            }

            // Same per-folder handling for the camera-roll folders, except that the full exception
            // text is logged rather than only its message.
            for (int i = 0; i < this._photoCamerollFolderList.Length; i++)
            {
                try
                {
                    this._photoPath = this._photoCamerollFolderList[i];
                    if (this._iphone.IsDirectory(this._photoPath))
                    {
                        ToolsHelperView.DeleteFolder(this._photoPath);
                    }
                }
                catch (Exception ex)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Delete Cameroll Data Failed!Error:" + ex.ToString());
                }
            }

        }

        /// <summary>
        /// 同步重命名 
        /// </summary>
        public void ExcuteRenameMethod()
        {
            string message;
            try
            {
                message = LangResManager.GetResourceValue("waitRestoringPhoto");
                // Dispatcher.Invoke runs the dialog on the UI thread and waits for it, and
                // ShowDialog blocks until the window closes, so this call returns only once the
                // rename thread has closed the dialog. With no Application the whole step is
                // skipped and nothing is renamed.
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    ProgramCaches cachesInstence = ProgramCaches.CreateInstence();
                    ConfirmViewModel vm = new ConfirmViewModel(message, ButtonType.NoButton);
                    // With the close button hidden, the dialog is ended by the rename thread's
                    // Close call rather than by a close button.
                    vm.CloseBtnVisual = Visibility.Collapsed;
                    ConfirmWindow confirmWindow = new ConfirmWindow();
                    // The rename work is started from this event, so the handler must be attached
                    // before ShowDialog is called.
                    confirmWindow.LoadDataEvent += this.confirmWindow_LoadDataEvent;
                    confirmWindow.DataContext = vm;
                    confirmWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    // Owner is set only when the main window is known; without it, CenterOwner has
                    // no window to center on.
                    if (cachesInstence.MainWindowVM != null && cachesInstence.MainWindowVM.MainWindowInstence != null)
                    {
                        confirmWindow.Owner = cachesInstence.MainWindowVM.MainWindowInstence;
                    }

                    confirmWindow.ShowDialog();

                });
            }
            catch (Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("StackTrace:" + ex.StackTrace + "\r\n Message:" + ex.Message);
            }
        }

        /// <summary>
        /// Runs when the wait dialog loads. It detaches itself, then starts a background thread
        /// that handles the copy-back folders first and the rename folders second, and finally
        /// closes the dialog on the UI thread. It returns as soon as the thread starts, so the UI
        /// thread stays free while the device is being changed.
        /// </summary>
        private void confirmWindow_LoadDataEvent(ConfirmWindow confirmWindow)
        {
            // Without an Application there is no dispatcher to marshal to, so no work is started.
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (confirmWindow != null)
                {
                    // Detaching keeps a second load of the same window from starting another
                    // rename thread.
                    confirmWindow.LoadDataEvent -= this.confirmWindow_LoadDataEvent;
                }

            });
            ThreadStart method = new ThreadStart(() =>
            {
                for (int i = 0; i < this._photoRenameFolderList.Length; i++)
                {
                    try
                    {
                        this._photoPath = this._photoRenameFolderList[i];
                        if (this._iphone.IsDirectory(this._photoPath))
                        {
                            // Contains picks the branch by name: /PhotoData_1 goes here and
                            // /Photos_1 to the next branch.
                            if (this._photoPath.Contains("PhotoData_1"))
                            {
                                ToolsHelper.SysLog.LogMessager.WriteInfo("copy rename directory PhotoData_1=> photo.sqlite to device.");
                                //重命名时创建目录
                                if (!this._iphone.IsDirectory("/PhotoData/Sync"))
                                {
                                    this._iphone.CreateDirectory("/PhotoData/Sync");
                                }

                                string dstFileName = "/PhotoData/Photos.sqlite";
                                string dstWalFileName = "/PhotoData/Photos.sqlite-wal";
                                string dstShmFileName = "/PhotoData/Photos.sqlite-shm";
                                string dstChangesFileName = "/PhotoData/changes";
                                string dstChangesWalFileName = "/PhotoData/changes-wal";
                                string dstChangesShmFileName = "/PhotoData/changes-shm";
                                // The database and its -wal and -shm companions are copied as a
                                // set. If any copy throws, control jumps to the loop's catch and
                                // the remaining steps, including deleting the staged folder, are
                                // skipped, so VerifyPhotoExist keeps reporting true.
                                this._iphone.CopyFile(Path.Combine(this._photoPath, "Photos.sqlite"), dstFileName);
                                this._iphone.CopyFile(Path.Combine(this._photoPath, "Photos.sqlite-wal"), dstWalFileName);
                                this._iphone.CopyFile(Path.Combine(this._photoPath, "Photos.sqlite-shm"), dstShmFileName);

                                ToolsHelper.SysLog.LogMessager.WriteInfo("copy rename directory photodata_1=> sync to device.");
                                // A failure inside the Sync scan is logged here, so the changes
                                // files are still copied and the staged folder still deleted.
                                try
                                {
                                    //扫描photoData_1
                                    this.ScanDirectoryInfo(Path.Combine(this._photoPath, "Sync"));
                                }
                                catch (Exception)
                                {
                                    ToolsHelper.SysLog.LogMessager.WriteInfo("rename directory photodata_1\\sync to device failed.");
                                }
                                ToolsHelper.SysLog.LogMessager.WriteInfo("Copy rename directory photodata_1=>changge.sqlite to device");
                                this._iphone.CopyFile(Path.Combine(this._photoPath, "changes"), dstChangesFileName);
                                this._iphone.CopyFile(Path.Combine(this._photoPath, "changes-wal"), dstChangesWalFileName);
                                this._iphone.CopyFile(Path.Combine(this._photoPath, "changes-shm"), dstChangesShmFileName);
                            }
                            else if (this._photoPath.Contains("Photos_1"))
                            {
                                // For /Photos_1 only Sync/CurrentLibraryUUID.plist is copied back,
                                // into /Photos/Sync, which is created first if absent.
                                if (!this._iphone.IsDirectory("/Photos/Sync"))
                                {
                                    this._iphone.CreateDirectory("/Photos/Sync");
                                }
                                ToolsHelper.SysLog.LogMessager.WriteInfo("copy rename directory /Photos/Sync=> CurrentLibraryUUID.plist to device.");
                                string dstCurrentLibraryUUIDFileName = "/Photos/Sync/CurrentLibraryUUID.plist";
                                this._iphone.CopyFile(Path.Combine(this._photoPath, "Sync/CurrentLibraryUUID.plist"), dstCurrentLibraryUUIDFileName);
                            }
                            ToolsHelper.SysLog.LogMessager.WriteInfo("Delete photo_1 and PhotoData_1 caches data.");
                            // The staged folder is removed only after all of its copies succeeded,
                            // because any copy that throws skips this line.
                            this._iphone.DeleteItem(this._photoPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Rename photo caches exception:" + ex.Message);
                    }
                }

                // The second phase replaces live folders outright: the live folder is deleted,
                // then the staged folder is renamed to the live name.
                for (int i = 0; i < this._photoCamerollFolderList.Length; i++)
                {
                    try
                    {
                        this._photoPath = this._photoCamerollFolderList[i];
                        if (this._iphone.IsDirectory(this._photoPath))
                        {
                            if (this._photoPath.Contains("PhotoStreamsData_1"))
                            {
                                ToolsHelper.SysLog.LogMessager.WriteInfo("copy rename directory PhotoStreamsData=> PhotoStreamsData to device.");
                                if (this._iphone.IsDirectory("/PhotoStreamsData"))
                                {
                                    this._iphone.DeleteItem("/PhotoStreamsData");
                                }
                                // GetFileNameWithoutExtension drops the leading slash, so
                                // "/PhotoStreamsData_1" is passed as "PhotoStreamsData_1" and
                                // renamed to "PhotoStreamsData".
                                this._iphone.Rename(Path.GetFileNameWithoutExtension(this._photoPath), "PhotoStreamsData");
                            }
                            else if (this._photoPath.Contains("/DCIM_1"))
                            {
                                // The live folder is deleted before the rename so the name is
                                // free; a rename that throws after this leaves only /DCIM_1 on the
                                // device.
                                if (this._iphone.IsDirectory("/DCIM"))
                                {
                                    this._iphone.DeleteItem("/DCIM");
                                }
                                ToolsHelper.SysLog.LogMessager.WriteInfo("copy rename directory DCIM=> DCIM to device.");
                                this._iphone.Rename(Path.GetFileNameWithoutExtension(this._photoPath), "DCIM");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Rename Cameroll Data Failed!Error:" + ex.ToString());
                    }
                }
                // Closing the dialog ends ShowDialog and releases the caller of
                // ExcuteRenameMethod. It runs even when some folders failed, because every failure
                // was caught inside the loops.
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    if (confirmWindow != null)
                    {
                        confirmWindow.Close();
                    }
                });
                
            });
            // IsBackground lets the process exit without waiting for this thread.
            new Thread(method) { Name = "RenamePhotoThread", IsBackground = true }.Start();
        }

        /// <summary>
        /// 扫描指定文件夹
        /// </summary>
        /// <param name="scanPath"></param>
        /// <returns></returns>
        private List<IPhoneFileInfo> ScanDirectoryInfo(string scanPath)
        {
            // Returns null when scanPath is empty, the directory cannot be opened, or its first
            // entry is empty. Otherwise it returns the immediate subdirectories found, which
            // ScanChildDirectoryInfo has already walked by the time this method returns.
            List<IPhoneFileInfo> photoFolderInfo = null;
            if (!string.IsNullOrEmpty(scanPath))
            {
                var scanRootPath = this._iphone.GetFullPath(scanPath);
                IntPtr rootFolderHandle = this._iphone.GetDirectoryHandle(scanRootPath);
                // A zero handle means the directory could not be opened; this is logged as a
                // missing path and nothing is copied.
                if (rootFolderHandle != IntPtr.Zero)
                {
                    // This level's handle is closed when its listing ends and before its
                    // subdirectories are opened; an exception skips the close and goes straight to
                    // the log.
                    try
                    {
                        // Entries are read one at a time: GetDirectoryBuffer yields the first name
                        // and each ReadBuffer call the next, until null ends the listing. The "."
                        // and ".." entries are skipped so the walk does not revisit the current or
                        // parent folder.
                        string rootBuffer = this._iphone.GetDirectoryBuffer(scanRootPath, rootFolderHandle);
                        if (!string.IsNullOrEmpty(rootBuffer))
                        {
                            photoFolderInfo = new List<IPhoneFileInfo>();
                            while (rootBuffer != null)
                            {
                                if (rootBuffer != "." && rootBuffer != "..")
                                {
                                    var chldInfo = this._iphone.GetItemsInDirectoryInfo(scanRootPath, rootFolderHandle, rootBuffer);
                                    if (chldInfo != null)
                                    {
                                        if (chldInfo.Type == FileType.File)
                                        {
                                            var sourceScanFileName = chldInfo.Path;
                                            // Replace swaps every occurrence of PhotoData_1 in the
                                            // path, so /PhotoData_1/Sync/a.plist becomes
                                            // /PhotoData/Sync/a.plist. At this top level an
                                            // existing destination is not deleted before the copy,
                                            // unlike in ScanChildDirectoryInfo.
                                            var destScanFileName = sourceScanFileName.Replace("PhotoData_1", "PhotoData");
                                            this._iphone.CopyFile(sourceScanFileName, destScanFileName);
                                        }
                                        if (chldInfo.Type == FileType.Directory)
                                        {
                                            //创建子目录
                                            var destScanPhotoData = chldInfo.Path.Replace("PhotoData_1", "PhotoData");
                                            // The mirrored directory is created here, before
                                            // ScanChildDirectoryInfo copies any of its files into
                                            // it.
                                            if (!this._iphone.IsDirectory(destScanPhotoData))
                                            {
                                                this._iphone.CreateDirectory(destScanPhotoData);
                                            }
                                            //收集子目录
                                            photoFolderInfo.Add(chldInfo);
                                        }
                                    }
                                }
                                // ReadBuffer takes the open handle and the previous name to
                                // advance the listing.
                                rootBuffer = this._iphone.ReadBuffer(rootFolderHandle, rootBuffer, scanRootPath);
                            }

                        }

                        //关闭游览的目录
                        this._iphone.CloseDirectory(rootFolderHandle);
                        //扫描子目录
                        this.ScanChildDirectoryInfo(photoFolderInfo);
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged, and whatever list was gathered before the failure is
                        // still returned.
                        ToolsHelper.SysLog.LogMessager.Write($"StackTrace:{ex.StackTrace}---Message:{ex.Message}", ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                    }
                }
                else
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Path does not exist!");
                }
            }

            return photoFolderInfo;
        }

        /// <summary>
        /// 扫描子目录
        /// </summary>
        /// <param name="FolderFileInfo"></param>
        private void ScanChildDirectoryInfo(List<IPhoneFileInfo> FolderFileInfo)
        {
            // Does nothing for a null or empty list, which is also what ends the recursion. Each
            // directory is listed in full and closed, then its own subdirectories are scanned
            // before the next sibling, so the walk goes depth-first, one directory at a time, as
            // deep as the folder nesting.
            if (FolderFileInfo != null && FolderFileInfo.Count > 0)
            {
                foreach (var dirInfo in FolderFileInfo)
                {
                    var scanRootPath = this._iphone.GetFullPath(dirInfo.Path);
                    var rootFolderHandle = this._iphone.GetDirectoryHandle(scanRootPath);
                    if (rootFolderHandle != IntPtr.Zero)
                    {
                        // A fresh list per directory collects its subdirectories for the next
                        // recursive call, even if the listing throws part way through.
                        List<IPhoneFileInfo> childDirInfo = new List<IPhoneFileInfo>();
                        try
                        {
                            string childRootBuffer = this._iphone.GetDirectoryBuffer(scanRootPath, rootFolderHandle);
                            if (!string.IsNullOrEmpty(childRootBuffer))
                            {
                                while (childRootBuffer != null)
                                {
                                    if (childRootBuffer != "." && childRootBuffer != "..")
                                    {
                                        var childPhotoInfo = this._iphone.GetItemsInDirectoryInfo(scanRootPath, rootFolderHandle, childRootBuffer);
                                        if (childPhotoInfo != null)
                                        {
                                            //文件则直接CopyFile
                                            if (childPhotoInfo.Type == FileType.File)
                                            {
                                                var sourceScanFileName = childPhotoInfo.Path;
                                                var destScanFileName = sourceScanFileName.Replace("PhotoData_1", "PhotoData");
                                                // An existing file at the destination is deleted
                                                // first, so the copy replaces what the live folder
                                                // held.
                                                if (this._iphone.ItemExists(destScanFileName))
                                                {
                                                    this._iphone.DeleteFile(destScanFileName);
                                                }
                                                this._iphone.CopyFile(sourceScanFileName, destScanFileName);
                                            }
                                            if (childPhotoInfo.Type == FileType.Directory)
                                            {
                                                var destScanPhotoData = childPhotoInfo.Path.Replace("PhotoData_1", "PhotoData");
                                                if (!this._iphone.IsDirectory(destScanPhotoData))
                                                {
                                                    this._iphone.CreateDirectory(destScanPhotoData);
                                                }
                                                //收集子目录，进行下一轮目录扫描
                                                childDirInfo.Add(childPhotoInfo);
                                            }
                                        }
                                    }
                                    childRootBuffer = this._iphone.ReadBuffer(rootFolderHandle, childRootBuffer, scanRootPath);
                                }
                            }
                            /* 关闭目录 */
                            this._iphone.CloseDirectory(rootFolderHandle);
                        }
                        catch (Exception ex)
                        {
                            // A failure in one directory is logged; the subdirectories collected
                            // before it are still scanned and the remaining siblings continue.
                            ToolsHelper.SysLog.LogMessager.Write($"StackTrace:{ex.StackTrace}---Message:{ex.Message}", ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                        }
                        //扫描子目录
                        if (childDirInfo != null && childDirInfo.Count > 0)
                        {
                            ScanChildDirectoryInfo(childDirInfo);
                        }
                    }
                }
            }
        }

    }
}
