/*
 * Reads and deletes Safari tab records held in a device file, choosing the format by the phone's
 * major iOS version. Version 10 and later use a SQLite tabs table; earlier versions use a binary
 * plist whose SafariStateDocuments list is parsed into dictionaries. Both readers build one
 * SuspendStateModel per tab, each holding a single PageEntriesList entry whose size is the
 * Encoding.Default byte count of its text fields. Progress, sizes and counts are reported through
 * inherited events. The plist delete path edits the root dictionary kept by the previous read,
 * removes documents by reference and then rewrites the file, so a read must come first.
 */
using IPhoneConnector;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ToolsHelper.Plist;
using System.IO;
using System.Data.SQLite;
using System.Data;
using PhoneCleanView.DataAccess.DataBaseParse;
using PhoneCleanView.DataAccess.Parsers;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.DataAccess.DeepClean.InternetClean.BrowsingHistoryDB
{
    /// <summary>
    /// Manage Suspend State Document
    /// </summary>
    public class SuspendStateManage : AbstractDataDB
    {
        /// <summary>
        /// Device connection: its version picks the database or the plist format, and its plist
        /// conversion methods are needed to read and write the plist file.
        /// </summary>
        private IPhone _iphone = null;

        /// <summary>
        /// Root dictionary of the plist, set by ReadHistoryPlistFile or EraseBrosingHistoryPlist;
        /// RemoveDocumentsContent edits it in place and WriteSupendStateData serializes it.
        /// </summary>
        private Dictionary<string, object> _suspendDic;

        private string _deviceUUID = "";

        private string _suspendStatePath = "";
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="iphone">静态的电话对象</param>
        /// <param name="FilePath">_suspendStatePath文件路径</param>
        public SuspendStateManage(IPhone iphone, string FilePath)
        {
            // A null phone is accepted here, but the version checks and plist conversions below
            // dereference it.
            _iphone = iphone;
            _suspendStatePath = FilePath;
            // The same path also goes into the inherited dbPath, which the database methods reach
            // through OpenDBCon.
            dbPath = FilePath;
            if (_iphone != null)
            {
                _deviceUUID = _iphone.DeviceBaseInfo.DeviceUuid;
            }
        }
        /// <summary>
        /// 读取浏览历史记录
        /// </summary>
        /// <returns></returns>
        public List<SuspendStateModel> ReadSuspendStatebplist()
        {
            // Only the major version is compared: "10.3.1" gives 10 and takes the database path,
            // while "9.3.5" gives 9 and takes the plist path. new Version throws on a string it
            // cannot parse.
            var productVersion = new Version(_iphone.DeviceBaseInfo.ProductVersion);
            if (productVersion.Major >= 10)
            {
                return ReadHistoryDBFile();
            }
            else
            {
                return ReadHistoryPlistFile();
            }
        }

        private List<SuspendStateModel> ReadHistoryDBFile()
        {
            // Reads every row of the tabs table into a model with one entry, reporting progress
            // and size per row; it returns an empty list if the database does not open.
            List<SuspendStateModel> suspendStateList = new List<SuspendStateModel>();
            bool isOpen = OpenDBCon();
            if (isOpen == true)
            {
                // Returns null rather than an empty list when skipping is already requested once
                // the connection is open.
                if (IsSkip == true)
                {
                    return null;
                }
                _currCount = 0;
                // The total is counted before reading so progress can be a percentage: with 4
                // rows, the third row reports 3 / 4 * 100 = 75.
                _totalCount = GetHistoryCount();
                var sql = "SELECT id,uuid,title,url,user_visible_url,order_index,last_viewed_time FROM tabs";
                using (SQLiteCommand cmd = new SQLiteCommand(sql, dbConnection))
                {
                    using (SQLiteDataReader sdr = cmd.ExecuteReader())
                    {
                        if (sdr.HasRows)
                        {
                            while (sdr.Read())
                            {
                                if (IsSkip == true)
                                {
                                    break;
                                }
                                // The entry size is the byte count of the title plus the
                                // user-visible URL under Encoding.Default; for the title "News"
                                // and the URL "a.com" in a single-byte code page that is 4 + 5 =
                                // 9.
                                long sizeBit = 0;
                                SuspendStateModel browserItem = new SuspendStateModel();
                                List<PageEntriesList> entriesList = new List<PageEntriesList>();
                                PageEntriesList entriesItem = new PageEntriesList();
                                browserItem.HistoryId = sdr.GetInt32(0);
                                browserItem.DocumentTitle = sdr["title"] != DBNull.Value ? sdr["title"].ToString() : "";

                                entriesItem.Title = browserItem.DocumentTitle;
                                var DocumentTitleBytes = System.Text.Encoding.Default.GetBytes(browserItem.DocumentTitle);
                                if (DocumentTitleBytes != null && DocumentTitleBytes.Length != 0)
                                {
                                    sizeBit = DocumentTitleBytes.Length;
                                }

                                // Column 6 is last_viewed_time, read as a double; the cast to uint
                                // drops the fraction, so 500000000.7 becomes 500000000 before it
                                // goes to the 2001-based timestamp helper.
                                browserItem.LastViewedTime = sdr.GetDouble(6);
                                var time = Helpers.GetDateTimeFromTimeStamp2001((uint)browserItem.LastViewedTime);
                                browserItem.LastViewedTimeStr = time.ToString("yyyy-MM-dd HH:mm:ss");

                                // Null URLs become "unknow", and for the visible URL that
                                // placeholder is then counted as 6 bytes of size.
                                browserItem.DocumentURL = sdr["url"] != DBNull.Value ? sdr["url"].ToString() : "unknow";
                                browserItem.DocumentUserVisibleURL = sdr["user_visible_url"] != DBNull.Value ? sdr["user_visible_url"].ToString() : "unknow";
                                var userVisibleUrlBytes = System.Text.Encoding.Default.GetBytes(browserItem.DocumentUserVisibleURL);
                                if (userVisibleUrlBytes != null && userVisibleUrlBytes.Length != 0)
                                {
                                    sizeBit += userVisibleUrlBytes.Length;
                                }

                                entriesItem.ForwardURL = browserItem.DocumentUserVisibleURL;
                                entriesItem.EntriesSize = sizeBit;
                                entriesList.Add(entriesItem);
                                browserItem.PageEntriesList = entriesList;
                                // Each row yields exactly one entry, so PageEntriesCount is 1 and
                                // PageEntriesSize equals sizeBit.
                                if (browserItem.PageEntriesList != null && browserItem.PageEntriesList.Count > 0)
                                {
                                    browserItem.PageEntriesCount = browserItem.PageEntriesList.Count;
                                    browserItem.PageEntriesSize = browserItem.PageEntriesList.Sum(p => p.EntriesSize);
                                }

                                suspendStateList.Add(browserItem);

                                _currCount++;
                                double progress = ((double)_currCount / (double)_totalCount) * 100;
                                NoticeProgressEvent(progress);
                                // Each row reports its own size with a count of 1 as soon as it is
                                // read.
                                NoticeDeepCleanSizeAndCountEvent(sizeBit, 1);
                            }
                        }
                    }
                }
                // The reader and the command are disposed before the connection is closed.
                CloseDBCon();
            }
            return suspendStateList;
        }
        /// <summary>
        /// 获取历史记录总数
        /// </summary>
        /// <returns></returns>
        private int GetHistoryCount()
        {
            // Needs dbConnection to be open already. COUNT(*) comes back as a 64-bit integer that
            // Convert.ToInt32 narrows, and any conversion failure gives 0.
            int count = 0;
            using (SQLiteCommand cmd = new SQLiteCommand("select Count(*) from tabs", dbConnection))
            {
                object retObj = cmd.ExecuteScalar();
                try
                {
                    count = Convert.ToInt32(retObj);
                }
                catch
                {
                    count = 0;
                }
            }
            return count;
        }
        private List<SuspendStateModel> ReadHistoryPlistFile()
        {
            // Parses the plist documents into models; a missing file, an unparsable plist or a
            // missing SafariStateDocuments key all give an empty list.
            List<SuspendStateModel> suspendStateList = new List<SuspendStateModel>();
            object obj = ReadSuspendStatePList();
            if (obj != null)
            {
                // The root is kept for the delete and write-back methods; a root that is not a
                // dictionary leaves it null, and later deletes then do nothing.
                _suspendDic = obj as Dictionary<string, object>;
                if (_suspendDic != null && _suspendDic.Count > 0 && _suspendDic.ContainsKey("SafariStateDocuments"))
                {
                    List<object> Documents = _suspendDic["SafariStateDocuments"] as List<object>;
                    if (Documents != null && Documents.Count > 0)
                    {
                        _currCount = 0;
                        // Progress counts every document, including those that produce no model,
                        // so it reaches 100 when the list finishes without a skip.
                        _totalCount = Documents.Count;
                        foreach (object item in Documents)
                        {
                            if (IsSkip == true)
                            {
                                break;
                            }
                            // Items that are not non-empty dictionaries come back null and are
                            // left out of the result.
                            SuspendStateModel suspendItem = AnalyzeSafariStateDocumentBackForwardList(item);
                            if (suspendItem != null)
                            {
                                suspendStateList.Add(suspendItem);
                            }

                            _currCount++;
                            double progress = (double)_currCount / (double)_totalCount * 100;
                            NoticeProgressEvent(progress);
                        }
                    }
                }
            }
            return suspendStateList;
        }
        /// <summary>
        /// 解析一个SafariStateDocumentBackForwardList Item
        /// </summary>
        /// <param name="DocumentItem"></param>
        /// <returns></returns>
        private SuspendStateModel AnalyzeSafariStateDocumentBackForwardList(object DocumentItem)
        {
            // Builds one model per document with a single added entry, since these document fields
            // are not part of any entry array. The size is the sum of the title, URL and UUID byte
            // counts; for example 4 + 5 + 36 = 45 for a 36-character UUID. Anything that is not a
            // non-empty dictionary gives null.
            SuspendStateModel suspendStateItem = null;
            Dictionary<string, object> DocumentDict = DocumentItem as Dictionary<string, object>;
            long sizeBit = 0;                                 //返回信息的大小
            if (DocumentDict != null && DocumentDict.Count > 0)
            {
                suspendStateItem = new SuspendStateModel();
                List<PageEntriesList> entriesList = new List<PageEntriesList>();
                var osVersion8 = new Version("8.0");
                var currOSVersion = new Version(_iphone.ProductVersion);

                if (DocumentDict.ContainsKey("SafariStateDocumentUUID"))
                {
                    // A missing UUID key leaves the default empty string, which adds nothing to
                    // the size below; this UUID is also what GetFindDocument matches on when
                    // deleting.
                    suspendStateItem.DocumentUUID = DocumentDict["SafariStateDocumentUUID"] != null ? DocumentDict["SafariStateDocumentUUID"].ToString() : "";
                }
                /*这三个憋信息在entry数组中没有，为了操作方便，手动加上去*/
                PageEntriesList entriesItem = new PageEntriesList();
                if (DocumentDict.ContainsKey("SafariStateDocumentLastViewedTime"))
                {
                    // A null value gives 0; otherwise the value is parsed from its string form and
                    // then truncated to uint, as in the database path.
                    suspendStateItem.LastViewedTime = DocumentDict["SafariStateDocumentLastViewedTime"] != null ? Convert.ToDouble(DocumentDict["SafariStateDocumentLastViewedTime"].ToString()) : 0;
                    var time = Helpers.GetDateTimeFromTimeStamp2001((uint)suspendStateItem.LastViewedTime);
                    suspendStateItem.LastViewedTimeStr = time.ToString("yyyy-MM-dd HH:mm:ss");
                }

                if (DocumentDict.ContainsKey("SafariStateDocumentTitle"))
                {
                    string title = DocumentDict["SafariStateDocumentTitle"] != null ? DocumentDict["SafariStateDocumentTitle"].ToString() : "";
                    // The title is sent to listeners as each document is parsed.
                    NoticeCallMessageEvent(title);
                    suspendStateItem.DocumentTitle = title;

                    entriesItem.Title = title;
                    var titleBytes = System.Text.Encoding.Default.GetBytes(title);
                    if (titleBytes != null && titleBytes.Length != 0)
                    {
                        sizeBit += titleBytes.Length;
                    }
                }

                if (DocumentDict.ContainsKey("SafariStateDocumentURL"))
                {
                    entriesItem.ForwardURL = DocumentDict["SafariStateDocumentURL"] != null ? DocumentDict["SafariStateDocumentURL"].ToString() : "";
                    suspendStateItem.DocumentURL = DocumentDict["SafariStateDocumentURL"] != null ? DocumentDict["SafariStateDocumentURL"].ToString() : "";
                    var forwardBytes = System.Text.Encoding.Default.GetBytes(entriesItem.ForwardURL);
                    if (forwardBytes != null && forwardBytes.Length != 0)
                    {
                        sizeBit += forwardBytes.Length;
                    }
                }

                var documentUUIDBytes = System.Text.Encoding.Default.GetBytes(suspendStateItem.DocumentUUID);
                if (documentUUIDBytes != null && documentUUIDBytes.Length != 0)
                {
                    sizeBit += documentUUIDBytes.Length;
                }

                entriesItem.EntriesSize = sizeBit;
                // Unlike the database path, the size event fires here, during the per-document
                // parse, and not in the reading loop.
                NoticeDeepCleanSizeAndCountEvent(entriesItem.EntriesSize, 1);
                entriesList.Add(entriesItem);
                suspendStateItem.PageEntriesList = entriesList;
                if (suspendStateItem.PageEntriesList != null && suspendStateItem.PageEntriesList.Count > 0)
                {
                    suspendStateItem.PageEntriesCount = suspendStateItem.PageEntriesList.Count;
                    suspendStateItem.PageEntriesSize = suspendStateItem.PageEntriesList.Sum(p => p.EntriesSize);
                }
            }
            return suspendStateItem;
        }

        /// <summary>
        /// 分析entry数组中的项,并返回一个浏览历史的缓存
        /// </summary>
        /// <param name="BackForwadObject"></param>
        /// <returns></returns>
        private List<PageEntriesList> AnalyzeEntriesContents(object BackForwadObject)
        {
            // Builds one entry for each dictionary in the document's "entries" array and reports
            // each entry's size with a count of 1; non-dictionary items are skipped.
            List<PageEntriesList> entriesList = new List<PageEntriesList>();
            if (BackForwadObject != null)
            {
                Dictionary<string, object> dict = BackForwadObject as Dictionary<string, object>;
                if (dict != null && dict.Count > 0 && dict.ContainsKey("entries"))
                {
                    List<object> list = dict["entries"] as List<object>;
                    if (list != null && list.Count > 0)
                    {
                        foreach (var obj in list)
                        {
                            PageEntriesList entry = null;
                            Dictionary<string, object> entriesDict = obj as Dictionary<string, object>;
                            if (entriesDict != null && entriesDict.Count > 0)
                            {
                                long titleSize = 0;
                                long forwardSize = 0;
                                long sizeBit;
                                entry = new PageEntriesList();
                                if (entriesDict.ContainsKey("title"))
                                {
                                    string title = entriesDict["title"] != null ? entriesDict["title"].ToString() : "";
                                    entry.Title = title;
                                    var titleBytes = System.Text.Encoding.Default.GetBytes(title);
                                    if (titleBytes != null && titleBytes.Length != 0)
                                    {
                                        titleSize = titleBytes.Length;
                                    }
                                }
                                if (entriesDict.ContainsKey("scaleIsInitial"))
                                {
                                    entry.ScaleIsInitial = entriesDict["scaleIsInitial"] != null ? Convert.ToBoolean(entriesDict["scaleIsInitial"]) : false;
                                }
                                // The URL comes from the first pair the dictionary enumerates, and
                                // only when that pair's key is empty; with any other first key the
                                // entry keeps an empty ForwardURL and adds no URL bytes.
                                if (string.IsNullOrEmpty(entriesDict.First().Key))
                                {
                                    string forward = entriesDict.First().Value != null ? entriesDict.First().Value.ToString() : "";
                                    entry.ForwardURL = forward;
                                    var forwardBytes = System.Text.Encoding.Default.GetBytes(forward);
                                    if (forwardBytes != null && forwardBytes.Length != 0)
                                    {
                                        forwardSize = forwardBytes.Length;
                                    }
                                }

                                sizeBit = titleSize + forwardSize;
                                entry.EntriesSize = sizeBit;
                                NoticeDeepCleanSizeAndCountEvent(sizeBit, 1);
                            }
                            if (entry != null)
                            {
                                // The raw entry object is kept so RemoveEntriesDict can later
                                // remove that exact object from the entries list by reference.
                                entry.EntriesObj = obj;
                                entriesList.Add(entry);
                            }
                        }
                    }
                }
            }
            return entriesList;
        }
        /// <summary>
        /// 删除操作
        /// </summary>
        /// <param name="SuspendStateList">需要删除的列表</param>
        public void DeleteBrowsingData(List<SuspendStateModel> SuspendStateList)
        {
            // A null list does nothing; an empty list still goes on to the version check.
            if (SuspendStateList == null)
            {
                return;
            }

            // Uses the same version rule as reading, so each deletion works on the format its
            // models were read from.
            var productVersion = new Version(_iphone.DeviceBaseInfo.ProductVersion);
            if (productVersion.Major >= 10)
            {
                RemoveBrowsingDB(SuspendStateList);
                return;
            }
            RemoveDocumentsContent(SuspendStateList);
        }
        private void RemoveBrowsingDB(List<SuspendStateModel> SuspendStateList)
        {
            // Deletes the selected tabs rows in a single statement and then fixes the id counter,
            // reporting totals once at the end.
            _currCount = 0;
            _totalCount = SuspendStateList.Count;

            bool isOpen = OpenDBCon();
            if (isOpen == true)
            {
                // Selection is taken from each model's first entry and not from the model's own
                // IsChecked; a model with no entries, or with a null IsChecked value, throws here.
                var listChecked = SuspendStateList.FindAll(history => history.PageEntriesList[0].IsChecked.Value);
                if (listChecked.Count > 0)
                {
                    StringBuilder sbd = new StringBuilder();
                    foreach (var item in listChecked)
                    {
                        sbd.Append(item.HistoryId);
                        sbd.Append(',');
                    }
                    string historyIdList = "";
                    if (!string.IsNullOrEmpty(sbd.ToString()))
                    {
                        // Drops the trailing comma: ids 3 and 7 build "3,7," and end as "3,7".
                        historyIdList = sbd.ToString().Remove(sbd.ToString().Length - 1, 1);
                    }

                    try
                    {
                        string sqlFrist = "";
                        string sqlSecond = "";
                        // When every listed tab is selected and the list covers every row of the
                        // table, the tables and the id counter are emptied.
                        if (listChecked.Count == _totalCount && _totalCount == GetHistoryCount())
                        {
                            // When nothing is kept, browser_windows and the whole sqlite_sequence
                            // table are emptied too, so the remaining tables start fresh together.
                            sqlFrist = "delete from tabs;delete from browser_windows";
                            sqlSecond = "delete from sqlite_sequence";
                        }
                        else
                        {
                            sqlFrist = string.Format("delete from tabs where id in({0})", historyIdList);
                            // Resets the tabs counter to the highest id left, so new ids continue
                            // after the remaining rows; the ids placed in the SQL text are
                            // integers that were read from the table.
                            sqlSecond = "update sqlite_sequence set seq = (select Max(id) from tabs) where name ='tabs'";
                        }
                        using (SQLiteCommand cmd = new SQLiteCommand(dbConnection))
                        {
                            cmd.CommandText = sqlFrist;
                            cmd.ExecuteNonQuery();

                            cmd.CommandText = sqlSecond;
                            cmd.ExecuteNonQuery();
                        }
                        // Totals for all deleted models are reported once, after both statements
                        // succeed; if either throws, nothing is reported and the error is only
                        // logged.
                        NoticeDeepCleanSizeAndCountEvent(listChecked.Sum(history => history.PageEntriesSize), listChecked.Sum(history => history.PageEntriesCount));
                    }
                    catch (Exception ex)
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo(ex.ToString());
                    }
                }
                CloseDBCon();
                // Progress is set to 100 whenever the database opened, even when nothing was
                // selected.
                NoticeProgressEvent(100);
            }
        }
        private void RemoveDocumentsContent(List<SuspendStateModel> SuspendStateList)
        {
            // Works only on the dictionary left by a previous plist read; without that read,
            // nothing is deleted or written.
            if (_suspendDic == null)
            {
                return;
            }
            if (SuspendStateList == null || SuspendStateList.Count == 0)
            {
                return;
            }
            if (_suspendDic.ContainsKey("SafariStateDocuments"))
            {
                List<object> Documents = _suspendDic["SafariStateDocuments"] as List<object>;
                if (Documents != null && Documents.Count > 0)
                {
                    _currCount = 0;
                    _totalCount = SuspendStateList.Count;
                    foreach (SuspendStateModel suspendStateItem in SuspendStateList)
                    {
                        // Once skipping is requested, each remaining model is reported as failed
                        // with the skip reason, and progress does not advance for it.
                        if (IsSkip == true)
                        {
                            CleanFailInfo CleanFail = new CleanFailInfo();
                            CleanFail.FileName = suspendStateItem.DocumentTitle;
                            CleanFail.FileSize = suspendStateItem.PageEntriesSize;
                            CleanFail.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                            CleanFailedEvent(CleanFail);
                            continue;
                        }
                        try
                        {
                            // Finds the document by UUID within the live Documents list of
                            // _suspendDic.
                            object backForwadObject = GetFindDocument(suspendStateItem, Documents);
                            if (backForwadObject == null)
                            {
                                //没有找到符合条件的项
                                CleanFailInfo cleanFail = new CleanFailInfo();
                                cleanFail.FileName = suspendStateItem.DocumentTitle;
                                cleanFail.FileSize = suspendStateItem.PageEntriesSize;
                                cleanFail.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                                CleanFailedEvent(cleanFail);
                            }

                            // Removal is by reference, so only the object found above leaves the
                            // Documents list inside _suspendDic; the file on disk is unchanged
                            // until WriteSupendStateData runs.
                            if (suspendStateItem.PageEntriesList[0].IsChecked.Value)//删除SafariStateDocuments Item
                            {
                                Documents.Remove(backForwadObject);
                                backForwadObject = null;
                                NoticeDeepCleanSizeAndCountEvent(suspendStateItem.PageEntriesSize, suspendStateItem.PageEntriesCount);
                            }
                            _currCount++;
                            double progress = (double)_currCount / (double)_totalCount * 100;
                            NoticeProgressEvent(progress);
                        }
                        catch (Exception ex)
                        {
                            //删除某一项时抛出异常，则跳到下一项
                            CleanFailInfo CleanFail = new CleanFailInfo();
                            CleanFail.FileName = suspendStateItem.DocumentTitle;
                            CleanFail.FileSize = suspendStateItem.PageEntriesSize;
                            CleanFail.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");
                            CleanFailedEvent(CleanFail);
                            ToolsHelper.SysLog.LogMessager.WriteInfo(ex.ToString());
                            continue;
                        }
                    }

                    // Writes the edited dictionary back once, after the loop, even if every item
                    // failed or was skipped.
                    WriteSupendStateData();
                }
            }
        }
        /// <summary>
        /// 找到SuspendStateManage需要删除的SafariStateDocuments下的Item
        /// </summary>
        /// <param name="SuspendStateItem">需要删除的项</param>
        /// <param name="Documents">总的项</param>
        /// <returns>找到的项</returns>
        private object GetFindDocument(SuspendStateModel SuspendStateItem, List<object> Documents)
        {
            // Scans the documents in order and returns the first one whose UUID string equals the
            // model's, or null if none does; a null UUID value compares as an empty string.
            object DocumentItem = null;
            foreach (var item in Documents)
            {
                Dictionary<string, object> DocumentDict = item as Dictionary<string, object>;
                if (DocumentDict != null && DocumentDict.Count > 0)
                {
                    if (DocumentDict.ContainsKey("SafariStateDocumentUUID"))
                    {
                        string uuid = DocumentDict["SafariStateDocumentUUID"] != null ? DocumentDict["SafariStateDocumentUUID"].ToString() : "";
                        if (SuspendStateItem.DocumentUUID == uuid)//需要找的项
                        {
                            DocumentItem = item;
                            break;
                        }
                    }
                }
            }

            return DocumentItem;
        }
        private void RemoveEntriesDict(object BackForwadObj, List<PageEntriesList> EntriesList)
        {
            // Removes each checked entry's stored object from the document's entries list by
            // reference, reporting each one's size with a count of 1; a null IsChecked throws when
            // .Value is read.
            Dictionary<string, object> DocumentDict = BackForwadObj as Dictionary<string, object>;
            if (DocumentDict != null && DocumentDict.Count > 0 && DocumentDict.ContainsKey("entries"))
            {
                List<object> EntriesObject = DocumentDict["entries"] as List<object>;
                if (EntriesObject != null && EntriesObject.Count > 0)
                {
                    foreach (PageEntriesList entries in EntriesList)
                    {
                        if (entries.IsChecked.Value)
                        {
                            EntriesObject.Remove(entries.EntriesObj);
                            NoticeDeepCleanSizeAndCountEvent(entries.EntriesSize, 1);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 回写修改的_suspendStatePath文件
        /// </summary>
        /// <returns> true成功，false失败</returns>
        public bool WriteSupendStateData()
        {
            // Serializes _suspendDic with PListReadWrite.writeBinary, passes the bytes through the
            // phone's FormatPlistFromXMLData, and replaces the file only if it already exists. It
            // returns false only when _suspendDic is null or the file write throws; an empty
            // serialization or a failed conversion is logged but still returns true.
            bool isSuccess = true;
            if (_suspendDic == null)
            {
                isSuccess = false;
            }
            if (isSuccess == true)
            {
                byte[] bytaData = PListReadWrite.writeBinary(_suspendDic);
                if (bytaData != null && bytaData.Length != 0)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Format Plist From XML Data");
                    byte[] Data = null;
                    try
                    {
                        if (_iphone != null)
                        {
                            Data = _iphone.FormatPlistFromXMLData(bytaData);
                        }

                    }
                    catch (Exception ex)
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Format Plist From XML Data Is Error. Exception:" + ex.Message);
                    }

                    if (Data != null && Data.Length != 0)
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Format Plist From XML Data End");
                        if (File.Exists(_suspendStatePath))
                        {
                            try
                            {
                                // Delete then Create replaces the contents completely; if Create
                                // or Write throws after the delete, the file is left missing and
                                // false is returned.
                                File.Delete(_suspendStatePath);
                                FileStream fs = File.Create(_suspendStatePath);
                                BinaryWriter writer = new BinaryWriter(fs);
                                writer.Write(Data);
                                writer.Close();
                                fs.Close();
                            }
                            catch (Exception ex)
                            {
                                ToolsHelper.SysLog.LogMessager.Write((string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message)), ToolsHelper.SysLog.LogMessager.LogMessageType.Warn);
                                isSuccess = false;
                            }
                        }
                    }
                    else
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Format Plist From XML Data Error!");
                    }
                }
            }
            return isSuccess;
        }
        /// <summary>
        /// 读取_suspendStatePath文件并返回一个对象
        /// </summary>
        /// <returns>string or Dictionary<string, object> or object[] or List<object> </returns>
        private object ReadSuspendStatePList()
        {
            // Returns null when the path is empty, the file is missing or the phone is null.
            // Otherwise it reads the whole file, converts it with FormatPlistToXMLData and parses
            // the result with PListReadWrite.readPlist, logging and returning null if either step
            // throws.
            object obj = null;
            if (string.IsNullOrEmpty(_suspendStatePath))
            {
                return null;
            }
            if (File.Exists(_suspendStatePath))
            {
                if (_iphone != null)
                {
                    FileStream fs = new FileStream(_suspendStatePath, FileMode.Open, FileAccess.ReadWrite);
                    BinaryReader reader = new BinaryReader(fs);
                    // The whole file is read in one call, so its length must fit in an int.
                    byte[] fileBytes = reader.ReadBytes((int)fs.Length);
                    reader.Close();
                    fs.Close();
                    try
                    {
                        byte[] data = _iphone.FormatPlistToXMLData(fileBytes);
                        if (data != null)
                        {
                            obj = PListReadWrite.readPlist(data);
                        }
                    }
                    catch (Exception ex)
                    {
                        obj = null;
                        ToolsHelper.SysLog.LogMessager.Write((string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message)), ToolsHelper.SysLog.LogMessager.LogMessageType.Warn);
                    }
                    return obj;
                }
            }
            return null;
        }

        /// <summary>
        /// Empties tabs unconditionally, and browser_windows and sqlite_sequence only when
        /// CheckTableExist finds them. It then runs VACUUM so SQLite rebuilds the file and the
        /// deleted rows no longer occupy its pages. Any failure is logged and the connection is
        /// still closed.
        /// </summary>
        public void EraseBrosingHistoryDB()
        {
            bool isOpen = OpenDBCon();
            if (isOpen == true)
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(dbConnection))
                    {
                        string strSql = string.Format("delete from tabs");
                        cmd.CommandText = strSql;
                        cmd.ExecuteNonQuery();

                        if (CheckTableExist("browser_windows"))
                        {
                            string delBrowserWindows = string.Format("delete from browser_windows");
                            cmd.CommandText = delBrowserWindows;
                            cmd.ExecuteNonQuery();
                        }

                        if (CheckTableExist("sqlite_sequence"))
                        {
                            string delSeqTable = string.Format("delete from sqlite_sequence");
                            cmd.CommandText = delSeqTable;
                            cmd.ExecuteNonQuery();
                        }

                        //使用Vacuum Command Free DB Size
                        cmd.CommandText = "VACUUM";
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo(ex.ToString());
                }
                CloseDBCon();
            }
        }

        /// <summary>
        /// Reads the plist again, clears every key of the root dictionary and writes it back, which
        /// leaves an empty dictionary in the file. A root that is not a dictionary leaves
        /// _suspendDic null, so the write returns false without touching the file.
        /// </summary>
        public void EraseBrosingHistoryPlist()
        {
            object obj = ReadSuspendStatePList();
            if (obj != null)
            {
                _suspendDic = obj as Dictionary<string, object>;
                if (_suspendDic != null && _suspendDic.Count > 0)
                {
                    _suspendDic.Clear();
                }
                WriteSupendStateData();
            }
        }
    }

    /// <summary>
    /// One tab or document as the readers build it; count and size are copied from PageEntriesList,
    /// and the deletes read selection from the first entry rather than from IsChecked here.
    /// </summary>
    public class SuspendStateModel
    {
        private bool? _isChecked = true;
        /// <summary>
        /// The tabs row id, used to build the delete statement; it stays 0 for plist documents.
        /// </summary>
        private int _historyId = 0;

        /// <summary>
        /// The seconds value as read, before the uint truncation that produces LastViewedTimeStr.
        /// </summary>
        private double _lastViewedTime = 0;
        private string _lastViewedTimeStr = "";

        private string _documentTitle = "";

        private string _documentURL = "";

        /// <summary>
        /// Matching key for plist deletes; it stays empty for database rows, which use HistoryId
        /// instead.
        /// </summary>
        private string _documentUUID = "";

        private string _documentUserVisibleURL = "";

        private int _pageEntriesCount = 0;

        /// <summary>
        /// Sum of the entries' EntriesSize, reported as the freed size when the model is deleted.
        /// </summary>
        private long _pageEntriesSize = 0;

        private List<PageEntriesList> _pageEntriesList;

        #region
        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool? IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        /// <summary>
        /// 浏览历史Id
        /// </summary>
        public int HistoryId
        {
            get { return _historyId; }
            set { _historyId = value; }
        }
        /// <summary>
        /// 浏览时间long
        /// </summary>
        public double LastViewedTime
        {
            get { return _lastViewedTime; }
            set { _lastViewedTime = value; }
        }
        /// <summary>
        /// 浏览时间string
        /// </summary>
        public string LastViewedTimeStr
        {
            get { return _lastViewedTimeStr; }
            set { _lastViewedTimeStr = value; }
        }
        /// <summary>
        /// 浏览历史标题
        /// </summary>
        public string DocumentTitle
        {
            get { return _documentTitle; }
            set { _documentTitle = value; }
        }
        /// <summary>
        /// 浏览历史URL
        /// </summary>
        public string DocumentURL
        {
            get { return _documentURL; }
            set { _documentURL = value; }
        }
        /// <summary>
        /// 浏览历史UUID
        /// </summary>
        public string DocumentUUID
        {
            get { return _documentUUID; }
            set { _documentUUID = value; }
        }
        /// <summary>
        /// 浏览历史visibleURL
        /// </summary>
        public string DocumentUserVisibleURL
        {
            get { return _documentUserVisibleURL; }
            set { _documentUserVisibleURL = value; }
        }
        /// <summary>
        /// 历史总数
        /// </summary>
        public int PageEntriesCount
        {
            get { return _pageEntriesCount; }
            set { _pageEntriesCount = value; }
        }
        /// <summary>
        /// 历史总大小
        /// </summary>
        public long PageEntriesSize
        {
            get { return _pageEntriesSize; }
            set { _pageEntriesSize = value; }
        }
        /// <summary>
        /// 具体每一项历史集合
        /// </summary>
        public List<PageEntriesList> PageEntriesList
        {
            get
            {
                return _pageEntriesList;
            }
            set
            {
                _pageEntriesList = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// A single history entry with its display text and byte size and, for entries parsed from an
    /// entries array, the raw plist object needed to remove it.
    /// </summary>
    public class PageEntriesList
    {
        /// <summary>
        /// Starts as true, so every entry counts as selected for deletion unless changed; the
        /// delete paths read .Value, which throws on null.
        /// </summary>
        private bool? _isChecked = true;
        private string _forwardURL = "";
        private bool _scaleIsInitial = false;
        private string _title = "";
        /// <summary>
        /// Holds the exact plist object; removal from the entries list compares it by reference.
        /// </summary>
        private object _entriesObj;
        /// <summary>
        /// Byte count of the entry's text fields under Encoding.Default, summed into the model's
        /// PageEntriesSize.
        /// </summary>
        private long _entriesSize;
        #region
        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool? IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }
        /// <summary>
        /// 浏览URL
        /// </summary>
        public string ForwardURL
        {
            get { return _forwardURL; }
            set { _forwardURL = value; }
        }
        public bool ScaleIsInitial
        {
            get { return _scaleIsInitial; }
            set { _scaleIsInitial = value; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public object EntriesObj
        {
            get { return _entriesObj; }
            set { _entriesObj = value; }
        }

        public long EntriesSize
        {
            get { return _entriesSize; }
            set { _entriesSize = value; }
        }
        #endregion
    }

}
