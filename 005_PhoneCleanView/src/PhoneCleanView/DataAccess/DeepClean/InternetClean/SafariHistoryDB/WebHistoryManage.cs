/*
 * Reads and removes Safari browsing history from a local copy that is either an SQLite database or
 * a plist file, chosen by IsHistoryDB. ReadHistoryData turns database rows or plist entries into
 * HistoryDataModel items, sizes each by its title and URL bytes and reports progress;
 * RemoveHistoryData then deletes the checked items from the same source. The plist path keeps the
 * parsed root in historydata and the raw bytes in data, and tags each entry with an ID, so plist
 * removal works only after a read on the same instance. The erase methods wipe the whole database
 * or plist at once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using PhoneCleanView.Utilities;
using PhoneCleanView.Model;
using PhoneCleanView.DataAccess.Parsers;
using ToolsHelper.Plist;
using ToolsHelper.SysLog;
using IPhoneConnector;
using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCookieDB;
using System.Data.Common;
namespace PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariHistoryDB
{
    /// <summary>
    /// Uses dbPath, dbConnection, OpenDBCon, CloseDBCon, IsSkip, the progress counters and the
    /// notice events from AbstractDataDB, since none of them is declared here.
    /// </summary>
    public class WebHistoryManage : AbstractDataDB
    {
        #region   fields

        /// <summary>
        /// Used only to convert plist bytes for reading and writing; when it is null, plist reads
        /// return nothing and plist writes skip the file.
        /// </summary>
        private IPhone _iphone;
        /// <summary>
        /// Parsed plist root; null until ReadHistoryFilesList or EraseSafariHistoryPlist parses the
        /// file, and RemoveHistoryData's plist path does nothing while it is null.
        /// </summary>
        private Dictionary<string, object> historydata = null;
        private bool _isHistoryDB;

        #endregion
      
        // The bytes of history file
        private Byte[] data = null;
        /// <summary>
        /// True selects the SQLite path in ReadHistoryData and RemoveHistoryData, false selects the
        /// plist path.
        /// </summary>
        public bool IsHistoryDB
        {
            get { return _isHistoryDB; }
            set { _isHistoryDB = value; }
        }
        #region   constructor
        /// <summary>
        /// Passes the path to the base constructor as well as setting dbPath; isDB picks database
        /// or plist handling.
        /// </summary>
        public WebHistoryManage(IPhone iphone, string historyPath, bool isDB):base(historyPath)
        {
            _iphone = iphone;
            this.dbPath = historyPath;
            this.IsHistoryDB = isDB;
        }

        /// <summary>
        /// Leaves IsHistoryDB false, so this instance takes the plist path unless the property is
        /// set later.
        /// </summary>
        public WebHistoryManage(IPhone iphone, string historyPath)
        {
            _iphone = iphone;
            this.dbPath = historyPath;
        }
        #endregion
       
        /// <summary>
        /// Needs dbConnection already open. Counts joined visit rows whose title is not null, used
        /// as the progress denominator in ReadHistoryDBFile; a result Convert.ToInt32 cannot handle
        /// becomes 0.
        /// </summary>
        private int GetHistoryCount()
        {
            int result=0;
            string sqlStr = "select Count(history_items.id) from history_items,history_visits where history_items.id = history_visits.history_item and title not null";
            using (SQLiteCommand sqlcmd = new SQLiteCommand(sqlStr, dbConnection))
            {
                object obj = sqlcmd.ExecuteScalar();
                try
                {
                    result = Convert.ToInt32(obj);
                }
                catch
                {
                    result = 0;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns null when the connection cannot be opened, when IsSkip is set at the start, or
        /// when the join yields no rows; otherwise one item per visit row, so a page visited three
        /// times gives three items sharing one KeyId.
        /// </summary>
        private List<HistoryDataModel> ReadHistoryDBFile()
        {
            List<HistoryDataModel> resultHistoryLst = null;
            if (OpenDBCon())
            {
                if (IsSkip) return null;
                _currCount = 0;
                _totalCount = GetHistoryCount();
                // Unlike the count query, rows without a title are included here and get an empty
                // Title.
                string sqlStr = @"select history_items.id,history_visits.id as visit_id,url,visit_time,title,visit_count,redirect_source,redirect_destination from history_items,history_visits where history_items.id = history_visits.history_item ";
                using (SQLiteCommand sqlcmd = new SQLiteCommand(sqlStr, dbConnection))
                {
                    using (var srd = sqlcmd.ExecuteReader())
                    {
                        if (srd.HasRows)
                        {
                            resultHistoryLst = new List<HistoryDataModel>();
                            while (srd.Read())
                            {
                                if (IsSkip) break;
                                long length = 0;
                                HistoryDataModel hdm = new HistoryDataModel();
                                hdm.Title = srd["title"] != DBNull.Value ? srd["title"].ToString() : "";
                                var titleBytes = System.Text.Encoding.Default.GetBytes(hdm.Title);
                                if (titleBytes != null && titleBytes.Length != 0)
                                    length = titleBytes.Length;
                                hdm.VisitCount = srd["visit_count"] != null ? Convert.ToInt32(srd["visit_count"]) : 0;
                                hdm.LastVisitedDate = srd["visit_time"] != null ? Convert.ToDouble(srd["visit_time"].ToString()) : 0.0;
                                hdm.VisitURL = srd["url"] != DBNull.Value ? srd["url"].ToString() : "unknow";
                                var urlBytes = System.Text.Encoding.Default.GetBytes(hdm.VisitURL);
                                if (urlBytes != null && urlBytes.Length != 0)
                                    length += urlBytes.Length;
                                if (hdm.LastVisitedDate > 0)
                                {
                                    try
                                    {
                                        // The cast to uint drops the fraction of the stored
                                        // timestamp; a failed conversion is logged and leaves
                                        // LastVisiteDateStr empty.
                                        var res = Helpers.GetDateTimeFromTimeStamp2001((uint)hdm.LastVisitedDate);

                                        hdm.LastVisiteDateStr = res.ToString("yyyy-MM-dd HH:mm:ss");
                                    }
                                    catch (Exception ex)
                                    {
                                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                                    }
                                  
                                }
                                hdm.FileSize = length;
                                // KeyId is the history_items id and VisitId the visit's own id;
                                // RemoveHistoryDBData deletes the visit, and the item once none of
                                // its visits is left.
                                hdm.KeyId = srd["id"] != DBNull.Value ? Convert.ToInt32(srd["id"]) : 0;
                                hdm.VisitId = srd["visit_id"] != DBNull.Value ? Convert.ToInt32(srd["visit_id"]) : 0;
                                hdm.RedirectSource = srd["redirect_source"] != DBNull.Value ? Convert.ToInt32(srd["redirect_source"]) : 0;
                                hdm.RedirectDestination = srd["redirect_destination"] != DBNull.Value ? Convert.ToInt32(srd["redirect_destination"]) : 0;
                                resultHistoryLst.Add(hdm);
                                _currCount++;
                                // Progress in percent, e.g. the 3rd row of 12 gives 25; each row
                                // also reports its size and a count of one.
                                double d = (double)_currCount / (double)_totalCount * 100;
                                this.NoticeProgressEvent(d);
                                NoticeDeepCleanSizeAndCountEvent(length, 1);
                            }
                        }
                    }
                }
                // The connection is closed only after the reader and command have been disposed.
                CloseDBCon();
            }
            return resultHistoryLst;
        }

       
        /// <summary>
        /// Dispatches on IsHistoryDB; the plist path throws when the file is missing, while the
        /// database path returns null when it cannot open.
        /// </summary>
        public List<HistoryDataModel> ReadHistoryData()
        {
            if (IsHistoryDB)
            {
                return ReadHistoryDBFile();
            }
            else
            {
               return ReadHistoryFilesList();
            }
        }


        /// <summary>
        /// Analyze WebHistory.plist
        /// </summary>
        private List<HistoryDataModel> ReadHistoryFilesList()
        {
            // Returns null when the root is not a dictionary, lacks WebHistoryDates, or that list
            // is empty; throws only when the file does not exist.
            List<HistoryDataModel> resultHistoryLst = null;
            if (File.Exists(dbPath))
            {
                object obj = ReadHistoryDataPList();
              
                if (obj != null && obj is Dictionary<string, object>)
                {
                    historydata = obj as Dictionary<string, object>;
                    if (historydata == null) return null;
                    if (historydata.ContainsKey("WebHistoryDates"))
                    {
                        object historyDatas = historydata["WebHistoryDates"];
                        if (historyDatas != null && historyDatas is List<object>)
                        {
                            List<object> lst = historydata["WebHistoryDates"] as List<object>;
                            if (lst != null && lst.Count > 0)
                            {
                                resultHistoryLst = new List<HistoryDataModel>();
                                // index numbers entries from 1 in list order and becomes both
                                // KeyId and the entry's "ID" key, which is how
                                // RemovieHistoryPlistData finds the entry again.
                                int index = 1;
                                _currCount = 0;
                                _totalCount = lst.Count;
                                foreach (var item in lst)
                                {
                                    long lenght = 0;
                                    if (IsSkip) break;
                                    HistoryDataModel hdm = new HistoryDataModel();
                                    Dictionary<string, object> dic = item as Dictionary<string, object>;
                                    //VistURL
                                    if (dic != null)
                                    {
                                        // Takes the value of the dictionary's first entry as the
                                        // URL; if that value is null, VisitURL stays empty.
                                        var ipair = dic.First();
                                        if (ipair.Value != null)
                                            hdm.VisitURL = ipair.Value.ToString();
                                    }
                                    // An empty URL gives zero bytes, so it adds nothing to the
                                    // entry's size.
                                    var urlBytes = System.Text.Encoding.Default.GetBytes(hdm.VisitURL);
                                    if (urlBytes != null && urlBytes.Length != 0)
                                        lenght = urlBytes.Length;
                                    //Title
                                    if (dic.ContainsKey("title"))
                                    {
                                        hdm.Title = dic["title"].ToString();
                                      
                                    }
                                    var titleBytes = System.Text.Encoding.Default.GetBytes(hdm.Title);
                                    if (titleBytes != null && titleBytes.Length != 0)
                                        lenght += titleBytes.Length;
                                    //VisitCount
                                    if (dic.ContainsKey("visitCount"))
                                    {
                                        hdm.VisitCount = Convert.ToInt32(dic["visitCount"]);
                                    }
                                    //LastVisiteDate
                                    try
                                    {
                                        // A date that cannot be converted is logged and leaves
                                        // LastVisitedDate at 0, which leads to the current-time
                                        // branch below.
                                        if (dic.ContainsKey("lastVisitedDate"))
                                        {
                                            hdm.LastVisitedDate = dic["lastVisitedDate"] != DBNull.Value ? Convert.ToDouble(dic["lastVisitedDate"].ToString()) : 0.0;
                                        }
                                    }
                                    catch(Exception ex)
                                    {
                                        LogMessager.WriteInfo(string.Format("Get webhistorymanage lastvisiteddate failed.reson:{0},Message:{1}", dic["lastVisitedDate"].ToString(),ex.ToString()));
                                    }
                                    if (hdm.LastVisitedDate > 0)
                                    {
                                        try
                                        {
                                            DateTime lastVisiteDate = Helpers.GetDateTimeFromTimeStamp2001((uint)hdm.LastVisitedDate);
                                            hdm.LastVisiteDateStr = lastVisiteDate.ToString("yyyy-MM-dd HH:mm:ss");
                                        }
                                        catch (Exception ex)
                                        {
                                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                                        }
                                    }
                                    else
                                    {
                                        // Entries without a positive date show the current time
                                        // rather than an empty string.
                                        DateTime time = DateTime.Now;
                                        hdm.LastVisiteDateStr = time.ToString("yyyy-MM-dd HH:mm:ss");
                                    }

                                  
                                    // Writes the index into the parsed dictionary itself, so the
                                    // ID is also saved to the file if WriteBinaryHistoryPlist
                                    // later writes historydata.
                                    if (dic.ContainsKey("ID"))
                                    {
                                        dic["ID"] = index;
                                    }
                                    else
                                    {
                                        dic.Add("ID", index);
                                    }
                                    hdm.FileSize = lenght;
                                    hdm.KeyId = index;
                                    resultHistoryLst.Add(hdm);
                                    index++;
                                    _currCount++;
                                    double d = (double)_currCount / (double)_totalCount * 100;

                                    this.NoticeProgressEvent(d);
                                    NoticeDeepCleanSizeAndCountEvent(lenght, 1);
                                }
                            }
                            else
                                LogMessager.WriteInfo("HistoryContent Is Null");
                        }
                        else
                            LogMessager.WriteInfo("Verify WebHistoryDates Content No List<object>!");
                    }
                }
            }
            else
            {
                // A missing file is an exception here, unlike a file that cannot be read or
                // parsed, which yields null.
                throw new Exception("Web History plist file does not exist!");
            }
            return resultHistoryLst;
        }
       
        /// <summary>
        /// Remove history to plist
        /// </summary>
        /// <param name="HistoryDataList"></param>
        public void RemoveHistoryData(List<HistoryDataModel> HistoryDataList)
        {
            // The plist path also needs historydata from an earlier read on this instance; without
            // it nothing is removed.
            if (HistoryDataList == null) return;
            if (IsHistoryDB)
            {
                RemoveHistoryDBData(HistoryDataList);
                return;
            }
            if (historydata == null) return;
            RemovieHistoryPlistData(HistoryDataList);
        }

        /// <summary>
        /// Deletes the checked visits and each of their items that has no visit left, removes
        /// redirect links that point at deleted visits, then resets the autoincrement counters.
        /// </summary>
        private void RemoveHistoryDBData(List<HistoryDataModel> HistoryDataList)
        {
            // Only checked items are deleted; progress is not updated per item, only set to 100 at
            // the end.
            _currCount = 0;
            _totalCount = HistoryDataList.Count;
            if (OpenDBCon())
            {
                List<int> redirectIdLst = new List<int>();
                List<int> vistIdLst = new List<int>();
                // Visit ids are deduplicated so the IN list names each id once.
                List<HistoryDataModel> checkedHistoryLst = HistoryDataList.FindAll(history => {return history.IsChecked; });
                foreach (HistoryDataModel hdm in checkedHistoryLst)
                {
                    if (!vistIdLst.Contains(hdm.VisitId))
                        vistIdLst.Add(hdm.VisitId);
                   
                    if (hdm.RedirectSource !=0&&!redirectIdLst.Contains(hdm.RedirectSource))
                        redirectIdLst.Add(hdm.RedirectSource);
                    if (hdm.RedirectDestination !=0&&!redirectIdLst.Contains(hdm.RedirectDestination))
                        redirectIdLst.Add(hdm.RedirectDestination);
                }
                // With no checked visit no delete runs, but the redirect cleanup and counter reset
                // below still happen.
                if (vistIdLst.Count > 0)
                {
                    StringBuilder idStringBD = new StringBuilder();
                    foreach (int keyid in vistIdLst)
                    {
                        idStringBD.Append(keyid);
                        idStringBD.Append(',');
                    }
                    string idSource = "";
                    if (!string.IsNullOrEmpty(idStringBD.ToString()))
                    {
                        // Drops the trailing comma: visits 5 and 9 build "5,9," and then "5,9".
                        idSource = idStringBD.ToString().Remove(idStringBD.ToString().Length - 1, 1);
                    }
                    //Delete temp data
                    try
                    {
                        // Visits go first because they refer to history_items through
                        // history_item; an item goes only once none of its visits is left.
                        string sqlStrDelete = string.Format("delete from history_visits where id in({0})", idSource);
                        using (SQLiteCommand sqlcmd = new SQLiteCommand(sqlStrDelete, dbConnection))
                            sqlcmd.ExecuteNonQuery();
                        // Uses every checked KeyId, repeats included; the NOT IN clause keeps an
                        // item that still has a visit, such as one whose second visit was left
                        // unchecked.
                        sqlStrDelete = string.Format("delete from history_items where id in ({0}) and id not in (select history_item from history_visits)", string.Join(",", checkedHistoryLst.Select(h => h.KeyId)));
                        using (SQLiteCommand sqlcmd = new SQLiteCommand(sqlStrDelete, dbConnection))
                            sqlcmd.ExecuteNonQuery();
                        // Reports the summed sizes of checked items and the number of distinct
                        // visits; a failed delete is only logged and the steps below still run.
                        NoticeDeepCleanSizeAndCountEvent(checkedHistoryLst.Sum(visit => { return visit.FileSize; }), vistIdLst.Count);
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo(ex.ToString());
                    }
                  
                }
              
                // Clears redirect links that now point at visits which no longer exist.
                CheckRedirectSource();
                // Sets each table's autoincrement counter to its largest remaining id, so new rows
                // continue from there rather than after the deleted highest ids.
                string updateSql = "update sqlite_sequence set seq = (select Max(id) from history_items) where name ='history_items'";
                using (SQLiteCommand sqlcmd = new SQLiteCommand(updateSql, dbConnection))
                    sqlcmd.ExecuteNonQuery();
                updateSql = "update sqlite_sequence set seq = (select Max(id) from history_visits) where name ='history_visits'";
                using (SQLiteCommand sqlcmd = new SQLiteCommand(updateSql, dbConnection))
                    sqlcmd.ExecuteNonQuery();
                CloseDBCon();
                NoticeProgressEvent(100);
            }
        }

        /// <summary>
        /// Expects an open dbConnection, as RemoveHistoryDBData provides. Reads all visit ids, then
        /// every visit with a redirect, and sets a redirect column to NULL when the visit it names
        /// no longer exists.
        /// </summary>
        public void CheckRedirectSource()
        {
            List<UpdateSourceDistinationModel> resultLst = new List<UpdateSourceDistinationModel>();
            List<int> vistIdLst = new List<int>();
            string sqlStr = @"select id from history_visits";
            using (SQLiteCommand sqlcmd = new SQLiteCommand(sqlStr, dbConnection))
            {
                using (var srd = sqlcmd.ExecuteReader())
                {
                    while (srd.Read())
                    {
                       
                        int vistId = srd["id"] != DBNull.Value ? Convert.ToInt32(srd["id"]) : 0;
                        if (!vistIdLst.Contains(vistId))
                            vistIdLst.Add(vistId);
                    }
                }
            }
            string sqlStr1 = @"select id,redirect_source,redirect_destination from history_visits where redirect_source is not null or redirect_destination is not null";
            using (SQLiteCommand sqlcmd = new SQLiteCommand(sqlStr1, dbConnection))
            {
                using (var srd = sqlcmd.ExecuteReader())
                {
                    while (srd.Read())
                    {
                        UpdateSourceDistinationModel model = new UpdateSourceDistinationModel();
                        int vistId = srd["id"] != DBNull.Value ? Convert.ToInt32(srd["id"]) : 0;
                        int redirect_source = srd["redirect_source"] != DBNull.Value ? Convert.ToInt32(srd["redirect_source"]) : 0;
                        int redirect_destination = srd["redirect_destination"] != DBNull.Value ? Convert.ToInt32(srd["redirect_destination"]) : 0;
                        model.VistId = vistId;
                        // Only positive ids are copied; otherwise the model keeps -1, which the
                        // loop below treats as no redirect.
                        if (redirect_source>0)
                        {
                            model.RedirectSourceId = redirect_source;
                          }
                        if (redirect_destination > 0)
                        {
                            model.RedirectDestinationId = redirect_destination;
                          }
                        resultLst.Add(model);
                    }
                }
            }
            List<int> updateIdList = new List<int>();
            if (resultLst.Count > 0)
            {
                foreach (var item in resultLst)
                {
                    if (item.RedirectSourceId !=-1)
                    {
                        bool vistIdExist = false;
                        // List.Find returns 0 when nothing matches, so a missing id reads as
                        // absent: visit 7 with redirect_source 3, after visit 3 was deleted, gets
                        // redirect_source set to NULL.
                        vistIdExist = vistIdLst.Find(redirect => { return redirect == item.RedirectSourceId; }) != 0;
                        if (vistIdExist != true)
                        {
                            string sqlStrUpdate = "update history_visits set redirect_source=@redirect_source where id =@id".ToString();
                            using (SQLiteCommand sqlcmd = new SQLiteCommand(sqlStrUpdate, dbConnection))
                            {
                                sqlcmd.Parameters.AddWithValue("@redirect_source", DBNull.Value);
                                sqlcmd.Parameters.AddWithValue("@id", item.VistId);
                                sqlcmd.ExecuteNonQuery();
                            }
                        }
                    }
                    if (item.RedirectDestinationId !=-1)
                    {
                        bool vistIdExist = false;
                        vistIdExist = vistIdLst.Find(redirect => { return redirect == item.RedirectDestinationId; }) != 0;
                        if (vistIdExist != true)
                        {
                            string sqlStrUpdate = "update history_visits set redirect_destination=@redirect_destination where id =@id".ToString();
                            using (SQLiteCommand sqlcmd = new SQLiteCommand(sqlStrUpdate, dbConnection))
                            {
                                sqlcmd.Parameters.AddWithValue("@redirect_destination", DBNull.Value);
                                sqlcmd.Parameters.AddWithValue("@id", item.VistId);
                                sqlcmd.ExecuteNonQuery();
                            }
                        }
                    }
                   
                }
            }
        }

        /// <summary>
        ///  Remove history
        /// </summary>
        /// <param name="HistoryDataList"></param>
        private void RemovieHistoryPlistData(List<HistoryDataModel> HistoryDataList)
        {
            // Matches list entries to models through the "ID" key that ReadHistoryFilesList wrote;
            // entries without an ID are left in place.
            if (historydata.ContainsKey("WebHistoryDates"))
            {
                List<object> lst = historydata["WebHistoryDates"] as List<object>;
                if (lst != null && lst.Count > 0)
                {
                    double d = 0;
                    List<object> tempData = new List<object>();
                    _currCount = 0;
                    _totalCount = lst.Count;
                    // Reports the size of the whole plist file read earlier into data, with a
                    // count of 0.
                    NoticeDeepCleanSizeAndCountEvent(data.Length, 0);
                    foreach (var item in lst)
                    {
                        Dictionary<string, object> dic = item as Dictionary<string, object>;
                        if (dic != null && dic.ContainsKey("ID"))
                        {
                            int keyid = Convert.ToInt32(dic["ID"]);
                            HistoryDataModel hdmodel = HistoryDataList.Find(h=>h.KeyId == keyid);
                           // Once IsSkip is set, each remaining matched entry is reported as
                           // failed with the skip reason and not collected; entries collected
                           // before that are still removed below.
                           if (IsSkip)
                            {
                                if (hdmodel!=null)
                                {
                                    CleanFailInfo cfInfo = new CleanFailInfo();
                                    cfInfo.FileName = hdmodel.Title;
                                    cfInfo.FileSize = hdmodel.FileSize;
                                    cfInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                                    CleanFailedEvent(cfInfo);
                                }
                            }
                            else
                            {
                                if (hdmodel != null && hdmodel.IsChecked == true)
                                {
                                    // Collected rather than removed at once, since removing from
                                    // lst inside this foreach would make the enumerator throw.
                                    tempData.Add(item);
                                }
                                else
                                {
                                    // An unchecked entry is reported through CleanFailedEvent with
                                    // the not-exist reason and stays in the list.
                                    CleanFailInfo cfInfo = new CleanFailInfo();
                                    cfInfo.FileName = hdmodel.Title;
                                    cfInfo.FileSize = hdmodel.FileSize;
                                    cfInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                                    CleanFailedEvent(cfInfo);
                                }
                                _currCount++;
                                // On the last entry d keeps the previous entry's percentage; 100
                                // is sent after the list has been saved.
                                if (_currCount == _totalCount)
                                {
                                    this.NoticeProgressEvent(d);
                                    NoticeDeepCleanSizeAndCountEvent(hdmodel.FileSize, 1);
                                }
                                else
                                {
                                    d = (double)_currCount / (double)_totalCount * 100;
                                    this.NoticeProgressEvent(d);
                                    NoticeDeepCleanSizeAndCountEvent(hdmodel.FileSize, 1);
                                }
                            }
                        }
                    }
                    try
                    {
                        if (tempData != null && tempData.Count > 0)
                        {
                            foreach (var item in tempData)
                            {
                                // lst is the list inside historydata, so removing here changes the
                                // dictionary that WriteBinaryHistoryPlist serializes.
                                lst.Remove(item);

                            }
                            tempData.Clear();
                            WriteBinaryHistoryPlist();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo(ex.ToString());
                    }
                    this.NoticeProgressEvent(100);
                }
            }
        }
       
        #region  Delete History

        /// <summary>
        /// Deletes the file only once the converted bytes are ready, so if serializing or
        /// converting fails the original file stays in place.
        /// </summary>
        public bool WriteBinaryHistoryPlist()
        {
            // Returns false only when historydata is null or something throws; if serializing or
            // converting yields no bytes, or _iphone is null, nothing is written and true is still
            // returned.
            bool ok = true;
            if (historydata==null)
            {
                ok = false;
            }
            if (ok)
            {
                try
                {
                    //Write binary plist file
                    byte[] bytesBinaryPlist = PListReadWrite.writeBinary(historydata);
                    if (bytesBinaryPlist != null && bytesBinaryPlist.Length != 0)
                    {
                        if (this._iphone != null)
                        {
                            // The serialized bytes are passed through
                            // _iphone.FormatPlistFromXMLData, and its output, not the serialized
                            // bytes, is what gets written.
                            byte[] bts = this._iphone.FormatPlistFromXMLData(bytesBinaryPlist);
                            if (bts != null && bts.Length != 0)
                            {
                                if (File.Exists(dbPath))
                                {
                                    File.Delete(dbPath);
                                }
                                FileStream fstream1 = File.Create(dbPath);
                                BinaryWriter w1 = new BinaryWriter(fstream1);
                                w1.Write(bts);
                                w1.Close();
                                fstream1.Close();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ok = false;
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                }
            }
            return ok;
        }
      
        #endregion
        /// <summary>
        /// Reads the whole file into data, converts it with _iphone.FormatPlistToXMLData and parses
        /// the result; returns null for an empty path, a missing file or a null _iphone, and logs
        /// and returns null when conversion or parsing throws.
        /// </summary>
        private object ReadHistoryDataPList()
        {
            object obj = null;
            if (string.IsNullOrEmpty(dbPath))
                return null;
            if (File.Exists(dbPath))
            {
                try
                {
                    FileStream stream = new FileStream(dbPath, FileMode.Open, FileAccess.ReadWrite);
                    BinaryReader reader = new BinaryReader(stream);
                    // Kept in the field because RemovieHistoryPlistData reports its length as the
                    // size cleaned.
                    data = reader.ReadBytes((int)stream.Length);
                    reader.Close();
                    stream.Close();
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                }
                if ((this._iphone != null && data != null))
                {
                    try
                    {
                        byte[] xmlData = _iphone.FormatPlistToXMLData(data);
                        if (xmlData != null)
                        {
                            obj = PListReadWrite.readPlist(xmlData);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                    }
                }
                return obj;
            }

            return null;
        }
        /// <summary>
        ///  清除数据库历史
        /// </summary>
        public void EraseSafariHistoryDB()
        {
            // Deletes every row of history_items and history_visits, clears sqlite_sequence so ids
            // start again, empties the two other tables only when CheckTableExist finds them, then
            // runs VACUUM to rebuild the file without the freed pages.
            if (OpenDBCon())
            {
                try
                {
                    using (var cmd = new SQLiteCommand(dbConnection))
                    {
                        string deleteHistoryItemSql = string.Format("delete from history_items");
                        cmd.CommandText = deleteHistoryItemSql;
                        cmd.ExecuteNonQuery();

                        string deleteHistoryItemVisitSql = string.Format("delete from history_visits");
                        cmd.CommandText = deleteHistoryItemVisitSql;
                        cmd.ExecuteNonQuery();

                        string deleteSqliteSequenceSql = string.Format("delete from sqlite_sequence");
                        cmd.CommandText = deleteSqliteSequenceSql;
                        cmd.ExecuteNonQuery();
                        if (CheckTableExist("history_tombstones"))
                        {
                            string deleteHistoryTombstonesSql = string.Format("delete from history_tombstones");
                            cmd.CommandText = deleteHistoryTombstonesSql;
                            cmd.ExecuteNonQuery();
                        }
                        if (CheckTableExist("history_client_versions"))
                        {
                            string deleteHistoryClientVersionsSql = string.Format("delete from history_client_versions");
                            cmd.CommandText = deleteHistoryClientVersionsSql;
                            cmd.ExecuteNonQuery();
                        }
                        string deleteVacuumSql = "VACUUM";
                        cmd.CommandText = deleteVacuumSql;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    // A failing statement skips the rest and is only logged; the connection is
                    // closed either way.
                    LogMessager.WriteInfo(ex.ToString());
                }
                CloseDBCon();
            }
        }

        /// <summary>
        /// 清除文件历史
        /// </summary>
        public void EraseSafariHistoryPlist()
        {
            // Clears the parsed root dictionary and writes it back, leaving a plist with an empty
            // root; nothing is written when the file is missing or its root is not a dictionary.
            if (File.Exists(dbPath))
            {
                object obj = ReadHistoryDataPList();
                if (obj!=null&&obj is Dictionary<string, object>)
                {
                    historydata = obj as Dictionary<string, object>;
                    if (historydata!=null&&historydata.Count>0)
                    {
                        historydata.Clear();
                    }
                    WriteBinaryHistoryPlist();
                }
            }
        }
    }

    /// <summary>
    /// One history entry offered for selection; IsChecked starts true, so every read entry is
    /// removed unless it is unchecked first.
    /// </summary>
    public class HistoryDataModel
    {
      
        private string _title = "";
        private bool _isChecked = true;
        private string _visitURL = "";
        /// <summary>
        /// The history_items id on the database path, or the 1-based list index on the plist path.
        /// </summary>
        private int _keyId = 0;
        private int _visitId = 0;
        /// <summary>
        /// Raw timestamp as read; LastVisiteDateStr holds its formatted form, or on the plist path
        /// the read time when this is 0.
        /// </summary>
        private double _lastVisitedDate = 0.0;
        private string _lastVisiteDateStr = "";
        private int _visitCount = 0;
        private long _fileSize = 0;
        /// <summary>
        /// 0 means the redirect column was NULL.
        /// </summary>
        private int _redirectDestination = 0;
        private int _redirectSource = 0;
        /// <summary>
        /// Delete is checked
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        public int KeyId
        {
            get { return _keyId; }
            set { _keyId = value; }
        }
        /// <summary>
        /// The history_visits id of this visit; 0 for plist entries.
        /// </summary>
        public int VisitId
        {
            get { return _visitId; }
            set { _visitId = value; }
        }
        public string VisitURL
        {
            get { return _visitURL; }
            set { _visitURL = value; }
        }
        /// <summary>
        /// Last visit date
        /// </summary>
        public double LastVisitedDate
        {
            get { return _lastVisitedDate; }
            set { _lastVisitedDate = value; }
        }
        public string LastVisiteDateStr
        {
            get { return _lastVisiteDateStr; }
            set { _lastVisiteDateStr = value; }
        }
        /// <summary>
        /// Title
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
        /// <summary>
        /// Visit count
        /// </summary>
        public int VisitCount
        {
            get { return _visitCount; }
            set { _visitCount = value; }
        }
        /// <summary>
        /// Item size
        /// </summary>
        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }

        
        public int RedirectDestination
        {
            get { return _redirectDestination; }
            set { _redirectDestination = value; }
        }
        public int RedirectSource
        {
            get { return _redirectSource; }
            set { _redirectSource = value; }
        }
    }
    /// <summary>
    /// One visit's redirect links as read by CheckRedirectSource; -1 marks a link that was NULL or
    /// not positive, so it is not checked.
    /// </summary>
    public class UpdateSourceDistinationModel
    {
        private int vistId=-1;
        private int _redirectSourceId = -1;
        private int _redirectDestinationId = -1;
        public int VistId
        {
            get { return vistId; }
            set { vistId = value; }
        }
        public int RedirectSourceId
        {
            get { return _redirectSourceId; }
            set { _redirectSourceId = value; }
        }
        public int RedirectDestinationId
        {
            get { return _redirectDestinationId; }
            set { _redirectDestinationId = value; }
        }
    }

   
}
