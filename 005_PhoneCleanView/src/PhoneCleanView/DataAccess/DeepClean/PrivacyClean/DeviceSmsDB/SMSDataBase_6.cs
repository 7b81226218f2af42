/*
 * Reads conversations, messages and attachments from a device message SQLite database through the
 * inherited dbConnection, and deletes the ones a caller marks IsChecked, reporting progress, sizes
 * and failures through inherited events. The query methods open the connection, build chat models,
 * then each chat's messages, then each message's attachments, and close it again. The same model
 * lists come back to the delete methods. Each delete path drops the attachment and
 * chat_message_join triggers on one shared command, deletes rows in id batches or by emptying
 * whole tables, and re-creates only the triggers whose drop did not fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IPhoneConnector;
using System.Data.SQLite;
using ToolsHelper.SysLog;
using System.IO;
using System.Collections.Concurrent;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;


namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB
{
    /// <summary>
    /// Overrides the SMSDBAbstract operations. The connection, dbPath, IsSkip, IsQueryAtta, the
    /// progress counters and the Notice and CleanFailed events used throughout are inherited and
    /// are not declared in this class.
    /// </summary>
    public class SMSDataBase_6 : SMSDBAbstract
    {
        /// <summary>
        /// Holds the chat list from the most recent QuerySMSTableContent call, which replaces it
        /// each time. Several methods take a parameter with the same name that hides this field, so
        /// they work on the list they are given.
        /// </summary>
        private List<SMSChatModel> SMSMessageList;
        /// <summary>
        /// Device id handed, together with _iphone, to MatchAttachmentManifestDB whenever
        /// attachment rows are matched to files.
        /// </summary>
        private string _deviceUUID = "";
        /// <summary>
        /// The database path goes to the base constructor. The phone and device id are kept only
        /// for the attachment matching calls further down.
        /// </summary>
        public SMSDataBase_6(IPhone iphone, string DeviceUUID,string dataBasePath)
            : base(dataBasePath)
        {
            _deviceUUID = DeviceUUID;
            _iphone = iphone;
        }

        /// <summary>
        /// Drops the four attachment triggers on dbConnection as it stands, without opening or
        /// closing it, so the caller must already have it open. Each DROP sits in its own try
        /// block: a trigger that is absent is logged, and the remaining drops still run. Unlike the
        /// private helpers below, nothing is returned, so a caller cannot tell which drops failed.
        /// </summary>
        public override void RemoveTrigger()
        {
            StringBuilder sql7 = new StringBuilder();
            sql7.Append(@"DROP TRIGGER delete_attachment_files;");

            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sql7.ToString(), dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e7)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e7.StackTrace, e7.Message), LogMessager.LogMessageType.Error);
            }

            StringBuilder sql8 = new StringBuilder();
            sql8.Append(@"DROP TRIGGER before_delete_attachment_files;");

            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sql8.ToString(), dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e8)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e8.StackTrace, e8.Message), LogMessager.LogMessageType.Error);
            }

            StringBuilder sql9 = new StringBuilder();
            sql9.Append(@"DROP TRIGGER before_delete_on_attachment;");
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sql9.ToString(), dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e9)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e9.StackTrace, e9.Message), LogMessager.LogMessageType.Error);
            }
            StringBuilder sql10 = new StringBuilder();
            sql10.Append(@"DROP TRIGGER after_delete_on_attachment;");
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sql10.ToString(), dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e10)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e10.StackTrace, e10.Message), LogMessager.LogMessageType.Error);
            }
        }

        /// <summary>
        /// Re-creates the four triggers that RemoveTrigger drops, using the same statement text as
        /// the private helpers below. Each CREATE is tried on its own, so one that already exists
        /// fails, is logged and does not stop the others. Two triggers fire BEFORE DELETE on
        /// attachment with the row's ROWID and guid, and two fire AFTER DELETE with its filename.
        /// </summary>
        public override void CreateTrigger()
        {
            StringBuilder sql7 = new StringBuilder();
            sql7.Append(@"CREATE TRIGGER delete_attachment_files AFTER DELETE ON attachment ");
            sql7.Append(@"BEGIN SELECT delete_attachment_path(old.filename); END;");
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sql7.ToString(), dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e7)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e7.StackTrace, e7.Message), LogMessager.LogMessageType.Error);
            }

            StringBuilder sql8 = new StringBuilder();
            sql8.Append("CREATE TRIGGER before_delete_attachment_files BEFORE DELETE ON attachment ");
            sql8.Append("BEGIN   SELECT before_delete_attachment_path(old.ROWID, old.guid); END;");
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sql8.ToString(), dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e8)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e8.StackTrace, e8.Message), LogMessager.LogMessageType.Error);
            }

            StringBuilder sql9 = new StringBuilder();
            sql9.Append("CREATE TRIGGER before_delete_on_attachment BEFORE DELETE ON attachment ");
            sql9.Append("BEGIN   SELECT before_delete_attachment_path(OLD.ROWID, OLD.guid); END;");
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sql9.ToString(), dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e9)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e9.StackTrace, e9.Message), LogMessager.LogMessageType.Error);
            }
            StringBuilder sql10 = new StringBuilder();
            sql10.Append("CREATE TRIGGER after_delete_on_attachment AFTER DELETE ON attachment ");
            sql10.Append("BEGIN   SELECT delete_attachment_path(OLD.filename); END;");
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sql10.ToString(), dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e10)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e10.StackTrace, e10.Message), LogMessager.LogMessageType.Error);
            }
        }

        #region Attachment

        #region Delete Trigger

        /// <summary>
        /// Drops the trigger when isRemove is true and creates it otherwise. It works by
        /// overwriting the shared command's CommandText, so the next helper can reuse the same
        /// command. Returns the ExecuteNonQuery count, or -1 when the statement throws. The delete
        /// methods keep this value and re-create the trigger only when it is 0 or more, that is,
        /// when the drop did not throw. The helpers below follow the same contract.
        /// </summary>
        private static int Delete_attachment_files_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger delete_attachment_files");
                sql.Append(@"DROP TRIGGER delete_attachment_files");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                sql.Append(@"CREATE TRIGGER delete_attachment_files AFTER DELETE ON attachment ");
                sql.Append(@"BEGIN SELECT delete_attachment_path(old.filename); END;");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }

        /// <summary>
        /// The trigger body passes the deleted row's ROWID and guid to
        /// before_delete_attachment_path before the row is removed. While this trigger is dropped,
        /// attachment deletes no longer call that function.
        /// </summary>
        private static int Before_delete_attachment_files_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger before_delete_attachment_files");
                sql.Append(@"DROP TRIGGER before_delete_attachment_files");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                sql.Append(@"CREATE TRIGGER before_delete_attachment_files BEFORE DELETE ON attachment ");
                sql.Append(@"BEGIN   SELECT before_delete_attachment_path(old.ROWID, old.guid); END;");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }

        /// <summary>
        /// Has the same body as before_delete_attachment_files under another name, and the delete
        /// paths drop and restore both. A DROP of one that is absent throws and returns -1, so that
        /// trigger is not created afterwards and the set of triggers ends as it began.
        /// </summary>
        private static int Before_delete_on_attachment_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger before_delete_on_attachment");
                sql.Append(@"DROP TRIGGER before_delete_on_attachment");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                sql.Append(@"CREATE TRIGGER before_delete_on_attachment BEFORE DELETE ON attachment ");
                sql.Append(@"BEGIN   SELECT before_delete_attachment_path(OLD.ROWID, OLD.guid); END;");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }

        /// <summary>
        /// Mirrors delete_attachment_files: after each attachment delete, the trigger passes the
        /// old row's filename to delete_attachment_path. The delete paths drop and restore it under
        /// the same -1 rule.
        /// </summary>
        private static int After_delete_on_attachment_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger after_delete_on_attachment");
                sql.Append(@"DROP TRIGGER after_delete_on_attachment");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                sql.Append(@"CREATE TRIGGER after_delete_on_attachment AFTER DELETE ON attachment ");
                sql.Append(@"BEGIN   SELECT delete_attachment_path(OLD.filename); END;");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }

        /// <summary>
        /// The trigger this creates does two things after each chat_message_join delete. It
        /// recomputes message.cache_roomnames from the remaining join rows, and it deletes the
        /// message once no join row for it is left. While it is dropped, removing join rows no
        /// longer cascades into message deletes, so DeleteChatMessage and CommonDeleteAllMsgs
        /// delete from message themselves.
        /// </summary>
        private static int After_delete_on_chat_message_join_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger after_delete_on_chat_message_join");
                sql.Append(@"DROP TRIGGER after_delete_on_chat_message_join");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                sql.Append(@"CREATE TRIGGER after_delete_on_chat_message_join AFTER DELETE ON chat_message_join ");
                sql.Append(@"BEGIN  UPDATE message SET cache_roomnames = (SELECT group_concat(c.room_name) FROM chat c ");
                sql.Append(@" INNER JOIN chat_message_join j ON c.ROWID = j.chat_id WHERE j.message_id = OLD.message_id ) WHERE  message.ROWID = OLD.message_id; ");
                // The NOT IN subquery looks for any surviving join row with the same message_id,
                // and LIMIT 1 is enough because one survivor keeps the message. Example: a message
                // joined to chats 3 and 5 loses only its row for chat 3; the row for chat 5
                // remains, so the message stays.
                sql.Append(@" DELETE FROM message WHERE message.ROWID = OLD.message_id AND OLD.message_id NOT IN (SELECT chat_message_join.message_id from chat_message_join WHERE chat_message_join.message_id = OLD.message_id LIMIT 1); END;");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }

        /// <summary>
        /// The trigger sets cache_roomnames on a newly joined message to the group_concat of
        /// room_name over every chat that message is joined to. It is dropped and restored around
        /// deletes together with the other join triggers.
        /// </summary>
        private static int After_insert_on_chat_message_join_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger after_insert_on_chat_message_join");
                sql.Append(@"DROP TRIGGER after_insert_on_chat_message_join");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                sql.Append(@"CREATE TRIGGER after_insert_on_chat_message_join ");
                sql.Append(@" AFTER INSERT ON chat_message_join BEGIN ");
                sql.Append(@"    UPDATE message SET cache_roomnames = ");
                sql.Append(@"(SELECT group_concat(c.room_name) FROM chat c ");
                sql.Append(@"INNER JOIN chat_message_join j ON c.ROWID = j.chat_id ");
                sql.Append(@"WHERE j.message_id = NEW.message_id ) WHERE message.ROWID = NEW.message_id; END;");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }

        /// <summary>
        /// Contains only the cache half of after_delete_on_chat_message_join: it updates
        /// cache_roomnames after a join delete but never deletes the message.
        /// </summary>
        private static int Update_message_roomname_cache_delete_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger update_message_roomname_cache_delete");
                sql.Append(@"DROP TRIGGER update_message_roomname_cache_delete");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                sql.Append(@"CREATE TRIGGER update_message_roomname_cache_delete AFTER DELETE ON chat_message_join BEGIN     UPDATE message SET cache_roomnames = (SELECT group_concat(c.room_name) FROM chat c INNER JOIN chat_message_join j ON c.ROWID = j.chat_id WHERE j.message_id = old.message_id ) WHERE message.ROWID = old.message_id; END;");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }

        /// <summary>
        /// Same body as after_insert_on_chat_message_join under another name. Both are dropped and
        /// restored in the delete paths, each under its own -1 check.
        /// </summary>
        private static int Update_message_roomname_cache_insert_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger update_message_roomname_cache_insert");
                sql.Append(@"DROP TRIGGER update_message_roomname_cache_insert");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                sql.Append(@"CREATE TRIGGER update_message_roomname_cache_insert AFTER INSERT ON chat_message_join BEGIN ");
                sql.Append(@"    UPDATE message SET cache_roomnames = (SELECT group_concat(c.room_name) FROM chat c ");
                sql.Append(@"INNER JOIN chat_message_join j ON c.ROWID = j.chat_id ");
                sql.Append(@"WHERE j.message_id = new.message_id) WHERE message.ROWID = new.message_id; END;");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }

        /// <summary>
        /// Builds a trigger that fires after a message insert whose flags fail the read() SQL
        /// function. It raises that message's msg_group.unread_count by one, reading the current
        /// count through a subquery rather than writing unread_count + 1. The two helpers below use
        /// the same read-then-write form on AFTER UPDATE.
        /// </summary>
        private static int Insert_unread_message_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger insert_unread_message");
                sql.Append(@"DROP TRIGGER insert_unread_message");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                sql.Append(@"CREATE TRIGGER insert_unread_message AFTER INSERT ON message WHEN NOT read(new.flags) ");
                sql.Append(@"BEGIN UPDATE msg_group SET unread_count = ");
                sql.Append(@"(SELECT unread_count FROM msg_group WHERE ROWID = new.group_id) + 1 ");
                sql.Append(@"WHERE ROWID = new.group_id; END;");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }

        /// <summary>
        /// Fires only when an update moves the flags from not read to read, and lowers the group's
        /// unread_count by one. Example: group 7 with unread_count 3 drops to 2 when one of its
        /// messages is marked read.
        /// </summary>
        private static int Mark_message_read_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger mark_message_read");
                sql.Append(@"DROP TRIGGER mark_message_read");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                sql.Append(@"CREATE TRIGGER mark_message_read AFTER UPDATE ON message WHEN NOT read(old.flags) AND read(new.flags) ");
                sql.Append(@"BEGIN UPDATE msg_group SET unread_count = ");
                sql.Append(@"(SELECT unread_count FROM msg_group WHERE ROWID = new.group_id) - 1 ");
                sql.Append(@"WHERE ROWID = new.group_id; END;");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }

        /// <summary>
        /// The reverse of mark_message_read: it fires when an update moves the flags from read to
        /// not read, and raises the group's unread_count by one.
        /// </summary>
        private static int Mark_message_unread_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger mark_message_unread");
                sql.Append(@"DROP TRIGGER mark_message_unread");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                sql.Append(@"CREATE TRIGGER mark_message_unread AFTER UPDATE ON message WHEN read(old.flags) AND NOT read(new.flags) ");
                sql.Append(@"BEGIN UPDATE msg_group SET unread_count = ");
                sql.Append(@"(SELECT unread_count FROM msg_group WHERE ROWID = new.group_id) + 1 ");
                sql.Append(@"WHERE ROWID = new.group_id; END;");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Builds chat models for the messages returned by SmsManager.Query6DeletedData. The handle
        /// table is read in a short open and close of its own. QueryAbove5DeletedMessage then runs
        /// after the connection is closed, through a separate SmsManager on dbPath. HandleDict
        /// stays null when OpenDBCon returns false.
        /// </summary>
        public override List<SMSChatModel> QuerySMSSafeDeleteContent()
        {
            List<SMSChatModel> smsChatModelSets = new List<SMSChatModel>();
            Dictionary<int, string> HandleDict = null;
            if (OpenDBCon())
            {
                HandleDict = QueryMessageHandler();
                CloseDBCon();
            }

            QueryAbove5DeletedMessage(smsChatModelSets, HandleDict);
            return smsChatModelSets;
        }

        /// <summary>
        /// Each returned message becomes its own SMSChatModel, with IsDeleteData set and a one-item
        /// MsgModelList. Two deleted messages from the same handle therefore give two entries, not
        /// one grouped chat. The SMSMessageList parameter hides the field of the same name, so
        /// results go into the caller's list. The name shown is the handle's id, or the
        /// unknown-contact resource text when the HandleId is not in the map or maps to an empty
        /// string.
        /// </summary>
        public void QueryAbove5DeletedMessage(List<SMSChatModel> SMSMessageList, Dictionary<int, string> HandleDict)
        {
            List<MessageModel> messageModelSet = new List<MessageModel>();
            SmsManager sms = new SmsManager(dbPath);
            sms.Query6DeletedData(messageModelSet);
            if (messageModelSet.Count > 0 && messageModelSet != null && messageModelSet.Count > 0)
            {
                foreach (MessageModel messageModelItem in messageModelSet)
                {
                    // TextMsgSize is the only size set on these messages, so it is the value the
                    // size event receives for each one, together with a count of 1.
                    long msgTextSize = ComputeMsgTextSize(messageModelItem.MsgText);
                    messageModelItem.TextMsgSize = msgTextSize;
                    if (HandleDict.ContainsKey(messageModelItem.HandleId))
                    {
                        string address = HandleDict[messageModelItem.HandleId];
                        if (string.IsNullOrEmpty(address))
                        {
                            address = LangResManager.GetResourceValue("IMB_Common_Text_id_6");
                        }
                        SMSChatModel smsChatModelItem = new SMSChatModel();
                        smsChatModelItem.IsDeleteData = true;
                        smsChatModelItem.ContactName = address;
                        smsChatModelItem.ChatIdentifier = address;

                        if (smsChatModelItem.MsgModelList == null)
                        {
                            smsChatModelItem.MsgModelList = new List<MessageModel>();
                        }
                        smsChatModelItem.MsgModelList.Add(messageModelItem);
                        SMSMessageList.Add(smsChatModelItem);
                    }
                    else
                    {
                        SMSChatModel smsChatModelItem = new SMSChatModel();
                        smsChatModelItem.IsDeleteData = true;
                        smsChatModelItem.ChatIdentifier = LangResManager.GetResourceValue("IMB_Common_Text_id_6");
                        smsChatModelItem.ContactName = LangResManager.GetResourceValue("IMB_Common_Text_id_6");
                        if (smsChatModelItem.MsgModelList == null)
                        {
                            smsChatModelItem.MsgModelList = new List<MessageModel>();
                        }
                        smsChatModelItem.MsgModelList.Add(messageModelItem);
                        SMSMessageList.Add(smsChatModelItem);
                    }
                    // Both events fire for every message, whether or not its handle was found in
                    // HandleDict.
                    NoticeCallMessageEvent(messageModelItem.Subject);
                    NoticeDeepCleanSizeAndCountEvent(messageModelItem.TextMsgSize, 1);
                }
            }
        }

        /// <summary>
        /// Maps each handle ROWID to its id text, and requires dbConnection to be open. Rows with a
        /// null or empty id are left out, so their messages fall back to the unknown label in
        /// QueryAbove5DeletedMessage. Key 0 is added after the loop with the unknown-contact text,
        /// so a message whose HandleId is 0 resolves through the map to that same label.
        /// </summary>
        private Dictionary<int, string> QueryMessageHandler()
        {
            Dictionary<int, string> resultList = new Dictionary<int, string>();
            using (SQLiteCommand cmd = new SQLiteCommand("select ROWID,id from handle", dbConnection))
            {
                using (SQLiteDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        string address = dr["id"] != DBNull.Value ? dr["id"].ToString() : "";
                        int rowid = dr["ROWID"] != DBNull.Value ? Convert.ToInt32(dr["ROWID"]) : 0;
                        if (!string.IsNullOrEmpty(address))
                        {
                            resultList.Add(rowid, address);
                        }
                    }
                    string unKownAddress = LangResManager.GetResourceValue("IMB_Common_Text_id_6");
                    resultList.Add(0, unKownAddress);
                }
            }
            return resultList;
        }

        /// <summary>
        /// Does nothing unless isDelete is true. deleteChatList is not used to delete any rows
        /// here: it is only summed by TotalMsgSize and counted for the size event. VACUUM rebuilds
        /// the database file and drops free pages, which can still hold bytes of rows deleted
        /// earlier. A failing VACUUM is only logged, and the sizes are still reported.
        /// </summary>
        public override void DeleteSafeSMSDBContent(List<SMSChatModel> deleteChatList, bool isDelete)
        {
            StringBuilder sql4 = new StringBuilder();
            sql4.Append(@"VACUUM");
            if (isDelete)//需要删除，调用
            {
                if (OpenDBCon())
                {
                    try
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(sql4.ToString(), dbConnection))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception e4)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e4.StackTrace, e4.Message), LogMessager.LogMessageType.Error);
                    }
                    NoticeDeepCleanSizeAndCountEvent(deleteChatList.Sum(sms => sms.TotalMsgSize), deleteChatList.Count());
                    CloseDBCon();
                }

                if (OpenDBCon())
                {
                    CloseDBCon();
                }
            }
        }

        /// <summary>
        /// Deletes the checked attachment rows; nothing runs when no item is checked. Eight
        /// triggers on attachment and chat_message_join are dropped first on one command, so the
        /// deletes neither call the trigger functions nor rewrite message rows. If every item is
        /// checked, the attachment and message_attachment_join tables are emptied outright;
        /// otherwise only the checked ids are deleted. Example: 3 of 3 checked takes the wipe path,
        /// and 2 of 3 takes the by-id path.
        /// </summary>
        public override void DeleteAttachment(List<SMSAttachment> smsAttachmentList)
        {
            if (OpenDBCon())
            {
                // selectedList is a deferred LINQ query, so each Count() below walks
                // smsAttachmentList again.
                var selectedList = smsAttachmentList.Where(r => r.IsChecked);
                if (selectedList != null && selectedList.Count() > 0)
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(dbConnection))
                    {
                        int att_Files = Delete_attachment_files_Trigger(cmd, true);
                        int b_att_Files = Before_delete_attachment_files_Trigger(cmd, true);
                        int b_att_FilesOn = Before_delete_on_attachment_Trigger(cmd, true);
                        int a_att_FilesOn = After_delete_on_attachment_Trigger(cmd, true);
                        int a_chatMsgJoin = After_delete_on_chat_message_join_Trigger(cmd, true);
                        int a_insertInsert = After_insert_on_chat_message_join_Trigger(cmd, true);
                        int mRD = Update_message_roomname_cache_delete_Trigger(cmd, true);
                        int mRI = Update_message_roomname_cache_insert_Trigger(cmd, true);

                        if (selectedList != null && selectedList.Count() == smsAttachmentList.Count())
                        {
                            // CommonDeleteAllAtts empties both tables no matter which ids are in
                            // the list. The record list is a copy of the whole input and is
                            // recorded only when that call returns true. The size and count event
                            // below runs either way.
                            bool result = CommonDeleteAllAtts(cmd);
                            List<SMSAttachment> deleteItemList = new List<SMSAttachment>();
                            foreach (SMSAttachment smsAttItem in smsAttachmentList)
                            {
                                deleteItemList.Add(smsAttItem);
                            }

                            if (result == true)
                            {
                                RecordDeleteSMSAttachment(deleteItemList);
                                deleteItemList.Clear();
                            }
                            NoticeDeepCleanSizeAndCountEvent(smsAttachmentList.Sum(att => att.AttachmentSize), smsAttachmentList.Count);
                        }
                        else
                        {
                            DeleteCheckedAttachement(smsAttachmentList, cmd);
                        }
                        // Re-creation is guarded by each drop's result. A trigger whose DROP
                        // threw, for example because the database did not have it, got -1 and is
                        // not created here.
                        if (att_Files >= 0)
                        {
                            Delete_attachment_files_Trigger(cmd, false);
                        }
                        if (b_att_Files >= 0)
                        {
                            Before_delete_attachment_files_Trigger(cmd, false);
                        }
                        if (b_att_FilesOn >= 0)
                        {
                            Before_delete_on_attachment_Trigger(cmd, false);
                        }
                        if (a_att_FilesOn >= 0)
                        {
                            After_delete_on_attachment_Trigger(cmd, false);
                        }
                        if (a_chatMsgJoin >= 0)
                        {
                            After_delete_on_chat_message_join_Trigger(cmd, false);
                        }
                        if (a_insertInsert >= 0)
                        {
                            After_insert_on_chat_message_join_Trigger(cmd, false);
                        }
                        if (mRD >= 0)
                        {
                            Update_message_roomname_cache_delete_Trigger(cmd, false);
                        }
                        if (mRI >= 0)
                        {
                            Update_message_roomname_cache_insert_Trigger(cmd, false);
                        }
                    }
                }
                CloseDBCon();
            }
        }

        /// <summary>
        /// Collects the RowIDs of checked attachments into a comma list split into batches by a '|'
        /// marker, then deletes each batch with DeleteAttachementContent. When IsSkip is set, every
        /// item, checked or not, is reported through CleanFailedEvent with the skip reason, and
        /// nothing is collected.
        /// </summary>
        private void DeleteCheckedAttachement(List<SMSAttachment> smsAttachmentList, SQLiteCommand cmd)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder sbSMSAtt = new StringBuilder();
            int i = 0;
            List<SMSAttachment> deleteItemList = new List<SMSAttachment>();
            foreach (SMSAttachment smsAttItem in smsAttachmentList)
            {
                if (IsSkip)//跳过
                {
                    CleanFailInfo info = new CleanFailInfo();
                    info.FileName = smsAttItem.FileName;
                    info.FileSize = smsAttItem.AttachmentSize;
                    info.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                    CleanFailedEvent(info);
                    continue;
                }
                else
                {
                    if (smsAttItem.IsChecked)
                    {
                        sb.Append(smsAttItem.RowID);
                        sb.Append(",");
                        // The counter is tested before it is incremented, so the first '|' follows
                        // the 401st checked id and each later '|' follows a further 400. Example:
                        // 900 checked ids give batches of 401, 400 and 99.
                        if (i == 400)
                        {
                            i = 0;
                            sb.Append("|");
                        }
                        sbSMSAtt.Append(smsAttItem.MsgID);
                        sbSMSAtt.Append(",");
                        if (i == 400)
                        {
                            i = 0;
                            sbSMSAtt.Append("|");
                        }
                        deleteItemList.Add(smsAttItem);
                        i++;
                    }
                }
            }
            try
            {
                String simpleData = "";
                if (sb != null && sb.Length > 0)
                {
                    simpleData = sb.ToString();
                    if (!string.IsNullOrEmpty(simpleData))
                    {
                        // Only the final character is removed. Normally that is the last comma,
                        // but if the last id was followed by '|', the '|' goes and the trailing
                        // comma is left for CreateWhereSql. Example: exactly 401 checked ids end
                        // in ",|", which leaves one batch ending in a comma.
                        simpleData = simpleData.Remove(simpleData.Length - 1, 1);
                    }
                    sb.Clear();
                }

                String superData = "";
                if (sbSMSAtt != null && sbSMSAtt.Length > 0)
                {
                    superData = sbSMSAtt.ToString();
                    if (!string.IsNullOrEmpty(superData))
                    {
                        superData = superData.Remove(superData.Length - 1, 1);
                    }
                    sbSMSAtt.Clear();
                }
                // re is overwritten by each batch, so after the loop it holds only the last
                // batch's join-row count. The size event and RecordDeleteSMSAttachment, which
                // cover the whole collected list, run only when that last batch removed at least
                // one message_attachment_join row.
                int re = 0;
                if (!string.IsNullOrEmpty(simpleData))
                {
                    try
                    {
                        // An exception in any batch leaves the loop: later batches are not
                        // attempted, and re becomes -1, so nothing is reported or recorded.
                        String[] splitSimpleDataSet = simpleData.Split('|');
                        foreach (String a_splitdata in splitSimpleDataSet)
                        {
                            if (!string.IsNullOrEmpty(a_splitdata))
                            {
                                String wRowId = CreateWhereSql(a_splitdata);
                                re = DeleteAttachementContent(wRowId, cmd);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        re = -1;
                        ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Stack:{0},Message:{1}", ex.StackTrace, ex.Message));
                    }
                    if (re > 0)
                    {
                        NoticeDeepCleanSizeAndCountEvent(deleteItemList.Sum(att => att.AttachmentSize), deleteItemList.Count);
                        RecordDeleteSMSAttachment(deleteItemList);
                        deleteItemList.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo(ex.ToString());
            }
        }

        /// <summary>
        /// Returns null when the connection cannot be opened. Otherwise it returns the list from
        /// QueryMessageAttachmentJoinTable, which is itself null if IsSkip was already set before
        /// the query ran.
        /// </summary>
        public override List<SMSAttachment> QuerySMSAttachmentContent()
        {
            List<SMSAttachment> attachmentList = null;
            if (OpenDBCon())
            {
                attachmentList = QueryMessageAttachmentJoinTable();
                CloseDBCon();
            }
            return attachmentList;
        }

        /// <summary>
        /// Lists every attachment row with its linked message id. The LEFT JOIN keeps attachments
        /// with no message_attachment_join row, whose null message_id becomes MsgID 0. It also
        /// repeats an attachment once for each join row it has. IsSkip before the query returns
        /// null; IsSkip inside the loop stops reading but keeps the rows read so far, and these
        /// still go through matching, statistics and the UI total. An exception is logged, and the
        /// list built up to that point is returned.
        /// </summary>
        private List<SMSAttachment> QueryMessageAttachmentJoinTable()
        {
            List<SMSAttachment> smsAttachmentList = new List<SMSAttachment>();
            try
            {
                if (CheckTableExist("attachment"))
                {
                    StringBuilder sql = new StringBuilder();
                    sql.Append(@"SELECT ROWID,message_id,guid,created_date,start_date,filename ");
                    sql.Append(@"FROM attachment left join message_attachment_join ");
                    sql.Append(@" on ROWID =message_attachment_join.attachment_id");

                    if (IsSkip)
                    {
                        return null;
                    }
                    using (SQLiteCommand cmd = new SQLiteCommand(sql.ToString(), dbConnection))
                    {
                        using (SQLiteDataReader dr = cmd.ExecuteReader())
                        {
                            if (dr.HasRows)
                            {
                                while (dr.Read())
                                {
                                    if (IsSkip)
                                    {
                                        break;
                                    }
                                    SMSAttachment smsAttModel = new SMSAttachment();
                                    // Items start unchecked. DeleteAttachment and
                                    // DeleteCheckedAttachement act only on the items the caller
                                    // later marks IsChecked.
                                    smsAttModel.IsChecked = false;
                                    smsAttModel.RowID = dr["ROWID"] != DBNull.Value ? Convert.ToInt32(dr["ROWID"]) : 0;
                                    smsAttModel.MsgID = dr["message_id"] != DBNull.Value ? Convert.ToInt32(dr["message_id"]) : 0;
                                    smsAttModel.AttGUID = dr["guid"] != DBNull.Value ? dr["guid"].ToString() : "";
                                    // created_date and start_date are parsed from their text form.
                                    // A null column gives 0, which FormatDate then formats like
                                    // any other value.
                                    smsAttModel.CreateDate = dr["created_date"] != DBNull.Value ? Int64.Parse(dr["created_date"].ToString()) : 0;
                                    smsAttModel.StartDate = dr["start_date"] != DBNull.Value ? Int64.Parse(dr["start_date"].ToString()) : 0;
                                    smsAttModel.FileName = dr["filename"] != DBNull.Value ? dr["filename"].ToString() : "";
                                    NoticeCallMessageEvent(smsAttModel.FileName + "...");//通知UI
                                    smsAttModel.CreateDateText = FormatDate(smsAttModel.CreateDate);

                                    smsAttachmentList.Add(smsAttModel);
                                }
                            }
                        }
                    }
                    // The reader loop sets no sizes. The totals sent to the UI are AttachmentSize
                    // and AttachmentCount as they stand after MatchAttachmentManifestDB and
                    // StatisticsAttachemnt have run on the list.
                    if (smsAttachmentList.Count > 0)
                    {
                        MatchAttachmentFile.CreateInstence().MatchAttachmentManifestDB(_iphone, _deviceUUID, smsAttachmentList);
                    }

                    StatisticsAttachemnt(smsAttachmentList);
                    NoticeDeepCleanSizeAndCountEvent(smsAttachmentList.Sum(a => a.AttachmentSize), smsAttachmentList.Sum(a => a.AttachmentCount));//通知UI
                }
            }
            catch (Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo(ex.ToString());
            }
            return smsAttachmentList;
        }

        /// <summary>
        /// Rebuilds the chat list in the SMSMessageList field, then fills each chat's MsgModelList
        /// in turn while reporting progress as the share of chats done: 3 of 12 gives 25. A chat
        /// whose query throws is logged, keeps no messages and is not counted, so progress can end
        /// below 100. IsSkip during the chat read returns null. When OpenDBCon fails, the field's
        /// previous value is returned unchanged.
        /// </summary>
        public override List<SMSChatModel> QuerySMSTableContent()
        {
            if (OpenDBCon())
            {
                SMSMessageList = new List<SMSChatModel>();
                QueryChatTable(SMSMessageList);
                if (IsSkip)
                {
                    return null;
                }
                if (SMSMessageList != null && SMSMessageList.Count > 0)
                {
                    _currCount = 0;
                    _totalCount = SMSMessageList.Count;
                    foreach (SMSChatModel chatModelItem in SMSMessageList)
                    {
                        if (IsSkip)
                        {
                            break;
                        }
                        try
                        {
                            chatModelItem.MsgModelList = QueryChatMessageTable(chatModelItem);

                            _currCount++;
                            double persent = ((double)_currCount / (double)_totalCount) * 100;
                            NoticeProgressEvent(persent);
                        }
                        catch (Exception err)
                        {
                            ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message));
                        }
                    }
                }
                CloseDBCon();
            }
            return SMSMessageList;
        }

        /// <summary>
        /// Reads every chat row into the list. If a row's chat_identifier matches an existing model
        /// with a different service_name, the row is folded into that model by storing its ROWID in
        /// iMessageRowRowId. Example: rows (4, X, A) and then (9, X, B) give one model with RowId 4
        /// and iMessageRowRowId 9. A third row (11, X, A) finds no match, because services must
        /// differ, and becomes a new model.
        /// </summary>
        private void QueryChatTable(List<SMSChatModel> SMSMessageList)
        {
            LogMessager.WriteInfo("QueryChatTable method.get message chat.");
            StringBuilder sql = new StringBuilder();
            sql.Append(@"select ROWID,guid,style,chat_identifier,service_name,account_login,room_name from chat");
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sql.ToString(), dbConnection))
                {
                    using (SQLiteDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.HasRows)
                        {
                            while (dr.Read())
                            {
                                string chatidentifier = dr["chat_identifier"] != DBNull.Value ? dr["chat_identifier"].ToString() : "";
                                string servicename = dr["service_name"] != DBNull.Value ? dr["service_name"].ToString() : "";
                                int iMessageRowid = dr["ROWID"] != DBNull.Value ? Convert.ToInt32(dr["ROWID"]) : 0;
                                SMSChatModel smsChatModel = SMSMessageList.Find(chat => chat.ChatIdentifier == chatidentifier && chat.HandleService != servicename);
                                if (smsChatModel != null)
                                {
                                    smsChatModel.iMessageRowRowId = iMessageRowid;
                                }
                                else
                                {
                                    SMSChatModel newSMSChatModel = new SMSChatModel();
                                    newSMSChatModel.RowId = iMessageRowid;
                                    newSMSChatModel.ChatGuid = dr["guid"] != DBNull.Value ? dr["guid"].ToString() : "";
                                    newSMSChatModel.HandleService = servicename;
                                    newSMSChatModel.ChatIdentifier = chatidentifier;
                                    newSMSChatModel.AccountLogin = dr["account_login"] != DBNull.Value ? dr["account_login"].ToString() : "";
                                    newSMSChatModel.CacheRoomNames = dr["room_name"] != DBNull.Value ? dr["room_name"].ToString() : "";
                                    // HandleId and ContactName both start as the chat identifier.
                                    // QueryContactDisplayName is then run over the finished list.
                                    newSMSChatModel.HandleId = newSMSChatModel.ChatIdentifier;
                                    newSMSChatModel.ContactName = newSMSChatModel.ChatIdentifier;
                                    int chatStyle = dr["style"] != DBNull.Value ? Convert.ToInt32(dr["style"]) : 0;
                                    newSMSChatModel.ChatStyle = chatStyle;
                                    // Only a style equal to ChatModelStyle.Crowd marks the chat as
                                    // a group. A null style becomes 0, and MatchChatAddress looks
                                    // up addresses only for group chats.
                                    newSMSChatModel.IsGroupMsg = chatStyle == (int)ChatModelStyle.Crowd ? true : false;

                                    SMSMessageList.Add(newSMSChatModel);
                                }
                            }
                        }
                    }
                }
                // Both calls run after the reader has been disposed, on the complete list. An
                // exception from either is caught by the same handler as the read, so the count
                // log at the end still runs.
                MatchChatAddress(SMSMessageList);
                QueryContactDisplayName(SMSMessageList);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("QueryChatTable method failed.Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
            }
            LogMessager.WriteInfo("QueryChatTable method.MessageChat count:" + SMSMessageList.Count.ToString());
        }

        private void MatchChatAddress(List<SMSChatModel> SMSMessageList)
        {
            StringBuilder sql2 = new StringBuilder();
            sql2.Append(@"SELECT id from handle where rowid in( select handle_id from chat_handle_join where chat_id =@chat_id)");
            try
            {
                using (SQLiteCommand cmd2 = new SQLiteCommand(sql2.ToString(), dbConnection))
                {
                    cmd2.CommandText = sql2.ToString();
                    foreach (SMSChatModel chatModel in SMSMessageList)
                    {
                        if (chatModel.ChatStyle == (int)ChatModelStyle.Crowd)
                        {
                            cmd2.Parameters.AddWithValue("@chat_id", chatModel.RowId);
                            using (SQLiteDataReader dr2 = cmd2.ExecuteReader())
                            {
                                if (dr2.HasRows)
                                {
                                    while (dr2.Read())
                                    {
                                        string idAddress = dr2["id"] != DBNull.Value ? dr2["id"].ToString() : "";
                                        chatModel.AddressList.Add(idAddress);
                                    }
                                }
                            }

                            cmd2.Parameters.Clear();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("QueryChatTable method failed.Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Loads the messages joined to one chat, whose int RowId is appended into the SQL text,
        /// and builds a MessageModel for each row. Each message that is kept adds its size and
        /// attachment count to the chat totals and to the size event. IsSkip ends the read at the
        /// next row, and the messages collected so far are returned.
        /// </summary>
        private List<MessageModel> QueryChatMessageTable(SMSChatModel chatModel)
        {
            List<MessageModel> MsgList = new List<MessageModel>();
            if (CheckTableExist("Message"))
            {
                int chatRowId = chatModel.RowId;
                StringBuilder sql = new StringBuilder();
                sql.Append("select");
                sql.Append(" ROWID,text,subject,attributedBody,service,date,date_read,is_finished,cache_has_attachments,is_read,is_sent,is_from_me,is_delivered ");
                sql.Append("from Message where ROWID in (select message_id from chat_message_join where chat_id=");
                sql.Append(chatRowId);
                sql.Append(")");
                using (SQLiteCommand cmd = new SQLiteCommand(sql.ToString(), dbConnection))
                {
                    using (SQLiteDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.HasRows)
                        {
                            while (dr.Read())
                            {
                                if (IsSkip)
                                {
                                    break;
                                }

                                MessageModel messageModel = new MessageModel();
                                messageModel.RowId = dr["ROWID"] != DBNull.Value ? Convert.ToInt32(dr["ROWID"]) : 0;
                                messageModel.MsgText = dr["text"] != DBNull.Value ? dr["text"].ToString() : "";
                                // IsTextMedia is set only when the text contains something besides
                                // the character stripped by Replace. A text made only of that
                                // character leaves both IsTextMedia and IsHeartImg false.
                                if (!string.IsNullOrEmpty(messageModel.MsgText))
                                {
                                    if (!string.IsNullOrEmpty(messageModel.MsgText.Replace("￼", "")))
                                    {
                                        messageModel.IsTextMedia = true;//包含文本正常
                                    }
                                }
                                else
                                {
                                    // With no text, the body is taken from the attributedBody
                                    // blob. A read that throws is logged and treated the same as
                                    // no blob.
                                    byte[] a = null;
                                    try
                                    {
                                        a = dr["attributedBody"] != null ? dr["attributedBody"] as byte[] : null;
                                    }
                                    catch (Exception ex)
                                    {
                                        a = null;
                                        LogMessager.WriteInfo(string.Format("message:{0},stack:{1}", ex.Message, ex.StackTrace));
                                    }

                                    // The code takes the byte at offset 121 as the text length and
                                    // copies the text from offset 122. When that byte is 129, it
                                    // instead takes the length from offsets 122 and 123 and copies
                                    // from 124. The guard requires at least 122 bytes, or 124 for
                                    // the second form; otherwise the message is marked IsHeartImg.
                                    // Example: a[121]=5 copies 5 bytes from offset 122.
                                    // a[121]=129, a[122]=44, a[123]=1 copies 300 bytes from offset
                                    // 124.
                                    if (a != null && a.Length > 121 && (a[121] != 129 || a.Length > 123))
                                    {
                                        int strNum = 0;
                                        if (a[121] == 129)
                                        {
                                            byte[] a_bt = new byte[3];
                                            Array.Copy(a, 121, a_bt, 0, 3);
                                            strNum = BytesToInt(a_bt);
                                        }
                                        else
                                        {
                                            strNum = a[121];
                                        }
                                        // The length is capped at the bytes left after the text
                                        // start, so a length larger than the blob gives a shorter
                                        // string instead of an out-of-range copy. Example: a
                                        // 130-byte blob with a[121]=20 copies only 130-122 = 8
                                        // bytes.
                                        strNum = Math.Min(strNum, a.Length - (a[121] == 129 ? 124 : 122));
                                        byte[] bsText = new byte[strNum];
                                        if (a[121] == 129)
                                        {
                                            Array.Copy(a, 124, bsText, 0, strNum);
                                        }
                                        else
                                        {
                                            Array.Copy(a, 122, bsText, 0, strNum);
                                        }
                                        messageModel.MsgText = Encoding.UTF8.GetString(bsText);
                                    }
                                    else//空值，包含图片格式
                                    {
                                        messageModel.IsHeartImg = true;
                                    }
                                }
                                messageModel.Subject = dr["subject"] != DBNull.Value ? dr["subject"].ToString() : "";
                                // Dates longer than 9 digits are scaled down to 9 digits by
                                // dividing by 10 raised to the number of extra digits. Example: an
                                // 18-digit value is divided by 1000000000. A value of 9 digits or
                                // fewer is used as it is.
                                long date = dr["date"] != DBNull.Value ? Int64.Parse(dr["date"].ToString()) : 0;
                                if (date.ToString().Length > 9)
                                {
                                    int c = date.ToString().Length - 9;
                                    string d = "1";
                                    for (int e = 0; e < c; e++)
                                    {
                                        d += "0";
                                    }
                                    messageModel.MsgDate = date / Convert.ToInt32(d);
                                }
                                else
                                {
                                    messageModel.MsgDate = date;
                                }
                                // LastMsgDate is overwritten by each row, so it ends as the date
                                // of the last row the reader returns. The query has no ORDER BY.
                                chatModel.LastMsgDate = messageModel.MsgDate;
                                messageModel.MsgReadDate = dr["date_read"] != DBNull.Value ? Int64.Parse(dr["date_read"].ToString()) : 0;
                                messageModel.IsFinished = dr["is_finished"] != DBNull.Value ? Convert.ToBoolean(dr["is_finished"]) : false;
                                messageModel.IsAttachments = dr["cache_has_attachments"] != null ? Convert.ToBoolean(dr["cache_has_attachments"]) : false;
                                messageModel.IsRead = dr["is_read"] != DBNull.Value ? Convert.ToBoolean(dr["is_read"]) : false;
                                messageModel.IsSent = dr["is_sent"] != DBNull.Value ? Convert.ToBoolean(dr["is_sent"]) : false;
                                messageModel.IsFromMe = dr["is_from_me"] != DBNull.Value ? Convert.ToBoolean(dr["is_from_me"]) : false;
                                messageModel.IsDelivered = dr["is_delivered"] != DBNull.Value ? Convert.ToBoolean(dr["is_delivered"]) : false;
                                // Attachments are loaded only when IsQueryAtta is set. An IsSkip
                                // raised during that load ends the loop before this message is
                                // added. Without IsQueryAtta, a message that has attachments and
                                // no readable text (IsHeartImg) is left out of the list and out of
                                // the totals.
                                if (messageModel.IsAttachments)//有附件
                                {
                                    if (IsQueryAtta)
                                    {
                                        messageModel.AttachmentList = QueryMessageAttachmentJoinTable(messageModel.RowId);
                                        if (IsSkip)
                                        {
                                            break;
                                        }
                                        StatisticsAttachemnt(messageModel.AttachmentList, messageModel);
                                    }
                                    else
                                    {
                                        if (messageModel.IsHeartImg)
                                        {
                                            continue;
                                        }
                                    }
                                }
                                else//无附件
                                {
                                    // TextMsgSize is computed here only for messages without
                                    // attachments. For the others, the size added below is
                                    // whatever TextMsgSize and AttachmentSize already hold at that
                                    // point.
                                    long msgTextSize = ComputeMsgTextSize(messageModel.MsgText);
                                    messageModel.TextMsgSize = msgTextSize;
                                }
                                messageModel.MsgDateText = FormatDate(messageModel.MsgDate);
                                messageModel.MsgReadDateText = FormatDate(messageModel.MsgReadDate);
                                MsgList.Add(messageModel);
                                NoticeCallMessageEvent(messageModel.Subject + "...");//通知UI
                                // Each kept message adds its text plus attachment size to the
                                // chat's TotalMsgSize and 1 to TotalMsgCount.
                                // DeleteSafeSMSDBContent and the skip failure reports later read
                                // TotalMsgSize.
                                long a_totalSize = messageModel.TextMsgSize + messageModel.AttachmentSize;
                                NoticeDeepCleanSizeAndCountEvent(a_totalSize, 1);
                                chatModel.TotalMsgSize += a_totalSize;
                                chatModel.TotalMsgCount += 1;
                                chatModel.TotalAttCount += messageModel.AttachmentCount;
                            }
                        }
                    }
                }
            }
            return MsgList;
        }

        /// <summary>
        /// Reads the second and third of exactly three bytes as a little-endian 16-bit value and
        /// ignores the first byte, which in QueryChatMessageTable is the byte at offset 121 itself.
        /// Example: {x, 44, 1} gives 1*256+44 = 300. Any other array length returns 0.
        /// </summary>
        public int BytesToInt(byte[] data)
        {
            int num = 0;
            if (data.Length == 3)
            {
                num = data[2] * 256 + data[1];
            }
            return num;
        }

        /// <summary>
        /// Loads the attachments linked to one message, setting MsgID from the argument, and runs
        /// manifest matching on them when any were found. It returns null when IsSkip is already
        /// set, which leaves the message's AttachmentList null; both chat-delete paths check for
        /// that null. A skip during the read returns the rows read so far.
        /// </summary>
        private List<SMSAttachment> QueryMessageAttachmentJoinTable(int MsgID)
        {
            List<SMSAttachment> smsAttachmentList = new List<SMSAttachment>();
            if (CheckTableExist("attachment"))
            {
                StringBuilder sql = new StringBuilder();
                sql.Append(@"SELECT ROWID,guid,created_date,start_date,filename FROM attachment where ROWID in ");
                sql.Append("(select attachment_id from message_attachment_join where message_id=");
                sql.Append(MsgID);
                sql.Append(")");
                if (IsSkip)
                {
                    return null;
                }
                using (SQLiteCommand cmd = new SQLiteCommand(sql.ToString(), dbConnection))
                {
                    using (SQLiteDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.HasRows)
                        {
                            while (dr.Read())
                            {
                                if (IsSkip)
                                {
                                    break;
                                }
                                SMSAttachment smsAttModel = new SMSAttachment();
                                smsAttModel.MsgID = MsgID;
                                smsAttModel.RowID = dr["ROWID"] != null ? Convert.ToInt32(dr["ROWID"]) : 0;
                                smsAttModel.AttGUID = dr["guid"] != DBNull.Value ? dr["guid"].ToString() : "";
                                smsAttModel.CreateDate = dr["created_date"] != null ? Int64.Parse((dr["created_date"]).ToString()) : 0;
                                smsAttModel.StartDate = dr["start_date"] != null ? Int64.Parse((dr["start_date"]).ToString()) : 0;
                                smsAttModel.FileName = dr["filename"] != null ? dr["filename"].ToString() : "";
                                NoticeCallMessageEvent(smsAttModel.FileName + "...");//通知UI
                                smsAttModel.CreateDateText = FormatDate(smsAttModel.CreateDate);
                                smsAttachmentList.Add(smsAttModel);
                            }
                        }
                    }
                }
                if (smsAttachmentList.Count > 0)
                {
                    MatchAttachmentFile.CreateInstence().MatchAttachmentManifestDB(_iphone, _deviceUUID, smsAttachmentList);
                }
            }
            return smsAttachmentList;
        }

        /// <summary>
        /// Deletes the local backup copies of checked attachments, one file per
        /// AttachDetailModel.BackUpFilePath; the database is not touched. A path that no longer
        /// exists is reported through CleanFailedEvent with the not-exist reason, and the loop
        /// continues. A null list does nothing.
        /// </summary>
        public override void DeleteSelectedAttachment(List<SMSAttachment> smsAttachmentList)
        {
            if (smsAttachmentList != null)
            {
                foreach (SMSAttachment smsAttItem in smsAttachmentList)
                {
                    if (smsAttItem.IsChecked)
                    {
                        foreach (AttachDetailModel aduItem in smsAttItem.AttachDetailList)
                        {
                            if (File.Exists(aduItem.BackUpFilePath))
                            {
                                File.Delete(aduItem.BackUpFilePath);
                            }
                            else
                            {
                                CleanFailInfo info = new CleanFailInfo();
                                info.FileName = aduItem.BackUpFilePath;
                                info.FileSize = aduItem.FileSize;
                                info.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                                CleanFailedEvent(info);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts messages whose IsChecked is true, not null, across all chats. DeleteSelectChatSet
        /// uses this count as the progress denominator. Example: chats with 3 and 2 checked
        /// messages give 5.
        /// </summary>
        private int ComputeCleanMessageCount(List<SMSChatModel> RemoveChatList)
        {
            int messageCount = 0;
            foreach (SMSChatModel smsChatItem in RemoveChatList)
            {
                if (smsChatItem.MsgModelList != null && smsChatItem.MsgModelList.Count > 0)
                {
                    List<MessageModel> removeMsgList = smsChatItem.MsgModelList.FindAll(m => m.IsChecked.HasValue && m.IsChecked.Value);
                    if (removeMsgList != null && removeMsgList.Count > 0)
                    {
                        messageCount += removeMsgList.Count;
                    }
                }
            }

            return messageCount;
        }

        /// <summary>
        /// Counts the ids in a comma list by splitting on commas: "5,9,12" gives 3. CreateWhereSql
        /// has already stripped any trailing comma, which would otherwise add an empty entry to the
        /// count.
        /// </summary>
        private int ComputeCleanMessageCount(string whereSql)
        {
            int messageCount = 0;
            if (!string.IsNullOrEmpty(whereSql))
            {
                string[] ids = whereSql.Split(',');
                if (ids != null && ids.Length != 0)
                {
                    messageCount = ids.Length;
                }
            }
            return messageCount;
        }

        /// <summary>
        /// Deletes the checked chats along with their messages and attachments; a null or empty
        /// list throws. Nothing is deleted unless at least one chat has IsChecked true. If all
        /// chats are checked, whole tables are emptied in the order attachments, messages, chats,
        /// and each step runs only if the previous one returned true. Otherwise each chat is
        /// handled on its own. Both paths then reset sequence counters, restore triggers and run
        /// VACUUM.
        /// </summary>
        public override void DeleteSelectChatSet(List<SMSChatModel> RemoveChatList)
        {
            if (RemoveChatList == null || RemoveChatList.Count == 0)
            {
                throw new Exception("Remove Object Is Null");
            }
            if (OpenDBCon())
            {
                int result = 0;
                _currCount = 0;
                // These progress counters are advanced batch by batch inside
                // CommonDeleteMsgMethod. They are reset here so the percentage covers only this
                // call.
                _totalCount = ComputeCleanMessageCount(RemoveChatList);
                long deleteMsgSize = RemoveChatList.Sum(r => r.TotalMsgSize);

                var selectedList = RemoveChatList.Where(r => r.IsChecked == true);
                if (selectedList != null && selectedList.Count() > 0)
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(dbConnection))
                    {
                        int att_Files = Delete_attachment_files_Trigger(cmd, true);
                        int b_att_Files = Before_delete_attachment_files_Trigger(cmd, true);
                        int b_att_FilesOn = Before_delete_on_attachment_Trigger(cmd, true);
                        int a_att_FilesOn = After_delete_on_attachment_Trigger(cmd, true);
                        int a_chatMsgJoin = After_delete_on_chat_message_join_Trigger(cmd, true);
                        int a_insertInsert = After_insert_on_chat_message_join_Trigger(cmd, true);
                        int mRD = Update_message_roomname_cache_delete_Trigger(cmd, true);
                        int mRI = Update_message_roomname_cache_insert_Trigger(cmd, true);

                        // If every chat has IsChecked true, the tables are wiped wholesale. Any
                        // unchecked or partly checked chat sends the whole list down the per-chat
                        // path.
                        if (selectedList != null && selectedList.Count() == RemoveChatList.Count())
                        {
                            // Gathers every attachment model of every message in every chat,
                            // checked or not, because the wipe below removes them all. The list is
                            // recorded only if the attachment wipe returns true.
                            List<SMSAttachment> deleteItemList = new List<SMSAttachment>();
                            NoticeProgressEvent(5);
                            foreach (SMSChatModel smsChatItem in RemoveChatList)
                            {
                                // When skipping, every chat is reported as a failure, and the bulk
                                // delete below does not run.
                                if (IsSkip)//跳过
                                {
                                    CleanFailInfo info = new CleanFailInfo();
                                    info.FileName = smsChatItem.ContactName;
                                    info.FileSize = smsChatItem.TotalMsgSize;
                                    info.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                                    CleanFailedEvent(info);
                                    continue;
                                }
                                if (smsChatItem.MsgModelList != null && smsChatItem.MsgModelList.Count > 0)
                                {
                                    foreach (MessageModel messageModelItem in smsChatItem.MsgModelList)
                                    {
                                        if (messageModelItem.AttachmentList != null)
                                        {
                                            deleteItemList.AddRange(messageModelItem.AttachmentList);
                                        }
                                    }
                                }
                            }

                            if (!IsSkip)
                            try
                            {
                                NoticeProgressEvent(25);
                                bool re_Atts = CommonDeleteAllAtts(cmd);
                                if (re_Atts == true)
                                {
                                    NoticeProgressEvent(50);
                                    RecordDeleteSMSAttachment(deleteItemList);
                                    deleteItemList.Clear();
                                    // CommonDeleteAllMsgs returns false when chat_message_join
                                    // lost no rows. A database with messages but an empty join
                                    // table therefore stops here, and its chats are left in place.
                                    bool re_Msgs = CommonDeleteAllMsgs(cmd);
                                    if (re_Msgs == true)
                                    {
                                        NoticeProgressEvent(85);
                                        bool re_Chats = CommonDeletesAllChats(cmd);
                                        NoticeProgressEvent(100);
                                    }
                                    else
                                    {
                                        LogMessager.WriteInfo("Delete Msg Data Is Error.");
                                    }
                                }
                                else
                                {
                                    LogMessager.WriteInfo("Delete Att Data Is Error.");
                                }
                            }
                            catch (Exception ex)
                            {
                                LogMessager.WriteInfo(ex.ToString());
                            }
                        }
                        else
                        {
                            foreach (SMSChatModel smsChatItem in RemoveChatList)
                            {
                                // On this path a skip reports each remaining chat as a failure,
                                // while chats processed before the skip stay deleted.
                                if (IsSkip)//跳过
                                {
                                    CleanFailInfo info = new CleanFailInfo();
                                    info.FileName = smsChatItem.ContactName;
                                    info.FileSize = smsChatItem.TotalMsgSize;
                                    info.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                                    CleanFailedEvent(info);
                                    continue;
                                }
                                // Messages are processed for chats that are fully checked or
                                // partly checked (IsChecked null). CommonDeleteMsgMethod deletes
                                // only the messages and attachments whose own IsChecked is set.
                                // Only a fully checked chat also loses its chat row below.
                                if (smsChatItem.IsChecked == null || smsChatItem.IsChecked.Value)
                                {
                                    if (smsChatItem.MsgModelList != null && smsChatItem.MsgModelList.Count > 0)
                                    {
                                        CommonDeleteMsgMethod(smsChatItem.MsgModelList, smsChatItem, cmd);
                                    }
                                }
                                if (smsChatItem.IsChecked != null)
                                {
                                    if (smsChatItem.IsChecked.Value)
                                    {
                                        try
                                        {
                                            // The chat row is deleted by RowId. A count above 0
                                            // means the row existed and was removed. A count of 0,
                                            // from no matching row or a caught error, is reported
                                            // as a not-exist failure.
                                            StringBuilder sqlText = new StringBuilder();
                                            sqlText.Append("DELETE FROM chat WHERE ROWID=");
                                            sqlText.Append(smsChatItem.RowId);
                                            try
                                            {
                                                cmd.CommandText = sqlText.ToString();
                                                result = cmd.ExecuteNonQuery();
                                            }
                                            catch (Exception ex)
                                            {
                                                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                                                result = 0;
                                            }

                                            // The handle join rows are removed only after the chat
                                            // row itself was deleted. Only those handles' links to
                                            // chats that no longer exist are cleared.
                                            if (result > 0)
                                            {
                                                try
                                                {
                                                    List<int> HandleROWIDList = QueryChatHandle(smsChatItem.RowId);
                                                    if (HandleROWIDList != null && HandleROWIDList.Count > 0)
                                                    {
                                                        result = DeleteHandleRelevanceTable(HandleROWIDList);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                                                }
                                            }
                                            else
                                            {
                                                CleanFailInfo info = new CleanFailInfo();
                                                info.FileName = smsChatItem.ContactName;
                                                info.FileSize = smsChatItem.TotalMsgSize;
                                                info.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                                                CleanFailedEvent(info);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            CleanFailInfo info = new CleanFailInfo();
                                            info.FileName = smsChatItem.ContactName;
                                            info.FileSize = smsChatItem.TotalMsgSize;
                                            info.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");
                                            CleanFailedEvent(info);
                                            LogMessager.WriteInfo(ex.ToString());
                                        }
                                    }
                                }
                            }
                        }

                        // Runs after either delete path and before the triggers are restored. See
                        // UpdateSqlite_Sequence_Properties for the values it writes.
                        UpdateSqlite_Sequence_Properties(cmd);

                        if (att_Files >= 0)
                        {
                            Delete_attachment_files_Trigger(cmd, false);
                        }
                        if (b_att_Files >= 0)
                        {
                            Before_delete_attachment_files_Trigger(cmd, false);
                        }
                        if (b_att_FilesOn >= 0)
                        {
                            Before_delete_on_attachment_Trigger(cmd, false);
                        }
                        if (a_att_FilesOn >= 0)
                        {
                            After_delete_on_attachment_Trigger(cmd, false);
                        }
                        if (a_chatMsgJoin >= 0)
                        {
                            After_delete_on_chat_message_join_Trigger(cmd, false);
                        }
                        if (a_insertInsert >= 0)
                        {
                            After_insert_on_chat_message_join_Trigger(cmd, false);
                        }
                        if (mRD >= 0)
                        {
                            Update_message_roomname_cache_delete_Trigger(cmd, false);
                        }
                        if (mRI >= 0)
                        {
                            Update_message_roomname_cache_insert_Trigger(cmd, false);
                        }

                        // VACUUM runs last, after the triggers are back. It rebuilds the file,
                        // dropping the free pages left by the deletes instead of keeping them with
                        // their old bytes. A failure is only logged.
                        StringBuilder sql7 = new StringBuilder();
                        sql7.Append(@"VACUUM");
                        try
                        {
                            cmd.CommandText = sql7.ToString();
                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception ex7)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex7.StackTrace, ex7.Message), LogMessager.LogMessageType.Error);
                        }
                    }
                }
                CloseDBCon();
            }

            if (OpenDBCon())
            {
                CloseDBCon();
            }
        }

        /// <summary>
        /// Empties chat, then chat_handle_join. result is overwritten by the second statement, so
        /// the return value says only whether chat_handle_join lost at least one row. A database
        /// whose chats have no handle links returns false even though chat was emptied. Either
        /// failure is logged and counted as 0.
        /// </summary>
        private bool CommonDeletesAllChats(SQLiteCommand cmd)
        {
            string sql25 = @"DELETE FROM chat";
            int result = 0;
            try
            {
                cmd.CommandText = sql25;
                result = cmd.ExecuteNonQuery();
            }
            catch (Exception ex25)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex25.StackTrace, ex25.Message), LogMessager.LogMessageType.Error);
                result = 0;
            }

            string sql26 = @"DELETE FROM chat_handle_join";
            try
            {
                cmd.CommandText = sql26;
                result = cmd.ExecuteNonQuery();
            }
            catch (Exception ex26)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex26.StackTrace, ex26.Message), LogMessager.LogMessageType.Error);
                result = 0;
            }

            if (result <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Empties attachment, then message_attachment_join, with the triggers already dropped so
        /// no trigger body runs for each row. Only a negative count from the join-table delete
        /// returns false. A caught failure sets 0 and still returns true, and an empty join table
        /// also returns true.
        /// </summary>
        private bool CommonDeleteAllAtts(SQLiteCommand cmd)
        {
            int result = 0;
            string sql20 = @"DELETE FROM attachment";
            cmd.CommandText = sql20;
            try
            {
                result = cmd.ExecuteNonQuery();
            }
            catch (Exception ex20)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex20.StackTrace, ex20.Message), LogMessager.LogMessageType.Error);
                result = 0;
            }

            string sql21 = @"DELETE FROM message_attachment_join";
            cmd.CommandText = sql21;
            try
            {
                result = cmd.ExecuteNonQuery();
            }
            catch (Exception ex21)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex21.StackTrace, ex21.Message), LogMessager.LogMessageType.Error);
                result = 0;
            }

            if (result < 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Empties message, then chat_message_join. As in CommonDeletesAllChats, only the second
        /// count decides the result: true when at least one join row was removed, false when the
        /// join table was already empty or its delete failed.
        /// </summary>
        private bool CommonDeleteAllMsgs(SQLiteCommand cmd)
        {
            int result = 0;
            string sql22 = @"delete from message";
            try
            {
                cmd.CommandText = sql22;
                result = cmd.ExecuteNonQuery();
            }
            catch (Exception ex22)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex22.StackTrace, ex22.Message), LogMessager.LogMessageType.Error);
                result = 0;
            }

            string sql23 = @"delete from chat_message_join";
            try
            {
                cmd.CommandText = sql23;
                result = cmd.ExecuteNonQuery();
            }
            catch (Exception ex23)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex23.StackTrace, ex23.Message), LogMessager.LogMessageType.Error);
                result = 0;
            }

            if (result <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Within one chat, deletes the checked attachments first and then the checked messages.
        /// Attachment RowIDs are taken from every message's AttachmentList, so a checked attachment
        /// is removed even when its message stays. Both id lists are split into '|'-separated
        /// batches with the same 401-then-400 sizing as DeleteCheckedAttachement, using separate
        /// counters j and i. Always returns true; outcomes are reported only through events and the
        /// log.
        /// </summary>
        private bool CommonDeleteMsgMethod(List<MessageModel> RemoveMsgList, SMSChatModel smsChatItem, SQLiteCommand cmd)
        {
            List<SMSAttachment> deleteItemList = new List<SMSAttachment>();
            StringBuilder sb = new StringBuilder();
            StringBuilder sbSMSAtt = new StringBuilder();
            bool result = true;
            long CleanSMSSize = 0;
            int CleanMsgCount = 0;
            int j = 0;
            int i = 0;
            foreach (MessageModel msgModelItem in RemoveMsgList)
            {
                if (msgModelItem.AttachmentList != null && msgModelItem.AttachmentList.Count > 0)
                {
                    foreach (SMSAttachment smsAttItem in msgModelItem.AttachmentList)
                    {
                        if (smsAttItem.IsChecked)
                        {
                            sb.Append(smsAttItem.RowID);
                            sb.Append(",");
                            if (j == 400)
                            {
                                j = 0;
                                sb.Append("|");
                            }
                            deleteItemList.Add(smsAttItem);
                            j++;
                        }
                    }
                }
                if (msgModelItem.IsChecked != null && msgModelItem.IsChecked.Value)
                {
                    sbSMSAtt.Append(msgModelItem.RowId);
                    sbSMSAtt.Append(",");
                    if (i == 400)
                    {
                        i = 0;
                        sbSMSAtt.Append("|");
                    }
                    // CleanSMSSize and CleanMsgCount cover checked messages only. They are sent
                    // once, after all message batches, in a single size event.
                    CleanSMSSize += msgModelItem.TotalSize;
                    CleanMsgCount++;
                    i++;
                }
            }
            String simpleData = "";
            if (sb != null && sb.Length > 0)
            {
                simpleData = sb.ToString();
                if (!string.IsNullOrEmpty(simpleData))
                {
                    simpleData = simpleData.Remove(simpleData.Length - 1, 1);
                }
                sb.Clear();
            }

            String superData = "";
            if (sbSMSAtt != null && sbSMSAtt.Length > 0)
            {
                superData = sbSMSAtt.ToString();
                if (!string.IsNullOrEmpty(superData))
                {
                    superData = superData.Remove(superData.Length - 1, 1);
                }
                sbSMSAtt.Clear();
            }
            int re = 0;
            if (!string.IsNullOrEmpty(simpleData))
            {
                try
                {
                    String[] splitSimpleDataSet = simpleData.Split('|');
                    foreach (String a_splitdata in splitSimpleDataSet)
                    {
                        if (!string.IsNullOrEmpty(a_splitdata))
                        {
                            String wRowId = CreateWhereSql(a_splitdata);
                            re = DeleteAttachementContent(wRowId, cmd);
                        }
                    }
                }
                catch (Exception ex)
                {
                    re = -1;
                    ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Stack:{0},Message:{1}", ex.StackTrace, ex.Message));
                }
                // As in DeleteCheckedAttachement, re reflects only the last attachment batch. The
                // record call covers all collected attachments and runs when that last batch
                // removed at least one join row.
                if (re > 0)
                {
                    RecordDeleteSMSAttachment(deleteItemList);
                    deleteItemList.Clear();
                }
            }

            if (!string.IsNullOrEmpty(superData))
            {
                String[] superDataSet = superData.Split('|');
                foreach (String a_superData in superDataSet)
                {
                    if (!string.IsNullOrEmpty(a_superData))
                    {
                        String wsa = CreateWhereSql(a_superData);
                        if (!string.IsNullOrEmpty(wsa))
                        {
                            // For each message batch, the UI first gets a subject from
                            // GetFristMsgSubject; then the batch is deleted and progress advances
                            // by the batch's id count. Example: with _totalCount 800 and a first
                            // batch of 401 ids, progress moves from 0 to 50.125.
                            String subject = GetFristMsgSubject(wsa, RemoveMsgList);
                            NoticeCallMessageEvent(subject);
                            DeleteChatMessage(wsa, cmd);

                            int msgCount = ComputeCleanMessageCount(wsa);
                            _currCount += msgCount;
                            double persent = ((double)_currCount / (double)_totalCount) * 100;
                            NoticeProgressEvent(persent);
                        }
                    }
                }
                NoticeDeepCleanSizeAndCountEvent(CleanSMSSize, CleanMsgCount);
            }

            return result;
        }

        /// <summary>
        /// Strips one trailing comma so the text can sit inside an SQL IN list: "4,8," becomes
        /// "4,8". Only a single comma is removed, and null or empty text is returned unchanged.
        /// </summary>
        private string CreateWhereSql(string sqlText)
        {
            if (!string.IsNullOrEmpty(sqlText))
            {
                if (sqlText[sqlText.Length - 1] == ',')
                {
                    sqlText = sqlText.Remove(sqlText.Length - 1, 1);
                }
            }
            return sqlText;
        }

        /// <summary>
        /// Deletes the listed message rows, then their chat_message_join rows. With the join
        /// triggers dropped, removing the join rows does not touch message again. The ids are
        /// placed directly into the SQL text, so whereSql must be a plain comma list of integers.
        /// Returns the join-row count; a failing statement is logged and counts as 0.
        /// </summary>
        private int DeleteChatMessage(string whereSql, SQLiteCommand cmd)
        {
            int result = 0;
            string sql23 = @"delete from message where ROWID in (" + whereSql + ")";
            try
            {
                cmd.CommandText = sql23;
                result = cmd.ExecuteNonQuery();
            }
            catch (Exception ex23)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex23.StackTrace, ex23.Message), LogMessager.LogMessageType.Error);
                result = 0;
            }

            StringBuilder sql24 = new StringBuilder();
            sql24.Append(@"DELETE FROM chat_message_join where message_id in (");
            sql24.Append(whereSql);
            sql24.Append(")");
            try
            {
                cmd.CommandText = sql24.ToString();
                result = cmd.ExecuteNonQuery();
            }
            catch (Exception ex24)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex24.StackTrace, ex24.Message), LogMessager.LogMessageType.Error);
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Increments the value stored under __IMDRecordSequenceNumber in
        /// _SqliteDatabaseProperties. It then sets each sqlite_sequence counter for chat, handle,
        /// message and attachment to that table's current row count; an UPDATE whose name has no
        /// row changes nothing. Example: a clean that leaves 12 messages sets the message counter
        /// to 12, and a full wipe sets it to 0. None of the five statements is caught here.
        /// </summary>
        private void UpdateSqlite_Sequence_Properties(SQLiteCommand cmd)
        {
            string sql271 = @"update sqlite_sequence set seq=(select count(*) from chat) where name='chat'";
            string sql272 = @"update sqlite_sequence set seq=(select count(*) from handle) where name='handle'";
            string sql273 = @"update sqlite_sequence set seq=(select count(*) from message) where name='message'";
            string sql274 = @"update sqlite_sequence set seq=(select count(*) from attachment) where name='attachment'";
            StringBuilder sql275 = new StringBuilder();
            sql275.Append(@"update _SqliteDatabaseProperties set value=value+1 where key='__IMDRecordSequenceNumber'");
            cmd.CommandText = sql275.ToString();
            cmd.ExecuteNonQuery();
            cmd.CommandText = sql271;
            cmd.ExecuteNonQuery();
            cmd.CommandText = sql272;
            cmd.ExecuteNonQuery();
            cmd.CommandText = sql273;
            cmd.ExecuteNonQuery();
            cmd.CommandText = sql274;
            cmd.ExecuteNonQuery();

        }

        /// <summary>
        /// Deletes the attachment rows for the listed ids, then their message_attachment_join rows.
        /// Only the join-row count is returned; the attachment delete's own count is discarded. A
        /// failing join delete is logged and returns 0.
        /// </summary>
        private int DeleteAttachementContent(string whereSql, SQLiteCommand cmd)
        {
            int result = 0;

            DeleteAttachements(whereSql, cmd);

            StringBuilder sql17 = new StringBuilder();
            sql17.Append(@"delete  FROM message_attachment_join where attachment_id in (");
            sql17.Append(whereSql);
            sql17.Append(")");
            cmd.CommandText = sql17.ToString();
            try
            {
                result = cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Runs the attachment delete only for non-empty id text, first stripping one trailing
        /// comma as CreateWhereSql does. Returns the deleted-row count, or 0 when the text is empty
        /// or the delete throws.
        /// </summary>
        private int DeleteAttachements(string whereSql, SQLiteCommand cmd)
        {
            int result = 0;
            if (!string.IsNullOrEmpty(whereSql))
            {
                if (whereSql.EndsWith(","))
                {
                    whereSql = whereSql.Remove(whereSql.Length - 1, 1);
                }
                string sql16 = @"delete FROM attachment where ROWID in (" + whereSql + ")";
                try
                {
                    cmd.CommandText = sql16;
                    result = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    result = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the handle ids linked to one chat through a command of its own. The caller runs it
        /// after the chat row is gone, while that chat's chat_handle_join rows still exist, which
        /// is where the ids come from. Only ids above 0 are kept.
        /// </summary>
        private List<int> QueryChatHandle(int chatid)
        {
            List<int> HandleROWIDList = new List<int>();
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT handle_id FROM chat_handle_join WHERE chat_id=");
            sb.Append(chatid);
            using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), dbConnection))
            {
                using (SQLiteDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            int handleROWID = dr["handle_id"] != null ? Convert.ToInt32(dr["handle_id"]) : 0;
                            if (handleROWID > 0)
                            {
                                HandleROWIDList.Add(handleROWID);
                            }
                        }
                    }
                }
            }
            return HandleROWIDList;
        }

        /// <summary>
        /// Turns the handle ids into a comma list for the IN clause; {3, 7} becomes "3,7". The
        /// caller passes only a non-empty list. The delete runs on its own command. Any error is
        /// swallowed without logging and returns 0; otherwise the number of join rows removed is
        /// returned.
        /// </summary>
        private int DeleteHandleRelevanceTable(List<int> HandleROWIDSet)
        {
            string sqlWhen = "";
            foreach (int item in HandleROWIDSet)
            {
                sqlWhen = sqlWhen + item.ToString() + ",";
            }
            if (!string.IsNullOrEmpty(sqlWhen))
            {
                sqlWhen = sqlWhen.Remove(sqlWhen.Length - 1, 1);
            }
            int result = 0;
            StringBuilder sql = new StringBuilder();
            sql.Append("delete from chat_handle_join where chat_id not in (select ROWID from chat) and handle_id in (");
            sql.Append(sqlWhen);
            sql.Append(")");
            using (SQLiteCommand cmd = new SQLiteCommand(sql.ToString(), dbConnection))
            {
                try
                {
                    result = cmd.ExecuteNonQuery();
                }
                catch
                {
                    result = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true when the removal list has as many entries as the message's AttachmentList.
        /// Only the counts are compared, not which attachments they hold. Example: 2 of 2 gives
        /// true, and 1 of 2 gives false.
        /// </summary>
        private bool CheckIsDeleteAll(List<SMSAttachment> RemoveAttachList, MessageModel MessageItem)
        {
            if (RemoveAttachList.Count == MessageItem.AttachmentList.Count)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a comma list of the checked attachments' RowIDs: checked rows 5 and 9 give "5,9",
        /// and none checked gives an empty string. Unlike the batch builders above, it makes a
        /// single list with no '|' markers.
        /// </summary>
        private string CreateDeleteAttachmentWhereSql(List<SMSAttachment> RemoveAttachList)
        {
            String attRowidSets = "";
            foreach (SMSAttachment item in RemoveAttachList)
            {
                if (item.IsChecked)
                {
                    attRowidSets = attRowidSets + item.RowID.ToString() + ",";
                }
            }
            if (!string.IsNullOrEmpty(attRowidSets))
            {
                attRowidSets = attRowidSets.Remove(attRowidSets.Length - 1, 1);
            }
            return attRowidSets;
        }

        #endregion
    }
}
