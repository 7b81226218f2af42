/*
 * Copies the device's Photos.sqlite, with its -shm and -wal companions, to a local temp folder. It
 * then reads photo rows into PhotoList and deletes checked photos through a sync.
 * ReadPhotoLibraryItems copies the files on first use, opens the copy with SQLite, looks up the
 * Camera Roll and Photo Stream album keys, and runs an iOS 5/6 or iOS 7+ query for assets outside
 * those albums. DeletePhotoItems turns checked rows' keys into a sync plist from the same local
 * file, starts PhotoSync, and relays its finish and error callbacks through this class's events.
 * ReadPhotoLibraryItems must therefore run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Data.SQLite;
using ImobiePodLib.Transfer.MediaTrans;
using ToolsHelper.SysLog;
using System.Data.Common;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.Utilities.PhotosLibrary
{
    public class PhotoLibraryManage
    {
        public delegate void SyncFinishedHandler();
        public delegate void FailedMsgHandler();
        /// <summary>
        /// Relayed from PhotoSync after a delete sync finishes; the pending delete list is already
        /// cleared when it fires.
        /// </summary>
        public event SyncFinishedHandler SyncFinishedEvent;
        /// <summary>
        /// Relayed from PhotoSync when a delete sync reports an error.
        /// </summary>
        public event FailedMsgHandler FailedMsgEvent;

        /// <summary>
        /// Device-side paths of the database and its shared-memory and write-ahead-log files.
        /// Copying all three lets the local SQLite open include changes still held in the WAL.
        /// </summary>
        private readonly string _dbDevicePath = "/PhotoData/Photos.sqlite";
        private readonly string _dbSHMDevicePath = "/PhotoData/Photos.sqlite-shm";
        private readonly string _dbWALDevicePath = "/PhotoData/Photos.sqlite-wal";

        private ImobiePodLib.IPod _ipod;
        /// <summary>
        /// Primary keys of photos queued for deletion; rebuilt by each DeletePhotoItems call and
        /// cleared when the sync finishes.
        /// </summary>
        private List<int> _syncDelList = new List<int>();
        private List<PhotoModel> _photoList = new List<PhotoModel>();
        public List<PhotoModel> PhotoList
        {
            get { return _photoList; }
            set { _photoList = value; }
        }

        /// <summary>
        /// Local copy paths. While _dbPath is non-empty, OpenPhotoDBConnection reuses the local
        /// file instead of copying from the device again; failures clear it so the next call
        /// retries.
        /// </summary>
        private string _dbPath = "";
        private string _dbSHMPath = "";
        private string _dbWALPath = "";
        private SQLiteConnection _photoConnection;
        /// <summary>
        /// Album keys set by the two album queries; 0 means the album was not found, and its filter
        /// is then left out of the asset query.
        /// </summary>
        private int PsKey = -1, CrKey;
        private PhotoSync _photoSync;

        public PhotoLibraryManage(ImobiePodLib.IPod ipod)
        {
            this._ipod = ipod;
        }

        /// <summary>
        /// Copies from the device only when no local path is recorded, then opens the file. It
        /// returns false if no usable file exists or opening throws; in the throw case the
        /// connection is disposed and set to null.
        /// </summary>
        private bool OpenPhotoDBConnection()
        {
            bool bResult = false;
            try
            {
                if (String.IsNullOrEmpty(_dbPath))
                {
                    PhotoDBFromDevice();
                }

                if (!String.IsNullOrEmpty(_dbPath) && File.Exists(_dbPath))
                {
                    _photoConnection = new SQLiteConnection("Data Source=" + _dbPath + ";Version=3;");
                    _photoConnection.Open();
                    bResult = true;
                }
                else
                {
                    LogMessager.WriteInfo("PhotoDB Local File Not Exist!");
                    bResult = false;
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(String.Format("StackTrace:{0}---Message:{1}",
                    ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                if (_photoConnection != null)
                {
                    _photoConnection.Dispose();
                }
                _photoConnection = null;
            }
            return bResult;
        }

        /// <summary>
        /// Closes and disposes without clearing the field; the next OpenPhotoDBConnection assigns a
        /// new connection.
        /// </summary>
        private void DisconnectionDB()
        {
            if (_photoConnection != null)
            {
                _photoConnection.Close();
                _photoConnection.Dispose();
            }
        }

        /// <summary>
        /// 读取photos.sqlite文件数据到PhotoList
        /// </summary>
        public void ReadPhotoLibraryItems()
        {
            // A null device or empty version string ends the read with PhotoList left as it was.
            if (_ipod == null)
            {
                LogMessager.WriteInfo("Device IPod Object Is Null!");
                return;
            }
            string devVersion = _ipod.DeviceInfo.Version;
            if (String.IsNullOrEmpty(devVersion))
            {
                LogMessager.WriteInfo("Device Version Exception!");
                return;
            }
            //对象中存在数据，删除对象中数据
            if (PhotoList.Count > 0)
            {
                // Cleared before opening, so if the database cannot be opened the list ends up
                // empty rather than stale.
                PhotoList.Clear();
            }
            if (OpenPhotoDBConnection())
            {
                //CameraRoll相簿主键
                QueryCameraRollAlbumKey();
                //PhotoStream相簿主键
                QueryPhotoStreamAlbumKey();

                // The album keys must be looked up before this point, because both query builders
                // read CrKey and PsKey.
                string Emptysql = "";
                // Compared as System.Version: "7.1.2" or "10.3" take the iOS 7 query, "5.1.1" and
                // "6.0" the older one, and anything else is logged and skipped. A single-component
                // string such as "7" makes the constructor throw.
                Version devVersionObj = new Version(devVersion);
                Version compareToV = new Version("7.0");
                if (devVersionObj >= compareToV)
                {
                    Emptysql = CreateIos7QuerySql();
                }
                else if (devVersion.StartsWith("5.") || devVersion.StartsWith("6."))
                {
                    Emptysql = CreateNon_ios7QuerySql();
                }
                else
                {
                    LogMessager.WriteInfo("This version is not supported.");
                    Emptysql = "";
                }

                if (!String.IsNullOrEmpty(Emptysql))
                {
                    using (SQLiteCommand photosCommand = new SQLiteCommand(Emptysql, _photoConnection))
                    {
                        using (SQLiteDataReader photosReader = photosCommand.ExecuteReader())
                        {
                            while (photosReader.Read())
                            {
                                PhotoModel PM = new PhotoModel();
                                // Z_PK is kept as Z_key; DeletePhotoItems later sends these keys
                                // to the sync plist.
                                PM.Z_key = photosReader["Z_PK"] != DBNull.Value ? Convert.ToInt32(photosReader["Z_PK"]) : 0;
                                VoluationDate(PM, photosReader);
                                PhotoList.Add(PM);
                            }
                        }
                    }
                }

                // The connection is only needed for reading; DeletePhotoItems works from the local
                // file path instead.
                DisconnectionDB();
            }
        }

        /// <summary>
        /// Fills one PhotoModel from the current row. The two date values are read by position, as
        /// ordinals 2 and 3 of the SELECT list. If the first read throws, both stay 0 and give
        /// empty strings; if only the second throws, the first is kept and CaptureTime stays unset.
        /// </summary>
        private void VoluationDate(PhotoModel photo, SQLiteDataReader reader)
        {
            photo.SaveDassetType = reader["ZSAVEDASSETTYPE"] != DBNull.Value ? Convert.ToInt32(reader["ZSAVEDASSETTYPE"]) : 0;
            decimal captionTotime = 0, recordModDatetotime = 0;
            try
            {
                captionTotime = reader.GetDecimal(2);
                recordModDatetotime = reader.GetDecimal(3);
                photo.CaptureTime = Convert.ToDouble(recordModDatetotime);
             }
            catch (Exception ex)
            { LogMessager.Write(String.Format("StackTrace:{0}---Message:{1}",
                    ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error); }

            photo.CaptureTimeString = ConvertPhotoDate(captionTotime);
            photo.RecordModDateString = ConvertPhotoDate(recordModDatetotime);

            // Missing orientation is passed on as 0.
            int orientation = reader["ZORIGINALORIENTATION"] != DBNull.Value ? Convert.ToInt32(reader["ZORIGINALORIENTATION"]) : 0;
            photo.SetOrientation(orientation);

            photo.Directory = reader["ZDIRECTORY"] != DBNull.Value ? reader["ZDIRECTORY"].ToString() : "";
            photo.Filename = reader["ZFILENAME"] != DBNull.Value ? reader["ZFILENAME"].ToString() : "";
            // Unboxed directly as Int64, so the column must come back as a 64-bit integer; the
            // other numeric fields go through Convert.
            photo.FileSize = reader["ZORIGINALFILESIZE"] != DBNull.Value ? (Int64)reader["ZORIGINALFILESIZE"] : 0;
            photo.Height = reader["ZORIGINALHEIGHT"] != DBNull.Value ? Convert.ToInt32(reader["ZORIGINALHEIGHT"]) : 0;
            photo.Width = reader["ZORIGINALWIDTH"] != DBNull.Value ? Convert.ToInt32(reader["ZORIGINALWIDTH"]) : 0;
            try
            {
                // ZUUID is read as a 16-byte blob. A non-byte value or a blob of another length
                // makes the Guid constructor throw, which is logged and leaves PhotoUUID unset.
                object objZUUID = reader["ZUUID"] != DBNull.Value ? reader["ZUUID"] : null;

                if (objZUUID != null)
                {
                    byte[] bZUUID = objZUUID as byte[];
                    Guid investment = new Guid(bZUUID);
                    photo.PhotoUUID = investment.ToString();
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(String.Format("StackTrace:{0}---Message:{1}",
                    ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

        }

        /// <summary>
        /// Resolves the entity number named PhotoStreamAlbum in Z_PRIMARYKEY, then takes the
        /// matching ZGENERICALBUM row's key; no row gives 0.
        /// </summary>
        private void QueryPhotoStreamAlbumKey()
        {
            StringBuilder query_PhotoStreamAlbumKey = new StringBuilder();
            query_PhotoStreamAlbumKey.Append("SELECT Z_PK FROM ZGENERICALBUM WHERE Z_ENT=");
            query_PhotoStreamAlbumKey.Append("(SELECT Z_ENT FROM Z_PRIMARYKEY WHERE Z_NAME ='PhotoStreamAlbum')");
            using (SQLiteCommand photoStreamAlbumKeyCommand = new SQLiteCommand(query_PhotoStreamAlbumKey.ToString(), _photoConnection))
            {
                object objPsKey = photoStreamAlbumKeyCommand.ExecuteScalar();
                PsKey = objPsKey != null ? Convert.ToInt32(objPsKey) : 0;
            }
        }

        /// <summary>
        /// The Camera Roll key is taken from the ZGENERICALBUM row with ZKIND=1000; with several
        /// rows the first returned is used, and no row gives 0.
        /// </summary>
        private void QueryCameraRollAlbumKey()
        {
            StringBuilder query_CameraRollAlbumKey = new StringBuilder();
            query_CameraRollAlbumKey.Append("SELECT Z_PK FROM ZGENERICALBUM WHERE ZKIND=1000");
            using (SQLiteCommand cameraRollCommand = new SQLiteCommand(query_CameraRollAlbumKey.ToString(), _photoConnection))
            {
                object objCrKey = cameraRollCommand.ExecuteScalar();
                CrKey = objCrKey != null ? Convert.ToInt32(objCrKey) : 0;
            }
        }

        /// <summary>
        /// iOS5,iOS6
        /// </summary>
        private string CreateNon_ios7QuerySql()
        {
            // Builds the iOS 5/6 query: assets joined to their attributes, minus assets linked to
            // the selected albums, keeping ZTHUMBNAILINDEX>=0. The join table and column names
            // differ by major version: 6.x uses Z_8ASSETS/Z_14ASSETS and 5.x uses
            // Z_6ASSETS/Z_11ASSETS.
            StringBuilder qStrBui = new StringBuilder();
            qStrBui.Append("SELECT a.ZSAVEDASSETTYPE,a.ZDATECREATED,a.ZMODIFICATIONDATE,");
            qStrBui.Append("b.ZORIGINALORIENTATION,a.ZDIRECTORY,a.ZFILENAME,");
            qStrBui.Append("b.ZORIGINALFILESIZE,b.ZORIGINALHEIGHT,b.ZORIGINALWIDTH,a.Z_PK,a.ZUUID ");
            qStrBui.Append("FROM ZGENERICASSET a LEFT OUTER JOIN ZADDITIONALASSETATTRIBUTES b ");

            string topTuple = "";
            if (_ipod.DeviceInfo.Version.StartsWith("6."))
            {
                qStrBui.Append("WHERE a.ZADDITIONALATTRIBUTES==b.Z_PK AND a.Z_PK NOT IN (SELECT Z_14ASSETS FROM Z_8ASSETS");
                topTuple = "Z_8ALBUMS=";
            }
            else if (_ipod.DeviceInfo.Version.StartsWith("5."))
            {
                qStrBui.Append("WHERE a.ZADDITIONALATTRIBUTES==b.Z_PK AND a.Z_PK NOT IN (SELECT Z_11ASSETS FROM Z_6ASSETS");
                topTuple = "Z_6ALBUMS=";
            }

            // Only keys above 0 are filtered. With CrKey 3 and PsKey 7 on 6.x the tail reads "FROM
            // Z_8ASSETS WHERE Z_8ALBUMS=3 OR Z_8ALBUMS=7) AND ZTHUMBNAILINDEX>=0". With both 0 the
            // subquery has no WHERE and excludes every asset linked to any album.
            if (CrKey > 0 || PsKey > 0)
            {
                qStrBui.Append(" WHERE ");
                if (CrKey > 0)
                {
                    qStrBui.Append(topTuple);
                    qStrBui.Append(CrKey);
                    if (PsKey > 0)
                    {
                        qStrBui.Append(" OR ");
                    }
                }
                if (PsKey > 0)
                {
                    qStrBui.Append(topTuple);
                    qStrBui.Append(PsKey);
                }
            }
            // Closes the NOT IN subquery opened in the version-specific clause.
            qStrBui.Append(") AND ZTHUMBNAILINDEX>=0");
            return qStrBui.ToString();
        }

        /// <summary>
        /// ios7
        /// </summary>
        private string CreateIos7QuerySql()
        {
            // Same shape as the iOS 5/6 query with the join table fixed as Z_11ASSETS/Z_17ASSETS.
            // CrKey 2 and PsKey 0 give "FROM Z_11ASSETS WHERE Z_11ALBUMS=2) AND
            // ZTHUMBNAILINDEX>=0".
            StringBuilder qStrBui = new StringBuilder();
            qStrBui.Append("SELECT a.ZSAVEDASSETTYPE,a.ZDATECREATED,a.ZMODIFICATIONDATE,");
            qStrBui.Append("b.ZORIGINALORIENTATION,a.ZDIRECTORY,a.ZFILENAME,");
            qStrBui.Append("b.ZORIGINALFILESIZE,b.ZORIGINALHEIGHT,b.ZORIGINALWIDTH,a.Z_PK,a.ZUUID ");
            qStrBui.Append("FROM ZGENERICASSET a LEFT OUTER JOIN ZADDITIONALASSETATTRIBUTES b ");
            qStrBui.Append("WHERE a.ZADDITIONALATTRIBUTES==b.Z_PK AND a.Z_PK NOT IN (SELECT Z_17ASSETS FROM Z_11ASSETS");
            if (CrKey > 0 || PsKey > 0)
            {
                qStrBui.Append(" WHERE ");
                if (CrKey > 0)
                {
                    qStrBui.Append("Z_11ALBUMS=");
                    qStrBui.Append(CrKey);
                    if (PsKey > 0)
                    {
                        qStrBui.Append(" OR ");
                    }
                }
                if (PsKey > 0)
                {
                    qStrBui.Append("Z_11ALBUMS=");
                    qStrBui.Append(PsKey);
                }
            }
            qStrBui.Append(") AND ZTHUMBNAILINDEX>=0");
            return qStrBui.ToString();
        }

        //删除照片库文件
        public void DeletePhotoItems()
        {
            // Only checked rows are deleted. Their keys and the local _dbPath passed to
            // SyncPlistManage both come from the last ReadPhotoLibraryItems.
            List<PhotoModel> deletedItems = PhotoList.FindAll(p => p.IsChecked == true);
            if (deletedItems != null && deletedItems.Count > 0)
            {
                _syncDelList.Clear();
                foreach (PhotoModel model in deletedItems)
                {
                    _syncDelList.Add(model.Z_key);
                }

                SyncPlistManage plistManage = new SyncPlistManage(_ipod, _dbPath, _syncDelList);
                string syncPlistPath = plistManage.StartCreateSyncPlist();

                // Each call creates a new PhotoSync and attaches both handlers; each handler
                // detaches itself when it fires.
                _photoSync = new PhotoSync(_ipod, syncPlistPath, "");
                _photoSync.IsDelPhoto = false;
                _photoSync.SyncFinishedEvent += new PhotoSync.SyncFinishedHandler(photoSync_SyncFinishedEvent);
                _photoSync.SyncErrorMsgEvent+=new PhotoSync.SyncErrorMsgHandler(photoSync_SyncErrorMsgEvent);
                _photoSync.StartSyncPhotoData();
            }
            else
            {
                LogMessager.WriteInfo("Checked Photo List Is Null.");
            }
        }

        void photoSync_SyncFinishedEvent()
        {
            // Removing with a newly built delegate works because delegates compare by target and
            // method, so this drops the handler added in DeletePhotoItems.
            _photoSync.SyncFinishedEvent -= new PhotoSync.SyncFinishedHandler(photoSync_SyncFinishedEvent);
            if (_syncDelList.Count > 0)
            {
                _syncDelList.Clear();
            }
            if (SyncFinishedEvent != null)
            {
                SyncFinishedEvent();
            }
        }
        void photoSync_SyncErrorMsgEvent()
        {
            _photoSync.SyncErrorMsgEvent -= new PhotoSync.SyncErrorMsgHandler(photoSync_SyncErrorMsgEvent);
            if (FailedMsgEvent != null)
            {
                FailedMsgEvent();
            }
        }

        /// <summary>
        /// Prefers the program's temp folder and falls back to the device session's temp path,
        /// creating the folder if it is missing. It returns "" when neither path is set.
        /// </summary>
        private string GetTempSavePath()
        {
            string tmpPath = PhoneCleanUI.Utilities.ToolsHelpeView.GetTempFolderPath();
            if (String.IsNullOrEmpty(tmpPath))
            {
                tmpPath = _ipod.Session.TempFilesPath;
            }
            if (String.IsNullOrEmpty(tmpPath))
            {
                LogMessager.WriteInfo("Temp Path Get Failed!");
                return "";
            }
            if (!Directory.Exists(tmpPath))
            {
                Directory.CreateDirectory(tmpPath);
            }
            return tmpPath;
        }

        /// <summary>
        /// Copies only when a temp folder exists and the device has the database. Local copies of
        /// all three files are deleted first, so a -shm or -wal absent on the device cannot leave
        /// an older one beside the new main file. Failing to delete the -shm or -wal copy, or any
        /// copy exception, clears _dbPath.
        /// </summary>
        private void PhotoDBFromDevice()
        {
            string tmpSavePath = GetTempSavePath();
            if (!String.IsNullOrEmpty(tmpSavePath) && _ipod.FileSystem.FileExists(_dbDevicePath))
            {
                _dbPath = Path.Combine(tmpSavePath, "Photos.sqlite");
                bool bResult = VerifyFileIsExist(_dbPath);
                if (!bResult)
                {
                    LogMessager.WriteInfo("Local Photos.sqlite Cannot Access!");
                    return;
                }
                _dbSHMPath = Path.Combine(tmpSavePath, "Photos.sqlite-shm");
                bResult = VerifyFileIsExist(_dbSHMPath);
                if (!bResult)
                {
                    _dbPath = "";
                    LogMessager.WriteInfo("Local Photos.sqlite-shm Cannot Access!");
                    return;
                }
                _dbWALPath = Path.Combine(tmpSavePath, "Photos.sqlite-wal");
                bResult = VerifyFileIsExist(_dbWALPath);
                if (!bResult)
                {
                    _dbPath = "";
                    LogMessager.WriteInfo("Local Photos.sqlite-wal Cannot Access!");
                    return;
                }
                try
                {
                    _ipod.FileSystem.CopyFileFromDevice(_dbDevicePath, _dbPath);
                    if (_ipod.FileSystem.FileExists(_dbSHMDevicePath))
                    {
                        _ipod.FileSystem.CopyFileFromDevice(_dbSHMDevicePath, _dbSHMPath);
                    }
                    if (_ipod.FileSystem.FileExists(_dbWALDevicePath))
                    {
                        _ipod.FileSystem.CopyFileFromDevice(_dbWALDevicePath, _dbWALPath);
                    }
                }
                catch (Exception ex)
                {
                    _dbPath = "";
                    LogMessager.Write(String.Format("StackTrace:{0}---Message:{1}",
                    ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
            }
        }
        /// <summary>
        /// Deletes the file at Path if present. It returns true when the path ends up free (absent
        /// or deleted) and false when deletion threw.
        /// </summary>
        private bool VerifyFileIsExist(string Path)
        {
            bool bResult = false;
            try
            {
                if (File.Exists(Path))
                {
                    File.Delete(Path);
                }
                bResult = true;
            }
            catch (Exception ex)
            {
                bResult = false;
                LogMessager.WriteInfo("Delete File Failed! Exception:" + ex.Message);
            }
            return bResult;
        }
        /// <summary>
        /// Adds the value as seconds to 2001-01-01 08:00:00, so 86400 gives "2001-01-02 08:00:00".
        /// Zero, or a value that overflows DateTime, gives "".
        /// </summary>
        private string ConvertPhotoDate(decimal date)
        {
            string dateStr = "";
            if (date != 0)
            {
                try
                {
                    DateTime refDate = new DateTime(2001, 1, 1, 8, 0, 0);
                    dateStr = refDate.AddSeconds((double)date).ToString("yyyy-MM-dd HH:mm:ss");
                }
                catch (Exception ex)
                {
                    dateStr = "";
                    LogMessager.Write(String.Format("StackTrace:{0}---Message:{1}",
                        ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
            }
            return dateStr;
        }

        /// <summary>
        /// Returns null for null or empty input. Each byte becomes two lowercase hex digits, so
        /// {0x0A, 0x00, 0x1F} gives "0a001f".
        /// </summary>
        public String bytesToHexString(byte[] src)
        {
            StringBuilder stringBuilder = new StringBuilder("");
            if (src == null || src.Length <= 0)
            {
                return null;
            }
            for (int i = 0; i < src.Length; i++)
            {
                // "x2" pads every byte to two digits, so 0x00 becomes "00" and is appended like
                // any other byte.
                string v = src[i].ToString("x2");
                if (v!="0")
                {
                    stringBuilder.Append(v);
                }
            }
            return stringBuilder.ToString();
        }
    }
}
