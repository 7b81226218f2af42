using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB
{
    public class SmsManager : AbstractDataDB
    {

        public SmsManager(string dbPath)
            : base(dbPath)
        {
            this.dbPath = dbPath;
        }

        /// <summary>
        /// Reads the layout with madrid_date_read and madrid_date_delivered. Every row counted by
        /// GetTableRows becomes a model, even one with empty text, and both Int64 values are stored
        /// unchanged.
        /// </summary>
        public void Query5DeletedData(List<MessageModel> messageList)
        {
            // Callers must pass a non-null list to receive rows, because a list created here is
            // never returned.
            if (messageList == null)
            {
                messageList = new List<MessageModel>();
            }
            LogMessager.WriteInfo("Query SMS Database 5 Delete Datas");
            string tableName = "message";
            if (OpenDBCon())
            {
                QueryTablePragma(tableName);
                CloseDBCon();
            }

            // Returning here or at the later early returns also skips the CloseTable and free
            // calls at the end of the method.
            if (string.IsNullOrEmpty(resolvePath))
            {
                LogMessager.WriteInfo("Resolve Path Is Null. Read Delete Data Is Failed.");
                return;
            }
            string fieldTextName = "text";
            string fieldSubjectName = "subject";
            string fieldMadridDateReadName = "madrid_date_read";
            string fieldMadridDateDeliveredName = "madrid_date_delivered";
            string[] columnNames = { fieldTextName, fieldSubjectName, fieldMadridDateReadName, fieldMadridDateDeliveredName }; //DB Nmmae
            List<SqlitePragma> sqliteprargmas = SearchColumnsInfo(columnNames);
            if (sqliteprargmas == null || sqliteprargmas.Count <= 0)
            {
                LogMessager.WriteInfo("sqliteprargmas is null.");
                return;
            }
            if (TableIsReady(tableName))
            {
                try
                {
                    // The delegate is looked up by its export name. A null result returns at once,
                    // but an exception during the lookup or the calls is only logged, and the rows
                    // are still read.
                    DataBaseParse.DllInvoke.SetValidRule validRule = (DataBaseParse.DllInvoke.SetValidRule)dllInvoke.Invoke("SetValidRule", typeof(DataBaseParse.DllInvoke.SetValidRule));
                    if (validRule == null)
                        return;
                    foreach (SqlitePragma sqlitePargma in sqliteprargmas)
                    {
                        validRule(sqlitePargma.ColumnId, "", null);
                    }
                }
                catch (Exception exc)
                {
                    LogMessager.WriteInfo(exc.ToString());
                }
                int tableRows = GetTableRows(tableName);
                if (tableRows > 0)
                {
                    // Row indexes start at 1 and include tableRows, so a count of 3 reads rows 1,
                    // 2 and 3.
                    for (int rowIndex = 1; rowIndex <= tableRows; rowIndex++)
                    {
                        try
                        {
                            MessageModel messageModel = new MessageModel();
                            messageModel.MsgText = GetTextColumnData(tableName, fieldTextName, rowIndex);
                            messageModel.Subject = GetTextColumnData(tableName, fieldSubjectName, rowIndex);
                            messageModel.MadridDateRead = GetInt64ColumnData(tableName, fieldMadridDateReadName, rowIndex);
                            messageModel.MadridDateDelivered = GetInt64ColumnData(tableName, fieldMadridDateDeliveredName, rowIndex);
                            messageModel.IsTextMedia = true;
                            messageList.Add(messageModel);
                        }
                        catch (Exception exc)
                        {
                            LogMessager.WriteInfo(string.Format("query sigle message(delete) error!---StackTrace:{0}---Message:{1}", exc.StackTrace, exc.Message));
                        }
                    }
                }
                else
                {
                    LogMessager.WriteInfo(string.Format("{0} Delete Data Row Count 0", tableName));
                }
            }
            // These calls run whether or not TableIsReady succeeded, and in this order: the table
            // is closed before the loaded data and library are released.
            CloseTable(tableName);
            FreeSqlLibraryData();
            FreeLoadLibrary();
            LogMessager.WriteInfo("Query SMS Database 5 Delete Datas End");
        }

        /// <summary>
        /// Reads the layout with handle_id, date and date_read, and keeps only rows whose text is
        /// non-empty. Long date values are cut down to their leading nine digits.
        /// </summary>
        public void Query6DeletedData(List<MessageModel> messageList)
        {
            if (messageList == null)
            {
                messageList = new List<MessageModel>();
            }
            LogMessager.WriteInfo("Query SMS Database >5 Delete Datas");
            string tableName = "message";
            if (OpenDBCon())
            {
                QueryTablePragma(tableName);
                CloseDBCon();
            }

            if (string.IsNullOrEmpty(resolvePath))
            {
                LogMessager.WriteInfo("Resolve Path Is Null. Read Delete Data Is Failed.");
                return;
            }
            string fieldTextName = "text";
            string fieldHandleIdName = "handle_id";
            string fieldSubjectName = "subject";
            string fieldMsgDateName = "date";
            string fieldMsgReadDateName = "date_read";
            string[] columnNames = { fieldTextName, fieldHandleIdName, fieldSubjectName, fieldMsgDateName, fieldMsgReadDateName }; //DB Nmmae
            List<SqlitePragma> sqliteprargmas = SearchColumnsInfo(columnNames);
            if (sqliteprargmas == null || sqliteprargmas.Count <= 0)
            {
                LogMessager.WriteInfo("sqliteprargmas is null.");
                return;
            }
            if (TableIsReady(tableName))
            {
                try
                {
                    DataBaseParse.DllInvoke.SetValidRule validRule = (DataBaseParse.DllInvoke.SetValidRule)dllInvoke.Invoke("SetValidRule", typeof(DataBaseParse.DllInvoke.SetValidRule));
                    if (validRule == null)
                        return;
                    // Each matched column id is registered before any row is read, the same as in
                    // Query5DeletedData.
                    foreach (SqlitePragma sqlitePargma in sqliteprargmas)
                    {
                        validRule(sqlitePargma.ColumnId, "", null);
                    }
                }
                catch (Exception exc)
                {
                    LogMessager.WriteInfo(exc.ToString());
                }
                int tableRows = GetTableRows(tableName);
                if (tableRows > 0)
                {
                    for (int rowIndex = 1; rowIndex <= tableRows; rowIndex++)
                    {
                        try
                        {
                            // The text is read first so that empty rows are skipped before any
                            // other column is fetched and before a model is created.
                            string s = GetTextColumnData(tableName, fieldTextName, rowIndex);
                            if (string.IsNullOrEmpty(s))
                                continue;
                            MessageModel messageModel = new MessageModel();
                            messageModel.MsgText = s;
                            messageModel.HandleId = GetInt32ColumnData(tableName, fieldHandleIdName, rowIndex);
                            messageModel.Subject = GetTextColumnData(tableName, fieldSubjectName, rowIndex);
                            // Values longer than nine digits are divided by a power of ten that
                            // keeps the leading nine digits. For example, 600000000123456789 has
                            // 18 digits, so tmpNum is 9 and tmp is "1000000000", which gives
                            // 600000000. The divisor goes through Convert.ToInt32, so it must stay
                            // within Int32 range.
                            Int64 msgDate = GetInt64ColumnData(tableName, fieldMsgDateName, rowIndex);
                            if (msgDate.ToString().Length > 9)
                            {
                                int tmpNum = msgDate.ToString().Length - 9;
                                string tmp = "1";
                                for (int index = 0; index < tmpNum; index++)
                                {
                                    tmp += "0";
                                }
                                messageModel.MsgDate = msgDate / Convert.ToInt32(tmp);
                            }
                            else
                            {
                                messageModel.MsgDate = msgDate;
                            }
                            // This uses the same truncation as MsgDate. For example, a 10-digit
                            // 1234567890 gives tmpNum 1, a divisor of 10 and a result of
                            // 123456789, while a value of nine digits or fewer is stored as it is.
                            Int64 msgReadDate = GetInt64ColumnData(tableName, fieldMsgReadDateName, rowIndex);
                            if (msgReadDate.ToString().Length > 9)
                            {
                                int tmpNum = msgReadDate.ToString().Length - 9;
                                string tmp = "1";
                                for (int index = 0; index < tmpNum; index++)
                                {
                                    tmp += "0";
                                }
                                messageModel.MsgReadDate = msgReadDate / Convert.ToInt32(tmp);
                            }
                            else
                            {
                                messageModel.MsgReadDate = msgReadDate;
                            }
                            // These four flags are set to the same fixed values on every model
                            // this method adds.
                            messageModel.IsFinished = false;
                            messageModel.IsRead = true;
                            messageModel.IsTextMedia = true;
                            messageModel.IsAttachments = false;
                            messageList.Add(messageModel);
                        }
                        catch (Exception exc)
                        {
                            LogMessager.WriteInfo(string.Format("query sigle message(delete) error!---StackTrace:{0}---Message:{1}", exc.StackTrace, exc.Message));
                        }
                    }
                }
                else
                {
                    LogMessager.WriteInfo(string.Format("{0} Delete Data Row Count 0", tableName));
                }
            }
            // This is the same release order as in Query5DeletedData and runs after the row loop
            // whatever its outcome.
            CloseTable(tableName);
            FreeSqlLibraryData();
            FreeLoadLibrary();
            LogMessager.WriteInfo("Query SMS Database >5 Delete Datas End");
        }

    }
}
