/*
 * Reads and deletes mail records in an SQLite mail database file whose path is given at
 * construction, tagging each record it reads as Yahoo mail. Counting and listing each open their
 * own connection, check that a table whose name contains "message" exists, query it, then close
 * the connection again; listing also raises a progress event for every row read. Deleting instead
 * runs on whichever connection is currently held in the shared connection field, so a caller must
 * call OpenConnection before DeleteMainData and CloseConnection after it.
 */
using System;
using System.Collections.Generic;
using IPhoneConnector;
using PhoneCleanView.DataAccess.ManifestMBDB;
using System.Data.SQLite;
using ToolsHelper.SysLog;
using System.Data.Common;
using System.Text;
using System.Linq;
using ToolsHelper.Tool;

namespace PhoneCleanView.DataAccess.DeepClean.InternetClean.WebMailDB
{
    public class YahooMailDB
    {
        /// <summary>
        /// Database file path; when it is null or empty, OpenConnection returns false without
        /// creating a connection.
        /// </summary>
        private string _dbPath = "";
        private ManifestDataManage _manifest;
        /// <summary>
        /// Single connection shared by every query method; null whenever no connection is open.
        /// </summary>
        private SQLiteConnection _dbConnection;
        private IPhone _iphone;

        /// <summary>
        /// ReadMailHistory raises this once per record with MailCount set to 1, so a listener adds
        /// them up to get a running total.
        /// </summary>
        public delegate void NoticeMailDataHandler(int MailCount, string messageTips, long size);

        public event NoticeMailDataHandler NoticeMailDataEvent;

        public YahooMailDB(ManifestDataManage manifestData, string dbpath, IPhone iphone)
        {
            _manifest = manifestData;
            _dbPath = dbpath;
            _iphone = iphone;
        }

