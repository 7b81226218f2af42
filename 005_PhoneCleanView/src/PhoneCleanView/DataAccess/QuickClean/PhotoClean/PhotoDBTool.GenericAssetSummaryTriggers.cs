/*
 * Installs or removes SQLite triggers that keep derived columns in a photo library database in
 * step with its asset rows. Each method takes a caller-owned SQLiteCommand, overwrites its
 * CommandText with either a CREATE TRIGGER or a DROP TRIGGER statement chosen by isRemove, runs
 * it, and returns the execution result or -1 after logging any exception. The triggers maintain
 * per-face visibility on ZDETECTEDFACE and the ZSUMMARYCOUNT and ZOVERVIEWCOUNT totals on
 * ZPHOTOSHIGHLIGHT. They work in increment/decrement pairs, so creating or dropping only one side
 * of a pair leaves the counts drifting.
 */
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.QuickClean.PhotoClean
{
    public partial class PhotoDBTool
    {
        #region ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_TO_NULL_Trigger
        /// <summary>
        /// Builds the statement for the trigger that clears a face's visibility flag when its asset
        /// link is removed, runs it on the caller's command and connection, and returns the
        /// execution result or -1 on failure.
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_TO_NULL_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int ret = 0;

            StringBuilder trigger = new StringBuilder();
            // true drops the trigger; false creates it. CommandText is replaced in both branches,
            // so whatever text the caller left on the command is lost.
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_TO_NULL ");
                // There is no IF EXISTS, so dropping a trigger that is not present makes SQLite
                // raise an error; the catch below turns that into -1.
                trigger.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_TO_NULL");
                targetCmd.CommandText = trigger.ToString();
            }
            else
            {
                // WHEN fires only on a non-NULL to NULL change of ZASSET, e.g. 12 to NULL sets
                // ZASSETVISIBLE to 0, while 12 to 15 or NULL to NULL leaves it alone. The SELECT
                // passes the new value to NSCoreDataTriggerUpdateAffectedObjectValue, which SQLite
                // resolves only when the trigger fires, so a write that fires it errors unless the
                // connection provides that function.
                trigger.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_TO_NULL AFTER UPDATE OF ZASSET ON ZDETECTEDFACE WHEN (NEW.ZASSET IS NULL AND OLD.ZASSET IS NOT NULL) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = 0 WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; END");
                targetCmd.CommandText = trigger.ToString();
            }

            // Both the create and the drop path share this execution, so either failure reaches
            // the same catch.
            try
            {
                ret = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed rather than rethrown, so callers learn of
                // the failure only through this -1.
                ret = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
            }

            return ret;
        }

        #endregion

        #region ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZDETECTEDFACE_INSERT_INCREMENT_Trigger
        /// <summary>
        /// Creates or drops the trigger that sets a newly inserted face's visibility flag from the
        /// state of the asset it points to.
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int ret = 0;

            StringBuilder trigger = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZDETECTEDFACE_INSERT_INCREMENT ");
                trigger.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZDETECTEDFACE_INSERT_INCREMENT");
                targetCmd.CommandText = trigger.ToString();
            }
            else
            {
                // COUNT over a primary-key match yields only 0 or 1, so ZASSETVISIBLE becomes 1
                // only if asset NEW.ZASSET exists with ZTRASHEDSTATE, ZVISIBILITYSTATE and ZHIDDEN
                // all 0. A face inserted with ZASSET NULL gets 0, because Z_PK = NULL matches no
                // row.
                trigger.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZDETECTEDFACE_INSERT_INCREMENT AFTER INSERT ON ZDETECTEDFACE FOR EACH ROW BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = (SELECT COUNT(Z_PK) FROM ZGENERICASSET WHERE (Z_PK = NEW.ZASSET) AND (ZTRASHEDSTATE == 0 AND ZVISIBILITYSTATE == 0 AND ZHIDDEN == 0)) WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; END");
                targetCmd.CommandText = trigger.ToString();
            }

            try
            {
                // Runs the chosen CREATE or DROP; creating a trigger that already exists also
                // raises an error here.
                ret = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ret = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
            }

            return ret;
        }

        #endregion

        #region ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT_Trigger
        /// <summary>
        /// Creates or drops the trigger that adds one to a highlight's ZSUMMARYCOUNT when a visible
        /// asset is linked to it through ZHIGHLIGHTBEINGSUMMARYASSETS.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int ret = 0;

            StringBuilder trigger = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT ");
                trigger.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT");
                targetCmd.CommandText = trigger.ToString();
            }
            else
            {
                // The IS NULL branch is needed because != with a NULL operand yields NULL, not
                // true. Traced: NULL to 7 fires via the first branch, 7 to 9 fires via the second
                // and increments highlight 9, 7 to NULL fires neither and is left to the decrement
                // trigger. The new row must be unhidden and untrashed.
                trigger.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGSUMMARYASSETS ON ZGENERICASSET WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND ((NEW.ZHIGHLIGHTBEINGSUMMARYASSETS IS NOT NULL AND OLD.ZHIGHLIGHTBEINGSUMMARYASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGSUMMARYASSETS != OLD.ZHIGHLIGHTBEINGSUMMARYASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = IFNULL(ZSUMMARYCOUNT,0) + 1 WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = trigger.ToString();
            }

            try
            {
                // The trigger text ends with a semicolon after END, which SQLite accepts as part
                // of the same statement.
                ret = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ret = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
            }

            return ret;
        }

        #endregion

        #region ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT_Trigger
        /// <summary>
        /// Creates or drops the counterpart that removes one from the previously linked highlight's
        /// ZSUMMARYCOUNT; together with the increment trigger, a relink moves one unit from the old
        /// highlight to the new one.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int ret = 0;

            StringBuilder trigger = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT ");
                trigger.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT");
                targetCmd.CommandText = trigger.ToString();
            }
            else
            {
                // Visibility is tested on OLD, since the old highlight counted this asset only if
                // it was visible then. Traced: 7 to 9 takes highlight 7 from 3 to 2, 7 to NULL
                // fires via the first branch. MAX(0, ...) clamps at zero, so a count of 0 or NULL
                // stays 0 instead of going negative.
                trigger.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGSUMMARYASSETS ON ZGENERICASSET WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND ((OLD.ZHIGHLIGHTBEINGSUMMARYASSETS IS NOT NULL AND NEW.ZHIGHLIGHTBEINGSUMMARYASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGSUMMARYASSETS != OLD.ZHIGHLIGHTBEINGSUMMARYASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = MAX(0,IFNULL(ZSUMMARYCOUNT,0) - 1) WHERE Z_PK = OLD.ZHIGHLIGHTBEINGSUMMARYASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = trigger.ToString();
            }

            try
            {
                // A failed create leaves its paired increment trigger in place, so the caller has
                // to check both results to keep the pair consistent.
                ret = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ret = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
            }

            return ret;
        }

        #endregion

        #region ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger
        /// <summary>
        /// Creates or drops the trigger that counts an asset toward its summary highlight again
        /// when it becomes visible through a change of ZHIDDEN or ZTRASHEDSTATE.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int ret = 0;

            StringBuilder trigger = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_INCREMENT ");
                trigger.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = trigger.ToString();
            }
            else
            {
                // The unchanged-link condition keeps this trigger from counting twice when one
                // UPDATE changes both visibility and the link, since the link triggers already
                // handle that row. With a NULL link, NEW == OLD yields NULL, so the trigger does
                // not fire and no highlight is touched. Example: ZHIDDEN 1 to 0 with link 4 raises
                // highlight 4 from 5 to 6.
                trigger.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_INCREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZGENERICASSET FOR EACH ROW WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (NEW.ZHIGHLIGHTBEINGSUMMARYASSETS == OLD.ZHIGHLIGHTBEINGSUMMARYASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = IFNULL(ZSUMMARYCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGSUMMARYASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = trigger.ToString();
            }

            try
            {
                // Runs the statement; an ALTER of unrelated columns never fires this trigger
                // because it is bound only to ZHIDDEN and ZTRASHEDSTATE.
                ret = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ret = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
            }

            return ret;
        }

        #endregion

        #region ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger
        /// <summary>
        /// Creates or drops the trigger that stops counting an asset in its summary highlight when
        /// it stops being visible through ZHIDDEN or ZTRASHEDSTATE.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int ret = 0;

            StringBuilder trigger = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_DECREMENT ");
                trigger.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_DECREMENT");
                targetCmd.CommandText = trigger.ToString();
            }
            else
            {
                // Fires when the old row was visible and one of the two flags changed, e.g.
                // ZTRASHEDSTATE 0 to 1 with link 4 lowers highlight 4 from 6 to 5, clamped at 0.
                // The SELECT reads NEW while the UPDATE uses OLD; WHEN already requires both links
                // to be equal, so they name the same highlight.
                trigger.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_DECREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZGENERICASSET FOR EACH ROW WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (OLD.ZHIGHLIGHTBEINGSUMMARYASSETS == NEW.ZHIGHLIGHTBEINGSUMMARYASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = MAX(0,IFNULL(ZSUMMARYCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGSUMMARYASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = trigger.ToString();
            }

            try
            {
                // The result of this drop or create is independent of the paired increment method.
                ret = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ret = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
            }

            return ret;
        }

        #endregion

        #region ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger
        /// <summary>
        /// Creates or drops the trigger that counts a newly inserted asset toward its summary
        /// highlight.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int ret = 0;
            StringBuilder trigger = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_INSERT_INCREMENT ");
                trigger.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_INSERT_INCREMENT");
                targetCmd.CommandText = trigger.ToString();
            }
            else
            {
                // Only unhidden, untrashed inserts fire it; an insert with a NULL link fires but
                // matches no ZPHOTOSHIGHLIGHT row, so nothing changes and the notification SELECT
                // returns no rows.
                trigger.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_INSERT_INCREMENT AFTER INSERT ON ZGENERICASSET FOR EACH ROW WHEN NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = IFNULL(ZSUMMARYCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGSUMMARYASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = trigger.ToString();
            }

            try
            {
                // Returns whatever the command yields for DDL, or -1 from the catch.
                ret = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ret = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
            }

            return ret;
        }

        #endregion

        #region ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger
        /// <summary>
        /// Creates or drops the trigger that removes a deleted asset from its summary highlight's
        /// count.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int ret = 0;
            StringBuilder trigger = new StringBuilder();

            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_DELETE_DECREMENT ");
                trigger.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_DELETE_DECREMENT");
                targetCmd.CommandText = trigger.ToString();
            }
            else
            {
                // OLD is the only row available after a delete, so both the visibility test and
                // the target highlight come from it. Deleting a visible asset linked to highlight
                // 2 with count 1 leaves 0; deleting a hidden one changes nothing because it was
                // never counted.
                trigger.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_DELETE_DECREMENT AFTER DELETE ON ZGENERICASSET FOR EACH ROW WHEN OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = MAX(0,IFNULL(ZSUMMARYCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGSUMMARYASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = trigger.ToString();
            }

            try
            {
                // Failure is reported the same way as every other method here, as -1 with the
                // exception logged.
                ret = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ret = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
            }

            return ret;
        }

        #endregion

        #region ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT_Trigger
        /// <summary>
        /// Creates or drops the trigger that adds one to a highlight's ZOVERVIEWCOUNT when a
        /// visible asset is linked to it through ZHIGHLIGHTBEINGOVERVIEWASSETS, following the same
        /// scheme as the summary-count triggers.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int ret = 0;

            StringBuilder trigger = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT ");
                trigger.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT");
                targetCmd.CommandText = trigger.ToString();
            }
            else
            {
                // Same NULL handling as the summary version: NULL to 5 and 5 to 8 fire, 5 to NULL
                // does not. The overview link is independent of the summary link, so one asset can
                // add to both counts on the same or different highlights.
                trigger.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGOVERVIEWASSETS ON ZGENERICASSET WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND ((NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS IS NOT NULL AND OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS != OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = IFNULL(ZOVERVIEWCOUNT,0) + 1 WHERE Z_PK = NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = trigger.ToString();
            }

            try
            {
                // Runs the create or drop and returns its result.
                ret = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ret = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
            }

            return ret;
        }

        #endregion

        #region ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT_Trigger
        /// <summary>
        /// Creates or drops the counterpart that takes one from the previously linked highlight's
        /// ZOVERVIEWCOUNT when the overview link changes or is cleared.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int ret = 0;

            StringBuilder trigger = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT ");
                trigger.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT");
                targetCmd.CommandText = trigger.ToString();
            }
            else
            {
                // Traced: a visible asset moving from highlight 5 to 8 lowers 5 here and raises 8
                // in the increment trigger, so the total over all highlights is unchanged. MAX(0,
                // ...) keeps a NULL or 0 count at 0.
                trigger.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGOVERVIEWASSETS ON ZGENERICASSET WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND ((OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS IS NOT NULL AND NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS != OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = MAX(0,IFNULL(ZOVERVIEWCOUNT,0) - 1) WHERE Z_PK = OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = trigger.ToString();
            }

            try
            {
                // Its result is independent of the paired increment trigger's result.
                ret = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ret = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
            }

            return ret;
        }

        #endregion

        #region ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger
        /// <summary>
        /// Creates or drops the trigger that counts an asset toward its overview highlight again
        /// when it becomes visible through ZHIDDEN or ZTRASHEDSTATE. The create/drop pairs shown
        /// include this one for the overview count.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int ret = 0;
            StringBuilder trigger = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_INCREMENT ");
                trigger.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = trigger.ToString();
            }
            else
            {
                // Fires only when the new row is visible, a visibility flag actually changed, and
                // the overview link is non-NULL and unchanged. Example: ZTRASHEDSTATE 1 to 0 with
                // link 3 raises highlight 3's ZOVERVIEWCOUNT from NULL to 1 through IFNULL.
                trigger.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_INCREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZGENERICASSET FOR EACH ROW WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS == OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = IFNULL(ZOVERVIEWCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = trigger.ToString();
            }

            try
            {
                // Runs the statement; as with the others, an error is logged and reported as -1
                // rather than thrown.
                ret = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ret = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
            }

            return ret;
        }

        #endregion
    }
}
