/*
 * Reads and deletes Safari web-app cache data from local SQLite database files, choosing one of
 * two database layouts by the device's iOS version. On 7.0 and later, a parent database's Origins
 * table lists each site and the path of its own local-storage database. Each child database's
 * ItemTable rows become resources, and deletion removes selected ItemTable rows and the Origins
 * rows of fully selected sites. Below 7.0, one database joins Caches, CacheGroups, CacheResources
 * and CacheResourceData, and deletion removes Caches, CacheGroups or CacheEntries rows while the
 * CacheResourceDataDeleted trigger is dropped. Every method shares one connection field opened on
 * whatever _dbpath holds, so a read must run before a delete on the same instance to fill the
 * child-path map; progress, messages, totals and failures go through the inherited Notice and
 * CleanFailed members, and IsSkip ends loops early.
 */
using System;
using System.Data.SQLite;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using ToolsHelper.SysLog;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel;
using IPhoneConnector;

namespace PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCachesDB
{
    public class WebAppCacheManage : AbstractDataDB
    {
        /// <summary>
        /// Device handle; only its DeviceBaseInfo.ProductVersion is read here, to pick the database
        /// layout in ReadWebCache and DeleteCacheContent.
        /// </summary>
        IPhone _iphone;
        /// <summary>
        /// The one connection used by every query method; ConnDatabase assigns it and CloseDataBase
        /// closes and disposes it, so each open is paired with a close before the next ConnDatabase
        /// replaces it.
        /// </summary>
        SQLiteConnection _webAppCache;
        /// <summary>
        /// Path that ConnDatabase opens next. It starts as the parent path and is reassigned to a
        /// child database path while local storage is read or deleted. DeleteParentDBData sets it
        /// back to _parentDBPath before touching Origins.
        /// </summary>
        private string _dbpath = "";
        /// <summary>
        /// Parent database path fixed at construction; it lets DeleteParentDBData return to the
        /// Origins database after child work has moved _dbpath elsewhere.
        /// </summary>
        private string _parentDBPath = "";
        /// <summary>
        /// Maps each site origin to the local child database path found by
        /// GetLocalStorageDataBaseData. DeleteIos7CacheContent reads it to reopen each child and
        /// clears it afterwards, so a delete with no prior read on this instance skips all child
        /// rows.
        /// </summary>
        private Dictionary<string, string> _childDBPathDict = new Dictionary<string, string>();
        /// <summary>
        /// Both path fields start at DBPath, and nothing is opened until a read or delete method
        /// calls ConnDatabase.
        /// </summary>
        public WebAppCacheManage(IPhone iphone, string DBPath) 
        {
            _iphone = iphone;
            _dbpath = DBPath;
            _parentDBPath = DBPath;
        }

        /// <summary>
        /// Open the database file
        /// </summary>
        /// <returns></returns>
        public bool ConnDatabase()
        {
            bool result = false;
            try
            {
                // An empty path or a missing file returns false without touching the connection
                // field, so callers skip their whole query block.
                if (string.IsNullOrEmpty(_dbpath))
                {
                    return result;
                }
                if (!System.IO.File.Exists(_dbpath))
                {
                    return result;
                }
                // The connection string is built from the current _dbpath, e.g. C:\x\a.db gives
                // "Data Source=C:\x\a.db;Version=3;".
                _webAppCache = new SQLiteConnection("Data Source=" + _dbpath + ";Version=3;");

                _webAppCache.Open();
                result = true;
            }
            catch (Exception ex)
            {
                // An open failure is logged and turned into a false result, so callers see the
                // same outcome as for a missing file.
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                _webAppCache.Dispose();
                _webAppCache = null;
            }
            return result;
        }

        /// <summary>
        /// Close the handle database
        /// </summary>
        public void CloseDataBase()
        {
            // Closes and disposes the connection but leaves the field pointing at the disposed
            // object; the next ConnDatabase overwrites it.
            if (_webAppCache != null)
            {
                _webAppCache.Close();
                _webAppCache.Dispose();
            }
        }

        /// <summary>
        /// Check whether the table is present
        /// </summary>
        /// <param name="tableName">table name</param>
        /// <returns>true：exist,false:no exist</returns>
        public bool CheckTableNameisExist(string tableName)
        {
            // LIKE with % on both sides returns true when any table name contains tableName, not
            // only on an exact match. ExecuteScalar returns null when no row matches, which gives
            // false. The connection must already be open.
            bool flag = false;
            //build SQL
            StringBuilder strSql = new StringBuilder("SELECT tbl_name FROM sqlite_master WHERE type='table' and tbl_name like '%");
            strSql.Append(tableName);
            strSql.Append("%'");
            using (SQLiteCommand cmd = new SQLiteCommand(strSql.ToString(), _webAppCache))
            {
                object obj = cmd.ExecuteScalar();
                if (obj != null)
                {
                    flag = true;
                }
            }

            return flag;
        }

