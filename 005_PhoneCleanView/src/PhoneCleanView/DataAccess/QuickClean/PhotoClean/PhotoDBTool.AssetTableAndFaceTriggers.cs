using System;
using System.Data.SQLite;
using System.IO;
using System.Text;
using SysLog = ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.QuickClean.PhotoClean
{
    public partial class PhotoDBTool
    {
        /// <summary>
        /// Finds the photo assets table and the name of its second column. tableName is set only
        /// when a match is found and is cleared on any failure. columnName is left as passed in
        /// when the lookup fails or finds nothing, so callers should check both values.
        /// </summary>
        private void QueryASSETSTableInfo(SQLiteConnection _dbConnection, ref string tableName, ref string columnName)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(_dbConnection))
            {
                try
                {
                    // In SQLite, LIKE ignores case for ASCII letters, so this also matches names
                    // ending in "assets". It can return indexes and triggers as well as tables,
                    // which is why the loop below filters the results by prefix.
                    cmd.CommandText = "select name from sqlite_master where name like '%ASSETS'";
                    using (SQLiteDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            var name = dr["name"] != null ? dr["name"].ToString() : "";

                            // Only the first name starting with "z_" (in any case) is used. Names
                            // without that prefix are skipped even if they end in ASSETS.
                            if (!string.IsNullOrEmpty(name) && name.ToLower().StartsWith("z_"))
                            {
                                tableName = name;
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed query clears any value the caller passed in, so the column lookup
                    // below is skipped.
                    tableName = "";
                    ToolsHelper.SysLog.LogMessager.WriteInfo("sqlite_master ASSETS Table Exception:" + ex.Message + " \r\n StackTrace:" + ex.StackTrace);
                }
            }

            if (!string.IsNullOrEmpty(tableName))
            {
                using (SQLiteCommand cmd = new SQLiteCommand(_dbConnection))
                {
                    try
                    {
                        // The table name is wrapped in double quotes with any inner quotes
                        // doubled, so a name such as a"b becomes "a""b" and is read as a single
                        // identifier.
                        cmd.CommandText = "PRAGMA table_info(\"" + tableName.Replace("\"", "\"\"") + "\")";
                        using (SQLiteDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                // cid is the zero-based position of the column in the table. A row
                                // with a null cid is treated as position 0 and never matches.
                                var cidCode = dr["cid"] != null ? Convert.ToInt32(dr["cid"]) : 0;

                                // Position 1 is the second declared column, because cid 0 is the
                                // first. The column order of the table decides which name is
                                // returned.
                                if (cidCode == 1)
                                {
                                    columnName = dr["name"] != null ? dr["name"].ToString() : "";
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure here also clears tableName, so callers treat a failed column
                        // lookup the same as a missing table.
                        tableName = "";
                        ToolsHelper.SysLog.LogMessager.WriteInfo("sqlite_master ASSETS Table Exception:" + ex.Message + " \r\n StackTrace:" + ex.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the local cache folder for one device and then its parent folder. All errors are
        /// logged and swallowed, so callers get no signal when a delete fails.
        /// </summary>
        public void CleanDataCaches(string serialNumber)
        {
            // A null or empty serial number does nothing. It cannot act as a dictionary key or a
            // folder name.
            if (string.IsNullOrEmpty(serialNumber))
            {
                return;
            }

            DBPathModel dbPathModel = null;
            if (_localDBDict.ContainsKey(serialNumber))
            {
                dbPathModel = _localDBDict[serialNumber];
            }

            // When the device has no cached entry, a new model is built only so the temp folder
            // path can be derived. It is not added to _localDBDict here.
            if (dbPathModel == null)
            {
                dbPathModel = new DBPathModel();
                this.CreatePhotoDataTempForder(dbPathModel, serialNumber);
            }

            string _iPhoneTempFolder = dbPathModel.TempFolderPath;
            if (!string.IsNullOrEmpty(_iPhoneTempFolder))
            {
                try
                {
                    // The parent folder is removed only when the device folder existed. If the
                    // device folder is already gone, a leftover parent folder is kept.
                    if (Directory.Exists(_iPhoneTempFolder))
                    {
                        // This is a recursive delete, so every file in the device cache goes,
                        // including any copied database that is still open elsewhere. A file that
                        // is still open makes the delete throw, and the catch below handles it.
                        Directory.Delete(_iPhoneTempFolder, true);
                        var parentFolder = Path.GetDirectoryName(_iPhoneTempFolder);
                        if (Directory.Exists(parentFolder))
                        {
                            // This also deletes everything else under the parent folder, not just
                            // this device's folder. Anything stored beside it there is lost.
                            Directory.Delete(parentFolder, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("clean quick database caches exception:" + ex.Message);
                }

            }
        }
        #region iOS13格林兰系统系列机型，设计删除ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT


        /// <summary>
        /// 创建ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT触发器
        /// </summary>
        /// <param name="targetCmd">要执行的cmd</param>
        /// <param name="isRemove">是否删除 true删除 false创建</param>
        ///  USE SQL 
        ///     DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT 【删除触发器】
        ///
        ///     CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT AFTER DELETE ON ZASSET FOR EACH ROW 
        ///                         WHEN OLD.ZTRASHEDSTATE == 0 AND OLD.ZVISIBILITYSTATE == 0 AND OLD.ZHIDDEN == 0
        /// BEGIN 
        /// 	UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = MAX(0,IFNULL(ZASSETVISIBLE,0) - 1) WHERE OLD.Z_PK = ZASSET; 
        /// 	SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = OLD.Z_PK;
        /// END
        /// 

        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            //执行结果
            int reuslt = 0;
            //创建sql字符串，开始创建触发器
            StringBuilder stringSql = new StringBuilder();
            // Each trigger helper in this file follows the same pattern. It returns
            // ExecuteNonQuery's result, or -1 after logging the exception. The command's
            // connection and any transaction belong to the caller.
            if (isRemove)
            {//执行删除的sql
                ToolsHelper.SysLog.LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT");
                // There is no IF EXISTS clause, so dropping a trigger that is absent throws. The
                // method then returns -1, and the drop counts as failed.
                stringSql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT");
                targetCmd.CommandText = stringSql.ToString();
            }
            else
            {
                // MAX(0, ...) keeps the count from going below zero. For example, a value of 0 or
                // null stays 0 instead of becoming -1. The trigger fires only for a row that was
                // counted as visible: not trashed, not hidden, visibility state 0.
                stringSql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT AFTER DELETE ON ZASSET FOR EACH ROW WHEN OLD.ZTRASHEDSTATE == 0 AND OLD.ZVISIBILITYSTATE == 0 AND OLD.ZHIDDEN == 0 BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = MAX(0,IFNULL(ZASSETVISIBLE,0) - 1) WHERE OLD.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = OLD.Z_PK; END;");
                targetCmd.CommandText = stringSql.ToString();
            }
            try
            {
                // This throws if a trigger with the same name already exists when creating, or is
                // missing when dropping. Either case comes back as -1.
                reuslt = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                reuslt = -1;
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
            }

            return reuslt;
        }


        /// <summary>
        /// 创建ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT触发器
        /// </summary>
        /// <param name="targetCmd">要执行的cmd</param>
        /// <param name="isRemove">是否删除 true删除 false创建</param>
        ///  USE SQL 
        ///     DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT 【删除触发器】
        ///
        ///     CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT AFTER INSERT ON ZASSET FOR EACH ROW 
        ///                         WHEN NEW.ZTRASHEDSTATE == 0 AND NEW.ZVISIBILITYSTATE == 0 AND NEW.ZHIDDEN == 0
        /// BEGIN 
        ///     UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = IFNULL(ZASSETVISIBLE,0) + 1 WHERE NEW.Z_PK = ZASSET; 
        ///     SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK;
        /// END
        /// 

        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            //执行结果
            int reuslt = 0;
            //创建sql字符串，开始创建触发器
            StringBuilder stringSql = new StringBuilder();
            if (isRemove)
            {//执行删除的sql
                ToolsHelper.SysLog.LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT");
                stringSql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT");
                targetCmd.CommandText = stringSql.ToString();
            }
            else
            {
                // This is the mirror of the delete trigger. IFNULL treats a null count as 0, so a
                // first visible asset gives 1. If this rule changes, the decrement triggers must
                // change with it, or the counts drift apart.
                stringSql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT AFTER INSERT ON ZASSET FOR EACH ROW WHEN NEW.ZTRASHEDSTATE == 0 AND NEW.ZVISIBILITYSTATE == 0 AND NEW.ZHIDDEN == 0 BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = IFNULL(ZASSETVISIBLE,0) + 1 WHERE NEW.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK; END;");
                targetCmd.CommandText = stringSql.ToString();
            }
            try
            {
                reuslt = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                reuslt = -1;
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
            }

            return reuslt;
        }

        /// <summary>
        /// 创建ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT触发器
        /// </summary>
        /// <param name="targetCmd">要执行的cmd</param>
        /// <param name="isRemove">是否删除 true删除 false创建</param>
        ///DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT
        ///
        ///CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT AFTER UPDATE OF ZTRASHEDSTATE, ZVISIBILITYSTATE, ZHIDDEN ON ZASSET FOR EACH ROW
        ///    WHEN (OLD.ZTRASHEDSTATE == 0 AND OLD.ZVISIBILITYSTATE == 0 AND OLD.ZHIDDEN == 0) AND (NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE OR NEW.ZVISIBILITYSTATE != OLD.ZVISIBILITYSTATE OR NEW.ZHIDDEN != OLD.ZHIDDEN)
        ///
        ///    BEGIN 
        ///        UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = MAX(0,IFNULL(ZASSETVISIBLE,0) - 1) WHERE OLD.Z_PK = ZASSET; 
        ///        SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK;
        ///END
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            //执行结果
            int reuslt = 0;
            //创建sql字符串，开始创建触发器
            StringBuilder stringSql = new StringBuilder();
            if (isRemove)
            {//执行删除的sql
                ToolsHelper.SysLog.LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT");
                stringSql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT");
                targetCmd.CommandText = stringSql.ToString();
            }
            else
            {
                // The trigger fires only when one of the three listed columns is written and the
                // row goes from visible to not visible. An update that keeps all three values the
                // same does not fire it.
                stringSql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT AFTER UPDATE OF ZTRASHEDSTATE, ZVISIBILITYSTATE, ZHIDDEN ON ZASSET FOR EACH ROW WHEN (OLD.ZTRASHEDSTATE == 0 AND OLD.ZVISIBILITYSTATE == 0 AND OLD.ZHIDDEN == 0) AND (NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE OR NEW.ZVISIBILITYSTATE != OLD.ZVISIBILITYSTATE OR NEW.ZHIDDEN != OLD.ZHIDDEN) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = MAX(0,IFNULL(ZASSETVISIBLE,0) - 1) WHERE OLD.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK; END;");
                targetCmd.CommandText = stringSql.ToString();
            }
            try
            {
                reuslt = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                reuslt = -1;
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
            }

            return reuslt;
        }

        /// <summary>
        /// 创建ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT触发器
        /// </summary>
        /// <param name="targetCmd">要执行的cmd</param>
        /// <param name="isRemove">是否删除 true删除 false创建</param>
        ///DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT
        ///
        ///CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT AFTER UPDATE OF ZTRASHEDSTATE, ZVISIBILITYSTATE, ZHIDDEN ON ZASSET FOR EACH ROW
        ///    WHEN (NEW.ZTRASHEDSTATE == 0 AND NEW.ZVISIBILITYSTATE == 0 AND NEW.ZHIDDEN == 0) AND (NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE OR NEW.ZVISIBILITYSTATE != OLD.ZVISIBILITYSTATE OR NEW.ZHIDDEN != OLD.ZHIDDEN)
        /// 
        ///    BEGIN 
        ///        UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = IFNULL(ZASSETVISIBLE,0) + 1 WHERE NEW.Z_PK = ZASSET; 
        ///        SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK;
        ///END
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            //执行结果
            int reuslt = 0;
            //创建sql字符串，开始创建触发器
            StringBuilder stringSql = new StringBuilder();
            if (isRemove)
            {//执行删除的sql
                ToolsHelper.SysLog.LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT ");
                stringSql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = stringSql.ToString();
            }
            else
            {
                // This fires when a row goes from not visible back to visible. Together with the
                // update-decrement trigger, each change in visibility moves the face count by
                // exactly one.
                stringSql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT AFTER UPDATE OF ZTRASHEDSTATE, ZVISIBILITYSTATE, ZHIDDEN ON ZASSET FOR EACH ROW WHEN (NEW.ZTRASHEDSTATE == 0 AND NEW.ZVISIBILITYSTATE == 0 AND NEW.ZHIDDEN == 0) AND (NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE OR NEW.ZVISIBILITYSTATE != OLD.ZVISIBILITYSTATE OR NEW.ZHIDDEN != OLD.ZHIDDEN) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = IFNULL(ZASSETVISIBLE,0) + 1 WHERE NEW.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK; END;");
                targetCmd.CommandText = stringSql.ToString();
            }
            try
            {
                reuslt = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                reuslt = -1;
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
            }

            return reuslt;
        }

        /// <summary>
        /// 创建ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT触发器
        /// </summary>
        /// <param name="targetCmd">要执行的cmd</param>
        /// <param name="isRemove">是否删除 true删除 false创建</param>
        ///DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT
        ///
        ///CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT AFTER UPDATE OF ZASSET ON ZDETECTEDFACE 
        /// WHEN ((NEW.ZASSET IS NOT NULL AND OLD.ZASSET IS NULL) OR (NEW.ZASSET != OLD.ZASSET)) 
        ///     BEGIN
        ///         UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = (SELECT COUNT(Z_PK) FROM ZASSET WHERE Z_PK = NEW.ZASSET AND (ZTRASHEDSTATE == 0 AND ZVISIBILITYSTATE == 0 AND ZHIDDEN == 0)) WHERE Z_PK = NEW.Z_PK;
        ///         SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE)FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; 
        /// END
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            //执行结果
            int reuslt = 0;
            //创建sql字符串，开始创建触发器
            StringBuilder stringSql = new StringBuilder();
            if (isRemove)
            {//执行删除的sql
                ToolsHelper.SysLog.LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT ");
                stringSql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = stringSql.ToString();
            }
            else
            {
                // In SQLite, a comparison with != gives null when either side is null. That is why
                // null-to-value is checked on its own. A change from a value to null is handled by
                // the UPDATE_TO_NULL trigger instead.
                stringSql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT AFTER UPDATE OF ZASSET ON ZDETECTEDFACE WHEN ((NEW.ZASSET IS NOT NULL AND OLD.ZASSET IS NULL) OR (NEW.ZASSET != OLD.ZASSET)) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = (SELECT COUNT(Z_PK) FROM ZASSET WHERE Z_PK = NEW.ZASSET AND (ZTRASHEDSTATE == 0 AND ZVISIBILITYSTATE == 0 AND ZHIDDEN == 0)) WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; END");
                targetCmd.CommandText = stringSql.ToString();
            }
            try
            {
                reuslt = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                reuslt = -1;
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
            }

            return reuslt;
        }


        /// <summary>
        /// 创建ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL触发器
        /// </summary>
        /// <param name="targetCmd">要执行的cmd</param>
        /// <param name="isRemove">是否删除 true删除 false创建</param>
        ///DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL
        ///
        ///CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL AFTER UPDATE OF ZASSET ON ZDETECTEDFACE 
        /// WHEN (NEW.ZASSET IS NULL AND OLD.ZASSET IS NOT NULL)
        /// BEGIN
        ///     UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = 0 WHERE Z_PK = NEW.Z_PK;
        ///     SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE)FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; 
        /// END
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            //执行结果
            int reuslt = 0;
            //创建sql字符串，开始创建触发器
            StringBuilder stringSql = new StringBuilder();
            if (isRemove)
            {//执行删除的sql
                ToolsHelper.SysLog.LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL ");
                stringSql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL");
                targetCmd.CommandText = stringSql.ToString();
            }
            else
            {
                // This sets the count to 0 when a face loses its asset. Together with the trigger
                // above, it covers every change of ZASSET.
                stringSql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL AFTER UPDATE OF ZASSET ON ZDETECTEDFACE WHEN (NEW.ZASSET IS NULL AND OLD.ZASSET IS NOT NULL) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = 0 WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; END");
                targetCmd.CommandText = stringSql.ToString();
            }
            try
            {
                reuslt = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                reuslt = -1;
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
            }

            return reuslt;
        }

        /// <summary>
        /// 创建ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT触发器
        /// </summary>
        /// <param name="targetCmd">要执行的cmd</param>
        /// <param name="isRemove">是否删除 true删除 false创建</param>
        ///DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT
        ///
        ///CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT AFTER INSERT ON ZDETECTEDFACE
        /// FOR EACH ROW
        ///BEGIN 
        ///    UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = (SELECT COUNT(Z_PK) FROM ZASSET WHERE (Z_PK = NEW.ZASSET) AND (ZTRASHEDSTATE == 0 AND ZVISIBILITYSTATE == 0 AND ZHIDDEN == 0)) WHERE Z_PK = NEW.Z_PK; 
        ///    SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE)FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; 
        ///END
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            //执行结果
            int reuslt = 0;
            //创建sql字符串，开始创建触发器
            StringBuilder stringSql = new StringBuilder();
            if (isRemove)
            {//执行删除的sql
                ToolsHelper.SysLog.LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT ");
                stringSql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT");
                targetCmd.CommandText = stringSql.ToString();
            }
            else
            {
                // This runs for every new face row. A face with a null ZASSET matches no asset and
                // gets 0.
                stringSql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT AFTER INSERT ON ZDETECTEDFACE FOR EACH ROW BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = (SELECT COUNT(Z_PK) FROM ZASSET WHERE (Z_PK = NEW.ZASSET) AND (ZTRASHEDSTATE == 0 AND ZVISIBILITYSTATE == 0 AND ZHIDDEN == 0)) WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; END");
                targetCmd.CommandText = stringSql.ToString();
            }
            try
            {
                reuslt = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                reuslt = -1;
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
            }

            return reuslt;
        }
        #endregion

        #region iOS14

        /// <summary>
        ///  创建ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT触发器
        /// </summary>
        /// <param name="targetCmd">要执行的cmd</param>
        /// <param name="isRemove">是否删除 true删除 false创建</param>
        ///DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT
        ///
        ///CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT
        ///         AFTER UPDATE OF ZHIGHLIGHTBEINGSUMMARYASSETS ON ZASSET
        /// WHEN (((NEW.ZHIDDEN == 0) AND (NEW.ZTRASHEDSTATE == 0))) 
        ///                        AND (((NEW.ZHIGHLIGHTBEINGSUMMARYASSETS IS NOT NULL AND OLD.ZHIGHLIGHTBEINGSUMMARYASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGSUMMARYASSETS != OLD.ZHIGHLIGHTBEINGSUMMARYASSETS)))
        ///BEGIN 
        ///    UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = IFNULL(ZSUMMARYCOUNT,0) + 1 WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; 
        ///    SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; 
        ///END
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            //执行结果
            int reuslt = 0;
            //创建sql字符串，开始创建触发器
            StringBuilder stringSql = new StringBuilder();
            if (isRemove)
            {//执行删除的sql
                ToolsHelper.SysLog.LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT ");
                stringSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT");
                targetCmd.CommandText = stringSql.ToString();
            }
            else
            {
                // SQL statements run from here and from the SQLite shell all call
                // NSCoreDataTriggerUpdateAffectedObjectValue. It must be registered on the
                // connection when the trigger fires, or the statement that fires it fails.
                stringSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGSUMMARYASSETS ON ZASSET WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND ((NEW.ZHIGHLIGHTBEINGSUMMARYASSETS IS NOT NULL AND OLD.ZHIGHLIGHTBEINGSUMMARYASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGSUMMARYASSETS != OLD.ZHIGHLIGHTBEINGSUMMARYASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = IFNULL(ZSUMMARYCOUNT,0) + 1 WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = stringSql.ToString();
            }
            try
            {
                reuslt = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                reuslt = -1;
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
            }

            return reuslt;
        }

        /// <summary>
        /// 创建ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT触发器
        /// </summary>
        /// <param name="targetCmd">要执行的cmd</param>
        /// <param name="isRemove">是否删除 true删除 false创建</param>
        ///DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT
        ///
        ///CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT
        /// AFTER UPDATE OF ZHIGHLIGHTBEINGSUMMARYASSETS ON ZASSET
        /// WHEN (((OLD.ZHIDDEN == 0) AND (OLD.ZTRASHEDSTATE == 0))) 
        ///                        AND (((OLD.ZHIGHLIGHTBEINGSUMMARYASSETS IS NOT NULL AND NEW.ZHIGHLIGHTBEINGSUMMARYASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGSUMMARYASSETS != OLD.ZHIGHLIGHTBEINGSUMMARYASSETS)))
        /// BEGIN
        ///    UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = MAX(0,IFNULL(ZSUMMARYCOUNT,0) - 1)  WHERE Z_PK = OLD.ZHIGHLIGHTBEINGSUMMARYASSETS; 
        ///    SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGSUMMARYASSETS; 
        ///END
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            //执行结果
            int reuslt = 0;
            //创建sql字符串，开始创建触发器
            StringBuilder stringSql = new StringBuilder();
            if (isRemove)
            {//执行删除的sql
                ToolsHelper.SysLog.LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT ");
                stringSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT");
                targetCmd.CommandText = stringSql.ToString();
            }
            else
            {
                // This decrements the highlight the asset left, using the OLD key. The count is
                // clamped at 0 as in the face triggers. Moving an asset from highlight A to
                // highlight B fires both this trigger and the increment trigger: A goes down by 1
                // and B goes up by 1.
                stringSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGSUMMARYASSETS ON ZASSET WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND ((OLD.ZHIGHLIGHTBEINGSUMMARYASSETS IS NOT NULL AND NEW.ZHIGHLIGHTBEINGSUMMARYASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGSUMMARYASSETS != OLD.ZHIGHLIGHTBEINGSUMMARYASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = MAX(0,IFNULL(ZSUMMARYCOUNT,0) - 1) WHERE Z_PK = OLD.ZHIGHLIGHTBEINGSUMMARYASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = stringSql.ToString();
            }
            try
            {
                reuslt = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                reuslt = -1;
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
            }

            return reuslt;
        }

        /// <summary>
        /// 创建ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_INCREMENT触发器
        /// </summary>
        /// <param name="targetCmd">要执行的cmd</param>
        /// <param name="isRemove">是否删除 true删除 false创建</param>
        ///DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_INCREMENT
        ///
        ///CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_INCREMENT AFTER UPDATE OF ZHIDDEN,ZTRASHEDSTATE ON ZASSET
        ///         FOR EACH ROW
        ///WHEN (((NEW.ZHIDDEN == 0) AND (NEW.ZTRASHEDSTATE == 0))) 
        ///                        AND (((NEW.ZHIDDEN != OLD.ZHIDDEN) OR (NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE)))
        ///                        AND (((NEW.ZHIGHLIGHTBEINGSUMMARYASSETS == OLD.ZHIGHLIGHTBEINGSUMMARYASSETS)))
        ///BEGIN
        ///    UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = IFNULL(ZSUMMARYCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGSUMMARYASSETS = Z_PK; 
        ///    SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; 
        ///END
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            //执行结果
            int reuslt = 0;
            //创建sql字符串，开始创建触发器
            StringBuilder stringSql = new StringBuilder();
            if (isRemove)
            {//执行删除的sql
                ToolsHelper.SysLog.LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_INCREMENT ");
                stringSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = stringSql.ToString();
            }
            else
            {
                // The count changes only when the hidden or trashed state changes and the
                // highlight stays the same. A change of highlight is left to the two triggers
                // above, so one update is not counted twice. If ZHIGHLIGHTBEINGSUMMARYASSETS is
                // null, == gives null, so the trigger does not fire.
                stringSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_INCREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZASSET FOR EACH ROW WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (NEW.ZHIGHLIGHTBEINGSUMMARYASSETS == OLD.ZHIGHLIGHTBEINGSUMMARYASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = IFNULL(ZSUMMARYCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGSUMMARYASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = stringSql.ToString();
            }
            try
            {
                reuslt = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                reuslt = -1;
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
            }

            return reuslt;
        }

        /// <summary>
        /// 创建ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_DECREMENT触发器
        /// </summary>
        /// <param name="targetCmd">要执行的cmd</param>
        /// <param name="isRemove">是否删除 true删除 false创建</param>
        ///DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_DECREMENT
        ///
        ///CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_DECREMENT AFTER UPDATE OF ZHIDDEN,ZTRASHEDSTATE ON ZASSET
        ///         FOR EACH ROW
        ///WHEN (((OLD.ZHIDDEN == 0) AND (OLD.ZTRASHEDSTATE == 0))) 
        ///                        AND (((NEW.ZHIDDEN != OLD.ZHIDDEN) OR (NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE)))
        ///                        AND (((OLD.ZHIGHLIGHTBEINGSUMMARYASSETS == NEW.ZHIGHLIGHTBEINGSUMMARYASSETS)))
        ///BEGIN
        ///    UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = MAX(0,IFNULL(ZSUMMARYCOUNT,0) - 1)  WHERE OLD.ZHIGHLIGHTBEINGSUMMARYASSETS = Z_PK; 
        ///    SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; 
        ///END
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            //执行结果
            int reuslt = 0;
            //创建sql字符串，开始创建触发器
            StringBuilder stringSql = new StringBuilder();
            if (isRemove)
            {//执行删除的sql
                ToolsHelper.SysLog.LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_DECREMENT ");
                stringSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_DECREMENT");
                targetCmd.CommandText = stringSql.ToString();
            }
            else
            {
                // This decrements the highlight by its OLD key. The value reported afterwards is
                // read by NEW key, which is the same key here because the condition requires it to
                // be unchanged.
                stringSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_DECREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZASSET FOR EACH ROW WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (OLD.ZHIGHLIGHTBEINGSUMMARYASSETS == NEW.ZHIGHLIGHTBEINGSUMMARYASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = MAX(0,IFNULL(ZSUMMARYCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGSUMMARYASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = stringSql.ToString();
            }
            try
            {
                // The CREATE and DROP helpers in this region must be paired by the caller. A
                // trigger that is dropped and never created again stops updating its count for all
                // later changes.
                reuslt = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                reuslt = -1;
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
            }

            return reuslt;
        }
        #endregion
    }
}
