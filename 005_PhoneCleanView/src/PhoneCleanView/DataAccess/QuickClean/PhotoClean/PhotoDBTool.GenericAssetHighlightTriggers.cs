/*
 * Creates or drops SQLite triggers on ZGENERICASSET that keep three per-highlight counters in
 * ZPHOTOSHIGHLIGHT (ZOVERVIEWCOUNT, ZEXTENDEDCOUNT and ZASSETSCOUNT) in step with asset inserts,
 * deletes, visibility changes and moves between highlights. An asset counts only while it is
 * visible, meaning ZHIDDEN and ZTRASHEDSTATE are both 0. Every method follows one pattern: build a
 * DROP or CREATE statement, put it on the caller's command, run it, and return the ExecuteNonQuery
 * result, or -1 after logging the exception. The methods share no state except the command they
 * are handed, whose CommandText each one overwrites. After changing a count, every trigger body
 * passes the new value to NSCoreDataTriggerUpdateAffectedObjectValue.
 */
using System;
using System.Windows;
using ToolsHelper;
using ToolsHelper.SysLog;
using System.Text;
using System.IO.Compression;
using System.Data.SQLite;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace PhoneCleanView.DataAccess.QuickClean.PhotoClean
{
    public partial class PhotoDBTool
    {
        // isRemove为true时，将已存在的trigger移除，否则创建trigger

        #region ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger
        // ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            // Holds 0 only until ExecuteNonQuery overwrites it. The catch below sets it to -1 so
            // the caller can tell a failure apart from a completed statement.
            int result = 0;

            StringBuilder sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_DECREMENT ");
                // There is no IF EXISTS, so dropping a trigger that is not present makes SQLite
                // raise an error. The catch below turns that error into -1 and an error log entry.
                sb.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_DECREMENT");

                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                sb.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_DECREMENT");
                // UPDATE OF limits firing to UPDATE statements whose SET list names ZHIDDEN or
                // ZTRASHEDSTATE. The WHEN clause then checks whether a value really changed.
                sb.Append(" AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZGENERICASSET");
                // Fires when a visible asset leaves the visible set. For example, OLD 0/0 to NEW
                // ZHIDDEN 1 fires, while 1/0 to 1/1 does not because the asset was never counted.
                sb.Append(" FOR EACH ROW WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0)");
                sb.Append(" AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE)");
                // With SQLite's ==, a NULL link on both sides yields NULL, so an asset with no
                // highlight never fires this. Updates that also change the link are left out.
                sb.Append(" AND (OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS == NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS)");
                // Clamps at zero. A count of 3 becomes 2, and a count of 0 or NULL becomes 0
                // rather than -1.
                sb.Append(" BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = MAX(0,IFNULL(ZOVERVIEWCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS = Z_PK;");
                // The SELECT runs the named SQL function with the fresh count. If the connection
                // that fires the trigger has no function by that name, the firing statement fails.
                // NEW is safe here because WHEN requires the link to be unchanged.
                sb.Append(" SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");

                targetCmd.CommandText = sb.ToString();
            }

            // Exceptions from either a CREATE or a DROP end here rather than reaching the caller.
            try
            {
                // Runs on the caller's command, so the connection and any open transaction belong
                // to the caller.
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                // The exception is logged and not rethrown, so the caller learns of the failure
                // only through the -1 return.
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return result;
        }
        #endregion

        #region ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger
        // ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            // Same result convention as above: the ExecuteNonQuery value on success, -1 on any
            // exception.
            int result = 0;

            StringBuilder sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_INSERT_INCREMENT ");
                // Also lacks IF EXISTS, so a missing trigger makes this return -1.
                sb.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_INSERT_INCREMENT");

                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                sb.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_INSERT_INCREMENT");
                // Only rows inserted visible are counted. IFNULL treats a count that was never set
                // as 0, so NULL becomes 1 and 4 becomes 5. Inserting with ZHIDDEN 1 leaves the
                // count alone.
                sb.Append(" AFTER INSERT ON ZGENERICASSET FOR EACH ROW WHEN NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = IFNULL(ZOVERVIEWCOUNT,0) + 1");
                // When the new asset has no overview highlight (NULL link), this WHERE matches no
                // row and nothing changes.
                sb.Append(" WHERE NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS = Z_PK;");
                // For a NULL link this SELECT also returns no row, so the function is not called.
                sb.Append(" SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");

                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                // CREATE has no IF NOT EXISTS, so creating a trigger that already exists fails and
                // yields -1.
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return result;
        }
        #endregion

        #region ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger
        // ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            // Same result convention: ExecuteNonQuery's value, or -1 on failure.
            int result = 0;

            StringBuilder sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_DELETE_DECREMENT ");
                // Dropping a trigger that is not present fails the same way and returns -1.
                sb.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_DELETE_DECREMENT");

                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                sb.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_DELETE_DECREMENT");
                // Only OLD exists in a DELETE trigger, so both the condition and the target row
                // come from the removed row.
                sb.Append(" AFTER DELETE ON ZGENERICASSET");
                // Only rows that were visible were counted, so only they decrement. Deleting a
                // hidden or trashed asset leaves the count as is. MAX keeps 0 from becoming -1.
                sb.Append(" FOR EACH ROW WHEN OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = MAX(0,IFNULL(ZOVERVIEWCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS = Z_PK;");
                // Reports the count of the highlight the deleted asset belonged to. No row matches
                // when that link was NULL.
                sb.Append(" SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");

                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                // Any SQLite error, such as a duplicate name on CREATE, ends in the catch below.
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return result;
        }
        #endregion

        #region ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT_Trigger
        // ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT_Trigger
        private static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            // Same result convention: ExecuteNonQuery's value, or -1 on failure.
            int result = 0;

            StringBuilder sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT ");
                sb.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT");

                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                sb.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT");
                // Fires when an UPDATE sets the extended-assets link, even to the value it already
                // had. The WHEN clause filters out real no-op cases.
                sb.Append(" AFTER UPDATE OF ZHIGHLIGHTBEINGEXTENDEDASSETS ON ZGENERICASSET");
                // Counts the asset at its new highlight when it is visible after the update. The
                // IS NULL branch is needed because != involving NULL yields NULL. OLD NULL to NEW
                // 5 passes the first branch, and 3 to 5 passes the second. 3 to NULL passes
                // neither, and 5 to 5 fails both.
                sb.Append(" WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND ((NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS IS NOT NULL AND OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS != OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS))");
                // Keyed on NEW: the highlight the asset moved to gains one. The highlight it left
                // is handled by the matching decrement trigger.
                sb.Append(" BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = IFNULL(ZEXTENDEDCOUNT,0) + 1 WHERE Z_PK = NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS;");
                sb.Append(" SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");

                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                // A failure here is logged and reported as -1, like every method in this class.
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return result;
        }
        #endregion

        #region ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT_Trigger
        // ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT_Trigger
        private static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            // Same result convention: ExecuteNonQuery's value, or -1 on failure.
            int result = 0;

            StringBuilder sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT ");
                sb.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT");

                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                sb.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT");
                // Pairs with the increment trigger above on the same column, so one UPDATE can
                // fire both.
                sb.Append(" AFTER UPDATE OF ZHIGHLIGHTBEINGEXTENDEDASSETS ON ZGENERICASSET");
                // Uses OLD visibility because it undoes a count made while the asset was visible.
                // Tracing link 3 to 5 on a visible asset: this fires for 3 and the increment fires
                // for 5. 3 to NULL fires only this one, and NULL to 5 fires only the increment.
                sb.Append(" WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND ((OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS IS NOT NULL AND NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS != OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS))");
                // The highlight the asset left loses one, clamped at 0 by MAX.
                sb.Append(" BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = MAX(0,IFNULL(ZEXTENDEDCOUNT,0) - 1) WHERE Z_PK = OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS;");
                // Reports the decreased count of the old highlight. No row matches when OLD's link
                // was NULL.
                sb.Append(" SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");

                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                // Executes on the caller's command. Its CommandText stays set to this statement
                // afterwards.
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return result;
        }
        #endregion

        #region ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger
        // ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger
        private static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            // Same result convention: ExecuteNonQuery's value, or -1 on failure.
            int result = 0;

            StringBuilder sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_INCREMENT ");
                // Without IF EXISTS, an absent trigger yields -1 and an error log.
                sb.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_INCREMENT");

                targetCmd.CommandText = sb.ToString();
            }
            else
            {

                sb.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_INCREMENT");
                // Mirror of the extended decrement below: it counts assets that become visible
                // without moving.
                sb.Append(" AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZGENERICASSET");
                // Fires when the asset becomes visible. For example, ZTRASHEDSTATE 1 to 0 with
                // link 7 adds one to highlight 7.
                sb.Append(" FOR EACH ROW WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0)");
                sb.Append(" AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE)");
                // Excludes updates that also move the asset. Such updates name the link column, so
                // the relink increment trigger, which checks NEW visibility, counts them instead.
                // This keeps the same update from counting twice. A NULL link on both sides also
                // fails this test.
                sb.Append(" AND (NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS == OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS)");
                // IFNULL makes a never-set count start at 0 before adding one.
                sb.Append(" BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = IFNULL(ZEXTENDEDCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS = Z_PK;");
                sb.Append(" SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");

                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                // A failure is logged and returned as -1.
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return result;
        }
        #endregion

        #region ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger
        // ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger
        private static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            // Same result convention: ExecuteNonQuery's value, or -1 on failure.
            int result = 0;

            StringBuilder sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_DECREMENT ");
                sb.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_DECREMENT");

                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                sb.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_DECREMENT");
                sb.Append(" AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZGENERICASSET");
                // Fires when a visible asset gets hidden or trashed while staying on the same
                // extended highlight.
                sb.Append(" FOR EACH ROW WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0)");
                sb.Append(" AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE)");
                // A combined hide-and-move is left to the relink decrement trigger, which checks
                // OLD visibility.
                sb.Append(" AND (OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS == NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS)");
                // Clamped at 0. A count of 1 becomes 0, and a NULL or 0 count stays 0.
                sb.Append(" BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = MAX(0,IFNULL(ZEXTENDEDCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS = Z_PK;");
                // Selecting by NEW reaches the same row that was updated by OLD, because the WHEN
                // clause requires both links to be equal.
                sb.Append(" SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");

                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                // A failure is logged and returned as -1.
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return result;
        }
        #endregion

        #region ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger
        // ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger
        private static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            // Same result convention: ExecuteNonQuery's value, or -1 on failure.
            int result = 0;

            StringBuilder sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_INSERT_INCREMENT ");
                sb.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_INSERT_INCREMENT");

                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                sb.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_INSERT_INCREMENT");
                // Only rows inserted visible are counted. A NULL count becomes 1.
                sb.Append(" AFTER INSERT ON ZGENERICASSET FOR EACH ROW WHEN NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = IFNULL(ZEXTENDEDCOUNT,0) + 1");
                // A NULL extended link matches no highlight, so an insert without one changes
                // nothing.
                sb.Append(" WHERE NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS = Z_PK;");
                sb.Append(" SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");

                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                // Creating a trigger that already exists fails here and returns -1.
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return result;
        }
        #endregion

        #region ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger
        // ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger
        private static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            // Same result convention: ExecuteNonQuery's value, or -1 on failure.
            int result = 0;

            StringBuilder sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_DELETE_DECREMENT ");
                sb.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_DELETE_DECREMENT");

                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                sb.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_DELETE_DECREMENT");
                sb.Append(" AFTER DELETE ON ZGENERICASSET");
                // Removes one only for rows that were visible, matching what the insert and
                // visibility triggers counted. MAX stops the count from going below 0.
                sb.Append(" FOR EACH ROW WHEN OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = MAX(0,IFNULL(ZEXTENDEDCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS = Z_PK;");
                // Reports the reduced count for the highlight the deleted row pointed to.
                sb.Append(" SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");

                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                // A failure is logged and returned as -1.
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return result;
        }
        #endregion

        #region ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT_Trigger
        // ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT_Trigger
        private static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            // Same result convention: ExecuteNonQuery's value, or -1 on failure.
            int result = 0;

            StringBuilder sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT ");
                sb.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT");

                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                sb.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT");
                // Same shape as the extended relink increment, applied to ZHIGHLIGHTBEINGASSETS
                // and ZASSETSCOUNT.
                sb.Append(" AFTER UPDATE OF ZHIGHLIGHTBEINGASSETS ON ZGENERICASSET");
                // NULL to 4 passes through the IS NULL branch, and 2 to 4 through !=. 4 to NULL
                // and unchanged links do not fire. NEW visibility must hold.
                sb.Append(" WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND ((NEW.ZHIGHLIGHTBEINGASSETS IS NOT NULL AND OLD.ZHIGHLIGHTBEINGASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGASSETS != OLD.ZHIGHLIGHTBEINGASSETS))");
                // The highlight the asset now points to gains one, starting from 0 when the count
                // is NULL.
                sb.Append(" BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = IFNULL(ZASSETSCOUNT,0) + 1 WHERE Z_PK = NEW.ZHIGHLIGHTBEINGASSETS;");
                sb.Append(" SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGASSETS; END;");

                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                // A failure is logged and returned as -1.
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return result;
        }
        #endregion

        #region ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT_Trigger
        // ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT_Trigger
        private static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            // Same result convention: ExecuteNonQuery's value, or -1 on failure.
            int result = 0;

            StringBuilder sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT ");
                sb.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT");

                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                sb.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT");
                sb.Append(" AFTER UPDATE OF ZHIGHLIGHTBEINGASSETS ON ZGENERICASSET");
                // Undoes the count at the previous highlight when the asset was visible before the
                // update. 2 to 4 fires for 2, and 2 to NULL also fires. NULL to 4 does not.
                sb.Append(" WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND ((OLD.ZHIGHLIGHTBEINGASSETS IS NOT NULL AND NEW.ZHIGHLIGHTBEINGASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGASSETS != OLD.ZHIGHLIGHTBEINGASSETS))");
                // MAX keeps the count at or above 0. For example, 1 becomes 0, and 0 stays 0.
                sb.Append(" BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = MAX(0,IFNULL(ZASSETSCOUNT,0) - 1) WHERE Z_PK = OLD.ZHIGHLIGHTBEINGASSETS;");
                sb.Append(" SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGASSETS; END;");

                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                // A failure is logged and returned as -1.
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return result;
        }
        #endregion

        #region ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger
        // ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger
        private static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            // Same result convention: ExecuteNonQuery's value, or -1 on failure.
            int result = 0;

            StringBuilder sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_INCREMENT ");
                sb.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_INCREMENT");

                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                sb.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_INCREMENT");
                sb.Append(" AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZGENERICASSET");
                // Counts an asset that turns visible in place. For example, ZHIDDEN 1 to 0 with
                // both flags 0 afterwards fires.
                sb.Append(" FOR EACH ROW WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE)");
                // Moves in the same update are left to the relink increment trigger above. A NULL
                // link on both sides makes this test NULL, so the trigger does not fire.
                sb.Append(" AND (NEW.ZHIGHLIGHTBEINGASSETS == OLD.ZHIGHLIGHTBEINGASSETS)");
                // The asset's current highlight gains one, treating a NULL count as 0.
                sb.Append(" BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = IFNULL(ZASSETSCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGASSETS = Z_PK;");
                // Reports the new ZASSETSCOUNT for that highlight through the same SQL function as
                // every other trigger here.
                sb.Append(" SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGASSETS; END;");

                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                // Runs the DROP or CREATE on the caller's command and connection.
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            // Callers treat -1 as failure. Any other value is whatever ExecuteNonQuery returned
            // for the statement.
            return result;
        }
        #endregion
    }
}
