/*
 * Reads the camera roll from a device's Photos SQLite database through the connection opened by
 * the base class. It first finds the album row whose ZKIND is 1000. It then builds an asset query
 * whose album join table depends on the device's iOS major version and maps each returned row into
 * a PhotoModel. A null result means one of four things: no connection, no such album, an unusable
 * version, or a failed query. An empty list means the album exists but no assets matched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using CalrivioPodLib;
using PhoneCleanUI.Utilities.PhotosLibrary;

namespace PhoneCleanUI.Utilities.PhotosCameraRoll
{
    public class CameraRollManage : PhotoSqliteManage
    {
        public CameraRollManage(IPod ipod, string dbPath)
            : base(ipod, dbPath)
        {

        }

        /// <summary>
        /// 获取设备iOS系统的大版本号
        /// </summary>
        /// <returns></returns>
        private int GetDeviceVersion()
        {
            // The part before the first dot is parsed as the major version. A non-number gives 0.
            int deviceVersion = 0;
            string deviceIOSVersion = _ipod.DeviceInfo.Version;
            if (!string.IsNullOrEmpty(deviceIOSVersion))
            {
                try
                {
                    deviceVersion = Convert.ToInt32(deviceIOSVersion.Split('.')[0]);
                }
                catch (Exception)
                {
                    deviceVersion = 0;
                }
            }
            return deviceVersion;
        }

        /// <summary>
        /// 获取相机胶卷专辑及照片
        /// </summary>
        /// <returns></returns>
        public override List<PhotoModel> QueryCameraRollData()
        {
            List<PhotoModel> filelist = null;

            if (ConnectionDB() == true)
            {
                int cameraRollPrimaryKey = 0;
                StringBuilder tempSqlBuilder = new StringBuilder();
                // With ascending order, ExecuteScalar returns the smallest matching Z_PK when
                // several albums match. When no row matches it returns null, which Convert.ToInt32
                // turns into 0, and the method then returns null.
                tempSqlBuilder.Append("SELECT Z_PK FROM ZGENERICALBUM WHERE ZKIND=1000 ORDER BY Z_PK ASC");
                using (SQLiteCommand primaryKeyCmd = new SQLiteCommand(tempSqlBuilder.ToString(), _photoConnection))
                {
                    try
                    {
                        Object idObj = primaryKeyCmd.ExecuteScalar();
                        cameraRollPrimaryKey = Convert.ToInt32(idObj);
                    }
                    catch
                    {
                        cameraRollPrimaryKey = 0;
                    }
                }

                if (cameraRollPrimaryKey > 0)
                {
                    filelist = new List<PhotoModel>();
                    tempSqlBuilder.Clear();

                    #region 根据专辑主键取出相片路径

                    int deviceVersion = GetDeviceVersion();
                    // A version string that is empty or not numeric gives 0, which stops the query
                    // here with a null result.
                    if (deviceVersion == 0)
                    {
                        return null;
                    }
                    // Example for iOS 7 and album key 3: the query ends with WHERE a.Z_PK IN
                    // (select Z_17ASSETS from Z_11ASSETS WHERE Z_11ALBUMS=3) and a.Z_PK=b.ZASSET.
                    // The inner table and column names must match that version's schema.
                    tempSqlBuilder.Append("select a.Z_pk,a.ZFILENAME,a.ZDIRECTORY,a.ZDATECREATED,b.ZORIGINALFILESIZE from ZGENERICASSET AS a,ZADDITIONALASSETATTRIBUTES AS b ");
                    tempSqlBuilder.Append("WHERE a.Z_PK IN (");
                    // Any other version, such as 9 and later, takes the version 8 tables, the
                    // latest known.
                    switch (deviceVersion)
                    {
                        case 5:
                            tempSqlBuilder.Append("select Z_11ASSETS from Z_6ASSETS WHERE Z_6ALBUMS=");
                            break;
                        case 6:
                            tempSqlBuilder.Append("select Z_14ASSETS from Z_8ASSETS WHERE Z_8ALBUMS=");
                            break;
                        case 7:
                            tempSqlBuilder.Append("select Z_17ASSETS from Z_11ASSETS WHERE Z_11ALBUMS=");
                            break;
                        case 8:
                        default:
                            tempSqlBuilder.Append("select Z_23ASSETS from Z_16ASSETS WHERE Z_16ALBUMS=");
                            break;
                    }
                    tempSqlBuilder.Append(cameraRollPrimaryKey);
                    tempSqlBuilder.Append(") and a.Z_PK=b.ZASSET");
                    // From version 8 on, rows are also filtered on ZTRASHEDSTATE and
                    // ZAVALANCHEPICKTYPE; earlier schemas get no such filter.
                    if (deviceVersion >= 8)
                    {
                        tempSqlBuilder.Append(" and ZTRASHEDSTATE!=1 and ZAVALANCHEPICKTYPE!=20 and ZAVALANCHEPICKTYPE!=2");
                    }

                    try
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(tempSqlBuilder.ToString(), _photoConnection))
                        using (SQLiteDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                PhotoModel photo = new PhotoModel();
                                // The key and the date are read by column position, so the SELECT
                                // list above must keep its column order.
                                photo.PhotoKey = dr["Z_pk"] != null ? dr.GetInt32(0) : 0;
                                photo.PhotoName = dr["ZFILENAME"] != null ? dr["ZFILENAME"].ToString() : "";
                                photo.PhotoDirectory = dr["ZDIRECTORY"] != null ? dr["ZDIRECTORY"].ToString() : "";
                                decimal tempDecimal = dr.GetDecimal(3);
                                // The decimal creation date is truncated toward zero; for example,
                                // 450000000.75 becomes 450000000.
                                photo.PhotoTime = (long)tempDecimal;
                                photo.PhotoSize = dr["ZORIGINALFILESIZE"] != null?(long)dr["ZORIGINALFILESIZE"]:0;
                                filelist.Add(photo);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any read or cast error discards the whole list gathered so far instead
                        // of returning part of the photos.
                        filelist = null;
                        #region 日志记录
                        ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                        #endregion
                    }
                    #endregion
                }
                CloseDB();
            }
            return filelist;
        }
    }
}
