/*
 * Reads voicemail rows from a local SQLite copy of the voicemail database and pairs each row with
 * an .amr file found in the device's /Library/Caches folder, then deletes selected entries from
 * both places. ReadVoiceMailDBContent stores the device and fills voiceMailFiles from a one-level
 * folder listing. ReadiOSVoiceMailDBContent then matches each row to the file whose name without
 * extension equals its ROWID, raising message, size/count and progress events per row.
 * DeleteVoiceMailDBContent handles only checked models: it deletes the device file, then the row,
 * and reports problems through CleanFailedEvent. IsSkip, which this class also sets when the
 * folder scan throws, stops work early.
 */
using IPhoneConnector;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Text;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.VoiceMailDB
{
    public class VoiceMailManage : AbstractDataDB
    {
        /// <summary>
        /// Device-relative path resolved through GetFullPath. Only its top level is listed, because
        /// subfolders are not entered.
        /// </summary>
        private String folderPath = "/Library/Caches";
        private IPhone _iPhone = null;
        /// <summary>
        /// Filled by ScanDirectoryInfo and searched by ReadiOSVoiceMailDBContent to attach a file
        /// to each row.
        /// </summary>
        List<IPhoneFileInfo> voiceMailFiles = new List<IPhoneFileInfo>();
        public VoiceMailManage(String voiceMailDBPath):base(voiceMailDBPath)
        {
            this.dbPath = voiceMailDBPath;
        }

        #region 读取语音邮件
        public List<VoiceMailModel> ReadVoiceMailDBContent(IPhone iphone)
        {
            this._iPhone = iphone;
            string proVersion = iphone.DeviceBaseInfo.ProductVersion;
            // The folder listing must happen before the database read, or no row can be matched to
            // a file.
            QueryVoiceMailFolder();
            return ReadiOSVoiceMailDBContent(0);
        }

        public List<VoiceMailModel> ReadiOSVoiceMailDBContent(int ReadType)
        {
            // Stays null when the connection fails or the table is missing, and becomes null again
            // on an IsSkip return. If the table has no rows, the result is an empty list.
            List<VoiceMailModel> voiceMailList = null;
            if (OpenDBCon())
            {
                //先判断表是否存在然后再操作数据
                if (CheckTableExist("voicemail"))
                {
                    if (IsSkip)
                    {
                        return null;
                    }
                    _currCount = 0;
                    StringBuilder strSBCount = new StringBuilder();
                    strSBCount.Append("SELECT Count(*) FROM voicemail");
                    using (SQLiteCommand sqliteCountCmd = new SQLiteCommand(strSBCount.ToString(), dbConnection))
                    {
                        Object resultObj = sqliteCountCmd.ExecuteScalar();
                        if (resultObj != null)
                        {
                            // The row count becomes the progress denominator for the loop below.
                            _totalCount = System.Convert.ToInt32(resultObj);
                        }
                    }
                    if (IsSkip)
                    {
                        return null;
                    }
                    StringBuilder strSBContent = new StringBuilder();
                    strSBContent.Append("select * from voicemail");
                    voiceMailList = new List<VoiceMailModel>();
                    using (SQLiteCommand cmd = new SQLiteCommand(strSBContent.ToString(), dbConnection))
                    {
                        using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                        {
                            if (dataReader.HasRows)
                            {
                                while (dataReader.Read())
                                {
                                    if (IsSkip)
                                    {
                                        break;
                                    }
                                    VoiceMailModel voiceModel = new VoiceMailModel();
                                    voiceModel.IsCheck = false;
                                    // Files are matched by name. For example, row 12 matches
                                    // "12.amr", and the first match wins. A row without a file
                                    // keeps an empty FileName and FilePath and a FileSize of 0.
                                    voiceModel.RowID = System.Convert.ToInt32(dataReader["ROWID"]);
                                    foreach (IPhoneFileInfo file in voiceMailFiles)
                                    {
                                        if (Path.GetFileNameWithoutExtension(file.Name) == voiceModel.RowID.ToString())
                                        {
                                            voiceModel.FilePath = file.Path;
                                            voiceModel.FileSize = file.Size;
                                            voiceModel.FileName = file.Name;
                                            break;
                                        }
                                    }
                                    // Nullable text columns become empty strings. The numeric
                                    // columns below are converted only when non-null and
                                    // non-empty; otherwise they keep the model default of 0.
                                    voiceModel.Sender = (dataReader["sender"] != DBNull.Value) ? dataReader["sender"].ToString() : "";
                                    voiceModel.RemoteUid = (dataReader["remote_uid"] != DBNull.Value) ? dataReader["remote_uid"].ToString() : "";
                                    voiceModel.Flags = (dataReader["flags"] != DBNull.Value) ? dataReader["flags"].ToString() : "";
                                    voiceModel.Token = (dataReader["token"] != DBNull.Value) ? dataReader["token"].ToString() : "";
                                    if (dataReader["callback_num"] != DBNull.Value && !string.IsNullOrEmpty(dataReader["callback_num"].ToString()))
                                    {
                                        voiceModel.CallbackNum = dataReader["callback_num"].ToString();
                                    }

                                    if (dataReader["date"] != DBNull.Value && !string.IsNullOrEmpty(dataReader["date"].ToString()))
                                    {
                                        voiceModel.Date = System.Convert.ToDouble(dataReader["date"]);
                                    }

                                    if (dataReader["duration"] != DBNull.Value && !string.IsNullOrEmpty(dataReader["duration"].ToString()))
                                    {
                                        voiceModel.Duration = System.Convert.ToDouble(dataReader["duration"]);
                                    }

                                    if (dataReader["trashed_date"] != DBNull.Value && !string.IsNullOrEmpty(dataReader["trashed_date"].ToString()))
                                    {
                                        voiceModel.TrashedDate = System.Convert.ToDouble(dataReader["trashed_date"]);
                                    }
                                    if (dataReader["expiration"] != DBNull.Value && !string.IsNullOrEmpty(dataReader["expiration"].ToString()))
                                    {
                                        voiceModel.Expiration = System.Convert.ToDouble(dataReader["expiration"]);
                                    }
                                    voiceMailList.Add(voiceModel);
                                    // Progress is computed before _currCount is incremented, so
                                    // the first row reports 0. With 4 rows the reported values are
                                    // 0, 25, 50 and 75.
                                    double progressVal = (double)_currCount / _totalCount * 100;
                                    NoticeCallMessageEvent(voiceModel.FileName);
                                    // Each row reports its matched file size with a count of 1.
                                    // Unmatched rows add 1 to the count and 0 to the size.
                                    NoticeDeepCleanSizeAndCountEvent(voiceModel.FileSize, 1);
                                    NoticeProgressEvent(progressVal);
                                    _currCount++;
                                }
                            }
                        }
                    }
                }
                CloseDBCon();
            }
            return voiceMailList;
        }

        private void QueryVoiceMailFolder()
        {
            if (this._iPhone != null)
            {
                try
                {
                    // Any exception while checking or listing the folder sets IsSkip.
                    // ReadiOSVoiceMailDBContent then returns null after opening the database, so
                    // the whole read is abandoned.
                    if (this._iPhone.IsDirectory(folderPath))
                    {
                        ScanDirectoryInfo(folderPath);
                    }
                }
                catch (Exception ex)
                {
                    IsSkip = true;
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Scan photo caches exception:" + ex.Message);
                }
            }
        }


        /// <summary>
        /// Matching entries are appended to voiceMailFiles; the caller ignores the returned list. A
        /// zero handle means the directory could not be opened, and only a log line is written.
        /// </summary>
        private List<IPhoneFileInfo> ScanDirectoryInfo(string scanPath)
        {
            List<IPhoneFileInfo> fileList = null;
            string scanFullPath = _iPhone.GetFullPath(scanPath);
            IntPtr dirHandle = _iPhone.GetDirectoryHandle(scanFullPath);
            if (dirHandle != IntPtr.Zero)
            {
                try
                {
                    String dirName = _iPhone.GetDirectoryBuffer(scanFullPath, dirHandle);
                    if (!String.IsNullOrEmpty(dirName))
                    {
                        fileList = new List<IPhoneFileInfo>();
                        // GetDirectoryBuffer returns the first entry and ReadBuffer each following
                        // one; null ends the loop. The "." and ".." entries are passed over.
                        while (dirName != null)
                        {
                            if (dirName != "." && dirName != "..")
                            {
                                if (IsSkip)
                                {
                                    break;
                                }
                                IPhoneFileInfo tmpFile = _iPhone.GetItemsInDirectoryInfo(scanFullPath, dirHandle, dirName);
                                if (tmpFile != null)
                                {
                                    if (tmpFile.Type == FileType.File)
                                    {
                                        // ToLower makes the extension test case-insensitive, so
                                        // "12.AMR" is kept as well. Directories and other types
                                        // are ignored.
                                        if (Path.GetExtension(tmpFile.Path).ToLower() == ".amr")
                                        {
                                            voiceMailFiles.Add(tmpFile);
                                        }

                                    }
                                }
                            }
                            dirName = _iPhone.ReadBuffer(dirHandle, dirName, scanFullPath);


                        }
                    }
                    _iPhone.CloseDirectory(dirHandle);
                }
                catch (Exception ex)
                {
                    ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                }
            }
            else
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Path does not exist!");
            }
            return fileList;
        }
        #endregion

        /// <summary>
        /// Only models with IsCheck true are processed. IsCheck must not be null, because .Value
        /// throws InvalidOperationException on null.
        /// </summary>
        public void DeleteVoiceMailDBContent(List<VoiceMailModel> voiceMailList)
        {
            if (voiceMailList != null && voiceMailList.Count > 0)
            {
                if (OpenDBCon())
                {
                    _currCount = 0;
                    // The denominator counts every model, checked or not. For example, with 2 of 4
                    // checked, progress ends at 50.
                    _totalCount = voiceMailList.Count;
                    foreach (VoiceMailModel voiceMail in voiceMailList)
                    {
                        if (voiceMail.IsCheck.Value)
                        {
                            // Once IsSkip is set, each remaining checked item is reported as a
                            // skip failure rather than dropped without notice.
                            if(IsSkip)
                            {
                                CleanFailInfo cleanFailInfo = new CleanFailInfo();
                                cleanFailInfo.FileName = voiceMail.FilePath;
                                cleanFailInfo.FileSize = voiceMail.FileSize;
                                cleanFailInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                                this.CleanFailedEvent(cleanFailInfo);

                            }
                            else
                            {
                                try
                                {
                                    // The file is removed before the row. If the file is missing,
                                    // DeleteVoiceMailFile reports a NotExist failure, but the row
                                    // is still deleted and the item still counted. If the row
                                    // deletion throws, the item is reported as an unknown failure
                                    // even though its file is already gone.
                                    DeleteVoiceMailFile(voiceMail);
                                    CommonDeleteVoiceMailMethod(voiceMail.RowID);
                                    NoticeDeepCleanSizeAndCountEvent(voiceMail.FileSize, 1);
                                    _currCount++;
                                    NoticeCallMessageEvent(voiceMail.FileName);
                                    double progressVal = (double)_currCount / _totalCount * 100;
                                    NoticeProgressEvent(progressVal);
                                }
                                catch(Exception ex)
                                {
                                    CleanFailInfo cleanFailInfo = new CleanFailInfo();
                                    cleanFailInfo.FileName = voiceMail.FilePath;
                                    cleanFailInfo.FileSize = voiceMail.FileSize;
                                    cleanFailInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");
                                    CleanFailedEvent(cleanFailInfo);
                                    LogMessager.WriteInfo(ex.ToString());
                                }
                            }

                        }
                    }
                    CloseDBCon();
                }
            }
        }

        /// <summary>
        /// The int rowId is appended directly. For example, 12 yields "DELETE FROM voicemail WHERE
        /// ROWID = 12".
        /// </summary>
        private void CommonDeleteVoiceMailMethod(int rowId)
        {
            string tableName = "voicemail";
            string subjectFieldName = "ROWID";
            StringBuilder strSBContent = new StringBuilder();
            strSBContent.Append("DELETE FROM " + tableName + " WHERE " + subjectFieldName + " = ");
            strSBContent.Append(rowId);
            try
            {
                using (SQLiteCommand sqliteContentCmd = new SQLiteCommand(strSBContent.ToString(), dbConnection))
                {
                    sqliteContentCmd.ExecuteNonQuery();     //执行了SQL文
                }
            }
            catch (Exception e)
            {
                // SQL errors are logged and passed on, so the caller reports the item as failed.
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                throw;
            }
        }

        /// <summary>
        /// Returns without action when no device has been stored by a read, so only the database
        /// row is removed in that case.
        /// </summary>
        private void DeleteVoiceMailFile(VoiceMailModel voicemail)
        {
            if (this._iPhone == null)
            {
                return;
            }
            if (this._iPhone.ItemExists(voicemail.FilePath))
            {
                this._iPhone.DeleteItem(voicemail.FilePath);
                // Also removes the local copy at the voicemail file path that ConfigureTool gives
                // for this file name.
                ToolsHelper.Tool.CommonTools.TryDeleteFile(ConfigureTool.CreateInstence().GetVoiceMailFile(voicemail.FileName));

            }
            else
            {
                CleanFailInfo cleanFailInfo = new CleanFailInfo();
                cleanFailInfo.FileName = voicemail.FilePath;
                cleanFailInfo.FileSize = voicemail.FileSize;
                cleanFailInfo.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                this.CleanFailedEvent(cleanFailInfo);
                ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Delete {0} Failed!", voicemail.FilePath));
            }
        }

    }
}
