/*
 * Scans the device folder "/general_storage" and everything under it, then deletes the files the
 * user checked. ScanJunkFilesData stores the device, lists the top folder, records each file
 * through ScanFileAddUpToList and walks subfolders with ScanChildDirectoryInfo. Every folder it
 * opens goes into _folderPath. CleanJunkFilesData depends on the _ipod and _iphone set during the
 * scan. It deletes the checked files in ScanFileList, then passes the stored folders to
 * ToolsHelpeView.DeleteNullFolder, deepest first. Progress counts top-level entries only, so a
 * top-level folder advances the bar once after its whole subtree is done.
 */
using System;
using System.Collections.Generic;
using PhoneCleanUI.Model;
using PhoneCleanUI.Utilities;
using CalrivioPodLib;
using System.Threading;
using ToolsHelper.SysLog;
using IPhoneConnector;

namespace PhoneCleanUI.DataAccess.QuickClean
{
    /// <summary>
    /// iPhone 手机存储空间垃圾
    /// </summary>
    public class StorageJunk : AbstractDeviceJunk
    {
        #region 变量
        /// <summary>
        /// Set only by ScanJunkFilesData. CleanJunkFilesData returns early while this or _iphone is
        /// null.
        /// </summary>
        private IPod _ipod;//iPhone 产品对象
        private IPhone _iphone;//iPhone接口访问对象
        #endregion
        /// <summary>
        /// 加载iPhone服务对象
        /// </summary>
        /// <returns></returns>
        private void LoadIPhoneObject()
        {
            if (this._ipod != null)
            {
                // The `as` cast gives null when the provider is not an IPhone. The scan then
                // collects nothing but still raises the scan-complete notice.
                this._iphone = this._ipod.FileSystem.GetProvider() as IPhone;
            }
        }

        #region 方法
        /// <summary>
        /// 实现的扫描大文件的方法
        /// </summary>
        public override void ScanJunkFilesData(ImobiePodLib.IPod ipod)
        {           
            this._ipod = ipod;
            LoadIPhoneObject();
            if (_iphone != null)
            {
                // An existing list is kept and appended to, so scanning twice without clearing it
                // adds the same files again.
                if (ScanFileList == null)
                {
                    this.ScanFileList = new List<ScanFileInfo>();
                }
                this.NoticeTipMessage(LanguageResManager.GetResourceValue("text_id_226"));
                // All paths are device-side and relative to the provider's root. GetFullPath turns
                // them into the form that the directory calls need.
                ScanDirectoryInfo("/general_storage");//扫描指定路径
            }
            // Raised on every call, even when no provider was found and nothing was scanned.
            this.NoticeScanComplete();
        }

