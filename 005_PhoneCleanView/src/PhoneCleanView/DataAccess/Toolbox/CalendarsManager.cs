/*
 * Reads and deletes calendar data on a connected iPhone through the device's mobile sync service,
 * and separately copies the calendar SQLite databases to disk through file relay. A caller opens
 * the sync service with OpenMobileSync, which the message exchanges in QueryAllCalendars and
 * DelCalendars rely on, and stops it with CloseMobileSync. Each exchange is a fixed sequence of
 * plist messages sent one at a time, with each reply parsed back into a list. QueryAllCalendars
 * rebuilds AllCalendarsDic as a tree of calendars, their events and the records owned by those
 * events, while DelCalendars sends a list of record IDs to be processed.
 */
using IPhoneConnector;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using ToolsHelper.Plist;
using ToolsHelper.Tool;

namespace PhoneCleanView.DataAccess.Toolbox
{
    public class CalendarsManager
    {
        /// <summary>
        /// Key in each synced record whose value names its entity type; QueryAllCalendars uses it
        /// to tell event records from other records.
        /// </summary>
        public const string CALENDARS_ENTITY_NAME = "com.apple.syncservices.RecordEntityName";
        public const string DOMAIN_CALENDAR = "com.apple.calendars.Calendar";
        public const string DOMAIN_CALENDARS_EVENT = "com.apple.calendars.Event";
        public const string DOMAIN_CALENDARS_DISPLAYALARM = "com.apple.calendars.DisplayAlarm";
        public const string DOMAIN_CALENDARS_RECURRENCE = "com.apple.calendars.Recurrence";
        /// <summary>
        /// Key in an event record that holds the list of calendar IDs the event belongs to.
        /// </summary>
        public const string ITEM_CALENDAR_KEY = "calendar";
        /// <summary>
        /// Key in a non-event record that holds the list of event IDs owning it.
        /// </summary>
        public const string ITEM_OWNER_KEY = "owner";