        /// <summary>
        /// Returns true only when the path is non-empty and Open succeeds; on an exception it logs
        /// the error, drops the connection field and returns false.
        /// </summary>
        public bool OpenConnection()
        {
            var retVal = false;

            try
            {
                if (!string.IsNullOrEmpty(_dbPath))
                {
                    _dbConnection = new SQLiteConnection("Data Source=" + _dbPath + ";Version=3;");
                    _dbConnection.Open();
                    retVal = true;
                }
                else
                {
                    retVal = false;
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                _dbConnection.Dispose();
                _dbConnection = null;
            }

            return retVal;
        }

        /// <summary>
        /// Does nothing when no connection is held, so repeated calls have no further effect.
        /// </summary>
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
        /// Needs an open connection. The LIKE pattern wraps the name in % on both sides, so
        /// "message" also matches a table named "messages"; a null name becomes "", which matches
        /// any table. ExecuteScalar returns null when no row matches, giving false.
        /// </summary>
        private bool CheckTableNameisExist(string tableName)
        {
            var isExist = false;
            var sb = new StringBuilder("SELECT tbl_name FROM sqlite_master WHERE type='table' and tbl_name like '%' || @tableName || '%'");
            using (var cmd = new SQLiteCommand(sb.ToString(), _dbConnection))
            {
                cmd.Parameters.AddWithValue("@tableName", tableName ?? "");
                var obj = cmd.ExecuteScalar();
                if (null != obj)
                {
                    isExist = true;
                }                
            }

            return isExist;
        }
        /// <summary>
        /// 获得邮件总数
        /// </summary>
        /// <returns></returns>
        public int SelectMailDataCount()
        {
            // Returns 0 when the file cannot be opened or no matching table exists; otherwise
            // Count(mid) counts only rows whose mid is not NULL.
            var count = 0;
            if (OpenConnection())
            {
                if (CheckTableNameisExist("message"))
                {
                    var sb = new StringBuilder();
                    sb.Append("SELECT Count(mid) FROM message");

                    using (var cmd = new SQLiteCommand(sb.ToString(), _dbConnection))
                    {
                        var obj = cmd.ExecuteScalar();
                        if (null != obj)
                        {
                            count = Convert.ToInt32(obj);
                        }
                    }
                }

                // Only reached after a successful open, so the connection opened above is always
                // released here.
                CloseConnection();
            }

            return count;
        }

        /// <summary>
        /// Returns null when the database cannot be opened or has no matching table, and an empty
        /// list when the table exists but has no rows.
        /// </summary>
        public List<MailMessage> ReadMailHistory()
        {
            List<MailMessage> retVal = null;
            if (OpenConnection())
            {
                if (CheckTableNameisExist("message"))
                {
                    retVal = new List<MailMessage>();
                    var sb = new StringBuilder();
                    sb.Append("SELECT mid,cid,fid,subject,fromEmail,toEmail,fromName,mailTo,xapparentlyto,receivedDate FROM message");
                    using (var cmd = new SQLiteCommand(sb.ToString(), _dbConnection))
                    {
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                long size = 0;
                                var mailMsg = new MailMessage();
                                mailMsg.EmailDBType = EmailDB.Yahoo;
                                // NULL columns become "" so that later string handling never meets
                                // a null.
                                mailMsg.MessageId = reader["mid"] != DBNull.Value ? reader["mid"].ToString() : "";
                                mailMsg.MailFid = reader["fid"] != DBNull.Value ? reader["fid"].ToString() : "";
                                var con = reader["cid"] != DBNull.Value ? reader["cid"].ToString() : "";
                                // Keeps only the text after the last underscore, e.g. "a_b_42"
                                // gives "42". A cid with no underscore is kept whole, and an empty
                                // cid stays "", because Split always returns at least one element.
                                var mailCid = con.Split('_');
                                mailMsg.MailCid = mailCid.Last();
                                mailMsg.Subject = reader["subject"] != DBNull.Value ? reader["subject"].ToString() : "";
                                var tmpBytes = Encoding.Default.GetBytes(mailMsg.Subject);
                                if (tmpBytes != null && tmpBytes.Length > 0)
                                {
                                    size = tmpBytes.Length;
                                }

                                mailMsg.FromEmail = reader["fromEmail"] != DBNull.Value ? reader["fromEmail"].ToString() : "";
                                tmpBytes = Encoding.Default.GetBytes(mailMsg.FromEmail);
                                if (tmpBytes != null && tmpBytes.Length > 0)
                                {
                                    size = tmpBytes.Length;
                                }

                                mailMsg.FromName = reader["fromName"] != DBNull.Value ? reader["fromName"].ToString() : "";
                                tmpBytes = Encoding.Default.GetBytes(mailMsg.FromName);
                                if (tmpBytes != null && tmpBytes.Length > 0)
                                {
                                    size = tmpBytes.Length;
                                }

                                mailMsg.MailTo = reader["mailTo"] != DBNull.Value ? reader["mailTo"].ToString() : "";
                                tmpBytes = Encoding.Default.GetBytes(mailMsg.MailTo);
                                if (tmpBytes != null && tmpBytes.Length > 0)
                                {
                                    size = tmpBytes.Length;
                                }

                                mailMsg.ToEmail = reader["toEmail"] != DBNull.Value ? reader["toEmail"].ToString() : "";
                                tmpBytes = Encoding.Default.GetBytes(mailMsg.ToEmail);
                                if (tmpBytes != null && tmpBytes.Length > 0)
                                {
                                    size = tmpBytes.Length;
                                }

                                mailMsg.Xapparentlyto = reader["xapparentlyto"] != DBNull.Value ? reader["xapparentlyto"].ToString() : "";
                                // receivedDate is read as a number of seconds since 1970; a NULL
                                // becomes 0.
                                mailMsg.ReceivedDate = reader["receivedDate"] != DBNull.Value ? Convert.ToDouble(reader["receivedDate"]) : 0;

                                if (mailMsg.ReceivedDate > 0)
                                {
                                    long timeOffset = Convert.ToInt64(_iphone.DeviceBaseInfo.TimeZoneOffset);
                                    // Cast to uint before conversion and formatted in 24-hour
                                    // form, e.g. 0 hours 30 minutes prints as "00:30:00". When the
                                    // date is 0 or less, ReceivedDateStr is not set.
                                    DateTime date = CommonTools.GetDateTimeFromTimeStamp1970((uint)mailMsg.ReceivedDate);
                                    mailMsg.ReceivedDateStr = date.ToString("yyyy-MM-dd HH:mm:ss");
                                }

                                retVal.Add(mailMsg);

                                // Progress is reported only when someone subscribes, once per row,
                                // after the record has been added to the list.
                                if (NoticeMailDataEvent != null)
                                {
                                    string tempTip = "";
                                    // Subjects longer than 170 characters are cut to their first
                                    // 170 and followed by "...", so a 200-character subject
                                    // becomes a 173-character tip; shorter ones pass unchanged.
                                    if (!string.IsNullOrEmpty(mailMsg.Subject) && mailMsg.Subject.Length > 170)
                                    {
                                        tempTip = mailMsg.Subject.Substring(0, 170) + "...";
                                    }
                                    else {
                                        tempTip = mailMsg.Subject;
                                    }
                                    NoticeMailDataEvent(1, tempTip, size);
                                }
                            }
                        }
                    }
                }

                CloseConnection();
            }
            return retVal;
        }

