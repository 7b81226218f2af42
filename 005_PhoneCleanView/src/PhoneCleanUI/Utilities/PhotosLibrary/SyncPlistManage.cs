/*
 * Builds a binary plist describing the device's photo library and albums, using a local copy of
 * the device's photo SQLite database, and returns the path of the written file.
 * StartCreateSyncPlist drives the work: it picks a temp folder, resolves the library UUID, then
 * calls GetPhotoPlistDate. GetPhotoPlistDate opens the database, reads albums and their asset
 * keys, turns photos into asset dictionaries, then adds album dictionaries, and closes the
 * connection. Every query method reads the shared _photoConnection, so it must be opened first.
 * _uuidList lives for the whole object and keeps any asset UUID from being emitted twice.
 */
using ImobiePodLib;
using ToolsHelper;
using ToolsHelper.Plist;
using ToolsHelper.SysLog;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;

namespace PhoneCleanUI.Utilities.PhotosLibrary
{
    /// <summary>
    /// Create one instance per plist build, because _uuidList is never cleared and a second
    /// StartCreateSyncPlist call would skip every UUID already emitted.
    /// </summary>
    public class SyncPlistManage
    {
        /// <summary>
        /// Supplies the device file system, temp folder and iOS version string; GetPhotoLibraryUUID
        /// returns an empty UUID when this is null.
        /// </summary>
        private IPod _ipod = null;

        /// <summary>
        /// Set by OpenPhotoDBConnection and read by every query method; DisconnectionDB disposes it
        /// without clearing the field, so each query batch has to reopen it first.
        /// </summary>
        private SQLiteConnection _photoConnection = null;

        /// <summary>
        /// Asset Z_PK keys to leave out of both the album photo lists and the library-only photo
        /// list; null or empty means nothing is excluded.
        /// </summary>
        private List<int> _removePhotos = null;

        /// <summary>
        /// Asset UUID strings already written as asset entries; CreatePhotoPlistDict checks it to
        /// write each UUID at most once.
        /// </summary>
        private List<string> _uuidList = null;
        //Photos Local DataBase Path
        private string _dbPath = "";
        /// <summary>
        /// The caller's list object is stored as is, so any changes the caller makes to it before
        /// StartCreateSyncPlist runs are honoured.
        /// </summary>
        public SyncPlistManage(IPod ipod, string dbPath, List<int> removeList)
        {
            this._ipod = ipod;
            this._dbPath = dbPath;
            this._uuidList = new List<string>();
            this._removePhotos = removeList;
        }

        /// <summary>
        /// Returns the full path of the written PhotoLibrary.plist, or an empty string when there
        /// is no temp folder, no library UUID or no plist data.
        /// </summary>
        public string StartCreateSyncPlist()
        {
            string PhotoPlistPath = "";

            // Without a usable folder the method returns the empty path before it touches the
            // device or the database.
            string TempPath = GetTempPlistPath();
            if (string.IsNullOrEmpty(TempPath))
            {
                return PhotoPlistPath;
            }

            // The file name is fixed, so each run overwrites the output of the previous one in the
            // same folder.
            PhotoPlistPath = Path.Combine(TempPath, "PhotoLibrary.plist");

            // Deleted up front so that a failed run cannot leave an older plist at the returned
            // path.
            if (File.Exists(PhotoPlistPath))
                File.Delete(PhotoPlistPath);

            //Get Device Photo Library UUID
            string LibraryUUID = GetPhotoLibraryUUID();
            // With a non-null _ipod, GetPhotoLibraryUUID falls back to a fresh random GUID, so
            // this branch fails only when no device is set.
            if (!string.IsNullOrEmpty(LibraryUUID))
            {
                Dictionary<string, object> jsonDic = new Dictionary<string, object>();
                jsonDic.Add("libraryKind", "Folder");
                jsonDic.Add("libraryUUID", LibraryUUID);
                //Create PhotoLibrary.plist File
                List<object> PlistData = GetPhotoPlistDate();

                // An empty update list makes the whole call fail, and no file is written.
                if (PlistData == null || PlistData.Count == 0)
                {
                    PhotoPlistPath = "";
                }
                else
                {
                    jsonDic.Add("updates", PlistData);
                    // The root dictionary holds three keys: libraryKind, libraryUUID and updates,
                    // the flat list of asset and album entries.
                    PListReadWrite.writeBinary(jsonDic, PhotoPlistPath);
                }
            }
            else
            {
                PhotoPlistPath = "";
            }

            return PhotoPlistPath;

        }

