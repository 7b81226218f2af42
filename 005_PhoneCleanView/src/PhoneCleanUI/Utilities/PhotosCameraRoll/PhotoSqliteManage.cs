/*
 * Eleven private static methods each install or remove one SQLite trigger on ZGENERICASSET that
 * raises or lowers a per-highlight counter in ZPHOTOSHIGHLIGHT. Six keep ZSUMMARYCOUNT and five
 * keep ZOVERVIEWCOUNT. Each method takes a caller-owned SQLiteCommand and overwrites its
 * CommandText with either a DROP TRIGGER or a CREATE TRIGGER statement, chosen by isRemove. It
 * then runs the statement and returns ExecuteNonQuery's result, or -1 after logging any exception.
 * An asset counts only while ZHIDDEN and ZTRASHEDSTATE are both 0. Increment triggers fire when a
 * counted asset joins a highlight or becomes visible, and decrement triggers fire when it leaves,
 * becomes hidden or trashed, or is deleted.
 */
using System;
using System.Data.SQLite;
using System.Text;
using System.Windows;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.Utilities.PhotosCameraRoll
{
    public partial class PhotoSqliteManage
    {
        #region ZGENERICASSET表_Trigger

        #region ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT
        /// <summary>
        /// ZGenericAsset 表_Trigger
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            // Stays 0 only until ExecuteNonQuery returns or the catch replaces it with -1.
            int execResult = 0;
            StringBuilder strBuilder = new StringBuilder();
            // True drops the trigger by name and logs the drop first; false creates it without
            // logging. Neither statement has IF EXISTS or IF NOT EXISTS, so dropping an absent
            // trigger or creating one that already exists throws and the method returns -1.
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT ");
                // The name here must match the one in the CREATE statement exactly, or the drop
                // fails.
                strBuilder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT");
                // The command's previous text is replaced, so after the call the command still
                // holds this statement.
                targetCmd.CommandText = strBuilder.ToString();
            }
            else
            {
                // Fires when the summary link is set or changed on an asset that is visible after
                // the update. The IS NULL clause is needed because NEW != OLD yields NULL, not
                // true, when OLD is NULL, so a move from NULL to 4 passes only through the first
                // clause. Clearing the link from 4 to NULL fails both clauses, so nothing is
                // added. Example: a NULL ZSUMMARYCOUNT on highlight 4 becomes IFNULL(NULL,0)+1 =
                // 1. SQLite discards the SELECT's rows inside a trigger, so the SELECT runs only
                // for the function call it makes.
                strBuilder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGSUMMARYASSETS ON ZGENERICASSET WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND ((NEW.ZHIGHLIGHTBEINGSUMMARYASSETS IS NOT NULL AND OLD.ZHIGHLIGHTBEINGSUMMARYASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGSUMMARYASSETS != OLD.ZHIGHLIGHTBEINGSUMMARYASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = IFNULL(ZSUMMARYCOUNT,0) + 1 WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = strBuilder.ToString();
            }
            // ExecuteNonQuery throws if the connection is not open, if the SQL is rejected, or if
            // there is a name clash. The catch stops any such exception from reaching the caller.
            try
            {
                execResult = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // -1 is the only failure signal, because no exception leaves the method, so
                // callers must test the return value.
                execResult = -1;
                // Only the stack trace and the message are written; the exception type is not.
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return execResult;
        }
        #endregion

        #region ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT
        /// <summary>
        /// ZGenericAsset 表_Trigger
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int execResult = 0;
            StringBuilder strBuilder = new StringBuilder();
            // Same drop-or-create switch as the increment method; the two triggers are separate
            // objects and must be dropped separately.
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT ");
                strBuilder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT");
                targetCmd.CommandText = strBuilder.ToString();
            }
            else
            {
                // Mirrors the increment trigger but is judged on OLD, so the asset must have been
                // visible before the update. Moving an asset from highlight 4 to 9 fires both
                // triggers: this one lowers 4 and the increment raises 9. Clearing 4 to NULL
                // passes the first clause. MAX(0, …) clamps at zero: a count of 3 becomes 2, while
                // 0 stays 0 instead of going to -1.
                strBuilder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGSUMMARYASSETS ON ZGENERICASSET WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND ((OLD.ZHIGHLIGHTBEINGSUMMARYASSETS IS NOT NULL AND NEW.ZHIGHLIGHTBEINGSUMMARYASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGSUMMARYASSETS != OLD.ZHIGHLIGHTBEINGSUMMARYASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = MAX(0,IFNULL(ZSUMMARYCOUNT,0) - 1) WHERE Z_PK = OLD.ZHIGHLIGHTBEINGSUMMARYASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = strBuilder.ToString();
            }
            try
            {
                // Creating this trigger needs ZGENERICASSET and ZPHOTOSHIGHLIGHT with the named
                // columns to exist; otherwise it throws and falls to the catch.
                execResult = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Same -1 convention as the other ten methods, so a caller can treat all of them
                // alike.
                execResult = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return execResult;
        }
        #endregion

        #region ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_INCREMENT
        /// <summary>
        /// ZGenericAsset 表_Trigger
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int execResult = 0;
            StringBuilder strBuilder = new StringBuilder();
            // Removal and creation differ only in the statement text; everything after the branch
            // is shared.
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_INCREMENT ");
                strBuilder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = strBuilder.ToString();
            }
            else
            {
                // Fires when a hidden or trashed flag changes and the asset ends up visible. For
                // example, ZTRASHEDSTATE going from 1 to 0 with highlight 4 unchanged raises
                // highlight 4 by one. The equality clause leaves updates that also change the link
                // to the link triggers, so one UPDATE is not counted twice. If the link is NULL,
                // NEW == OLD is NULL and the trigger does not fire; no highlight row could match
                // in that case anyway.
                strBuilder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_INCREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZGENERICASSET FOR EACH ROW WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (NEW.ZHIGHLIGHTBEINGSUMMARYASSETS == OLD.ZHIGHLIGHTBEINGSUMMARYASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = IFNULL(ZSUMMARYCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGSUMMARYASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = strBuilder.ToString();
            }
            try
            {
                // Returns whatever ExecuteNonQuery reports for the DDL statement; only -1 is given
                // a meaning by this code.
                execResult = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                execResult = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return execResult;
        }
        #endregion

        #region ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_DECREMENT
        /// <summary>
        /// ZGenericAsset 表_Trigger
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int execResult = 0;
            StringBuilder strBuilder = new StringBuilder();
            // The drop is logged before it runs, so a failing drop leaves both an info line and an
            // error line.
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_DECREMENT ");
                strBuilder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_DECREMENT");
                targetCmd.CommandText = strBuilder.ToString();
            }
            else
            {
                // Fires when a flag changes on an asset that was visible. For example, ZHIDDEN
                // going from 0 to 1 lowers highlight 4 by one. A change between two non-zero
                // values, such as ZTRASHEDSTATE from 1 to 2, passes the != clause but fails OLD ==
                // 0, so only moves out of the visible state are counted. The UPDATE uses OLD's
                // link and the SELECT uses NEW's, but the WHEN clause makes them equal, so both
                // act on the same row.
                strBuilder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_DECREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZGENERICASSET FOR EACH ROW WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (OLD.ZHIGHLIGHTBEINGSUMMARYASSETS == NEW.ZHIGHLIGHTBEINGSUMMARYASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = MAX(0,IFNULL(ZSUMMARYCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGSUMMARYASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = strBuilder.ToString();
            }
            try
            {
                // Each call runs exactly one statement on the shared command.
                execResult = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                execResult = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return execResult;
        }
        #endregion

        #region ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_INSERT_INCREMENT
        /// <summary>
        /// ZGenericAsset 表_Trigger
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int execResult = 0;
            StringBuilder strBuilder = new StringBuilder();
            // True removes the insert trigger; rows inserted afterwards change no count.
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_INSERT_INCREMENT ");
                strBuilder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_INSERT_INCREMENT");
                targetCmd.CommandText = strBuilder.ToString();
            }
            else
            {
                // Has no column list and no link check, so every visible insert fires this
                // trigger. A NULL link makes NEW.ZHIGHLIGHTBEINGSUMMARYASSETS = Z_PK NULL, which
                // matches no row and changes nothing. An asset inserted hidden or trashed is
                // counted only after a later flag update makes it visible, through the flag
                // increment trigger.
                strBuilder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_INSERT_INCREMENT AFTER INSERT ON ZGENERICASSET FOR EACH ROW WHEN NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = IFNULL(ZSUMMARYCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGSUMMARYASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = strBuilder.ToString();
            }
            try
            {
                // Errors in the trigger body other than unknown tables or columns show up when
                // writes to ZGENERICASSET fire the trigger, not here.
                execResult = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                execResult = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return execResult;
        }
        #endregion

        #region ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_DELETE_DECREMENT
        /// <summary>
        /// ZGenericAsset 表_Trigger
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int execResult = 0;
            StringBuilder strBuilder = new StringBuilder();
            // The DELETE trigger is removed like the others; only this method drops it.
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_DELETE_DECREMENT ");
                strBuilder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_DELETE_DECREMENT");
                targetCmd.CommandText = strBuilder.ToString();
            }
            else
            {
                // Deleting a visible asset lowers its highlight's count by one, clamped at 0.
                // Hidden or trashed assets were never counted, so the WHEN clause skips them. Only
                // OLD exists in a DELETE trigger, which is why the link is read from OLD.
                strBuilder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_DELETE_DECREMENT AFTER DELETE ON ZGENERICASSET FOR EACH ROW WHEN OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = MAX(0,IFNULL(ZSUMMARYCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGSUMMARYASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = strBuilder.ToString();
            }
            try
            {
                // A failure here leaves any triggers already created by earlier calls in place;
                // nothing is rolled back by this method.
                execResult = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                execResult = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return execResult;
        }
        #endregion

        #region ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT
        /// <summary>
        /// ZGenericAsset 表_Trigger
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int execResult = 0;
            StringBuilder strBuilder = new StringBuilder();
            // From here on, the methods manage the overview-link triggers that keep
            // ZOVERVIEWCOUNT, using the same structure as the summary methods.
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT ");
                strBuilder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT");
                targetCmd.CommandText = strBuilder.ToString();
            }
            else
            {
                // This is the overview counterpart of the summary-link increment: it fires on
                // UPDATE OF ZHIGHLIGHTBEINGOVERVIEWASSETS when the asset is visible afterwards.
                // Example: a move from NULL to 6 passes the IS NOT NULL clause, and ZOVERVIEWCOUNT
                // on row 6 goes from 2 to 3. A move from 6 to NULL adds nothing here.
                strBuilder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGOVERVIEWASSETS ON ZGENERICASSET WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND ((NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS IS NOT NULL AND OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS != OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = IFNULL(ZOVERVIEWCOUNT,0) + 1 WHERE Z_PK = NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = strBuilder.ToString();
            }
            try
            {
                // Uses the same command text flow; the return value is passed back unchanged on
                // success.
                execResult = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                execResult = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return execResult;
        }
        #endregion

        #region ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT
        /// <summary>
        /// ZGenericAsset 表_Trigger
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int execResult = 0;
            StringBuilder strBuilder = new StringBuilder();
            // The drop name must stay in step with the CREATE text below.
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT ");
                strBuilder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT");
                targetCmd.CommandText = strBuilder.ToString();
            }
            else
            {
                // Judged on OLD visibility. Example: moving a visible asset from overview
                // highlight 6 to 8 lowers 6 from 3 to 2 here, while the increment trigger raises
                // 8. A count already at 0 stays 0 because of MAX.
                strBuilder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGOVERVIEWASSETS ON ZGENERICASSET WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND ((OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS IS NOT NULL AND NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS != OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = MAX(0,IFNULL(ZOVERVIEWCOUNT,0) - 1) WHERE Z_PK = OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = strBuilder.ToString();
            }
            try
            {
                // Any exception, not only SQLiteException, is caught below.
                execResult = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                execResult = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return execResult;
        }
        #endregion

        #region ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_INCREMENT
        /// <summary>
        /// ZGenericAsset 表_Trigger
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int execResult = 0;
            StringBuilder strBuilder = new StringBuilder();
            // The flag-based triggers have their own names and are dropped independently of the
            // link triggers.
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_INCREMENT ");
                strBuilder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = strBuilder.ToString();
            }
            else
            {
                // Fires when a flag change leaves the asset visible and its overview link is
                // unchanged. Example: ZHIDDEN going from 1 to 0 on an asset linked to 6 raises
                // ZOVERVIEWCOUNT on 6 by one. An UPDATE that also moves the link is left to the
                // link triggers.
                strBuilder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_INCREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZGENERICASSET FOR EACH ROW WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS == OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = IFNULL(ZOVERVIEWCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = strBuilder.ToString();
            }
            try
            {
                // The trigger exists only once this succeeds; on -1 the counts will not follow
                // later writes.
                execResult = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                execResult = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return execResult;
        }
        #endregion

        #region ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_DECREMENT
        /// <summary>
        /// ZGenericAsset 表_Trigger
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int execResult = 0;
            StringBuilder strBuilder = new StringBuilder();
            // Dropping this decrement while keeping its increment would let flag changes only ever
            // raise ZOVERVIEWCOUNT.
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_DECREMENT ");
                strBuilder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_DECREMENT");
                targetCmd.CommandText = strBuilder.ToString();
            }
            else
            {
                // Fires when a flag change takes a visible asset out of the counted state.
                // Example: ZTRASHEDSTATE going from 0 to 1 on an asset linked to 6 lowers that
                // count from 3 to 2. As in the summary version, the UPDATE uses OLD's link and the
                // SELECT uses NEW's, and the equality clause makes them the same row.
                strBuilder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_DECREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZGENERICASSET FOR EACH ROW WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS == NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = MAX(0,IFNULL(ZOVERVIEWCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = strBuilder.ToString();
            }
            try
            {
                // Runs synchronously on the caller's thread and connection.
                execResult = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                execResult = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return execResult;
        }
        #endregion

        #region ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_INSERT_INCREMENT
        /// <summary>
        /// ZGenericAsset 表_Trigger
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int execResult = 0;
            StringBuilder strBuilder = new StringBuilder();
            // Removes the overview insert trigger; inserts made afterwards leave ZOVERVIEWCOUNT
            // unchanged.
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_INSERT_INCREMENT ");
                strBuilder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_INSERT_INCREMENT");
                targetCmd.CommandText = strBuilder.ToString();
            }
            else
            {
                // Every insert of a visible asset adds one to the highlight named by its overview
                // link. A NULL link matches no row, and a NULL count starts from 0 through IFNULL,
                // so the first linked insert gives 1.
                strBuilder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_INSERT_INCREMENT AFTER INSERT ON ZGENERICASSET FOR EACH ROW WHEN NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = IFNULL(ZOVERVIEWCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = strBuilder.ToString();
            }
            try
            {
                // The result is returned to the caller without interpretation; only -1 from the
                // catch signals failure.
                execResult = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                execResult = -1;
                // The error is logged here and not rethrown, so the caller sees only the -1 return
                // value.
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return execResult;
        }
        #endregion


        #endregion
    }
}