        /// <summary>
        /// 根据mid删除邮件记录
        /// </summary>
        /// <param name="MailMsgItem"></param>
        /// <returns></returns>
        public bool DeleteMainData(MailMessage MailMsgItem)
        {
            // Needs the connection already opened by OpenConnection, since it neither opens nor
            // closes it. Returns true only when the message delete removed at least one row; the
            // thread delete and folder updates do not affect the result.
            var retVal = 0;
            using (var cmd = new SQLiteCommand(_dbConnection))
            {
                try
                {
                    StringBuilder strSql = new StringBuilder();
                    strSql.Append("delete from message where mid = @mid");
                    cmd.CommandText = strSql.ToString();
                    // A null MessageId is bound as "", which matches no mid holding real text.
                    cmd.Parameters.AddWithValue("@mid", MailMsgItem.MessageId ?? "");
                    retVal = cmd.ExecuteNonQuery();
                    // Cleared before the command object is reused, so the next statement starts
                    // with no leftover @mid parameter.
                    cmd.Parameters.Clear();
                    // The cid comes from the suffix taken in ReadMailHistory; when it is empty,
                    // thread rows are left in place.
                    if (!string.IsNullOrEmpty(MailMsgItem.MailCid))
                    {
                        StringBuilder strSqlThread = new StringBuilder();
                        strSqlThread.Append("delete from thread where cid = @cid");
                        cmd.CommandText = strSqlThread.ToString();
                        cmd.Parameters.AddWithValue("@cid", MailMsgItem.MailCid);
                        cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();
                    }

                    //inbox
                    string strSqlFolderInbox = string.Format("update folder set total =(select count(*) from thread where fid='Inbox') where fname='Inbox'");
                    // Runs after the thread delete, so the recount reflects the removed thread.
                    // Both total and totalConv of the folder named Inbox are set to the number of
                    // thread rows whose fid is Inbox.
                    cmd.CommandText = strSqlFolderInbox;
                    cmd.ExecuteNonQuery();

                    string strSqlFolderInbox1 = string.Format("update folder set totalConv=(select count(*) from thread where fid='Inbox')  where fname='Inbox'");
                    cmd.CommandText = strSqlFolderInbox1;
                    cmd.ExecuteNonQuery();                
                    //sent
                    string strSqlFolderSent = string.Format("update folder set total =(select count(*) from thread where fid='Sent') where fname='Sent'");
                    // Same recount for the Sent folder; folders with other names keep their
                    // totals.
                    cmd.CommandText = strSqlFolderSent;
                    cmd.ExecuteNonQuery();
                    string strSqlFolderSent1 = string.Format("update folder set totalConv=(select count(*) from thread where fid='Sent') where fname='Sent'");
                    cmd.CommandText = strSqlFolderSent1;
                    cmd.ExecuteNonQuery();
                    //sfolder,attachment 没有对附件操作
                }
                catch (Exception ex)
                {
                    // Errors are logged, not rethrown. If a later statement fails after the
                    // message delete succeeded, retVal still holds that row count and the method
                    // returns true.
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                }
            }

            return retVal > 0 ? true : false;
        }
    }
}