        private IPhone iPhone;
        /// <summary>
        /// Null until OpenMobileSync creates it; SendMessageGetReply uses it without a null check,
        /// so every sync exchange needs OpenMobileSync first.
        /// </summary>
        private MobileSyncService mobieSync = null;
        private SQLiteConnection _calendarConnection;
        /// <summary>
        /// Set by GetContactSqlitePathFileRelay to the extracted Calendar.sqlitedb path, or to null
        /// when the file can't be found.
        /// </summary>
        string calendarFilePath = "";
        string extrasFilePath = "";
        bool _isValid = false;
        /// <summary>
        /// Filled by QueryAllCalendars: each calendar ID maps to a dictionary holding the calendar
        /// record under DOMAIN_CALENDAR and, once events arrive, an event-ID-to-record dictionary
        /// under DOMAIN_CALENDARS_EVENT.
        /// </summary>
        Dictionary<string, object> _allCalendarsDic = new Dictionary<string, object>();
        #region properties
        public bool IsValid
        {
            get { return _isValid; }
            set { _isValid = value; }
        }
        public Dictionary<string, object> AllCalendarsDic
        {
            get { return _allCalendarsDic; }
            set { _allCalendarsDic = value; }
        }
        #endregion
        public CalendarsManager(IPhone iphone)
        {
            iPhone = iphone;
        }
        /// <summary>
        /// IsValid ends up true only when a phone was given and it returned a sync service.
        /// </summary>
        public void OpenMobileSync()
        {
            if (iPhone != null)
            {
                mobieSync = iPhone.CreateMobileSync();
                if (mobieSync != null)
                {
                    IsValid = true;
                }
                else
                {
                    IsValid = false;
                }
            }
            else
            {
                IsValid = false;
            }
        }
        /// <summary>
        /// Stops the service and clears IsValid; if the service was never opened, nothing happens.
        /// </summary>
        public void CloseMobileSync()
        {
            if (mobieSync != null)
            {
                mobieSync.StopMobileSyncService();
                IsValid = false;
            }
        }
        /// <summary>
        /// 查看Calendars文件可操作性
        /// </summary>
        /// <returns></returns>
        public bool CheckCalendarsValid()
        {
            // Starts as true, so an unparsable value, an empty dictionary or no Calendars entry
            // all count as usable.
            bool returnValue = true;
            // Reads the phone's data_sync value as plist text, which is then parsed from its UTF-8
            // bytes.
            string rstString = iPhone.CopyValueForStr(null, "com.apple.mobile.data_sync");

            var result = PListReadWrite.readPlist(System.Text.Encoding.UTF8.GetBytes(rstString));
            Dictionary<string, object> GetDicFromPlist = null;
            if (result != null)
            {
                GetDicFromPlist = result as Dictionary<string, object>;
            }
            if (GetDicFromPlist != null && GetDicFromPlist.Keys.Count() > 0)
            {
                if (GetDicFromPlist.ContainsKey("Calendars"))
                {
                    var dicTemp = (Dictionary<string, object>)GetDicFromPlist["Calendars"];
                    if (dicTemp != null)
                    {

                        // The result turns false when the Calendars account names contain
                        // "iCloud"; Sources is checked only if AccountNames did not already decide
                        // it.
                        var accountNames = (List<object>)dicTemp["AccountNames"];
                        if (accountNames != null && accountNames.Contains("iCloud"))
                            returnValue = false;
                        if (returnValue)
                        {
                            var sources = (List<object>)dicTemp["Sources"];
                            if (sources != null && sources.Contains("iCloud"))
                            {
                                returnValue = false;
                            }
                        }
                    }
                }
            }
            return returnValue;
        }
        /// <summary>
        /// 查询所有的数据
        /// </summary>
        public void QueryAllCalendars()
        {
            // Records from an earlier call are dropped so the dictionary holds only this run's
            // data.
            if (AllCalendarsDic.Keys.Count > 0)
            {
                AllCalendarsDic.Clear();
            }
            List<Object> replyObj = null;
            string Com_String = "";
            // Opens the session in order: version exchange, a request to sync com.apple.Calendars
            // with the anchor "---" and the current local time, then a request for all records.
            Com_String =PListReadWrite.writeXml(new List<object> {
                            "DLMessageVersionExchange",
                           "DLVersionsOk",
                            100
                        });
            replyObj = SendMessageGetReply(Com_String);
            Com_String = PListReadWrite.writeXml(new List<object>{
                    "SDMessageSyncDataClassWithDevice",
                    "com.apple.Calendars",
                    "---",
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    106,
                    "___EmptyParameterString___" });


            replyObj = SendMessageGetReply(Com_String);
            Com_String =  PListReadWrite.writeXml(new List<object>{"SDMessageGetAllRecordsFromDevice",
                                                              "com.apple.Calendars"
                                                            });
            replyObj = SendMessageGetReply(Com_String);
            Com_String = PListReadWrite.writeXml(new List<object> { "SDMessageAcknowledgeChangesFromDevice",
                                                                 "com.apple.Calendars"  });
            // The reply to the first acknowledge carries the calendar records; the last dictionary
            // in it is read as calendar ID to record.
            replyObj = SendMessageGetReply(Com_String);
            Dictionary<string, object> dicRoot = GetDictionaryFromReply(replyObj);
            if (dicRoot != null && dicRoot != null && dicRoot.Keys.Count() > 0)
            {
                Dictionary<string, object> dic3 = null, dic4 = null;
                foreach (var items in dicRoot)
                {
                    dic3 = new Dictionary<string, object>();
                    dic4 = (Dictionary<string, object>)items.Value;
                    // Example: a reply {"c1": R} yields AllCalendarsDic["c1"] = {
                    // "com.apple.calendars.Calendar": R }.
                    dic3[DOMAIN_CALENDAR] = dic4;
                    AllCalendarsDic[items.Key] = dic3;
                }
            }
            // Keeps acknowledging to pull further batches until a reply is null or its first
            // element is SDMessageDeviceReadyToReceiveChanges.
            while (true)
            {
                replyObj = SendMessageGetReply(Com_String);
                if (replyObj == null || replyObj[0].ToString().Trim() == "SDMessageDeviceReadyToReceiveChanges")
                    break;
                Dictionary<string, object> tempInfoDic = GetDictionaryFromReply(replyObj);
                if (tempInfoDic != null)
                {
                    foreach (var info in tempInfoDic)
                    {
                        Dictionary<string, object> tempInfoDic1 = (Dictionary<string, object>)info.Value;
                        string entityName = null;
                        if (tempInfoDic1.ContainsKey(CALENDARS_ENTITY_NAME))
                        {
                            entityName = tempInfoDic1[CALENDARS_ENTITY_NAME].ToString();
                        }
                        // An event is stored under every calendar named in its calendar list; each
                        // such ID must already be in AllCalendarsDic from the first batch.
                        if (entityName == DOMAIN_CALENDARS_EVENT)
                        {
                            List<Object> calIDs = null;
                            if (tempInfoDic1.ContainsKey(ITEM_CALENDAR_KEY))
                            {
                                calIDs = (List<Object>)tempInfoDic1[ITEM_CALENDAR_KEY];
                            }
                            foreach (string calID in calIDs)
                            {
                                Dictionary<string, object> dic1 = (Dictionary<string, object>)AllCalendarsDic[calID];
                                if (dic1.ContainsKey(entityName))
                                {
                                    // dicRoot is reused here as that calendar's event map, created
                                    // when the calendar gets its first event.
                                    dicRoot = (Dictionary<string, object>)dic1[entityName];
                                }
                                else
                                {
                                    dicRoot = new Dictionary<string, object>();
                                    dic1[entityName] = dicRoot;
                                }
                                try
                                {
                                    // Example: event record E under key "e1" with calendar ["c1"]
                                    // lands at AllCalendarsDic["c1"][DOMAIN_CALENDARS_EVENT]["e1"]
                                    // = E; a later batch with the same key replaces it.
                                    dicRoot[info.Key] = tempInfoDic[info.Key];
                                }
                                catch (Exception ex)
                                {

                                }
                            }
                        }
                        else
                        {
                            // Any other record, such as an alarm or recurrence, is attached to
                            // each stored event whose ID appears in the record's owner list.
                            List<Object> ownerIDs = null;
                            if (tempInfoDic1.ContainsKey(ITEM_OWNER_KEY))
                            {
                                ownerIDs = (List<Object>)tempInfoDic1[ITEM_OWNER_KEY];
                            }
                            foreach (var calID in AllCalendarsDic.Keys)
                            {
                                Dictionary<string, object> dic1 = (Dictionary<string, object>)AllCalendarsDic[calID];
                                // An exception while handling one calendar is caught and ignored,
                                // and the loop goes on with the next calendar.
                                try
                                {
                                    if (dic1.ContainsKey(DOMAIN_CALENDARS_EVENT))
                                    {
                                        Dictionary<string, object> evenIDInfoDic = (Dictionary<string, object>)dic1[DOMAIN_CALENDARS_EVENT];
                                        // The event IDs are copied into a separate list, which the
                                        // inner loop then walks.
                                        List<string> keysList = new List<string>();
                                        foreach (var item in evenIDInfoDic)
                                        {
                                            keysList.Add(item.Key);
                                        }
                                        foreach (string refv in keysList)
                                        {
                                            Dictionary<string, object> dicEvenInfo = (Dictionary<string, object>)evenIDInfoDic[refv];
                                            // Example: alarm A under key "a1" with owner ["e1"] is
                                            // added into event record E as
                                            // E["com.apple.calendars.DisplayAlarm"]["a1"] = A; a
                                            // record whose owners are not stored yet is not kept
                                            // anywhere.
                                            if (dicEvenInfo != null && ownerIDs != null && ownerIDs.Contains(refv))
                                            {
                                                if (dicEvenInfo.ContainsKey(entityName))
                                                {
                                                    Dictionary<string, object> tempdic = (Dictionary<string, object>)dicEvenInfo[entityName];
                                                    if (!tempdic.ContainsKey(info.Key))
                                                        tempdic.Add(info.Key, tempInfoDic[info.Key]);
                                                    else
                                                        tempdic[info.Key] = tempInfoDic[info.Key];
                                                }
                                                else
                                                {
                                                    Dictionary<string, object> tmpDic = new Dictionary<string, object>();
                                                    tmpDic.Add(info.Key, tempInfoDic[info.Key]);
                                                    dicEvenInfo.Add(entityName, tmpDic);
                                                }
                                            }
                                        }
                                        keysList.Clear();
                                    }
                                }
                                catch (Exception ex)
                                {

                                }

                            }

                        }
                    }

                }

            }
            // Closes the session in order: finish on device, device finished, then disconnect,
            // which is sent without waiting for a reply.
            Com_String =  PListReadWrite.writeXml(new List<object>{"SDMessageFinishSessionOnDevice",
                                                              "com.apple.Calendars"});

            replyObj = SendMessageGetReply(Com_String);
            Com_String = PListReadWrite.writeXml(new List<object>{"SDMessageDeviceFinishedSession",
                                                              "com.apple.Calendars"});

            replyObj = SendMessageGetReply(Com_String);
            Com_String = PListReadWrite.writeXml(new List<object>{"DLMessageDisconnect",
                                                               "So long and thanks for all the fish"});
            replyObj = SendMessageGetReply(Com_String, false);
        }
        /// <summary>
        /// 删除日历
        /// </summary>
        /// <param name="delCalendarsIDList"></param>
        /// <returns></returns>
        public bool DelCalendars(List<Object> delCalendarsIDList)
        {
            // Uses the same opening sequence as QueryAllCalendars, but with the anchor
            // "Calendars-Device-Anchor" and a request for changes instead of all records.
            List<Object> replyObj = null;
            string Com_String = "";
            Com_String = PListReadWrite.writeXml(new List<object>{"DLMessageVersionExchange",
                                                 "DLVersionsOk",
                                                 100 });
            replyObj = SendMessageGetReply(Com_String);
            Com_String = PListReadWrite.writeXml(new List<object> { "SDMessageSyncDataClassWithDevice",
                                                         "com.apple.Calendars",
                                                         "Calendars-Device-Anchor",
                                                         DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                                         106,
                                                         "___EmptyParameterString___" });
            replyObj = SendMessageGetReply(Com_String);
            Com_String = PListReadWrite.writeXml(new List<object> { "SDMessageGetChangesFromDevice",
                                                                          "com.apple.Calendars" });
            replyObj = SendMessageGetReply(Com_String);
            Com_String = PListReadWrite.writeXml(new List<object> { "SDMessageAcknowledgeChangesFromDevice",
                                                              "com.apple.Calendars"});
            // Pending changes must be acknowledged until a reply holds a false boolean before
            // changes can be sent; replies without one keep looping, and a null reply ends the call with false.
            bool ackIsOver = false;
            while (!ackIsOver)
            {

                replyObj = SendMessageGetReply(Com_String);
                if (replyObj == null)
                    return false;
                if (replyObj != null)
                {
                    foreach (object obj in replyObj)
                    {
                        if (typeof(bool).IsAssignableFrom(obj.GetType()))
                        {
                            if ((bool)obj == false)
                                ackIsOver = true;
                        }
                    }
                }
            }

            // After the acknowledge loop, the IDs go out in one process-changes message; its reply
            // and the closing replies are not inspected, so the method returns true whenever the
            // loop ended.
            Com_String = PListReadWrite.writeXml(PrepareDelData(delCalendarsIDList));
            replyObj = SendMessageGetReply(Com_String);
            Com_String = PListReadWrite.writeXml(new List<object> { "SDMessageFinishSessionOnDevice",
                                                           "com.apple.Calendars" });
            replyObj = SendMessageGetReply(Com_String);
            Com_String = PListReadWrite.writeXml(new List<object> { "SDMessageDeviceFinishedSession",
                                                            "com.apple.Calendars" });
            replyObj = SendMessageGetReply(Com_String);
            Com_String = PListReadWrite.writeXml(new List<object> { "DLMessageDisconnect",
                                                            "So long and thanks for all the fish" });
            replyObj = SendMessageGetReply(Com_String, false);
            return true;
        }
        /// <summary>
        /// 获取文件
        /// </summary>
        public void GetContactSqlitePathFileRelay()
        {
            // A connection still open from an earlier run is closed and released before the folder
            // holding its file is deleted.
            if (_calendarConnection != null && _calendarConnection.State == System.Data.ConnectionState.Open)
            {
                _calendarConnection.Close();
                _calendarConnection.Dispose();
                _calendarConnection = null;
            }
            // The FileRelay folder under the app data path is deleted and recreated, so each run
            // starts with an empty folder.
            string copyFilePath = Path.Combine(CommonTools.GetAPPDATAPath(), "FileRelay");
            if (Directory.Exists(copyFilePath))
                Directory.Delete(copyFilePath, true);
            Directory.CreateDirectory(copyFilePath);
            // Cleared first so that a failed transfer or extraction leaves no path from an earlier
            // run.
            calendarFilePath = null;
            string cacheFilePath = Path.Combine(copyFilePath, "UserDataBase.cpio.gz");
            bool isSuccess = false;
            // Tries the file relay up to three times and stops at the first try that leaves the
            // archive on disk.
            for (int i = 3; i > 0; i--)
            {
                isSuccess = GetContactSqlite(cacheFilePath);
                if (isSuccess)
                    break;
            }
            if (isSuccess)
            {
                // The archive is extracted into the same folder and then deleted, whether or not
                // extraction worked.
                isSuccess = Com7zHelpers.getInstence().DeCompress(cacheFilePath, copyFilePath, 2);
                if (File.Exists(cacheFilePath))
                    File.Delete(cacheFilePath);
                if (isSuccess)
                {
                    calendarFilePath = Path.Combine(copyFilePath, @"var/mobile/Library/Calendar/Calendar.sqlitedb");
                    extrasFilePath = Path.Combine(copyFilePath, @"var/mobile/Library/Calendar/Extras.db");

                    // Each database is looked for under var/mobile/Library/Calendar, then under
                    // private/var/mobile/Library/Calendar; when neither exists, its path is set to
                    // null.
                    if (!File.Exists(calendarFilePath))
                    {
                        // 使用通道技术后有这个问题
                        calendarFilePath = Path.Combine(copyFilePath, @"private/var/mobile/Library/Calendar/Calendar.sqlitedb");
                        if (!File.Exists(calendarFilePath))
                        {
                            calendarFilePath = null;
                        }
                    }

                    if (!File.Exists(extrasFilePath))
                    {
                        // 使用通道技术后有这个问题
                        extrasFilePath = Path.Combine(copyFilePath, @"private/var/mobile/Library/Calendar/Extras.db");
                        if (!File.Exists(extrasFilePath))
                        {
                            extrasFilePath = null;
                        }
                    }
                }
            }
            if (calendarFilePath != null)
            {
                _calendarConnection = new SQLiteConnection("Data Source=" + calendarFilePath + ";Version=3;");
                _calendarConnection.Open();
                // With the database in WAL mode, closing the connection lets SQLite checkpoint any
                // -wal file copied beside it into the main file; any -shm or -wal file still there
                // afterwards is deleted.
                using (SQLiteCommand wal_check = new SQLiteCommand("pragma journal_mode = WAL", _calendarConnection))
                {
                    wal_check.ExecuteNonQuery();
                }
                _calendarConnection.Close();
                _calendarConnection.Dispose();

                if (File.Exists(calendarFilePath + @"-shm"))
                    File.Delete(calendarFilePath + @"-shm");
                if (File.Exists(calendarFilePath + @"-wal"))
                    File.Delete(calendarFilePath + @"-wal");
            }
        }
        #region private methods
        /// <summary>
        /// Sends one plist message through the sync service and parses the reply bytes as a plist
        /// list; returns null when no bytes come back.
        /// </summary>
        private List<Object> SendMessageGetReply(string SendMsg, bool waitingReply = true)
        {
            List<Object> returnObj = null;
            byte[] sendResult = null;
            sendResult = mobieSync.SendReciveMessage(SendMsg, waitingReply);
            if (sendResult != null)
            {
                returnObj = (List<Object>)PListReadWrite.readPlist(sendResult);
            }
            return returnObj;
        }
        /// <summary>
        /// Returns the last dictionary element of a reply, or null when the reply is null or holds
        /// no dictionary.
        /// </summary>
        private Dictionary<string, object> GetDictionaryFromReply(List<object> replyMessage)
        {
            Dictionary<string, object> returnValue = null;
            if (replyMessage != null)
            {
                foreach (object obj in replyMessage)
                {
                    if (typeof(Dictionary<string, object>).IsAssignableFrom(obj.GetType()))
                    {
                        returnValue = (Dictionary<string, object>)obj;
                    }
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Builds ["SDMessageProcessChanges", "com.apple.Calendars", {id: empty marker, ...},
        /// false, empty marker]; every item of the list must be a string, and duplicate IDs
        /// collapse into one key.
        /// </summary>
        private List<object> PrepareDelData(List<object> delCalendarsIDList)
        {
            List<object> DelSendMsg = new List<object>();

            DelSendMsg.Add("SDMessageProcessChanges");
            DelSendMsg.Add("com.apple.Calendars");

            Dictionary<string, object> DelDicRoot = new Dictionary<string, object>();
            foreach (string ID in delCalendarsIDList)
            {
                DelDicRoot[ID] = "___EmptyParameterString___";
            }
            DelSendMsg.Add(DelDicRoot);
            DelSendMsg.Add(false);
            DelSendMsg.Add("___EmptyParameterString___");
            return DelSendMsg;
        }
        /// <summary>
        /// Asks file relay for the UserDatabases set, writes it to cacheFilePath and stops the
        /// service; success means the file exists afterwards, and with no phone the result is
        /// false.
        /// </summary>
        private bool GetContactSqlite(string cacheFilePath)
        {
            bool returnValue = false;
            if (iPhone != null)
            {
                FileRelayService FileRelay = iPhone.CreateFileRelay();
                FileRelay.GetFiles(@"UserDatabases", cacheFilePath);
                FileRelay.StopFileRelayService();
                if (File.Exists(cacheFilePath))
                    returnValue = true;
                else
                    returnValue = false;
            }
            return returnValue;
        }
        #endregion
    }
}
