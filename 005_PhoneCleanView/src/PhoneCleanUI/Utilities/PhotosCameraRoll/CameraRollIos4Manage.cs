/*
 * Reads camera-roll data from a photo SQLite database on a connected device, reusing the
 * connection handling of PhotoSqliteManage. QueryCameraRollData opens the database through the
 * base class, runs one scalar query for the primaryKey of the PhotoAlbum row whose kind is 1000,
 * keeps it in thumbsVersion, then closes the connection.
 */
using System.Collections.Generic;


using System.Data.SQLite;
using System.Text;
using System;
using CalrivioPodLib;
using PhoneCleanUI.DataAccess.ScanJunkFile;
using PhoneCleanUI.Utilities.PhotosLibrary;
namespace PhoneCleanUI.Utilities.PhotosCameraRoll
{
    public class CameraRollIos4Manage : PhotoSqliteManage
    {
        #region 构造函数
        public CameraRollIos4Manage(IPod ipod, string dbPath)
            : base(ipod, dbPath)
        {

        }
        #endregion
        #region 重写方法
        /// <summary>
        /// 查询相机胶卷数据
        /// </summary>
        public override List<PhotoModel> QueryCameraRollData()
        {
            List<PhotoModel> list = null;

            if (base.ConnectionDB())
            {
                int thumbsVersion = 0;
                StringBuilder query = new StringBuilder();

                query.Append("SELECT primaryKey FROM PhotoAlbum WHERE kind=1000");
                using (SQLiteCommand cmdRead = new SQLiteCommand(query.ToString(), _photoConnection))
                {
                    try
                    {
                        object thumbsVersionObj = cmdRead.ExecuteScalar();
                        // ExecuteScalar gives null when no row matches, which Convert.ToInt32
                        // turns into 0; any query or conversion exception is caught below and also
                        // leaves 0.
                        thumbsVersion = Convert.ToInt32(thumbsVersionObj);
                    }
                    catch
                    {
                        thumbsVersion = 0;
                    }
                }

                // Closing sits inside the success branch, so CloseDB runs only after ConnectionDB
                // reported an open connection.
                base.CloseDB();
            }

            return list;
        }
        #endregion
    }
}