        /// <summary>
        /// Read website cache information
        /// </summary>
        /// <returns></returns>
        public List<CacheGroupsModel> ReadWebCache()
        {
            List<CacheGroupsModel> cacheGroupsList = null;

            // ProductVersion is parsed with System.Version, which needs at least a major and a
            // minor part. For example, "6.1.3" compares below 7.0 and takes the older branch,
            // while "7.0" or "8.2" takes the Origins branch.
            Version iosVersion = new Version(_iphone.DeviceBaseInfo.ProductVersion);
            Version rVersion = new Version("7.0");
            if (iosVersion >= rVersion)
            {
                cacheGroupsList = ReadIos7DevcieWebCache();
            }
            else
            {
                cacheGroupsList = ReadIos7BelowDeviceWebCache();
            }
            return cacheGroupsList;
        }

        public void DeleteCacheContent(List<CacheGroupsModel> CacheList)
        {
            // Same version test as ReadWebCache, so the delete branch matches the layout the list
            // was read from.
            Version iosVersion = new Version(_iphone.DeviceBaseInfo.ProductVersion);
            Version rVersion = new Version("7.0");
            if (iosVersion >= rVersion)
            {
                DeleteIos7CacheContent(CacheList);
            }
            else
            {
                DeleteIos7BelowCacheContent(CacheList);
            }
        }

        #region Read and file clean (IOS7.0 or IOS7.0 above)

        /// <summary>
        /// Read Ios7.0 above web cache
        /// </summary>
        /// <returns></returns>
        private List<CacheGroupsModel> ReadIos7DevcieWebCache()
        {
            List<CacheGroupsModel> cacheGroupsList = null;

            // Opens the parent database at _dbpath; if the open fails or there is no Origins
            // table, the method returns null.
            if (ConnDatabase())
            {
                if (CheckTableNameisExist("Origins"))
                {
                    StringBuilder sqlBuilder = new StringBuilder();
                    sqlBuilder.Append("SELECT * FROM Origins");
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder.ToString(), _webAppCache))
                    {
                        using (SQLiteDataReader sReader = cmd.ExecuteReader())
                        {
                            if (sReader.HasRows)
                            {
                                cacheGroupsList = new List<CacheGroupsModel>();

                                // CacheId in this branch is the zero-based row position in
                                // Origins, not a database key; deletes here match rows by Origin
                                // instead.
                                int storageId = 0;
                                while (sReader.Read())
                                {
                                    if (IsSkip)
                                    {
                                        break;
                                    }

                                    CacheGroupsModel cgModel = new CacheGroupsModel();
                                    cgModel.CacheId = storageId;
                                    cgModel.Origin = sReader["origin"] == null ? "" : sReader["origin"].ToString();
                                    string path = sReader["path"] == null ? "" : sReader["path"].ToString();
                                    if (!string.IsNullOrEmpty(path))
                                    {
                                        // Keeps the device path from "Library" onward. For
                                        // example, "/var/mobile/Library/Caches/x.localstorage" has
                                        // "Library" at index 12 and becomes
                                        // "Library/Caches/x.localstorage". A path without
                                        // "Library", or starting with it at index 0, leaves DbPath
                                        // unset, and GetLocalStorageDataBaseData then skips that
                                        // origin.
                                        int index = path.IndexOf("Library");
                                        if (index > 0)
                                        {
                                            cgModel.DbPath = path.Remove(0, index);
                                        }
                                    }

                                    cacheGroupsList.Add(cgModel);
                                    storageId++;
                                }
                            }
                        }
                    }
                    // The parent connection is closed before the child reads because those reads
                    // reuse the same connection field and reassign _dbpath.
                    CloseDataBase();
                    // A skip during the Origins scan discards the partial list instead of
                    // returning it.
                    if (IsSkip)
                    {
                        return null;
                    }
                    GetLocalStorageDataBaseData(cacheGroupsList);
                }
            }

