using IPhoneConnector;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.QuickClean.PhotoClean
{
    /// <summary>
    /// The camera roll (DCIM) in the local copy of the device's Photos.sqlite: lists the photos
    /// and deletes their rows (through PhotoDBTool.DeletePhotos, which keeps the library's
    /// triggers consistent). The copy is pushed back to the device by the caller.
    /// </summary>
    public class PhotoSqliteManage
    {
        private IPhone _iphone;
        private DBPathModel _dbPathItem;
        private int _version;

        public PhotoSqliteManage(IPhone iphone, DBPathModel dbPathItem)
        {
            _iphone = iphone;
            _dbPathItem = dbPathItem;
            _version = PhotoDBTool.CreateInstence().GetDeviceVersion(iphone);
        }

        private string AssetTable
        {
            // Device versions from 14 on keep assets in ZASSET. Earlier ones keep them in
            // ZGENERICASSET.
            get { return _version >= 14 ? "ZASSET" : "ZGENERICASSET"; }
        }

        private SQLiteConnection OpenConnection()
        {
            // Null when there is no local copy of the database. Callers then return an empty list
            // or delete nothing.
            if (_dbPathItem == null || string.IsNullOrEmpty(_dbPathItem.LocalDBPath) || !System.IO.File.Exists(_dbPathItem.LocalDBPath))
            {
                return null;
            }
            SQLiteConnection conn = new SQLiteConnection("Data Source=" + _dbPathItem.LocalDBPath + ";Version=3;");
            conn.Open();
            return conn;
        }

        public List<PhotoModel> QueryCameraRollData()
        {
            List<PhotoModel> photoList = new List<PhotoModel>();
            try
            {
                using (SQLiteConnection conn = OpenConnection())
                {
                    if (conn == null)
                    {
                        return photoList;
                    }
                    // The LEFT JOIN keeps photos that have no attributes row, and their size
                    // becomes 0. Only DCIM folders are listed. Rows whose trashed state is null
                    // count as not trashed.
                    string sql = "SELECT a.Z_PK, a.ZDIRECTORY, a.ZFILENAME, a.ZDATECREATED, b.ZORIGINALFILESIZE FROM " + AssetTable +
                        " a LEFT JOIN ZADDITIONALASSETATTRIBUTES b ON b.ZASSET = a.Z_PK WHERE a.ZDIRECTORY LIKE 'DCIM/%' AND IFNULL(a.ZTRASHEDSTATE, 0) = 0";
                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            PhotoModel photo = new PhotoModel();
                            photo.PhotoKey = Convert.ToInt32(reader["Z_PK"]);
                            // The directory is stored without a leading slash. For example,
                            // "DCIM/100APPLE" becomes "/DCIM/100APPLE".
                            photo.PhotoDirectory = "/" + reader["ZDIRECTORY"].ToString();
                            photo.PhotoName = reader["ZFILENAME"].ToString();
                            // ZDATECREATED is a real number, and the cast drops the fraction. For
                            // example, 600000000.75 becomes 600000000.
                            photo.PhotoTime = reader["ZDATECREATED"] != DBNull.Value ? (long)Convert.ToDouble(reader["ZDATECREATED"]) : 0;
                            photo.PhotoSize = reader["ZORIGINALFILESIZE"] != DBNull.Value ? Convert.ToInt64(reader["ZORIGINALFILESIZE"]) : 0;
                            photoList.Add(photo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the rows read before the error are still returned.
                LogMessager.WriteInfo("Query camera roll failed:" + ex.Message);
            }
            return photoList;
        }

        public void DeleteCameraRollData(int photoKey)
        {
            try
            {
                using (SQLiteConnection conn = OpenConnection())
                {
                    if (conn == null)
                    {
                        return;
                    }
                    // Attribute keys are collected comma-terminated, e.g. "12,13,". The string
                    // stays empty when the photo has none.
                    StringBuilder addAssetKeys = new StringBuilder();
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT Z_PK FROM ZADDITIONALASSETATTRIBUTES WHERE ZASSET = @asset", conn))
                    {
                        cmd.Parameters.AddWithValue("@asset", photoKey);
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                addAssetKeys.Append(reader["Z_PK"]).Append(",");
                            }
                        }
                    }
                    // The asset key goes in the same form, e.g. 42 becomes "42,".
                    PhotoDBTool.CreateInstence().DeletePhotos(conn, new StringBuilder(photoKey + ","), addAssetKeys, _version);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged. The caller gets no sign of them.
                LogMessager.WriteInfo("Delete camera roll photo failed:" + ex.Message);
            }
        }
    }
}
