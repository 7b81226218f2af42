/*
 * Keeps a per-device SQLite history of clean runs. The constructor resolves the database file
 * under the application data folder and creates the serial-number folder and the file when they
 * are missing. After that, each record or query method opens the shared connection on first use,
 * creates its table if absent, and writes or reads through parameterized commands. GetCleanTimes
 * computes the next run number, which RecordCleanJunk then stores as clean_id, so within a run it
 * has to be called first. Errors inside the record and query methods are caught and logged, and
 * the table checks return cached flags.
 */
using IPhoneConnector;
using PhoneCleanDaemon.QuickCleanModel;
using System;
using System.Linq;
using System.Data.SQLite;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;
using System.IO;
namespace PhoneCleanDaemon.DataBaseModel
{
    public class CleanDataTool
    {
        /// <summary>
        /// Device whose serial number picks the database folder and whose info and connection type
        /// are written into rows.
        /// </summary>
        private IPhone _iPhone;
        /// <summary>
        /// Single connection shared by every command. It is null until opened, and it is set back
        /// to null when opening fails, so the next table check tries again.
        /// </summary>
        private SQLiteConnection sourceConn;
        public ScanItemModel _currcleanitem;
        /// <summary>
        /// Run number for the current day. GetCleanTimes sets it and RecordCleanJunk writes it as
        /// clean_id, so it stays 0 until GetCleanTimes succeeds.
        /// </summary>
        private int cleanCount;
        /// <summary>
        /// Holds the base application data folder at first; after CheckDataBaseExist it holds the
        /// full path of the database file.
        /// </summary>
        private string appData = "";
        private string sourceConnStr;
        /// <summary>
        /// Shared by the clean_item check, the clean_device_info creation and QueryDeviceInfoTable,
        /// so each of them may return a value last set by another.
        /// </summary>
        private bool isExistCleanJunk = false;
        private bool isExistDB = false;
        private bool isExistCleanContent = false;
        public CleanDataTool(IPhone iphone)
        {
            _iPhone = iphone;
            appData = CommonTools.GetAPPDATAPath();
            // Example: with a base folder of C:\Data and serial ABC, the database becomes
            // C:\Data\ABC\CleanData.db. If the base folder is empty or missing, appData keeps the
            // base value and isExistDB is false.
            isExistDB = CheckDataBaseExist();
        }

        public void OpenDBConnection()
        {
            try
            {
                // The connection string points straight at the path in appData, so it names the
                // database file only when CheckDataBaseExist has completed.
                sourceConnStr = "Data Source=" + appData;
                sourceConn = new SQLiteConnection(sourceConnStr);
                sourceConn.Open();
            }
            catch (Exception ex)
            {
                sourceConn = null;
                LogMessager.WriteInfo("Open database exception:" + ex.Message);
            }
        }

        public void CloseDBConnection()
        {
            // Does nothing when no connection was ever opened or when opening failed.
            if (sourceConn != null)
            {
                sourceConn.Close();
                sourceConn.Dispose();
            }
        }