            return cacheGroupsList;
        }

        /// <summary>
        /// Read local storage cache data
        /// </summary>
        /// <param name="CacheGroupsList"></param>
        private void GetLocalStorageDataBaseData(List<CacheGroupsModel> CacheGroupsList)
        {
            if (CacheGroupsList != null && CacheGroupsList.Count > 0)
            {
                // Progress counts one step per origin, including origins with no DbPath; for
                // example, the 3rd of 4 reports 75.
                _currCount = 0;
                _totalCount = CacheGroupsList.Count;
                foreach (var item in CacheGroupsList)
                {
                    //Skip to determine
                    if (IsSkip)
                    {
                        break;
                    }

                    if (!string.IsNullOrEmpty(item.DbPath))
                    {
                        // ConfigureTool turns the device-relative DbPath into a local file path.
                        // An empty result leaves the item's size and count unset, but progress
                        // still advances.
                        string dbPath = ConfigureTool.CreateInstence().GetWebAppCachePath(item.DbPath, true, true);
                        if (!string.IsNullOrEmpty(dbPath))
                        {
                            // Reassigning _dbpath makes the next ConnDatabase open this child
                            // database. The path is also stored per origin so DeleteChildDBData
                            // can reopen it; for a repeated origin, only the first path is kept.
                            this._dbpath = dbPath;
                            if (!_childDBPathDict.ContainsKey(item.Origin))
                            {
                                _childDBPathDict.Add(item.Origin, _dbpath);
                            }
                            ReadLocalStorageResourceData(item);
                        }
                        NoticeCallMessageEvent(item.Origin);
                    }
                    _currCount++;
                    double progressValue = ((double)_currCount) / _totalCount * 100;
                    NoticeProgressEvent(progressValue);
                }
            }
        }

        /// <summary>
        /// Read local storage cache resource data
        /// </summary>
        /// <param name="CacheGroupsItem"></param>
        private void ReadLocalStorageResourceData(CacheGroupsModel CacheGroupsItem)
        {
            List<ResourceDataModel> resData = null;

            if (ConnDatabase())
            {
                if (CheckTableNameisExist("ItemTable"))
                {
                    StringBuilder sqlBuilder = new StringBuilder();
                    sqlBuilder.Append("SELECT * FROM ItemTable ");
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder.ToString(), _webAppCache))
                    {
                        using (SQLiteDataReader sReader = cmd.ExecuteReader())
                        {
                            if (sReader.HasRows)
                            {
                                // ResourceId is the row position in ItemTable; deletes in this
                                // branch match on key (Url), not on this number.
                                int headerId = 0;
                                resData = new List<ResourceDataModel>();
                                while (sReader.Read())
                                {
                                    ResourceDataModel rdModel = new ResourceDataModel();
                                    rdModel.Url = sReader["key"] == null ? "" : sReader["key"].ToString();
                                    rdModel.ResourceId = headerId;
                                    // Only a blob value casts to byte[]. Any other value,
                                    // including SQL NULL, which the reader returns as DBNull,
                                    // throws on the cast; the error is logged and the row is still
                                    // listed without data. Each blob is reported as one item of
                                    // its own length.
                                    object obj = sReader["value"];
                                    if (obj != null)
                                    {
                                        try
                                        {
                                            byte[] dataBuffer = (byte[])obj;
                                            rdModel.DataByte = dataBuffer;
                                            rdModel.FileSize = dataBuffer.Length;

                                            NoticeDeepCleanSizeAndCountEvent(rdModel.FileSize, 1);
                                        }
                                        catch (Exception ex)
                                        {
                                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                                        }
                                    }
                                    resData.Add(rdModel);
                                    headerId++;
                                }
                                // CacheSize is the sum of the blob lengths; for example, rows of
                                // 100 and 250 bytes give 350.
                                CacheGroupsItem.CacheSize = resData.Sum(r => r.FileSize);
                            }
                        }
                    }
                }
                CloseDataBase();
                // With no ItemTable or no rows, resData stays null. The item then gets count 0 and
                // a null ResourceDataList, which makes DeleteIos7CacheContent skip its child
                // delete.
                CacheGroupsItem.CacheCount = resData == null ? 0 : resData.Count;
                CacheGroupsItem.ResourceDataList = resData;
            }
        }

        /// <summary>
        /// delete Ios7.0 above cache device
        /// </summary>
        /// <param name="CacheList"></param>
        private void DeleteIos7CacheContent(List<CacheGroupsModel> CacheList)
        {
            if (CacheList != null && CacheList.Count > 0)
            {
                // IsChecked has three states: null marks a partly selected origin and true a fully
                // selected one. The first list holds both kinds and drives per-resource deletes;
                // the second holds only true items, whose Origins rows are removed.
                // Convert.ToBoolean of null gives false, which keeps null items out of the second
                // list.
                List<CacheGroupsModel> deletePartCacheList = CacheList.FindAll(c => (c.IsChecked == null || Convert.ToBoolean(c.IsChecked) == true));
                List<CacheGroupsModel> deleteAllCacheList = CacheList.FindAll(c => Convert.ToBoolean(c.IsChecked) == true);

                // Child deletes run only when a read pass has filled _childDBPathDict.
                if (_childDBPathDict.Count > 0 && deletePartCacheList != null)
                {
                    double progressValue = 0;
                    _currCount = 0;
                    _totalCount = deletePartCacheList.Count;
                    foreach (var item in deletePartCacheList)
                    {
                        //Skip to determine
                        if (IsSkip)
                        {
                            CleanFailInfo cfInfo = new CleanFailInfo();
                            cfInfo.FileName = item.Origin;
                            cfInfo.FileSize = item.CacheSize;
                            cfInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                            CleanFailedEvent(cfInfo);
                            continue;
                        }

                        if (item.ResourceDataList != null)
                        {
                            DeleteChildDBData(item);
                        }

                        NoticeCallMessageEvent(item.Origin);
                        _currCount++;
                        // On the last item, progressValue still holds the previous step's value,
                        // so that value is sent again; the NoticeProgressEvent(100) after the loop
                        // then completes the bar. With 4 items, the values sent are 25, 50, 75,
                        // 75, then 100.
                        if (_currCount == _totalCount)
                        {
                            NoticeProgressEvent(progressValue);
                        }
                        else
                        {
                            progressValue = ((double)_currCount) / _totalCount * 100;
                            NoticeProgressEvent(progressValue);
                        }
                    }
                    // Once the map is cleared, a second delete on this instance needs a fresh read
                    // to reach child databases.
                    _childDBPathDict.Clear();
                }
                if (deleteAllCacheList != null && deleteAllCacheList.Count > 0)
                {
                    // This runs after all child work, so DeleteParentDBData can move _dbpath back
                    // to the parent file.
                    DeleteParentDBData(deleteAllCacheList);
                }

                NoticeProgressEvent(100);
            }
        }

        /// <summary>
        /// delete child website cache data
        /// </summary>
        /// <param name="item"></param>
        private void DeleteChildDBData(CacheGroupsModel item)
        {
            List<ResourceDataModel> resourceDataList = item.ResourceDataList;

            // Origins that were never mapped during reading, such as those whose local path came
            // back empty, are left untouched.
            if (_childDBPathDict.ContainsKey(item.Origin))
            {
                string _childdbpath = _childDBPathDict[item.Origin];
                _dbpath = _childdbpath;
                if (ConnDatabase())
                {
                    // ToList never returns null, so an empty selection produces an empty idList
                    // and no SQL is run.
                    List<ResourceDataModel> deleteChildList = (from resource in resourceDataList
                                                               where resource.IsChecked
                                                               select resource).ToList<ResourceDataModel>();
                    if (deleteChildList != null)
                    {
                        int _deleteCount = deleteChildList.Count;
                        long _deleteSize = 0;
                        string idList = "";
                        List<string> keyList = new List<string>();
                        foreach (var headerItem in deleteChildList)
                        {
                            _deleteSize += headerItem.FileSize;
                            // Builds numbered placeholders alongside the values. Two checked keys
                            // give "@key0,@key1,", trimmed to "@key0,@key1", so the statement
                            // becomes DELETE FROM ItemTable where key in (@key0,@key1) with each
                            // key bound as a parameter.
                            idList += "@key" + keyList.Count + ",";
                            keyList.Add(headerItem.Url);
                        }
                        if (!string.IsNullOrEmpty(idList))
                        {
                            idList = idList.Remove(idList.Length - 1, 1);
                            StringBuilder sqlBuilder = new StringBuilder();
                            sqlBuilder.Append("DELETE FROM ItemTable where key in (");
                            sqlBuilder.Append(idList);
                            sqlBuilder.Append(")");
                            int result = 0;
                            using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder.ToString(), _webAppCache))
                            {
                                for (int i = 0; i < keyList.Count; i++)
                                {
                                    cmd.Parameters.AddWithValue("@key" + i, keyList[i]);
                                }
                                try
                                {
                                    result = cmd.ExecuteNonQuery();
                                    // Zero affected rows is reported as a not-exist failure for
                                    // the whole origin; an exception is reported with the unknown
                                    // reason and logged.
                                    if (result <= 0)
                                    {
                                        CleanFailInfo cfInfo = new CleanFailInfo();
                                        cfInfo.FileName = item.Origin;
                                        cfInfo.FileSize = item.CacheSize;
                                        cfInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                                        CleanFailedEvent(cfInfo);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    CleanFailInfo cfInfo = new CleanFailInfo();
                                    cfInfo.FileName = item.Origin;
                                    cfInfo.FileSize = item.CacheSize;
                                    cfInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");
                                    CleanFailedEvent(cfInfo);

                                    result = -1;
                                    LogMessager.WriteInfo(string.Format("Stack:{0},Message{1}", ex.StackTrace, ex.Message));
                                }
                            }

                            // Size and count are reported only when at least one row was removed.
                            // They are the totals taken from the model, not the number of affected
                            // rows.
                            if (result > 0)
                            {
                                NoticeDeepCleanSizeAndCountEvent(_deleteSize, _deleteCount);
                            }
                        }
                    }

                    CloseDataBase();
                }
            }
        }

        /// <summary>
        /// delete WedApp parent database data
        /// </summary>
        /// <param name="DeleteCacheList"></param>
        private void DeleteParentDBData(List<CacheGroupsModel> DeleteCacheList)
        {
            if (string.IsNullOrEmpty(this._parentDBPath))
            {
                return;
            }

            // Restores the parent path, because child reads and deletes left _dbpath on the last
            // child database.
            _dbpath = this._parentDBPath;

            if (ConnDatabase())
            {
                ConfigureTool ctool = ConfigureTool.CreateInstence();
                long _deleteSize = 0;
                int _deleteCount = 0;
                string idList = "";
                List<string> originList = new List<string>();
                // CacheSize and CacheCount come from the read pass. Each item's DbPath is marked
                // with ExecuteType.Delete through ConfigureTool before the SQL runs, whether or
                // not the delete later succeeds.
                foreach (var item in DeleteCacheList)
                {
                    _deleteSize += item.CacheSize;
                    _deleteCount += item.CacheCount;
                    // Uses the same numbered-parameter scheme as DeleteChildDBData, here @origin0,
                    // @origin1 and so on.
                    idList += "@origin" + originList.Count + ",";
                    originList.Add(item.Origin);
                    ctool.UpdateWebAppCacheExecuteType(item.DbPath, ExecuteType.Delete);
                }
                if (!string.IsNullOrEmpty(idList))
                {
                    idList = idList.Remove(idList.Length - 1, 1);
                    StringBuilder sqlBuilder = new StringBuilder();
                    sqlBuilder.Append("DELETE FROM Origins where origin in (");
                    sqlBuilder.Append(idList);
                    sqlBuilder.Append(")");
                    int result = 0;
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder.ToString(), _webAppCache))
                    {
                        for (int i = 0; i < originList.Count; i++)
                        {
                            cmd.Parameters.AddWithValue("@origin" + i, originList[i]);
                        }
                        try
                        {
                            result = cmd.ExecuteNonQuery();
                        }
                        catch(Exception ex)
                        {
                            // A failed delete is only logged; no failure event is raised here, and
                            // totals are reported only when rows were removed.
                            result = 0;
                            LogMessager.WriteInfo(string.Format("Stack:{0},Message:{1}", ex.StackTrace, ex.Message));
                        }
                    }
                    if (result > 0)
                    {
                        NoticeDeepCleanSizeAndCountEvent(_deleteSize, _deleteCount);
                    }
                }
                CloseDataBase();
            }
        }
        #endregion

        #region Read and file clean (below IOS7.0)

        /// <summary>
        ///Read web cache below Ios7.0
        /// </summary>
        /// <returns></returns>
        private List<CacheGroupsModel> ReadIos7BelowDeviceWebCache()
        {
            List<CacheGroupsModel> cacheGroupsList = null;
            if (ConnDatabase())
            {
                // Both tables must exist; otherwise the connection is closed and null is returned.
                bool isContainsCaches = CheckTableNameisExist("Caches");
                bool isContainsCacheGroups = CheckTableNameisExist("CacheGroups");

                if (isContainsCaches && isContainsCacheGroups)
                {
                    cacheGroupsList = new List<CacheGroupsModel>();

                    // A skip here returns null in place of the empty list just created.
                    if (IsSkip)
                    {
                        return null;
                    }

                    int total = 0;
                    StringBuilder sqlCountBuilder = new StringBuilder();
                    // The count of joined rows sets _totalCount for progress, one step per Caches
                    // row that has a matching group.
                    sqlCountBuilder.Append("SELECT Count(a.id) FROM Caches as a,CacheGroups as b where a.cacheGroup=b.id");
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlCountBuilder.ToString(), _webAppCache))
                    {
                        object obj = cmd.ExecuteScalar();
                        if (obj != null)
                        {
                            total = Convert.ToInt32(obj);
                        }
                    }
                    _currCount = 0;
                    _totalCount = total;
                    if (IsSkip)
                    {
                        return null;
                    }
                    StringBuilder sqlBuilder = new StringBuilder();
                    // Each result row is one Caches entry joined to its group. CacheId is the
                    // Caches id and GroupsId the group id, and the delete branch uses both to
                    // remove the two rows.
                    sqlBuilder.Append("SELECT a.id,a.size,b.id as groupsId,b.manifestHostHash,b.manifestURL,b.newestCache,b.origin FROM Caches as a,CacheGroups as b where a.cacheGroup=b.id");
                    using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder.ToString(), _webAppCache))
                    {
                        using (SQLiteDataReader sReader = cmd.ExecuteReader())
                        {
                            while (sReader.Read())
                            {
                                if (IsSkip)
                                {
                                    break;
                                }
                                CacheGroupsModel cgModel = new CacheGroupsModel();

                                cgModel.CacheId = sReader["id"] == null ? 0 : Convert.ToInt32(sReader["id"]);
                                cgModel.CacheSize = sReader["size"] == null ? 0 : long.Parse(sReader["size"].ToString());
                                cgModel.GroupsId = sReader["groupsId"] == null ? 0 : Convert.ToInt32(sReader["groupsId"]);
                                cgModel.ManifestHostHash = sReader["manifestHostHash"] == null ? 0 : long.Parse(sReader["manifestHostHash"].ToString());
                                cgModel.ManifestURL = sReader["manifestURL"] == null ? "" : sReader["manifestURL"].ToString();
                                cgModel.NewestCache = sReader["newestCache"] == null ? 0 : Convert.ToInt32(sReader["newestCache"]);
                                cgModel.Origin = sReader["origin"] == null ? "" : sReader["origin"].ToString();
                                // Resources are read with a second command on the same connection
                                // while this reader is still open. CacheCount is set only when at
                                // least one resource comes back; otherwise it keeps its default.
                                cgModel.ResourceDataList = ReadWebAppCacheResource(cgModel.CacheId);
                                if (cgModel.ResourceDataList != null && cgModel.ResourceDataList.Count > 0)
                                {
                                    cgModel.CacheCount = cgModel.ResourceDataList.Count;
                                }

                                cacheGroupsList.Add(cgModel);

                                NoticeCallMessageEvent(cgModel.Origin);
                                _currCount++;
                                // For example, 2 of 8 rows read sends 25.
                                double progressValue = ((double)_currCount) / _totalCount * 100;
                                NoticeProgressEvent(progressValue);
                            }
                        }
                    }
                }
                CloseDataBase();
            }
            return cacheGroupsList;
        }

        /// <summary>
        /// Read Websitecache information
        /// </summary>
        /// <param name="cacheId"></param>
        /// <returns></returns>
        private List<ResourceDataModel> ReadWebAppCacheResource(int cacheId)
        {
            List<ResourceDataModel> resourceDataList = new List<ResourceDataModel>();
            // An empty list, never null, is returned when either table is missing.
            bool isContainsResources = CheckTableNameisExist("CacheResources");
            bool isContainsResourcesData = CheckTableNameisExist("CacheResourceData");
            if (isContainsResources && isContainsResourcesData)
            {
                StringBuilder sqlBuilder = new StringBuilder();
                // Joins each resource to its data row where CacheResources.data equals
                // CacheResourceData.id. It keeps only resources that CacheEntries lists for this
                // cache; did is the data row's id.
                sqlBuilder.Append("SELECT a.id,a.url,a.statusCode,a.responseURL,a.mimeType,a.textEncodingName,a.headers,b.id as did,b.data FROM CacheResources as a,CacheResourceData as b where a.data==b.id");
                sqlBuilder.Append(" and a.id in (SELECT resource FROM CacheEntries WHERE cache in (");
                // The cache id passed here is matched against CacheEntries.cache.
                sqlBuilder.Append(cacheId);
                sqlBuilder.Append("))");
                using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder.ToString(), _webAppCache))
                {
                    using (SQLiteDataReader sReader = cmd.ExecuteReader())
                    {
                        while (sReader.Read())
                        {
                            if (IsSkip)
                            {
                                break;
                            }
                            ResourceDataModel resModel = new ResourceDataModel();
                            resModel.ResourceId = sReader["id"] == null ? 0 : Convert.ToInt32(sReader["id"]);
                            resModel.Url = sReader["url"] == null ? "" : sReader["url"].ToString();
                            resModel.StatusCode = sReader["statusCode"] == null ? 0 : Convert.ToInt32(sReader["statusCode"]);
                            resModel.ResponseURL = sReader["responseURL"] == null ? "" : sReader["responseURL"].ToString();
                            resModel.MimeType = sReader["mimeType"] == null ? "" : sReader["mimeType"].ToString();
                            resModel.TextEncodingName = sReader["textEncodingName"] == null ? "" : sReader["textEncodingName"].ToString();
                            resModel.DetailsHeaders = sReader["headers"] == null ? "" : sReader["headers"].ToString();
                            if (!string.IsNullOrEmpty(resModel.DetailsHeaders))
                            {
                                // Headers keeps only the first line of the stored header text,
                                // with "Date:" removed; for example, "Date:X\nServer:Y" gives "X".
                                string[] hList = resModel.DetailsHeaders.Split('\n');
                                if (hList != null && hList.Length > 0)
                                {
                                    resModel.Headers = hList[0].Replace("Date:", "");
                                }
                            }
                            resModel.DataId = sReader["did"] == null ? 0 : Convert.ToInt32(sReader["did"]);
                            // As in the local-storage reader, a non-blob value fails the cast, is
                            // logged, and leaves the resource listed without data. Each blob is
                            // reported as one item of its own length.
                            object obj = sReader["data"];
                            if (obj != null)
                            {
                                try
                                {
                                    resModel.DataByte = (byte[])obj;
                                    resModel.FileSize = resModel.DataByte.Length;

                                    NoticeDeepCleanSizeAndCountEvent(resModel.FileSize, 1);
                                }
                                catch (Exception ex)
                                {
                                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                                }
                            }
                            resourceDataList.Add(resModel);
                        }
                    }

                }
            }
            return resourceDataList;
        }

        /// <summary>
        /// Remove the trigger
        /// </summary>
        private void RemoveTrigger()
        {
            StringBuilder sqlBuilder = new StringBuilder();
            // While this trigger is dropped, deleting CacheResourceData rows does not add their
            // paths to DeletedCacheResources. Failures are logged and rethrown as a new Exception
            // that carries only the message, and DeleteIos7BelowCacheContent does not catch it.
            sqlBuilder.Append("DROP TRIGGER CacheResourceDataDeleted;");
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder.ToString(), _webAppCache))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Create a trigger
        /// </summary>
        private void CreateTrigger()
        {
            StringBuilder sqlBuilder = new StringBuilder();
            // Puts the trigger back: after each deleted CacheResourceData row with a non-null
            // path, that path is inserted into DeletedCacheResources.
            sqlBuilder.Append("CREATE TRIGGER CacheResourceDataDeleted AFTER DELETE ON CacheResourceData FOR EACH ROW WHEN OLD.path NOT NULL BEGIN  INSERT INTO DeletedCacheResources (path) values (OLD.path); END;");
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder.ToString(), _webAppCache))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Create To delete sql
        /// </summary>
        /// <param name="AppCacheList"></param>
        /// <param name="decideType"></param>
        /// <returns></returns>
        private string CreateDeleteWhereSql(List<CacheGroupsModel> AppCacheList, string decideType)
        {
            string createSql = "";
            if (AppCacheList != null && AppCacheList.Count > 0)
            {
                StringBuilder idSqlBuilder = new StringBuilder();

                // decideType "Cache" selects CacheId, and any other value selects GroupsId; for
                // example, ids 3 and 7 give "3,7". A null or empty list returns an empty string.
                foreach (var item in AppCacheList)
                {
                    if (decideType == "Cache")
                    {
                        idSqlBuilder.Append(item.CacheId);
                    }
                    else
                    {
                        idSqlBuilder.Append(item.GroupsId);
                    }
                    idSqlBuilder.Append(",");
                }
                createSql = idSqlBuilder.ToString();
                idSqlBuilder.Clear();
                if (!string.IsNullOrEmpty(createSql))
                {
                    createSql = createSql.Remove(createSql.Length - 1, 1);
                }
            }
            return createSql;
        }

        /// <summary>
        /// Update Sqlite_sequence table information
        /// </summary>
        /// <param name="IsGroups"></param>
        private void UpdateSqlite_sequenceContent(bool IsGroups)
        {
            if (IsGroups)
            {
                StringBuilder sqlBuilder = new StringBuilder();
                // Sets each table's sqlite_sequence counter to its current largest id, so
                // AUTOINCREMENT next hands out max(id)+1 rather than continuing past removed rows.
                // IsGroups false skips the two group-level tables.
                sqlBuilder.Append("UPDATE sqlite_sequence SET seq=(SELECT max(id) FROM CacheGroups) where name='CacheGroups'");
                using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder.ToString(), _webAppCache))
                {
                    cmd.ExecuteNonQuery();
                }
                StringBuilder sqlBuilder2 = new StringBuilder();
                sqlBuilder2.Append("UPDATE sqlite_sequence SET seq=(SELECT max(id) FROM Caches) where name='Caches'");
                using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder2.ToString(), _webAppCache))
                {
                    cmd.ExecuteNonQuery();
                }
            }

            // The two resource tables are reset on every call.
            StringBuilder sqlBuilder3 = new StringBuilder();
            sqlBuilder3.Append("UPDATE sqlite_sequence SET seq=(SELECT max(id) FROM CacheResourceData) where name='CacheResourceData'");
            using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder3.ToString(), _webAppCache))
            {
                cmd.ExecuteNonQuery();
            }
            StringBuilder sqlBuilder4 = new StringBuilder();
            sqlBuilder4.Append("UPDATE sqlite_sequence SET seq=(SELECT max(id) FROM CacheResources) where name='CacheResources'");
            using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder4.ToString(), _webAppCache))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// update Origins table information
        /// </summary>
        private void UpdateOriginsContent()
        {
            if (CheckTableNameisExist("Origins"))
            {
                StringBuilder sqlBuilder = new StringBuilder();
                // Removes Origins rows whose origin no longer has any CacheGroups row, keeping
                // Origins in step after groups are deleted.
                sqlBuilder.Append("Delete from Origins where origin not in (SELECT origin FROM CacheGroups)");
                using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder.ToString(), _webAppCache))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// DElete WebCache
        /// </summary>
        /// <param name="CacheList"></param>
        public bool DeleteIos7BelowCacheContent(List<CacheGroupsModel> CacheList)
        {
            bool result = false;
            if (CacheList == null || CacheList.Count == 0)
            {
                return result;
            }
            if (ConnDatabase())
            {
                // The trigger is dropped once for the whole batch. It is recreated after the loop,
                // together with the Origins and sequence updates, before the connection is closed.
                RemoveTrigger();
                _currCount = 0;
                _totalCount = CacheList.Count;
                foreach (var deleteItem in CacheList)
                {
                    if (IsSkip)
                    {
                        CleanFailInfo cfInfo = new CleanFailInfo();
                        cfInfo.FileName = deleteItem.Origin;
                        cfInfo.FileSize = deleteItem.CacheSize;
                        cfInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                        CleanFailedEvent(cfInfo);
                        continue;
                    }

                    try
                    {
                        // null IsChecked means a partial selection, so only the checked resources'
                        // CacheEntries rows go. true removes the Caches row and then its
                        // CacheGroups row. false only advances progress.
                        if (deleteItem.IsChecked == null)
                        {
                            if (deleteItem.ResourceDataList != null && deleteItem.ResourceDataList.Count > 0)
                            {
                                DeleteResourceData(deleteItem);
                            }
                        }
                        else if (Convert.ToBoolean(deleteItem.IsChecked))
                        {
                            StringBuilder sqlBuilder = new StringBuilder();
                            sqlBuilder.Append("DELETE FROM Caches where id =");
                            sqlBuilder.Append(deleteItem.CacheId);
                            int rel = 0;
                            using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder.ToString(), _webAppCache))
                            {
                                try
                                {
                                    rel = cmd.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    rel = 0;
                                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                                }
                            }
                            // The group row is deleted only after its Caches row was removed. Size
                            // and count are reported on that first success even if the group
                            // delete fails.
                            if (rel > 0)
                            {
                                StringBuilder sqlBuilder2 = new StringBuilder();
                                sqlBuilder2.Append("DELETE FROM CacheGroups where id =");
                                sqlBuilder2.Append(deleteItem.GroupsId);
                                using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder2.ToString(), _webAppCache))
                                {
                                    try
                                    {
                                        rel = cmd.ExecuteNonQuery();
                                    }
                                    catch (Exception ex)
                                    {
                                        rel = 0;
                                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                                    }
                                }
                                NoticeDeepCleanSizeAndCountEvent(deleteItem.CacheSize, deleteItem.CacheCount);
                            }
                            else
                            {
                                CleanFailInfo cfInfo = new CleanFailInfo();
                                cfInfo.FileName = deleteItem.Origin;
                                cfInfo.FileSize = deleteItem.CacheSize;
                                cfInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                                CleanFailedEvent(cfInfo);
                            }
                        }

                        NoticeCallMessageEvent(deleteItem.Origin);

                        _currCount++;
                        double progressValue = ((double)_currCount) / _totalCount * 100;
                        NoticeProgressEvent(progressValue);
                    }
                    catch (Exception ex)
                    {
                        CleanFailInfo cfInfo = new CleanFailInfo();
                        cfInfo.FileName = deleteItem.Origin;
                        cfInfo.FileSize = deleteItem.CacheSize;
                        cfInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");
                        CleanFailedEvent(cfInfo);
                        LogMessager.WriteInfo(ex.ToString());
                    }
                }

                // These steps run once after the loop, on the connection opened at the start.
                UpdateOriginsContent();
                UpdateSqlite_sequenceContent(true);
                CreateTrigger();

                CloseDataBase();
            }
            return result;
        }

        /// <summary>
        /// Delete cache resource
        /// </summary>
        /// <param name="CacheItem"></param>
        private void DeleteResourceData(CacheGroupsModel CacheItem)
        {
            int _deleteCount = 0;
            long _deleteSize = 0;
            string idList = "";
            // Only checked resources are collected, and their CacheResources ids are joined; for
            // example, 12 and 15 give "12,15". The statement touches only CacheEntries rows.
            foreach (var resourceItem in CacheItem.ResourceDataList)
            {
                if (resourceItem.IsChecked)
                {
                    _deleteCount = _deleteCount + 1;
                    _deleteSize += resourceItem.FileSize;
                    idList += resourceItem.ResourceId.ToString() + ",";
                }
            }
            if (!string.IsNullOrEmpty(idList))
            {
                idList = idList.Remove(idList.Length - 1, 1);
            }
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.Append("DELETE FROM CacheEntries WHERE resource in (");
            sqlBuilder.Append(idList);
            sqlBuilder.Append(")");
            int result = 0;

            using (SQLiteCommand cmd = new SQLiteCommand(sqlBuilder.ToString(), _webAppCache))
            {
                try
                {
                    result = cmd.ExecuteNonQuery();
                    // Zero removed rows is reported as a not-exist failure for the item; an
                    // exception is only logged.
                    if (result <= 0)
                    {
                        CleanFailInfo cfInfo = new CleanFailInfo();
                        cfInfo.FileName = CacheItem.Origin;
                        cfInfo.FileSize = CacheItem.CacheSize;
                        cfInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                        CleanFailedEvent(cfInfo);
                    }
                }
                catch (Exception ex)
                {
                    result = 0;
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                }
            }


            if (result > 0)
            {
                NoticeDeepCleanSizeAndCountEvent(_deleteSize, _deleteCount);
            }
        }
        #endregion
    }
}
