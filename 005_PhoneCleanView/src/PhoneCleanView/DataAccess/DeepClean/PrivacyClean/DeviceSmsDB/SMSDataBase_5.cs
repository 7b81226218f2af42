/*
 * Reads and cleans an iPhone SMS store held in SQLite, using the madrid_chat, message and
 * madrid_attachment tables. Queries go from chats to each chat's messages, and then through each
 * message's attachment blob to its attachment rows, with size, count and progress reported through
 * base-class events. Deletion drops the message triggers, removes checked attachment rows and
 * messages in ROWID batches, deletes fully checked chats, realigns sqlite_sequence, restores the
 * triggers and runs VACUUM. Most public entry points open and close the shared dbConnection
 * themselves, so the private helpers assume it is already open. IsSkip is checked between steps to
 * stop work, and skipped items are reported through CleanFailedEvent.
 */
using IPhoneConnector;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB
{
    /// <summary>
    /// dbConnection, dbPath, _iphone, IsSkip, IsQueryAtta, _currCount, _totalCount and the
    /// Notice/CleanFailed helpers are not declared here, so they come from SMSDBAbstract; this
    /// class only supplies the queries and deletes for this table layout.
    /// </summary>
    public class SMSDataBase_5 : SMSDBAbstract
    {
        #region 全局变量
        /// <summary>
        /// Set only by QuerySMSTableContent, which fills and returns it. QuerySMSSafeDeleteContent
        /// and QueryChatTable use a local or parameter of the same name that hides this field.
        /// </summary>
        private List<SMSChatModel> SMSMessageList;
        /// <summary>
        /// Passed with _iphone to MatchAttachmentFile whenever attachment rows are matched.
        /// </summary>
        private string _deviceUUID = "";
        /// <summary>
        /// For every message whose attachment blob yields a GUID list, QueryChatMessageTable
        /// appends that quoted IN-list here. The shown code only ever appends, so entries pile up
        /// across queries on the same instance.
        /// </summary>
        private List<string> _msgattList = new List<string>();
        #endregion

        #region 构造方法

        /// <summary>
        /// The database path goes to the base constructor. The device handle and UUID are kept for
        /// attachment matching, so both must refer to the device whose database this is.
        /// </summary>
        public SMSDataBase_5(IPhone iphone, string DeviceUUID, string dataBasePath) : base(dataBasePath)
        {
            _deviceUUID = DeviceUUID;
            _iphone = iphone;
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// Drops the seven triggers on the message table so that bulk deletes in
        /// DeleteSelectChatSet run without them. Expects an open dbConnection. The drops run one
        /// after another, so if one trigger is missing, DROP TRIGGER throws and the drops after it
        /// never run.
        /// </summary>
        public override void RemoveTrigger()
        {
            try
            {
                StringBuilder sqlBuilder = new StringBuilder();
                // The builder is cleared and reused for each statement. Every DROP is its own
                // command, so each one commits on its own unless a transaction is open elsewhere.
                sqlBuilder.Append("DROP TRIGGER delete_message;");
                using (SQLiteCommand deleteMsg = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                {
                    deleteMsg.ExecuteNonQuery();
                }
                sqlBuilder.Clear();
                sqlBuilder.Append("DROP TRIGGER delete_newest_message;");
                using (SQLiteCommand deleteNewMsg = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                {
                    deleteNewMsg.ExecuteNonQuery();
                }
                sqlBuilder.Clear();
                sqlBuilder.Append("DROP TRIGGER delete_pieces;");
                using (SQLiteCommand deletePieces = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                {
                    deletePieces.ExecuteNonQuery();
                }
                sqlBuilder.Clear();
                sqlBuilder.Append("DROP TRIGGER insert_newest_message;");
                using (SQLiteCommand insertNewMsg = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                {
                    insertNewMsg.ExecuteNonQuery();
                }
                sqlBuilder.Clear();
                sqlBuilder.Append("DROP TRIGGER insert_unread_message;");
                using (SQLiteCommand insertUnread = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                {
                    insertUnread.ExecuteNonQuery();
                }
                sqlBuilder.Clear();
                sqlBuilder.Append("DROP TRIGGER mark_message_read;");
                using (SQLiteCommand readMsg = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                {
                    readMsg.ExecuteNonQuery();
                }
                sqlBuilder.Clear();
                sqlBuilder.Append("DROP TRIGGER mark_message_unread;");
                using (SQLiteCommand unreadMsg = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                {
                    unreadMsg.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // The error is logged with its stack trace and then rethrown as a new plain
                // Exception that carries only the message, so callers lose the original type and
                // stack.
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Recreates the same seven triggers that RemoveTrigger drops, with the same names, so the
        /// two must stay in step. Running it while any of them still exists makes CREATE TRIGGER
        /// throw, and the remaining triggers are then not created.
        /// </summary>
        public override void CreateTrigger()
        {
            try
            {
                StringBuilder sqlBuilder = new StringBuilder();

                // After an unread message is deleted, its group's unread_count drops by one. For
                // example, a group with unread_count 3 goes to 2.
                sqlBuilder.Append("CREATE TRIGGER delete_message AFTER DELETE ON message WHEN NOT read(old.flags) BEGIN UPDATE msg_group SET unread_count = (SELECT unread_count FROM msg_group WHERE ROWID = old.group_id) - 1 WHERE ROWID = old.group_id; END;");
                using (SQLiteCommand deleteMsg = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                {
                    deleteMsg.ExecuteNonQuery();
                }
                sqlBuilder.Clear();

                // When the deleted row was its group's newest_message, newest_message is reset to
                // the highest ROWID still left in that group. If no rows are left, the subquery
                // yields NULL.
                sqlBuilder.Append("CREATE TRIGGER delete_newest_message AFTER DELETE ON message WHEN old.ROWID = (SELECT newest_message FROM msg_group WHERE ROWID = old.group_id) BEGIN UPDATE msg_group SET newest_message = (SELECT ROWID FROM message WHERE group_id = old.group_id AND ROWID = (SELECT max(ROWID) FROM message WHERE group_id = old.group_id)) WHERE ROWID = old.group_id; END;");
                using (SQLiteCommand delete_New_Msg = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                {
                    delete_New_Msg.ExecuteNonQuery();
                }
                sqlBuilder.Clear();

                // Deleting a message also deletes its msg_pieces rows. Because the triggers are
                // dropped during DeleteSelectChatSet, pieces of messages deleted there are left in
                // place.
                sqlBuilder.Append("CREATE TRIGGER delete_pieces AFTER DELETE ON message BEGIN DELETE from msg_pieces where old.ROWID == msg_pieces.message_id; END;");
                using (SQLiteCommand delete_Pieces = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                {
                    delete_Pieces.ExecuteNonQuery();
                }
                sqlBuilder.Clear();

                // An insert whose ROWID is at least the group's current maximum becomes the
                // group's newest_message. IFNULL(...,0) covers a group with no messages.
                sqlBuilder.Append("CREATE TRIGGER insert_newest_message AFTER INSERT ON message WHEN new.ROWID >= IFNULL((SELECT MAX(ROWID) FROM message WHERE message.group_id = new.group_id), 0) BEGIN UPDATE msg_group SET newest_message = new.ROWID WHERE ROWID = new.group_id; END;");
                using (SQLiteCommand insert_New_Msg = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                {
                    insert_New_Msg.ExecuteNonQuery();
                }
                sqlBuilder.Clear();

                // Inserting an unread message raises its group's unread_count by one, mirroring
                // delete_message.
                sqlBuilder.Append("CREATE TRIGGER insert_unread_message AFTER INSERT ON message WHEN NOT read(new.flags) BEGIN UPDATE msg_group SET unread_count = (SELECT unread_count FROM msg_group WHERE ROWID = new.group_id) + 1 WHERE ROWID = new.group_id; END;");
                using (SQLiteCommand insert_Unread_msg = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                {
                    insert_Unread_msg.ExecuteNonQuery();
                }
                sqlBuilder.Clear();

                // A flags update from unread to read lowers unread_count by one. The update fires
                // only on that transition, not on every flags change.
                sqlBuilder.Append("CREATE TRIGGER mark_message_read AFTER UPDATE ON message WHEN NOT read(old.flags) AND read(new.flags) BEGIN UPDATE msg_group SET unread_count = (SELECT unread_count FROM msg_group WHERE ROWID = new.group_id) - 1 WHERE ROWID = new.group_id; END;");
                using (SQLiteCommand markReadMsg = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                {
                    markReadMsg.ExecuteNonQuery();
                }
                sqlBuilder.Clear();

                // A flags update from read to unread raises unread_count by one, the reverse of
                // mark_message_read.
                sqlBuilder.Append("CREATE TRIGGER mark_message_unread AFTER UPDATE ON message WHEN read(old.flags) AND NOT read(new.flags) BEGIN UPDATE msg_group SET unread_count = (SELECT unread_count FROM msg_group WHERE ROWID = new.group_id) + 1 WHERE ROWID = new.group_id; END;");
                using (SQLiteCommand markUnreadMsg = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                {
                    markUnreadMsg.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Builds the list shown for the safe-delete pass. It holds the chat rows from madrid_chat,
        /// which have no messages loaded, followed by one pseudo-chat per message that SmsManager
        /// reports as deleted.
        /// </summary>
        public override List<SMSChatModel> QuerySMSSafeDeleteContent()
        {
            // This local list hides the SMSMessageList field, so this method leaves the field
            // untouched.
            List<SMSChatModel> SMSMessageList = new List<SMSChatModel>();
            if (OpenDBCon())
            {
                QueryChatTable(SMSMessageList);
                CloseDBCon();
            }
            // Runs even when OpenDBCon fails, because SmsManager is built from dbPath and does its
            // own reading.
            QueryDeletedMessage(SMSMessageList);
            return SMSMessageList;
        }

        /// <summary>
        /// 从更新的数据库获取被删除的短信
        /// </summary>
        private void QueryDeletedMessage(List<SMSChatModel> SMSMessageList)
        {
            // Query5DeletedData fills this list. An empty result adds nothing to the caller's
            // list.
            List<MessageModel> deleteMessList = new List<MessageModel>();
            SmsManager smsMgr = new SmsManager(dbPath);
            smsMgr.Query5DeletedData(deleteMessList);
            if (deleteMessList.Count > 0)
            {
                foreach (var Item in deleteMessList)
                {
                    // Each recovered message gets its text size computed here, because the size
                    // event and any totals built later read TextMsgSize.
                    long msgSize = ComputeMsgTextSize(Item.MsgText);
                    Item.TextMsgSize = msgSize;
                    SMSChatModel chatModel = new SMSChatModel();
                    // Each deleted message is wrapped in its own SMSChatModel flagged
                    // IsDeleteData. Its identifier and contact name both use the same localized
                    // label, so ten deleted messages become ten one-message entries.
                    chatModel.IsDeleteData = true;
                    chatModel.ChatIdentifier = LangResManager.GetResourceValue("IMB_Common_Text_id_6");
                    chatModel.ContactName = LangResManager.GetResourceValue("IMB_Common_Text_id_6");
                    chatModel.MsgModelList.Add(Item);
                    NoticeCallMessageEvent(Item.Subject);
                    // Adds one item and its text size to the running clean total for each
                    // recovered message.
                    NoticeDeepCleanSizeAndCountEvent(Item.TextMsgSize, 1);
                    SMSMessageList.Add(chatModel);
                }
            }
        }
        /// <summary>
        /// 删除已经被删除的软件数据
        /// </summary>
        public override void DeleteSafeSMSDBContent(List<SMSChatModel> deleteChatList, bool isDelete)
        {
            // Only runs VACUUM, which rebuilds the database file and drops free pages. Nothing is
            // deleted row by row here, and deleteChatList is used only for the size and count it
            // reports.
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.Append("VACUUM");
            // With isDelete false the method does nothing at all.
            if (isDelete)
            {
                if (OpenDBCon())
                {
                    try
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                        {
                            cmd.ExecuteNonQuery();
                        }
                        // Reports the summed TotalMsgSize and the count of the chat entries passed
                        // in. This happens only after VACUUM succeeds; a VACUUM failure is logged
                        // and the event is skipped.
                        NoticeDeepCleanSizeAndCountEvent(deleteChatList.Sum(sms => sms.TotalMsgSize), deleteChatList.Count());
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    }
                    CloseDBCon();
                }
                if (OpenDBCon()) CloseDBCon();
            }
        }

        /// <summary>
        /// Returns null when the connection cannot be opened, and an empty list when the
        /// madrid_attachment table does not exist.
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
        /// Lists every row of madrid_attachment, not only those linked to messages, and then totals
        /// their size and count. Expects an open connection.
        /// </summary>
        private List<SMSAttachment> QueryMessageAttachmentJoinTable()
        {
            List<SMSAttachment> attachmentList = new List<SMSAttachment>();
            //如果附件表存在
            if (CheckTableExist("madrid_attachment"))
            {
                StringBuilder sqlBuilder = new StringBuilder();
                // uti_type, mime_type and transfer_state are selected but never read below.
                sqlBuilder.Append("SELECT ROWID,attachment_guid,created_date,start_date,filename,uti_type,mime_type,transfer_state  FROM madrid_attachment");
                using (SQLiteCommand attachCmd = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                {
                    using (SQLiteDataReader attachRd = attachCmd.ExecuteReader())
                    {
                        if (attachRd.HasRows)
                        {
                            while (attachRd.Read())
                            {
                                SMSAttachment attachObj = new SMSAttachment();
                                attachObj.IsChecked = false;
                                // ROWID becomes an int through Convert.ToInt32, and both dates are
                                // parsed from their text form with Int64.Parse.
                                attachObj.RowID = attachRd["ROWID"] != null ? Convert.ToInt32(attachRd["ROWID"]) : 0;
                                attachObj.AttGUID = attachRd["attachment_guid"] != DBNull.Value ? attachRd["attachment_guid"].ToString() : "";
                                attachObj.CreateDate = attachRd["created_date"] != null ? Int64.Parse(attachRd["created_date"].ToString()) : 0;
                                attachObj.StartDate = attachRd["start_date"] != null ? Int64.Parse(attachRd["start_date"].ToString()) : 0;
                                attachObj.FileName = attachRd["filename"] != null ? attachRd["filename"].ToString() : "";
                                NoticeCallMessageEvent(attachObj.FileName + "...");
                                attachObj.CreateDateText = FormatDate(attachObj.CreateDate);
                                attachmentList.Add(attachObj);
                            }
                        }
                    }
                }
                // Matching is skipped for an empty list. It runs before StatisticsAttachemnt and
                // the size event, which read AttachmentSize and AttachmentCount after it.
                if (attachmentList.Count > 0)
                {
                    MatchAttachmentFile.CreateInstence().MatchAttachmentManifestDB(_iphone, _deviceUUID, attachmentList);
                }
                StatisticsAttachemnt(attachmentList);
                NoticeDeepCleanSizeAndCountEvent(attachmentList.Sum(a => a.AttachmentSize), attachmentList.Sum(a => a.AttachmentCount));
            }
            return attachmentList;
        }

        /// <summary>
        /// Expects a list in which the attachments to remove are marked IsChecked. Only their
        /// madrid_attachment rows are deleted here; the files themselves are not touched.
        /// </summary>
        public override void DeleteAttachment(List<SMSAttachment> smsAttachmentList)
        {
            if (OpenDBCon())
            {
                DeleteCheckedAttachement(smsAttachmentList);
                CloseDBCon();
            }
        }

        /// <summary>
        /// Collects the ROWIDs of checked attachments into batches split by '|'. Each batch is
        /// deleted with one IN query, and size and count are reported only when the last batch
        /// deleted at least one row.
        /// </summary>
        private void DeleteCheckedAttachement(List<SMSAttachment> smsAttachmentList)
        {
            StringBuilder selectSQLBuilder = new StringBuilder();

            int fileCount = 0;
            List<SMSAttachment> attachmentList = new List<SMSAttachment>();
            foreach (var att in smsAttachmentList)
            {
                // Once IsSkip is set, every remaining attachment, checked or not, is reported as a
                // skipped failure and none is added to a batch.
                if (IsSkip)
                {
                    CleanFailInfo cleanFail = new CleanFailInfo();
                    cleanFail.FileName = att.FileName;
                    cleanFail.FileSize = att.AttachmentSize;
                    cleanFail.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                    CleanFailedEvent(cleanFail);
                    continue;
                }
                // The ROWID is appended with a trailing comma. attachmentList keeps the same
                // items, so the reported totals match the batched rows.
                if (att.IsChecked)
                {
                    selectSQLBuilder.Append(att.RowID);
                    selectSQLBuilder.Append(",");
                    // The counter is tested before it is incremented, so the first batch holds 401
                    // ids and each later batch 400. For example, 900 checked ids give segments of
                    // 401, 400 and 99.
                    if (fileCount == 400)
                    {
                        fileCount = 0;
                        selectSQLBuilder.Append("|");
                    }
                    attachmentList.Add(att);
                    fileCount++;
                }
            }
            try
            {
                string sqlWhere = "";
                if (selectSQLBuilder != null && selectSQLBuilder.Length > 0)
                {
                    sqlWhere = selectSQLBuilder.ToString();
                    if (!string.IsNullOrEmpty(sqlWhere))
                    {
                        // Only the final character, a comma, is removed here. Inner segments can
                        // still end with ',' before a '|', and CreateWhereSql strips that per
                        // segment.
                        sqlWhere = sqlWhere.Remove(sqlWhere.Length - 1, 1);
                    }
                    selectSQLBuilder.Clear();
                }
                int i = 0;
                if (!string.IsNullOrEmpty(sqlWhere))
                {
                    try
                    {
                        // Splitting "1,2,|3" gives "1,2," and "3". Empty segments are skipped, so
                        // a '|' at the very end adds no query.
                        string[] wheresqls = sqlWhere.Split('|');
                        foreach (var wheresql in wheresqls)
                        {
                            if (!string.IsNullOrEmpty(wheresql))
                            {
                                string whereSQLString = this.CreateWhereSql(wheresql);
                                // i is overwritten by each batch, so after the loop it holds only
                                // the row count of the last batch run.
                                i = this.DeleteAttachementContent(whereSQLString);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        i = -1;
                        LogMessager.WriteInfo(string.Format("Stack:{0},Message:{1}", ex.StackTrace, ex.Message));
                    }

                    // An exception in any batch sets i to -1, so totals and records are skipped
                    // even if earlier batches already deleted rows.
                    if (i > 0)
                    {
                        NoticeDeepCleanSizeAndCountEvent(attachmentList.Sum(att => att.AttachmentSize), attachmentList.Count);
                        RecordDeleteSMSAttachment(attachmentList);
                        attachmentList.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(ex.ToString());
            }
        }

        /// <summary>
        /// 查询短信表
        /// </summary>
        public override List<SMSChatModel> QuerySMSTableContent()
        {
            // Loads every chat and then the messages of each chat, raising progress as a
            // percentage of chats done. The result stays in the SMSMessageList field.
            if (OpenDBCon())
            {
                SMSMessageList = new List<SMSChatModel>();
                QueryChatTable(SMSMessageList);
                // Returns null right after the chat query when IsSkip is set. This return comes
                // before the CloseDBCon call below.
                if (IsSkip) return null;
                //遍历短息联系人
                if (SMSMessageList != null && SMSMessageList.Count > 0)
                {
                    // The base counters are reset here, so progress counts chats, not messages.
                    // For example, with 4 chats, progress after the second chat is 2/4*100 = 50.
                    _currCount = 0;
                    _totalCount = SMSMessageList.Count;
                    foreach (var chatModel in SMSMessageList)
                    {
                        if (IsSkip) break;
                        chatModel.MsgModelList = QueryChatMessageTable(chatModel);
                        _currCount++;
                        double progressRate = ((double)_currCount) / ((double)_totalCount) * 100.0;
                        NoticeProgressEvent(progressRate);
                    }
                }
                CloseDBCon();
            }
            return SMSMessageList;
        }

        /// <summary>
        /// 查询联系人表
        /// </summary>
        private void QueryChatTable(List<SMSChatModel> SMSMessageList)
        {
            // Without a madrid_chat table, nothing is added and no display names are looked up.
            if (CheckTableExist("madrid_chat"))
            {
                StringBuilder sqlBuilder = new StringBuilder();
                sqlBuilder.Append("select ROWID,chat_identifier,service_name from madrid_chat");
                using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                {
                    using (SQLiteDataReader rd = cmd.ExecuteReader())
                    {
                        if (rd.HasRows)
                        {
                            while (rd.Read())
                            {
                                SMSChatModel chatModel = new SMSChatModel();
                                chatModel.IsChecked = false;
                                chatModel.RowId = rd["ROWID"] != null ? Convert.ToInt32(rd["ROWID"]) : 0;
                                chatModel.ChatIdentifier = rd["chat_identifier"] != null ? rd["chat_identifier"].ToString() : "";
                                // HandleId takes the chat identifier text as it is, and
                                // QueryChatMessageTable matches messages on this same value.
                                chatModel.HandleId = chatModel.ChatIdentifier;
                                chatModel.HandleService = rd["service_name"] != null ? rd["service_name"].ToString() : "";
                                SMSMessageList.Add(chatModel);
                            }
                        }
                    }
                }
                // Called on the whole list once all rows are read.
                QueryContactDisplayName(SMSMessageList);
            }
        }

        /// <summary>
        /// 查询单个短信的聊天记录
        /// </summary>
        private List<MessageModel> QueryChatMessageTable(SMSChatModel chatModel)
        {
            // Reads the messages whose madrid_handle equals the chat's identifier, parses each
            // message's attachment blob and, when IsQueryAtta is set, loads the matching
            // attachment rows. Sizes and counts are added to the chat's totals as it goes.
            List<MessageModel> MessageList = new List<MessageModel>();
            //如果短信表存在
            if (CheckTableExist("message"))
            {
                string Handle = chatModel.ChatIdentifier;
                StringBuilder sqlBuilder = new StringBuilder();
                // The handle is bound as a parameter, so identifiers containing quotes need no
                // escaping here.
                sqlBuilder.Append(@"SELECT ROWID,text,subject,date,madrid_date_read,madrid_date_delivered,madrid_attachmentInfo FROM message where madrid_handle = @handle");
                using (SQLiteCommand messageCmd = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                {
                    messageCmd.Parameters.AddWithValue("@handle", Handle);
                    using (SQLiteDataReader messageRd = messageCmd.ExecuteReader())
                    {
                        if (messageRd.HasRows)
                        {
                            while (messageRd.Read())
                            {
                                if (IsSkip) break;
                                #region 短信信息
                                MessageModel messageModel = new MessageModel();
                                messageModel.RowId = messageRd["ROWID"] != null ? Convert.ToInt32(messageRd["ROWID"]) : 0;
                                messageModel.MsgText = messageRd["text"] != null ? messageRd["text"].ToString() : "";
                                messageModel.Subject = messageRd["subject"] != null ? messageRd["subject"].ToString() : "";
                                messageModel.MsgDate = messageRd["date"] != null ? long.Parse(messageRd["date"].ToString()) : 0L;
                                messageModel.MadridDateRead = messageRd["madrid_date_read"] != null ? long.Parse(messageRd["madrid_date_read"].ToString()) : 0L;
                                messageModel.MadridDateDelivered = messageRd["madrid_date_delivered"] != null ? long.Parse(messageRd["madrid_date_delivered"].ToString()) : 0L;
                                // Both date fields together decide the flags: read 0 with
                                // delivered > 0 marks the message sent, and read > 0 with
                                // delivered 0 marks it read. When both are zero or both are
                                // non-zero, neither flag nor IsFinished is set.
                                if (messageModel.MadridDateRead == 0 && messageModel.MadridDateDelivered > 0)
                                {
                                    messageModel.IsSent = true;
                                    messageModel.IsFinished = true;
                                }
                                else if (messageModel.MadridDateRead > 0 && messageModel.MadridDateDelivered == 0)
                                {
                                    messageModel.IsRead = true;
                                    messageModel.IsFinished = true;
                                }
                                #endregion
                                // The column value is later cast to byte[] by
                                // AnalyzeAttachmentInfoData, so a non-blob value throws there and
                                // is logged in the catch below.
                                object attchmentObj = messageRd["madrid_attachmentInfo"];
                                if (attchmentObj != null && !string.IsNullOrEmpty(attchmentObj.ToString()))
                                {
                                    try
                                    {
                                        // A null return (IsSkip hit during parsing) throws on
                                        // .Count and lands in the catch. The message is still
                                        // added to the list.
                                        Dictionary<string, object> attDictionary = AnalyzeAttachmentInfoData(attchmentObj);
                                        if (attDictionary.Count > 0)
                                        {
                                            messageModel.AttachmentInfoDic = attDictionary;
                                            // Returns an empty string when no dictionary key looks
                                            // like a GUID, and the attachment lookup is then
                                            // skipped.
                                            string attWhereSql = CreateSelectAttachmentWhereSQL(attDictionary);
                                            if (!string.IsNullOrEmpty(attWhereSql))
                                            {
                                                _msgattList.Add(attWhereSql);
                                                // This break leaves the read loop before the current
                                                // message is added, so it is missing from the
                                                // result.
                                                if (IsSkip) break;
                                                // When IsQueryAtta is false, the GUID list is still
                                                // recorded, but AttachmentList stays as the model
                                                // sets it and only the text size counts.
                                                if (IsQueryAtta)
                                                {
                                                    messageModel.AttachmentList = QueryMessageAttachmentJoinTable(attWhereSql, messageModel.RowId);
                                                    StatisticsAttachemnt(messageModel.AttachmentList, messageModel);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                                    }
                                }
                                // Empty text leaves TextMsgSize at its default. Attachment-only
                                // messages are then counted by their attachment size alone.
                                if (!string.IsNullOrEmpty(messageModel.MsgText))
                                {
                                    long msgSize = ComputeMsgTextSize(messageModel.MsgText);
                                    messageModel.TextMsgSize = msgSize;
                                }
                                MessageList.Add(messageModel);
                                NoticeCallMessageEvent(messageModel.Subject + "...");
                                // Every message adds one to the global count and to
                                // chat.TotalMsgCount, and its text plus attachment size to both
                                // totals.
                                long allMsgSize = messageModel.TextMsgSize + messageModel.AttachmentSize;
                                NoticeDeepCleanSizeAndCountEvent(allMsgSize, 1);
                                chatModel.TotalMsgSize += allMsgSize;
                                chatModel.TotalMsgCount += 1;
                                chatModel.TotalAttCount += messageModel.AttachmentCount;
                            }
                        }
                    }
                }
            }
            return MessageList;
        }

        /// <summary>
        /// Like the table-wide query above, but restricted to the GUIDs in whereSql and tagged with
        /// the owning message's ROWID. No statistics or size event is raised here; the caller
        /// handles them.
        /// </summary>
        private List<SMSAttachment> QueryMessageAttachmentJoinTable(string whereSql, int MsgID)
        {
            List<SMSAttachment> attachmentList = new List<SMSAttachment>();
            if (CheckTableExist("madrid_attachment"))
            {
                StringBuilder sqlBuilder = new StringBuilder();
                // whereSql is spliced into the IN clause as text. CreateSelectAttachmentWhereSQL
                // supplies it already quoted, with single quotes doubled.
                sqlBuilder.Append("SELECT ROWID,attachment_guid,created_date,start_date,filename,uti_type,mime_type,transfer_state  FROM madrid_attachment WHERE attachment_guid in (");
                sqlBuilder.Append(whereSql);
                sqlBuilder.Append(")");
                using (SQLiteCommand attachCmd = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                {
                    using (SQLiteDataReader attachRd = attachCmd.ExecuteReader())
                    {
                        if (attachRd.HasRows)
                        {
                            while (attachRd.Read())
                            {
                                SMSAttachment attachObj = new SMSAttachment();
                                // MsgID links each attachment back to its message for later
                                // deletion and display.
                                attachObj.MsgID = MsgID;
                                attachObj.RowID = attachRd["ROWID"] != null ? Convert.ToInt32(attachRd["ROWID"]) : 0;
                                attachObj.AttGUID = attachRd["attachment_guid"] != DBNull.Value ? attachRd["attachment_guid"].ToString() : "";
                                attachObj.CreateDate = attachRd["created_date"] != null ? Int64.Parse(attachRd["created_date"].ToString()) : 0;
                                attachObj.StartDate = attachRd["start_date"] != null ? Int64.Parse(attachRd["start_date"].ToString()) : 0;
                                attachObj.FileName = attachRd["filename"] != null ? attachRd["filename"].ToString() : "";
                                NoticeCallMessageEvent(attachObj.FileName + "...");
                                attachObj.CreateDateText = FormatDate(attachObj.CreateDate);
                                attachmentList.Add(attachObj);
                            }
                        }
                    }
                }
                if (attachmentList.Count > 0)
                {
                    MatchAttachmentFile.CreateInstence().MatchAttachmentManifestDB(_iphone, _deviceUUID, attachmentList);
                }
            }
            return attachmentList;
        }

        /// <summary>
        /// 生成查询附件的Where条件
        /// </summary>
        private string CreateSelectAttachmentWhereSQL(Dictionary<string, object> AttDictionary)
        {
            // Turns the dictionary keys that pass a GUID-like test into a quoted, comma-separated
            // list. For keys A-1234567890 and B-0987654321 it returns
            // 'A-1234567890','B-0987654321'.
            string sqlstring = "";
            StringBuilder sqlstrBuilder = new StringBuilder();
            foreach (var val in AttDictionary)
            {
                // Keys longer than 10 characters that contain '-' pass. "head" and "f" never do,
                // but "spac-" keys built by AnalyzeAttachmentInfoData also meet this test.
                if (val.Key.Length > 10 && val.Key.Contains("-"))
                {
                    sqlstrBuilder.Append("'");
                    // Single quotes are doubled, so a key like x'y-0000000000 becomes
                    // 'x''y-0000000000' and stays one SQL literal.
                    sqlstrBuilder.Append(val.Key.Replace("'", "''"));
                    sqlstrBuilder.Append("',");
                }
            }
            if (sqlstrBuilder.Length > 0)
            {
                sqlstring = sqlstrBuilder.ToString();
                if (!string.IsNullOrEmpty(sqlstring))
                {
                    // Drops the trailing comma left by the last key.
                    sqlstring = sqlstring.Remove(sqlstring.Length - 1, 1);
                }
            }
            return sqlstring;
        }

        /// <summary>
        /// Splits the blob by fixed offsets into a head, then repeating blocks of 38 bytes, each
        /// followed by 4 bytes, ending with a single trailing byte. Every piece is stored in the
        /// dictionary as raw bytes.
        /// </summary>
        private Dictionary<string, object> AnalyzeAttachmentInfoData(object attchmentObj)
        {
            byte[] attArr = (byte[])attchmentObj;
            Dictionary<string, object> attDictionary = new Dictionary<string, object>();
            byte[] headByte = new byte[1];
            // The byte at index 66, the first byte after a 66-byte head, selects the head length.
            // The blob must therefore be at least 67 bytes long.
            headByte[0] = attArr[66];
            string head_str = Encoding.ASCII.GetString(headByte);
            byte[] head = null;
            int head_len = 0;
            //解析头部
            if (head_str == "$")
            {
                // With '$' at index 66, the head is 66 bytes. For a 105-byte blob, bytes 66–103
                // then form one block and byte 104 is the trailing byte.
                head_len = 66;
                head = new byte[66];
            }
            else
            {
                // Any other byte at index 66 gives a 103-byte head, so the blocks start at index
                // 103.
                head_len = 103;
                head = new byte[103];
            }
            int idx = 0;
            // idx is shared by all the reads below, so each read starts exactly where the previous
            // one ended.
            for (int i = 0; i < head_len; i++)
            {
                head[i] = attArr[idx++];
            }
            //解析头部到字典
            attDictionary.Add("head", head);
            if (IsSkip) return null;
            string key = "";
            // Loops until the 38-byte read ends exactly one byte before the end of the array.
            // Lengths that never land there run past the end and throw IndexOutOfRangeException.
            while (true)
            {
                // Each block is read as ASCII text and becomes a dictionary key once '$' and '?'
                // are stripped.
                byte[] guidByte = new byte[38];
                for (int i = 0; i < 38; i++)
                {
                    guidByte[i] = attArr[idx];
                    idx++;
                }
                string attGUID_str = Encoding.ASCII.GetString(guidByte);
                if (!string.IsNullOrEmpty(attGUID_str))
                {
                    // Add throws on a duplicate key, so a blob that repeats the same block text
                    // fails the whole parse.
                    attGUID_str = attGUID_str.Replace("$", "").Replace("?", "");
                    attDictionary.Add(attGUID_str, guidByte);
                    key = attGUID_str;
                }
                // Checked only right after a 38-byte block, so the trailing byte is stored under
                // "f" only when it follows a block directly.
                if (idx == attArr.Length - 1)
                {
                    byte[] flagByte = new byte[1];
                    flagByte[0] = attArr[idx];
                    attDictionary.Add("f", flagByte);
                    break;
                }
                // The 4 bytes after each block are stored under "spac-" plus the key of the latest
                // block.
                byte[] spaceByte = new byte[4];
                for (int i = 0; i < 4; i++)
                {
                    spaceByte[i] = attArr[idx];
                    idx++;
                }
                attDictionary.Add("spac-" + key, spaceByte);
            }
            return attDictionary;
        }

        /// <summary>
        /// Deletes the local backup copies of the attachments of each checked entry, and leaves the
        /// database untouched. A null list does nothing.
        /// </summary>
        public override void DeleteSelectedAttachment(List<SMSAttachment> smsAttachmentList)
        {
            if (smsAttachmentList != null)
            {
                foreach (var msgatt in smsAttachmentList)
                {
                    if (msgatt.IsChecked)
                    {
                        foreach (var attObj in msgatt.AttachDetailList)
                        {
                            // A path that does not exist is not an error: it is reported through
                            // CleanFailedEvent with the NotExist reason, and the loop moves on.
                            if (File.Exists(attObj.BackUpFilePath))
                                File.Delete(attObj.BackUpFilePath);
                            else
                            {
                                CleanFailInfo cleanFail = new CleanFailInfo();
                                cleanFail.FileName = attObj.BackUpFilePath;
                                cleanFail.FileSize = attObj.FileSize;
                                cleanFail.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                                CleanFailedEvent(cleanFail);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取需要删除的信息数目
        /// </summary>
        /// <param name="RemoveChatList"></param>
        /// <returns></returns>
        private int ComputeCleanMessageCount(List<SMSChatModel> RemoveChatList)
        {
            // Counts the messages with IsChecked true across every chat passed in, whatever the
            // chat's own check state. DeleteSelectChatSet uses this count as the progress
            // denominator.
            int totalCount = 0;
            foreach (var item in RemoveChatList)
            {
                if (item.MsgModelList != null && item.MsgModelList.Count > 0)
                {
                    List<MessageModel> removeList = item.MsgModelList.FindAll(m => m.IsChecked.HasValue && m.IsChecked.Value);
                    if (removeList != null && removeList.Count > 0)
                    {
                        totalCount += removeList.Count;
                    }
                }
            }
            return totalCount;
        }

        /// <summary>
        /// 获取需要删除的信息数目
        /// </summary>
        private int ComputeCleanMessageCount(string whereSql)
        {
            // Counts the ids in one comma-separated batch: "4,7,9" gives 3. An empty string gives
            // 0.
            int count = 0;
            if (!string.IsNullOrEmpty(whereSql))
            {
                string[] sqlArr = whereSql.Split(',');
                if (sqlArr != null && sqlArr.Length > 0)
                {
                    count = sqlArr.Length;
                }
            }
            return count;
        }

        /// <summary>
        /// 删除指定的会话
        /// </summary>
        public override void DeleteSelectChatSet(List<SMSChatModel> RemoveChatList)
        {
            // An empty or null list throws before any connection is opened.
            if (RemoveChatList == null || RemoveChatList.Count == 0)
                throw new Exception("Remove Object Is Null");
            // Passed to CommonDeleteMsgMethod and cleared when a chat fails, but it is never read
            // in this method.
            List<string> deleteAttachList = new List<string>();
            if (OpenDBCon())
            {
                try
                {
                try
                {
                // Triggers must be dropped before any message row is deleted. While they are gone,
                // msg_group counters and newest_message are not adjusted, and msg_pieces rows are
                // not removed.
                RemoveTrigger();
                bool IsHadChatTableData = true;
                _currCount = 0;
                // Progress for the whole run counts checked messages, and CommonDeleteMsgMethod
                // adds each batch's id count to _currCount.
                _totalCount = ComputeCleanMessageCount(RemoveChatList);
                foreach (var chatItem in RemoveChatList)
                {
                    // Once IsSkip is set, each remaining chat is reported as skipped with its
                    // contact name and total size, and nothing more is deleted.
                    if (IsSkip)
                    {
                        CleanFailInfo cleanFail = new CleanFailInfo();
                        cleanFail.FileName = chatItem.ContactName;
                        cleanFail.FileSize = chatItem.TotalMsgSize;
                        cleanFail.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                        CleanFailedEvent(cleanFail);
                        continue;
                    }
                    try
                    {
                        // A chat with IsChecked null (partly selected) or true has its checked
                        // messages deleted. Only a chat with IsChecked true also loses its
                        // madrid_chat row below.
                        if (!chatItem.IsChecked.HasValue || chatItem.IsChecked.Value)
                        {
                            if (chatItem.MsgModelList != null && chatItem.MsgModelList.Count > 0)
                            {
                                if (!CommonDeleteMsgMethod(chatItem.MsgModelList, deleteAttachList))
                                {
                                    deleteAttachList.Clear();
                                    IsHadChatTableData = false;
                                    break;
                                }
                            }
                        }
                        // If this DELETE affects no row, the loop stops and IsHadChatTableData
                        // turns false, so chats later in the list are left as they are.
                        if (chatItem.IsChecked.HasValue && chatItem.IsChecked.Value)
                        {
                            StringBuilder sqlBuidler = new StringBuilder();
                            sqlBuidler.Append(@"DELETE FROM madrid_chat WHERE ROWID=");
                            sqlBuidler.Append(chatItem.RowId);
                            using (SQLiteCommand deleteChatCmd = new SQLiteCommand(sqlBuidler.ToString(), dbConnection))
                            {
                                int success = deleteChatCmd.ExecuteNonQuery();
                                if (success <= 0)
                                {
                                    deleteAttachList.Clear();
                                    IsHadChatTableData = false;
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception for one chat is reported with the Unknow reason and logged,
                        // and the loop goes on to the next chat.
                        CleanFailInfo cleanFail = new CleanFailInfo();
                        cleanFail.FileName = chatItem.ContactName;
                        cleanFail.FileSize = chatItem.TotalMsgSize;
                        cleanFail.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");
                        CleanFailedEvent(cleanFail);
                        LogMessager.WriteInfo(ex.ToString());
                    }
                }
                // sqlite_sequence and the record sequence number are updated only when no chat
                // stopped the loop early.
                if (IsHadChatTableData)
                {
                    UpdateSqlite_Sequence_Properties();
                }
                }
                finally
                {
                // Runs in a finally block so the triggers are restored even when deletion throws.
                // An error in CreateTrigger itself still rethrows to the caller after CloseDBCon.
                CreateTrigger();
                }
                // VACUUM runs after the triggers are back. A failure is only logged, so the
                // deleted rows stay deleted either way.
                StringBuilder sqlBuilder = new StringBuilder();
                sqlBuilder.Append("VACUUM");
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
                }
                finally
                {
                CloseDBCon();
                }
            }
            // Runs after the connection has been closed, outside both try blocks, so any error
            // from it reaches the caller.
            if (OpenDBCon()) CloseDBCon();
        }

        /// <summary>
        /// Compares only the counts of the two lists, not which attachments they hold. A null
        /// AttachmentList throws.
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
        /// Deletes the madrid_attachment rows whose ROWID is in the comma-separated whereSql, and
        /// returns the number of rows removed. Returns 0 without running a query when the table is
        /// missing.
        /// </summary>
        private int DeleteAttachementContent(string whereSql)
        {
            int delete_message_attachment_count = 0;
            if (CheckTableExist("madrid_attachment"))
            {
                StringBuilder sqlBuilder = new StringBuilder();
                sqlBuilder.Append("Delete from madrid_attachment where ROWID in (");
                sqlBuilder.Append(whereSql);
                sqlBuilder.Append(")");
                using (SQLiteCommand deleteMessageCmd = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                {
                    delete_message_attachment_count = deleteMessageCmd.ExecuteNonQuery();
                }
            }
            return delete_message_attachment_count;
        }

        /// <summary>
        /// 删除会话指定数据表集合
        /// </summary>
        private bool CommonDeleteMsgMethod(List<MessageModel> RemoveMsgList, List<string> RemoveAttachment)
        {
            #region 删除短信对应的附件
            // Attachment rows are deleted before messages, and message deletes run in batches of
            // the same shape as DeleteCheckedAttachement. Returns the flag set below, which no
            // step in this method changes.
            List<SMSAttachment> RemoveAttachList = new List<SMSAttachment>();
            StringBuilder DeleteMessageSqlBuilder = new StringBuilder();
            StringBuilder SelectAttachSqlBuilder = new StringBuilder();
            bool HadDeleteMessageData = true;
            long totalDeleteMsgSize = 0;
            int totalDeleteMsgCount = 0;
            int attach_who_builder_line = 0;
            int message_who_Builder_line = 0;
            foreach (var message in RemoveMsgList)
            {
                // Checked attachments are collected from every message in the list, including
                // messages that are not themselves checked, so an attachment can be removed while
                // its message stays.
                if (message.AttachmentList != null && message.AttachmentList.Count > 0)
                {
                    foreach (var attItem in message.AttachmentList)
                    {
                        if (attItem.IsChecked)
                        {
                            SelectAttachSqlBuilder.Append(attItem.RowID);
                            SelectAttachSqlBuilder.Append(",");
                            // Same batching as DeleteCheckedAttachement: 401 ids in the first
                            // segment and 400 in each one after, split by '|'.
                            if (attach_who_builder_line == 400)
                            {
                                attach_who_builder_line = 0;
                                SelectAttachSqlBuilder.Append("|");
                            }
                            RemoveAttachList.Add(attItem);
                            attach_who_builder_line++;
                        }
                    }
                }
                // Only messages with IsChecked true are deleted; false or null keeps them.
                if (message.IsChecked != null && message.IsChecked == true)
                {
                    DeleteMessageSqlBuilder.Append(message.RowId);
                    DeleteMessageSqlBuilder.Append(",");
                    if (message_who_Builder_line == 400)
                    {
                        message_who_Builder_line = 0;
                        DeleteMessageSqlBuilder.Append("|");
                    }
                    // The total uses message.TotalSize, while the query side added TextMsgSize
                    // plus AttachmentSize to the chat totals.
                    totalDeleteMsgSize += message.TotalSize;
                    totalDeleteMsgCount += 1;
                    message_who_Builder_line++;
                }
            }
            string attachmentWhereSql = "";
            if (SelectAttachSqlBuilder != null && SelectAttachSqlBuilder.Length > 0)
            {
                attachmentWhereSql = SelectAttachSqlBuilder.ToString();
                if (!string.IsNullOrEmpty(attachmentWhereSql))
                {
                    // Removes only the final comma. Commas before each '|' are left for
                    // CreateWhereSql.
                    attachmentWhereSql = attachmentWhereSql.Remove(attachmentWhereSql.Length - 1, 1);
                }
                SelectAttachSqlBuilder.Clear();
            }
            //删除短信对应的附加对应的数据库记录
            string messageWhereSql = "";
            if (DeleteMessageSqlBuilder != null && DeleteMessageSqlBuilder.Length > 0)
            {
                messageWhereSql = DeleteMessageSqlBuilder.ToString();
                if (!string.IsNullOrEmpty(messageWhereSql))
                {
                    messageWhereSql = messageWhereSql.Remove(messageWhereSql.Length - 1, 1);
                }
                DeleteMessageSqlBuilder.Clear();
            }


            int delete_message_attachment_count = 0;
            //从路径表里面移除
            if (!string.IsNullOrEmpty(attachmentWhereSql))
            {
                try
                {
                    // delete_message_attachment_count is replaced by each batch's result, so
                    // recording depends on the last batch. An exception sets it to -1, which skips
                    // recording.
                    string[] attWhereSqlArr = attachmentWhereSql.Split('|');
                    foreach (var wheresql in attWhereSqlArr)
                    {
                        if (!string.IsNullOrEmpty(wheresql))
                        {
                            string whereSQLString = this.CreateWhereSql(wheresql);
                            delete_message_attachment_count = this.DeleteAttachementContent(whereSQLString);
                        }
                    }
                }
                catch (Exception ex)
                {
                    delete_message_attachment_count = -1;
                    LogMessager.WriteInfo(string.Format("Stack:{0},Message:{1}", ex.StackTrace, ex.Message));
                }
                // Records the removed attachments only after at least one row in the last batch
                // was deleted. Clearing the list afterwards is local to this call.
                if (delete_message_attachment_count > 0)
                {
                    RecordDeleteSMSAttachment(RemoveAttachList);
                    RemoveAttachList.Clear();
                }
            }
            if (!string.IsNullOrEmpty(messageWhereSql))
            {
                // Message batches are deleted one by one with progress after each. For example,
                // with _totalCount 802 and batches of 401 and 400, progress goes to 50 and then
                // about 99.9.
                string[] messageWhereSqlArr = messageWhereSql.Split('|');
                foreach (var wheresql in messageWhereSqlArr)
                {
                    if (!string.IsNullOrEmpty(wheresql))
                    {
                        string whereSQLString = this.CreateWhereSql(wheresql);
                        if (!string.IsNullOrEmpty(whereSQLString))
                        {
                            // The subject from GetFristMsgSubject for this batch is sent as the
                            // status text before the delete runs.
                            string messageSubJect = GetFristMsgSubject(whereSQLString, RemoveMsgList);
                            NoticeCallMessageEvent(messageSubJect);
                            DeleteChatMessage(whereSQLString);
                            // Progress is based on the number of ids in the batch, not on the rows
                            // DeleteChatMessage actually removed.
                            int msgCount = ComputeCleanMessageCount(whereSQLString);
                            _currCount = _currCount + msgCount;
                            double progressRate = ((double)_currCount) / ((double)_totalCount) * 100.0;
                            NoticeProgressEvent(progressRate);
                        }
                    }
                }
                // Raised once per call, with the size and count of every checked message, whether
                // or not each batch deleted rows.
                NoticeDeepCleanSizeAndCountEvent(totalDeleteMsgSize, totalDeleteMsgCount);
            }
            #endregion
            return HadDeleteMessageData;
        }

        /// <summary>
        /// Removes at most one trailing comma. "4,5," becomes "4,5", while "4,5" and empty or null
        /// input come back unchanged.
        /// </summary>
        private string CreateWhereSql(string sqlText)
        {
            if (!string.IsNullOrEmpty(sqlText) && sqlText[sqlText.Length - 1] == ',')
            {
                sqlText = sqlText.Remove(sqlText.Length - 1, 1);
            }
            return sqlText;
        }

        /// <summary>
        /// 从数据库删除信息
        /// </summary>
        private int DeleteChatMessage(string whereSql)
        {
            // Deletes the message rows whose ROWID is listed in whereSql and returns the count
            // removed. With the triggers dropped, msg_pieces and msg_group are not touched.
            // Returns 0 when the table is missing.
            int delete_number = 0;
            if (CheckTableExist("message"))
            {
                StringBuilder sqlBuilder = new StringBuilder();
                sqlBuilder.Append("DELETE FROM message where ROWID in (");
                sqlBuilder.Append(whereSql);
                sqlBuilder.Append(")");
                using (SQLiteCommand deleteMessageCmd = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
                {
                    delete_number = deleteMessageCmd.ExecuteNonQuery();
                }
            }
            return delete_number;
        }

        /// <summary>
        /// Bumps the __CPRecordSequenceNumber value and resets sqlite_sequence for the three tables
        /// to their current highest ROWID. Expects an open connection.
        /// </summary>
        private void UpdateSqlite_Sequence_Properties()
        {
            StringBuilder sqlBuilder = new StringBuilder();
            // value=value+1 adds one to the stored value. If the key row is absent, nothing
            // changes and no error is raised.
            sqlBuilder.Append("update _SqliteDatabaseProperties set value=value+1 where key='__CPRecordSequenceNumber'");
            using (SQLiteCommand updateSqliteProCmd = new SQLiteCommand(sqlBuilder.ToString(), dbConnection))
            {
                updateSqliteProCmd.ExecuteNonQuery();
            }
            // In SQLite, sqlite_sequence holds the largest ROWID handed out to an AUTOINCREMENT
            // table. Setting it to the current max lets new rows reuse the ids of deleted rows at
            // the top of the range, and an empty table makes seq NULL.
            using (SQLiteCommand madrid_chat_cmd = new SQLiteCommand("update sqlite_sequence set seq=(select max(ROWID) from madrid_chat) where name='madrid_chat'", dbConnection))
            {
                madrid_chat_cmd.ExecuteNonQuery();
            }
            using (SQLiteCommand message_cmd = new SQLiteCommand("update sqlite_sequence set seq=(select max(ROWID) from message) where name='message'", dbConnection))
            {
                message_cmd.ExecuteNonQuery();
            }
            using (SQLiteCommand madrid_attachment_cmd = new SQLiteCommand("update sqlite_sequence set seq=(select max(ROWID) from madrid_attachment) where name='madrid_attachment'", dbConnection))
            {
                madrid_attachment_cmd.ExecuteNonQuery();
            }
        }
        #endregion
    }
}
