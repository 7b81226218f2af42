/*
 * Cleans two media thumbnail folders on the device, the synced artwork cache and the book
 * thumbnails, by walking each directory tree through the IPhone directory API. For every file
 * found, DeleteJunkFile removes it when IsRealDelete is set, or otherwise only approves it, and
 * OnDeleteJunkFile reports its name and size. Subfolders are walked depth first by
 * ScanChildDirectoryInfo. A caught exception sets the shared IsSkip flag, which the loops check to
 * stop handling further entries. NoticeScanComplete is called at the end whether or not the device
 * object was present.
 */
using System;
using System.Collections.Generic;

using IPhoneConnector;
using PhoneCleanDaemon.Model;
using ToolsHelper.SysLog;

namespace PhoneCleanDaemon.DataAccess.QuickClean
{
    public class ArtworkCachesJunk : AbstractDeviceJunk
    {
        private List<string> scanPathes = new List<string>();
        /// <summary>
        /// Device captured by ScanJunkFilesData. DeleteJunkFile returns false while it is null, so
        /// deletion only works once a scan has started.
        /// </summary>
        private IPhone _iphone;

        public override void ScanJunkFilesData(IPhone iphone)
        {
            _iphone = iphone;

            string[] ArtworkList = new string[] 
            {
                "/iTunes_Control/iTunes/Artwork/Caches",//1、itunes同步的缓存
                "/Books/Thumbnails",//2、系统iBooks书籍在首页上的缩略图
            };

            LogMessager.WriteInfo("Scan ArtworkJunk.");
            if (this._iphone != null)
            {
                if (this.ScanFileList == null)
                    this.ScanFileList = new List<ScanFileInfo>();

                // An exception escaping ScanDirectoryInfo, such as one from resolving or opening
                // the root, sets IsSkip. The next root is then still opened, but none of its
                // entries is processed.
                for (int i = 0; i < ArtworkList.Length; i++)
                {
                    try
                    {
                        ScanDirectoryInfo(ArtworkList[i]);
                    }
                    catch (Exception ex)
                    {
                        this.IsSkip = true;
                    }
                }
            }
            else
            {
                LogMessager.WriteInfo("Scan artworkJunk iphone object is null.");
            }

            this.NoticeScanComplete();
        }

