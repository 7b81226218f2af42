/*
 * Reads Gmail messages cached in a SQLite file and deletes them by message ID. A caller builds it
 * with the path of that file and may call SelectGMailDataCount to size a scan. ReadGmailHistory
 * then turns each cached_messages row into a MailMessage and raises NoticeMailDataEvent once per
 * row so the caller can report progress. The two read methods open and close their own connection.
 * DeleteGmailData instead runs on a connection the caller opened with OpenConnection, and the
 * caller must release it with CloseConnection. Both read paths give an empty result when the file
 * can't be opened or has no cached_messages table.
 */
using IPhoneConnector;
using PhoneCleanView.DataAccess.ManifestMBDB;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.DeepClean.InternetClean.WebMailDB
{
    public class GMailDB
    {
        /// <summary>
        /// Path of the Gmail SQLite file. An empty path makes OpenConnection return false without
        /// creating a connection.
        /// </summary>
        private string _dbPath = "";
        private ManifestDataManage _manifest;
        /// <summary>
        /// One connection shared by every query in this class. CloseConnection sets it back to
        /// null, so it is only usable between OpenConnection and CloseConnection.
        /// </summary>
        private SQLiteConnection _dbConnection;
        private IPhone _iphone;
        /// <summary>
        /// Raised by ReadGmailHistory once per row with MailCount 1, a "Scanning ..." tip and that
        /// message's MailSize.
        /// </summary>
        public event NoticeMailDataHandler NoticeMailDataEvent;
        public delegate void NoticeMailDataHandler(int MailCount, string messageTips, long size);

        public GMailDB(ManifestDataManage manifestData, string dbpath, IPhone iphone)
        {
            this._manifest = manifestData;
            this._iphone = iphone;
            this._dbPath = dbpath;
        }


        #region DB Helper Method
        /// <summary>
        /// Opens a new connection to _dbPath in SQLite format 3 and returns true. Any exception
        /// while opening is logged and the method returns false, so callers branch on the result
        /// instead of catching.
        /// </summary>
        public bool OpenConnection()
        {
            bool rslt = false;
            try
            {
                if (!string.IsNullOrEmpty(_dbPath))
                {
                    _dbConnection = new SQLiteConnection("Data Source=" + _dbPath + ";Version=3;");
                    _dbConnection.Open();
                    rslt = true;
                }
                else
                {
                    rslt = false;
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                _dbConnection.Dispose();
                _dbConnection = null;
            }
            return rslt;
        }
        public void CloseConnection()
        {
            if (_dbConnection != null)
            {
                _dbConnection.Close();
                _dbConnection.Dispose();
                _dbConnection = null;
            }
        }

        /// <summary>
        /// Uses LIKE '%name%', so it is true when any table name contains tableName, ignoring ASCII
        /// case. The underscore in a name such as cached_messages also acts as a one-character
        /// wildcard. ExecuteScalar gives null when no row matches. It needs an already open
        /// _dbConnection.
        /// </summary>
        private bool CheckTableNameisExist(string tableName)
        {
            bool rslt = false;
            StringBuilder selSql = new StringBuilder("SELECT tbl_name FROM sqlite_master WHERE type='table' and tbl_name like '%");
            selSql.Append(tableName);
            selSql.Append("%'");
            using (SQLiteCommand sqlCmd = new SQLiteCommand(selSql.ToString(), this._dbConnection))
            {
                if (sqlCmd.ExecuteScalar() != null)
                {
                    rslt = true;
                }
            }
            return rslt;
        }
        #endregion

        #region GmailDataBase

        /// <summary>
        /// Returns the row count of cached_messages. It returns 0 when the file can't be opened or
        /// no matching table is found, and it always closes the connection it opened.
        /// </summary>
        public int SelectGMailDataCount()
        {
            int rslt = 0;
            if (OpenConnection())
            {
                if (CheckTableNameisExist("cached_messages"))
                {
                    StringBuilder selSql = new StringBuilder();
                    selSql.Append("SELECT  Count(messageId) FROM cached_messages");
                    using (SQLiteCommand sqlCmd = new SQLiteCommand(selSql.ToString(), this._dbConnection))
                    {
                        object count = sqlCmd.ExecuteScalar();
                        if (count != null)
                        {
                            rslt = Convert.ToInt32(count);
                        }
                    }
                }
                CloseConnection();
            }
            return rslt;
        }

        /// <summary>
        /// Returns null when the file can't be opened or has no cached_messages table. Otherwise it
        /// returns one MailMessage per row, which may be an empty list.
        /// </summary>
        public List<MailMessage> ReadGmailHistory()
        {
            List<MailMessage> rslt = null;
            if (OpenConnection())
            {
                if (CheckTableNameisExist("cached_messages"))
                {
                    rslt = new List<MailMessage>();
                    StringBuilder selSql = new StringBuilder();
                    selSql.Append("SELECT  messageId,conversationid,subject,address_from,address_to,receivedDateMs,localUpdate FROM cached_messages");
                    using (SQLiteCommand sqlCmd = new SQLiteCommand(selSql.ToString(), this._dbConnection))
                    {
                        using (SQLiteDataReader reader = sqlCmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // MailSize is the byte length of the subject in Encoding.Default,
                                // not the size of the message body. For example, the subject
                                // "Hello" counts as 5 bytes, and an empty subject stays 0.
                                long mailSize = 0;
                                MailMessage msgMail = new MailMessage();
                                msgMail.EmailDBType = EmailDB.Google;
                                msgMail.MessageId = reader["messageId"] != null ? reader["messageId"].ToString() : "";
                                msgMail.ConversationId = reader["conversationid"] != null ? reader["conversationid"].ToString() : "";
                                msgMail.Subject = reader["subject"] != null ? reader["subject"].ToString() : "";
                                byte[] bytesubject = System.Text.Encoding.Default.GetBytes(msgMail.Subject);
                                if (bytesubject != null && bytesubject.Length > 0)
                                {
                                    mailSize = bytesubject.Length;
                                }
                                msgMail.MailSize = mailSize;
                                string addrjsonFrom = reader["address_from"] != null ? reader["address_from"].ToString() : "";
                                // Address columns hold text with embedded addresses;
                                // GetMailAddress reduces each to a comma-separated list of
                                // distinct addresses.
                                msgMail.FromEmail = GetMailAddress(addrjsonFrom);
                                string addrjsonTo = reader["address_to"] != null ? reader["address_to"].ToString() : "";
                                msgMail.ToEmail = GetMailAddress(addrjsonTo);
                                // ReceivedDate keeps the raw receivedDateMs number with no
                                // conversion.
                                msgMail.ReceivedDate = reader["receivedDateMs"] != null ? Convert.ToDouble(reader["receivedDateMs"]) : 0.0;
                                try
                                {
                                    // Index 6 refers to localUpdate only because of its position
                                    // in the SELECT list above, so reordering those columns
                                    // changes what is read here. If the value can't be read as a
                                    // DateTime, the error is logged and ReceivedDateStr stays
                                    // empty while the row is still added.
                                    DateTime receivedDate = reader.GetDateTime(6);
                                    msgMail.ReceivedDateStr = receivedDate.ToString("yyyy-MM-dd HH:mm:ss");
                                }
                                catch (Exception ex)
                                {
                                    LogMessager.WriteInfo(string.Format("Stack:{0},Message:{1}", ex.StackTrace, ex.Message));
                                }

                                rslt.Add(msgMail);

                                if (NoticeMailDataEvent != null)
                                {
                                    string subject = "";
                                    // Subjects longer than 170 characters are cut to 170 plus
                                    // "...". A 200-character subject becomes 173 characters before
                                    // "Scanning " is put in front.
                                    if (!string.IsNullOrEmpty(msgMail.Subject) && msgMail.Subject.Length > 170)
                                    {
                                        subject = msgMail.Subject.Substring(0, 170) + "...";
                                    }
                                    else
                                    {
                                        subject = msgMail.Subject;
                                    }

                                    subject = string.Format("Scanning {0}...", subject);
                                    NoticeMailDataEvent(1, subject, mailSize);
                                }
                            }
                        }
                    }
                }
                CloseConnection();
            }
            return rslt;
        }

        /// <summary>
        /// Deletes the rows whose messageId equals the item's MessageId, using the connection the
        /// caller opened. It returns true only when at least one row was removed. A SQL error is
        /// logged and gives false, the same result as a missing row.
        /// </summary>
        public bool DeleteGmailData(MailMessage MailMsgItem)
        {
            int delCount = 0;
            StringBuilder delSql = new StringBuilder();
            delSql.Append("DELETE FROM cached_messages WHERE messageId = @messageId");

            using (SQLiteCommand sqlCmd = new SQLiteCommand(delSql.ToString(), this._dbConnection))
            {
                sqlCmd.Parameters.AddWithValue("@messageId", MailMsgItem.MessageId);
                try
                {
                    delCount = sqlCmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
            }

            if (delCount <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取邮件地址
        /// </summary>
        private string GetMailAddress(string addressJson)
        {
            string regex = @"\b[A-Z0-9._-]+@[A-Z0-9][A-Z0-9.-]{0,61}[A-Z0-9]\.[A-Z.]{2,6}\b";
            MatchCollection matchesMail = Regex.Matches(addressJson, regex, RegexOptions.IgnoreCase);
            List<string> mailAddressList = new List<string>();
            foreach (var item in matchesMail)
            {
                string mailaddress = item.ToString();
                // Find returns null when there is no equal entry, so only the first exact,
                // case-sensitive occurrence of an address is kept.
                string findAddress = mailAddressList.Find((m) => { return m == mailaddress; });
                if (string.IsNullOrEmpty(findAddress))
                {
                    mailAddressList.Add(mailaddress);
                    mailAddressList.Add(",");
                }
            }
            string rslt = "";
            if (mailAddressList.Count > 0)
            {
                // Removes the comma added after the last address so the joined text has no
                // trailing separator.
                mailAddressList.RemoveAt(mailAddressList.Count - 1);
                foreach (var item in mailAddressList)
                {
                    rslt += item;
                }
            }
            return rslt;
        }
        #endregion
    }
}
