/*
 * Keeps per-highlight counters in ZPHOTOSHIGHLIGHT (ZSUMMARYCOUNT, ZOVERVIEWCOUNT and
 * ZEXTENDEDCOUNT) in step with ZASSET rows by creating or dropping SQLite triggers, with one
 * trigger per static helper. Every helper takes the same path: it picks a DROP or CREATE statement
 * from isRemove, writes it into the caller's command's CommandText, runs ExecuteNonQuery, and
 * returns the result, or -1 after logging the exception. Only assets with ZHIDDEN and
 * ZTRASHEDSTATE both 0 are counted. The overview and extended counters each get insert,
 * pointer-change and visibility-change triggers that move them by one in either direction. The
 * helpers share no state beyond the command passed in.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.Utilities.PhotosCameraRoll
{
    public partial class PhotoSqliteManage
    {
        #region trigger

        /// <summary>
        /// Creates or drops the trigger that lowers a highlight's ZSUMMARYCOUNT by one when a
        /// visible asset pointing at it through ZHIGHLIGHTBEINGSUMMARYASSETS is deleted. It is the
        /// only ZSUMMARYCOUNT trigger among these helpers. Deleting an asset that is hidden or
        /// trashed at that moment leaves the count unchanged.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            // i stays 0 until ExecuteNonQuery returns, so the caller sees either the driver's
            // result or -1 from the catch below.
            int i = 0; StringBuilder sbStr = new StringBuilder();
            // True drops the trigger and false creates it. Neither statement uses IF EXISTS or IF
            // NOT EXISTS, so dropping an absent trigger or creating one that already exists
            // throws, and the call ends as -1.
            if (isRemove)
            {
                // Only the drop path writes an info log line; creation stays silent unless it
                // fails.
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_DELETE_DECREMENT ");
                sbStr.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_DELETE_DECREMENT");
                targetCmd.CommandText = sbStr.ToString();
            }
            else
            {
                // MAX(0, IFNULL(ZSUMMARYCOUNT,0) - 1) keeps the counter from going negative: a
                // NULL or 0 count becomes MAX(0, -1) = 0, while 3 becomes 2. The SELECT passes the
                // new count to NSCoreDataTriggerUpdateAffectedObjectValue. The connection that
                // later fires this trigger must therefore provide a SQL function of that name, or
                // the deleting statement fails.
                sbStr.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_DELETE_DECREMENT AFTER DELETE ON ZASSET FOR EACH ROW WHEN OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = MAX(0,IFNULL(ZSUMMARYCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGSUMMARYASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = sbStr.ToString();
            }

            // The command comes from the caller with its connection and any transaction. This
            // method only replaces its CommandText and neither opens nor disposes anything.
            try
            {
                // A CREATE only stores the trigger; it does not touch existing rows, so counts
                // already in ZPHOTOSHIGHLIGHT are not recomputed.
                i = targetCmd.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                // Any exception is swallowed here. It is logged with its stack trace at Error
                // level and reported as -1, so a caller running several helpers in a row keeps
                // going and must check each result itself.
                i = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exp.StackTrace, exp.Message), LogMessager.LogMessageType.Error);
            }
            // On success this is ExecuteNonQuery's result for a DDL statement, a change count
            // rather than a success flag; only -1 marks failure.
            return i;

        }

        /// <summary>
        /// Creates or drops the trigger that adds one to a highlight's ZOVERVIEWCOUNT when
        /// ZHIGHLIGHTBEINGOVERVIEWASSETS is set or changed and the asset is visible afterwards. It
        /// pairs with the decrement helper below. Moving a visible asset from highlight 5 to 7
        /// fires both, so 7 ends one higher and 5 one lower.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int i = 0; StringBuilder sbStr = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT ");
                sbStr.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT");
                targetCmd.CommandText = sbStr.ToString();
            }
            else
            {
                // Both OR branches are needed because != yields NULL when either side is NULL.
                // Going from NULL to 7 matches only the IS NULL branch, and 5 to 7 matches only
                // the != branch. Going from 7 to NULL matches neither, so nothing is added. SQLite
                // triggers are always row-level, so leaving out FOR EACH ROW changes nothing.
                sbStr.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGOVERVIEWASSETS ON ZASSET WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND ((NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS IS NOT NULL AND OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS != OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = IFNULL(ZOVERVIEWCOUNT,0) + 1 WHERE Z_PK = NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = sbStr.ToString();
            }
            try
            {
                i = targetCmd.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                i = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exp.StackTrace, exp.Message), LogMessager.LogMessageType.Error);
            }
            return i;

        }

        /// <summary>
        /// Mirrors the previous helper: it takes one from the highlight the asset pointed at before
        /// the change, judged by the asset's OLD visibility.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int i = 0; StringBuilder sbStr = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT ");
                sbStr.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT");
                targetCmd.CommandText = sbStr.ToString();
            }
            else
            {
                // Testing OLD visibility matters when an update unhides and moves an asset at
                // once, say ZHIDDEN going 1 to 0 while the pointer goes 5 to 7. Highlight 5 is not
                // decremented, while the increment trigger still adds one to 7. A count already at
                // 0 stays 0.
                sbStr.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGOVERVIEWASSETS ON ZASSET WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND ((OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS IS NOT NULL AND NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS != OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = MAX(0,IFNULL(ZOVERVIEWCOUNT,0) - 1) WHERE Z_PK = OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = sbStr.ToString();
            }

            try
            {
                i = targetCmd.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                i = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exp.StackTrace, exp.Message), LogMessager.LogMessageType.Error);
            }
            return i;
        }

        /// <summary>
        /// Adds one to ZOVERVIEWCOUNT when a change of ZHIDDEN or ZTRASHEDSTATE makes an asset
        /// visible while its overview highlight stays the same.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int i = 0; StringBuilder sbStr = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_UPDATE_INCREMENT ");
                sbStr.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = sbStr.ToString();
            }
            else
            {
                // The equality test on ZHIGHLIGHTBEINGOVERVIEWASSETS leaves updates that also move
                // the pointer to the pointer triggers, so one update is not counted twice. For
                // example, ZTRASHEDSTATE going 1 to 0 with the pointer fixed at 5 raises highlight
                // 5 by one. With a NULL pointer, == yields NULL and the trigger does not fire.
                sbStr.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_UPDATE_INCREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZASSET FOR EACH ROW WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS == OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = IFNULL(ZOVERVIEWCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = sbStr.ToString();
            }
            try
            {
                i = targetCmd.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                i = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exp.StackTrace, exp.Message), LogMessager.LogMessageType.Error);
            }
            return i;

        }

        /// <summary>
        /// Takes one from ZOVERVIEWCOUNT when a change of ZHIDDEN or ZTRASHEDSTATE hides or trashes
        /// a visible asset while its overview highlight stays the same.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int i = 0; StringBuilder sbStr = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_UPDATE_DECREMENT ");
                sbStr.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_UPDATE_DECREMENT");
                targetCmd.CommandText = sbStr.ToString();
            }
            else
            {
                // The UPDATE targets the OLD pointer and the SELECT reads the NEW one; the
                // equality test in the WHEN clause makes both name the same highlight row. For
                // example, ZHIDDEN going 0 to 1 with the pointer at 5 lowers highlight 5 from 4 to
                // 3, or leaves it at 0.
                sbStr.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_UPDATE_DECREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZASSET FOR EACH ROW WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS == NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = MAX(0,IFNULL(ZOVERVIEWCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = sbStr.ToString();
            }
            try
            {
                i = targetCmd.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                i = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exp.StackTrace, exp.Message), LogMessager.LogMessageType.Error);
            }
            return i;

        }

        /// <summary>
        /// Counts a newly inserted visible asset toward the overview highlight it points at. An
        /// insert with a NULL pointer matches no Z_PK, so neither the UPDATE nor the SELECT finds a
        /// row.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int i = 0; StringBuilder sbStr = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_INSERT_INCREMENT ");
                sbStr.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_INSERT_INCREMENT");
                targetCmd.CommandText = sbStr.ToString();
            }
            else
            {
                sbStr.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_INSERT_INCREMENT AFTER INSERT ON ZASSET FOR EACH ROW WHEN NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = IFNULL(ZOVERVIEWCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = sbStr.ToString();
            }

            try
            {
                i = targetCmd.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                i = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exp.StackTrace, exp.Message), LogMessager.LogMessageType.Error);
            }
            return i;

        }

        /// <summary>
        /// Undoes the insert count, clamped at zero, when a visible asset is deleted; deleting a
        /// hidden or trashed asset leaves ZOVERVIEWCOUNT unchanged.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int i = 0; StringBuilder sbStr = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_DELETE_DECREMENT ");
                sbStr.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_DELETE_DECREMENT");
                targetCmd.CommandText = sbStr.ToString();
            }
            else
            {
                sbStr.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_DELETE_DECREMENT AFTER DELETE ON ZASSET FOR EACH ROW WHEN OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = MAX(0,IFNULL(ZOVERVIEWCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = sbStr.ToString();
            }

            try
            {
                i = targetCmd.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                i = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exp.StackTrace, exp.Message), LogMessager.LogMessageType.Error);
            }
            return i;

        }

        /// <summary>
        /// Applies the overview pointer-increment rules to ZHIGHLIGHTBEINGEXTENDEDASSETS and
        /// ZEXTENDEDCOUNT: a visible asset that gains or changes its extended highlight adds one to
        /// the new highlight.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int i = 0; StringBuilder sbStr = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT ");
                sbStr.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT");
                targetCmd.CommandText = sbStr.ToString();
            }
            else
            {
                // For example, setting the pointer from NULL to 9 on a visible asset, where
                // highlight 9 has ZEXTENDEDCOUNT NULL, stores IFNULL(NULL,0) + 1 = 1.
                sbStr.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGEXTENDEDASSETS ON ZASSET WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND ((NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS IS NOT NULL AND OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS != OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = IFNULL(ZEXTENDEDCOUNT,0) + 1 WHERE Z_PK = NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");
                targetCmd.CommandText = sbStr.ToString();
            }

            try
            {
                i = targetCmd.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                i = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exp.StackTrace, exp.Message), LogMessager.LogMessageType.Error);
            }
            return i;


        }

        /// <summary>
        /// Takes one from the extended highlight an asset leaves, if the asset was visible before
        /// the update, and reports the new count through the same SQL function.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int i = 0; StringBuilder sbStr = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT ");
                sbStr.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT");
                targetCmd.CommandText = sbStr.ToString();
            }
            else
            {
                // Clearing the pointer from 9 to NULL matches the IS NOT NULL / IS NULL branch, so
                // a count of 1 on highlight 9 becomes MAX(0, 0) = 0.
                sbStr.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGEXTENDEDASSETS ON ZASSET WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND ((OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS IS NOT NULL AND NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS != OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = MAX(0,IFNULL(ZEXTENDEDCOUNT,0) - 1) WHERE Z_PK = OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");
                targetCmd.CommandText = sbStr.ToString();
            }
            try
            {
                i = targetCmd.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                i = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exp.StackTrace, exp.Message), LogMessager.LogMessageType.Error);
            }
            return i;

        }

        /// <summary>
        /// Adds one to ZEXTENDEDCOUNT when unhiding or untrashing makes an asset visible while
        /// ZHIGHLIGHTBEINGEXTENDEDASSETS is unchanged, leaving pointer changes to the two helpers
        /// above.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int i = 0; StringBuilder sbStr = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_UPDATE_INCREMENT ");
                sbStr.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = sbStr.ToString();
            }
            else
            {
                // An update that writes ZHIDDEN with the value it already has fails both != tests
                // and changes nothing, even though the trigger is attached to that column.
                sbStr.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_UPDATE_INCREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZASSET FOR EACH ROW WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS == OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = IFNULL(ZEXTENDEDCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");
                targetCmd.CommandText = sbStr.ToString();
            }
            try
            {
                i = targetCmd.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                i = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exp.StackTrace, exp.Message), LogMessager.LogMessageType.Error);
            }
            return i;


        }

        /// <summary>
        /// Takes one from ZEXTENDEDCOUNT, clamped at zero, when a visible asset is hidden or
        /// trashed while its extended highlight stays the same.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int i = 0; StringBuilder sbStr = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_UPDATE_DECREMENT ");
                sbStr.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_UPDATE_DECREMENT");
                targetCmd.CommandText = sbStr.ToString();
            }
            else
            {
                // Trashing an asset that is already hidden (ZHIDDEN 1, ZTRASHEDSTATE 0 to 1) does
                // not fire this, because the WHEN clause needs OLD.ZHIDDEN and OLD.ZTRASHEDSTATE
                // to both be 0.
                sbStr.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_UPDATE_DECREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZASSET FOR EACH ROW WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS == NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = MAX(0,IFNULL(ZEXTENDEDCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");
                targetCmd.CommandText = sbStr.ToString();
            }
            try
            {
                i = targetCmd.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                i = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exp.StackTrace, exp.Message), LogMessager.LogMessageType.Error);
            }
            return i;

        }

        /// <summary>
        /// Counts an inserted visible asset toward its extended highlight. Like every helper here,
        /// it returns -1 on any failure, including a CREATE for a trigger name that already exists.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int i = 0; StringBuilder sbStr = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_INSERT_INCREMENT ");
                sbStr.Append(@"DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_INSERT_INCREMENT");
                targetCmd.CommandText = sbStr.ToString();
            }
            else
            {
                // An inserted row that is hidden or trashed adds nothing here. It is counted only
                // when a later visibility change with an unchanged pointer fires the extended
                // update-increment trigger.
                sbStr.Append(@"CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_INSERT_INCREMENT AFTER INSERT ON ZASSET FOR EACH ROW WHEN NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = IFNULL(ZEXTENDEDCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");
                targetCmd.CommandText = sbStr.ToString();
            }

            try
            {
                i = targetCmd.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                i = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exp.StackTrace, exp.Message), LogMessager.LogMessageType.Error);
            }
            return i;

        }
        #endregion

    }
}