        /// <summary>
        /// Lists one root folder through a handle from GetDirectoryHandle: GetDirectoryBuffer
        /// yields the first entry name and ReadBuffer the next, and null ends the listing. Files
        /// are collected first and handled after the listing ends. Folders are gathered and walked
        /// only after the handle is closed, so the root handle is not held during recursion.
        /// </summary>
        private void ScanDirectoryInfo(string scanPath)
        {
            string newPath = this._iphone.GetFullPath(scanPath);
            IntPtr fileDir = this._iphone.GetDirectoryHandle(newPath);
            if (fileDir != IntPtr.Zero)
            {
                try
                {
                    List<IPhoneFileInfo> direcoryList = new List<IPhoneFileInfo>();
                    //读取目录
                    string item = this._iphone.GetDirectoryBuffer(newPath, fileDir);
                    // An empty first entry is treated as an empty folder: nothing is processed,
                    // but the handle is still closed below.
                    if (!string.IsNullOrEmpty(item))
                    {
                        List<IPhoneFileInfo> fileInfoList = new List<IPhoneFileInfo>();
                        while (item != null)
                        {
                            // The self and parent entries are skipped so the walk never revisits
                            // this folder or climbs above it.
                            if (item != "." && item != "..")
                            {
                                if (this.IsSkip) break;
                                try
                                {
                                    IPhoneFileInfo fileInfo = this._iphone.GetItemsInDirectoryInfo(newPath, fileDir, item);
                                    if (fileInfo != null)
                                    {
                                        fileInfoList.Add(fileInfo);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    this.IsSkip = true;
                                }
                            }
                            item = this._iphone.ReadBuffer(fileDir, item, newPath);
                        }

                        if (fileInfoList != null && fileInfoList.Count > 0)
                        {
                            foreach (var fileInfo in fileInfoList)
                            {
                                // A file is reported only when DeleteJunkFile returns true. With
                                // IsRealDelete off that holds for every file, so the scan reports
                                // what would be removed.
                                if (fileInfo.Type == FileType.File && DeleteJunkFile(fileInfo.Path))
                                {
                                    OnDeleteJunkFile(fileInfo.Name, fileInfo.Size);
                                }
                                if (fileInfo.Type == FileType.Directory)
                                    direcoryList.Add(fileInfo);
                            }
                        }
                    }

                    this._iphone.CloseDirectory(fileDir);

                    ScanChildDirectoryInfo(direcoryList, 0);
                }
                catch (Exception ex)
                {
                    // Errors raised after the root handle opens are only logged here; they do not
                    // set IsSkip.
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                }
            }
            else
            {
                // A zero handle is logged as a missing path, and that root is skipped.
                LogMessager.WriteInfo("Path does not exist!");
            }
        }

        List<string> _folderPath = new List<string>();
        /// <summary>
        /// Walks a list of folders depth first. Each folder is opened, its files are deleted and
        /// reported as they are read, and its subfolders are collected; after its handle is closed,
        /// the method recurses into them. For Caches/A/B, A is emptied, then B, before any sibling
        /// of A. IsSkip stops the walk before the next folder.
        /// </summary>
        private void ScanChildDirectoryInfo(List<IPhoneFileInfo> FolderFileInfo, int level)
        {
            if (FolderFileInfo != null && FolderFileInfo.Count > 0)
            {
                foreach (var Item in FolderFileInfo)
                {
                    if (this.IsSkip) return;

                    string newPath = this._iphone.GetFullPath(Item.Path);
                    IntPtr fileDir = this._iphone.GetDirectoryHandle(newPath);
                    // A folder whose handle cannot be obtained is passed over silently, together
                    // with everything below it.
                    if (fileDir != IntPtr.Zero)
                    {
                        _folderPath.Add(Item.Path);
                        List<IPhoneFileInfo> childFolderList = new List<IPhoneFileInfo>();
                        try
                        {
                            string childItem = this._iphone.GetDirectoryBuffer(newPath, fileDir);
                            if (!string.IsNullOrEmpty(childItem))
                            {
                                while (childItem != null)
                                {
                                    if (childItem != "." && childItem != "..")
                                    {
                                        if (this.IsSkip) break;
                                        try
                                        {
                                            IPhoneFileInfo fileInfo = this._iphone.GetItemsInDirectoryInfo(newPath, fileDir, childItem);
                                            if (fileInfo != null)
                                            {
                                                if (fileInfo.Type == FileType.File && DeleteJunkFile(fileInfo.Path))
                                                {
                                                    OnDeleteJunkFile(fileInfo.Name, fileInfo.Size);
                                                }
                                                if (fileInfo.Type == FileType.Directory)
                                                    childFolderList.Add(fileInfo);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            this.IsSkip = true;
                                        }
                                    }
                                    childItem = this._iphone.ReadBuffer(fileDir, childItem, newPath);
                                }
                            }
                            this._iphone.CloseDirectory(fileDir);
                        }
                        catch (Exception ex)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                        }
                        // Recursion starts after this folder's handle is closed, so the walk holds
                        // only one directory handle at a time.
                        if (childFolderList != null && childFolderList.Count > 0)
                        {
                            ScanChildDirectoryInfo(childFolderList, 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empties ScanFileList. The device reference is kept, so DeleteJunkFile still works
        /// afterwards.
        /// </summary>
        public override void DisposableCaches()
        {
            if (this.ScanFileList != null)
            {
                this.ScanFileList.Clear();
            }
        }

        /// <summary>
        /// With IsRealDelete off, this only approves the path and returns true without touching the
        /// device. With it on, a failed DeleteFile becomes false, so the caller skips reporting
        /// that file.
        /// </summary>
        public override bool DeleteJunkFile(string filePath)
        {
            if (this._iphone == null) return false;
            if (IsRealDelete)
            {
                try
                {
                    this._iphone.DeleteFile(filePath);
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }
    }
}
