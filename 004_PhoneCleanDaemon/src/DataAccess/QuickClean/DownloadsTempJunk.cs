/*
 * Walks the /Downloads folder of a connected device depth first and hands each file it finds to
 * DeleteJunkFile. Every file that call accepts is reported through OnDeleteJunkFile with its name
 * and size. ScanJunkFilesData is the entry point: it stores the device in _iphone, which both scan
 * methods and DeleteJunkFile then use, so a scan must run before any delete can succeed.
 * ScanDirectoryInfo lists the top level and passes its subfolders to ScanChildDirectoryInfo, which
 * recurses one nesting level per call. IsRealDelete decides whether files are really removed, and
 * the walk stops at the next IsSkip check once any step sets that flag.
 */
using IPhoneConnector;
using PhoneCleanDaemon.Model;
using System;
using System.Collections.Generic;
using ToolsHelper.SysLog;

namespace PhoneCleanDaemon.DataAccess.QuickClean
{
    /// <summary>
    /// Download 缓存垃圾文件
    /// </summary>
    public class DownloadsTempJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Receives the device path of each subfolder whose directory handle opened during the
        /// recursive walk; /Downloads itself is not added.
        /// </summary>
        private List<string> _folderPath = new List<string>();
        /// <summary>
        /// Assigned only in ScanJunkFilesData; until then it is null, which makes DeleteJunkFile
        /// return false.
        /// </summary>
        IPhone _iphone;
        /// <summary>
        /// 扫描垃圾数据
        /// </summary>
        /// <param name="iphone"></param>
        public override void ScanJunkFilesData(IPhone iphone)
        {
            _iphone = iphone;
            if (_iphone != null)
            {
                // Created only when absent, so an existing list is reused rather than replaced.
                if (ScanFileList == null)
                    ScanFileList = new List<ScanFileInfo>();
                try
                {
                    ScanDirectoryInfo("/Downloads");
                }
                catch (Exception ex)
                {
                    // Any exception that escapes ScanDirectoryInfo marks the item skipped and is
                    // logged with its message only.
                    IsSkip = true;
                    LogMessager.WriteInfo("scan download file exception:" + ex.Message);
                }
            }
            // Runs even when the device is null or the scan failed, so listeners hear that this
            // item finished.
            NoticeScanComplete();
        }

