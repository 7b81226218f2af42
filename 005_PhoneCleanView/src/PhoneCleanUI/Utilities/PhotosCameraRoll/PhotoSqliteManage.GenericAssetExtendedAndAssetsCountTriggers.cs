/*
 * Creates or drops SQLite triggers on ZGENERICASSET that keep the ZOVERVIEWCOUNT, ZEXTENDEDCOUNT
 * and ZASSETSCOUNT columns of ZPHOTOSHIGHLIGHT in step with the asset rows linked to each
 * highlight. Each method takes a caller-owned SQLiteCommand and a flag: true runs DROP TRIGGER,
 * false runs CREATE TRIGGER, and the ExecuteNonQuery result is returned, or -1 after a logged
 * exception. An asset counts only while ZHIDDEN and ZTRASHEDSTATE are both 0, so increment and
 * decrement triggers pair up across insert, delete, link changes and visibility changes. The
 * methods share no state, but creating an existing trigger or dropping a missing one fails.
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
        /// 删除
        /// </summary>
        static int ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            // Starts at 0 and ends as the ExecuteNonQuery result, or -1 if the statement threw, so
            // the caller can tell failure apart by the negative value alone.
            int affectRow = 0;
            StringBuilder strSql = new StringBuilder();
            // The DROP has no IF EXISTS, so removing a trigger that is not installed throws inside
            // the try below and the method returns -1; the CREATE has no IF NOT EXISTS, so
            // installing twice fails the same way.
            if (isRemove)
            {
                // Only the drop path logs before running; the create path writes to the log only
                // when it fails.
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_DELETE_DECREMENT ");
                strSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_DELETE_DECREMENT");
                // Overwrites whatever CommandText the caller's command held and leaves this text
                // on it after return; the command and its connection are neither opened nor
                // disposed here, so the caller must supply an open one.
                targetCmd.CommandText = strSql.ToString();
            }
            else
            {
                // Fires for each deleted asset that was visible, since a hidden or trashed asset
                // was never counted. MAX(0, IFNULL(ZOVERVIEWCOUNT,0) - 1) floors the counter: 5
                // becomes 4, 0 stays 0, NULL becomes 0. The SELECT then hands the table name, the
                // highlight's Z_ENT and Z_PK, the column name and the new count to
                // NSCoreDataTriggerUpdateAffectedObjectValue. An asset whose
                // ZHIGHLIGHTBEINGOVERVIEWASSETS is NULL matches no Z_PK, so neither statement
                // touches a row.
                strSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_DELETE_DECREMENT AFTER DELETE ON ZGENERICASSET FOR EACH ROW WHEN OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZOVERVIEWCOUNT = MAX(0,IFNULL(ZOVERVIEWCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZOVERVIEWCOUNT', ZOVERVIEWCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGOVERVIEWASSETS; END;");
                targetCmd.CommandText = strSql.ToString();
            }
            try
            {
                // CREATE and DROP run at once rather than being deferred, so a trigger exists from
                // this call until a matching call with isRemove true.
                affectRow = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                // The exception is swallowed here, so a trigger that was not created or dropped is
                // visible to the caller only through this -1.
                affectRow = -1;
                // Both the stack trace and the message are written, at Info level rather than an
                // error level.
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Info);
            }
            return affectRow;
        }

        /// <summary>
        /// Raises ZEXTENDEDCOUNT on the highlight an asset is newly linked to through
        /// ZHIGHLIGHTBEINGEXTENDEDASSETS; it is paired with the matching UPDATE_DECREMENT method,
        /// which lowers the count on the highlight the asset leaves.
        /// </summary>
        static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int affectRow = 0;
            StringBuilder strSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT ");
                strSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT");
                targetCmd.CommandText = strSql.ToString();
            }
            else
            {
                // Two link branches are needed because in SQL NULL != 5 yields NULL, not true: the
                // IS NULL branch catches NULL to 5 and the != branch catches 5 to 7, while 7 to
                // NULL fires neither and is left to the decrement trigger. Visibility is tested on
                // NEW values, so the asset must be visible after the update to be counted.
                // Omitting FOR EACH ROW changes nothing, as SQLite triggers are row-level only.
                strSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGEXTENDEDASSETS ON ZGENERICASSET WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND ((NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS IS NOT NULL AND OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS != OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = IFNULL(ZEXTENDEDCOUNT,0) + 1 WHERE Z_PK = NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");
                targetCmd.CommandText = strSql.ToString();
            }
            try
            {
                affectRow = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                affectRow = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Info);
            }
            return affectRow;
        }

        static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int affectRow = 0;
            StringBuilder strSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT ");
                strSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT");
                targetCmd.CommandText = strSql.ToString();
            }
            else
            {
                // Mirror of the increment trigger, testing OLD visibility, because the asset was
                // counted under its old link only if it was visible before. Moving from 5 to 7
                // fires both triggers, so highlight 5 loses one and highlight 7 gains one; moving
                // from 7 to NULL fires only this one, lowering highlight 7.
                strSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGEXTENDEDASSETS ON ZGENERICASSET WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND ((OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS IS NOT NULL AND NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS != OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = MAX(0,IFNULL(ZEXTENDEDCOUNT,0) - 1) WHERE Z_PK = OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");
                targetCmd.CommandText = strSql.ToString();
            }
            try
            {
                affectRow = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                affectRow = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Info);
            }
            return affectRow;
        }

        /// <summary>
        /// Counts an asset back in when it becomes visible again while keeping the same
        /// ZHIGHLIGHTBEINGEXTENDEDASSETS link.
        /// </summary>
        static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int affectRow = 0;
            StringBuilder strSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_INCREMENT ");
                strSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = strSql.ToString();
            }
            else
            {
                // Fires when both flags end at 0 and at least one changed, e.g. ZHIDDEN 1 to 0
                // with ZTRASHEDSTATE 0. Requiring an unchanged link leaves updates that also move
                // the asset to the link-change triggers, so one update never counts the asset
                // twice. Since NULL == NULL yields NULL, an unlinked asset never fires this
                // trigger.
                strSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_INCREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZGENERICASSET FOR EACH ROW WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS == OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = IFNULL(ZEXTENDEDCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");
                targetCmd.CommandText = strSql.ToString();
            }
            try
            {
                affectRow = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                affectRow = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Info);
            }
            return affectRow;
        }

        /// <summary>
        /// Counts an asset out when it is hidden or trashed while keeping the same
        /// ZHIGHLIGHTBEINGEXTENDEDASSETS link.
        /// </summary>
        static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int affectRow = 0;
            StringBuilder strSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_DECREMENT ");
                strSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_DECREMENT");
                targetCmd.CommandText = strSql.ToString();
            }
            else
            {
                // Fires when the asset was visible and a flag changed, e.g. ZTRASHEDSTATE 0 to 1
                // with ZHIDDEN 0. The UPDATE matches on OLD's link and the SELECT on NEW's, but
                // the WHEN clause forces them equal, so both address the same highlight.
                strSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_DECREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZGENERICASSET FOR EACH ROW WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS == NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = MAX(0,IFNULL(ZEXTENDEDCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");
                targetCmd.CommandText = strSql.ToString();
            }
            try
            {
                affectRow = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                affectRow = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Info);
            }
            return affectRow;
        }

        /// <summary>
        /// 添加
        /// </summary>
        static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            // Installs the insert half of the ZEXTENDEDCOUNT bookkeeping; without it, rows added
            // after installation would never be counted.
            int affectRow = 0;
            StringBuilder strSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_INSERT_INCREMENT ");
                strSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_INSERT_INCREMENT");
                targetCmd.CommandText = strSql.ToString();
            }
            else
            {
                // A new visible asset adds one to the highlight it links to, so a NULL counter
                // becomes 1 and 3 becomes 4; a new hidden or trashed asset, or one with a NULL
                // link, changes nothing.
                strSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_INSERT_INCREMENT AFTER INSERT ON ZGENERICASSET FOR EACH ROW WHEN NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = IFNULL(ZEXTENDEDCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");
                targetCmd.CommandText = strSql.ToString();
            }
            try
            {
                affectRow = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                affectRow = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Info);
            }
            return affectRow;
        }

        /// <summary>
        /// 删除
        /// </summary>
        static int ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            // Installs the delete half of the ZEXTENDEDCOUNT bookkeeping, undoing what the insert
            // trigger added.
            int affectRow = 0;
            StringBuilder strSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_DELETE_DECREMENT ");
                strSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_DELETE_DECREMENT");
                targetCmd.CommandText = strSql.ToString();
            }
            else
            {
                // Only rows that were visible when deleted subtract one, matching the insert and
                // visibility triggers that added them, and the MAX floor keeps the counter at 0 or
                // above.
                strSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_DELETE_DECREMENT AFTER DELETE ON ZGENERICASSET FOR EACH ROW WHEN OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZEXTENDEDCOUNT = MAX(0,IFNULL(ZEXTENDEDCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZEXTENDEDCOUNT', ZEXTENDEDCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGEXTENDEDASSETS; END;");
                targetCmd.CommandText = strSql.ToString();
            }
            try
            {
                affectRow = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                affectRow = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Info);
            }
            return affectRow;
        }

        /// <summary>
        /// Same link-change increment as the ZEXTENDEDCOUNT version, applied to
        /// ZHIGHLIGHTBEINGASSETS and ZASSETSCOUNT.
        /// </summary>
        static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int affectRow = 0;
            StringBuilder strSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT ");
                strSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT");
                targetCmd.CommandText = strSql.ToString();
            }
            else
            {
                // NULL to 4 and 4 to 9 both add one to the new highlight; 9 to NULL fires nothing
                // here, and the asset must be visible after the update.
                strSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGASSETS ON ZGENERICASSET WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND ((NEW.ZHIGHLIGHTBEINGASSETS IS NOT NULL AND OLD.ZHIGHLIGHTBEINGASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGASSETS != OLD.ZHIGHLIGHTBEINGASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = IFNULL(ZASSETSCOUNT,0) + 1 WHERE Z_PK = NEW.ZHIGHLIGHTBEINGASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = strSql.ToString();
            }
            try
            {
                affectRow = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                affectRow = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Info);
            }
            return affectRow;
        }

        /// <summary>
        /// Link-change decrement for ZASSETSCOUNT, paired with the increment method above.
        /// </summary>
        static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int affectRow = 0;
            StringBuilder strSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT ");
                strSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT");
                targetCmd.CommandText = strSql.ToString();
            }
            else
            {
                // Tests OLD visibility and subtracts from the highlight the asset leaves; 4 to 9
                // lowers highlight 4 while the increment trigger raises highlight 9, and the floor
                // keeps a NULL or 0 counter at 0.
                strSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT AFTER UPDATE OF ZHIGHLIGHTBEINGASSETS ON ZGENERICASSET WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND ((OLD.ZHIGHLIGHTBEINGASSETS IS NOT NULL AND NEW.ZHIGHLIGHTBEINGASSETS IS NULL) OR (NEW.ZHIGHLIGHTBEINGASSETS != OLD.ZHIGHLIGHTBEINGASSETS)) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = MAX(0,IFNULL(ZASSETSCOUNT,0) - 1) WHERE Z_PK = OLD.ZHIGHLIGHTBEINGASSETS; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = OLD.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = strSql.ToString();
            }
            try
            {
                affectRow = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                affectRow = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Info);
            }
            return affectRow;
        }

        /// <summary>
        /// Visibility-restored increment for ZASSETSCOUNT, limited to updates that leave
        /// ZHIGHLIGHTBEINGASSETS unchanged.
        /// </summary>
        static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int affectRow = 0;
            StringBuilder strSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_INCREMENT ");
                strSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = strSql.ToString();
            }
            else
            {
                // Like the ZEXTENDEDCOUNT version, a NULL link never fires it, and an update that
                // changes the link as well is left to the link-change triggers.
                strSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_INCREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZGENERICASSET FOR EACH ROW WHEN (NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (NEW.ZHIGHLIGHTBEINGASSETS == OLD.ZHIGHLIGHTBEINGASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = IFNULL(ZASSETSCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = strSql.ToString();
            }
            try
            {
                affectRow = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                affectRow = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Info);
            }
            return affectRow;
        }
        /// <summary>
        /// Visibility-lost decrement for ZASSETSCOUNT, the mirror of the method above.
        /// </summary>
        static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int affectRow = 0;
            StringBuilder strSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_DECREMENT ");
                strSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_DECREMENT");
                targetCmd.CommandText = strSql.ToString();
            }
            else
            {
                // An asset that was visible and becomes hidden, e.g. ZHIDDEN 0 to 1, subtracts one
                // from its unchanged highlight; OLD and NEW links are equal here, so the UPDATE
                // and SELECT target the same row.
                strSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_DECREMENT AFTER UPDATE OF ZHIDDEN, ZTRASHEDSTATE ON ZGENERICASSET FOR EACH ROW WHEN (OLD.ZHIDDEN == 0 AND OLD.ZTRASHEDSTATE == 0) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE) AND (OLD.ZHIGHLIGHTBEINGASSETS == NEW.ZHIGHLIGHTBEINGASSETS) BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = MAX(0,IFNULL(ZASSETSCOUNT,0) - 1) WHERE OLD.ZHIGHLIGHTBEINGASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = strSql.ToString();
            }
            try
            {
                affectRow = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                affectRow = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Info);
            }
            return affectRow;
        }


        /// <summary>
        /// 添加
        /// </summary>
        static int ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            // Installs the insert half of the ZASSETSCOUNT bookkeeping; no delete counterpart for
            // ZASSETSCOUNT is defined among these methods.
            int affectRow = 0;
            StringBuilder strSql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_INSERT_INCREMENT ");
                strSql.Append("DROP TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_INSERT_INCREMENT");
                targetCmd.CommandText = strSql.ToString();
            }
            else
            {
                // A new visible asset adds one to the ZASSETSCOUNT of the highlight named by its
                // ZHIGHLIGHTBEINGASSETS, so 0 becomes 1; an unlinked, hidden or trashed row leaves
                // every counter as it was.
                strSql.Append("CREATE TRIGGER ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_INSERT_INCREMENT AFTER INSERT ON ZGENERICASSET FOR EACH ROW WHEN NEW.ZHIDDEN == 0 AND NEW.ZTRASHEDSTATE == 0 BEGIN UPDATE ZPHOTOSHIGHLIGHT SET ZASSETSCOUNT = IFNULL(ZASSETSCOUNT,0) + 1 WHERE NEW.ZHIGHLIGHTBEINGASSETS = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPHOTOSHIGHLIGHT', Z_ENT, Z_PK, 'ZASSETSCOUNT', ZASSETSCOUNT) FROM ZPHOTOSHIGHLIGHT WHERE Z_PK = NEW.ZHIGHLIGHTBEINGASSETS; END;");
                targetCmd.CommandText = strSql.ToString();
            }
            try
            {
                affectRow = targetCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                // As in the other methods, -1 is the only failure signal, so a caller installing
                // several triggers in sequence must check each result itself.
                affectRow = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Info);
            }
            return affectRow;
        }
    }
}
