/*
 * Installs or drops SQLite triggers that keep stored counters in step with asset rows:
 * ZASSETSCOUNT and ZSUMMARYCOUNT on ZPHOTOSHIGHLIGHT, and ZASSETVISIBLE on ZDETECTEDFACE. Each
 * private static method takes a command from the caller and a flag. True sets the command text to
 * a DROP TRIGGER, false sets it to the matching CREATE TRIGGER. The method then runs it and
 * returns ExecuteNonQuery's result, or -1 after logging an exception. The methods share no state
 * beyond the command they are handed, so the caller owns the connection, the transaction and the
 * order of calls.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.Utilities.PhotosCameraRoll
{
    public partial class PhotoSqliteManage
    {
        #region Trigger

        /// <summary>
        /// ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger
        /// </summary>
        /// <param name="targetCmd"></param>
        /// <param name="isRemove"></param>
        /// <returns></returns>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            // Overwritten by ExecuteNonQuery's return on success or by -1 on any exception, so
            // callers should test for -1 rather than for a positive count.
            int result = 0;
            StringBuilder sbSql = new StringBuilder();
            // True drops the trigger and false creates it. Neither form uses IF EXISTS or IF NOT
            // EXISTS, so dropping an absent trigger, or creating one that already exists, throws
            // inside the try below and comes back as -1.
            if (isRemove)
            {
                // Only the drop path writes an info log; creation is logged only when it fails.
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_DELETE_DECREMENT ");
                sbSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_DELETE_DECREMENT");
                // The caller's command text is replaced and stays replaced after return, so a
                // reused command must be given new text before its next use.
                targetCmd.CommandText = sbSql.ToString();
            }
            else
            {
                // Fires after each ZGENERICASSET row is deleted whose ZHIDDEN and ZTRASHEDSTATE
                // were both 0, and lowers ZASSETSCOUNT on the highlight that row pointed to
                // through ZHIGHLIGHTBEINGASSETS. MAX(0, IFNULL(x,0) - 1) treats NULL as 0 and
                // never goes negative: 3 becomes 2, while NULL and 0 both become 0. If the deleted
                // row's link was NULL, no highlight matches and nothing changes. This trigger sits
                // on ZGENERICASSET rather than ZASSET, so that table must exist when it is
                // created.
                sbSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_DELETE_DECREMENT AFTER DELETE ON ZGENERICASSET FOR EACH ROW WHEN OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = MAX(0,IFNULL(ZASSETSCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = sbSql.ToString();
            }
            try
            {
                // Runs on whatever connection and transaction the command already carries; an
                // unopened connection throws and is caught below like any SQL error.
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                // Every exception is swallowed here. Its stack trace and message go to the error
                // log, and -1 is returned instead of rethrowing, so a batch of these calls carries
                // on past a failure.
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Error);

            }
            return result;
        }

        /// <summary>
        /// ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT_Trigger
        /// </summary>
        /// <param name="targetCmd"></param>
        /// <param name="isRemove"></param>
        /// <returns></returns>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sbSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT");
                // Dropping removes only the trigger; counters it already maintained keep their
                // current values and are no longer adjusted by later writes.
                sbSql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT");
                targetCmd.CommandText = sbSql.ToString();
            }
            else
            {
                // Fires after a ZASSET row is deleted while its ZTRASHEDSTATE, ZVISIBILITYSTATE
                // and ZHIDDEN were all 0. It lowers ZASSETVISIBLE by one, floored at 0, on every
                // ZDETECTEDFACE row whose ZASSET held the deleted key; with two faces on that
                // asset, both drop, for example from 1 to 0. A NULL in any of the three states
                // makes the WHEN test NULL, so such rows never move the counter.
                sbSql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT AFTER DELETE ON ZASSET FOR EACH ROW WHEN OLD.ZTRASHEDSTATE == 0 AND OLD.ZVISIBILITYSTATE == 0 AND OLD.ZHIDDEN == 0 BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = MAX(0,IFNULL(ZASSETVISIBLE,0) - 1) WHERE OLD.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = OLD.Z_PK; END;");
                // The closing SELECT passes each touched face's table name, Z_ENT, Z_PK, column
                // name and new value to NSCoreDataTriggerUpdateAffectedObjectValue. That function
                // is not built into SQLite, so the connection that runs the firing statement must
                // provide it.
                targetCmd.CommandText = sbSql.ToString();
            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Error);

            }
            return result;
        }
        /// <summary>
        /// ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT_Trigger
        /// </summary>
        /// <param name="targetCmd"></param>
        /// <param name="isRemove"></param>
        /// <returns></returns>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sbSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT");
                sbSql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT");
                targetCmd.CommandText = sbSql.ToString();
            }
            else
            {
                // Mirror of the delete trigger: after a ZASSET insert whose three state columns
                // are all 0, each ZDETECTEDFACE row already referencing the new key gains one in
                // ZASSETVISIBLE, with NULL counting as 0 (NULL becomes 1, 1 becomes 2). Faces
                // inserted later are set by the ZDETECTEDFACE insert trigger, which computes the
                // value from scratch.
                sbSql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT AFTER INSERT ON ZASSET FOR EACH ROW WHEN NEW.ZTRASHEDSTATE == 0 AND NEW.ZVISIBILITYSTATE == 0 AND NEW.ZHIDDEN == 0 BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = IFNULL(ZASSETVISIBLE,0) + 1 WHERE NEW.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK; END;");
                targetCmd.CommandText = sbSql.ToString();
            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Error);

            }
            return result;
        }
        /// <summary>
        /// ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT_Trigger
        /// </summary>
        /// <param name="targetCmd"></param>
        /// <param name="isRemove"></param>
        /// <returns></returns>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sbSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT"); ;
                sbSql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT"); ;
                targetCmd.CommandText = sbSql.ToString();
            }
            else
            {
                // Fires when an update of ZTRASHEDSTATE, ZVISIBILITYSTATE or ZHIDDEN hits a row
                // that had all three at 0 and at least one of them really changed. Every face on
                // that asset then loses one from ZASSETVISIBLE, floored at 0. For example, ZHIDDEN
                // going from 0 to 1 decrements here. An update that rewrites the same values, or
                // that leaves a state NULL, fires nothing. The SELECT filters on NEW.Z_PK while
                // the UPDATE used OLD.Z_PK; both name the same row as long as the key is not
                // changed in that statement.
                sbSql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT AFTER UPDATE OF ZTRASHEDSTATE, ZVISIBILITYSTATE, ZHIDDEN ON ZASSET FOR EACH ROW WHEN (OLD.ZTRASHEDSTATE == 0 AND OLD.ZVISIBILITYSTATE == 0 AND OLD.ZHIDDEN == 0) AND (NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE OR NEW.ZVISIBILITYSTATE != OLD.ZVISIBILITYSTATE OR NEW.ZHIDDEN != OLD.ZHIDDEN) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = MAX(0,IFNULL(ZASSETVISIBLE,0) - 1) WHERE OLD.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK; END;");
                targetCmd.CommandText = sbSql.ToString();
            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Error);

            }
            return result;
        }
        /// <summary>
        /// ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT_Trigger
        /// </summary>
        /// <param name="targetCmd"></param>
        /// <param name="isRemove"></param>
        /// <returns></returns>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sbSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT ");
                sbSql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = sbSql.ToString();
            }
            else
            {
                // Counterpart of the update decrement: the row must end with all three states at 0
                // and one of them must have changed, so ZHIDDEN going from 1 to 0 raises each
                // linked face's ZASSETVISIBLE by one. The two update triggers can never both fire
                // for one row change. One needs all three old states at 0 and the other all three
                // new states at 0, while some state must differ between old and new.
                sbSql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT AFTER UPDATE OF ZTRASHEDSTATE, ZVISIBILITYSTATE, ZHIDDEN ON ZASSET FOR EACH ROW WHEN (NEW.ZTRASHEDSTATE == 0 AND NEW.ZVISIBILITYSTATE == 0 AND NEW.ZHIDDEN == 0) AND (NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE OR NEW.ZVISIBILITYSTATE != OLD.ZVISIBILITYSTATE OR NEW.ZHIDDEN != OLD.ZHIDDEN) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = IFNULL(ZASSETVISIBLE,0) + 1 WHERE NEW.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK; END;");
                targetCmd.CommandText = sbSql.ToString();
            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Error);

            }
            return result;
        }
        /// <summary>
        /// ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT_Trigger
        /// </summary>
        /// <param name="targetCmd"></param>
        /// <param name="isRemove"></param>
        /// <returns></returns>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sbSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT ");
                sbSql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = sbSql.ToString();
            }
            else
            {
                // Fires when a face's ZASSET goes from NULL to a key or changes to another key.
                // The separate IS NOT NULL test is needed because NEW.ZASSET != OLD.ZASSET yields
                // NULL, not true, when OLD.ZASSET is NULL. Rather than add or subtract, the
                // trigger recomputes ZASSETVISIBLE as a COUNT of ZASSET rows with that key and all
                // three states at 0, giving 1 or 0; moving a face onto a hidden asset yields 0.
                // The body writes ZASSETVISIBLE, not ZASSET, so it does not refire this trigger.
                sbSql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT AFTER UPDATE OF ZASSET ON ZDETECTEDFACE WHEN ((NEW.ZASSET IS NOT NULL AND OLD.ZASSET IS NULL) OR (NEW.ZASSET != OLD.ZASSET)) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = (SELECT COUNT(Z_PK) FROM ZASSET WHERE Z_PK = NEW.ZASSET AND (ZTRASHEDSTATE == 0 AND ZVISIBILITYSTATE == 0 AND ZHIDDEN == 0)) WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; END");
                targetCmd.CommandText = sbSql.ToString();
            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Error);

            }
            return result;
        }
        /// <summary>
        /// ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL_Trigger
        /// </summary>
        /// <param name="targetCmd"></param>
        /// <param name="isRemove"></param>
        /// <returns></returns>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sbSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL ");
                sbSql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL");
                targetCmd.CommandText = sbSql.ToString();
            }
            else
            {
                // Covers the case the previous trigger leaves out, where a face's ZASSET goes from
                // a key to NULL. The face then points at no asset, so ZASSETVISIBLE is set
                // straight to 0 rather than decremented. A change from NULL to NULL matches
                // neither trigger and leaves the value as it was.
                sbSql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL AFTER UPDATE OF ZASSET ON ZDETECTEDFACE WHEN (NEW.ZASSET IS NULL AND OLD.ZASSET IS NOT NULL) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = 0 WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; END");
                targetCmd.CommandText = sbSql.ToString();
            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Error);

            }
            return result;
        }
        /// <summary>
        /// ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT_Trigger
        /// </summary>
        /// <param name="targetCmd"></param>
        /// <param name="isRemove"></param>
        /// <returns></returns>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sbSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT ");
                sbSql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT");
                targetCmd.CommandText = sbSql.ToString();
            }
            else
            {
                // On each new ZDETECTEDFACE row, ZASSETVISIBLE is set from a COUNT of matching
                // ZASSET rows with all three states at 0. A face inserted with a NULL or unknown
                // ZASSET, or pointing at a trashed asset, starts at 0, and a face on a visible
                // asset starts at 1. The body updates only ZASSETVISIBLE, so it does not set off
                // the UPDATE OF ZASSET triggers.
                sbSql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT AFTER INSERT ON ZDETECTEDFACE FOR EACH ROW BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = (SELECT COUNT(Z_PK) FROM ZASSET WHERE (Z_PK = NEW.ZASSET) AND (ZTRASHEDSTATE == 0 AND ZVISIBILITYSTATE == 0 AND ZHIDDEN == 0)) WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; END");
                targetCmd.CommandText = sbSql.ToString();
            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Error);

            }
            return result;
        }
        /// <summary>
        /// ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT_Trigger
        /// </summary>
        /// <param name="targetCmd"></param>
        /// <param name="isRemove"></param>
        /// <returns></returns>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sbSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT ");
                sbSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT");
                targetCmd.CommandText = sbSql.ToString();
            }
            else
            {
                // Fires when an asset's ZHIGHLIGHTBEINGSUMMARYASSETS moves from NULL to a
                // highlight, or from one highlight to another, and the asset is neither hidden nor
                // trashed afterwards. The new highlight's ZSUMMARYCOUNT then rises by one, with
                // NULL counting as 0. Together with the decrement trigger, a move from highlight 4
                // to highlight 9 leaves 4 one lower and 9 one higher. Clearing the link to NULL
                // does not fire this trigger.
                sbSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGSUMMARYASSETS ON ZASSET WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND ((NEW.ZHIGHLIGHTBEINGSUMMARYASSETS IS NOT NULL AND OLD.ZHIGHLIGHTBEINGSUMMARYASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGSUMMARYASSETS != OLD.ZHIGHLIGHTBEINGSUMMARYASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = IFNULL(ZSUMMARYCOUNT,0) + 1 WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = sbSql.ToString();
            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }
        /// <summary>
        /// ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT_Trigger
        /// </summary>
        /// <param name="targetCmd"></param>
        /// <param name="isRemove"></param>
        /// <returns></returns>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sbSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT ");
                sbSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT");
                targetCmd.CommandText = sbSql.ToString();
            }
            else
            {
                // Takes the asset off the highlight it left: fires when the link is cleared or
                // changed and the asset was neither hidden nor trashed before, lowering the old
                // highlight's ZSUMMARYCOUNT by one, floored at 0. Gating on the OLD states keeps
                // counts balanced when the states and the link change together. An update that
                // unhides an asset (ZHIDDEN 1 to 0) and moves it from 4 to 9 raises 9 through the
                // increment trigger but leaves 4 alone, since 4 never counted it.
                sbSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGSUMMARYASSETS ON ZASSET WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND ((OLD.ZHIGHLIGHTBEINGSUMMARYASSETS IS NOT NULL AND NEW.ZHIGHLIGHTBEINGSUMMARYASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGSUMMARYASSETS != OLD.ZHIGHLIGHTBEINGSUMMARYASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = MAX(0,IFNULL(ZSUMMARYCOUNT,0) - 1) WHERE Z_PK = OLD.ZHIGHLIGHTBEINGSUMMARYASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = sbSql.ToString();
            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Error);

            }
            return result;
        }
        /// <summary>
        /// ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_INCREMENT_Trigger
        /// </summary>
        /// <param name="targetCmd"></param>
        /// <param name="isRemove"></param>
        /// <returns></returns>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sbSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_INCREMENT ");
                sbSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = sbSql.ToString();
            }
            else
            {
                // Handles a change of ZHIDDEN or ZTRASHEDSTATE that leaves the asset neither
                // hidden nor trashed while its highlight link stays the same; for example,
                // ZTRASHEDSTATE going from 1 to 0 adds one to that highlight's ZSUMMARYCOUNT. The
                // equality test on the link hands every link-changing update to the two triggers
                // above, so a statement that changes both is counted once. A NULL link also fails
                // the test, which changes nothing, since no highlight would match.
                sbSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_INCREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZASSET FOR EACH ROW WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (NEW.ZHIGHLIGHTBEINGSUMMARYASSETS == OLD.ZHIGHLIGHTBEINGSUMMARYASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = IFNULL(ZSUMMARYCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGSUMMARYASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = sbSql.ToString();
            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Error);

            }
            return result;
        }
        /// <summary>
        /// ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_DECREMENT_Trigger
        /// </summary>
        /// <param name="targetCmd"></param>
        /// <param name="isRemove"></param>
        /// <returns></returns>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sbSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_DECREMENT "); 
                sbSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_DECREMENT"); 
                targetCmd.CommandText = sbSql.ToString();
            }
            else
            {
                // Opposite case of the previous trigger: the asset was neither hidden nor trashed,
                // one of those states changed, and the link stayed the same. Its highlight's
                // ZSUMMARYCOUNT then drops by one, floored at 0, so 2 becomes 1. The SELECT uses
                // the NEW link, which the WHEN test has already made equal to the OLD one.
                sbSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_DECREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZASSET FOR EACH ROW WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (OLD.ZHIGHLIGHTBEINGSUMMARYASSETS == NEW.ZHIGHLIGHTBEINGSUMMARYASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = MAX(0,IFNULL(ZSUMMARYCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGSUMMARYASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = sbSql.ToString();
            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }
        /// <summary>
        /// ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_INSERT_INCREMENT_Trigger
        /// </summary>
        /// <param name="targetCmd"></param>
        /// <param name="isRemove"></param>
        /// <returns></returns>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder sbSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_INSERT_INCREMENT ");
                sbSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_INSERT_INCREMENT");
                targetCmd.CommandText = sbSql.ToString();
            }
            else
            {
                // Counts a newly inserted asset toward its highlight's ZSUMMARYCOUNT when it is
                // neither hidden nor trashed; with NULL counting as 0, a highlight at NULL becomes
                // 1. An asset inserted without a highlight link matches no ZPHOTOSHIGHLIGHT row
                // and changes nothing. Unlike the ZASSETVISIBLE triggers, the ZSUMMARYCOUNT
                // conditions ignore ZVISIBILITYSTATE.
                sbSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_INSERT_INCREMENT AFTER INSERT ON ZASSET FOR EACH ROW WHEN NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZSUMMARYCOUNT = IFNULL(ZSUMMARYCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGSUMMARYASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZSUMMARYCOUNT', ZSUMMARYCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGSUMMARYASSETS; END;");
                targetCmd.CommandText = sbSql.ToString();
            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Error);

            }
            return result;
        }
        #endregion
    }
}