        /// <summary>
        /// 扫描指定路径下得文件信息
        /// </summary>
        /// <param name="scanPath">指定路径</param>
        private void ScanDirectoryInfo(string scanPath)
        {            
            string basePath = _iphone.GetFullPath(scanPath);
            IntPtr dirHandle = _iphone.GetDirectoryHandle(basePath);
            // A zero handle means the folder could not be opened. The scan only logs this, and the
            // complete notice still follows from the caller.
            if (dirHandle != IntPtr.Zero)
            {
                //遍历文件夹，直至为null为止，即全部文件都读取到了。
                try
                {
                    List<IPhoneFileInfo> BackupFiles_DirInfo = new List<IPhoneFileInfo>();
                    // This returns the first entry name. ReadBuffer then returns each next name
                    // and null after the last, which ends the while loop.
                    string buffer = _iphone.GetDirectoryBuffer(basePath,dirHandle);                 
                    if (!string.IsNullOrEmpty(buffer))
                    {
                        List<IPhoneFileInfo> _pathAndFileList = new List<IPhoneFileInfo>();
                        while (buffer != null)
                        {
                            // The "." and ".." entries would point back at this folder and its
                            // parent and cause endless recursion.
                            if (buffer != "." && buffer != "..")//省视临时文件夹和上级文件夹
                            {
                                //停止扫描
                                if (IsSkip)
                                {
                                    // Only the listing loop ends. Entries already collected are
                                    // still counted below, and the child walk checks IsSkip again.
                                    break;
                                }
                                IPhoneFileInfo fileInfo = _iphone.GetItemsInDirectoryInfo(basePath, dirHandle, buffer);
                                if (fileInfo != null)
                                {
                                    _pathAndFileList.Add(fileInfo);
                                }
                            }
                            buffer = _iphone.ReadBuffer(dirHandle, buffer,basePath);
                        }
                        if (_pathAndFileList != null && _pathAndFileList.Count > 0)
                        {
                            CurrCount = 0;
                            // TotalCount is the number of top-level entries. For example, 3 files
                            // and 2 folders give 5. The files reach 60% here, and each folder adds
                            // 20% when ScanChildDirectoryInfo finishes its subtree.
                            TotalCount = _pathAndFileList.Count;
                            foreach (IPhoneFileInfo appFileInfo in _pathAndFileList)
                            {
                                if (appFileInfo.Type == FileType.File)//如果是文件，则累加到列表中
                                {
                                    ScanFileAddUpToList(appFileInfo);
                                    CurrCount++;
                                    ProgressVal = ((double)CurrCount / TotalCount) * 100;
                                    this.NoticeProgressMessage(ProgressVal);
                                    // Pauses 100 ms after each top-level file. This slows the scan
                                    // by that much per file.
                                    Thread.Sleep(100);
                                }
                                if (appFileInfo.Type == FileType.Folder)//如果是文件夹，则添加到文件夹列表中
                                {
                                    BackupFiles_DirInfo.Add(appFileInfo);
                                }
                            }
                        }
                    }
                    // The handle is closed before recursion, so at most one directory handle from
                    // this method is open while child folders are read.
                    _iphone.CloseDirectory(dirHandle);
                    //递归调用取得最终文件信息
                    ScanChildDirectoryInfo(BackupFiles_DirInfo, 0); //这里有递归开销
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),LogMessager.LogMessageType.Error);
                }             
            }
            else
            {              
                LogMessager.WriteInfo("Path does not exist!");
            }
        }
        /// <summary>
        /// 保存扫描的文件，用于删除操作（数量与大小的计数）
        /// </summary>
        /// <param name="iphoneFileInfo"></param>
        private void ScanFileAddUpToList(IPhoneFileInfo iphoneFileInfo)
        {
            this.NoticeTipMessage(iphoneFileInfo.Name);           
            this.FileCount++;//扫描到的文件数量
            // Sizes are summed in a long, so large totals do not overflow int.
            this.FileSize = FileSize + iphoneFileInfo.Size;//扫描到的文件大小
            ScanFileInfo model = new ScanFileInfo();
            if (!string.IsNullOrEmpty(iphoneFileInfo.Path))
            {
                // Only the display name loses the prefix. For example, "/general_storage/a/b.mp4"
                // shows as "/a/b.mp4", while FilePath keeps the full path that the delete step
                // needs.
                string newPath = iphoneFileInfo.Path.Replace("/general_storage", "");
                model.FileName = newPath;               
            }
            else
            {
                model.FileName = iphoneFileInfo.Name;               
            }
            model.FilePath = iphoneFileInfo.Path; //路径
            model.FileSize = iphoneFileInfo.Size;
            ScanFileList.Add(model);
            FileTotalCount++;
            this.NoticeFileTotalCount();
            // Sends running totals during the scan, whereas CleanJunkFilesData sends per-file
            // amounts (1, size). Listeners must tell the two apart by context.
            this.NoticeFileCountAndSize(FileCount, 0, FileSize);
        }

        /// <summary>
        /// 递归解析USER下文件夹信息
        /// </summary>
        /// <param name="FolderFileInfo">子文件夹集合</param>
        /// <param name="level">层数</param>
        private void ScanChildDirectoryInfo(List<IPhoneFileInfo> FolderFileInfo, int level)
        {
            // The level argument is 0 for the top-level folder list and 1 for every deeper call.
            // Only level 0 advances CurrCount, which keeps progress within TotalCount.
            if (FolderFileInfo != null && FolderFileInfo.Count > 0)
            {
                foreach (IPhoneFileInfo childFolder in FolderFileInfo)
                {
                    //停止扫描
                    if (IsSkip)
                    {
                        break;
                    }
                    string basePath = _iphone.GetFullPath(childFolder.Path);
                    // Folders that cannot be opened yield a zero handle and are skipped, but at
                    // level 0 they still count toward progress.
                    IntPtr dirHandle = _iphone.GetDirectoryHandle(basePath); //已应用去除某些异常情况下的空文件路径如：'Attempted to read or write protected memory'
                    if (dirHandle != IntPtr.Zero)
                    {
                        //将当前文件夹路径添加到全局的文件集合中，用于删除空文件夹
                        _folderPath.Add(childFolder.Path);

                        List<IPhoneFileInfo> _pathAndFileList = new List<IPhoneFileInfo>();
                        //遍历文件夹，直至为null为止，即全部文件都读取到了。
                        try
                        {
                            string buffer = _iphone.GetDirectoryBuffer(basePath,dirHandle);
                            if (!string.IsNullOrEmpty(buffer))
                            {
                                while (buffer != null)
                                {
                                    if (buffer != "." && buffer != "..")//省视临时文件夹和上级文件夹
                                    {
                                        //是否停止扫描
                                        if (IsSkip)
                                        {
                                            // Ends only this folder's listing. The handle is still
                                            // closed, and the outer foreach sees IsSkip and stops
                                            // too.
                                            break;
                                        }
                                        IPhoneFileInfo fileInfo = _iphone.GetItemsInDirectoryInfo(basePath, dirHandle, buffer);
                                        if (fileInfo != null)
                                        {
                                            if (fileInfo.Type == FileType.File)//如果是文件，则累加到列表中
                                            {
                                                ScanFileAddUpToList(fileInfo);                                               
                                            }
                                            if (fileInfo.Type == FileType.Folder)//如果是文件夹，则添加到文件夹列表中
                                            {
                                                // Subfolders are collected first and visited after
                                                // this handle is closed, so the recursion depth
                                                // follows the folder depth on the device.
                                                _pathAndFileList.Add(fileInfo);
                                            }
                                        }
                                    }
                                    buffer = _iphone.ReadBuffer(dirHandle, buffer, basePath);
                                }
                            }
                            _iphone.CloseDirectory(dirHandle);
                        }
                        catch (Exception ex)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),LogMessager.LogMessageType.Error);
                        }
                        if (_pathAndFileList != null && _pathAndFileList.Count > 0)
                        {
                            // The call passes 1 so deeper folders never advance the top-level
                            // progress count.
                            ScanChildDirectoryInfo(_pathAndFileList, 1);
                        }
                    }

                    if (level == 0)
                    {
                        CurrCount++;
                        ProgressVal = ((double)CurrCount / TotalCount) * 100;
                        this.NoticeProgressMessage(ProgressVal);
                        Thread.Sleep(100);
                    }
                }
            }
        }

        /// <summary>
        /// 清理指定的垃圾：存储空间下得文件
        /// </summary>
        public override void CleanJunkFilesData()
        {
            // When no scan has set the device, this returns before NoticeCleanComplete, so no
            // clean-complete event is raised.
            if (_ipod == null || _iphone == null)
            {
                return;
            }

            //重构清理存储文件的方式
            if (ScanFileList != null && ScanFileList.Count > 0)
            {
                NoticeTipMessage(LanguageResManager.GetResourceValue("text_id_93"));
                // Only entries the user marked with IsCheck are deleted. The rest stay in
                // ScanFileList.
                List<ScanFileInfo> cleanList = ScanFileList.FindAll(delegate(ScanFileInfo f) { return f.IsCheck; });
                if (cleanList != null && cleanList.Count > 0)
                {
                    CurrCount = 0;
                    TotalCount = cleanList.Count;
                    foreach (ScanFileInfo model in cleanList)
                    {
                        //停止清理
                        if (IsSkip)
                        {
                            break;
                        }
                        // A missing file is reported and skipped without advancing CurrCount, so
                        // progress can end below 100.
                        if (_ipod.FileSystem.FileExists(model.FilePath))
                        {
                            NoticeTipMessage(model.FileName);
                            _ipod.FileSystem.DeleteFile(model.FilePath);
                            CurrCount++;
                            ProgressVal = ((double)CurrCount / TotalCount) * 100;
                            this.NoticeProgressMessage(ProgressVal);
                            // Reports one deleted file and its size per call, not running totals.
                            this.NoticeFileCountAndSize(1, 0, model.FileSize);
                        }
                        else
                        {
                            NoticeTipMessage(model.FilePath + " path does not exist!");
                        }
                    }

                    #region 当单个文件清理完毕后，将文件清零的文件夹删除掉【基于空文件夹】
                    //由_folderPath的文件路径来清理空文件夹
                    if (this._folderPath.Count > 0)
                    {
                        // The list is walked backwards, so folders added last (the deepest ones)
                        // are handled before the folders that contain them.
                        for (var i = _folderPath.Count - 1; i >= 0; i--)
                        {
                            //停止清理
                            if (IsSkip)
                            {
                                // IsSkip stays set after the file loop stops, so this loop also
                                // ends at once. The list is still cleared afterwards.
                                break;
                            }
                            ToolsHelpeView.DeleteNullFolder(_folderPath[i], _iphone);
                        }
                        // Cleared only here, so the folder list from a scan lasts until a clean
                        // that reaches this step.
                        this._folderPath.Clear();
                    }

                    // Forces a full garbage collection after each clean that had checked files.
                    GC.Collect();

                    #endregion
                }

            }
            // Raised after every clean that passed the device check, including one where
            // ScanFileList was null or empty.
            this.NoticeCleanComplete();
        }
        #endregion

        #region 
        //存储文件夹路径集合
        private List<string> _folderPath = new List<string>();
        #endregion
    }
}
