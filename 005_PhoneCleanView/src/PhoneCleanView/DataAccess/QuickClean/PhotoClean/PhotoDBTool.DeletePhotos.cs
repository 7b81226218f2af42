/*
 * Deletes photo asset rows from a SQLite database by primary key and reports the outcome as 0, 1
 * or -1. DeletePhotos trims the trailing separator from the caller's key lists and passes them
 * through ToSafeKeyList, which keeps only integer tokens, before putting them into IN clauses.
 * Around the DELETE statements it calls one family of 38 ZT_..._Trigger helpers, chosen by
 * _version: ZASSET-named ones at 14 and above, ZGENERICASSET-named ones below. Each helper is
 * called with true first and with false afterwards, the second call only when the first returned a
 * non-negative value. One SQLiteCommand on the given connection carries every statement and helper
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Diagnostics;
using ToolsHelper;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.QuickClean.PhotoClean
{
    public partial class PhotoDBTool
    {

        /// <summary>
        /// Takes two comma-terminated key lists: delAssetPKText for the asset table and
        /// delAddAssetPKText for ZADDITIONALASSETATTRIBUTES; both builders are only read, never
        /// changed. Returns 0 without touching the database when the asset list is empty, otherwise
        /// 1 or -1 depending on the sign of toUpdate after the last statement that ran. A delete
        /// that matches no rows still gives 1, because ExecuteNonQuery returns 0, which is not
        /// negative. _version picks both the asset table name and the helper family, and the same
        /// test is repeated after the deletes so that the false-calls pair with the true-calls.
        /// </summary>
        public int DeletePhotos(SQLiteConnection _dbConnection, StringBuilder delAssetPKText, StringBuilder delAddAssetPKText, int _version)
        {
            // Both lists are read once as strings; a null builder throws a NullReferenceException
            // here, before any check, since ToString is called on it directly.
            string sDelAssetPK = delAssetPKText.ToString();
            string sDelAddAssetPK = delAddAssetPKText.ToString();
            // An empty asset list ends the call with 0: no command is created, no helper runs, and
            // the additional-attribute list is ignored even if it holds keys.
            if (!string.IsNullOrEmpty(sDelAssetPK))
            {

                // The builder is expected to end with a separator, as in "12,34," which becomes
                // "12,34". The last character is dropped whatever it is, so a list built as
                // "12,34" would lose its final digit and become "12,3".
                sDelAssetPK = sDelAssetPK.Substring(0, sDelAssetPK.Length - 1);
                // Rebuilds the list from integer tokens only, before it is concatenated into SQL;
                // for example "12,abc,7" becomes "12,7". A list that was only ",", trimmed to an
                // empty string above, stays empty here.
                sDelAssetPK = ToSafeKeyList(sDelAssetPK);
                // Holds the result of the most recent statement: a row count on success, -1 after
                // an exception. Each later statement overwrites it, so only the last one run
                // decides whether the method returns 1 or -1.
                int toUpdate = -1;
                // A single command is handed to every helper and reused for every DELETE; each
                // DELETE below assigns CommandText immediately before executing it. The using
                // block disposes the command after the false-calls and before the return value is
                // worked out.
                using (SQLiteCommand command = new SQLiteCommand(_dbConnection))
                {
                    // Each variable keeps the value returned by the true-call of one helper and
                    // starts at -1. After the deletes a helper is called again with false only
                    // when its variable is 0 or more, so the start value and any negative return
                    // both mean no false-call. The generic_* variables here are assigned only when
                    // _version is below 14.
                    int t_zdetaface_assetvisible_generic_delete_decrement = -1;
                    int t_zdetaface_assetvisible_generic_insert_increment = -1;
                    int t_zdetaface_assetvisible_generic_update_decrement = -1;
                    int t_zdetaface_assetvisible_generic_update_increment = -1;
                    int t_zdetaface_assetvisible_generic_asset_update_increment = -1;
                    int t_zdetaface_assetvisible_generic_asset_update_to_null = -1;
                    int t_zdetaface_assetvisible_generic_zdetaface_insert_increment = -1;
                    int t_zperson_zfacecount_zdetectedface_delete_decrement = -1;
                    int t_zperson_zfacecount_zdetectedface_insert_increment = -1;
                    int t_zperson_zfacecount_zdetectedface_update_decrement = -1;
                    int t_zperson_zfacecount_zdetectedface_update_increment = -1;
                    int t_zperson_zfacecount_zdetectedface_zperson_insert_increment = -1;
                    int t_zperson_zfacecount_zdetectedface_zperson_update_decrement = -1;
                    int t_zperson_zfacecount_zdetectedface_zperson_update_increment = -1;
                    int t_zphotoshighlight_zsummarycount_zgenericsset_zhighlightbeingsummaryassets_update_increment = -1;
                    int t_zphotoshighlight_zsummarycount_zgenericsset_zhighlightbeingsummaryassets_update_decrement = -1;
                    int t_zphotoshighlight_zsummarycount_zgenericsset_update_increment = -1;
                    int t_zphotoshighlight_zsummarycount_zgenericsset_update_decrement = -1;
                    int t_zphotoshighlight_zsummarycount_zgenericsset_insert_increment = -1;
                    int t_zphotoshighlight_zsummarycount_zgenericsset_delete_decrement = -1;
                    int t_zphotoshighlight_zoverviewcount_zgenericsset_zhighlightbeingoverviewassets_update_increment = -1;
                    int t_zphotoshighlight_zoverviewcount_zgenericsset_zhighlightbeingoverviewassets_update_decrement = -1;
                    int t_zphotoshighlight_zoverviewcount_zgenericsset_update_increment = -1;
                    int t_zphotoshighlight_zoverviewcount_zgenericsset_update_decrement = -1;
                    int t_zphotoshighlight_zoverviewcount_zgenericsset_insert_increment = -1;
                    int t_zphotoshighlight_zoverviewcount_zgenericsset_delete_decrement = -1;
                    int t_zphotoshighlight_zextendedcount_zgenericsset_zhighlightbeingextendedassets_update_increment = -1;
                    int t_zphotoshighlight_zextendedcount_zgenericsset_zhighlightbeingextendedassets_update_decrement = -1;
                    int t_zphotoshighlight_zextendedcount_zgenericsset_update_increment = -1;
                    int t_zphotoshighlight_zextendedcount_zgenericsset_update_decrement = -1;
                    int t_zphotoshighlight_zextendedcount_zgenericsset_insert_increment = -1;
                    int t_zphotoshighlight_zextendedcount_zgenericsset_delete_decrement = -1;
                    int t_zphotoshighlight_zassetscount_zgenericsset_zhighlightbeingassets_update_increment = -1;
                    int t_zphotoshighlight_zassetscount_zgenericsset_zhighlightbeingassets_update_decrement = -1;
                    int t_zphotoshighlight_zassetscount_zgenericsset_update_increment = -1;
                    int t_zphotoshighlight_zassetscount_zgenericsset_update_decrement = -1;
                    int t_zphotoshighlight_zassetscount_zgenericsset_insert_increment = -1;
                    int t_zphotoshighlight_zassetscount_zgenericsset_delete_decrement = -1;
                    // These four *_asset_* variables and the three after the blank line are
                    // assigned only when _version is 14 or above. The person and highlight
                    // variables above serve both branches, even though the highlight names contain
                    // zgenericsset.
                    int t_zdetaface_assetvisible_asset_update_increment = -1;
                    int t_zdetaface_assetvisible_asset_update_to_null = -1;
                    int t_zdetaface_assetvisible_asset_zdetaface_insert_increment = -1;
                    int t_zdetaface_assetvisible_asset_asset_update_increment = -1;

                    int t_zdetaface_assetvisible_asset_delete_decrement = -1;
                    int t_zdetaface_assetvisible_asset_insert_increment = -1;
                    int t_zdetaface_assetvisible_asset_update_decrement = -1;

                    // Version 14 and above uses helpers named for ZASSET, lower versions the
                    // ZGENERICASSET names. Both branches call the same seven ZPERSON helpers and
                    // fill the same highlight variables, so only the detected-face variables and
                    // the detected-face and highlight helper names differ.
                    if (_version >= 14)
                    {
                        // Seven detected-face helpers for ZASSET, each called with true; the
                        // matching false-call for every one of them comes after the deletes, in
                        // the same order.
                        t_zdetaface_assetvisible_asset_delete_decrement = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT_Trigger(command, true);
                        t_zdetaface_assetvisible_asset_insert_increment = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT_Trigger(command, true);
                        t_zdetaface_assetvisible_asset_update_decrement = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT_Trigger(command, true);
                        t_zdetaface_assetvisible_asset_update_increment = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT_Trigger(command, true);
                        t_zdetaface_assetvisible_asset_asset_update_increment = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT_Trigger(command, true);
                        t_zdetaface_assetvisible_asset_update_to_null = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL_Trigger(command, true);
                        t_zdetaface_assetvisible_asset_zdetaface_insert_increment = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(command, true);

                        // The seven ZPERSON face-count helpers have the same names in both
                        // branches and store into the same variables, so their false-calls below
                        // are identical in both branches too.
                        t_zperson_zfacecount_zdetectedface_delete_decrement = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT_Trigger(command, true);
                        t_zperson_zfacecount_zdetectedface_insert_increment = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(command, true);
                        t_zperson_zfacecount_zdetectedface_update_decrement = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT_Trigger(command, true);
                        t_zperson_zfacecount_zdetectedface_update_increment = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT_Trigger(command, true);
                        t_zperson_zfacecount_zdetectedface_zperson_insert_increment = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT_Trigger(command, true);
                        t_zperson_zfacecount_zdetectedface_zperson_update_decrement = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT_Trigger(command, true);
                        t_zperson_zfacecount_zdetectedface_zperson_update_increment = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT_Trigger(command, true);

                        // Highlight helpers come in four groups of six, for summary, overview,
                        // extended and assets counts; each group has a ZHIGHLIGHTBEING... update
                        // pair plus update, insert and delete variants. Here they are the ZASSET
                        // versions, stored into the variables whose names say zgenericsset.
                        t_zphotoshighlight_zsummarycount_zgenericsset_zhighlightbeingsummaryassets_update_increment = ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zsummarycount_zgenericsset_zhighlightbeingsummaryassets_update_decrement = ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT_Trigger(command, true);
                        t_zphotoshighlight_zsummarycount_zgenericsset_update_increment = ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zsummarycount_zgenericsset_update_decrement = ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_DECREMENT_Trigger(command, true);
                        t_zphotoshighlight_zsummarycount_zgenericsset_insert_increment = ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_INSERT_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zsummarycount_zgenericsset_delete_decrement = ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_DELETE_DECREMENT_Trigger(command, true);

                        // Overview-count group of six, laid out like the summary group above.
                        t_zphotoshighlight_zoverviewcount_zgenericsset_zhighlightbeingoverviewassets_update_increment = ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zoverviewcount_zgenericsset_zhighlightbeingoverviewassets_update_decrement = ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT_Trigger(command, true);
                        t_zphotoshighlight_zoverviewcount_zgenericsset_update_increment = ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_UPDATE_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zoverviewcount_zgenericsset_update_decrement = ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_UPDATE_DECREMENT_Trigger(command, true);
                        t_zphotoshighlight_zoverviewcount_zgenericsset_insert_increment = ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_INSERT_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zoverviewcount_zgenericsset_delete_decrement = ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_DELETE_DECREMENT_Trigger(command, true);

                        // Extended-count group of six, same layout.
                        t_zphotoshighlight_zextendedcount_zgenericsset_zhighlightbeingextendedassets_update_increment = ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zextendedcount_zgenericsset_zhighlightbeingextendedassets_update_decrement = ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT_Trigger(command, true);
                        t_zphotoshighlight_zextendedcount_zgenericsset_update_increment = ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_UPDATE_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zextendedcount_zgenericsset_update_decrement = ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_UPDATE_DECREMENT_Trigger(command, true);
                        t_zphotoshighlight_zextendedcount_zgenericsset_insert_increment = ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_INSERT_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zextendedcount_zgenericsset_delete_decrement = ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_DELETE_DECREMENT_Trigger(command, true);

                        // Assets-count group of six, the last of the 38 true-calls in this branch.
                        t_zphotoshighlight_zassetscount_zgenericsset_zhighlightbeingassets_update_increment = ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zassetscount_zgenericsset_zhighlightbeingassets_update_decrement = ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT_Trigger(command, true);
                        t_zphotoshighlight_zassetscount_zgenericsset_update_increment = ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zassetscount_zgenericsset_update_decrement = ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_DECREMENT_Trigger(command, true);
                        t_zphotoshighlight_zassetscount_zgenericsset_insert_increment = ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_INSERT_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zassetscount_zgenericsset_delete_decrement = ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_DELETE_DECREMENT_Trigger(command, true);
                    }
                    else
                    {

                        // Below version 14 the seven detected-face helpers are the ZGENERICASSET
                        // ones and write the generic_* variables, which the version-14 branch
                        // leaves at -1.
                        t_zdetaface_assetvisible_generic_delete_decrement = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_DELETE_DECREMENT_Trigger(command, true);
                        t_zdetaface_assetvisible_generic_insert_increment = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_INSERT_INCREMENT_Trigger(command, true);
                        t_zdetaface_assetvisible_generic_update_decrement = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_DECREMENT_Trigger(command, true);
                        t_zdetaface_assetvisible_generic_update_increment = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_INCREMENT_Trigger(command, true);
                        t_zdetaface_assetvisible_generic_asset_update_increment = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_INCREMENT_Trigger(command, true);
                        t_zdetaface_assetvisible_generic_asset_update_to_null = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_TO_NULL_Trigger(command, true);
                        t_zdetaface_assetvisible_generic_zdetaface_insert_increment = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(command, true);

                        // Same ZPERSON calls, into the same variables, as in the version-14
                        // branch.
                        t_zperson_zfacecount_zdetectedface_delete_decrement = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT_Trigger(command, true);
                        t_zperson_zfacecount_zdetectedface_insert_increment = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(command, true);
                        t_zperson_zfacecount_zdetectedface_update_decrement = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT_Trigger(command, true);
                        t_zperson_zfacecount_zdetectedface_update_increment = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT_Trigger(command, true);
                        t_zperson_zfacecount_zdetectedface_zperson_insert_increment = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT_Trigger(command, true);
                        t_zperson_zfacecount_zdetectedface_zperson_update_decrement = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT_Trigger(command, true);
                        t_zperson_zfacecount_zdetectedface_zperson_update_increment = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT_Trigger(command, true);

                        // The four highlight groups again, in the same order and into the same
                        // variables, but with the ZGENERICASSET helper names.
                        t_zphotoshighlight_zsummarycount_zgenericsset_zhighlightbeingsummaryassets_update_increment = ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zsummarycount_zgenericsset_zhighlightbeingsummaryassets_update_decrement = ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT_Trigger(command, true);
                        t_zphotoshighlight_zsummarycount_zgenericsset_update_increment = ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zsummarycount_zgenericsset_update_decrement = ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger(command, true);
                        t_zphotoshighlight_zsummarycount_zgenericsset_insert_increment = ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zsummarycount_zgenericsset_delete_decrement = ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger(command, true);

                        // Overview-count group, ZGENERICASSET names.
                        t_zphotoshighlight_zoverviewcount_zgenericsset_zhighlightbeingoverviewassets_update_increment = ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zoverviewcount_zgenericsset_zhighlightbeingoverviewassets_update_decrement = ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT_Trigger(command, true);
                        t_zphotoshighlight_zoverviewcount_zgenericsset_update_increment = ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zoverviewcount_zgenericsset_update_decrement = ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger(command, true);
                        t_zphotoshighlight_zoverviewcount_zgenericsset_insert_increment = ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zoverviewcount_zgenericsset_delete_decrement = ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger(command, true);

                        // Extended-count group, ZGENERICASSET names.
                        t_zphotoshighlight_zextendedcount_zgenericsset_zhighlightbeingextendedassets_update_increment = ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zextendedcount_zgenericsset_zhighlightbeingextendedassets_update_decrement = ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT_Trigger(command, true);
                        t_zphotoshighlight_zextendedcount_zgenericsset_update_increment = ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zextendedcount_zgenericsset_update_decrement = ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger(command, true);
                        t_zphotoshighlight_zextendedcount_zgenericsset_insert_increment = ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zextendedcount_zgenericsset_delete_decrement = ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger(command, true);

                        // Assets-count group, ZGENERICASSET names; last true-call of this branch.
                        t_zphotoshighlight_zassetscount_zgenericsset_zhighlightbeingassets_update_increment = ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zassetscount_zgenericsset_zhighlightbeingassets_update_decrement = ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT_Trigger(command, true);
                        t_zphotoshighlight_zassetscount_zgenericsset_update_increment = ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zassetscount_zgenericsset_update_decrement = ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger(command, true);
                        t_zphotoshighlight_zassetscount_zgenericsset_insert_increment = ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger(command, true);
                        t_zphotoshighlight_zassetscount_zgenericsset_delete_decrement = ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger(command, true);
                    }



                    #region
                    try
                    {
                        // The asset table follows the version like the trigger names: ZASSET
                        // from version 14, ZGENERICASSET before. If every key was dropped by the
                        // filter, the list is empty and the statement fails, which leaves
                        // toUpdate at -1.
                        command.CommandText = "Delete FROM " + (_version >= 14 ? "ZASSET" : "ZGENERICASSET") + " WHERE Z_PK in (" + sDelAssetPK + ")";
                        // ExecuteNonQuery returns the number of rows deleted; keys that match
                        // nothing only lower that count, so "5,999" with only row 5 present gives
                        // 1, not an error.
                        toUpdate = command.ExecuteNonQuery();
                        // The log line records the row count with the same text whichever table
                        // name was used.
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Delete ZGENERICASSET:" + toUpdate.ToString());
                    }
                    catch (Exception e)
                    {

                        // A failure is only logged; the method carries on to the
                        // additional-attribute and link-table deletes, and any of those that
                        // succeeds replaces this -1.
                        toUpdate = -1;
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Delete ZGENERICASSET Exception:" + e.Message + " \r\n StackTrace:" + e.StackTrace);
                    }
                    // Both the ZADDITIONALASSETATTRIBUTES delete and the link-table delete run
                    // only when this second list is non-empty; with an empty second list toUpdate
                    // keeps the asset-table result.
                    if (!string.IsNullOrEmpty(sDelAddAssetPK))
                    {
                        // Same trailing-separator trim as for the asset list, for example "40,41,"
                        // to "40,41".
                        sDelAddAssetPK = sDelAddAssetPK.Substring(0, sDelAddAssetPK.Length - 1);
                        // Filtered the same way; if no token survives, the IN list is empty, the
                        // statement throws, and toUpdate becomes -1 in the catch below.
                        sDelAddAssetPK = ToSafeKeyList(sDelAddAssetPK);
                        try
                        {
                            // These keys come from the second list and are matched against Z_PK of
                            // ZADDITIONALASSETATTRIBUTES itself, not against the asset keys.
                            command.CommandText = "Delete FROM ZADDITIONALASSETATTRIBUTES WHERE Z_PK in (" + sDelAddAssetPK + ")";
                            // Overwrites the asset-table count, so from here on the asset delete
                            // no longer decides the return value.
                            toUpdate = command.ExecuteNonQuery();
                            ToolsHelper.SysLog.LogMessager.WriteInfo("Delete ZADDITIONALASSETATTRIBUTES:" + toUpdate.ToString());


                        }
                        catch (Exception e)
                        {

                            // As with the asset delete, the failure is only logged and the
                            // link-table step below still runs.
                            toUpdate = -1;
                            ToolsHelper.SysLog.LogMessager.WriteInfo("Delete ZGENERICASSET Exception:" + e.Message + " \r\n StackTrace:" + e.StackTrace);
                        }
                        try
                        {

                            // Both names start empty so that, if QueryASSETSTableInfo leaves
                            // either one empty, the check below skips the statement and toUpdate
                            // keeps the previous result.
                            string tableName = "";
                            string linkName = "";
                            // Given the connection, QueryASSETSTableInfo hands back a table name
                            // and a column name through the ref parameters; any exception it
                            // throws lands in the catch below.
                            this.QueryASSETSTableInfo(_dbConnection, ref tableName, ref linkName);
                            // Both names are needed: the first is the table in DELETE FROM, the
                            // second the column compared against the keys.
                            if (!string.IsNullOrEmpty(tableName) && !string.IsNullOrEmpty(linkName))
                            {
                                // The column linkName is matched against the asset keys in
                                // sDelAssetPK, not the additional-attribute keys, so rows whose
                                // linkName value is one of the deleted asset keys are removed.
                                command.CommandText = "DELETE FROM " + tableName + " WHERE "
                                    + linkName + " in (" + sDelAssetPK + ")";
                                // Whenever this statement runs, its count becomes the value that
                                // decides the method's result.
                                toUpdate = command.ExecuteNonQuery();
                                ToolsHelper.SysLog.LogMessager.WriteInfo("Delete Z_17ASSETS:" + toUpdate.ToString());
                            }
                        }
                        catch (Exception e)
                        {
                            // Being the last statement, a failure here makes the method return -1
                            // even if both earlier deletes succeeded.
                            toUpdate = -1;
                            ToolsHelper.SysLog.LogMessager.WriteInfo("Delete ZGENERICASSET Exception:" + e.Message + " \r\n StackTrace:" + e.StackTrace);
                        }
                    }
                    #endregion

                    // The false-calls mirror the true-calls: same version test, same helpers, same
                    // order. They run whether or not the deletes succeeded, their results are
                    // neither stored nor checked, and they sit outside any try block, so an
                    // exception from a helper leaves the method.
                    if (_version >= 14)
                    {
                        #region
                        // Detected-face helpers for ZASSET, checked in the order they were called
                        // with true.
                        if (t_zdetaface_assetvisible_asset_delete_decrement >= 0)
                        {
                            ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zdetaface_assetvisible_asset_insert_increment >= 0)
                        {
                            ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT_Trigger(command, false);
                        }
                        if (t_zdetaface_assetvisible_asset_update_decrement >= 0)
                        {
                            ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zdetaface_assetvisible_asset_update_increment >= 0)
                        {
                            ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zdetaface_assetvisible_asset_asset_update_increment >= 0)
                        {
                            ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zdetaface_assetvisible_asset_update_to_null >= 0)
                        {
                            ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL_Trigger(command, false);
                        }
                        if (t_zdetaface_assetvisible_asset_zdetaface_insert_increment >= 0)
                        {
                            ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(command, false);
                        }
                        // ZPERSON face-count helpers; these seven checks are repeated unchanged in
                        // the lower-version branch.
                        if (t_zperson_zfacecount_zdetectedface_delete_decrement >= 0)
                        {
                            ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zperson_zfacecount_zdetectedface_insert_increment >= 0)
                        {
                            ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(command, false);
                        }
                        if (t_zperson_zfacecount_zdetectedface_update_decrement >= 0)
                        {
                            ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zperson_zfacecount_zdetectedface_update_increment >= 0)
                        {
                            ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zperson_zfacecount_zdetectedface_zperson_insert_increment >= 0)
                        {
                            ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT_Trigger(command, false);
                        }
                        if (t_zperson_zfacecount_zdetectedface_zperson_update_decrement >= 0)
                        {
                            ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zperson_zfacecount_zdetectedface_zperson_update_increment >= 0)
                        {
                            ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        // Summary-count highlight helpers, ZASSET names.
                        if (t_zphotoshighlight_zsummarycount_zgenericsset_zhighlightbeingsummaryassets_update_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zsummarycount_zgenericsset_zhighlightbeingsummaryassets_update_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zsummarycount_zgenericsset_update_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zsummarycount_zgenericsset_update_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zsummarycount_zgenericsset_insert_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_INSERT_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zsummarycount_zgenericsset_delete_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZASSET_DELETE_DECREMENT_Trigger(command, false);
                        }
                        // Overview-count highlight helpers.
                        if (t_zphotoshighlight_zoverviewcount_zgenericsset_zhighlightbeingoverviewassets_update_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zoverviewcount_zgenericsset_zhighlightbeingoverviewassets_update_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zoverviewcount_zgenericsset_update_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zoverviewcount_zgenericsset_update_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zoverviewcount_zgenericsset_insert_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_INSERT_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zoverviewcount_zgenericsset_delete_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZASSET_DELETE_DECREMENT_Trigger(command, false);
                        }
                        // Extended-count highlight helpers.
                        if (t_zphotoshighlight_zextendedcount_zgenericsset_zhighlightbeingextendedassets_update_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zextendedcount_zgenericsset_zhighlightbeingextendedassets_update_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zextendedcount_zgenericsset_update_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zextendedcount_zgenericsset_update_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zextendedcount_zgenericsset_insert_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_INSERT_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zextendedcount_zgenericsset_delete_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZASSET_DELETE_DECREMENT_Trigger(command, false);
                        }
                        // Assets-count highlight helpers, last of the 38 in this branch.
                        if (t_zphotoshighlight_zassetscount_zgenericsset_zhighlightbeingassets_update_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zassetscount_zgenericsset_zhighlightbeingassets_update_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zassetscount_zgenericsset_update_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zassetscount_zgenericsset_update_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zassetscount_zgenericsset_insert_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_INSERT_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zassetscount_zgenericsset_delete_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZASSET_DELETE_DECREMENT_Trigger(command, false);
                        }
                        #endregion
                    }
                    else
                    {
                        #region
                        // Lower versions: the generic_* variables are checked and the
                        // ZGENERICASSET detected-face helpers get their false-calls.
                        if (t_zdetaface_assetvisible_generic_delete_decrement >= 0)
                        {
                            ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_DELETE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zdetaface_assetvisible_generic_insert_increment >= 0)
                        {
                            ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_INSERT_INCREMENT_Trigger(command, false);
                        }
                        if (t_zdetaface_assetvisible_generic_update_decrement >= 0)
                        {
                            ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zdetaface_assetvisible_generic_update_increment >= 0)
                        {
                            ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zdetaface_assetvisible_generic_asset_update_increment >= 0)
                        {
                            ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zdetaface_assetvisible_generic_asset_update_to_null >= 0)
                        {
                            ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_TO_NULL_Trigger(command, false);
                        }
                        if (t_zdetaface_assetvisible_generic_zdetaface_insert_increment >= 0)
                        {
                            ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(command, false);
                        }
                        // Same ZPERSON checks as in the version-14 branch.
                        if (t_zperson_zfacecount_zdetectedface_delete_decrement >= 0)
                        {
                            ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zperson_zfacecount_zdetectedface_insert_increment >= 0)
                        {
                            ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(command, false);
                        }
                        if (t_zperson_zfacecount_zdetectedface_update_decrement >= 0)
                        {
                            ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zperson_zfacecount_zdetectedface_update_increment >= 0)
                        {
                            ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zperson_zfacecount_zdetectedface_zperson_insert_increment >= 0)
                        {
                            ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT_Trigger(command, false);
                        }
                        if (t_zperson_zfacecount_zdetectedface_zperson_update_decrement >= 0)
                        {
                            ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zperson_zfacecount_zdetectedface_zperson_update_increment >= 0)
                        {
                            ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        // Summary-count highlight helpers, ZGENERICASSET names, using the same
                        // variables as above.
                        if (t_zphotoshighlight_zsummarycount_zgenericsset_zhighlightbeingsummaryassets_update_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zsummarycount_zgenericsset_zhighlightbeingsummaryassets_update_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGSUMMARYASSETS_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zsummarycount_zgenericsset_update_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zsummarycount_zgenericsset_update_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zsummarycount_zgenericsset_insert_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zsummarycount_zgenericsset_delete_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZSUMMARYCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger(command, false);
                        }
                        // Overview-count highlight helpers, ZGENERICASSET names.
                        if (t_zphotoshighlight_zoverviewcount_zgenericsset_zhighlightbeingoverviewassets_update_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zoverviewcount_zgenericsset_zhighlightbeingoverviewassets_update_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGOVERVIEWASSETS_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zoverviewcount_zgenericsset_update_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zoverviewcount_zgenericsset_update_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zoverviewcount_zgenericsset_insert_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zoverviewcount_zgenericsset_delete_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZOVERVIEWCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger(command, false);
                        }
                        // Extended-count highlight helpers, ZGENERICASSET names.
                        if (t_zphotoshighlight_zextendedcount_zgenericsset_zhighlightbeingextendedassets_update_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zextendedcount_zgenericsset_zhighlightbeingextendedassets_update_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGEXTENDEDASSETS_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zextendedcount_zgenericsset_update_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zextendedcount_zgenericsset_update_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zextendedcount_zgenericsset_insert_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zextendedcount_zgenericsset_delete_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZEXTENDEDCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger(command, false);
                        }
                        // Assets-count highlight helpers, ZGENERICASSET names, last of the 38 in
                        // this branch.
                        if (t_zphotoshighlight_zassetscount_zgenericsset_zhighlightbeingassets_update_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zassetscount_zgenericsset_zhighlightbeingassets_update_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_ZHIGHLIGHTBEINGASSETS_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zassetscount_zgenericsset_update_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zassetscount_zgenericsset_update_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_UPDATE_DECREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zassetscount_zgenericsset_insert_increment >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_INSERT_INCREMENT_Trigger(command, false);
                        }
                        if (t_zphotoshighlight_zassetscount_zgenericsset_delete_decrement >= 0)
                        {
                            ZT_ZPHOTOSHIGHLIGHT_ZASSETSCOUNT_ZGENERICASSET_DELETE_DECREMENT_Trigger(command, false);
                        }
                        #endregion
                    }
                }

                // Negative only when the last statement that ran threw. For example: asset delete
                // fails, additional-attribute delete removes 2 rows, link table names come back
                // empty; toUpdate is 2 and the method returns 1.
                if (toUpdate < 0)
                {
                    return -1;
                }

                // Any count of 0 or more, including 0 rows deleted, is reported as 1; the count
                // itself is not returned.
                return 1;
            }

            // Reached only when the asset list was empty, in which case nothing was run against
            // the database.
            return 0;
        }

        /// <summary>
        /// Turns a comma-separated list into one holding only the tokens that parse as long, each
        /// printed again from its parsed value. Example: "12, 34,abc,-5,007" gives "12,34,-5,7".
        /// Tokens beyond the long range, such as "99999999999999999999", fail to parse and are
        /// dropped; duplicates are kept. An empty input gives an empty output, which the caller
        /// then places inside IN ().
        /// </summary>
        private static string ToSafeKeyList(string keys)
        {
            List<string> safeKeys = new List<string>();
            // Splitting an empty string on ',' yields one empty token, which fails to parse, so
            // empty input needs no special case.
            foreach (string key in keys.Split(','))
            {
                long value;
                // Trim removes spaces around a token, so " 34" parses; TryParse with its default
                // style also accepts a leading sign, so "-5" and "+5" pass.
                if (long.TryParse(key.Trim(), out value))
                {
                    // The parsed value is kept rather than the raw token, so "007" becomes "7" and
                    // "+5" becomes "5".
                    safeKeys.Add(value.ToString());
                }
            }
            // Joined with a bare comma, ready to go between the parentheses of an IN clause; no
            // trailing separator is added back.
            return string.Join(",", safeKeys);
        }

    }
}
