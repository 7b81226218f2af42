/*
 * Reads an iOS call-history SQLite database, groups its rows by the contact display name matched
 * to each address, and deletes the rows a user selects. The device version picks the schema: the
 * ZCallrecord table from 8.0 on, the call table before that. Live rows come through the base
 * class's SQLite connection, while deleted records are read row by row through base-class table
 * helpers and a native rule function. Both paths end in QueryName, which fills the shared
 * CallContactList, and they raise address, size and progress events as they go. Deletion takes the
 * contact groups back, removes rows by primary key, updates the Z_PRIMARYKEY counters and vacuums
 * the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Data.SQLite;
using ToolsHelper.SysLog;
using System.Linq;
using static PhoneCleanView.DataAccess.DataBaseParse.DllInvoke;
namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.CallHistoryDB
{
    /// <summary>
    /// Holds per-database state: the schema choice made in the constructor, the contact matcher and
    /// the grouped result list that every query method adds to.
    /// </summary>
    public class CallHistoryManage:AbstractDataDB
    {
        /// <summary>
        /// True when the device version is 8.0 or later; it selects the ZCallrecord/z_pk schema
        /// instead of call/ROWID in every query and delete.
        /// </summary>
        private bool _isiOS8;
        private Version currentVersion;

        /// <summary>
        /// Created anew by QueryContactInfo each time QueryName runs, so it is null until a query
        /// finds at least one row.
        /// </summary>
        private CallHistoryContactManage _contactManage;

        public bool IsQuerydelete = true;
        public bool IsQueryAtta = true;

        /// <summary>
        /// The version string is parsed by System.Version, which needs at least major.minor:
        /// "7.1.2" gives _isiOS8 false, "12.4" gives true, and a bare "12" throws
        /// ArgumentException.
        /// </summary>
        public CallHistoryManage(string dbPath, string version):base(dbPath)
        {
            currentVersion = new Version(version);
            Version versionLimit = new Version("8.0");
            _isiOS8 = currentVersion >= versionLimit;
            this.dbPath = dbPath;
            LogMessager.WriteInfo("---------Query CallHistory Datas----------");
        }

        /// <summary>
        /// Shared result of QueryData and QuerySafeDeleteData; nothing in this class clears it, so
        /// entries from earlier calls stay and new rows join groups with the same name.
        /// </summary>
        private List<CallContactModel> CallContactList = new List<CallContactModel>();
        #region call history API
        /// <summary>
        /// The per-row list from the schema-specific query is not returned; callers get the grouped
        /// CallContactList, which QueryName filled during that query.
        /// </summary>
        public List<CallContactModel> QueryData()
        {

            if (_isiOS8)
            {
                QueryiOSHighData();
                return CallContactList;
            }
            else
            {
                QueryiOSLowData();
                return CallContactList;
            }
            
        }

        /// <summary>
        /// Reads deleted records only, then groups them by contact into the same CallContactList
        /// that QueryData uses.
        /// </summary>
        public List<CallContactModel> QuerySafeDeleteData()
        {
            if (_isiOS8)
            {
                // Column metadata for the table is gathered over the open connection first, and
                // the connection is closed again before the deleted-row scan, which works through
                // the base-class table helpers.
                if (OpenDBCon())
                {
                    QueryTablePragma("ZCallrecord");
                    CloseDBCon();
                }
                // Rows from this scan have IsDeletedData set and RowID left at 0, since no primary
                // key is read for them.
                List<CallHistoryModel> deleteCallHistoryList = new List<CallHistoryModel>();
                QueryHightIOSDeletedData(deleteCallHistoryList);
                if (deleteCallHistoryList != null && deleteCallHistoryList.Count > 0)
                {
                    QueryName(deleteCallHistoryList);
                }
                return CallContactList;
            }
            if (OpenDBCon())
            {
                QueryTablePragma("call");
                CloseDBCon();
            }
            List<CallHistoryModel> deletedList = new List<CallHistoryModel>();
            QueryDeletedData(deletedList);
            if (deletedList != null && deletedList.Count > 0)
            {
                QueryName(deletedList);
            }
            return CallContactList;
        }

        /// <summary>
        /// Reads every row of ZCallrecord into CallHistoryModel items, maps the answered and
        /// originated columns to a call type, and groups the result by contact. It returns null if
        /// IsSkip is set before reading starts or if the connection cannot be opened.
        /// </summary>
        public List<CallHistoryModel> QueryiOSHighData()
        {
            string callhistoryCmd = "SELECT z_pk,zaddress,zdate,zduration,zanswered,zoriginated,zcalltype FROM ZCallrecord";
            List<CallHistoryModel> callhistoryList = null;
            if(OpenDBCon())
            {
                if (IsSkip)
                {
                    return null;
                }
                // _currCount and _totalCount drive the progress percentage reported for each row
                // below.
                _currCount = 0;
                StringBuilder sbCount = new StringBuilder();
                sbCount.Append("SELECT Count(z_pk) FROM ZCallrecord");
                using (SQLiteCommand cCommand = new SQLiteCommand(sbCount.ToString(), dbConnection))
                {
                    object value = cCommand.ExecuteScalar();
                    if (value != null)
                    {
                        _totalCount = Convert.ToInt32(value);
                    }
                }
                if (IsSkip)
                {
                    return null;
                }

                callhistoryList = new List<CallHistoryModel>();
                using (SQLiteCommand cCommand = new SQLiteCommand(callhistoryCmd, dbConnection))
                {
                    using (SQLiteDataReader cReader = cCommand.ExecuteReader())
                    {
                        
                        while (cReader.Read())
                        {
                            if (IsSkip)
                            {
                                break;
                            }
                            // Live rows start unchecked, unlike the model default of true that
                            // deleted rows keep.
                            long callHistorySize = 0;
                            CallHistoryModel callHistoryItem = new CallHistoryModel();
                            callHistoryItem.IsChecked = false;
                            // A null primary key becomes -1, which CreateDeleteWhereSql would then
                            // place into the IN list as is.
                            callHistoryItem.RowID = cReader["z_pk"] != DBNull.Value ? Convert.ToInt32(cReader["z_pk"]) : -1;
                            // zaddress may be stored as a blob or as text; a blob is turned into a
                            // string with Encoding.Default, and a null value becomes an empty
                            // string.
                            if (cReader["zaddress"] != DBNull.Value && cReader["zaddress"] is byte[])
                            {
                                callHistoryItem.Address = Encoding.Default.GetString(cReader["zaddress"] as byte[]);
                            }
                            else if (cReader["zaddress"] != DBNull.Value && cReader["zaddress"] is string)
                            {
                                callHistoryItem.Address = cReader["zaddress"].ToString();
                            }
                            else
                            {
                                callHistoryItem.Address = "";
                            }
                            // zdate is read by ordinal position 2 in the SELECT list, so the
                            // column order of callhistoryCmd must stay as it is.
                            callHistoryItem.Date = cReader.GetDouble(2);
                            if (cReader["zduration"] != DBNull.Value && !string.IsNullOrEmpty(cReader["zduration"].ToString()))
                            {
                                callHistoryItem.Duration = Convert.ToInt32(cReader["zduration"]);
                            }

                            // The size counted for a record is the byte length of its address in
                            // Encoding.Default; an address of ten ASCII digits counts as 10 and an
                            // empty address as 0.
                            byte[] tempByteArray = Encoding.Default.GetBytes(callHistoryItem.Address);
                            if (tempByteArray != null && tempByteArray.Length != 0)
                            {
                                callHistorySize = tempByteArray.Length;
                            }

                            callHistoryItem.CallHistorySize = callHistorySize;


                            // Null answered or originated values count as 0, so a row with both
                            // null is classed as missed.
                            callHistoryItem.Answered = cReader["zanswered"] != DBNull.Value ? Convert.ToInt32(cReader["zanswered"]) : 0;
                            callHistoryItem.Originated = cReader["zoriginated"] != DBNull.Value ? Convert.ToInt32(cReader["zoriginated"]) : 0;
                            if (cReader["zcalltype"] != DBNull.Value && !string.IsNullOrEmpty(cReader["zcalltype"].ToString()))
                            {
                                callHistoryItem.Flags = Convert.ToInt32(cReader["zcalltype"]);
                            }

                            // Originated 0 and answered 0 is missed, answered only is incoming,
                            // originated only is outgoing; any other pair, such as both 1, leaves
                            // CallingType at its default.
                            if (callHistoryItem.Originated == 0 && callHistoryItem.Answered == 0)
                            {
                                callHistoryItem.CallingType = CallingFlags.MissedCall;
                            } 
                            else if (callHistoryItem.Answered == 1 && callHistoryItem.Originated == 0)
                            {
                                callHistoryItem.CallingType = CallingFlags.IncomingCall;
                            }
                            else if (callHistoryItem.Answered == 0 && callHistoryItem.Originated == 1)
                            {
                                callHistoryItem.CallingType = CallingFlags.OutgoingCall;
                            }

                            // The percentage is computed before _currCount is incremented, so with
                            // 4 rows the events report 0, 25, 50 and 75.
                            double percent = _currCount / (double)_totalCount * 100;

                            NoticeCallMessageEvent(callHistoryItem.Address);
                            NoticeDeepCleanSizeAndCountEvent(callHistorySize, 1);
                            NoticeProgressEvent(percent);
                            _currCount++;
                            callhistoryList.Add(callHistoryItem);
                        }
                    }
                    // Runs while the connection is still open, after the reader is disposed.
                    QueryTablePragma("ZCallrecord");
                }

                CloseDBCon();
            }
            LogMessager.WriteInfo("---------Query CallHistory Delete Datas----------");
            // Grouping runs after the connection is closed, since QueryName reads a separate
            // contact database.
            if (callhistoryList != null && callhistoryList.Count > 0)
            {
                QueryName(callhistoryList);
            }
            return callhistoryList;
        }


        /// <summary>
        /// Reads deleted ZCallrecord records through the base-class table helpers rather than SQL,
        /// adding one model per row that has a non-empty address to modelList.
        /// </summary>
        private void QueryHightIOSDeletedData(List<CallHistoryModel> modelList)
        {
            string tablename = "ZCallrecord";
            if (string.IsNullOrEmpty(resolvePath))
            {
                LogMessager.WriteInfo("Resolve Path Is Null. Read Delete Data Is Failed.");
                return;
            }

            if (modelList == null)
            {
                return;
            }

            // Only these four columns are read back; SearchColumnsInfo returns their metadata, and
            // an empty result ends the scan before any table is opened.
            string[] ColumnNameArray = new string[] { "zaddress", "zdate", "zduration", "zcalltype"};
            List<SqlitePragma> SqllitePragmas = SearchColumnsInfo(ColumnNameArray);
            if (SqllitePragmas == null || SqllitePragmas.Count <= 0)
            {
                LogMessager.WriteInfo("sqliteprargmas is null.");
                return;
            }

            // A failure while setting the column rules is logged and the row scan still runs; a
            // null delegate returns without the scan or the cleanup at the end.
            if (TableIsReady(tablename))
            {
                try
                {
                    // SetValidRule is resolved from the native library by name, then called once
                    // for each selected column with its ColumnId, an empty string and null.
                    SetValidRule setRule = (SetValidRule)dllInvoke.Invoke("SetValidRule", typeof(SetValidRule));
                    if (setRule == null)
                    {
                        return;
                    }
                    foreach (SqlitePragma pragma in SqllitePragmas)
                    {
                        setRule(pragma.ColumnId, "", null);
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo(ex.ToString());
                }
                // Rows are addressed from 1 to GetTableRows inclusive; with a count of 3 the loop
                // asks for rows 1, 2 and 3.
                int count = GetTableRows(tablename);
                if (count > 0)
                {
                    for (int rowId = 1; rowId <= count; rowId++)
                    {
                        try
                        {
                            long callHistorySize = 0;

                            string address = GetTextColumnData(tablename, "zaddress", rowId);
                            // Rows with no address are skipped without an event, so they add
                            // nothing to the size or count totals.
                            if (string.IsNullOrEmpty(address))
                            {
                                continue;
                            }
                            CallHistoryModel callHistory = new CallHistoryModel()
                            {
                                IsDeletedData = true,
                                Address = address,
                            };

                            byte[] tempByteArray = Encoding.Default.GetBytes(address);
                            if (tempByteArray != null && tempByteArray.Length != 0)
                            {
                                callHistorySize = tempByteArray.Length;
                            }
                            callHistory.CallHistorySize = callHistorySize;


                            // The date is read as a 64-bit integer and stored in the double Date,
                            // so any fraction is lost on this path.
                            callHistory.Date = GetInt64ColumnData(tablename, "zdate", rowId);
                            callHistory.Duration = GetInt32ColumnData(tablename, "zduration", rowId);
                            callHistory.Flags = GetInt32ColumnData(tablename, "zcalltype", rowId);

                            NoticeCallMessageEvent(callHistory.Address);
                            NoticeDeepCleanSizeAndCountEvent(callHistorySize, 1);
                            modelList.Add(callHistory);

                        }
                        catch (Exception ex)
                        {
                            LogMessager.WriteInfo(string.Format("query sigle callhistory(delete) error!---StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                        }
                    }
                }
                else
                {
                    LogMessager.WriteInfo(string.Format("{0} Delete Data Row Count 0",tablename));
                }
            }
            
            // Table and native library resources are released whether or not TableIsReady
            // succeeded.
            CloseTable(tablename);
            FreeSqlLibraryData();
            FreeLoadLibrary();

        }

        /// <summary>
        /// Reads every row of the pre-8.0 call table, derives the call type from the flags column,
        /// and groups the result by contact. A missing call table yields null with nothing read.
        /// </summary>
        public List<CallHistoryModel> QueryiOSLowData()
        {
            List<CallHistoryModel> callhistoryList = null;
            if (OpenDBCon())
            {
                if (CheckTableExist("call"))
                {
                    if (IsSkip)
                    {
                        return null;
                    }
                    _currCount = 0;
                    StringBuilder sbCount = new StringBuilder();
                    sbCount.Append("SELECT Count(*) FROM call");
                    using (SQLiteCommand cCommand = new SQLiteCommand(sbCount.ToString(), dbConnection))
                    {
                        object value = cCommand.ExecuteScalar();
                        if (value != null)
                        {
                            _totalCount = Convert.ToInt32(value);
                        }
                    }
                    if (IsSkip)
                    {
                        return null;
                    }
                    // ROWID is selected explicitly because the delete path removes rows of this
                    // table by ROWID.
                    string callhistoryCmd = "SELECT ROWID,address,date,duration,flags,id FROM call";
                    callhistoryList = new List<CallHistoryModel>();
                    using (SQLiteCommand cCommand = new SQLiteCommand(callhistoryCmd, dbConnection))
                    {
                        using (SQLiteDataReader cReader = cCommand.ExecuteReader())
                        {
                            if (cReader.HasRows)
                            {
                                while (cReader.Read())
                                {
                                    if (IsSkip)
                                    {
                                        break;
                                    }
                                    long callHistorySize = 0;
                                    CallHistoryModel callHistoryItem = new CallHistoryModel();
                                    callHistoryItem.IsChecked = false;
                                    // The id column is copied into ContactID only on this path;
                                    // rows from ZCallrecord keep the default of -1.
                                    callHistoryItem.RowID = cReader["ROWID"] != DBNull.Value ? Convert.ToInt32(cReader["ROWID"]) : -1;
                                    callHistoryItem.Address = cReader["address"] != DBNull.Value ? cReader["address"].ToString() : "";

                                    byte[] tempByteArray = Encoding.Default.GetBytes(callHistoryItem.Address);
                                    if (tempByteArray != null && tempByteArray.Length != 0)
                                    {
                                        callHistorySize = tempByteArray.Length;
                                    }
                                    callHistoryItem.CallHistorySize = callHistorySize;

                                    if (cReader["date"] != null && !string.IsNullOrEmpty(cReader["date"].ToString()))
                                    {
                                        callHistoryItem.Date = Convert.ToDouble(cReader["date"]);
                                    }

                                    if (cReader["duration"] != DBNull.Value && !string.IsNullOrEmpty(cReader["duration"].ToString()))
                                    {
                                        callHistoryItem.Duration = Convert.ToInt32(cReader["duration"]);
                                    }

                                    if (cReader["flags"] != DBNull.Value && !string.IsNullOrEmpty(cReader["flags"].ToString()))
                                    {
                                        callHistoryItem.Flags = Convert.ToInt32(cReader["flags"]);
                                    }

                                    if (cReader["id"] != DBNull.Value && !string.IsNullOrEmpty(cReader["id"].ToString()))
                                    {
                                        callHistoryItem.ContactID = Convert.ToInt32(cReader["id"]);
                                    }
                                    
                                    // Must run after Duration and Flags are set, since both decide
                                    // the call type.
                                    GetCallingHistroyFlags(callHistoryItem);

                                    double percent = _currCount / (double)_totalCount * 100;

                                    NoticeCallMessageEvent(callHistoryItem.Address);
                                    NoticeDeepCleanSizeAndCountEvent(callHistorySize, 1);
                                    NoticeProgressEvent(percent);
                                    _currCount++;
                                    callhistoryList.Add(callHistoryItem);
                                }
                            }
                        }
                    }
                    QueryTablePragma("call");
                }
                
                CloseDBCon();
            }
            LogMessager.WriteInfo("---------Query CallHistory Delete Datas----------");
            if (callhistoryList != null && callhistoryList.Count > 0)
            {
                QueryName(callhistoryList);
            }
            LogMessager.WriteInfo("---------Query CallHistory Datas End----------");
            return callhistoryList;
        }

        /// <summary>
        /// Maps the low 16 bits of Flags, together with whether Duration is zero, to a CallingFlags
        /// value; flag values not listed leave CallingType unchanged.
        /// </summary>
        private void GetCallingHistroyFlags(CallHistoryModel callingHistoryItem)
        {
            // Masking with 65535 drops the upper bits, so a Flags value of 65541 (65536 + 5) takes
            // the same branch as 5.
            switch (65535 & callingHistoryItem.Flags)
            {
                // Flags 0 or 4 with a non-zero duration is incoming; with zero duration it is
                // missed. The other cases use duration the same way to split each pair of
                // outcomes.
                case 0:
                case 4:
                    if (!(callingHistoryItem.Duration == 0))
                    {
                        callingHistoryItem.CallingType = CallingFlags.IncomingCall;
                        break;
                    }
                    callingHistoryItem.CallingType = CallingFlags.MissedCall;
                    break;
                case 5:
                case 9:
                    if (callingHistoryItem.Duration == 0)
                    {
                        callingHistoryItem.CallingType = CallingFlags.CanceledCall;
                        break;
                    }
                    callingHistoryItem.CallingType = CallingFlags.OutgoingCall;
                    break;
                case 16:
                case 20:
                    if (callingHistoryItem.Duration == 0)
                    {
                        callingHistoryItem.CallingType = CallingFlags.MissedFaceTime;
                        break;
                    }
                    callingHistoryItem.CallingType = CallingFlags.IncomingFaceTime;
                    break;
                case 17:
                case 21:
                    if (callingHistoryItem.Duration == 0)
                    {
                        callingHistoryItem.CallingType = CallingFlags.CanceledFacetime;
                        break;
                    }
                    callingHistoryItem.CallingType = CallingFlags.OutgoingFaceTime;
                    break;
                case 64:
                    if (callingHistoryItem.Duration == 0)
                    {
                        callingHistoryItem.CallingType = CallingFlags.MissedFaceTime;
                        break;
                    }
                    callingHistoryItem.CallingType = CallingFlags.IncomingFaceTime;
                    break;
                case 65:
                    if (callingHistoryItem.Duration == 0)
                    {
                        callingHistoryItem.CallingType = CallingFlags.CanceledFacetime;
                        break;
                    }
                    callingHistoryItem.CallingType = CallingFlags.OutgoingFaceTime;
                    break;
            }
        }
        #endregion

        #region contact API

        /// <summary>
        /// A new contact manager is created and its contact database read on every call, so the
        /// matching reflects the contact data at the time of the query.
        /// </summary>
        private void QueryContactInfo()
        {
            _contactManage = CallHistoryContactManage.CreateCreateInstence();
            _contactManage.ReadContactDB();
        }
        #endregion

        /// <summary>
        /// Groups call records by the display name the contact manager returns for each address,
        /// adding a record to an existing CallContactList entry with the same name or creating a
        /// new one.
        /// </summary>
        private void QueryName(List<CallHistoryModel> callhistoryList)
        {
            if (callhistoryList != null && callhistoryList.Count() > 0)
            {
                QueryContactInfo();

                // keyId restarts at 0 on every call and only advances when a new group is created,
                // so with names A, B, A the groups get KeyId 0 and 1.
                int keyId = 0;
                foreach (var callhistory in callhistoryList)
                {
                    try
                    {
                        // A failure to match one address is logged and that record is left out of
                        // every group; the loop goes on with the next record.
                        string displayName = _contactManage.MatchContactPersonReturnDisplayName(callhistory.Address);

                        // Groups are matched by exact name, so two addresses that resolve to the
                        // same display name share one group.
                        CallContactModel contact = CallContactList.Find(c => c.ContactName == displayName);
                        if (contact == null)
                        {
                            CallContactModel callcontact = new CallContactModel();
                            callcontact.KeyId = keyId;
                            callcontact.ContactName = displayName;
                            callcontact.CallHistoryList.Add(callhistory);
                            CallContactList.Add(callcontact);
                            callcontact.CallCount = callcontact.CallHistoryList.Count;
                            keyId++;
                        }
                        else
                        {
                            contact.CallHistoryList.Add(callhistory);
                            contact.CallCount = contact.CallHistoryList.Count;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo(ex.ToString());
                    }

                }
            }
        }



        /// <summary>
        /// Same scan as QueryHightIOSDeletedData but over the call table and its address, date,
        /// duration and flags columns; no call type is derived for these rows.
        /// </summary>
        private void QueryDeletedData(List<CallHistoryModel> modelList)
        {
            string tablename = "call";
            if (string.IsNullOrEmpty(resolvePath))
            {
                LogMessager.WriteInfo("Resolve Path Is Null. Read Delete Data Is Failed.");
                return;
            }

            if (modelList == null)
            {
                return;
            }

            // The column names must match the call table's columns, since SearchColumnsInfo looks
            // them up by these names.
            string[] ColumnNameArray = new string[] { "address","date","duration","flags"};
            List<SqlitePragma> SqllitePragmas = SearchColumnsInfo(ColumnNameArray);
            if (SqllitePragmas == null || SqllitePragmas.Count <= 0)
            {
                LogMessager.WriteInfo("sqliteprargmas is null.");
                return;
            }
            if (TableIsReady(tablename))
            {
                try
                {
                    SetValidRule setRule = (SetValidRule)dllInvoke.Invoke("SetValidRule", typeof(SetValidRule));
                    if (setRule == null)
                    {
                        return;
                    }
                    foreach (SqlitePragma pragma in SqllitePragmas)
                    {
                        setRule(pragma.ColumnId, "", null);
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo(ex.ToString());
                }
                int count = GetTableRows(tablename);
                if (count > 0)
                {
                    // A failure on one row is logged and the loop moves on to the next row number.
                    for (int rowId = 1; rowId <= count; rowId++)
                    {
                        try
                        {
                            long callHistorySize = 0;
                            string address = GetTextColumnData(tablename, "address", rowId);
                            if (string.IsNullOrEmpty(address))
                            {
                                continue;
                            }
                            byte[] tempByteArray = Encoding.Default.GetBytes(address);
                            if (tempByteArray != null && tempByteArray.Length != 0)
                            {
                                callHistorySize = tempByteArray.Length;
                            }
                            // RowID is not set here, so it stays 0 for deleted rows.
                            CallHistoryModel callHistory = new CallHistoryModel()
                            {
                                IsDeletedData = true,
                                Address = address,
                                CallHistorySize = callHistorySize,

                            };
                            callHistory.Date = GetInt64ColumnData(tablename, "date", rowId);
                            callHistory.Duration = GetInt32ColumnData(tablename, "duration", rowId);
                            callHistory.Flags = GetInt32ColumnData(tablename, "flags", rowId);

                            NoticeCallMessageEvent(callHistory.Address);
                            NoticeDeepCleanSizeAndCountEvent(callHistorySize, 1);
                            modelList.Add(callHistory);

                        }
                        catch (Exception ex)
                        {
                            LogMessager.WriteInfo(string.Format("query sigle callhistory(delete) error!---StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                        }
                    }
                }
                else
                {
                    LogMessager.WriteInfo(string.Format("{0} Delete Data Row Count 0", tablename));
                }
            }
            CloseTable(tablename);
            FreeSqlLibraryData();
            FreeLoadLibrary();

        }
        #region clean callhistory
        /// <summary>
        /// Deletes rows per contact group using the tri-state IsChecked: true removes every record
        /// in the group, null removes only records whose own IsChecked is true, and false removes
        /// nothing. Afterwards the database is vacuumed.
        /// </summary>
        public void DeleteCallingHistoryDBContent(List<CallContactModel> CallContactList)
        {
            // The parameter hides the CallContactList field; only the list passed in is used.
            if (CallContactList != null && CallContactList.Count > 0)
            {
                if (OpenDBCon())
                {
                    _currCount = 0;
                    _totalCount = CallContactList.Count;
                    string whereClause = "";
                    foreach (var contact in CallContactList)
                    {
                        try
                        {
                            if (contact.IsChecked == true)
                            {
                                // A skipped contact is reported as a failure with the skip reason
                                // and, because of continue, does not advance _currCount, so the
                                // progress can end below 100.
                                if (IsSkip)
                                {
                                    var skippItem = new PhoneCleanView.Model.CleanFailInfo();
                                    skippItem.FileName = contact.ContactName;
                                    skippItem.FileSize = contact.CallHistorySize;
                                    skippItem.FailReson = Utilities.LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                                    CleanFailedEvent(skippItem);
                                    continue;
                                }
                                if (contact.CallHistoryList.Count > 0)
                                {
                                    whereClause = CreateDeleteWhereSql(contact.CallHistoryList);
                                    CommonDeleteCallHistoryMethod(whereClause);
                                    NoticeDeepCleanSizeAndCountEvent(contact.CallHistoryList.Sum(callhistory => callhistory.CallHistorySize),
                                        contact.CallHistoryList.Count);
                                }
                            }
                            else if (!contact.IsChecked.HasValue)
                            {
                                if (contact.CallHistoryList.Count > 0)
                                {
                                    // Reading .Value throws InvalidOperationException for a record
                                    // whose IsChecked is null; that lands in the catch below,
                                    // which reports the whole contact as failed.
                                    List<CallHistoryModel> delCallHistoryList =
                                        contact.CallHistoryList.FindAll(c => c.IsChecked.Value);
                                    if (delCallHistoryList != null && delCallHistoryList.Count > 0)
                                    {
                                        whereClause = CreateDeleteWhereSql(delCallHistoryList);
                                        CommonDeleteCallHistoryMethod(whereClause);
                                        NoticeDeepCleanSizeAndCountEvent(
                                            delCallHistoryList.Sum(callhistory => callhistory.CallHistorySize),
                                            delCallHistoryList.Count);

                                    }
                                }

                            }
                            // Progress counts contacts, not records: unchecked contacts advance it
                            // too, so with 4 contacts each one adds 25 percent.
                            _currCount++;
                            NoticeCallMessageEvent(contact.ContactName);
                            double percent = _currCount/(double) _totalCount * 100;
                            NoticeProgressEvent(percent);
                        }
                        catch (Exception ex)
                        {
                            PhoneCleanView.Model.CleanFailInfo info =
                                new PhoneCleanView.Model.CleanFailInfo();
                            info.FileName = contact.ContactName;
                            info.FileSize = contact.CallHistorySize;
                            info.FailReson = Utilities.LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");
                            CleanFailedEvent(info);
                            LogMessager.WriteInfo(ex.ToString());
                        }

                    }

                    // VACUUM runs once after all deletes, rebuilding the file; a failure is only
                    // logged and the connection is still closed.
                    StringBuilder Vacuum = new StringBuilder();
                    Vacuum.Append("VACUUM");

                    try
                    {
                        using (SQLiteCommand t = new SQLiteCommand(Vacuum.ToString(), dbConnection))
                        {
                            t.ExecuteNonQuery();
                        }
                    }
                    catch (Exception e)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
                    }
                    CloseDBCon();
                }
                // The connection is opened and closed once more after the vacuum step, with no
                // statement run in between.
                if (OpenDBCon())
                {
                    CloseDBCon();
                }
            }
        }

        /// <summary>
        /// Deletes rows whose primary key is in deleteWhereSql, a comma-separated key list. For 8.0
        /// and later with keys 3 and 7 the statement is "DELETE FROM ZCallrecord WHERE z_pk IN
        /// (3,7)". Exceptions from the main delete go to the caller.
        /// </summary>
        private void CommonDeleteCallHistoryMethod(string deleteWhereSql)
        {
            string tablename = "";
            string primaryKeyName = "";
            if (_isiOS8)
            {
                tablename = "ZCallrecord";
                primaryKeyName = "z_pk";
            }
            else
            {
                tablename = "call";
                primaryKeyName = "ROWID";
            }

            StringBuilder sbcmd = new StringBuilder();
            // The key list is inserted into the SQL text directly, so it must contain only the
            // integer keys that CreateDeleteWhereSql produces; an empty list would give "IN ()".
            sbcmd.Append("DELETE FROM " + tablename + " WHERE " + primaryKeyName + " IN (");
            sbcmd.Append(deleteWhereSql);
            sbcmd.Append(")");

            bool deleted = false;
            try
            {
                using (SQLiteCommand targetCmd = new SQLiteCommand(dbConnection))
                {
                    targetCmd.CommandText = sbcmd.ToString();
                    if (targetCmd.ExecuteNonQuery() > 0)
                    {
                        deleted = true;
                        if (currentVersion != null)
                        {
                            // From major version 12, participant handles tied to the deleted calls
                            // are removed too, but only when the main delete changed at least one
                            // row.
                            if (currentVersion.Major >= 12)
                            {
                                // The handles are deleted first because their subquery reads
                                // Z_2REMOTEPARTICIPANTHANDLES; deleting the link rows first would
                                // leave the subquery with nothing to match.
                                targetCmd.CommandText = string.Format(
                                    "DELETE FROM ZHANDLE WHERE Z_PK IN(Select Z_3REMOTEPARTICIPANTHANDLES FROM Z_2REMOTEPARTICIPANTHANDLES WHERE Z_2REMOTEPARTICIPANTCALLS IN({0}))",
                                    deleteWhereSql);
                                targetCmd.ExecuteNonQuery();
                                targetCmd.CommandText = string.Format(
                                    "DELETE FROM Z_2REMOTEPARTICIPANTHANDLES WHERE Z_2REMOTEPARTICIPANTCALLS IN({0})",
                                    deleteWhereSql);
                                targetCmd.ExecuteNonQuery();
                            }
                        }

                        // The key counters are updated with the same command object, after all
                        // deletes.
                        UpdatePRIMARYKEY(targetCmd);
                    }
                }
            }
            catch (Exception e)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
                // Only a failed delete is passed on; a failure in the cleanup after the rows are
                // gone (e.g. the Core Data tables missing on the old schema) is only logged.
                if (!deleted)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Joins the RowID of each record with commas and drops the trailing comma: RowIDs 4 and 9
        /// give "4,9". An empty list gives an empty string.
        /// </summary>
        private string CreateDeleteWhereSql(List<CallHistoryModel> DeleteCallHistoryList)
        {
            StringBuilder sbWhere = new StringBuilder();

            foreach (var DeleteCallHistory in DeleteCallHistoryList)
            {
                sbWhere.Append(DeleteCallHistory.RowID);
                sbWhere.Append(",");
            }
            string whereClause = sbWhere.ToString();
            if (!string.IsNullOrEmpty(whereClause))
            {
                // Only called when at least one RowID was appended, so the last character is
                // always the trailing comma.
                whereClause = whereClause.Remove(whereClause.Length - 1, 1);
            }
            return whereClause;
        }

        /// <summary>
        /// Sets Z_MAX in Z_PRIMARYKEY to the current highest Z_PK of the matching table: Handle for
        /// major version 12 and later, and CallRecord in every case. If a table is now empty, max()
        /// returns NULL and Z_MAX is set to NULL.
        /// </summary>
        private void UpdatePRIMARYKEY(SQLiteCommand targetCmd)
        {
            string callrecord;
            if (currentVersion != null)
            {
                if (currentVersion.Major >= 12)
                {
                    string callhandle = "Handle";
                    targetCmd.CommandText = "update Z_PRIMARYKEY set Z_MAX=(select max(Z_PK) from ZHANDLE) where Z_NAME=@Z_NAME";
                    // The command is reused, so its parameters are cleared before the next
                    // statement binds the same name again.
                    targetCmd.Parameters.AddWithValue("@Z_NAME", callhandle);
                    targetCmd.ExecuteNonQuery();
                }
            }


            // Runs even for the pre-8.0 schema, where a failure here is handled by the catch in
            // CommonDeleteCallHistoryMethod.
            callrecord = "CallRecord";
            targetCmd.CommandText = "update Z_PRIMARYKEY set Z_MAX=(select max(Z_PK) from ZCALLRECORD) where Z_NAME=@Z_NAME";
            targetCmd.Parameters.Clear();
            targetCmd.Parameters.AddWithValue("@Z_NAME", callrecord);
            targetCmd.ExecuteNonQuery();


        }


        /// <summary>
        /// Deletes no rows; when isDelete is true it only vacuums the database and reports the
        /// total size and the number of contact groups passed in as cleaned.
        /// </summary>
        public void DeleteSateDeleteDBContent(List<CallContactModel> callContactList, bool isDelete)
        {
            StringBuilder vacuum = new StringBuilder();
            vacuum.Append("VACUUM");

            if (isDelete)
            {
                if (OpenDBCon())
                {
                    try
                    {
                        using (SQLiteCommand t = new SQLiteCommand(vacuum.ToString(), dbConnection))
                        {
                            t.ExecuteNonQuery();
                        }
                        // The count reported is the number of contact groups, not of records; a
                        // null list makes Sum throw, which the catch logs before the connection is
                        // closed.
                        NoticeDeepCleanSizeAndCountEvent(callContactList.Sum(callHistory => callHistory.CallHistorySize),
                            callContactList.Count());
                    }
                    catch (Exception e)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
                    }
                    CloseDBCon();
                }

            }

            if (OpenDBCon())
            {
                CloseDBCon();
            }
            
        }
        #endregion
    }

    /// <summary>
    /// One group of call records sharing a display name, with a tri-state selection flag used by
    /// the delete path.
    /// </summary>
    public class CallContactModel
    {
        #region field

        private int _keyId;
        /// <summary>
        /// Null marks a group where only some records are selected; DeleteCallingHistoryDBContent
        /// then reads each record's own IsChecked.
        /// </summary>
        private bool? _isChecked = true;
        private string _contactName = "";
        private long _callHistorySize;
        private int _callCount;
        private List<CallHistoryModel> _callHistoryList = new List<CallHistoryModel>();

        #endregion

        #region property

        public int KeyId
        {
            get { return _keyId; }
            set { _keyId = value; }
        }

        public bool? IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        public string ContactName
        {
            get { return _contactName; }
            set { _contactName = value; }
        }

        /// <summary>
        /// The getter always sums the sizes of the current records, so a value given to the setter
        /// is stored but never read back.
        /// </summary>
        public long CallHistorySize
        {
            get
            {
                return CallHistoryList.Sum(call => call.CallHistorySize);
            }

            set
            {
                _callHistorySize = value;
            }
        }

        /// <summary>
        /// Not kept in step with CallHistoryList automatically; QueryName sets it after each add.
        /// </summary>
        public int CallCount
        {
            get { return _callCount; }
            set { _callCount = value; }
        }

        public List<CallHistoryModel> CallHistoryList
        {
            get { return _callHistoryList; }
            set
            {
                _callHistoryList = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// One call record from either schema; which fields are filled depends on the reading path.
    /// </summary>
    public class CallHistoryModel
    {
        #region field

        /// <summary>
        /// Defaults to true; live rows are set to false when read, deleted rows keep true.
        /// </summary>
        private bool? _isChecked = true;
        private int _rowID;
        private string _address = "";
        private double _date;
        private int _duration;
        private int _flags;
        private int _answered;
        private int _originated;
        private long _callHistorySize;
        private bool _isDeletedData;
        /// <summary>
        /// -1 means no id was read; only the pre-8.0 live path sets it.
        /// </summary>
        private int _contactID = -1;
        private string _name="";
        private CallingFlags _callingType;
        #endregion

        #region property

        public bool? IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        public int RowID
        {
            get { return _rowID; }
            set { _rowID = value; }
        }

        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }

        public double Date
        {
            get { return _date; }
            set { _date = value; }
        }

        public int Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        /// <summary>
        /// Holds the flags column on the pre-8.0 path and zcalltype on the 8.0+ path; only the
        /// pre-8.0 path derives CallingType from it.
        /// </summary>
        public int Flags
        {
            get { return _flags; }
            set { _flags = value; }
        }

        /// <summary>
        /// Answered and Originated are filled only from ZCallrecord and stay 0 on the other paths.
        /// </summary>
        public int Answered
        {
            get { return _answered; }
            set { _answered = value; }
        }

        public int Originated
        {
            get { return _originated; }
            set { _originated = value; }
        }

        public int ContactID
        {
            get { return _contactID; }
            set { _contactID = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public long CallHistorySize
        {
            get { return _callHistorySize; }
            set { _callHistorySize = value; }
        }

        public bool IsDeletedData
        {
            get { return _isDeletedData; }
            set { _isDeletedData = value; }
        }

        public CallingFlags CallingType
        {
            get { return _callingType; }
            set { _callingType = value; }
        }
        #endregion
    }

}
