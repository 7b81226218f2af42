/*
 * Installs or removes SQLite triggers that keep two derived counters in step with their source
 * rows: ZDETECTEDFACE.ZASSETVISIBLE, which follows whether a face's linked ZGENERICASSET row is
 * untrashed, visible and unhidden, and ZPERSON.ZFACECOUNT, which counts a person's faces that are
 * unhidden and have ZASSETVISIBLE equal to 1. Each method takes a caller-prepared command and sets
 * its text to a DROP TRIGGER or a CREATE TRIGGER statement depending on isRemove. It then runs the
 * statement and returns the ExecuteNonQuery result, or -1 after logging an exception. The
 * face-level triggers write ZASSETVISIBLE, which is one of the columns the person update triggers
 * watch, so asset changes can reach person counts. Inside each trigger body a SELECT passes the
 * changed row's entity, key, column name and new value to
 * NSCoreDataTriggerUpdateAffectedObjectValue.
 */
using System;
using System.Data.SQLite;
using System.Text;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.Utilities.PhotosCameraRoll
{
    public partial class PhotoSqliteManage
    {
        /// <summary>
        /// Creates or drops the trigger that lowers ZASSETVISIBLE on the faces of a deleted asset,
        /// but only when that asset was counted as visible, meaning ZTRASHEDSTATE, ZVISIBILITYSTATE
        /// and ZHIDDEN were all 0. Only CommandText is replaced, so the caller keeps ownership of
        /// the command, its connection and any transaction on it.
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            var result = 0;
            var sb = new StringBuilder();
            // Only the drop path writes an info line; the create path logs only when it fails.
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_DELETE_DECREMENT");
                // There is no IF EXISTS clause, so dropping a trigger that is not installed throws
                // and the method returns -1.
                sb.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_DELETE_DECREMENT");
                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                // Worked example: ZASSETVISIBLE 1 becomes 0. A NULL is read as 0 by IFNULL, and 0
                // - 1 = -1 is clamped by MAX to 0, so the value never goes negative. If any of the
                // three state columns is NULL, the WHEN test is not true and nothing changes.
                sb.Append(
                    "CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_DELETE_DECREMENT AFTER DELETE ON ZGENERICASSET FOR EACH ROW WHEN OLD.ZTRASHEDSTATE == 0 AND OLD.ZVISIBILITYSTATE == 0 AND OLD.ZHIDDEN == 0 BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = MAX(0,IFNULL(ZASSETVISIBLE,0) - 1) WHERE OLD.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = OLD.Z_PK; END;");
                targetCmd.CommandText = sb.ToString();
            }

            // There is no IF NOT EXISTS either, so creating a trigger that is already installed
            // also throws here; re-creating one needs a drop first.
            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // -1 is the only failure signal and the exception is not rethrown, so callers must
                // check the return value.
                result = -1;
                LogMessager.Write($"StackTrace:{e.StackTrace}---Message:{e.Message}", LogMessager.LogMessageType.Error);
            }

            return result;
        }

        /// <summary>
        /// Counterpart of the delete trigger: when a newly inserted asset is visible, it adds one
        /// to ZASSETVISIBLE on the faces whose ZASSET holds the new key.
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            var result = 0;
            var sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_INSERT_INCREMENT");
                sb.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_INSERT_INCREMENT");
                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                // Worked example: NULL becomes IFNULL(NULL,0) + 1 = 1, and 1 becomes 2; nothing
                // caps the value upward. Only faces that already hold the new Z_PK are touched. A
                // face inserted later gets its value from the face insert trigger instead.
                sb.Append(
                    "CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_INSERT_INCREMENT AFTER INSERT ON ZGENERICASSET FOR EACH ROW WHEN NEW.ZTRASHEDSTATE == 0 AND NEW.ZVISIBILITYSTATE == 0 AND NEW.ZHIDDEN == 0 BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = IFNULL(ZASSETVISIBLE,0) + 1 WHERE NEW.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK; END;");
                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                result = -1;
                LogMessager.Write($"StackTrace:{e.StackTrace}---Message:{e.Message}", LogMessager.LogMessageType.Error);
            }

            return result;
        }


        /// <summary>
        /// Lowers ZASSETVISIBLE on an asset's faces when an update moves the asset out of the
        /// visible state.
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            var result = 0;
            var sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_DECREMENT");
                sb.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_DECREMENT");
                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                // This fires only when the old row was visible and at least one of the three
                // watched columns really changed. Example: ZHIDDEN going from 0 to 1 fires it.
                // ZTRASHEDSTATE going from 1 to 2 does not, because the old row was not visible. A
                // change from 0 to NULL makes the != test NULL, so that does not fire it either.
                sb.Append(
                    "CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_DECREMENT AFTER UPDATE OF ZTRASHEDSTATE, ZVISIBILITYSTATE, ZHIDDEN ON ZGENERICASSET FOR EACH ROW WHEN (OLD.ZTRASHEDSTATE == 0 AND OLD.ZVISIBILITYSTATE == 0 AND OLD.ZHIDDEN == 0) AND (NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE OR NEW.ZVISIBILITYSTATE != OLD.ZVISIBILITYSTATE OR NEW.ZHIDDEN != OLD.ZHIDDEN) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = MAX(0,IFNULL(ZASSETVISIBLE,0) - 1) WHERE OLD.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK; END;");
                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                result = -1;
                LogMessager.Write($"StackTrace:{e.StackTrace}---Message:{e.Message}", LogMessager.LogMessageType.Error);
            }

            return result;
        }

        /// <summary>
        /// Mirror of the update-decrement trigger: it raises ZASSETVISIBLE when an update makes an
        /// asset visible.
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            var result = 0;
            var sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_INCREMENT ");
                sb.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                // Example: ZHIDDEN going from 1 to 0, with the other two columns at 0, turns 0
                // into 1. This WHEN needs the new row visible and the decrement trigger needs the
                // old row visible. So one update that changes a watched column fires at most one
                // of the pair, and an update that rewrites equal values fires neither.
                sb.Append(
                    "CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_INCREMENT AFTER UPDATE OF ZTRASHEDSTATE, ZVISIBILITYSTATE, ZHIDDEN ON ZGENERICASSET FOR EACH ROW WHEN (NEW.ZTRASHEDSTATE == 0 AND NEW.ZVISIBILITYSTATE == 0 AND NEW.ZHIDDEN == 0) AND (NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE OR NEW.ZVISIBILITYSTATE != OLD.ZVISIBILITYSTATE OR NEW.ZHIDDEN != OLD.ZHIDDEN) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = IFNULL(ZASSETVISIBLE,0) + 1 WHERE NEW.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK; END;");
                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                result = -1;
                LogMessager.Write($"StackTrace:{e.StackTrace}---Message:{e.Message}", LogMessager.LogMessageType.Error);
            }

            return result;
        }

        /// <summary>
        /// Recomputes a face's ZASSETVISIBLE from scratch when its ZASSET link is set or changed,
        /// rather than adjusting it by one.
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            var result = 0;
            var sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_INCREMENT ");
                sb.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                // The separate IS NULL test is needed because NEW.ZASSET != OLD.ZASSET is NULL,
                // not true, when OLD.ZASSET is NULL. COUNT gives the number of visible asset rows
                // with the new key: 1 when that asset is visible, and 0 when it is hidden,
                // trashed, not visible or absent. Clearing the link is handled by the TO_NULL
                // trigger. The missing FOR EACH ROW changes nothing, since SQLite triggers are
                // always row-level.
                sb.Append(
                    "CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_INCREMENT AFTER UPDATE OF ZASSET ON ZDETECTEDFACE WHEN ((NEW.ZASSET IS NOT NULL AND OLD.ZASSET IS NULL) OR (NEW.ZASSET != OLD.ZASSET)) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = (SELECT COUNT(Z_PK) FROM ZGENERICASSET WHERE Z_PK = NEW.ZASSET AND (ZTRASHEDSTATE == 0 AND ZVISIBILITYSTATE == 0 AND ZHIDDEN == 0)) WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; END");
                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                result = -1;
                LogMessager.Write($"StackTrace:{e.StackTrace}---Message:{e.Message}", LogMessager.LogMessageType.Error);
            }

            return result;
        }

        /// <summary>
        /// Covers the case the link-change trigger skips, where ZASSET goes from a value to NULL.
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_TO_NULL_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            var result = 0;
            var sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_TO_NULL ");
                sb.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_TO_NULL");
                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                // A face with no asset cannot count as visible, so ZASSETVISIBLE is set straight
                // to 0 instead of being decremented. Example: ZASSET going from 42 to NULL gives
                // 0, whatever the old count was.
                sb.Append(
                    "CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_TO_NULL AFTER UPDATE OF ZASSET ON ZDETECTEDFACE WHEN (NEW.ZASSET IS NULL AND OLD.ZASSET IS NOT NULL) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = 0 WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; END");
                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                result = -1;
                LogMessager.Write($"StackTrace:{e.StackTrace}---Message:{e.Message}", LogMessager.LogMessageType.Error);
            }

            return result;
        }

        /// <summary>
        /// Sets ZASSETVISIBLE on each newly inserted face from the current state of its asset.
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(
            SQLiteCommand targetCmd, bool isRemove)
        {
            var result = 0;
            var sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo(
                    "Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZDETECTEDFACE_INSERT_INCREMENT ");
                sb.Append(
                    "DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZDETECTEDFACE_INSERT_INCREMENT");
                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                // There is no WHEN clause, so every face insert runs this, and any ZASSETVISIBLE
                // given in the INSERT is overwritten. If NEW.ZASSET is NULL, Z_PK = NULL is never
                // true, so COUNT gives 0 and the face starts as not visible.
                sb.Append(
                    "CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZDETECTEDFACE_INSERT_INCREMENT AFTER INSERT ON ZDETECTEDFACE FOR EACH ROW BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = (SELECT COUNT(Z_PK) FROM ZGENERICASSET WHERE (Z_PK = NEW.ZASSET) AND (ZTRASHEDSTATE == 0 AND ZVISIBILITYSTATE == 0 AND ZHIDDEN == 0)) WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; END");
                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                result = -1;
                LogMessager.Write($"StackTrace:{e.StackTrace}---Message:{e.Message}", LogMessager.LogMessageType.Error);
            }

            return result;
        }


        /// <summary>
        /// Keeps ZPERSON.ZFACECOUNT in step when a face row is deleted.
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            var result = 0;
            var sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT ");
                sb.Append("DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT");
                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                // Only a face that was counted, with ZHIDDEN 0 and ZASSETVISIBLE exactly 1, lowers
                // its person's count. Example: ZFACECOUNT 3 becomes 2, while NULL or 0 stays at 0
                // through IFNULL and MAX. A face whose ZPERSON is NULL matches no person row.
                sb.Append(
                    "CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT AFTER DELETE ON ZDETECTEDFACE FOR EACH ROW WHEN OLD.ZHIDDEN == 0 AND OLD.ZASSETVISIBLE == 1 BEGIN UPDATE ZPERSON SET ZFACECOUNT = MAX(0,IFNULL(ZFACECOUNT,0) - 1) WHERE OLD.ZPERSON = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = OLD.ZPERSON; END");
                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                result = -1;
                LogMessager.Write($"StackTrace:{e.StackTrace}---Message:{e.Message}", LogMessager.LogMessageType.Error);
            }

            return result;
        }

        /// <summary>
        /// Raises the person's count when a face is inserted already counted.
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd,
            bool isRemove)
        {
            var result = 0;
            var sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT ");
                sb.Append("DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT");
                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                // Example: a face inserted with ZHIDDEN 0, ZASSETVISIBLE 1 and ZPERSON 7 turns
                // person 7's ZFACECOUNT from NULL to 1, or from 4 to 5. A face inserted with
                // ZASSETVISIBLE other than 1 adds nothing here.
                sb.Append(
                    "CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT AFTER INSERT ON ZDETECTEDFACE FOR EACH ROW WHEN NEW.ZHIDDEN == 0 AND NEW.ZASSETVISIBLE == 1 BEGIN UPDATE ZPERSON SET ZFACECOUNT = IFNULL(ZFACECOUNT,0) + 1 WHERE NEW.ZPERSON = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = NEW.ZPERSON; END");
                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                result = -1;
                LogMessager.Write($"StackTrace:{e.StackTrace}---Message:{e.Message}", LogMessager.LogMessageType.Error);
            }

            return result;
        }

        /// <summary>
        /// Lowers the person's count when a face stops being counted but keeps the same person.
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd,
            bool isRemove)
        {
            var result = 0;
            var sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT ");
                sb.Append("DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT");
                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                // This fires when the old row was counted and ZHIDDEN or ZASSETVISIBLE changed,
                // for example ZHIDDEN going from 0 to 1 or ZASSETVISIBLE going from 1 to 0. The
                // OLD.ZPERSON == NEW.ZPERSON test leaves person reassignments to the ZPERSON
                // update triggers, so an update that changes person and visibility together is
                // counted once. With a NULL person the test is not true and nothing runs.
                sb.Append(
                    "CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT AFTER UPDATE OF ZHIDDEN, ZASSETVISIBLE ON ZDETECTEDFACE FOR EACH ROW WHEN (OLD.ZHIDDEN == 0 AND OLD.ZASSETVISIBLE == 1) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZASSETVISIBLE != OLD.ZASSETVISIBLE) AND (OLD.ZPERSON == NEW.ZPERSON) BEGIN UPDATE ZPERSON SET ZFACECOUNT = MAX(0,IFNULL(ZFACECOUNT,0) - 1) WHERE OLD.ZPERSON = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = NEW.ZPERSON; END");
                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                result = -1;
                LogMessager.Write($"StackTrace:{e.StackTrace}---Message:{e.Message}", LogMessager.LogMessageType.Error);
            }

            return result;
        }

        /// <summary>
        /// Raises the person's count when a face becomes counted under the same person. This is
        /// also how ZASSETVISIBLE changes made by the face triggers reach ZFACECOUNT.
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd,
            bool isRemove)
        {
            var result = 0;
            var sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT ");
                sb.Append("DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT");
                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                // Example: ZASSETVISIBLE going from 0 to 1 on an unhidden face of person 7 adds
                // one to person 7. One update fires at most one of this pair, because the
                // decrement needs the old row counted and this one needs the new row counted.
                sb.Append(
                    "CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT AFTER UPDATE OF ZHIDDEN, ZASSETVISIBLE ON ZDETECTEDFACE FOR EACH ROW WHEN (NEW.ZHIDDEN == 0 AND NEW.ZASSETVISIBLE == 1) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZASSETVISIBLE != OLD.ZASSETVISIBLE) AND (NEW.ZPERSON == OLD.ZPERSON) BEGIN UPDATE ZPERSON SET ZFACECOUNT = IFNULL(ZFACECOUNT,0) + 1 WHERE NEW.ZPERSON = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = NEW.ZPERSON; END");
                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                result = -1;
                LogMessager.Write($"StackTrace:{e.StackTrace}---Message:{e.Message}", LogMessager.LogMessageType.Error);
            }

            return result;
        }

        /// <summary>
        /// Initializes a new person's ZFACECOUNT by counting the faces that already point at its
        /// key.
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            var result = 0;
            var sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT ");
                sb.Append("DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT");
                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                // It counts faces with ZPERSON equal to the new key, ZHIDDEN 0 and ZASSETVISIBLE
                // 1, so any count given in the INSERT is replaced. Example: three such faces plus
                // one hidden face give 3.
                sb.Append(
                    "CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT AFTER INSERT ON ZPERSON FOR EACH ROW BEGIN UPDATE ZPERSON SET ZFACECOUNT = (SELECT COUNT(Z_PK) FROM ZDETECTEDFACE WHERE (ZPERSON = NEW.Z_PK) AND (ZHIDDEN == 0 AND ZASSETVISIBLE == 1)) WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = NEW.Z_PK; END;");
                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                result = -1;
                LogMessager.Write($"StackTrace:{e.StackTrace}---Message:{e.Message}", LogMessager.LogMessageType.Error);
            }

            return result;
        }

        /// <summary>
        /// Takes a counted face off its old person when its ZPERSON is changed or cleared.
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            var result = 0;
            var sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT ");
                sb.Append("DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT");
                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                // Example: a counted face moved from person 7 to person 9 lowers person 7 by one,
                // and the increment trigger adds it to 9. Setting ZPERSON to NULL fires only this
                // trigger. The visibility test reads OLD values, so an update that also hides the
                // face still removes it from the person it used to count toward.
                sb.Append(
                    "CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT AFTER UPDATE OF ZPERSON ON ZDETECTEDFACE WHEN (OLD.ZHIDDEN == 0 AND OLD.ZASSETVISIBLE == 1) AND ((OLD.ZPERSON IS NOT NULL AND NEW.ZPERSON IS NULL) OR (NEW.ZPERSON != OLD.ZPERSON)) BEGIN UPDATE ZPERSON SET ZFACECOUNT = MAX(0,IFNULL(ZFACECOUNT,0) - 1) WHERE Z_PK = OLD.ZPERSON; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = OLD.ZPERSON; END");
                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                result = -1;
                LogMessager.Write($"StackTrace:{e.StackTrace}---Message:{e.Message}", LogMessager.LogMessageType.Error);
            }

            return result;
        }

        
        /// <summary>
        /// Adds a counted face to its new person when ZPERSON is set or changed.
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            var result = 0;
            var sb = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT ");
                sb.Append("DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT");
                targetCmd.CommandText = sb.ToString();
            }
            else
            {
                // The IS NULL branch covers giving a person to a face that had none, since NULL !=
                // value is not true. The visibility test reads NEW values. Example: a face moved
                // from 7 to 9 and hidden in the same update lowers person 7 but leaves person 9
                // unchanged.
                sb.Append(
                    "CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT AFTER UPDATE OF ZPERSON ON ZDETECTEDFACE WHEN (NEW.ZHIDDEN == 0 AND NEW.ZASSETVISIBLE == 1) AND ((NEW.ZPERSON IS NOT NULL AND OLD.ZPERSON IS NULL) OR (NEW.ZPERSON != OLD.ZPERSON)) BEGIN UPDATE ZPERSON SET ZFACECOUNT = IFNULL(ZFACECOUNT,0) + 1 WHERE Z_PK = NEW.ZPERSON; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = NEW.ZPERSON; END");
                targetCmd.CommandText = sb.ToString();
            }

            try
            {
                result = targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                result = -1;
                LogMessager.Write($"StackTrace:{e.StackTrace}---Message:{e.Message}", LogMessager.LogMessageType.Error);
            }

            return result;
        }
    }
}