        /// <summary>
        /// 扫描指定目录下的文件
        /// </summary>
        /// <param name="scanPath"></param>
        private void ScanDirectoryInfo(string scanPath)
        {
            // Stays null unless the first directory entry is non-empty; ScanChildDirectoryInfo
            // treats null and an empty list alike and does nothing.
            List<IPhoneFileInfo> FolderFileInfo = null;
            String strDestPath = _iphone.GetFullPath(scanPath);
            // IntPtr.Zero means the folder could not be opened; the else branch only logs this,
            // and nothing is reported.
            IntPtr hDirecorty = _iphone.GetDirectoryHandle(strDestPath);
            if (hDirecorty != IntPtr.Zero)
            {
                try
                {
                    String childDirectory;
                    // GetDirectoryBuffer returns the first entry name and ReadBuffer returns each
                    // following one, ending with null; an empty or null first entry means nothing
                    // is listed at all.
                    childDirectory = _iphone.GetDirectoryBuffer(strDestPath, hDirecorty);
                    if (!string.IsNullOrEmpty(childDirectory))
                    {
                        FolderFileInfo = new List<IPhoneFileInfo>();
                        // The whole top-level listing is gathered here before any file goes to
                        // DeleteJunkFile, so nothing is deleted while this handle is still being
                        // read.
                        List<IPhoneFileInfo> sharedSpaceFolderFile = new List<IPhoneFileInfo>();
                        while (childDirectory != null)
                        {
                            // The . and .. entries point back at this folder and its parent, so
                            // they are dropped.
                            if (childDirectory != "." && childDirectory != "..")
                            {
                                // Checked only for real entries, so once IsSkip is set the loop
                                // ends at the next real name and the rest of the listing is not
                                // processed.
                                if (IsSkip)
                                {
                                    break;
                                }
                                try
                                {
                                    IPhoneFileInfo item = _iphone.GetItemsInDirectoryInfo(strDestPath, hDirecorty, childDirectory);
                                    if (item != null)
                                        sharedSpaceFolderFile.Add(item);
                                }
                                catch (Exception ex)
                                {
                                    // One entry whose info cannot be read stops the whole item,
                                    // not just that entry.
                                    IsSkip = true;
                                }
                            }
                            childDirectory = _iphone.ReadBuffer(hDirecorty, childDirectory, strDestPath);
                        }

                        if (sharedSpaceFolderFile != null && sharedSpaceFolderFile.Count > 0)
                        {
                            foreach (IPhoneFileInfo childDirectoryInfo in sharedSpaceFolderFile)
                            {
                                if (IsSkip)
                                    break;
                                if (childDirectoryInfo.Type == FileType.File)
                                {
                                    // Files whose name contains .sqlitedb are held back only at
                                    // this top level; for example cache.sqlitedb-wal is kept here,
                                    // but the same name one folder deeper goes to DeleteJunkFile.
                                    if (!string.IsNullOrEmpty(childDirectoryInfo.Name))
                                        if (!childDirectoryInfo.Name.Contains(".sqlitedb"))
                                            if (DeleteJunkFile(childDirectoryInfo.Path))
                                                OnDeleteJunkFile(childDirectoryInfo.Name, childDirectoryInfo.Size);
                                }
                                if (childDirectoryInfo.Type == FileType.Folder)
                                    FolderFileInfo.Add(childDirectoryInfo);
                            }
                        }
                    }

                    // The handle is closed before descending, so the recursion below does not hold
                    // it.
                    _iphone.CloseDirectory(hDirecorty);
                    // Level 0 marks the first descent; recursive calls pass 1.
                    ScanChildDirectoryInfo(FolderFileInfo, 0);
                }
                catch (Exception ex)
                {
                    LogMessager.Write(String.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),
                        LogMessager.LogMessageType.Error);
                }
            }
            else
            {
                LogMessager.WriteInfo("Path does not exist!");
            }
        }

        /// <summary>
        /// 扫描子目录
        /// </summary>
        /// <param name="FolderFileInfo"></param>
        private void ScanChildDirectoryInfo(List<IPhoneFileInfo> FolderFileInfo, int level)
        {
            if (FolderFileInfo != null && FolderFileInfo.Count > 0)
            {
                foreach (IPhoneFileInfo childDirectory in FolderFileInfo)
                {
                    if (IsSkip)
                        return;
                    // Each child path is resolved to a full device path again before opening, as
                    // at the top level.
                    string innerFolderPath = _iphone.GetFullPath(childDirectory.Path);
                    IntPtr innerhDic = _iphone.GetDirectoryHandle(innerFolderPath);
                    if (innerhDic != IntPtr.Zero)
                    {
                        // Recorded before the listing is read, so a folder that later fails to
                        // enumerate is still listed here.
                        _folderPath.Add(childDirectory.Path);
                        List<IPhoneFileInfo> innerFolder = new List<IPhoneFileInfo>();
                        try
                        {
                            String innerChildDirectory = _iphone.GetDirectoryBuffer(innerFolderPath, innerhDic);
                            if (!string.IsNullOrEmpty(innerChildDirectory))
                            {
                                while (innerChildDirectory != null)
                                {
                                    if (innerChildDirectory != "." && innerChildDirectory != "..")
                                    {
                                        if (IsSkip)
                                            break;
                                        IPhoneFileInfo innerObj = _iphone.GetItemsInDirectoryInfo(innerFolderPath, innerhDic, innerChildDirectory);
                                        if (innerObj != null)
                                        {
                                            // Unlike the top level, files here go to
                                            // DeleteJunkFile while the directory is still being
                                            // enumerated.
                                            if (innerObj.Type == FileType.File)
                                                if (DeleteJunkFile(innerObj.Path))
                                                    OnDeleteJunkFile(innerObj.Name, innerObj.Size);
                                            if (innerObj.Type == FileType.Folder)
                                                innerFolder.Add(innerObj);
                                        }
                                    }
                                    innerChildDirectory = _iphone.ReadBuffer(innerhDic, innerChildDirectory, innerFolderPath);
                                }
                            }
                            // Closed before the recursive call below, so in a normal pass the
                            // parent's handle is already released when a child folder is opened.
                            _iphone.CloseDirectory(innerhDic);
                        }
                        catch (Exception ex)
                        {
                            LogMessager.Write(String.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),
                                LogMessager.LogMessageType.Error);
                        }
                        // innerFolder is declared outside the try, so subfolders found before an
                        // exception are still descended into.
                        if (innerFolder != null && innerFolder.Count > 0)
                        {
                            // Recursion depth follows folder nesting: for /Downloads/a/b/c, a is
                            // opened in the level 0 call, then b and c each in their own level 1
                            // call.
                            ScanChildDirectoryInfo(innerFolder, 1);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 释放cache list
        /// </summary>
        public override void DisposableCaches()
        {
            // Clears the results but leaves _folderPath and _iphone untouched.
            if (ScanFileList != null)
                ScanFileList.Clear();
        }

        /// <summary>
        /// 删除垃圾文件，如果不是清理，则不会真删除
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public override bool DeleteJunkFile(String filePath)
        {
            // Without a device no delete is attempted, and the false result keeps the file from
            // being reported.
            if (_iphone == null)
                return false;
            // When IsRealDelete is false the file stays on the device but true is still returned,
            // so a scan-only pass still reports it; a 2048-byte a.tmp yields
            // OnDeleteJunkFile("a.tmp", 2048).
            if (IsRealDelete)
            {
                try
                {
                    _iphone.DeleteFile(filePath);
                }
                catch
                {
                    // A failed device delete returns false, so the caller skips OnDeleteJunkFile
                    // for that file.
                    return false;
                }
            }
            return true;
        }
    }
}
