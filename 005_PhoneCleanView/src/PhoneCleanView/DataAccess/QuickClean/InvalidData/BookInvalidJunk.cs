/*
 * Finds PDF and EPUB files directly inside the device's /Books folder that the device's
 * Books.plist does not list, and deletes the ones the user leaves checked. A scan copies
 * /Books/Books.plist into a temporary folder derived from the device serial number and reads each
 * book entry's Path value into _bookPlistName. It then lists the folder's entries and passes each
 * plain file to a filter that keeps a pdf or epub whose file name equals no listed Path. Kept
 * files go into the inherited ScanFileList, with running count and size notices. Cleaning needs a
 * prior scan, because it returns at once while _iphone is unset; it deletes each checked entry by
 * its device path and records skipped, missing or failing files in CleanFailedList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IPhoneConnector;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using ToolsHelper.Plist;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.QuickClean.InvalidData
{
    public class BookInvalidJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// 手机连接对象
        /// </summary>
        private IPhoneConnector.IPhone _iphone;

        /// <summary>
        /// 扫描路径列表
        /// </summary>
        private string[] _scanPathList = { "/Books" };

        /// <summary>
        /// 当前扫描路径
        /// </summary>
        private string _scanPath = "";

        /// <summary>
        /// 临时文件存储路径
        /// </summary>
        private string _tempPath = "";

        /// <summary>
        /// 本地Plist路径
        /// </summary>
        private string _localPlistPath = "";

        /// <summary>
        /// iOS书籍目录
        /// </summary>
        private List<String> _bookPlistName;

        /// <summary>
        /// 扫描文件夹路径
        /// </summary>
        private List<String> _folderPath = new List<string>();

        #region Read Books Plist
        /// <summary>
        /// 查询书籍PList
        /// </summary>
        /// <param name="plistPath">路径</param>
        private void QueryBookPlistData(String plistPath)
        {
            // Each call starts a fresh name list, so names from an earlier read never carry over.
            // If the plist copy fails and this method is not reached, DetermineIsinvalid sees the
            // list from the last successful read, or null before any read.
            _bookPlistName = new List<String>();
            LogMessager.WriteInfo("--------------Query Book Plist Datas---------------");
            Dictionary<String, Object> FPlist = null;
            try
            {
                //读取书籍Plist文件
                if (File.Exists(plistPath))
                {
                    // The cast yields null when the plist root is not a dictionary, and the null
                    // check below treats that like a missing or unreadable file: the method ends
                    // with an empty list.
                    FPlist = PListReadWrite.readPlist(plistPath) as Dictionary<String, Object>;
                }
            }
            catch (Exception exp)
            {
                FPlist = null;
                LogMessager.WriteInfo("Read Book Plist is Failed:" + exp.ToString());
            }
            if (FPlist != null)
            {
                if (FPlist.ContainsKey("Books"))
                {
                    // The Books value must be a List<object>. This cast sits outside the try
                    // above, so any other type throws out of the method.
                    List<object> boolList = (List<object>)FPlist["Books"];
                    if (boolList != null)
                    {
                        // The foreach casts each entry to Dictionary<string, object>, so a
                        // non-dictionary entry throws here. A null entry passes the cast and is
                        // skipped by the check below.
                        foreach (Dictionary<string, object> bookItem in boolList)
                        {
                            if (bookItem != null && bookItem.Count > 0)
                            {
                                if (bookItem.ContainsKey("Path"))
                                {
                                    // Only the Path value is kept, as a string. For example, an
                                    // entry with Path "Novel.epub" adds "Novel.epub"; empty values
                                    // are dropped.
                                    String Plistname = bookItem["Path"].ToString();
                                    if (!string.IsNullOrEmpty(Plistname))
                                    {
                                        _bookPlistName.Add(Plistname);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            LogMessager.WriteInfo("--------------Query Book Plist Datas End---------------");
        }

        /// <summary>
        /// 获取本地文件路径
        /// </summary>
        /// <param name="name">文件名称</param>
        /// <returns>本地文件路径</returns>
        private string GetLocalPath(string name)
        {
            // Any leftover file from an earlier scan is deleted, so a file at this path afterwards
            // can only come from this scan's copy. A failed delete is ignored and the same path is
            // still returned.
            string filepath = Path.Combine(_tempPath, name);
            if (File.Exists(filepath))
            {
                try
                {
                    File.Delete(filepath);
                }
                catch { }
            }
            return filepath;
        }

        /// <summary>
        /// 验证iPhone中是否存在 Books.Plist
        /// </summary>
        /// <returns>true 存在 false 不存在</returns>
        private bool CheckBookPlist()
        {
            bool result = false;
            // This must run after ScanJunkFilesData sets _tempPath. The path is stored in a field
            // so the scan can hand it to QueryBookPlistData next.
            _localPlistPath = GetLocalPath("Books.plist");
            //Books.plist书籍plist文件
            string bookPlist = "/Books/Books.plist";
            // A missing plist returns false, so the scan skips reading names and keeps whatever
            // _bookPlistName already holds.
            if (_iphone.ItemExists(bookPlist))
            {
                try
                {
                    // Copy failures are logged and reported as false instead of being thrown.
                    _iphone.CopyFileFromDevice(bookPlist, _localPlistPath);
                    result = true;
                }
                catch (Exception ex)
                {
                    result = false;
                    LogMessager.WriteDebug(string.Format("copy BookDB File from Device error!---StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                }
            }
            else
            {
                LogMessager.WriteInfo("Book Plist Is Not Exist!");
            }
            return result;
        }
        #endregion
        /// <summary>
        /// 扫描无效书籍文件
        /// </summary>
        /// <param name="iphone"></param>
        public override void ScanJunkFilesData(IPhoneConnector.IPhone iphone)
        {
            // The connection is kept in a field because the helper methods and the later
            // CleanJunkFilesData all read it.
            _iphone = iphone;
            if (_iphone != null)
            {
                // An existing list is not cleared, so new matches are appended after any entries
                // already in it.
                if (ScanFileList == null)
                {
                    ScanFileList = new List<ScanFileInfo>();
                }
                for (int i = 0; i < _scanPathList.Length; i++)
                {
                    _scanPath = _scanPathList[i];
                    string seasonId = _iphone.DeviceBaseInfo.SerialNumber;
                    // The temp folder comes from the device serial number and the InvalidData
                    // name, so each device gets its own place for the copied plist.
                    _tempPath = ToolsHelperView.CreateLargeDataTempForder(seasonId, "InvalidData");
                    // Names must be loaded before the folder is listed, because each file is
                    // tested against _bookPlistName as it is added.
                    if (CheckBookPlist())
                    {
                        QueryBookPlistData(_localPlistPath);
                    }
                    // This runs whether or not the plist was read. When _bookPlistName is null or
                    // empty, every pdf or epub file found counts as invalid.
                    ScanDirectoryInfo(_scanPath);
                }
            }
            // Completion is signalled even when no device was given.
            NoticeScanComplete();
        }

        /// <summary>
        /// 根据传入的文件夹路径扫描文件夹下的文件
        /// </summary>
        /// <param name="scanPath">要扫描的文件夹路径</param>
        private void ScanDirectoryInfo(string scanPath)
        {
            String fullPath = _iphone.GetFullPath(scanPath);
            IntPtr searchHandle = _iphone.GetDirectoryHandle(fullPath);
            // A zero handle means the folder could not be opened, and the only result is a log
            // line.
            if (searchHandle != IntPtr.Zero)
            {
                try
                {
                    // The first name comes from GetDirectoryBuffer and each later one from
                    // ReadBuffer. A null name ends the listing, and an empty first name means
                    // there is nothing to read.
                    string tmpFileName = _iphone.GetDirectoryBuffer(fullPath, searchHandle);
                    if (!string.IsNullOrEmpty(tmpFileName))
                    {
                        List<IPhoneFileInfo> folderDebrisInfoList = new List<IPhoneFileInfo>();
                        while (tmpFileName != null)
                        {
                            // The current and parent entries are stepped over without being
                            // collected.
                            if (tmpFileName == "." || tmpFileName == "..")
                            {
                                tmpFileName = _iphone.ReadBuffer(searchHandle, tmpFileName, fullPath);
                                continue;
                            }
                            // A skip request ends the listing here. The processing loop below
                            // checks the same flag before each item.
                            if (IsSkip)
                            {
                                break;
                            }
                            // Entries are gathered first and filtered afterwards, so TotalCount
                            // can be set from the full count before progress is reported.
                            IPhoneFileInfo info = _iphone.GetItemsInDirectoryInfo(fullPath, searchHandle, tmpFileName);
                            if (info != null)
                            {
                                folderDebrisInfoList.Add(info);
                            }
                            tmpFileName = _iphone.ReadBuffer(searchHandle, tmpFileName, fullPath);
                        }
                        if (folderDebrisInfoList != null && folderDebrisInfoList.Count > 0)
                        {
                            //设置小范围进度条计数
                            CurrCount = 0;
                            // TotalCount counts every collected entry, folders and excluded files
                            // included, while CurrCount rises only for files passed on. For
                            // example, 10 entries of which 4 qualify end at 40 percent.
                            TotalCount = folderDebrisInfoList.Count;
                            foreach (var devfile in folderDebrisInfoList)
                            {
                                if (IsSkip)
                                {
                                    break;
                                }
                                // Only plain files are considered, and names containing .sqlitedb
                                // are excluded before the pdf/epub test. Folders are never
                                // entered, so the scan covers one level.
                                if (devfile.Type == FileType.File && !string.IsNullOrEmpty(devfile.Name) && !devfile.Name.Contains(".sqlitedb"))
                                {
                                    ScanFileAddUpToList(devfile);
                                    CurrCount++;
                                    ProgressVal = (double)CurrCount / TotalCount * 100;
                                    NoticeProgressMessage(ProgressVal);
                                }
                            }
                        }
                    }
                    _iphone.CloseDirectory(searchHandle);
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                }
            }
            else
            {
                LogMessager.WriteInfo("Path does not exist!");
            }
        }

        /// <summary>
        /// 扫描文件累加文件大小
        /// </summary>
        /// <param name="iphoneFileInfo"></param>
        private void ScanFileAddUpToList(IPhoneFileInfo iphoneFileInfo)
        {
            var syncpath = iphoneFileInfo.Path;
            // Only files the filter marks invalid are counted and listed; other files produce no
            // notice.
            if (DetermineIsinvalid(syncpath))
            {
                NoticeTipMessage(iphoneFileInfo.Name);
                // FileCount and FileSize are running totals over the whole scan, and
                // NoticeFileCountAndSize receives these cumulative values.
                FileCount++;
                FileSize += iphoneFileInfo.Size;
                ScanFileInfo info = new ScanFileInfo();
                // FileName takes the full device path when there is one and falls back to the bare
                // name. FilePath always holds the path that cleaning deletes by.
                if (!string.IsNullOrEmpty(iphoneFileInfo.Path))
                {
                    string fileName = iphoneFileInfo.Path;
                    info.FileName = fileName;
                }
                else
                {
                    info.FileName = iphoneFileInfo.Name;
                }
                info.FilePath = iphoneFileInfo.Path;
                info.FileSize = iphoneFileInfo.Size;
                ScanFileList.Add(info);
                FileTotalCount++;
                NoticeFileTotalCount();
                NoticeFileCountAndSize(FileCount, 0, FileSize);
            }
        }

        /// <summary>
        /// 查询需要过滤的同步文件
        /// </summary>
        /// <param name="syncFilePath">文件路径</param>
        /// <returns>true:需要过滤，false：不过滤</returns>
        private bool DetermineIsinvalid(string syncFilePath)
        {
            bool result = true;
            // fileName is the last path segment. For example, "/Books/Novel.EPUB" gives
            // "Novel.EPUB" and the extension ".EPUB".
            string fileName = Path.GetFileName(syncFilePath);
            string houzui = Path.GetExtension(syncFilePath);
            // The lower-cased extension only has to end with pdf or epub, so ".EPUB" and ".Pdf"
            // pass. Any other extension returns false and the file is left alone.
            if (houzui.ToLower().EndsWith("pdf") || houzui.ToLower().EndsWith("epub"))
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    if (_bookPlistName != null && _bookPlistName.Count > 0)
                    {
                        //存在与plist中同名文件的无效文件
                        foreach (var scanInfo in _bookPlistName)
                        {
                            // string.Equals here is ordinal and case-sensitive, and it compares
                            // against the whole stored Path value. A match means the plist lists
                            // this book, so it is not junk.
                            if (string.Equals(fileName, scanInfo.ToString()))
                            {
                                result = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // With no names loaded, every pdf or epub file is reported as invalid.
                        result = true;
                    }
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        public override void CleanJunkFilesData()
        {
            // Without a prior scan there is no device, so the method returns without sending the
            // clean-complete notice.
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
                // Only entries the user left checked are deleted; ChangeFilesCheckStatus can set
                // all of them at once.
                List<ScanFileInfo> checkedFileList = ScanFileList.FindAll(f => f.IsCheck == true);
                if (checkedFileList != null && checkedFileList.Count > 0)
                {
                    CurrCount = 0;
                    TotalCount = checkedFileList.Count;
                    foreach (ScanFileInfo checkedFile in checkedFileList)
                    {
                        //清理被跳过时添加清理失败的文件，该文件显示为skip
                        if (IsSkip)
                        {
                            // Once a skip is requested, each remaining checked file is recorded as
                            // a failure with the skip reason instead of being deleted, so the
                            // failure list still accounts for every checked file.
                            CleanFailCount++;
                            CleanFailInfo failinfo = new CleanFailInfo();
                            failinfo.FileName = checkedFile.FileName;
                            failinfo.FileSize = checkedFile.FileSize;
                            failinfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                            CleanFailedList.Add(failinfo);
                            continue;
                        }
                        try
                        {
                            // Existence is checked first, so a file that vanished since the scan
                            // is recorded with the not-exist reason instead of the unknown one.
                            if (_iphone.ItemExists(checkedFile.FilePath))
                            {
                                NoticeTipMessage(checkedFile.FileName);
                                _iphone.DeleteItem(checkedFile.FilePath);
                                // Progress counts successful deletions only, measured against
                                // TotalCount of all checked files.
                                CurrCount++;
                                ProgressVal = (double)CurrCount / TotalCount * 100;
                                NoticeProgressMessage(ProgressVal);
                                // Each deletion reports one file and its own size, not running
                                // totals.
                                NoticeFileCountAndSize(1, 0, checkedFile.FileSize);

                            }
                            else
                            {
                                CleanFailCount++;
                                CleanFailInfo failinfo = new CleanFailInfo();
                                failinfo.FileName = checkedFile.FileName;
                                failinfo.FileSize = checkedFile.FileSize;
                                failinfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                                CleanFailedList.Add(failinfo);
                                LogMessager.WriteInfo(string.Format("{0} does not exist!", checkedFile.FilePath));
                                NoticeTipMessage(checkedFile.FilePath + " path does not exist!");
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception from the existence check or the delete is recorded with
                            // the unknown reason, and the loop moves on to the next file.
                            CleanFailCount++;
                            CleanFailInfo failinfo = new CleanFailInfo();
                            failinfo.FileName = checkedFile.FileName;
                            failinfo.FileSize = checkedFile.FileSize;
                            failinfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");
                            CleanFailedList.Add(failinfo);
                        }
                    }
                    // A full garbage collection follows the loop, but only when at least one file
                    // was checked.
                    GC.Collect();
                }
            }
            // This is sent whether or not anything was checked or deleted.
            NoticeCleanComplete();
        }

        /// <summary>
        /// 文件勾选状态改变时
        /// </summary>
        /// <param name="isChecked"></param>
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // A null argument counts as checked: null or true selects every scanned file, and
            // false clears them all.
            bool check = !isChecked.HasValue || isChecked.Value;
            if (ScanFileList != null)
            {
                foreach (var tmpFile in ScanFileList)
                {
                    tmpFile.IsCheck = check;
                }
            }
        }
    }
}
