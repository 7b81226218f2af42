/*
 * Installs or removes SQLite triggers that keep stored counters in step with row changes. The
 * counters are ZASSETSCOUNT and ZEXTENDEDCOUNT in ZPHOTOSHIGHLIGHT and ZASSETVISIBLE in
 * ZDETECTEDFACE, driven by inserts, deletes and updates on ZASSET, ZGENERICASSET and
 * ZDETECTEDFACE. Each method takes the caller's SQLiteCommand and, according to isRemove,
 * overwrites its CommandText with a DROP TRIGGER or CREATE TRIGGER statement. It then runs the
 * statement with ExecuteNonQuery and returns that result, or -1 after logging an exception.
 * Increment and decrement triggers come in pairs whose WHEN clauses split the cases between them,
 * so a counter only stays balanced when both halves of its pair are installed. While a trigger is
 * absent, writes to its source table leave its counter untouched.
 */
using System;
using System.Text;
using ToolsHelper.SysLog;
using System.Data.Common;

namespace PhoneCleanView.DataAccess.QuickClean.PhotoClean
{
    public partial class PhotoDBTool
    {



        //ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_INSERT_INCREMENT
        private static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_INSERT_INCREMENT_Trigger(System.Data.SQLite.SQLiteCommand targetCmd, bool isRemove)
        {
            // Keeps the value ExecuteNonQuery returns; a caught exception replaces it with -1,
            // which is the only failure signal the caller receives.
            int result = 0;
            StringBuilder builder = new StringBuilder();
            // True drops the trigger by name; false creates it. Either way the shared command's
            // CommandText is overwritten and still holds this statement after the method returns.
            if (isRemove)
            {
                // Only the drop path writes an Info entry; a successful create logs nothing.
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_INSERT_INCREMENT ");
                // There is no IF EXISTS, so dropping a trigger that is not installed throws inside
                // ExecuteNonQuery and returns -1 through the catch below. Likewise, CREATE fails
                // if the name already exists.
                builder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_INSERT_INCREMENT");
                targetCmd.CommandText = builder.ToString();
            }
            else
            {
                // Fires once per inserted ZASSET row that is neither hidden nor trashed and adds 1
                // to ZEXTENDEDCOUNT of the highlight that ZHIGHLIGHTBEINGEXTENDEDASSETS points at.
                // IFNULL lets a NULL counter start from 0, so NULL becomes 1 and 4 becomes 5. If
                // the new row's reference is NULL, no highlight matches and nothing changes. The
                // trailing SELECT passes the updated value to
                // NSCoreDataTriggerUpdateAffectedObjectValue, which must be callable on the
                // connection when the trigger fires.
                builder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_INSERT_INCREMENT AFTER INSERT ON ZASSET FOR EACH ROW WHEN NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = IFNULL(ZEXTENDEDCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");
                targetCmd.CommandText = builder.ToString();
            }
            try
            {
                // The command must be bound to an open connection; any exception from that, or
                // from the SQL itself, is caught below instead of reaching the caller.
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                // The error is logged but not rethrown, so the caller has to test for -1.
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }

        //ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_DELETE_DECREMENT
        private static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_DELETE_DECREMENT_Trigger(System.Data.SQLite.SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder builder = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_DELETE_DECREMENT ");
                builder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_DELETE_DECREMENT");
                targetCmd.CommandText = builder.ToString();
            }
            else
            {
                // Mirror of the insert trigger for deleted rows that were visible. MAX(0, ...)
                // clamps at zero: a counter of 3 becomes 2, while NULL or 0 gives MAX(0, -1) = 0
                // instead of going negative. Rows that were hidden or trashed when deleted leave
                // the count alone, matching the insert rule that never counted them.
                builder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_DELETE_DECREMENT AFTER DELETE ON ZASSET FOR EACH ROW WHEN OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = MAX(0,IFNULL(ZEXTENDEDCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");
                targetCmd.CommandText = builder.ToString();
            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // After a failure the command still carries the statement that failed, so its
                // CommandText can be read back when diagnosing.
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }


        //ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT
        private static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT_Trigger(System.Data.SQLite.SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder builder = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT ");
                builder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT");
                targetCmd.CommandText = builder.ToString();
            }
            else
            {
                // UPDATE OF fires whenever ZHIGHLIGHTBEINGASSETS appears in an UPDATE's SET list,
                // even if the value is unchanged, so the WHEN clause tests for a real change. The
                // explicit NULL-to-value clause is needed because NEW != OLD yields NULL, not
                // true, when OLD is NULL. For example, moving a visible asset from highlight 5 to
                // 7 adds 1 to 7 here, while the paired decrement takes 1 from 5. Without FOR EACH
                // ROW it is still a row trigger, as SQLite has only row triggers.
                builder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGASSETS ON ZASSET WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND ((NEW.ZHIGHLIGHTBEINGASSETS IS NOT NULL AND OLD.ZHIGHLIGHTBEINGASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGASSETS != OLD.ZHIGHLIGHTBEINGASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = IFNULL(ZASSETSCOUNT,0) + 1 WHERE Z_PK = NEW.ZHIGHLIGHTBEINGASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = builder.ToString();

            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }

        //ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT
        private static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT_Trigger(System.Data.SQLite.SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder builder = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT ");
                builder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT");
                targetCmd.CommandText = builder.ToString();
            }
            else
            {
                // Visibility is judged on OLD, the state under which the asset was counted.
                // Clearing the reference to NULL is caught by the first clause, because the second
                // yields NULL in that case; the increment trigger ignores that change, so only
                // this one fires. A counter already at 0 stays 0 because of MAX.
                builder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGASSETS ON ZASSET WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND ((OLD.ZHIGHLIGHTBEINGASSETS IS NOT NULL AND NEW.ZHIGHLIGHTBEINGASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGASSETS != OLD.ZHIGHLIGHTBEINGASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = MAX(0,IFNULL(ZASSETSCOUNT,0) - 1) WHERE Z_PK = OLD.ZHIGHLIGHTBEINGASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = builder.ToString();
            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }

        //ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_INCREMENT
        private static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_INCREMENT_Trigger(System.Data.SQLite.SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder builder = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_INCREMENT ");
                builder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = builder.ToString();
            }
            else
            {
                // Counts an asset back in when it becomes visible without changing highlight:
                // ZHIDDEN going from 1 to 0 with ZTRASHEDSTATE 0 adds 1. Because NEW is all zero
                // and at least one flag differs, OLD cannot have been visible, so the matching
                // decrement never fires on the same update. NULL == NULL is NULL in SQL, so assets
                // with no highlight never fire this. Updates that also move the highlight are left
                // to the ZHIGHLIGHTBEINGASSETS pair.
                builder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_INCREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZASSET FOR EACH ROW WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (NEW.ZHIGHLIGHTBEINGASSETS == OLD.ZHIGHLIGHTBEINGASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = IFNULL(ZASSETSCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = builder.ToString();
            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }
        //ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_DECREMENT
        private static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_DECREMENT_Trigger(System.Data.SQLite.SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder builder = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_DECREMENT ");
                builder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_DECREMENT");
                targetCmd.CommandText = builder.ToString();
            }
            else
            {
                // Counterpart for an asset leaving the visible state: ZTRASHEDSTATE going from 0
                // to 1 takes 1 from its highlight. The SELECT reads NEW.ZHIGHLIGHTBEINGASSETS
                // while the UPDATE uses OLD; both name the same row because the WHEN clause
                // requires them to be equal.
                builder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_DECREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZASSET FOR EACH ROW WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (OLD.ZHIGHLIGHTBEINGASSETS == NEW.ZHIGHLIGHTBEINGASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = MAX(0,IFNULL(ZASSETSCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = builder.ToString();
            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }





        //ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_INSERT_INCREMENT
        private static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_INSERT_INCREMENT_Trigger(System.Data.SQLite.SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder builder = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_INSERT_INCREMENT ");
                builder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_INSERT_INCREMENT");
                targetCmd.CommandText = builder.ToString();
            }
            else
            {
                // Same shape as the ZEXTENDEDCOUNT insert trigger but keyed on
                // ZHIGHLIGHTBEINGASSETS. It fires on the same inserts, so a visible row carrying
                // both references raises both counters by 1.
                builder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_INSERT_INCREMENT AFTER INSERT ON ZASSET FOR EACH ROW WHEN NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = IFNULL(ZASSETSCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = builder.ToString();
            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }
        //ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_DELETE_DECREMENT
        private static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_DELETE_DECREMENT_Trigger(System.Data.SQLite.SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder builder = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_DELETE_DECREMENT ");
                builder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_DELETE_DECREMENT");
                targetCmd.CommandText = builder.ToString();
            }
            else
            {
                // Delete counterpart, clamped at zero. With the four update triggers above, each
                // counted asset adds or removes exactly 1 as it enters, leaves or moves, so
                // ZASSETSCOUNT only drifts through clamping or while a trigger of the set is
                // dropped.
                builder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_DELETE_DECREMENT AFTER DELETE ON ZASSET FOR EACH ROW WHEN OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = MAX(0,IFNULL(ZASSETSCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = builder.ToString();
            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }



        //ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_DELETE_DECREMENT
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_DELETE_DECREMENT_Trigger(System.Data.SQLite.SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder builder = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_DELETE_DECREMENT");
                builder.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_DELETE_DECREMENT");
                targetCmd.CommandText = builder.ToString();
            }
            else
            {

                // Visible here means ZTRASHEDSTATE, ZVISIBILITYSTATE and ZHIDDEN are all 0, a
                // stricter test than the ZASSET triggers use. Deleting such an asset lowers
                // ZASSETVISIBLE, clamped at 0, on every ZDETECTEDFACE row whose ZASSET points at
                // it, and the SELECT reports each of those rows.
                builder.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_DELETE_DECREMENT AFTER DELETE ON ZGENERICASSET FOR EACH ROW WHEN OLD.ZTRASHEDSTATE == 0 AND OLD.ZVISIBILITYSTATE == 0 AND OLD.ZHIDDEN == 0 BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = MAX(0,IFNULL(ZASSETVISIBLE,0) - 1) WHERE OLD.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = OLD.Z_PK; END;");
                targetCmd.CommandText = builder.ToString();
            }

            try
            {
                // A failure to create one trigger does not undo triggers other calls have already
                // installed; each call stands alone.
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }

        //ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_INSERT_INCREMENT
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_INSERT_INCREMENT_Trigger(System.Data.SQLite.SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder builder = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_INSERT_INCREMENT");
                builder.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_INSERT_INCREMENT");
                targetCmd.CommandText = builder.ToString();
            }
            else
            {
                // Adds 1 to ZASSETVISIBLE on each face that already references the new asset's
                // Z_PK. If no face references it yet, the UPDATE matches nothing and the SELECT
                // returns no rows.
                builder.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_INSERT_INCREMENT AFTER INSERT ON ZGENERICASSET FOR EACH ROW WHEN NEW.ZTRASHEDSTATE == 0 AND NEW.ZVISIBILITYSTATE == 0 AND NEW.ZHIDDEN == 0 BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = IFNULL(ZASSETVISIBLE,0) + 1 WHERE NEW.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK; END;");
                targetCmd.CommandText = builder.ToString();
            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }


        //ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_DECREMENT
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_DECREMENT_Trigger(System.Data.SQLite.SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder builder = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_DECREMENT");
                builder.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_DECREMENT");
                targetCmd.CommandText = builder.ToString();
            }
            else
            {
                // Fires only when a fully visible asset changes at least one of the three flags.
                // The != checks matter because UPDATE OF also fires when a listed column is
                // rewritten with its old value. For example, ZVISIBILITYSTATE going from 0 to 1
                // lowers each linked face by 1, while rewriting 0 as 0 does nothing.
                builder.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_DECREMENT AFTER UPDATE OF ZTRASHEDSTATE, ZVISIBILITYSTATE, ZHIDDEN ON ZGENERICASSET FOR EACH ROW WHEN (OLD.ZTRASHEDSTATE == 0 AND OLD.ZVISIBILITYSTATE == 0 AND OLD.ZHIDDEN == 0) AND (NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE OR NEW.ZVISIBILITYSTATE != OLD.ZVISIBILITYSTATE OR NEW.ZHIDDEN != OLD.ZHIDDEN) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = MAX(0,IFNULL(ZASSETVISIBLE,0) - 1) WHERE OLD.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK; END;");
                targetCmd.CommandText = builder.ToString();
            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }


        //ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_INCREMENT
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_INCREMENT_Trigger(System.Data.SQLite.SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder builder = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_INCREMENT ");
                builder.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = builder.ToString();
            }
            else
            {
                // Mirror of the decrement: it fires when at least one flag changed and all three
                // are now 0. That means OLD was not fully visible, so the two triggers never both
                // fire for one update and a face moves by at most 1.
                builder.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_INCREMENT AFTER UPDATE OF ZTRASHEDSTATE, ZVISIBILITYSTATE, ZHIDDEN ON ZGENERICASSET FOR EACH ROW WHEN (NEW.ZTRASHEDSTATE == 0 AND NEW.ZVISIBILITYSTATE == 0 AND NEW.ZHIDDEN == 0) AND (NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE OR NEW.ZVISIBILITYSTATE != OLD.ZVISIBILITYSTATE OR NEW.ZHIDDEN != OLD.ZHIDDEN) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = IFNULL(ZASSETVISIBLE,0) + 1 WHERE NEW.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK; END;");
                targetCmd.CommandText = builder.ToString();

            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return result;
        }

        //ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_INCREMENT
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_INCREMENT_Trigger(System.Data.SQLite.SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder builder = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_INCREMENT ");
                builder.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = builder.ToString();
            }
            else
            {
                // Fires on ZDETECTEDFACE itself when a face is pointed at a different asset or
                // gains one where it had none. Instead of adding 1, it recomputes the value: COUNT
                // over ZGENERICASSET on the primary key NEW.ZASSET gives 1 if that asset is fully
                // visible, and 0 if it is not or does not exist. Only the changed face row is
                // written. Because the body writes ZASSETVISIBLE and not ZASSET, it does not
                // retrigger itself. Setting ZASSET back to NULL does not fire, so the old value
                // stays.
                builder.Append(@"CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_INCREMENT AFTER UPDATE OF ZASSET ON ZDETECTEDFACE WHEN ((NEW.ZASSET IS NOT NULL AND OLD.ZASSET IS NULL) OR (NEW.ZASSET != OLD.ZASSET)) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = (SELECT COUNT(Z_PK) FROM ZGENERICASSET WHERE Z_PK = NEW.ZASSET AND (ZTRASHEDSTATE == 0 AND ZVISIBILITYSTATE == 0 AND ZHIDDEN == 0)) WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; END");
                targetCmd.CommandText = builder.ToString();


            }
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            // As with every method here, the caller receives ExecuteNonQuery's result on success
            // and -1 on any caught failure.
            return result;
        }




    }
}
