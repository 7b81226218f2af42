using PhoneCleanView.DataAccess.DataBaseParse;
using PhoneCleanView.Model;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Runtime.InteropServices;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess
{
    /// <summary>
    /// Base of the deep-clean managers that work on a local copy of a device database: opens and
    /// closes the SQLite connection, raises progress, size/count, message and clean-failure
    /// events, and reads deleted rows through the native slack-space parser (DllInvoke). Without
    /// the parser library beside the program resolvePath stays empty and only live rows are read.
    /// </summary>
    public abstract class AbstractDataDB
    {
        /// <summary>
        /// The native library that parses free blocks of a SQLite file.
        /// </summary>
        public const string SqliteParserDllName = "SqliteParser.dll";

        /// <summary>
        /// Null while closed. OpenDBCon keeps using one that is already open.
        /// </summary>
        protected SQLiteConnection dbConnection;
        protected string dbPath;
        protected int _currCount;
        protected int _totalCount;
        public bool IsSkip;
        /// <summary>
        /// Set only by QueryTablePragma. While it is null, every deleted-row reader returns "" or
        /// 0.
        /// </summary>
        protected DllInvoke dllInvoke;
        /// <summary>
        /// Path of the parser's output file. It is set only after a successful parse and cleared by
        /// FreeLoadLibrary.
        /// </summary>
        protected string resolvePath;

        /// <summary>
        /// Columns of the table last passed to QueryTablePragma. Each call replaces them.
        /// </summary>
        private List<SqlitePragma> _tablePragmas = new List<SqlitePragma>();

        public delegate void ProgressHandler(double progressValue);
        public event ProgressHandler ProgressEvent;

        public delegate void DeepCleanSizeAndCountHandler(long size, int count);
        public event DeepCleanSizeAndCountHandler DeepCleanSizeAndCountEvent;

        public delegate void CallMessageHandler(string message);
        public event CallMessageHandler CallMessageEvent;

        public delegate void CleanFailedInfoHandler(CleanFailInfo info);
        public event CleanFailedInfoHandler CleanFailedInfoEvent;

        protected AbstractDataDB()
        {
        }

        protected AbstractDataDB(string dbPath)
        {
            this.dbPath = dbPath;
        }

        /// <summary>
        /// This and the other Notice methods raise their event only when a handler is attached, so
        /// nothing is required to listen.
        /// </summary>
        protected void NoticeProgressEvent(double progressValue)
        {
            if (ProgressEvent != null)
            {
                ProgressEvent(progressValue);
            }
        }

        protected void NoticeDeepCleanSizeAndCountEvent(long size, int count)
        {
            if (DeepCleanSizeAndCountEvent != null)
            {
                DeepCleanSizeAndCountEvent(size, count);
            }
        }

        protected void NoticeCallMessageEvent(string message)
        {
            if (CallMessageEvent != null)
            {
                CallMessageEvent(message);
            }
        }

        protected void CleanFailedEvent(CleanFailInfo info)
        {
            if (CleanFailedInfoEvent != null)
            {
                CleanFailedInfoEvent(info);
            }
        }

        #region SQLite connection
        public bool OpenDBCon()
        {
            // A missing file is logged and reported as false rather than thrown.
            if (string.IsNullOrEmpty(dbPath) || !File.Exists(dbPath))
            {
                LogMessager.WriteInfo("DataBase Is Not Exist:" + dbPath);
                return false;
            }
            try
            {
                // An already-open connection is reused, so calling this again does not open a
                // second one.
                if (dbConnection != null && dbConnection.State == System.Data.ConnectionState.Open)
                {
                    return true;
                }
                dbConnection = new SQLiteConnection("Data Source=" + dbPath + ";Version=3;");
                dbConnection.Open();
                return true;
            }
            catch (Exception ex)
            {
                // Open errors are logged and reported as false.
                LogMessager.Write(string.Format("Open DataBase Is Error:{0}---Message:{1}", dbPath, ex.Message), LogMessager.LogMessageType.ERROR);
                return false;
            }
        }

        public void CloseDBCon()
        {
            // A second call does nothing. Close errors are logged, and the field is still cleared.
            if (dbConnection != null)
            {
                try
                {
                    dbConnection.Close();
                    dbConnection.Dispose();
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Close DataBase Is Error:" + ex.Message);
                }
                dbConnection = null;
            }
        }

        protected bool CheckTableExist(string tableName)
        {
            // With no connection, every table counts as absent.
            if (dbConnection == null)
            {
                return false;
            }
            using (SQLiteCommand cmd = new SQLiteCommand(dbConnection))
            {
                return CheckTableExist(tableName, cmd);
            }
        }

        protected bool CheckTableExist(string tableName, SQLiteCommand cmd)
        {
            // COLLATE NOCASE matches names in any case, so "message" finds a table named
            // "Message".
            cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @name COLLATE NOCASE";
            // Parameters are cleared before and after, so a reused command neither keeps an old
            // @name nor passes this one on.
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@name", tableName);
            object result = cmd.ExecuteScalar();
            cmd.Parameters.Clear();
            return result != null && Convert.ToInt32(result) > 0;
        }
        #endregion

        #region deleted rows (native parser)
        /// <summary>
        /// Reads the columns of tableName from the open connection, then hands the database file
        /// to the native parser. resolvePath is set only when the parser ran.
        /// </summary>
        protected void QueryTablePragma(string tableName)
        {
            _tablePragmas.Clear();
            if (dbConnection == null)
            {
                return;
            }
            // SQLite cannot bind a table name as a parameter. The name is therefore quoted in the
            // text, with any double quotes removed.
            using (SQLiteCommand cmd = new SQLiteCommand("PRAGMA table_info(\"" + tableName.Replace("\"", "") + "\")", dbConnection))
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    // cid is the column's position in the table, which the parser's getters take
                    // as the column number.
                    _tablePragmas.Add(new SqlitePragma() { ColumnId = Convert.ToInt32(reader["cid"]), SearchName = reader["name"].ToString() });
                }
            }
            // Cleared first, so a failed parse never leaves the previous file's output path.
            resolvePath = null;
            // The parser library must sit in the program's base directory. Otherwise only live
            // rows are read.
            string dllPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SqliteParserDllName);
            if (!File.Exists(dllPath))
            {
                LogMessager.WriteInfo("Sqlite parser library is not found:" + dllPath);
                return;
            }
            try
            {
                dllInvoke = new DllInvoke(dllPath);
                // A library that will not load ends the step with resolvePath still null.
                if (!dllInvoke.LoadDllLibrary())
                {
                    return;
                }
                DllInvoke.ParseSqliteFile parse = (DllInvoke.ParseSqliteFile)dllInvoke.Invoke("ParseSqliteFile", typeof(DllInvoke.ParseSqliteFile));
                if (parse == null)
                {
                    return;
                }
                // Output goes beside the database, so "x.sqlitedb" gives "x.sqlitedb.resolve". A
                // negative result means the parse failed.
                string logPath = dbPath + ".resolve";
                if (parse(dbPath, logPath) >= 0)
                {
                    resolvePath = logPath;
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged. Callers see resolvePath still null.
                LogMessager.WriteInfo("Parse sqlite file failed:" + ex.Message);
            }
        }

        /// <summary>
        /// The columns (read by QueryTablePragma) whose names are in columnNames, in that order.
        /// </summary>
        protected List<SqlitePragma> SearchColumnsInfo(string[] columnNames)
        {
            List<SqlitePragma> result = new List<SqlitePragma>();
            foreach (string name in columnNames)
            {
                SqlitePragma pragma = _tablePragmas.Find(p => string.Equals(p.SearchName, name, StringComparison.OrdinalIgnoreCase));
                if (pragma != null)
                {
                    result.Add(pragma);
                }
            }
            return result;
        }

        private int GetColumnId(string columnName)
        {
            SqlitePragma pragma = _tablePragmas.Find(p => string.Equals(p.SearchName, columnName, StringComparison.OrdinalIgnoreCase));
            // An unknown column gives -1, and the getters then return "" or 0 without calling the
            // parser.
            return pragma == null ? -1 : pragma.ColumnId;
        }

        protected bool TableIsReady(string tableName)
        {
            // False when no parser is loaded or the OpenTable export cannot be found.
            if (dllInvoke == null)
            {
                return false;
            }
            DllInvoke.OpenTable open = (DllInvoke.OpenTable)dllInvoke.Invoke("OpenTable", typeof(DllInvoke.OpenTable));
            return open != null && open(tableName);
        }

        protected int GetTableRows(string tableName)
        {
            if (dllInvoke == null)
            {
                return 0;
            }
            DllInvoke.GetTableRowCount rowCount = (DllInvoke.GetTableRowCount)dllInvoke.Invoke("GetTableRowCount", typeof(DllInvoke.GetTableRowCount));
            // Zero rows when the parser or its export is unavailable.
            return rowCount == null ? 0 : rowCount(tableName);
        }

        protected string GetTextColumnData(string tableName, string columnName, int rowIndex)
        {
            int cid = GetColumnId(columnName);
            if (dllInvoke == null || cid < 0)
            {
                return "";
            }
            DllInvoke.GetBytesLength getLength = (DllInvoke.GetBytesLength)dllInvoke.Invoke("GetBytesLength", typeof(DllInvoke.GetBytesLength));
            DllInvoke.GetBytes getBytes = (DllInvoke.GetBytes)dllInvoke.Invoke("GetBytes", typeof(DllInvoke.GetBytes));
            if (getLength == null || getBytes == null)
            {
                return "";
            }
            IntPtr lengthPtr = IntPtr.Zero;
            // The byte count arrives in a pointer-sized value and is read as Int32.
            getLength(tableName, rowIndex, cid, ref lengthPtr);
            int length = lengthPtr.ToInt32();
            // For an empty or zero-length value, GetBytes is never called.
            if (length <= 0)
            {
                return "";
            }
            IntPtr data = IntPtr.Zero;
            getBytes(tableName, rowIndex, cid, ref data);
            if (data == IntPtr.Zero)
            {
                return "";
            }
            byte[] bytes = new byte[length];
            // Bytes are copied out of the parser's buffer, so the string keeps no reference to
            // native memory.
            Marshal.Copy(data, bytes, 0, length);
            // Text columns are decoded as UTF-8.
            return System.Text.Encoding.UTF8.GetString(bytes);
        }

        protected int GetInt32ColumnData(string tableName, string columnName, int rowIndex)
        {
            int cid = GetColumnId(columnName);
            if (dllInvoke == null || cid < 0)
            {
                return 0;
            }
            DllInvoke.GetInt32 getValue = (DllInvoke.GetInt32)dllInvoke.Invoke("GetInt32", typeof(DllInvoke.GetInt32));
            if (getValue == null)
            {
                return 0;
            }
            IntPtr value = IntPtr.Zero;
            getValue(tableName, rowIndex, cid, ref value);
            // The value arrives in an IntPtr. In a 64-bit process, ToInt32 throws
            // OverflowException when it does not fit an int.
            return value.ToInt32();
        }

        protected long GetInt64ColumnData(string tableName, string columnName, int rowIndex)
        {
            int cid = GetColumnId(columnName);
            if (dllInvoke == null || cid < 0)
            {
                return 0;
            }
            DllInvoke.GetInt64 getValue = (DllInvoke.GetInt64)dllInvoke.Invoke("GetInt64", typeof(DllInvoke.GetInt64));
            if (getValue == null)
            {
                return 0;
            }
            IntPtr value = IntPtr.Zero;
            getValue(tableName, rowIndex, cid, ref value);
            // Read as a 64-bit value. An IntPtr holds only 32 bits in a 32-bit process.
            return value.ToInt64();
        }

        /// <summary>
        /// A Core Data time stamp (seconds since 2001-01-01) stored as a REAL.
        /// </summary>
        protected double GetTimeStampColumnData(string tableName, string columnName, int rowIndex)
        {
            int cid = GetColumnId(columnName);
            if (dllInvoke == null || cid < 0)
            {
                return 0;
            }
            DllInvoke.GetDouble getValue = (DllInvoke.GetDouble)dllInvoke.Invoke("GetDouble", typeof(DllInvoke.GetDouble));
            if (getValue == null)
            {
                return 0;
            }
            IntPtr value = IntPtr.Zero;
            getValue(tableName, rowIndex, cid, ref value);
            // The parser returns the double's raw bits, which are reinterpreted rather than
            // converted. For example, the bits 0x3FF0000000000000 give 1.0.
            return BitConverter.Int64BitsToDouble(value.ToInt64());
        }

        /// <summary>
        /// Ends reading of one table. This comes before FreeSqlLibraryData and FreeLoadLibrary.
        /// </summary>
        protected void CloseTable(string tableName)
        {
            if (dllInvoke == null)
            {
                return;
            }
            DllInvoke.CloseTable close = (DllInvoke.CloseTable)dllInvoke.Invoke("CloseTable", typeof(DllInvoke.CloseTable));
            if (close != null)
            {
                close(tableName);
            }
        }

        /// <summary>
        /// Releases what the parser built. Call it before FreeLoadLibrary, while the export can
        /// still be found.
        /// </summary>
        protected void FreeSqlLibraryData()
        {
            if (dllInvoke == null)
            {
                return;
            }
            DllInvoke.FreeSqliteAllObject free = (DllInvoke.FreeSqliteAllObject)dllInvoke.Invoke("FreeSqliteAllObject", typeof(DllInvoke.FreeSqliteAllObject));
            if (free != null)
            {
                free(true);
            }
        }

        protected void FreeLoadLibrary()
        {
            // After this, dllInvoke is null and the readers return "" or 0 until QueryTablePragma
            // loads the library again.
            if (dllInvoke != null)
            {
                dllInvoke.FreeDllLibrary();
                dllInvoke = null;
            }
            // Cleared so no caller uses output of a parser that is no longer loaded.
            resolvePath = null;
        }
        #endregion
    }
}
