// Stand-in for ToolsHelper.SilentCleanManage of the maker's ToolsHelper library (not available):
// reads and deletes the records the silent-clean program (SilentCleanServer, DataBaseModel/
// CleanDataTool) writes to a device's CleanData.db, table clean_item, one row per day and mode.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using ToolsHelper.SysLog;

namespace ToolsHelper
{
    public class SilentCleanManage
    {
        public const string WifiMode = "WIFI";
        public const string OTALockMode = "OTALock";

        private readonly string _dbPath;

        public SilentCleanManage(string dbPath)
        {
            _dbPath = dbPath;
        }

        private SQLiteConnection Open()
        {
            SQLiteConnection conn = new SQLiteConnection("Data Source=" + _dbPath);
            conn.Open();
            return conn;
        }

        /// <summary>The records, newest day first; a row without clean_mode (older databases) counts as Wi-Fi.</summary>
        public List<SilentCleanData> ReadiOSSilentDBContent()
        {
            List<SilentCleanData> result = new List<SilentCleanData>();
            try
            {
                using (SQLiteConnection conn = Open())
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "SELECT min(clean_item_id), date(clean_time) AS day, ifnull(clean_mode,1) AS mode, "
                        + "sum(clean_total_count), sum(clean_total_size) FROM clean_item "
                        + "GROUP BY day, mode ORDER BY day DESC";
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            SilentCleanData data = new SilentCleanData();
                            data.RowId = reader.GetInt32(0);
                            data.CleanDate = DateTime.Parse(reader.GetString(1));
                            data.CleanMode = Convert.ToInt64(reader.GetValue(2)) != 0 ? WifiMode : OTALockMode;
                            data.CleanCount = reader.IsDBNull(3) ? 0 : Convert.ToInt32(reader.GetValue(3));
                            data.CleanSize = reader.IsDBNull(4) ? 0 : Convert.ToInt64(reader.GetValue(4));
                            result.Add(data);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write("Read silent clean database failed:" + ex.Message, LogMessager.LogMessageType.Error);
            }
            return result;
        }

        /// <summary>Deletes the day's records of that mode (the database's trigger removes their contents).</summary>
        public void DeleteSilentDB(DateTime cleanDate, string cleanMode)
        {
            try
            {
                using (SQLiteConnection conn = Open())
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "DELETE FROM clean_item WHERE date(clean_time) = @day AND ifnull(clean_mode,1) = @mode";
                    cmd.Parameters.AddWithValue("@day", cleanDate.ToString("yyyy-MM-dd"));
                    cmd.Parameters.AddWithValue("@mode", cleanMode == OTALockMode ? 0 : 1);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write("Delete silent clean record failed:" + ex.Message, LogMessager.LogMessageType.Error);
            }
        }
    }
}
