/*
 * Creates or drops SQLite triggers that keep two cached counters in step with their child rows:
 * ZASSETSCOUNT on ZPHOTOSHIGHLIGHT follows ZGENERICASSET, and ZFACECOUNT on ZPERSON follows
 * ZDETECTEDFACE. Every trigger method runs the same way. The caller's command gets a DROP or
 * CREATE statement depending on isRemove, and the method runs it and returns the ExecuteNonQuery
 * result, or -1 after logging an exception. The partial class also holds per-instance dictionaries
 * of pending remove, move and replace work. Three plain model classes describe the entries in
 * those lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows;
using System.Diagnostics;
using System.ServiceModel;

using System.Data.SQLite;


using ToolsHelper.SysLog;
using System.Collections.Concurrent;

namespace PhoneCleanView.DataAccess.QuickClean.PhotoClean
{
    public partial class PhotoDBTool
    {
        #region SQLiteTrigger
        /// <summary>
        /// Fires when an asset that was counted stops being counted: it had ZHIDDEN 0 and
        /// ZTRASHEDSTATE 0, and one of the two flags changed. For example, ZHIDDEN going from 0 to
        /// 1 with the highlight unchanged takes one off that highlight's count. Rows whose
        /// highlight also changed are excluded by the last WHEN clause. The caller must have set
        /// targetCmd's connection; this method only sets CommandText and runs it.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, Boolean isRemove)
        {
            Int32 sqlResult = 0;
            StringBuilder sqlCmd = new StringBuilder();
            // DROP TRIGGER has no IF EXISTS here, so dropping a trigger that is absent throws, is
            // caught below, and gives -1.
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_DECREMENT ");
                sqlCmd.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_DECREMENT");
                targetCmd.CommandText = sqlCmd.ToString();
            }
            else
            {
                // MAX(0, IFNULL(ZASSETSCOUNT,0) - 1) clamps at zero: a count of 5 becomes 4, and a
                // NULL or 0 count becomes MAX(0,-1) = 0, so the counter never goes negative. The
                // body calls NSCoreDataTriggerUpdateAffectedObjectValue, which is not built into
                // SQLite, so any statement that fires this trigger fails unless the connection has
                // a function by that name registered.
                sqlCmd.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_DECREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZGENERICASSET FOR EACH ROW WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (OLD.ZHIGHLIGHTBEINGASSETS == NEW.ZHIGHLIGHTBEINGASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = MAX(0,IFNULL(ZASSETSCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = sqlCmd.ToString();
            }
            // CREATE TRIGGER has no IF NOT EXISTS, so creating a trigger that already exists also
            // ends in the catch and returns -1. Callers should test for -1 rather than expect a
            // positive row count.
            try
            {
                sqlResult = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // -1 is the only failure signal; the exception is logged and not rethrown, so a
                // failed drop or create does not stop the caller.
                sqlResult = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return sqlResult;
        }


        /// <summary>
        /// Adds one to the highlight count when a new asset row arrives that is neither hidden nor
        /// trashed. If the new row's ZHIGHLIGHTBEINGASSETS is NULL, the WHERE matches no highlight
        /// and nothing changes.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, Boolean isRemove)
        {
            Int32 sqlResult = 0;
            StringBuilder sqlCmd = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_INSERT_INCREMENT ");
                sqlCmd.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_INSERT_INCREMENT");
                targetCmd.CommandText = sqlCmd.ToString();
            }
            else
            {
                // IFNULL treats a NULL count as 0, so a highlight with no count yet goes to 1 on
                // its first visible asset.
                sqlCmd.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_INSERT_INCREMENT AFTER INSERT ON ZGENERICASSET FOR EACH ROW WHEN NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = IFNULL(ZASSETSCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = sqlCmd.ToString();
            }
            try
            {
                sqlResult = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                sqlResult = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return sqlResult;
        }


        /// <summary>
        /// Takes one off the highlight count when a deleted asset had been counted, meaning it was
        /// not hidden and not trashed at deletion. Hidden or trashed rows were already uncounted,
        /// so deleting them leaves the count alone.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, Boolean isRemove)
        {
            Int32 sqlResult = 0;
            StringBuilder sqlCmd = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_DELETE_DECREMENT ");
                sqlCmd.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_DELETE_DECREMENT");
                targetCmd.CommandText = sqlCmd.ToString();
            }
            else
            {
                // Uses the same zero clamp as the update-decrement trigger, and it keys on OLD
                // values because NEW does not exist in a delete trigger.
                sqlCmd.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_DELETE_DECREMENT AFTER DELETE ON ZGENERICASSET FOR EACH ROW WHEN OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = MAX(0,IFNULL(ZASSETSCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = sqlCmd.ToString();
            }
            try
            {
                sqlResult = targetCmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                sqlResult = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return sqlResult;
        }
        /// <summary>
        /// Takes one off a person's ZFACECOUNT when a deleted face had been counted, that is
        /// ZHIDDEN 0 and ZASSETVISIBLE 1. For example, deleting a face with ZHIDDEN 1 leaves the
        /// count as it was.
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, Boolean isRemove)
        {
            Int32 sqlResult = 0;
            StringBuilder sqlCmd = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT ");
                sqlCmd.Append(@"DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT");
                targetCmd.CommandText = sqlCmd.ToString();
            }
            else
            {
                // A face with no person has OLD.ZPERSON NULL, so the WHERE matches no ZPERSON row
                // and the count update does nothing.
                sqlCmd.Append(@"CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT AFTER DELETE ON ZDETECTEDFACE FOR EACH ROW WHEN OLD.ZHIDDEN == 0 AND OLD.ZASSETVISIBLE == 1 BEGIN UPDATE ZPERSON SET ZFACECOUNT = MAX(0,IFNULL(ZFACECOUNT,0) - 1) WHERE OLD.ZPERSON = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = OLD.ZPERSON; END");
                targetCmd.CommandText = sqlCmd.ToString();
            }
            try
            {
                sqlResult = targetCmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                sqlResult = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return sqlResult;
        }


        /// <summary>
        /// Adds one to the owning person's count when a new face row is not hidden and its asset is
        /// visible. This is the insert-side pair of the delete trigger above and uses the same
        /// visibility test.
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, Boolean isRemove)
        {
            Int32 sqlResult = 0;
            StringBuilder sqlCmd = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT ");
                sqlCmd.Append(@"DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT");
                targetCmd.CommandText = sqlCmd.ToString();
            }
            else
            {
                // IFNULL starts a NULL counter from 0, so a person's first counted face sets
                // ZFACECOUNT to 1.
                sqlCmd.Append(@"CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT AFTER INSERT ON ZDETECTEDFACE FOR EACH ROW WHEN NEW.ZHIDDEN == 0 AND NEW.ZASSETVISIBLE == 1 BEGIN UPDATE ZPERSON SET ZFACECOUNT = IFNULL(ZFACECOUNT,0) + 1 WHERE NEW.ZPERSON = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = NEW.ZPERSON; END");
                targetCmd.CommandText = sqlCmd.ToString();
            }
            try
            {
                sqlResult = targetCmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                sqlResult = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return sqlResult;
        }


        /// <summary>
        /// Fires when a counted face (ZHIDDEN 0, ZASSETVISIBLE 1) has either flag changed while
        /// ZPERSON stays the same. For example, ZASSETVISIBLE going from 1 to 0 takes one off that
        /// person. Changes of person are left to the ZPERSON update triggers further down.
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, Boolean isRemove)
        {
            Int32 sqlResult = 0;
            StringBuilder sqlCmd = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT ");
                sqlCmd.Append(@"DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT");
                targetCmd.CommandText = sqlCmd.ToString();
            }
            else
            {
                // The OLD test plus a changed flag means the face has just left the counted state,
                // because both flags started at their counted values.
                sqlCmd.Append(@"CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT AFTER UPDATE OF ZHIDDEN, ZASSETVISIBLE ON ZDETECTEDFACE FOR EACH ROW WHEN (OLD.ZHIDDEN == 0 AND OLD.ZASSETVISIBLE == 1) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZASSETVISIBLE != OLD.ZASSETVISIBLE) AND (OLD.ZPERSON == NEW.ZPERSON) BEGIN UPDATE ZPERSON SET ZFACECOUNT = MAX(0,IFNULL(ZFACECOUNT,0) - 1) WHERE OLD.ZPERSON = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = NEW.ZPERSON; END");
                targetCmd.CommandText = sqlCmd.ToString();
            }
            try
            {
                sqlResult = targetCmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                sqlResult = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return sqlResult;
        }


        /// <summary>
        /// The mirror of the update-decrement trigger: fires when a face becomes counted because a
        /// flag changed and the person did not. For example, ZHIDDEN going from 1 to 0 with
        /// ZASSETVISIBLE 1 adds one.
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, Boolean isRemove)
        {
            Int32 sqlResult = 0;
            StringBuilder sqlCmd = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT ");
                sqlCmd.Append(@"DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT");
                targetCmd.CommandText = sqlCmd.ToString();
            }
            else
            {
                // Without the NEW.ZPERSON == OLD.ZPERSON clause, a row that changed both person
                // and a flag would be counted here and again by the ZPERSON update-increment
                // trigger.
                sqlCmd.Append(@"CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT AFTER UPDATE OF ZHIDDEN, ZASSETVISIBLE ON ZDETECTEDFACE FOR EACH ROW WHEN (NEW.ZHIDDEN == 0 AND NEW.ZASSETVISIBLE == 1) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZASSETVISIBLE != OLD.ZASSETVISIBLE) AND (NEW.ZPERSON == OLD.ZPERSON) BEGIN UPDATE ZPERSON SET ZFACECOUNT = IFNULL(ZFACECOUNT,0) + 1 WHERE NEW.ZPERSON = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = NEW.ZPERSON; END");
                targetCmd.CommandText = sqlCmd.ToString();
            }
            try
            {
                sqlResult = targetCmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                sqlResult = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return sqlResult;
        }


        /// <summary>
        /// When a ZPERSON row is inserted, its ZFACECOUNT is recomputed from scratch instead of
        /// being incremented. It counts existing ZDETECTEDFACE rows pointing at the new key that
        /// are not hidden and have a visible asset. For example, three faces for the new key with
        /// one hidden gives 2.
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, Boolean isRemove)
        {
            Int32 sqlResult = 0;
            StringBuilder sqlCmd = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT ");
                sqlCmd.Append(@"DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT");
                targetCmd.CommandText = sqlCmd.ToString();
            }
            else
            {
                // The inner WHERE uses NEW.Z_PK, the key just assigned to the inserted person, so
                // faces linked before the person row existed are picked up.
                sqlCmd.Append(@"CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT AFTER INSERT ON ZPERSON FOR EACH ROW BEGIN UPDATE ZPERSON SET ZFACECOUNT = (SELECT COUNT(Z_PK) FROM ZDETECTEDFACE WHERE (ZPERSON = NEW.Z_PK) AND (ZHIDDEN == 0 AND ZASSETVISIBLE == 1)) WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = NEW.Z_PK; END;");
                targetCmd.CommandText = sqlCmd.ToString();
            }
            try
            {
                sqlResult = targetCmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                sqlResult = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return sqlResult;
        }


        /// <summary>
        /// Moves a counted face off its old person: it fires when ZPERSON is cleared or changed on
        /// a face with ZHIDDEN 0 and ZASSETVISIBLE 1. There is no FOR EACH ROW, but SQLite triggers
        /// are row-level anyway.
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, Boolean isRemove)
        {
            Int32 sqlResult = 0;
            StringBuilder sqlCmd = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT ");
                sqlCmd.Append(@"DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT");
                targetCmd.CommandText = sqlCmd.ToString();
            }
            else
            {
                // NEW.ZPERSON != OLD.ZPERSON evaluates to NULL when either side is NULL, so
                // clearing a person from 7 to NULL is caught only by the explicit IS NOT NULL / IS
                // NULL branch, which takes one off person 7. A change from NULL to 7 has no old
                // person and does not fire here.
                sqlCmd.Append(@"CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT AFTER UPDATE OF ZPERSON ON ZDETECTEDFACE WHEN (OLD.ZHIDDEN == 0 AND OLD.ZASSETVISIBLE == 1) AND ((OLD.ZPERSON IS NOT NULL AND NEW.ZPERSON IS NULL) OR (NEW.ZPERSON != OLD.ZPERSON)) BEGIN UPDATE ZPERSON SET ZFACECOUNT = MAX(0,IFNULL(ZFACECOUNT,0) - 1) WHERE Z_PK = OLD.ZPERSON; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = OLD.ZPERSON; END");
                targetCmd.CommandText = sqlCmd.ToString();
            }
            try
            {
                sqlResult = targetCmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                sqlResult = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return sqlResult;
        }


        /// <summary>
        /// Adds one to the new person when a counted face gains a person or switches to another
        /// one. For example, a change from 7 to 9 fires this trigger for person 9 and the decrement
        /// trigger above for person 7.
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, Boolean isRemove)
        {
            Int32 sqlResult = 0;
            StringBuilder sqlCmd = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT ");
                sqlCmd.Append(@"DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT");
                targetCmd.CommandText = sqlCmd.ToString();
            }
            else
            {
                // The NEW.ZPERSON IS NOT NULL AND OLD.ZPERSON IS NULL branch covers assigning a
                // person to an unassigned face, which the != comparison alone misses because it
                // yields NULL.
                sqlCmd.Append(@"CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT AFTER UPDATE OF ZPERSON ON ZDETECTEDFACE WHEN (NEW.ZHIDDEN == 0 AND NEW.ZASSETVISIBLE == 1) AND ((NEW.ZPERSON IS NOT NULL AND OLD.ZPERSON IS NULL) OR (NEW.ZPERSON != OLD.ZPERSON)) BEGIN UPDATE ZPERSON SET ZFACECOUNT = IFNULL(ZFACECOUNT,0) + 1 WHERE Z_PK = NEW.ZPERSON; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = NEW.ZPERSON; END");
                targetCmd.CommandText = sqlCmd.ToString();
            }
            try
            {
                sqlResult = targetCmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                sqlResult = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return sqlResult;
        }
        #endregion
        /// <summary>
        /// This lock is an instance field, so it only excludes callers that lock on the same
        /// PhotoDBTool object, not the static trigger methods by themselves.
        /// </summary>
        private Object dblock = new Object();
        #region 存储需要操作的数据
        /// <summary>
        /// Keyed by string to DBPathModel; as a plain Dictionary it is not thread-safe, so
        /// concurrent access needs the lock above.
        /// </summary>
        Dictionary<string, DBPathModel> _localDBDict = new Dictionary<string, DBPathModel>();
        #endregion
        /// <summary>
        /// Each key maps to a list of pending removals, so several files can queue under one key;
        /// the move and replace dictionaries below work the same way.
        /// </summary>
        Dictionary<string, List<RemoveFileModel>> _removePhotoPath = new Dictionary<string, List<RemoveFileModel>>();
        Dictionary<string, List<MoveFileModel>> _movePhotoPath = new Dictionary<string, List<MoveFileModel>>();
        Dictionary<string, List<ReplaceFileModel>> _replacePhoto = new Dictionary<string, List<ReplaceFileModel>>();
    }

    /// <summary>
    /// A plain holder for one file to remove: a type tag and a path, both defaulting to an empty
    /// string rather than null.
    /// </summary>
    public class RemoveFileModel
    {
        string _removeFileType = "";
        public string RemoveFileType
        {
            get { return _removeFileType; }
            set { _removeFileType = value; }
        }
        string _removeFilePath = "";
        public string RemoveFilePath
        {
            get { return _removeFilePath; }
            set { _removeFilePath = value; }
        }
    }

    /// <summary>
    /// A plain holder for one file move, with a type tag, a source path and a destination path,
    /// each defaulting to an empty string.
    /// </summary>
    public class MoveFileModel
    {
        string _moveFileType = "";
        public string MoveFileType
        {
            get { return _moveFileType; }
            set { _moveFileType = value; }
        }

        string _moveFileSourcePath = "";
        public string MoveFileSourcePath
        {
            get { return _moveFileSourcePath; }
            set { _moveFileSourcePath = value; }
        }
        string _moveFilePath = "";
        public string MoveFilePath
        {
            get { return _moveFilePath; }
            set { _moveFilePath = value; }
        }
    }

    /// <summary>
    /// A plain holder for replacing a file with in-memory bytes. Unlike the other two models, its
    /// byte array and target path start as null, so readers must handle an unset value.
    /// </summary>
    public class ReplaceFileModel
    {
        string _moveFileType = "";
        public string MoveFileType
        {
            get { return _moveFileType; }
            set { _moveFileType = value; }
        }
        /// <summary>
        /// The full replacement content, held in memory until it is written to TargetPath.
        /// </summary>
        private byte[] _replaceFileByte;

        public byte[] ReplaceFileByte
        {
            get { return _replaceFileByte; }
            set { _replaceFileByte = value; }
        }
        private string _targetPath;

        public string TargetPath
        {
            get { return _targetPath; }
            set { _targetPath = value; }
        }
    }
}
