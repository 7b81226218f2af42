/*
 * Scans three fixed thumbnail and artwork cache folders on a connected device and hands every file
 * beneath them to DeleteJunkFile. Each file it accepts is reported through OnDeleteJunkFile.
 * ScanJunkFilesData stores the device in _iphone and calls StartScanPhotoTHMB for each root that
 * exists. That method lists the root once without recursion, then calls ScanDirectoryInfo with
 * recursion on each of the root's subfolders, and nested folders are handed on to
 * ScanChildDirectoryInfo. All these loops share the IsSkip flag, so setting it under one root also
 * cuts short the later roots, and IsRealDelete decides whether files are really removed.
 */
using IPhoneConnector;
using PhoneCleanDaemon.Model;
using System;
using System.Collections.Generic;
using ToolsHelper.SysLog;

namespace PhoneCleanDaemon.DataAccess.QuickClean
{
    /// <summary>
    /// 图片垃圾
    /// </summary>
    public class PhotosJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Collects the device path of every subfolder visited below a root, added both by
        /// ScanDirectoryInfo with recursion and by ScanChildDirectoryInfo.
        /// </summary>
        private List<string> _folderPath = new List<string>();

        /// <summary>
        /// Scanned in this order; a root that ItemExists reports missing is passed over without a
        /// log entry.
        /// </summary>
        private String[] ScanRoots = new String[] { "/DCIM/.THMB", "/iTunes_Control/iTunes/Artwork/Caches", "/Books/Thumbnails" };

        /// <summary>
        /// Set by ScanJunkFilesData and used by every other method; DeleteJunkFile refuses to work
        /// while it is null.
        /// </summary>
        private IPhone _iphone;

        /// <summary>
        /// 开始扫描指定目录
        /// </summary>
        public override void ScanJunkFilesData(IPhone iphone)
        {
            LogMessager.WriteInfo("Start scan photoJunk.");
            _iphone = iphone;
            if (_iphone != null)
            {
                // Created only when absent, so an existing list is reused rather than replaced.
                if (ScanFileList == null)
                    ScanFileList = new List<ScanFileInfo>();
                for (int i = 0; i < ScanRoots.Length; i++)
                {
                    // Each root is checked for existence first, so a device without
                    // /Books/Thumbnails, for example, only scans the other two.
                    if (_iphone.ItemExists(ScanRoots[i]))
                    {
                        StartScanPhotoTHMB(ScanRoots[i]);
                    }
                }
            }
            else
            {
                LogMessager.WriteInfo("scan photojunk iphone object is null.");
            }
            // Sent whether or not a device was given, so the caller hears that this item finished.
            NoticeScanComplete();
        }

        /// <summary>
        /// 开始图片空间文件扫描
        /// </summary>
        private void StartScanPhotoTHMB(String _scanPath)
        {
            // The non-recursive call handles files lying directly in the root and returns the
            // root's immediate subfolders; null means the root could not be opened or listed.
            List<IPhoneFileInfo> lstPhotoFolder = ScanDirectoryInfo(_scanPath, false);
            if (lstPhotoFolder != null && lstPhotoFolder.Count > 0)
            {
                // Each subfolder is scanned with recursion on, so its whole subtree is walked;
                // /DCIM/.THMB holding F1 with F1/F2 gives one ScanDirectoryInfo call for F1 and a
                // ScanChildDirectoryInfo pass for F2.
                for (int t = 0; t < lstPhotoFolder.Count; t++)
                {
                    IPhoneFileInfo childDirectory = lstPhotoFolder[t];
                    // Checked before each subfolder, so a skip raised in one subtree leaves the
                    // rest of this root unscanned.
                    if (IsSkip)
                        return;
                    try
                    {
                        ScanDirectoryInfo(childDirectory.Path, true);
                    }
                    catch (Exception ex)
                    {
                        // An exception escaping one subtree stops this root and, through IsSkip,
                        // leaves the later roots with no files processed.
                        IsSkip = true;
                    }
                }
            }
        }

