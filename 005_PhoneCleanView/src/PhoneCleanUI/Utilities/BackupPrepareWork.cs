using System;
using System.IO;
using ImobiePodLib;
using PhoneCleanUI.DataAccess.BackUpRestore;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// Before a backup: a backup of the device left under its plain device id (one that was not
    /// finished and dated) is kept aside under its date, so the new backup starts in an empty folder.
    /// </summary>
    public class BackupPrepareWork
    {
        private static BackupPrepareWork _instance;
        private IPod _ipod;

        public static BackupPrepareWork CreateInstence()
        {
            if (_instance == null)
            {
                _instance = new BackupPrepareWork();
            }
            return _instance;
        }

        public void SetInitData(IPod ipod)
        {
            this._ipod = ipod;
        }

        public void StartPrepareData()
        {
            if (_ipod == null)
            {
                return;
            }
            LogMessager.WriteInfo("Start Prepare Backup Data.");
            string deviceUUID = _ipod.DeviceInfo.SerialNumberForHashing;
            string lastBackupPath = HelperClass.CreateInfoPlistOutPutPath(deviceUUID);
            if (!Directory.Exists(lastBackupPath))
            {
                return;
            }
            try
            {
                string backupDate = ToolsHelpeView.GetDeviceBackupDate(lastBackupPath, _ipod.DeviceInfo.TimeZoneOffsetFromUTC).Replace(":", "-");
                string datedPath = HelperClass.CreateInfoPlistOutPutPath(deviceUUID + "-" + backupDate);
                if (Directory.Exists(datedPath))
                {
                    Directory.Delete(lastBackupPath, true);
                }
                else
                {
                    Directory.Move(lastBackupPath, datedPath);
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
        }
    }
}