        public void RecordCleanJunk(ScanItemModel scanItem)
        {
            // Creates clean_item and its delete trigger when they are absent; nothing is recorded
            // if the table check fails.
            if (IsExistCleanJunkTable())
            {
                try
                {
                    #region update table

                    bool exist = true;
                    // Databases whose clean_item table was created without clean_mode are upgraded
                    // in place. The schema text in sqlite_master is searched for the column name,
                    // and if it is absent the column is added with default 1.
                    if (!CheckCleanItemIsExistMode())
                    {
                        try
                        {
                            exist = AddCleanModeColumn();
                        }
                        catch (Exception ex)
                        {
                            exist = false;
                            LogMessager.WriteInfo(ex.ToString());
                        }
                        
                    }
                    #endregion update table
                    // The insert is skipped when the column could not be added, since the INSERT
                    // names clean_mode.
                    if (exist)
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                        {
                            string sql = "INSERT INTO clean_item(clean_id,clean_type,clean_time,clean_total_size,clean_total_count,clean_mode) VALUES(@clean_id,@clean_type,@clean_time,@clean_total_size,@clean_total_count,@clean_mode)";
                            cmd.CommandText = sql;
                            // clean_id is the per-day run number from GetCleanTimes and is shared
                            // by all rows of one run; it is 0 if GetCleanTimes was never called.
                            cmd.Parameters.AddWithValue("@clean_id", cleanCount);
                            cmd.Parameters.AddWithValue("@clean_type", scanItem.ClassName);
                            // Local time of the insert, which GetCleanTimes later groups by
                            // calendar date.
                            cmd.Parameters.AddWithValue("@clean_time", DateTime.Now);
                            cmd.Parameters.AddWithValue("@clean_total_size", scanItem.CleanFileSize);
                            cmd.Parameters.AddWithValue("@clean_total_count", scanItem.CleanFileCount);
                            // clean_mode is false only for an OTALock connection and true for
                            // every other device type.
                            if (_iPhone.ConnDeviceType == ConnDeviceType.OTALock)
                            {
                                cmd.Parameters.AddWithValue("@clean_mode", false);
                            }
                            else
                            {
                                cmd.Parameters.AddWithValue("@clean_mode", true);
                            }
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteDebug(ex.StackTrace + "," + ex.Message.ToString());
                }
            }
        }

        public void RecordDeviceInfo()
        {
            // Inserts only when CreateDeviceInfoTable reports true; each call appends a new row,
            // so repeated calls keep duplicate device rows.
            if (CreateDeviceInfoTable())
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        string sql = "INSERT INTO clean_device_info(device_class,device_name ,serial_number,total_disk_capacity,total_system_capacity,total_data_available) VALUES(@device_class,@device_name,@serial_number,@total_disk_capacity,@total_system_capacity,@total_data_available)";
                        cmd.CommandText = sql;
                        cmd.Parameters.AddWithValue("@device_class", _iPhone.DeviceBaseInfo.DeviceClass);
                        cmd.Parameters.AddWithValue("@device_name", _iPhone.DeviceBaseInfo.DeviceName);
                        cmd.Parameters.AddWithValue("@serial_number", _iPhone.SerialNumber);
                        cmd.Parameters.AddWithValue("@total_disk_capacity", _iPhone.DeviceBaseInfo.TotalDiskCapacity);
                        cmd.Parameters.AddWithValue("@total_system_capacity", _iPhone.DeviceBaseInfo.TotalSystemCapacity);
                        cmd.Parameters.AddWithValue("@total_data_available", _iPhone.DeviceBaseInfo.TotalDataAvailable);
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteDebug(ex.StackTrace + "," + ex.Message.ToString());
                }
            }
        }