        /// <summary>
        /// Returns the "updates" array in this order: asset entries for photos in albums, then
        /// asset entries for photos in no listed album, then one entry per album. It returns an
        /// empty list if the database cannot be opened or has no matching albums.
        /// </summary>
        private List<object> GetPhotoPlistDate()
        {
            List<object> PlistData = new List<object>();
            
            // Opens _photoConnection; every query below depends on it, and the connection is
            // released at the end of this block.
            if (OpenPhotoDBConnection())
            {
                List<PhotoAlbumInfo> AlbumList = QueryAlbumList();
                if (AlbumList != null)
                {
                    if (AlbumList.Count > 0)
                    {
                        Dictionary<string, List<PhotoInfo>> PhotoAblumInfoDic = new Dictionary<string, List<PhotoInfo>>();
                        //Filter My Photo Stream
                        List<PhotoAlbumInfo> albumList = AlbumList.FindAll(p => p.AlbumKIND != 1552);
                        // Only albums other than kind 1552 get per-album photo lists. The kind
                        // 1552 album is built later, in CreateAlbumDictionary, from every other
                        // album's photos.
                        if (albumList != null && albumList.Count > 0)
                        {
                            List<int> PhotoKeys = null;
                            List<PhotoInfo> PhotoList = null;
                            List<object> dict;
                            foreach (PhotoAlbumInfo Pinfo in albumList)
                            {

                                // Returns null for a missing version string and an empty list for
                                // versions the table-name switch does not cover; either case skips
                                // the album.
                                PhotoKeys = QueryDevicePhotoKeyList(Pinfo.Zkey.ToString());
                                //Get PhotoInfoList
                                if (PhotoKeys != null && PhotoKeys.Count>0)
                                {
                                    PhotoList = null;

                                    //Filter the Photos that will be removed
                                    if (_removePhotos!=null &&  _removePhotos.Count > 0)
                                    {
                                        // List.Remove drops only the first match, so a key that
                                        // appears twice in an album's link rows would keep one
                                        // copy.
                                        foreach (int Key in _removePhotos)
                                        {
                                            PhotoKeys.Remove(Key);
                                        }
                                    }


                                    // A key list that the removals have emptied gives back an
                                    // empty PhotoInfo list without running a query.
                                    PhotoList = QueryPhotoInfoList(PhotoKeys);
                                    if (PhotoList != null && PhotoList.Count > 0)
                                    {
                                        // The dictionary is keyed by the album Z_PK as text,
                                        // matching the lookups in CreateAlbumDictionary; an album
                                        // whose key query found no rows never gets an entry.
                                        PhotoAblumInfoDic.Add(Pinfo.Zkey.ToString(), PhotoList);
                                        //Create Device plist dictionary
                                        dict = CreatePhotoPlistDict(PhotoList);
                                        if (dict != null)
                                        {
                                            if (dict.Count > 0)
                                            {
                                                PlistData.AddRange(dict);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Albums whose keys matched no readable asset rows still
                                        // get an empty entry, so the lookup by album key succeeds
                                        // and simply adds no photos.
                                        PhotoList = new List<PhotoInfo>();
                                        PhotoAblumInfoDic.Add(Pinfo.Zkey.ToString(), PhotoList);
                                    }

                                }

                            }

                            

                        }

                        LogMessager.WriteInfo("Query PhotoDataBase Photo Library");
                        
                        //Photo Library Photo UUID List[Exclude Photos in albums]
                        List<PhotoInfo> photoInfos =QueryPhotoLibraryInfo(albumList);
                        // Removes each excluded key from the library-only photos by matching
                        // PhotoInfo.PhotoKeys, which QueryPhotoLibraryInfo fills from Z_PK.
                        if(_removePhotos != null && _removePhotos.Count>0)
                        {
                            if (photoInfos != null)
                            {
                                PhotoInfo photoInfo;
                                foreach (int keys in _removePhotos)
                                {
                                    photoInfo = photoInfos.Find(p => p.PhotoKeys == keys);
                                    if (photoInfo != null)
                                    {
                                        photoInfos.Remove(photoInfo);
                                    }
                                }
                            }
                        }

                        // Each pass hands over the whole photoInfos list, but _uuidList makes
                        // every pass after the first return no new entries.
                        if (photoInfos!=null && photoInfos.Count>0)
                        {
                            List<object> PslibraryList;
                            foreach (PhotoInfo ps in photoInfos)
                            {
                                PslibraryList = CreatePhotoPlistDict(photoInfos);
                                if (PslibraryList != null && PslibraryList.Count > 0)
                                {
                                    PlistData.AddRange(PslibraryList);
                                }
                            }
                            
                        }


                        //Create Album Sub List
                        List<object> dictionaries = CreateAlbumDictionary(AlbumList, PhotoAblumInfoDic, photoInfos);
                        // The full AlbumList is passed, kind 1552 album included, together with
                        // the per-album photos and the library-only photos; the album entries are
                        // built from these.
                        if (dictionaries != null)
                        {
                            if (dictionaries.Count > 0)
                            {
                                PlistData.AddRange(dictionaries);
                            }
                        }
                    }
                }
                
                // Closes the connection opened above on every path that got a successful open,
                // even when there were no albums.
                DisconnectionDB();
            }

            return PlistData;

        }
        /// <summary>
        /// Query album list from photo database
        /// </summary>
        /// <returns></returns>
        private List<PhotoAlbumInfo> QueryAlbumList()
        {
            // Reads only albums of kind 1550 and 1552, ordered by Z_PK. On a query error the rows
            // read so far are returned and the error is logged.
            List<PhotoAlbumInfo> AlbumList = new List<PhotoAlbumInfo>();
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("SELECT Z_PK,ZTITLE,ZUUID,ZKIND FROM ZGENERICALBUM ");
            stringBuilder.Append("WHERE ZKIND =1550 OR ZKIND = 1552 order by Z_PK asc");
            string cmdText = stringBuilder.ToString();

            try
            {
                using (SQLiteCommand command = new SQLiteCommand(cmdText, _photoConnection))
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            PhotoAlbumInfo photoInfo = new PhotoAlbumInfo();
                            // NULL Z_PK or ZKIND values become 0, and a NULL title becomes an
                            // empty string.
                            photoInfo.Zkey = reader["Z_PK"] != DBNull.Value ? Convert.ToInt32(reader["Z_PK"]) : 0;
                            photoInfo.AlbumName = reader["ZTITLE"] != DBNull.Value ? reader["ZTITLE"].ToString() : "";

                            object uuidObj = reader["ZUUID"] != DBNull.Value ? reader["ZUUID"] : null;
                            if (uuidObj != null)
                            {
                                // ZUUID is stored as a blob; new Guid(byte[]) needs exactly 16
                                // bytes and throws otherwise, which ends the read through the
                                // outer catch.
                                byte[] bytes = uuidObj as byte[];
                                Guid guid = new Guid(bytes);
                                photoInfo.PhotoUUID = guid.ToString();
                            }

                            photoInfo.AlbumKIND = reader["ZKIND"] != DBNull.Value ? Convert.ToInt32(reader["ZKIND"]) : 0;
                            AlbumList.Add(photoInfo);
                        }


                    }

                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),
                                 LogMessager.LogMessageType.ERROR);
            }

