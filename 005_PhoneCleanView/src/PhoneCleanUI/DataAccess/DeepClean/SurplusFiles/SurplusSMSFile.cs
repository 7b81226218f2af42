/////////////////////////////////////////////////////////////////
//说明：
//       1、主要是对iphone中多余短信的处理
/////////////////////////////////////////////////////////////////
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using CalrivioPodLib;
using System.IO;
using System.Security.Cryptography;
using System.Data;
using ToolsHelper.SysLog;
using System.Windows;
using System.Windows.Forms;
using PhoneCleanUI.Utilities;
using System.Data.Common;

namespace PhoneCleanUI.DataAccess.DeepClean.SurplusFiles
{
    /// <summary>
    /// Ios 多余短信文件处理
    /// </summary>
    public class SurplusSMSFile
    {
        private SQLiteConnection _dbConnection = null;
        private IPod _ipod;
        /// <summary>
        /// Set once in the constructor: true when the device version is 6.0 or later, false
        /// otherwise and also when no device is given. It picks which schema branch runs: the
        /// attachment and message_attachment_join tables, or the madrid_attachment table with blobs
        /// in message.
        /// </summary>
        private bool _isHighVersion;
        /// <summary>
        /// Filled only by GetSMSDataBase. QueryAttachmentGuidList does not call that method, so on
        /// a new instance it sees an empty path and returns null until VerifyDataBaseDamageRecord
        /// has run once.
        /// </summary>
        private string _dbPath = "";
        /// <summary>
        /// Reset at the start of every QueryChatMessageTable call and raised when any message blob
        /// fails to parse. DeleteLowDamageMessageAttachment then deletes nothing, so attachments
        /// whose owner blob could not be read are never treated as unreferenced.
        /// </summary>
        private bool _attachmentInfoParseFailed = false;

        /// <summary>
        /// The device version string must hold at least a major and minor part for the Version
        /// constructor. A bare number such as "6" makes it throw here.
        /// </summary>
        public SurplusSMSFile(IPod ipod)
        {
            //获取设备对象
            _ipod = ipod;
            if (_ipod != null)
            {
                string iosVersion = _ipod.DeviceInfo.Version;
                Version verson = new Version(iosVersion);
                Version iosMinVersion = new Version("6.0");
                // Version compares each part as a number, not as text. "5.1.1" is below "6.0" and
                // takes the low branch. "6.0" and "10.3" both take the high branch, because 10 >
                // 6.
                if (verson>=iosMinVersion)
                {
                    _isHighVersion = true;
                }
                else
                {
                    _isHighVersion = false;
                    //记录日志信息
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Device Ios is 5");
                }
            }            
        }

        /// <summary>
        /// 校验数据库中的损坏记录
        /// </summary>
        public void VerifyDataBaseDamageRecord()
        {
            // This call must come first, because ConnDatabase reads the _dbPath it fills.
            GetSMSDataBase();
            //如果连接数据失败，则退出
            if (ConnDatabase())
            {
                // Triggers are dropped, the cleanup runs, and then they are created again with
                // their usual definitions. If a drop throws, the exception leaves this method, and
                // neither the cleanup nor the re-creation runs.
                if (_isHighVersion)
                {
                    // The trigger that is dropped here calls delete_attachment_path. This
                    // connection never registers that function, so deletes from attachment would
                    // fail while the trigger exists.
                    RemoveHighTrigger();
                    //删除附件中的多余数据
                    DeleteDamageMessageAttachment();
                    CreateHighTrigger();
                }
                else
                {
                    RemoveLowTrigger();
                    //删除附件中的多余数据
                    DeleteLowDamageMessageAttachment();
                    CreateLowTrigger();
                }
                //关闭数据库连接
                CloseDataBase();
            }
        }

        /// <summary>
        /// 获取短信附件的Guid集合
        /// </summary>
        public List<string> QueryAttachmentGuidList()
        {
            // Null means no connection could be made. An empty list means the table had no
            // non-empty GUIDs. Callers must tell these two cases apart.
            List<string> guidList = null;
            //如果连接数据失败，则退出
            if (ConnDatabase())
            {
                if (_isHighVersion)
                {
                    guidList = QueryHighAttachmentsData();
                }
                else
                {
                    guidList = QueryAllAttachmentsData();
                }
                //关闭数据库连接
                CloseDataBase();
            }
            return guidList;
        }