        public void RecordCleanData(RecordCleanModel recordCleanItem)
        {
            // Creates clean_content on demand; when the table cannot be confirmed, the item is not
            // stored and only a log line is written.
            if (IsExistCleanContentTable())
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        string sql = "INSERT INTO clean_content(clean_id,clean_name,clean_time,clean_size,clean_path,clean_type) VALUES(@clean_id,@clean_name,@clean_time,@clean_size,@clean_path,@clean_type)";
                        cmd.CommandText = sql;
                        // CleanCount links this row to the clean_item rows with the same clean_id;
                        // the delete trigger on clean_item removes content rows by that value.
                        cmd.Parameters.AddWithValue("@clean_id", recordCleanItem.CleanCount);
                        cmd.Parameters.AddWithValue("@clean_name", recordCleanItem.CleanName);
                        cmd.Parameters.AddWithValue("@clean_time", recordCleanItem.CleanTimes);
                        cmd.Parameters.AddWithValue("@clean_size", recordCleanItem.FileSize);
                        cmd.Parameters.AddWithValue("@clean_path", recordCleanItem.FilePath);
                        cmd.Parameters.AddWithValue("@clean_type", recordCleanItem.ClassName);
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteDebug(ex.StackTrace + "," + ex.Message.ToString());
                }
            }
            else
            {
                LogMessager.WriteInfo("Clean content table not exist.");
            }
        }

        /// <summary>
        /// Computes the next run number for today: the highest clean_id among rows whose clean_time
        /// falls on the current date, plus one. Example: today's rows hold clean_id 1 and 2, so max
        /// is 2 and the result is 3. With no rows today, max returns NULL, which is read as 0 and
        /// gives 1.
        /// </summary>
        public int GetCleanTimes()
        {
            if (IsExistCleanJunkTable())
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        string sql = "SELECT max(clean_id) as cleanTime FROM clean_item where date(clean_time) ==@clean_date";
                        cmd.CommandText = sql;
                        // Compared with SQLite's date() of the stored clean_time, so this
                        // yyyy-MM-dd string must match what date() produces from the stored value.
                        cmd.Parameters.AddWithValue("@clean_date", DateTime.Now.ToString("yyyy-MM-dd"));
                        // DBNull arrives when no row matches today, and the command runs a second
                        // time for the conversion. On an exception cleanCount keeps its old value
                        // and is not incremented.
                        cleanCount = cmd.ExecuteScalar() == DBNull.Value ? 0 : Convert.ToInt32(cmd.ExecuteScalar());
                        cleanCount++;
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("get clean count exception:" + ex.Message);
                }
            }
            return cleanCount;
        }

        /// <summary>
        /// Runs a plain CREATE TABLE on every call. When the table already exists the statement
        /// throws, the error is logged, and the method returns whatever isExistCleanJunk already
        /// held.
        /// </summary>
        private bool CreateDeviceInfoTable()
        {
            if (sourceConn == null)
            {
                OpenDBConnection();
            }
            if (sourceConn != null)
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        string sql = "CREATE TABLE clean_device_info (device_class varchar(50),device_name varchar(50),serial_number varchar(50), total_disk_capacity INTEGER, total_system_capacity INTEGER, total_data_available INTEGER)";
                        cmd.CommandText = sql;
                        cmd.ExecuteNonQuery();
                        isExistCleanJunk = true;
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteDebug(ex.StackTrace + "," + ex.Message.ToString());
                }
            }
            return isExistCleanJunk;
        }
        /// <summary>
        /// Reports whether clean_device_info exists by counting its sqlite_master entry and storing
        /// the answer in the shared isExistCleanJunk flag; on an exception the previous flag value
        /// is returned.
        /// </summary>
        public bool QueryDeviceInfoTable()
        {
            if (sourceConn == null)
            {
                OpenDBConnection();
            }
            if (sourceConn != null)
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        string sql = "SELECT COUNT(*) FROM sqlite_master where type='table' and name='clean_device_info'";
                        cmd.CommandText = sql;
                        if (Convert.ToInt32(cmd.ExecuteScalar()) == 0)
                        {
                            isExistCleanJunk = false;
                        }
                        else
                        {
                            isExistCleanJunk = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteDebug(ex.StackTrace + "," + ex.Message.ToString());
                }
            }
            return isExistCleanJunk;
        }

        /// <summary>
        /// Matches the stored CREATE statement text of clean_item, and ExecuteScalar gives null
        /// when no row matches. It uses sourceConn without opening it and relies on the caller's
        /// earlier table check.
        /// </summary>
        private bool CheckCleanItemIsExistMode()
        {
            string sql = "select name from sqlite_master where name = 'clean_item' and sql like '%clean_mode%'";
            using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
            {
                cmd.CommandText = sql;
                if (cmd.ExecuteScalar() == null)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Exceptions propagate to RecordCleanJunk, which treats them as the column not being
        /// available.
        /// </summary>
        private bool AddCleanModeColumn()
        {
            // Existing rows receive clean_mode 1, that is true, through the default.
            string sql = "ALTER TABLE clean_item ADD COLUMN  clean_mode BOOLEAN default 1";
            using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
                return true;
            }
            
        }
        /// <summary>
        /// Ensures clean_item exists by creating it together with a trigger that, after a
        /// clean_item row is deleted, deletes the clean_content rows with the same clean_id.
        /// Returns true once the table was found or created.
        /// </summary>
        private bool IsExistCleanJunkTable()
        {
            if (sourceConn == null)
            {
                OpenDBConnection();
            }
            if (sourceConn != null)
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        string selectString = "SELECT COUNT(*) FROM sqlite_master where type='table' and name='clean_item'";
                        string createString = "CREATE TABLE clean_item (clean_item_id INTEGER primary key autoincrement,clean_id INTEGER,clean_type varchar(50),clean_time DATE, clean_total_size INTEGER, clean_total_count INTEGER,clean_mode BOOLEAN)";
                        string triggerString = " CREATE TRIGGER delete_cleandata_record AFTER DELETE ON clean_item BEGIN DELETE FROM clean_content WHERE old.clean_id = clean_content.clean_id ; END";
                        cmd.CommandText = selectString;

                        // The table and trigger are created only when no clean_item entry exists,
                        // so the trigger is never created a second time for an existing table.
                        if (Convert.ToInt32(cmd.ExecuteScalar()) == 0)
                        {
                            cmd.CommandText = createString;
                            cmd.ExecuteNonQuery();

                            cmd.CommandText = triggerString;
                            cmd.ExecuteNonQuery();
                            isExistCleanJunk = true;
                        }
                        else
                        {
                            isExistCleanJunk = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteDebug(ex.StackTrace + "," + ex.Message.ToString());
                }
            }
            return isExistCleanJunk;
        }
        /// <summary>
        /// Same pattern as the clean_item check, but for clean_content and with its own flag; a
        /// true result stays cached if a later check throws.
        /// </summary>
        private bool IsExistCleanContentTable()
        {
            if (sourceConn == null)
            {
                OpenDBConnection();
            }
            if (sourceConn != null)
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        string selectString = "SELECT COUNT(*) FROM sqlite_master where type='table' and name='clean_content'";
                        string createString = "CREATE TABLE clean_content (clean_content_id INTEGER primary key autoincrement,clean_id INTEGER,clean_name varchar(50),clean_time DATE, clean_size INTEGER,clean_path varchar(50),clean_type varchar(50))";
                        cmd.CommandText = selectString;
                        if (Convert.ToInt32(cmd.ExecuteScalar()) == 0)
                        {
                            cmd.CommandText = createString;
                            cmd.ExecuteNonQuery();
                            isExistCleanContent = true;
                        }
                        else
                        {
                            isExistCleanContent = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteDebug(ex.StackTrace + "," + ex.Message.ToString());
                }
            }
            return isExistCleanContent;
        }


        /// <summary>
        /// Rewrites appData twice, first to the per-serial folder and then to CleanData.db inside
        /// it, creating each one when missing. Returns true once the file path is set, and false
        /// when the base folder is absent or creating the file throws.
        /// </summary>
        private bool CheckDataBaseExist()
        {
            if (!string.IsNullOrEmpty(appData) && Directory.Exists(appData))
            {
                // Each device gets its own folder named by serial number, so the history of each
                // phone is kept separately.
                appData = Path.Combine(appData, _iPhone.SerialNumber);
                if (!Directory.Exists(appData))
                {
                    Directory.CreateDirectory(appData);
                }
                try
                {
                    appData = Path.Combine(appData, "CleanData.db");
                    if (!File.Exists(appData))
                    {
                        SQLiteConnection.CreateFile(appData);
                        // The isExistDB value set here is overwritten by the constructor's
                        // assignment of the return value.
                        isExistDB = true;
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    LogMessager.WriteDebug(ex.StackTrace + "," + ex.Message.ToString());
                }

            }
            return false;
        }
    }
    /// <summary>
    /// Carries one cleaned file for RecordCleanData: CleanCount becomes clean_id, CleanTimes
    /// clean_time, CleanName clean_name, FileSize clean_size, FilePath clean_path and ClassName
    /// clean_type.
    /// </summary>
    public class RecordCleanModel
    {
        public RecordCleanModel()
        {
        }
        private int _cleanCount;
        public int CleanCount
        {
            get { return _cleanCount; }
            set { _cleanCount = value; }
        }
        private DateTime _cleanTimes;
        public DateTime CleanTimes
        {
            get { return _cleanTimes; }
            set { _cleanTimes = value; }
        }
        private string _cleanName = "";
        public string CleanName
        {
            get { return _cleanName; }
            set { _cleanName = value; }
        }
        private long _fileSize; 
        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }
        private string _filePath = "";
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }
        private string _className="";
        public string ClassName
        {
            get { return _className; }
            set { _className = value; }
        }
    }
}
