/*
 * Prepares the backup folder of one connected device before a backup runs. SetInitData takes the
 * device id, serial number and time-zone offset and resets the state. StartPrepareData reads the
 * backup-count limit and deletes the oldest PhoneClean backup once the count reaches that limit.
 * When a folder named after the device id exists, it renames that folder, its Backup and Restore
 * configuration folders and its easy-lose-files folder to carry the last backup's timestamp.
 * StartUpdateBackupName does the same renaming with no age check, while StartPrepareData renames
 * only when the last backup is exactly three whole days old. The new folder name passes between
 * the three rename steps through ConfigureTool's shared FolderName, so they must run in the order
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;
using System.Diagnostics;
using IPhoneConnector;

namespace PhoneCleanView.Utilities
{
    /// <summary>
    /// CreateInstence hands out one shared instance whose fields carry state between calls, so
    /// SetInitData must run for a new device before the other public methods.
    /// </summary>
    public class BackupPrepareWork
    {
        #region Member Binding
        /// <summary>
        /// The device id. The live backup folder is &lt;backup root&gt;/&lt;this id&gt;, and the
        /// rename steps replace this id inside paths.
        /// </summary>
        private string _deviceUUID = "";
        private string _serialNumber = "";
        /// <summary>
        /// _backupPath is the backup root: the configured path, or else the iTunes backup path.
        /// StartPrepareData and StartUpdateBackupName set it, and CreateInfoPlist reads it.
        /// </summary>
        private string _backupPath = "";
        /// <summary>
        /// The device's unrenamed folder under the root. Once renamed with a timestamp it no longer
        /// matches this path.
        /// </summary>
        private string _lastBackupPath = "";

        private IPhone _iphone;
        /// <summary>
        /// A snapshot of every subfolder of the backup root, taken by GetDeviceBackupCount and
        /// reused by DeleteFirstBackup. It changes only when that count runs again.
        /// </summary>
        private string[] BackupDirectory;
        /// <summary>
        /// The device time-zone offset, passed to GetDeviceBackupDate so the last backup date is
        /// read in device time.
        /// </summary>
        private long _timeZone;
        /// <summary>
        /// When true, VerifyBackupToplimit reports no overflow, so no old backup is deleted.
        /// </summary>
        public bool _isOnlyBackup;
        /// <summary>
        /// This is 0 after SetInitData and is then set from the config. VerifyBackupToplimit raises
        /// any value below 5 to 5.
        /// </summary>
        private int _backupToplimitCount;

        private static BackupPrepareWork _instence;
        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static BackupPrepareWork CreateInstence()
        {
            if (_instence == null)
            {
                _instence = new BackupPrepareWork();
                return _instence;
            }
            return _instence;
        }
        #endregion

        public BackupPrepareWork()
        {

        }

        /// <summary>
        /// With a null phone, the id, serial number and offset keep the previous device's values,
        /// while the limit, the flag and both paths are still reset.
        /// </summary>
        public void SetInitData(IPhone iphone)
        {
            _iphone = iphone;
            if (_iphone != null)
            {
                _deviceUUID = _iphone.DeviceId;
                _serialNumber = _iphone.SerialNumber;
                _timeZone = _iphone.DeviceBaseInfo.TimeZoneOffset;
            }

            this._backupToplimitCount = 0;
            this._isOnlyBackup = false;
            _backupPath = "";
            _lastBackupPath = "";
        }

        //更新上一次备份的文件夹名
        public void StartUpdateBackupName()
        {
            // Renames the device folder and its related folders whenever it exists, whatever its
            // age.
            _backupPath = ToolsHelperView.GetBackupPath();
            if (string.IsNullOrEmpty(_backupPath))
            {
                _backupPath = ToolsHelperView.GetiTunesBackupPath();
            }

            _lastBackupPath = Path.Combine(_backupPath, _deviceUUID);

            if (!string.IsNullOrEmpty(_lastBackupPath) && Directory.Exists(_lastBackupPath))
            {
                // UpdateLastBackupName must run first because it stores the new folder name that
                // the next two calls read.
                UpdateLastBackupName();
                UpdateiMobieBackupName();
                UpdateLastBackupEasyLoseFiles();
            }
        }

        //启动Backup

        public void StartPrepareData()
        {
            ToolsHelper.SysLog.LogMessager.WriteInfo("Start Prepare Backup Data.");
            // This must come before VerifyBackupToplimit so that the configured limit is used in
            // the count check.
            ReadBackupSettingConfig();

            _backupPath = ToolsHelperView.GetBackupPath();
            if (string.IsNullOrEmpty(_backupPath))
            {
                _backupPath = ToolsHelperView.GetiTunesBackupPath();
            }
            _lastBackupPath = Path.Combine(_backupPath, _deviceUUID);
            
            if (!string.IsNullOrEmpty(_lastBackupPath) && System.IO.Directory.Exists(_lastBackupPath))
            {
                // The count includes both this device's live folder and its timestamped folders,
                // since all their paths contain the device id.
                var isLimitOverflow = VerifyBackupToplimit();
                ToolsHelper.SysLog.LogMessager.WriteInfo("Verify Backup Toplimit:"+isLimitOverflow.ToString());
                if ( isLimitOverflow )
                {
                    DeleteFirstBackup();
                }
                
                DateTime now = DateTime.Now;
                DateTime dt = ToolsHelperView.GetDeviceBackupDate(_lastBackupPath, _timeZone);

                // Counts whole days between now and the last backup date. For example, 3 days 5
                // hours gives 3 and 2 days 23 hours gives 2. Math.Abs makes a future date count
                // the same way.
                double interval = Math.Abs((now - dt).Days);

                //上次备份相隔3天时更新备份名称
                if (interval == 3)
                {
                    UpdateLastBackupName();
                    UpdateiMobieBackupName();
                    UpdateLastBackupEasyLoseFiles();
                }

            }
            else
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("LastBackupPath is Null");
                //如果备份文件夹不存在，判断是否需要删除最早的备份
                var isLimitOverflow = VerifyBackupToplimit();
                if ( isLimitOverflow )
                {
                    DeleteFirstBackup();
                }
            }
        }

        /// <summary>
        /// Example: with a configured limit of 6 and 6 counted backups this returns true. A
        /// configured limit of 3 is raised to 5, so 4 backups returns false. It also refreshes
        /// BackupDirectory for DeleteFirstBackup, except when _isOnlyBackup returns early.
        /// </summary>
        private bool VerifyBackupToplimit()
        {
            bool isOverflow = false;
            if (_isOnlyBackup)
            {
                return false;
            }

            int backCount = GetDeviceBackupCount();
            if (_backupToplimitCount < 5)
            {
                _backupToplimitCount = 5;
            }

            if (backCount >= _backupToplimitCount)
            {
                isOverflow = true;
            }
            return isOverflow;
        }

        private int GetDeviceBackupCount()
        {
            // Counts subfolders of the root whose full path contains the device id and whose
            // Info.plist has a PhoneClean Version key. It returns 0 when the root is missing or
            // has no subfolders.
            int backCount = 0;
            if (!string.IsNullOrEmpty(_backupPath) && Directory.Exists(_backupPath))
            {
                if (BackupDirectory != null)
                {
                    BackupDirectory = null;
                }
                //获取Backup文件夹下文件夹集合
                BackupDirectory = Directory.GetDirectories(_backupPath);
                //检查是否包含当前设备的文件夹
                if (BackupDirectory != null && BackupDirectory.Count() > 0)
                {
                    List<string> backupTempPath = new List<string>();
                    foreach (string tempPath in BackupDirectory)
                    {
                        if (!string.IsNullOrEmpty(tempPath))
                        {
                            if (tempPath.Contains(_deviceUUID))
                            {
                                //验证备份文件夹是不是当前软件备份出的
                                if (VerifyBackupFromPhoneClean(tempPath))
                                {
                                    backupTempPath.Add(tempPath);
                                }
                            }
                        }
                    }

                    if (backupTempPath != null && backupTempPath.Count > 0)
                    {
                        backCount = backupTempPath.Count;
                    }
                    else
                    {
                        backCount = 0;
                    }
                    backupTempPath.Clear();

                }
            }
            return backCount;
        }

        /// <summary>
        /// 获取iMobie配置文件路径
        /// </summary>
        /// <returns></returns>
        private string GetCalrivioConfigPath()
        {
            // The config path is looked up only when a serial number is known. Otherwise the empty
            // result makes ReadBackupSettingConfig leave the limit unchanged.
            string configPath = "";
            if (!string.IsNullOrEmpty(this._serialNumber))
            {
                configPath  = ToolsHelperView.GetBackupConfigPath();
            }
            return configPath;
        }

        /// <summary>
        /// 获取备份配置文件
        /// </summary>
        /// <returns></returns>
        private void ReadBackupSettingConfig()
        {
            // A missing config file leaves the limit as it was: 0 after SetInitData, later raised
            // to 5. A file with no limit value gives 6. A non-numeric value makes Convert.ToInt32
            // throw, and nothing here catches it.
            string FilePath = GetCalrivioConfigPath();
            if (!string.IsNullOrEmpty(FilePath) && File.Exists(FilePath))
            {
                if (!string.IsNullOrEmpty(ToolsHelperView.GetTopLimitBackupCount()))
                {
                    _backupToplimitCount = Convert.ToInt32(ToolsHelperView.GetTopLimitBackupCount());
                }
                else
                {
                    _backupToplimitCount = 6;
                }
            }
        }

        //更新上一次备份文档
        public void UpdateLastBackupName()
        {
            // Renames <root>/<id> to <root>/<id>-yyyyMMdd-HHmmss, using the last backup date. The
            // new name is stored in FolderName before MoveTo, so the following rename steps still
            // get it if the move fails. Failures are logged, not rethrown.
            if (string.IsNullOrEmpty(_lastBackupPath))
            {
                return;
            }
            
            try
            {
                string backupDate = ToolsHelperView.GetDeviceBackupDate(_lastBackupPath, _timeZone).ToString("yyyyMMdd-HHmmss");
                DirectoryInfo backupInfo = new DirectoryInfo(_lastBackupPath);
                string lastBackupName =_deviceUUID + "-" + backupDate;
                // The root is worked out again with the same fallback rather than read from
                // _backupPath, so this method can run on its own.
                string backupPath = ToolsHelperView.GetBackupPath();
                if (string.IsNullOrEmpty(backupPath))
                {
                    backupPath = ToolsHelperView.GetiTunesBackupPath();
                }
                if (!string.IsNullOrEmpty(lastBackupName))
                {
                    backupPath = Path.Combine(backupPath, lastBackupName);
                }
                ConfigureTool.CreateInstence().FolderName = lastBackupName;
                backupInfo.MoveTo(backupPath);
            }
            catch (Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
            }
        }

        //更新备份文件配置文件
        public void UpdateiMobieBackupName()
        {
            // Moves the Backup and Restore configuration folders of the device id. Each new path
            // replaces every occurrence of the id with FolderName. Exceptions from MoveTo are not
            // caught here and reach the caller.
            string lastBackupName = ConfigureTool.CreateInstence().FolderName;
            string calriVioBackupPath = ToolsHelperView.GetMobieBackupPath(this._deviceUUID, "Backup");
            string calriVioRestorePath = ToolsHelperView.GetMobieBackupPath(this._deviceUUID, "Restore");

            if (Directory.Exists(calriVioBackupPath))
            {
                string calriVioBackupNewPath = calriVioBackupPath.Replace(_deviceUUID, lastBackupName);
                DirectoryInfo calriVioBackupDir = new DirectoryInfo(calriVioBackupPath);
                calriVioBackupDir.MoveTo(calriVioBackupNewPath);
            }

            if (Directory.Exists(calriVioRestorePath))
            {
                string calriVioRestoreNewPath = calriVioRestorePath.Replace(_deviceUUID, lastBackupName);
                DirectoryInfo calriVioRestoreDir = new DirectoryInfo(calriVioRestorePath);
                calriVioRestoreDir.MoveTo(calriVioRestoreNewPath);
            }
        }

        //更新易丢失文件的文件夹名
        public void UpdateLastBackupEasyLoseFiles()
        {
            // Needs FolderName from UpdateLastBackupName. It also needs SetInitData with a
            // non-null phone, since the serial number is read from _iphone directly.
            string lastBackupName = ConfigureTool.CreateInstence().FolderName;
            string serialNumber = this._iphone.SerialNumber;
            string backupLoseFilesPath = ToolsHelperView.GetLoseFilesPath(_deviceUUID, serialNumber);
            if (!string.IsNullOrEmpty(backupLoseFilesPath) && Directory.Exists(backupLoseFilesPath))
            {
                if (!string.IsNullOrEmpty(lastBackupName))
                {
                    // Removing the id leaves only the timestamp suffix: <id>-yyyyMMdd-HHmmss
                    // becomes -yyyyMMdd-HHmmss, which is appended to the existing folder path.
                    lastBackupName = lastBackupName.Replace(_deviceUUID, "");
                    string backupLoseFilesNewPath = backupLoseFilesPath + lastBackupName;
                    DirectoryInfo loseFilesInfo = new DirectoryInfo(backupLoseFilesPath);
                    loseFilesInfo.MoveTo(backupLoseFilesNewPath);
                }
                
            }
        }

        /// <summary>
        /// Works on the BackupDirectory snapshot from the last count, across all subfolders and not
        /// only this device's. Folders that yield no PhoneClean date (ticks of 0) are skipped. The
        /// folder with the smallest Last Backup Date is deleted, followed by its Backup and Restore
        /// configuration folders.
        /// </summary>
        private void DeleteFirstBackup()
        {
            if (BackupDirectory != null && BackupDirectory.Count() > 0)
            {
                List<BackupFileModel> backupFileInfo = new List<BackupFileModel>();
                foreach(string tempPath in BackupDirectory)
                {
                    BackupFileModel model = new BackupFileModel();
                    long ticks = ReadBackupInfoPlist(tempPath);
                    if (ticks != 0)
                    {
                        model.TimeTick = ticks;
                        model.BackupPath = tempPath;
                        backupFileInfo.Add(model);
                    }
                }

                string calrivioFolderName= "";
                if (backupFileInfo != null && backupFileInfo.Count > 0)
                {
                    // Ascending order puts the oldest backup first. OrderBy is stable, so equal
                    // dates keep their snapshot order.
                    var backupFileDate = backupFileInfo.OrderBy(b => b.TimeTick);
                    if (backupFileDate != null && backupFileDate.Count() > 0)
                    {
                        BackupFileModel fileMode = backupFileDate.First();
                        if (fileMode != null && !string.IsNullOrEmpty(fileMode.BackupPath))
                        {
                            // Takes the folder's last path segment, which also drops any text
                            // after a final dot. The configuration folders are looked up by this
                            // name.
                            calrivioFolderName = Path.GetFileNameWithoutExtension(fileMode.BackupPath);
                            if (Directory.Exists(fileMode.BackupPath))
                            {
                                ToolsHelperView.DeleteFolder(fileMode.BackupPath);
                            }
                        }
                    }
                    backupFileInfo.Clear();
                }

                //删除最早备份对应的备份和恢复配置文件夹
                if (!string.IsNullOrEmpty(calrivioFolderName))
                {
                    string calriVioBackupPath = ToolsHelperView.GetMobieBackupPath(calrivioFolderName, "Backup");
                    string calriVioRestorePath = ToolsHelperView.GetMobieBackupPath(calrivioFolderName, "Restore");

                    if (!string.IsNullOrEmpty(calriVioBackupPath) && Directory.Exists(calriVioBackupPath))
                    {
                        ToolsHelperView.DeleteFolder(calriVioBackupPath);
                    }
                    if (!string.IsNullOrEmpty(calriVioRestorePath) && Directory.Exists(calriVioRestorePath))
                    {
                        ToolsHelperView.DeleteFolder(calriVioRestorePath);
                    }
                }
            }
        }


        //Read Date
        private long ReadBackupInfoPlist(string BackupPath)
        {
            // Returns the ticks of Last Backup Date. It returns 0 when the plist is missing or
            // unreadable, lacks the PhoneClean Version key, or stores the date as something other
            // than DateTime. Callers treat 0 as not a PhoneClean backup.
            long timeTicks = 0;
            if (!string.IsNullOrEmpty(BackupPath))
            {
                string FilePath = System.IO.Path.Combine(BackupPath, "Info.plist");

                if (File.Exists(FilePath))
                {
                    object obj = null;
                    try
                    {
                        obj = ToolsHelper.Plist.PListReadWrite.readPlist(FilePath);
                    }
                    catch (Exception ex)
                    {
                        ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                    }
                    if (obj != null)
                    {
                        Dictionary<string, object> dic = obj as Dictionary<string, object>;
                        if (dic != null)
                        {
                            if (dic.Count > 0)
                            {
                                if (dic.ContainsKey("PhoneClean Version"))
                                {
                                    if (dic.ContainsKey("Last Backup Date"))
                                    {
                                        object timeValue = dic["Last Backup Date"];
                                        if (timeValue != null && timeValue is DateTime)
                                        {
                                            //转换为时间刻度
                                            timeTicks = Convert.ToDateTime(timeValue).Ticks;

                                        }
                                    }
                                }
                                else
                                {
                                    timeTicks = 0;
                                }
                            }
                        }
                    }
                }
            }
            return timeTicks;
        }

        /// <summary>
        /// Adds isBackupSucess = false to the Info.plist in the backup root and rewrites the file
        /// as XML. It returns true when the file is missing or unreadable, since nothing is
        /// attempted then. It returns false for an empty dictionary or a failed write. Add throws
        /// if the key already exists, and that call sits outside the try.
        /// </summary>
        public bool CreateInfoPlist()
        {
            bool isSuccess = true;
            string pathFile = Path.Combine(_backupPath, "Info.plist");
            if (File.Exists(pathFile))
            {
                object plistData = null;
                try
                {
                    plistData = ToolsHelper.Plist.PListReadWrite.readPlist(pathFile);
                }
                catch (Exception ex)
                {
                    plistData = null;
                    ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                }
                
                if ((plistData != null) && (plistData is Dictionary<string, object>))
                {
                    Dictionary<string, object> dicData = plistData as Dictionary<string, object>;
                    if (dicData != null && dicData.Count > 0)
                    {
                        dicData.Add("isBackupSucess", false);
                        try
                        {
                            if (File.Exists(pathFile))
                            {
                                File.Delete(pathFile);
                            }
                            ToolsHelper.Plist.PListReadWrite.InsertLineBreaks = true;
                            ToolsHelper.Plist.PListReadWrite.writeXml(dicData, pathFile);

                            isSuccess = true;
                        }
                        catch (Exception ex)
                        {
                            ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Write info.plist failed, reason: {0}", ex.Message));
                            isSuccess = false;
                        }
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Create Info Plist Result:" + isSuccess.ToString());
                    }
                    else
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Get Device Property Is Error.");
                        isSuccess = false;
                    }
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// True only when Info.plist parses to a non-empty dictionary with a PhoneClean Version
        /// key. Read errors are logged and give false.
        /// </summary>
        private bool VerifyBackupFromPhoneClean(string BackupPath)
        {
            bool isBackup = false;
            if (!string.IsNullOrEmpty(BackupPath))
            {
                string FilePath = System.IO.Path.Combine(BackupPath, "Info.plist");

                if (File.Exists(FilePath))
                {
                    object obj = null;
                    try
                    {
                        obj = ToolsHelper.Plist.PListReadWrite.readPlist(FilePath);
                    }
                    catch (Exception ex)
                    {
                        ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                    }
                    
                    if (obj != null)
                    {
                        Dictionary<string, object> dic = obj as Dictionary<string, object>;
                        if (dic != null)
                        {
                            if (dic.Count > 0)
                            {
                                if (dic.ContainsKey("PhoneClean Version"))
                                {
                                     isBackup = true;
                                }
                            }
                        }
                    }
                }
            }
            return isBackup;
        }
    }

    //备份文件排序模型
    public class BackupFileModel
    {
        #region Member Binding
        /// <summary>
        /// Pairs a backup folder path with its Last Backup Date ticks, so that DeleteFirstBackup
        /// can sort backups by age.
        /// </summary>
        private string _backupPath = "";

        public string BackupPath
        {
            get { return _backupPath; }
            set { _backupPath = value; }
        }
        private long _timeTick;

        public long TimeTick
        {
            get { return _timeTick; }
            set { _timeTick = value; }
        }
        
        #endregion

        public BackupFileModel()
        { 
            
        }
    }
}