        /// <summary>
        /// 获取短信数据库
        /// </summary>
        private void GetSMSDataBase()
        {
            // A path already cached on the configuration object's SmsDataBaseObject wins.
            // GetSMSDBPath is used when that object is null or its path is empty.
            ConfigureTool tool = ConfigureTool.CreateInstence();
            if (tool.SmsDataBaseObject != null)
            {
                if (!string.IsNullOrEmpty(tool.SmsDataBaseObject.SMSDBPath))
                {
                    _dbPath = tool.SmsDataBaseObject.SMSDBPath;
                }
                else
                {
                    _dbPath = tool.GetSMSDBPath();
                }
            }
            else
            {
                _dbPath = tool.GetSMSDBPath();
            }
        }

        /// <summary>
        /// 连接数据库
        /// </summary>
        /// <returns></returns>
        private bool ConnDatabase()
        {
            // A missing path or file returns false before a connection object is created, so
            // _dbConnection keeps whatever it held before.
            bool isConnect = false;
            //如果路径为空，则退出
            if (string.IsNullOrEmpty(_dbPath))
            {
                return false;
            }
            //如果文件文件不存在，则退出
            if (!File.Exists(_dbPath))
            {
                return false;
            }
            try
            {
                // For example, a path of C:\tmp\sms.db gives "Data
                // Source=C:\tmp\sms.db;Version=3;".
                string conString = "Data Source=" + _dbPath + ";Version=3;";
                _dbConnection = new SQLiteConnection(conString);
                _dbConnection.Open();
                isConnect = true;
            }
            catch (Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.Write(String.Format("StackTrace:{0}---Message:{1}",
                    ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                // The failed connection is disposed and cleared, so the callers that get false
                // never touch it.
                _dbConnection.Dispose();
                _dbConnection = null;
            }
            return isConnect;
        }

        /// <summary>
        /// 关闭数据库
        /// </summary>
        private void CloseDataBase()
        {
            // Closes and disposes but leaves the field pointing at the disposed object. The next
            // ConnDatabase call replaces it.
            if (_dbConnection != null)
            {
                _dbConnection.Close();
                _dbConnection.Dispose();
            }     
        }

        /// <summary>
        /// 删除触发器（高版本）
        /// </summary>
        private void RemoveHighTrigger()
        {
            StringBuilder sqlStr = new StringBuilder();
            // There is no IF EXISTS here, so a database without this trigger makes the statement
            // throw.
            sqlStr.Append("DROP TRIGGER delete_attachment_files;");
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.Write(String.Format("StackTrace:{0}---Message:{1}",
                    ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                // Only the message is carried into the new exception. The original stack trace
                // survives only in the log line above.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 创建触发器（高版本）
        /// </summary>
        private void CreateHighTrigger()
        {
            StringBuilder sqlStr = new StringBuilder();
            // After each deleted attachment row, the trigger passes that row's filename to
            // delete_attachment_path. Re-creating it keeps later deletes made by the device's own
            // software tied to file removal.
            sqlStr.Append("CREATE TRIGGER delete_attachment_files ");
            sqlStr.Append("AFTER DELETE ON attachment ");
            sqlStr.Append("BEGIN ");
            sqlStr.Append("SELECT delete_attachment_path(old.filename); ");
            sqlStr.Append("END;");
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                    ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 删除消息附件中的损坏记录（高版本）
        /// </summary>
        private void DeleteDamageMessageAttachment()
        {            
            // Two passes follow. The first removes attachment rows that no join row references.
            // The second removes attachments whose join row points at a message that no longer
            // exists.
            StringBuilder attachmentWhere = new StringBuilder();
            StringBuilder sqlStr = new StringBuilder();
            // Reading rows here is outside any try, so a query failure leaves the method and skips
            // both passes' deletes.
            sqlStr.Append("select ROWID from attachment where ROWID not in (select attachment_id from message_attachment_join)");
            using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    //如果有记录，则查询取出
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // A null or zero ROWID is skipped. The ids build a list with a
                            // trailing comma, such as "3,7,", which DeleteAttachements trims to
                            // "3,7".
                            int rowId = reader["ROWID"] != DBNull.Value ? Convert.ToInt32(reader["ROWID"]) : 0;
                            if (rowId != 0)
                            {
                                attachmentWhere.Append(rowId);
                                attachmentWhere.Append(",");
                            }
                        }
                    }
                }
            }
            if (attachmentWhere != null && attachmentWhere.Length>0)
            {
                try
                {
                    // A delete failure is logged and swallowed here, so the second pass still
                    // runs.
                    DeleteAttachements(attachmentWhere.ToString());
                }
                catch (Exception ex)
                {
                    ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                     ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                }
            }
            StringBuilder attachmentContentId = new StringBuilder();
            // Example: message 12 was deleted but the join row (12, 5) remains. This query returns
            // 5 and the list becomes "5,".
            string query = "select attachment_id from message_attachment_join where message_id not in (select ROWID from message)";
            using (SQLiteCommand cmd = new SQLiteCommand(query, _dbConnection))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    //如果有记录，则查询取出
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            int rowId = reader["attachment_id"] != DBNull.Value ? Convert.ToInt32(reader["attachment_id"]) : 0;
                            if (rowId != 0)
                            {
                                attachmentContentId.Append(rowId);
                                attachmentContentId.Append(",");
                            }
                        }
                    }
                }
            }
            if (attachmentContentId != null && attachmentContentId.Length > 0) 
            {
                try
                {
                    string whereSql = attachmentContentId.ToString();
                    if (whereSql.EndsWith(","))
                    {
                        // "5," becomes "5", giving the list that both delete helpers put inside IN
                        // (...).
                        whereSql = whereSql.Remove(whereSql.Length - 1, 1);
                    }
                    // Join rows are removed before the attachment rows they point at.
                    // DeleteAttachementContent logs its own errors and returns 0, so
                    // DeleteAttachements runs even when the join delete fails.
                    DeleteAttachementContent(whereSql);
                    DeleteAttachements(whereSql);
                }
                catch (Exception ex)
                {
                    ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                     ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                }
            }            
        }

        /// <summary>
        /// 删除附件联合表中的数据
        /// </summary>
        /// <param name="whereSql">条件语句</param>
        private int DeleteAttachementContent(string whereSql)
        {
            // Returns the number of join rows deleted, or 0 when the statement failed. Errors are
            // logged here and never reach the caller.
            int row = 0;
            StringBuilder sqlStr = new StringBuilder();
            sqlStr.Append("delete  FROM message_attachment_join where attachment_id in (");
            // whereSql must be a non-empty, comma-separated list with no trailing comma. This
            // method does not trim it, so the caller does.
            sqlStr.Append(whereSql);
            sqlStr.Append(")");
            using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
            {
                try
                {
                    row = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                     ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                    row = 0;
                }                
            }
            return row;
        }

        /// <summary>
        /// 删除附件中的数据
        /// </summary>
        /// <param name="whereSql">删除条件</param>
        private int DeleteAttachements(string whereSql)
        {
            // Returns the number of attachment rows deleted. It returns 0 without running SQL when
            // the id list is null or empty.
            int row = 0;
            if (!string.IsNullOrEmpty(whereSql))
            {                
                if (whereSql.EndsWith(","))
                {
                    // Only one trailing comma is removed, which fits the "id," pattern both
                    // callers produce.
                    whereSql = whereSql.Remove(whereSql.Length-1,1);
                }
                string sqlStr = "delete FROM attachment where ROWID in (" + whereSql + ")";
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStr, _dbConnection))
                {
                    // Unlike DeleteAttachementContent, this method does not catch errors. Each
                    // caller wraps it in its own try.
                    row = cmd.ExecuteNonQuery();
                }
            }
            return row;
        }

        /// <summary>
        /// 获取附件数据
        /// </summary>
        private List<string> QueryHighAttachmentsData()
        {
            // Collects the guid of every attachment row in the order SQLite returns them. Null or
            // empty values are skipped and duplicates are kept.
            List<string> guidList = new List<string>();
            StringBuilder sqlStr = new StringBuilder("Select guid from attachment");
            using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string attachmentGuid = reader["guid"] != DBNull.Value ? reader["guid"].ToString() : "";
                        if (!string.IsNullOrEmpty(attachmentGuid))
                        {
                            guidList.Add(attachmentGuid);
                        }
                    }
                }
            }
            return guidList;
        }
        
        #region 处理低版本的信息

        /// <summary>
        /// 删除短信中的触发器
        /// </summary>
        private void RemoveLowTrigger()
        {
            // All seven drops share one try. If one fails, for example because that trigger is
            // absent, the drops after it do not run and the exception is thrown again after
            // logging.
            try
            {
                StringBuilder sqlStr = new StringBuilder();
                sqlStr.Append("DROP TRIGGER delete_message;");
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
                sqlStr.Clear();
                sqlStr.Append("DROP TRIGGER delete_newest_message;");
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
                sqlStr.Clear();
                sqlStr.Append("DROP TRIGGER delete_pieces;");
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
                sqlStr.Clear();
                sqlStr.Append("DROP TRIGGER insert_newest_message;");
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
                sqlStr.Clear();
                sqlStr.Append("DROP TRIGGER insert_unread_message;");
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
                sqlStr.Clear();
                sqlStr.Append("DROP TRIGGER mark_message_read;");
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
                sqlStr.Clear();
                sqlStr.Append("DROP TRIGGER mark_message_unread;");
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                 ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 创建触发器（低版本）
        /// </summary>
        private void CreateLowTrigger()
        {
            // The seven triggers are the same ones RemoveLowTrigger drops. As there, the first
            // failure stops the sequence, leaving the earlier triggers created and the later ones
            // missing.
            try
            {
                StringBuilder sqlStr = new StringBuilder();
                #region 创建触发器
                // When an unread message, as judged by read(flags), is deleted, its group's
                // unread_count goes down by one.
                sqlStr.Append("CREATE TRIGGER delete_message AFTER DELETE ON message WHEN NOT read(old.flags) ");
                sqlStr.Append("BEGIN ");
                sqlStr.Append("UPDATE msg_group ");
                sqlStr.Append("SET unread_count = (SELECT unread_count FROM msg_group WHERE ROWID = old.group_id) - 1 ");
                sqlStr.Append("WHERE ROWID = old.group_id; ");
                sqlStr.Append("END;");
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
                sqlStr.Clear();
                // Fires only when the deleted row was its group's newest_message. newest_message
                // is reset to the largest ROWID left in the group. With rows 4 and 9, deleting 9
                // makes it 4. With no rows left, the subquery gives NULL.
                sqlStr.Append("CREATE TRIGGER delete_newest_message AFTER DELETE ON message WHEN old.ROWID = (SELECT newest_message FROM msg_group WHERE ROWID = old.group_id) ");
                sqlStr.Append("BEGIN ");
                sqlStr.Append("UPDATE msg_group ");
                sqlStr.Append("SET newest_message = (SELECT ROWID FROM message WHERE group_id = old.group_id AND ROWID = (SELECT max(ROWID) FROM message WHERE group_id = old.group_id)) ");
                sqlStr.Append("WHERE ROWID = old.group_id; ");
                sqlStr.Append("END;");
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
                sqlStr.Clear();
                // Removes the msg_pieces rows that belong to the deleted message.
                sqlStr.Append("CREATE TRIGGER delete_pieces AFTER DELETE ON message ");
                sqlStr.Append("BEGIN ");
                sqlStr.Append("DELETE from msg_pieces where old.ROWID == msg_pieces.message_id; ");
                sqlStr.Append("END;");
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
                sqlStr.Clear();
                // The max is taken after the insert, so it includes the new row. With rows 4 and
                // 9, inserting 10 gives max 10, 10 >= 10 holds, and newest_message becomes 10.
                sqlStr.Append("CREATE TRIGGER insert_newest_message AFTER INSERT ON message WHEN new.ROWID >= IFNULL((SELECT MAX(ROWID) FROM message WHERE message.group_id = new.group_id), 0) ");
                sqlStr.Append("BEGIN ");
                sqlStr.Append("UPDATE msg_group ");
                sqlStr.Append("SET newest_message = new.ROWID ");
                sqlStr.Append("WHERE ROWID = new.group_id; ");
                sqlStr.Append("END;");
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
                sqlStr.Clear();
                // A new unread message raises its group's unread_count by one.
                sqlStr.Append("CREATE TRIGGER insert_unread_message AFTER INSERT ON message WHEN NOT read(new.flags) ");
                sqlStr.Append("BEGIN ");
                sqlStr.Append("UPDATE msg_group ");
                sqlStr.Append("SET unread_count = (SELECT unread_count FROM msg_group WHERE ROWID = new.group_id) + 1 ");
                sqlStr.Append("WHERE ROWID = new.group_id; ");
                sqlStr.Append("END;");
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
                sqlStr.Clear();
                // Going from unread to read lowers unread_count by one. The next trigger does the
                // reverse for read to unread, so the count stays in step with the flags.
                sqlStr.Append("CREATE TRIGGER mark_message_read AFTER UPDATE ON message WHEN NOT read(old.flags) AND read(new.flags) ");
                sqlStr.Append("BEGIN ");
                sqlStr.Append("UPDATE msg_group ");
                sqlStr.Append("SET unread_count = (SELECT unread_count FROM msg_group WHERE ROWID = new.group_id) - 1 ");
                sqlStr.Append("WHERE ROWID = new.group_id; ");
                sqlStr.Append("END;");
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
                sqlStr.Clear();
                sqlStr.Append("CREATE TRIGGER mark_message_unread AFTER UPDATE ON message WHEN read(old.flags) AND NOT read(new.flags) ");
                sqlStr.Append("BEGIN ");
                sqlStr.Append("UPDATE msg_group ");
                sqlStr.Append("SET unread_count = (SELECT unread_count FROM msg_group WHERE ROWID = new.group_id) + 1 ");
                sqlStr.Append("WHERE ROWID = new.group_id; ");
                sqlStr.Append("END;");
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
                #endregion
            }
            catch (Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                 ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 查询短信附件表中的数据
        /// </summary>
        private List<string> QueryAllAttachmentsData()
        {
            // Reads every madrid_attachment GUID, skipping null or empty values.
            // QueryAttachmentGuidList uses it directly, and the low-version cleanup uses it as the
            // full set of candidates.
            List<string> guidList = new List<string>();
            StringBuilder queryStr = new StringBuilder("select attachment_guid from madrid_attachment");
            using (SQLiteCommand cmd = new SQLiteCommand(queryStr.ToString(), _dbConnection))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    //如果有记录，则查询取出
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            string attachmentGuid = reader["attachment_guid"] != DBNull.Value ? reader["attachment_guid"].ToString() : "";
                            if (!string.IsNullOrEmpty(attachmentGuid))
                            {
                                guidList.Add(attachmentGuid);
                            }
                        }
                    }
                }
            }
            return guidList;
        }

        /// <summary>
        /// 查询短信数据
        /// </summary>
        private List<string> QueryChatMessageTable()
        {
            // Returns at most one attachment key per message: the first parsed key longer than 30
            // characters.
            List<string> attachmentGUidList = new List<string>();
            _attachmentInfoParseFailed = false;
            StringBuilder sqlStr = new StringBuilder();
            sqlStr.Append("SELECT madrid_attachmentInfo FROM message");
            using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object attachmentInfoObj = reader["madrid_attachmentInfo"];
                        // A NULL column comes back as DBNull, whose ToString is empty, so messages
                        // without an attachment blob are skipped.
                        if (attachmentInfoObj != null && !string.IsNullOrEmpty(attachmentInfoObj.ToString()))
                        {
                            try
                            {
                                Dictionary<string, object> dic = AnalyzeAttachmentInfoData(attachmentInfoObj);
                                if (dic != null && dic.Count > 0)
                                {
                                    foreach (KeyValuePair<string, object> kvp in dic)
                                    {
                                        if (!string.IsNullOrEmpty(kvp.Key))
                                        {
                                            // "head" and "f" are too short to match. The break
                                            // keeps only the first long key, so later attachments
                                            // in the same blob are not added to the list.
                                            if (kvp.Key.Length>30)
                                            {
                                                attachmentGUidList.Add(kvp.Key);
                                                break;
                                            }                                            
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {                                
                                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                                  ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                                // Reading continues with the next row after a failure. The raised
                                // flag still stops the whole cleanup in
                                // DeleteLowDamageMessageAttachment.
                                _attachmentInfoParseFailed = true;
                            }
                        }
                    }
                }
            }
            return attachmentGUidList;
        }

        /// <summary>
        /// 删除低版本的损坏消息附件
        /// </summary>
        private void DeleteLowDamageMessageAttachment()
        {
            //从附件中获取文件集合
            List<string> allAttachmentGuid = QueryAllAttachmentsData();
            //从短信表中查询出来的数据
            List<string> chatmessageList = QueryChatMessageTable();
            // One unreadable blob cancels all deletes. A GUID that was only referenced there would
            // otherwise look unreferenced.
            if (_attachmentInfoParseFailed)
            {
                return;
            }
            if (chatmessageList != null && chatmessageList.Count() > 0)
            {
                //如果附件中有数据时，则进行处理
                if (allAttachmentGuid.Count > 0)
                {
                    StringBuilder sbStr = new StringBuilder();
                    foreach (string guid in allAttachmentGuid)
                    {
                        if (!string.IsNullOrEmpty(guid))
                        {
                            // The match is a case-insensitive substring test against each parsed
                            // message key. For example, GUID "ab12" is kept when a key contains
                            // "AB12", and GUID "cd34" with no match is collected for deletion.
                            string result = chatmessageList.Find(m => m.ToLower().Contains(guid.ToLower()));
                            if (string.IsNullOrEmpty(result))
                            {
                                sbStr.Append("'");
                                // Each GUID is placed in single quotes, with any quote inside it
                                // doubled, so it forms a valid SQL string literal in the IN list,
                                // such as 'cd34','x''y'.
                                sbStr.Append(guid.Replace("'", "''"));
                                sbStr.Append("',");
                            }
                        }
                    }
                    if (sbStr!=null && sbStr.Length>0)
                    {
                        string whereSql = sbStr.ToString();
                        if (whereSql.EndsWith(","))
                        {
                            whereSql = whereSql.Remove(whereSql.Length - 1, 1);
                        }
                        try
                        {
                            StringBuilder sqlStr = new StringBuilder();
                            sqlStr.Append("Delete from madrid_attachment where attachment_guid in (");
                            sqlStr.Append(whereSql);
                            sqlStr.Append(")");
                            using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
                            {
                                cmd.ExecuteNonQuery();
                            }
                        }
                        catch (Exception ex)
                        {
                            ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                            ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                        }
                    }
                }
            }
            else 
            {
                // No message yielded an attachment key, so every madrid_attachment row counts as
                // unreferenced and the whole table is cleared.
                if (allAttachmentGuid.Count > 0)
                {
                    try
                    {
                        string sqlStr = "delete from madrid_attachment";
                        using (SQLiteCommand cmd = new SQLiteCommand(sqlStr.ToString(), _dbConnection))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                        ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                    }
                }
            }
        }

        /// <summary>
        /// 解析madrid_attachmentinfo
        /// </summary>
        /// <param name="attchmentObj"></param>
        private Dictionary<string, object> AnalyzeAttachmentInfoData(object attchmentObj)
        {
            // The cast throws when the column is not a blob. That exception, like the index errors
            // below, is caught by QueryChatMessageTable and marks the parse as failed.
            byte[] textBolb = (byte[])attchmentObj;
            Dictionary<string, object> dic = new Dictionary<string, object>();
            //记录结尾
            byte[] endTag = new byte[1];
            // Byte 66 selects the header size: 66 bytes when it is '$', otherwise 103. A blob
            // shorter than 67 bytes throws here.
            endTag[0] = textBolb[66];
            string result = Encoding.ASCII.GetString(endTag);
            //处理头部信息
            byte[] head = null;
            int headLength = 0;
            if (result == "$")
            {
                headLength = 66;
                head = new byte[66];
            }
            else
            {
                headLength = 103;
                head = new byte[103];
            }
            for (int i = 0; i < headLength; i++)
            {
                head[i] = textBolb[i];
            }
            // The key "head" is at most 4 characters, so QueryChatMessageTable never takes it for
            // a GUID.
            dic.Add("head", head);
            int index = headLength;
            string dkey = "";
            while (true)
            {
                // Each entry is a fixed 38-byte block. When the block is not the end, a 4-byte gap
                // follows it. The blob must end with exactly one byte after a block, so its length
                // is header + 38n + 4(n-1) + 1, for example 66+38+1 = 105 for one entry or 147 for
                // two.
                byte[] btGuid = new byte[38];
                for (int i = 0; i < 38; i++)
                {
                    btGuid[i] = textBolb[index];
                    index++;
                }
                string guid = Encoding.ASCII.GetString(btGuid);
                if (string.IsNullOrEmpty(guid))
                {
                    break;
                }
                else
                {
                    // Encoding.ASCII turns bytes above 127 into '?', so this Replace drops those
                    // bytes as well as '?' and '$'. A repeated key makes Dictionary.Add throw.
                    guid = guid.Replace("$", "").Replace("?", "");
                    dic.Add(guid, btGuid);
                    dkey = guid;
                }
                // With the 105-byte example, index is 104 after the first block, which equals
                // Length-1. The last byte is stored as "f" and the loop ends. Any other length
                // eventually reads past the end and throws IndexOutOfRangeException.
                if (index != (textBolb.Length - 1))
                {
                    byte[] btSpace = new byte[4];
                    for (int i = 0; i < 4; i++)
                    {
                        btSpace[i] = textBolb[index];
                        index++;
                    }
                    // Gap keys are "spac-" plus the GUID, so each is longer than the GUID itself.
                    dic.Add("spac-" + dkey, btSpace);
                }
                else
                {
                    byte[] btEndf = new byte[1];
                    btEndf[0] = textBolb[index];
                    dic.Add("f", btEndf);
                    break;
                }
            }
            return dic;
        }

        #endregion
    }
}