            // The list is never null, though it can be empty or hold only the rows read before an
            // exception.
            return AlbumList;
        }
        /// <summary>
        /// Get temp Directory for create plist File
        /// </summary>
        /// <returns>Return Temp Directory Path</returns>
        private string GetTempPlistPath()
        {
            // The shared temp folder comes first, and the device session's temp folder is the
            // fallback.
            string TempPath = ToolsHelpeView.GetTempFolderPath();
            if (string.IsNullOrEmpty(TempPath))
            {
                TempPath = _ipod.Session.TempFilesPath;

            }

            if (string.IsNullOrEmpty(TempPath))
            {
                LogMessager.WriteInfo("Temp Path Get Failed!");
                return "";
            }

            // The folder is created when missing, so callers can write into the returned path at
            // once.
            if (!Directory.Exists(TempPath))
            {
                Directory.CreateDirectory(TempPath);
            }

            return TempPath;
        }
        /// <summary>
        ///  Get Device Photo Library UUID
        /// </summary>
        /// <returns></returns>
        private string GetPhotoLibraryUUID( )
        {
            string MacLibraryUUID = "";
            // A null device skips both lookups and the random fallback, so an empty string comes
            // back.
            if (_ipod  != null)
            {
                string LibraryUUIDPath = "/Photos/Sync/CurrentLibraryUUID.plist";

                // The device-side plist is the first source; the database's Z_METADATA table is
                // used only when that file is absent.
                if (_ipod.FileSystem.FileExists(LibraryUUIDPath))
                {
                    // Any earlier copy is deleted first so that a failed copy is not mistaken for
                    // fresh data by the File.Exists check below.
                    string LibraryUUIDLocationPath = Path.Combine(_ipod.Session.TempFilesPath, "CurrentLibraryUUID.plist");
                    if (File.Exists(LibraryUUIDLocationPath))
                    {
                        File.Delete(LibraryUUIDLocationPath);
                    }
                    _ipod.FileSystem.CopyFileFromDevice(LibraryUUIDPath, LibraryUUIDLocationPath);
                    if (File.Exists(LibraryUUIDLocationPath))
                    {
                        try
                        {
                            object obj = PListReadWrite.readPlist(LibraryUUIDLocationPath);
                            if (obj != null)
                            {
                                Dictionary<string, object> dict = obj as Dictionary<string, object>;
                                // Only a root dictionary with a "libraryUUID" key gives a value;
                                // any other plist shape leaves the UUID empty and lets the random
                                // fallback apply.
                                if (dict != null && dict.Count > 0 && dict.ContainsKey("libraryUUID"))
                                {
                                    MacLibraryUUID = dict["libraryUUID"] != null ? dict["libraryUUID"].ToString() : "";
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),
                                 LogMessager.LogMessageType.ERROR);

                        }
                    }
                }
                else
                {
                    // Opens and closes the database connection itself, so it must finish before
                    // GetPhotoPlistDate opens its own connection.
                    MacLibraryUUID = GetSQliteLibraryUUID();
                }
                // A new random GUID stands in whenever neither source gave a value, so every run
                // with a device has a non-empty library UUID.
                if (string.IsNullOrEmpty(MacLibraryUUID))
                {
                    MacLibraryUUID = Guid.NewGuid().ToString();
                }
            }

            return MacLibraryUUID;
        }
        /// <summary>
        ///  Query Photo DataBase  Library UUID for IOS6, IOS7 Version
        /// </summary>
        /// <returns>Return Photo Library UUID</returns>
        private string GetSQliteLibraryUUID()
        {
            string MacLibraryUUID = "";
            // Returns an empty string when the database file is missing or cannot be opened.
            if (OpenPhotoDBConnection())
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append("SELECT Z_UUID FROM Z_METADATA");
                string cmdText = stringBuilder.ToString();
                using (SQLiteCommand cmd = new SQLiteCommand(cmdText, _photoConnection))
                {

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            // Only the first Z_METADATA row is read; a NULL Z_UUID gives an empty
                            // string.
                            if (reader.Read())
                            {
                                MacLibraryUUID = reader["Z_UUID"] != DBNull.Value ? reader["Z_UUID"].ToString() : "";
                            }
                        }
                    }
                }

                // Releases the connection so that GetPhotoPlistDate can open a fresh one later.
                DisconnectionDB();
            }

            return MacLibraryUUID;
        }

        /// <summary>
        /// Query PhotoKeyList in Specify Album
        /// </summary>
        /// <param name="AlbumKey"></param>
        /// <returns></returns>
        private List<int> QueryDevicePhotoKeyList(string AlbumKey)
        {
            List<int> PhotoKeyList = new List<int>();

            try
            {
                // The version string picks the link-table names. A string that System.Version
                // cannot parse, such as "7" with no minor part, throws and is caught below.
                string DeviceVersion = _ipod.DeviceInfo.Version;
                if (string.IsNullOrEmpty(DeviceVersion))
                {
                    LogMessager.WriteInfo("Device Ios version Error.");
                    return null;
                }

                // Parsed before the prefix checks, so even a 5.x or 6.x string has to be a valid
                // Version.
                System.Version DeviceVersionInfo = new System.Version(DeviceVersion);

                System.Version DeviceVersion7 = new System.Version("7.0");

                // The prefix checks run before the numeric comparison. For example, "6.1.3" uses
                // the Z_8 tables, "5.1" uses the Z_6 tables, and "8.4" passes the 7.0 comparison
                // and uses the Z_11 tables.
                if (DeviceVersion.StartsWith("6."))
                {
                    PhotoKeyList = QueryPhotoKeyList("Z_8ASSETS", "Z_8ALBUMS",
                                                               AlbumKey, "Z_14ASSETS");
                }
                else if (DeviceVersion.StartsWith("5."))
                {
                    PhotoKeyList = QueryPhotoKeyList("Z_6ASSETS", "Z_6ALBUMS",
                                                               AlbumKey, "Z_11ASSETS");
                }
                else if (DeviceVersionInfo >= DeviceVersion7)
                {
                    // Versions that match no branch, such as "4.3", leave the empty list in place,
                    // so the album contributes no photos.
                    PhotoKeyList = QueryPhotoKeyList("Z_11ASSETS", "Z_11ALBUMS",
                                                               AlbumKey, "Z_17ASSETS");
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and the list built so far is returned, so the caller sees an
                // empty list rather than an exception.
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),
                                 LogMessager.LogMessageType.ERROR);
            }



            return PhotoKeyList;
        }
        /// <summary>
        /// Query PhotoKeyList
        /// </summary>
        /// <param name="QueryTableName"></param>
        /// <param name="WhereName"></param>
        /// <param name="AlbumKey"></param>
        /// <param name="PhotoKeyName"></param>
        /// <returns></returns>
        private List<int> QueryPhotoKeyList(string QueryTableName, string WhereName, string AlbumKey, string PhotoKeyName)
        {
            // The table and column names come from the fixed pairs in QueryDevicePhotoKeyList;
            // only the album key is passed as a SQL parameter.
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT * FROM ");
            sbQuery.Append(QueryTableName);
            sbQuery.Append(" WHERE ");
            sbQuery.Append(WhereName);
            sbQuery.Append(" = @AlbumKey");

            string QueryCmd = sbQuery.ToString();
            List<int> PhotoKeyList = new List<int>();
            using (SQLiteCommand cmd = new SQLiteCommand(QueryCmd, _photoConnection))
            {
                // The album key is bound as text; SQLite's column affinity decides whether it
                // matches the integer album column.
                cmd.Parameters.AddWithValue("@AlbumKey", AlbumKey);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // Reads the asset key from the named column by name, and a NULL value
                            // becomes key 0.
                            int photoKeys = reader[PhotoKeyName] != DBNull.Value ?
                                            Convert.ToInt32(reader[PhotoKeyName]) : 0;

                            //Add PhotoKeys to List
                            PhotoKeyList.Add(photoKeys);

                        }
                    }
                }
            }
            return PhotoKeyList;
        }

        /// <summary>
        /// Quert Photo UUID List
        /// </summary>
        /// <param name="PhotoKey"></param>
        /// <returns></returns>
        private List<PhotoInfo> QueryPhotoInfoList(List<int> PhotoKey)
        {
            List<PhotoInfo> PhotoInfoList = new List<PhotoInfo>();
            if (PhotoKey != null && PhotoKey.Count > 0)
            {

                StringBuilder sbPhotoKeyList = new StringBuilder();

                // Joins the keys into a comma list. For example, [12, 15, 20] gives "12,15,20,"
                // and, after the trailing comma is removed, "... WHERE Z_PK in (12,15,20)".
                foreach (int AssetsKey in PhotoKey)
                {
                    sbPhotoKeyList.Append(AssetsKey);
                    sbPhotoKeyList.Append(",");
                }
                string QueryPhotoKeyStr = sbPhotoKeyList.ToString();
                // The list is non-empty at this point, so a trailing comma is always present; it
                // is removed to keep the IN clause valid.
                if (QueryPhotoKeyStr.EndsWith(","))
                {
                    QueryPhotoKeyStr = QueryPhotoKeyStr.Remove(QueryPhotoKeyStr.Length - 1, 1);
                }


                StringBuilder queryAssetsUUID = new StringBuilder();
                // Returns one row per matching asset, in the database's order, not in the order of
                // the key list.
                queryAssetsUUID.Append("SELECT ZUUID,ZMODIFICATIONDATE FROM ZGENERICASSET WHERE Z_PK in (");
                queryAssetsUUID.Append(QueryPhotoKeyStr);
                queryAssetsUUID.Append(")");

                using (SQLiteCommand cmd = new SQLiteCommand(queryAssetsUUID.ToString(), _photoConnection))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A row with a malformed UUID blob or a NULL modification date throws
                            // inside this try and is skipped with a log entry, while the other
                            // rows still load.
                            try
                            {
                                PhotoInfo photoInfo = new PhotoInfo();
                                object uuidObj = reader["ZUUID"] != DBNull.Value ? reader["ZUUID"] : null;
                                if (uuidObj != null)
                                {
                                    byte[] bytes = uuidObj as byte[];
                                    Guid guid = new Guid(bytes);
                                    // Album photos keep their UUIDs in upper case. _uuidList
                                    // compares strings exactly, so the case used here sets which
                                    // entries count as duplicates.
                                    photoInfo.PhotoUUID = !string.IsNullOrEmpty(guid.ToString()) ? guid.ToString().ToUpper() : "";
                                }

                                // Column 1 is ZMODIFICATIONDATE, read as a decimal;
                                // CreatePhotoPlistDict later cuts it to whole seconds.
                                photoInfo.ModificationDate = reader.GetDecimal(1);
                                PhotoInfoList.Add(photoInfo);

                            }
                            catch (Exception ee)
                            {
                                LogMessager.WriteInfo("Query Photo Error:" + ee.Message);
                                continue;
                            }

                        }
                    }
                }

            }
            return PhotoInfoList;
        }
        /// <summary>
        /// Query Photo Library UUID List
        /// </summary>
        /// <param name="PhotoAlbumList"></param>
        /// <returns></returns>
        private List<PhotoInfo> QueryPhotoLibraryInfo(List<PhotoAlbumInfo> PhotoAlbumList)
        {
            // Both keys are 0 when no matching album row exists, and then they add nothing to the
            // filter.
            int CrAlbumKey = QueryCrAlbumKey();
            int PsAlbumKey = QueryPsAlbumKey();

            StringBuilder queryAssetsUUID = new StringBuilder();
            queryAssetsUUID.Append("SELECT Z_PK,ZUUID,ZMODIFICATIONDATE ");
            queryAssetsUUID.Append("FROM ZGENERICASSET ");

            string QueryCmd = "";
            // A missing version string ends the query early with null; the caller checks for null
            // before using the result.
            string DeviceVersion = _ipod.DeviceInfo.Version;
            if (string.IsNullOrEmpty(DeviceVersion))
            {
                LogMessager.WriteInfo("Device Ios Version Error.");
                return null;
            }
            System.Version DeviceVersionInfo = new System.Version(DeviceVersion);
            System.Version DeviceVersion7 = new System.Version("7.0");

            // Picks the same version-specific link tables as QueryDevicePhotoKeyList, so "photos
            // in no album" is measured against the same links that fill the album lists.
            if (DeviceVersion.StartsWith("6."))
            {
                queryAssetsUUID.Append("WHERE Z_PK NOT IN (SELECT Z_14ASSETS FROM Z_8ASSETS");

                QueryCmd = "Z_8ALBUMS=";
            }
            else if (DeviceVersion.StartsWith("5."))
            {
                queryAssetsUUID.Append("WHERE Z_PK NOT IN (SELECT Z_11ASSETS FROM Z_6ASSETS");

                QueryCmd = "Z_6ALBUMS=";
            }
            else if (DeviceVersionInfo >= DeviceVersion7)
            {
                queryAssetsUUID.Append("WHERE Z_PK NOT IN (SELECT Z_17ASSETS FROM Z_11ASSETS");

                QueryCmd = "Z_11ALBUMS=";
            }
            // Worked example for iOS 7 with CrAlbumKey 3, PsAlbumKey 0 and albums 5 and 9: "...
            // WHERE Z_PK NOT IN (SELECT Z_17ASSETS FROM Z_11ASSETS WHERE Z_11ALBUMS=3 OR
            // Z_11ALBUMS=5 OR Z_11ALBUMS=9) AND ZTHUMBNAILINDEX>=0".
            if (CrAlbumKey > 0 || PsAlbumKey > 0)
            {
                queryAssetsUUID.Append(" WHERE ");

                if (CrAlbumKey > 0)
                {
                    queryAssetsUUID.Append(QueryCmd);
                    queryAssetsUUID.Append(CrAlbumKey);

                    if (PsAlbumKey > 0)
                    {
                        queryAssetsUUID.Append(" OR ");
                    }
                }
                if (PsAlbumKey > 0)
                {
                    queryAssetsUUID.Append(QueryCmd);
                    queryAssetsUUID.Append(PsAlbumKey);
                }
            }

            // Each album adds " OR ...", or opens the WHERE itself when neither of the two keys
            // above did.
            if (PhotoAlbumList != null && PhotoAlbumList.Count > 0)
            {
                // Starts true when the block above has already written the WHERE, so the first
                // album then joins with OR.
                bool hasWhere = CrAlbumKey > 0 || PsAlbumKey > 0;
                foreach (PhotoAlbumInfo PAInfo in PhotoAlbumList)
                {
                    queryAssetsUUID.Append(hasWhere ? " OR " : " WHERE ");
                    hasWhere = true;
                    queryAssetsUUID.Append(QueryCmd);
                    queryAssetsUUID.Append(PAInfo.Zkey);
                }
            }

            // Closes the NOT IN subquery; the thumbnail condition is applied to the outer asset
            // rows.
            queryAssetsUUID.Append(") AND ZTHUMBNAILINDEX>=0");


            List<PhotoInfo> PhotoInfoList = new List<PhotoInfo>();

            using (SQLiteCommand cmd = new SQLiteCommand(queryAssetsUUID.ToString(), _photoConnection))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        PhotoInfo photoInfo = new PhotoInfo();
                        photoInfo.PhotoKeys = reader["Z_PK"] != DBNull.Value ? Convert.ToInt32(reader["Z_PK"]) : 0;
                        object uuidObj = reader["ZUUID"] != DBNull.Value ? reader["ZUUID"] : null;
                        if (uuidObj != null)
                        {
                            byte[] bytes = uuidObj as byte[];
                            Guid guid = new Guid(bytes);
                            // These UUIDs keep the default lower-case Guid text, unlike the
                            // upper-case form in QueryPhotoInfoList.
                            photoInfo.PhotoUUID = !string.IsNullOrEmpty(guid.ToString()) ? guid.ToString() : "";
                        }

                        photoInfo.ModificationDate = reader.GetDecimal(2);
                        PhotoInfoList.Add(photoInfo);

                    }
                }
            }


            return PhotoInfoList;
        }
        /// <summary>
        /// Returns the Z_PK of the first album whose entity id matches the Z_PRIMARYKEY row named
        /// PhotoStreamAlbum, or 0 when there is none.
        /// </summary>
        private int QueryPsAlbumKey()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("SELECT Z_PK FROM ZGENERICALBUM ");
            stringBuilder.Append("WHERE Z_ENT=(SELECT Z_ENT FROM Z_PRIMARYKEY WHERE Z_NAME ='PhotoStreamAlbum')");
            string cmdText = stringBuilder.ToString();


            int Z_PK = 0;
            using (SQLiteCommand cmd = new SQLiteCommand(cmdText, _photoConnection))
            {
                // ExecuteScalar gives the first column of the first row and null when no row
                // matches, which is mapped to 0 below.
                var obj = cmd.ExecuteScalar();
                Z_PK = obj != null ? Convert.ToInt32(obj) : 0;
            }

            return Z_PK;

        }
        /// <summary>
        /// Returns the Z_PK of the first album of kind 1000, or 0 when there is none; the result
        /// only widens the exclusion filter in QueryPhotoLibraryInfo.
        /// </summary>
        private int QueryCrAlbumKey()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("SELECT Z_PK FROM ZGENERICALBUM ");
            stringBuilder.Append("WHERE ZKIND =1000");
            string cmdText = stringBuilder.ToString();

            int Z_PK = 0;
            using (SQLiteCommand cmd = new SQLiteCommand(cmdText, _photoConnection))
            {
                var obj = cmd.ExecuteScalar();
                Z_PK = obj != null ? Convert.ToInt32(obj) : 0;
            }

            return Z_PK;
        }
        /// <summary>
        /// Create Device Photo List
        /// </summary>
        /// <param name="PhotoInfoList"></param>
        /// <returns></returns>
        private List<object> CreatePhotoPlistDict(List<PhotoInfo> PhotoInfoList)
        {
            // Builds one "Asset" dictionary per photo whose UUID has not been emitted yet. A photo
            // that throws while being built is logged and skipped.
            List<object> lstare = new List<object>();

            foreach (var item in PhotoInfoList)
            {
                try
                {
                    // Exact string match against every UUID emitted so far in this instance,
                    // including UUIDs from earlier albums.
                    string tempUUid = _uuidList.Find(u => u == item.PhotoUUID);
                    if (!string.IsNullOrEmpty(tempUUid))
                    {
                        continue;
                    }
                    Dictionary<string, object> dic = new Dictionary<string, object>();

                    dic.Add("itemType", "Asset");
                    dic.Add("caption", "");
                    // The decimal date is cut to whole seconds, then offset. For example,
                    // 600000000.7 becomes 600000000, and adding 3061152000 gives 3661152000.
                    dic.Add("modificationDate", (long)item.ModificationDate + 3061152000);
                    dic.Add("isVideo", false);
                    // Latitude and longitude are always written as positive infinity; no location
                    // is read from the database.
                    dic.Add("latitude", double.PositiveInfinity);
                    dic.Add("longitude", double.PositiveInfinity);
                    dic.Add("uuid", item.PhotoUUID);
                    // Recorded only after the dictionary is fully built, so a photo that failed
                    // part-way is not marked as emitted.
                    _uuidList.Add(item.PhotoUUID);
                    lstare.Add(dic);
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),
                                 LogMessager.LogMessageType.ERROR);
                    continue;
                }
            }

            return lstare;
        }

        /// <summary>
        /// Builds one "Album" dictionary per album in PhotoAlbumList except kind 2. The kind 1552
        /// album collects the library-only photos plus the photos of every other album; every other
        /// album collects its own photos.
        /// </summary>
        private List<object> CreateAlbumDictionary(List<PhotoAlbumInfo> PhotoAlbumList,
                                                   Dictionary<string, List<PhotoInfo>> PhotoInfoDic,
                                                   List<PhotoInfo> PsList)
        {
            List<object> ArrayList = new List<object>();
            if (PhotoAlbumList != null && PhotoAlbumList.Count > 0 && PhotoInfoDic !=null)
            {
                int subclass = 0;
                List<PhotoInfo> PhotoInfoList;
                Dictionary<string, object> dict;
                List<PhotoAlbumInfo> tempAblumList;
                string key;
                string subKey;
                List<object> PhotoKeyList;

                foreach (PhotoAlbumInfo AInfo in PhotoAlbumList)
                {
                    // Albums of kind 2 get no entry, though QueryAlbumList's filter only returns
                    // kinds 1550 and 1552.
                    if (AInfo.AlbumKIND != 2)
                    {
                        PhotoInfoList = new List<PhotoInfo>();
                        dict = new Dictionary<string, object>();
                        // Changes the shared PhotoAlbumInfo in place, so the new name and fixed
                        // UUID stay on the caller's object after this call.
                        if (AInfo.AlbumKIND == 1552)
                        {
                            subclass = 5;
                            AInfo.AlbumName = "My Pictures";
                            AInfo.PhotoUUID = "00000000-0000-0000-0000-000000000064";
                            if (PsList != null && PsList.Count > 0)
                            {
                                PhotoInfoList.AddRange(PsList);
                            }
                            // Excludes itself by Z_PK, then adds each other album's photo list. A
                            // photo in several albums appears once per album in its assetUUIDs
                            // list.
                            tempAblumList = PhotoAlbumList.FindAll(p => p.Zkey != AInfo.Zkey);

                            if (tempAblumList != null && tempAblumList.Count > 0)
                            {
                                foreach (PhotoAlbumInfo tempAblum in tempAblumList)
                                {
                                    key = tempAblum.Zkey.ToString();
                                    if (PhotoInfoDic.ContainsKey(key))
                                    {
                                        PhotoInfoList.AddRange(PhotoInfoDic[key]);
                                    }
                                }
                            }

                        }
                        else
                        {
                            // subclass 1 marks ordinary albums, and 5 marks the collecting album
                            // above.
                            subclass = 1;
                            subKey = AInfo.Zkey.ToString();
                            if (PhotoInfoDic.ContainsKey(subKey))
                            {
                                PhotoInfoList.AddRange(PhotoInfoDic[subKey]);
                            }
                        }


                        dict.Add("albumName", AInfo.AlbumName);
                        dict.Add("itemType", "Album");
                        dict.Add("subclass", subclass);
                        dict.Add("uuid", AInfo.PhotoUUID);
                        dict.Add("albumKey", AInfo.Zkey);
                        // An album with no photos still gets an entry, but with no "assetUUIDs"
                        // key at all rather than an empty array.
                        if (PhotoInfoList != null && PhotoInfoList.Count > 0)
                        {
                            PhotoKeyList = GetPhotoUUID(PhotoInfoList);
                            dict.Add("assetUUIDs", PhotoKeyList);
                        }

                        ArrayList.Add(dict);
                    }
                }
            }
            return ArrayList;
        }

        /// <summary>
        /// Copies each photo's UUID in list order, keeping any duplicates, for use as an album's
        /// assetUUIDs array.
        /// </summary>
        private List<object> GetPhotoUUID(List<PhotoInfo> PhotoInfoList)
        {
            List<object> object_d = new List<object>();
            for (int i = 0; i < PhotoInfoList.Count; i++)
            {
                object_d.Add(PhotoInfoList[i].PhotoUUID);
            }
            return object_d;
        }

        /// <summary>
        /// Returns false, leaving the previous connection field unchanged, when the path is empty
        /// or the file does not exist; open errors are logged and also return false.
        /// </summary>
        private bool OpenPhotoDBConnection()
        {
            bool isSuccess = false;
            try
            {
                if (!string.IsNullOrEmpty(_dbPath) && File.Exists(_dbPath))
                {
                    // Create and open connection to database
                    _photoConnection = new SQLiteConnection("Data Source=" + _dbPath + ";Version=3;");
                    // A new connection is created on every call, so callers pair each successful
                    // open with one DisconnectionDB.
                    _photoConnection.Open();
                    isSuccess = true;
                }
                else
                {
                    LogMessager.WriteInfo("PhotoDB Local File Not Exist!");
                    isSuccess = false;
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),
                                 LogMessager.LogMessageType.ERROR);

                _photoConnection.Dispose();
                _photoConnection = null;

            }
            return isSuccess;
        }
        //Close Photo Database Connection
        private void DisconnectionDB()
        {
            // Close and Dispose run on the current connection; the field still points to the
            // disposed object afterwards.
            if (_photoConnection != null)
            {
                _photoConnection.Close();
                _photoConnection.Dispose();
            }
        }
    }
}
