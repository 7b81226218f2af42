/*
 * Reads the index SQLite database whose Databases table lists web storage databases, and returns
 * the entries whose origin contains "mail." as MailModel objects. SelectDataBaseTable opens its
 * own connection, checks that the table exists, maps each matching row, and closes the connection
 * before returning. WebEmailHistory then uses each entry's Origin to pick the provider and its
 * Path to find that provider's file.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.DeepClean.InternetClean.WebMailDB
{
    public class WebMailDataBase
    {
        private string _dbPath = "";
        private SQLiteConnection _dbConnection;
        public WebMailDataBase(string dbPath)
        {
            _dbPath = dbPath;
        }


        #region DB Helper Method
        /// <summary>
        /// Opens a new connection to _dbPath and returns true. Unlike GMailDB, an empty path is not
        /// checked first; any failure while opening is logged and gives false.
        /// </summary>
        private bool OpenConnection()
        {
            bool rslt = false;
            try
            {
                _dbConnection = new SQLiteConnection("Data Source=" + _dbPath + ";Version=3;");
                _dbConnection.Open();
                rslt = true;
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                _dbConnection.Dispose();
                _dbConnection = null;
            }
            return rslt;
        }
        private void CloseConnection()
        {
            if (_dbConnection != null)
            {
                _dbConnection.Close();
                _dbConnection.Dispose();
            }
        }

        /// <summary>
        /// True when any table name contains tableName, compared by LIKE so ASCII case is ignored.
        /// It needs an already open connection.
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
        /// <summary>
        /// Returns null when the file can't be opened or has no Databases table. Otherwise it
        /// returns a list, possibly empty. The LIKE filter keeps rows whose origin contains "mail."
        /// anywhere in the text.
        /// </summary>
        public List<MailModel> SelectDataBaseTable()
        {
            List<MailModel> rslt = null;
            if (OpenConnection())
            {
                if (CheckTableNameisExist("Databases"))
                {
                    rslt = new List<MailModel>();
                    StringBuilder selSql = new StringBuilder();
                    selSql.Append("SELECT * FROM Databases WHERE origin like '%mail.%'");
                    using (SQLiteCommand sqlCmd = new SQLiteCommand(selSql.ToString(), this._dbConnection))
                    {
                        using (SQLiteDataReader reader = sqlCmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {

                                MailModel mailModel = new MailModel();
                                // guid and estimatedSize go through Convert.ToInt32, so each must
                                // be a value that converts to an int.
                                mailModel.DbGuid = reader["guid"] != null ? Convert.ToInt32(reader["guid"]) : 0;
                                mailModel.Origin = reader["origin"] != null ? reader["origin"].ToString() : "";
                                mailModel.Name = reader["name"] != null ? reader["name"].ToString() : "";
                                mailModel.DisplayName = reader["displayName"] != null ? reader["displayName"].ToString() : "";
                                mailModel.EstimatedSize = reader["estimatedSize"] != null ? Convert.ToInt32(reader["estimatedSize"]) : 0;
                                mailModel.Path = reader["path"] != null ? reader["path"].ToString() : "";
                                rslt.Add(mailModel);
                            }
                        }
                    }
                }
                // The connection is closed whether or not the Databases table was found.
                CloseConnection();
            }
            return rslt;
        }
    }
}