        /// <summary>
        /// 扫描指定目录下的文件
        /// </summary>
        /// <param name="scanPath"></param>
        /// <param name="isRecursion"></param>
        /// <returns></returns>
        private List<IPhoneFileInfo> ScanDirectoryInfo(String scanPath, bool isRecursion)
        {
            // Returned as is: null when nothing could be listed, otherwise the folders found,
            // which only the non-recursive caller uses.
            List<IPhoneFileInfo> FolderFileInfo = null;
            String strDestPath = _iphone.GetFullPath(scanPath);
            IntPtr hDirecorty = _iphone.GetDirectoryHandle(strDestPath);
            if (hDirecorty != IntPtr.Zero)
            {
                try
                {
                    String childDirectory = _iphone.GetDirectoryBuffer(strDestPath, hDirecorty);
                    if (!string.IsNullOrEmpty(childDirectory))
                    {
                        // Only recursive calls record the folder path, so the roots in ScanRoots
                        // are never added.
                        if (isRecursion)
                            _folderPath.Add(scanPath);
                        FolderFileInfo = new List<IPhoneFileInfo>();

                        while (childDirectory != null)
                        {
                            if (childDirectory != "." && childDirectory != "..")
                            {
                                // Once IsSkip is set the listing ends at the next real entry, so
                                // later calls return an empty list rather than null.
                                if (IsSkip)
                                {
                                    break;
                                }
                                try
                                {
                                    // Files go to DeleteJunkFile during enumeration with no name
                                    // filter, so every file under the roots is a candidate.
                                    IPhoneFileInfo item = _iphone.GetItemsInDirectoryInfo(strDestPath, hDirecorty, childDirectory);
                                    if (item != null)
                                    {
                                        if (item.Type == FileType.File)
                                            if (DeleteJunkFile(item.Path))
                                                OnDeleteJunkFile(item.Name, item.Size);
                                        if (item.Type == FileType.Folder)
                                            FolderFileInfo.Add(item);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A single unreadable entry marks the whole item skipped.
                                    IsSkip = true;
                                }
                            }
                            childDirectory = _iphone.ReadBuffer(hDirecorty, childDirectory, strDestPath);
                        }
                    }

                    // Closed before any recursion, so the walk into child folders does not hold
                    // this handle.
                    _iphone.CloseDirectory(hDirecorty);
                    // With isRecursion false the folders are only returned, and StartScanPhotoTHMB
                    // decides the next step.
                    if (isRecursion)
                        ScanChildDirectoryInfo(FolderFileInfo);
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
            return FolderFileInfo;
        }

        private void ScanChildDirectoryInfo(List<IPhoneFileInfo> FolderFileInfo)
        {
            if (FolderFileInfo != null && FolderFileInfo.Count > 0)
            {
                foreach (IPhoneFileInfo childDirectory in FolderFileInfo)
                {
                    // Checked per folder, so a skip ends this level, and each caller's loop
                    // returns in turn at its own check.
                    if (IsSkip)
                        return;
                    string innerFolderPath = _iphone.GetFullPath(childDirectory.Path);

                    IntPtr innerhDic = _iphone.GetDirectoryHandle(innerFolderPath);
                    if (innerhDic != IntPtr.Zero)
                    {
                        // Recorded as soon as the handle opens, before its entries are read.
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
                            // Closed before the recursive call below, so the parent's handle is
                            // released before a child folder is opened.
                            _iphone.CloseDirectory(innerhDic);
                        }
                        catch (Exception ex)
                        {
                            LogMessager.Write(String.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),
                                LogMessager.LogMessageType.Error);
                        }
                        // innerFolder is declared outside the try, so subfolders gathered before
                        // an exception are still walked.
                        if (innerFolder != null && innerFolder.Count > 0)
                        {
                            ScanChildDirectoryInfo(innerFolder);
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
            // ScanRoots becomes null here, so ScanJunkFilesData must not run again on this
            // instance after the caches are disposed.
            if (ScanRoots != null && ScanRoots.Length > 0)
                ScanRoots = null;
            if (ScanFileList != null && ScanFileList.Count > 0)
            {
                ScanFileList.Clear();
            }
        }

        /// <summary>
        /// 删除垃圾文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public override bool DeleteJunkFile(String filePath)
        {
            // Logged and refused when ScanJunkFilesData has not assigned a device.
            if (_iphone == null)
            {
                LogMessager.WriteInfo("PhotosJunk delete failed.the iphone object is null.");
                return false;
            }
            // Without IsRealDelete nothing is removed but true is returned, so a preview scan
            // still reports each file and its size.
            if (IsRealDelete)
            {
                try
                {
                    _iphone.DeleteFile(filePath);
                }
                catch
                {
                    // A failed delete returns false, and the caller then does not report the file.
                    return false;
                }
            }
            return true;
        }
    }
}
