/*
 * Installs or removes SQLite triggers on ZASSET that keep the per-highlight counters ZASSETSCOUNT
 * and ZEXTENDEDCOUNT in ZPHOTOSHIGHLIGHT in step with asset inserts, deletes and updates. Each of
 * the seven methods puts one CREATE TRIGGER or DROP TRIGGER statement into the caller's command
 * and runs it. It returns the ExecuteNonQuery result, or -1 after logging an exception. An asset
 * is counted only while ZHIDDEN and ZTRASHEDSTATE are both 0. The triggers therefore come in
 * pairs: one raises a count when an asset becomes visible or joins a highlight, and its partner
 * lowers it when the asset leaves. The command and its connection belong to the caller, and these
 * methods only overwrite its CommandText.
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
        /// <summary>
        /// Lowers a highlight's ZEXTENDEDCOUNT when a visible asset is deleted, following the
        /// ZHIGHLIGHTBEINGEXTENDEDASSETS link rather than ZHIGHLIGHTBEINGASSETS; returns -1 on
        /// failure, otherwise the value reported by ExecuteNonQuery.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder stringBuilder = new StringBuilder();
            // When isRemove is true the trigger is dropped by name; the statement has no IF
            // EXISTS, so dropping a trigger that is absent throws, is caught below and yields -1.
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_DELETE_DECREMENT ");
                stringBuilder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_DELETE_DECREMENT");
                targetCmd.CommandText = stringBuilder.ToString();
            }
            else
            {
                // The WHEN clause reads OLD because only the removed row's values exist after a
                // delete. MAX(0, IFNULL(...) - 1) keeps the counter from going negative or staying
                // NULL: a NULL count becomes MAX(0,-1) = 0, and 5 becomes 4. There is no IF NOT
                // EXISTS, so creating a trigger that already exists fails with -1.
                stringBuilder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_DELETE_DECREMENT AFTER DELETE ON ZASSET FOR EACH ROW WHEN OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = MAX(0,IFNULL(ZEXTENDEDCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");
                targetCmd.CommandText = stringBuilder.ToString();
            }
            // Both branches share this execution; an exception is not rethrown, so callers learn
            // of failure only from the -1 return and the error log entry.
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

        /// <summary>
        /// Raises the new highlight's ZASSETSCOUNT when a visible asset's ZHIGHLIGHTBEINGASSETS is
        /// set or changed; it works with the UPDATE_DECREMENT method below, which lowers the old
        /// highlight's count in the same update.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder stringBuilder = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT ");
                stringBuilder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT");
                targetCmd.CommandText = stringBuilder.ToString();
            }
            else
            {
                // The separate IS NULL test is needed because NEW != OLD evaluates to NULL, not
                // true, when OLD is NULL. Trace: link NULL→7 matches the first clause, 3→7 matches
                // the second, and 7→NULL matches neither, which leaves that case to the decrement
                // trigger. Visibility is checked on NEW, so an asset unhidden and moved 3→7 in one
                // update is counted toward 7 here. The SELECT runs after the UPDATE, so
                // NSCoreDataTriggerUpdateAffectedObjectValue receives the already changed count.
                stringBuilder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGASSETS ON ZASSET WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND ((NEW.ZHIGHLIGHTBEINGASSETS IS NOT NULL AND OLD.ZHIGHLIGHTBEINGASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGASSETS != OLD.ZHIGHLIGHTBEINGASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = IFNULL(ZASSETSCOUNT,0) + 1 WHERE Z_PK = NEW.ZHIGHLIGHTBEINGASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = stringBuilder.ToString();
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

        private static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder stringBuilder = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT ");
                stringBuilder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT");
                targetCmd.CommandText = stringBuilder.ToString();
            }
            else
            {
                // Mirror of the increment: the IS NOT NULL clause covers a link cleared to NULL.
                // Visibility is checked on OLD, so the count is lowered only on the highlight the
                // asset was counted in. With link 3→7 while visible, this takes highlight 3 down
                // by one while the increment trigger adds one to 7.
                stringBuilder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGASSETS ON ZASSET WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND ((OLD.ZHIGHLIGHTBEINGASSETS IS NOT NULL AND NEW.ZHIGHLIGHTBEINGASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGASSETS != OLD.ZHIGHLIGHTBEINGASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = MAX(0,IFNULL(ZASSETSCOUNT,0) - 1) WHERE Z_PK = OLD.ZHIGHLIGHTBEINGASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = stringBuilder.ToString();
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

        /// <summary>
        /// Counts an asset back into its highlight when it becomes visible through a change of
        /// ZHIDDEN or ZTRASHEDSTATE while its highlight link stays the same.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder stringBuilder = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_INCREMENT ");
                stringBuilder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = stringBuilder.ToString();
            }
            else
            {
                // Requiring an unchanged link leaves updates that also move the asset to the link
                // triggers, so an update changing both is counted once. With a NULL link the ==
                // comparison is NULL and the trigger does not fire, and the UPDATE would match no
                // row anyway. Example: ZTRASHEDSTATE 1→0 with ZHIDDEN 0 and link 4 raises
                // highlight 4 by one.
                stringBuilder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_INCREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZASSET FOR EACH ROW WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (NEW.ZHIGHLIGHTBEINGASSETS == OLD.ZHIGHLIGHTBEINGASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = IFNULL(ZASSETSCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = stringBuilder.ToString();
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

        /// <summary>
        /// Takes an asset out of its highlight's count when it stops being visible through ZHIDDEN
        /// or ZTRASHEDSTATE while its highlight link stays the same.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder stringBuilder = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_DECREMENT ");
                stringBuilder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_DECREMENT");
                targetCmd.CommandText = stringBuilder.ToString();
            }
            else
            {
                // OLD must be visible and a flag must change, so the new row is hidden or trashed.
                // For example, ZHIDDEN 0→1 with link 4 lowers highlight 4's count, clamped at 0.
                // The closing SELECT filters on NEW's link, which the WHEN clause makes equal to
                // OLD's.
                stringBuilder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_DECREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZASSET FOR EACH ROW WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (OLD.ZHIGHLIGHTBEINGASSETS == NEW.ZHIGHLIGHTBEINGASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = MAX(0,IFNULL(ZASSETSCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = stringBuilder.ToString();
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

        /// <summary>
        /// Counts a newly inserted asset in its highlight if it arrives with ZHIDDEN and
        /// ZTRASHEDSTATE both 0.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder stringBuilder = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_INSERT_INCREMENT ");
                stringBuilder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_INSERT_INCREMENT");
                targetCmd.CommandText = stringBuilder.ToString();
            }
            else
            {
                // If NEW.ZHIGHLIGHTBEINGASSETS is NULL, the WHERE clauses match no row and both
                // statements in the body do nothing; a NULL count becomes 1 through IFNULL.
                stringBuilder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_INSERT_INCREMENT AFTER INSERT ON ZASSET FOR EACH ROW WHEN NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = IFNULL(ZASSETSCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = stringBuilder.ToString();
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

        /// <summary>
        /// Counterpart of the insert trigger: removes a deleted asset from its highlight's
        /// ZASSETSCOUNT, but only if the asset was visible and therefore counted.
        /// </summary>
        private static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int result = 0;
            StringBuilder stringBuilder = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_DELETE_DECREMENT ");
                stringBuilder.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_DELETE_DECREMENT");
                targetCmd.CommandText = stringBuilder.ToString();
            }
            else
            {
                // An asset deleted while hidden or trashed was already subtracted by the
                // hidden/trashed decrement trigger when it left the visible state, so the WHEN
                // clause skips it to avoid lowering the count twice.
                stringBuilder.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_DELETE_DECREMENT AFTER DELETE ON ZASSET FOR EACH ROW WHEN OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = MAX(0,IFNULL(ZASSETSCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = stringBuilder.ToString();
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
    }
}
