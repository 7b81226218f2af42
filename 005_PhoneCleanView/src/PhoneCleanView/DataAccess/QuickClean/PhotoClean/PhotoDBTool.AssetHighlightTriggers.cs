/*
 * Installs or removes SQLite triggers on ZASSET that keep three per-highlight counters in
 * ZPHOTOSHIGHLIGHT (ZSUMMARYCOUNT, ZOVERVIEWCOUNT and ZEXTENDEDCOUNT) in step with the assets that
 * point at each highlight. Each of the twelve methods takes a caller-owned SQLiteCommand and
 * overwrites its CommandText with a DROP TRIGGER or a CREATE TRIGGER statement, chosen by
 * isRemove. It then runs the statement and returns the ExecuteNonQuery result, or -1 after logging
 * any exception. An asset counts only while ZHIDDEN and ZTRASHEDSTATE are both 0, and every
 * increment trigger here has a matching decrement trigger. Neither statement uses IF EXISTS or IF
 * NOT EXISTS, so a trigger must be dropped before it can be created again, and dropping one that
 * is absent yields -1.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PhoneCleanView.Model;
using Microsoft.Win32;
using ToolsHelper;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.QuickClean.PhotoClean
{
    public partial class PhotoDBTool
    {

        /// <summary>
        /// Together with the delete method below, keeps ZSUMMARYCOUNT of a highlight following the
        /// visible assets whose ZHIGHLIGHTBEINGSUMMARYASSETS points at it. The caller's command is
        /// mutated, so after this returns its CommandText still holds the statement just run.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder strB = new StringBuilder();
            // isRemove picks between dropping and creating. Only the drop path writes an info log
            // line.
            if (isRemove)
            {
                // The line is written before execution, so the log shows the drop attempt even
                // when the drop then fails.
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_INSERT_INCREMENT ");
                strB.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_INSERT_INCREMENT");
                targetCmd.CommandText = strB.ToString();
            }
            else
            {
                // Fires after each inserted asset that is neither hidden nor trashed. IFNULL
                // treats an unset counter as 0, so a NULL ZSUMMARYCOUNT becomes 1 instead of
                // staying NULL. An asset with no summary highlight compares NULL = Z_PK, which
                // matches no row, so both the UPDATE and the SELECT do nothing. The SELECT runs
                // after the UPDATE, so NSCoreDataTriggerUpdateAffectedObjectValue receives the
                // already incremented value.
                strB.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_INSERT_INCREMENT AFTER INSERT ON ZASSET FOR EACH ROW WHEN NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = IFNULL(ZSUMMARYCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGSUMMARYASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = strB.ToString();
            }

            try
            {
                // A closed connection and any SQLite error, such as a trigger that already exists,
                // both end in the catch below.
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // -1 is the only failure signal the caller gets, because the exception is not
                // rethrown.
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
            return count;
        }

        /// <summary>
        /// Deletion counterpart for ZSUMMARYCOUNT, using the same drop-or-create and -1-on-failure
        /// contract as the insert method.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder strB = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_DELETE_DECREMENT ");
                strB.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_DELETE_DECREMENT");
                targetCmd.CommandText = strB.ToString();
            }
            else
            {
                // Mirrors the insert trigger but is keyed on OLD, so deleting an asset that was
                // hidden or trashed changes nothing, since that asset was never counted. MAX
                // floors the counter at 0: for a NULL counter, MAX(0, IFNULL(NULL,0) - 1) = MAX(0,
                // -1) = 0.
                strB.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_DELETE_DECREMENT AFTER DELETE ON ZASSET FOR EACH ROW WHEN OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = MAX(0,IFNULL(ZSUMMARYCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGSUMMARYASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = strB.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
            return count;
        }

        /// <summary>
        /// Handles an asset that gains an overview highlight or moves between overview highlights
        /// while staying visible. The decrement method below handles the highlight the asset
        /// leaves.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder strB = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT ");
                strB.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT");
                targetCmd.CommandText = strB.ToString();
            }
            else
            {
                // No FOR EACH ROW clause is given, and SQLite treats the trigger as row-level
                // anyway. The OR has two arms because comparisons with NULL yield NULL. For OLD
                // NULL and NEW 5, NEW != OLD is NULL and would not fire, so the IS NULL arm
                // catches the first assignment. A move from 5 to 7 fires through the != arm and
                // adds 1 to highlight 7. Visibility is tested on NEW, so a hidden asset that gains
                // a highlight is not counted.
                strB.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGOVERVIEWASSETS ON ZASSET WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND ((NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS IS NOT NULL AND OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS != OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = IFNULL(ZOVERVIEWCOUNT,0) + 1 WHERE Z_PK = NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = strB.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
            return count;
        }

        /// <summary>
        /// Takes the asset out of the highlight it leaves. Paired with the increment above, a move
        /// from 5 to 7 fires both triggers in one UPDATE, leaving highlight 5 one lower and
        /// highlight 7 one higher.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder strB = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT ");
                strB.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT");
                targetCmd.CommandText = strB.ToString();
            }
            else
            {
                // Visibility is tested on OLD, because what decides the change is whether the
                // asset was counted in the highlight it leaves. The IS NULL arm covers clearing
                // the reference, for example from 5 to NULL, where NEW != OLD alone would be NULL.
                // The counter is floored at 0, and the notification reports the highlight named by
                // OLD, which is the row just changed.
                strB.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGOVERVIEWASSETS ON ZASSET WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND ((OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS IS NOT NULL AND NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS != OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = MAX(0,IFNULL(ZOVERVIEWCOUNT,0) - 1) WHERE Z_PK = OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = strB.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
            return count;
        }

        /// <summary>
        /// Counts an asset again when a change to its hidden or trashed flags makes it visible
        /// while its overview highlight stays the same.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder strB = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_UPDATE_INCREMENT ");
                strB.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = strB.ToString();
            }
            else
            {
                // Requires the asset to be visible afterwards and at least one flag to have
                // changed, for example ZHIDDEN going from 1 to 0 while ZTRASHEDSTATE stays 0. An
                // UPDATE that writes the same flag values fails the != tests. The equality test on
                // the reference keeps this trigger out when the same UPDATE also moves the asset,
                // so the reference triggers alone handle that case. When both references are NULL,
                // that test is NULL and the trigger does not fire.
                strB.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_UPDATE_INCREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZASSET FOR EACH ROW WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS == OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = IFNULL(ZOVERVIEWCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = strB.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
            return count;
        }

        /// <summary>
        /// Removes an asset from its overview highlight's count when it is hidden or trashed and
        /// its reference stays the same.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder strB = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_UPDATE_DECREMENT ");
                strB.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_UPDATE_DECREMENT");
                targetCmd.CommandText = strB.ToString();
            }
            else
            {
                // Requires the asset to have been visible before the change, for example
                // ZTRASHEDSTATE going from 0 to 1 with ZHIDDEN at 0. A change between two non-zero
                // states fails the OLD test and does nothing. The UPDATE uses the OLD reference
                // and the SELECT uses the NEW one, and the WHEN clause has made them equal, so
                // both address the same highlight row.
                strB.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_UPDATE_DECREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZASSET FOR EACH ROW WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS == NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = MAX(0,IFNULL(ZOVERVIEWCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = strB.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
            return count;
        }

        /// <summary>
        /// Adds a newly inserted visible asset to the overview count of the highlight it names.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder strB = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_INSERT_INCREMENT ");
                strB.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_INSERT_INCREMENT");
                targetCmd.CommandText = strB.ToString();
            }
            else
            {
                // Has the same shape as the summary insert trigger but targets ZOVERVIEWCOUNT. An
                // insert with a NULL reference, or with either flag non-zero, leaves every
                // highlight unchanged.
                strB.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_INSERT_INCREMENT AFTER INSERT ON ZASSET FOR EACH ROW WHEN NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = IFNULL(ZOVERVIEWCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = strB.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
            return count;
        }

        /// <summary>
        /// Deletion counterpart for ZOVERVIEWCOUNT. With the four update methods above, the six
        /// overview methods cover inserting, deleting and re-pointing an asset, and changing its
        /// hidden or trashed state.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder strB = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_DELETE_DECREMENT ");
                strB.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_DELETE_DECREMENT");
                targetCmd.CommandText = strB.ToString();
            }
            else
            {
                // Only assets that were visible when deleted are subtracted, which matches the
                // insert rule. The MAX floor stops a counter that is out of step from going
                // negative.
                strB.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_DELETE_DECREMENT AFTER DELETE ON ZASSET FOR EACH ROW WHEN OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = MAX(0,IFNULL(ZOVERVIEWCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = strB.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
            return count;
        }

        /// <summary>
        /// Applies the reference-change increment scheme to ZEXTENDEDCOUNT and the
        /// ZHIGHLIGHTBEINGEXTENDEDASSETS reference.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder strB = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT ");
                strB.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT");
                targetCmd.CommandText = strB.ToString();
            }
            else
            {
                // Fires on a first assignment (NULL to a key) or on a change of key, provided the
                // asset is visible afterwards. Clearing the reference (key to NULL) never fires
                // it, since NEW IS NOT NULL fails and NEW != OLD is NULL.
                strB.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGEXTENDEDASSETS ON ZASSET WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND ((NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS IS NOT NULL AND OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS != OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = IFNULL(ZEXTENDEDCOUNT,0) + 1 WHERE Z_PK = NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");
                targetCmd.CommandText = strB.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
            return count;
        }

        /// <summary>
        /// Decrement half of the extended reference pair; it runs in the same UPDATE as the
        /// increment when an asset moves between highlights.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder strB = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT ");
                strB.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT");
                targetCmd.CommandText = strB.ToString();
            }
            else
            {
                // If the old row was hidden, for example with ZHIDDEN at 1, the asset was not
                // counted, and moving it leaves the old highlight unchanged. Otherwise MAX(0,
                // count - 1) is written to the old highlight, so a count of 3 becomes 2.
                strB.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGEXTENDEDASSETS ON ZASSET WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND ((OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS IS NOT NULL AND NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS != OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = MAX(0,IFNULL(ZEXTENDEDCOUNT,0) - 1) WHERE Z_PK = OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");
                targetCmd.CommandText = strB.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
            return count;
        }

        /// <summary>
        /// Visibility-change increment for ZEXTENDEDCOUNT, following the same rules as the overview
        /// version.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder strB = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_UPDATE_INCREMENT ");
                strB.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = strB.ToString();
            }
            else
            {
                // Fires only when a flag changes, the row ends visible and the extended reference
                // is the same before and after. For example, ZTRASHEDSTATE going from 1 to 0 on an
                // asset pointing at highlight 4 raises highlight 4's count by 1.
                strB.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_UPDATE_INCREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZASSET FOR EACH ROW WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS == OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = IFNULL(ZEXTENDEDCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");
                targetCmd.CommandText = strB.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
            return count;
        }

        /// <summary>
        /// Visibility-change decrement for ZEXTENDEDCOUNT, the counterpart of the method above.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder strB = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_UPDATE_DECREMENT ");
                strB.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_UPDATE_DECREMENT");
                targetCmd.CommandText = strB.ToString();
            }
            else
            {
                // Mirrors the increment: the row was visible before, a flag changed and the
                // reference is unchanged. Trashing an asset on highlight 4 whose count is 0 or
                // NULL leaves the count at 0 because of the MAX floor.
                strB.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_UPDATE_DECREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZASSET FOR EACH ROW WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS == NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = MAX(0,IFNULL(ZEXTENDEDCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");
                targetCmd.CommandText = strB.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // Logs the stack trace and message at error level, then returns -1. On the drop
                // path the earlier info line comes first, so a failed drop leaves both entries in
                // the log.
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
            return count;
        }
    }
}
