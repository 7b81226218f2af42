using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using ImobiePodLib;
using IPhoneConnector;
using PhoneCleanUI.View;
using PhoneCleanUI.View.Dialog;
using PhoneCleanUI.View.Window;
using PhoneCleanUI.ViewModel.Window;
using ToolsHelper.NameTransform;
using ToolsHelper.Plist;
using ToolsHelper.RegisterInfo;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;
using MessageViewModel = PhoneCleanUI.ViewModel.Dialog.MessageViewModel;

namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// Paths, record files and small window helpers the screens share.
    /// </summary>
    public static class ToolsHelpeView
    {
        #region 路径

        public static string GetRoamingCatalogue()
        {
            return PhoneCleanView.Utilities.ToolsHelperView.GetRoamingCatalogue();
        }

        public static string GetStartupPath()
        {
            return PhoneCleanView.Utilities.ToolsHelperView.GetStartupPath();
        }

        public static string GetTempFolderPath()
        {
            return PhoneCleanView.Utilities.ToolsHelperView.GetTempFolderPath();
        }

        /// <summary>
        /// &lt;app data&gt;\calriVioConfig\&lt;serial&gt;\&lt;fileName&gt;, the folder created when missing.
        /// </summary>
        private static string GetDeviceConfigPath(string serialNumber, string fileName)
        {
            if (string.IsNullOrEmpty(serialNumber) || string.IsNullOrEmpty(GetRoamingCatalogue()))
            {
                return "";
            }
            string folderPath = Path.Combine(GetRoamingCatalogue(), ProgramContains.ConfigDireName, serialNumber);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            return Path.Combine(folderPath, fileName);
        }

        public static string GetConfigFilePath(string SerialNumber)
        {
            return GetDeviceConfigPath(SerialNumber, ProgramContains.AppSettingConfigFileName);
        }

        public static string GetImobieBackupSettingConfigPath(string SerialNumber)
        {
            return GetDeviceConfigPath(SerialNumber, ProgramContains.BackupConfigFileName);
        }

        public static string GetDeepScanRecordPlistPath(string serialNumber)
        {
            return GetDeviceConfigPath(serialNumber, "DeepScanRecord.plist");
        }

        private static string GetRecordPlistPath(string serialNumber)
        {
            return GetDeviceConfigPath(serialNumber, ProgramContains.RecordLastTimePlistFileName);
        }

        /// <summary>
        /// The folder kept for the easy-lose files of a device (by its hashing serial).
        /// </summary>
        public static string GetLastLoseFilePath(string hashSerial)
        {
            return Path.Combine(GetRoamingCatalogue(), PathContains.LoseFileFolderName, hashSerial ?? "");
        }

        /// <summary>
        /// The lose-file folder that belongs to a backup folder: the backup's folder name with its
        /// device part replaced by the serial number.
        /// </summary>
        public static string AccordingiTunesPathGetLastLoseFile(string iTunesBackupPath, string serialNumber)
        {
            return PhoneCleanView.Utilities.ToolsHelperView.AccordingiTunesPathGetLastLoseFile(iTunesBackupPath, serialNumber);
        }

        #endregion

        #region 文件

        public static void DeleteFolder(string deleteDirectory)
        {
            PhoneCleanView.Utilities.ToolsHelperView.DeleteFolder(deleteDirectory);
        }

        /// <summary>
        /// Deletes a folder of the device when nothing is left in it.
        /// </summary>
        public static void DeleteNullFolder(string folderpath, IPhone _iphone)
        {
            PhoneCleanView.Utilities.ToolsHelperView.DeleteNullFolder(folderpath, _iphone);
        }

        /// <summary>
        /// Reads a binary plist copied from the device.
        /// </summary>
        public static object ReadBplistData(string filepath, IPhone iphone)
        {
            return PhoneCleanView.Utilities.ToolsHelperView.ReadBplistData(filepath, iphone);
        }

        /// <summary>
        /// The phone still answers: its root can be read.
        /// </summary>
        public static bool AgainCheckDeviceConnection(IPod ipod)
        {
            return ipod != null && PhoneCleanView.Utilities.ToolsHelperView.AgainCheckDeviceConnection(ipod.FileSystem.GetProvider() as IPhone);
        }

        /// <summary>
        /// The date of a device backup, from the "Last Backup Date" of its Info.plist, shifted to
        /// the device's time zone.
        /// </summary>
        public static string GetDeviceBackupDate(string backPath, long timeZone)
        {
            return PhoneCleanView.Utilities.ToolsHelperView.GetDeviceBackupDate(backPath, timeZone).ToString("yyyy-MM-dd HH:mm");
        }

        #endregion

        #region 扫描、清理、备份记录

        /// <summary>
        /// The record of the device's last scan, clean and backup dates (created with "Unknow"
        /// dates the first time).
        /// </summary>
        public static Dictionary<string, object> ReadRecordLastTimeFile(IPod ipod)
        {
            if (ipod == null)
            {
                return null;
            }
            string filePath = GetRecordPlistPath(ipod.DeviceInfo.SerialNumber);
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }
            Dictionary<string, object> recordDictionary = null;
            if (File.Exists(filePath))
            {
                try
                {
                    recordDictionary = PListReadWrite.readPlist(filePath) as Dictionary<string, object>;
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
            }
            if (recordDictionary == null)
            {
                string unknowTime = "Unknow";
                recordDictionary = new Dictionary<string, object>();
                recordDictionary.Add("SerialNumber", ipod.DeviceInfo.SerialNumber);
                recordDictionary.Add(RecordType.LastScan.ToString(), unknowTime);
                recordDictionary.Add(RecordType.LastClean.ToString(), unknowTime);
                recordDictionary.Add(RecordType.LastBackup.ToString(), unknowTime);
                SaveRecord(recordDictionary, filePath);
            }
            return recordDictionary;
        }

        /// <summary>
        /// Sets the date of one record to today and returns it as shown.
        /// </summary>
        public static string WriteRecordToPlist(RecordType recordType, IPod ipod)
        {
            Dictionary<string, object> recordDictionary = ReadRecordLastTimeFile(ipod);
            if (recordDictionary == null)
            {
                return "";
            }
            string nowTimeString = DateTime.Now.ToShortDateString();
            recordDictionary[recordType.ToString()] = nowTimeString;
            SaveRecord(recordDictionary, GetRecordPlistPath(ipod.DeviceInfo.SerialNumber));
            return nowTimeString;
        }

        public static void WriteRecordCleanInfoToPlist(IPod ipod, int CleanFileCount, long CleanSize)
        {
            Dictionary<string, object> recordDictionary = ReadRecordLastTimeFile(ipod);
            if (recordDictionary == null)
            {
                return;
            }
            recordDictionary["LastCleanFile"] = CleanFileCount;
            recordDictionary["LastCleanSize"] = CleanSize;
            SaveRecord(recordDictionary, GetRecordPlistPath(ipod.DeviceInfo.SerialNumber));
        }

        /// <summary>
        /// The count and size of the last clean ("LastCleanFile", "LastCleanSize").
        /// </summary>
        public static Dictionary<string, object> GetRecordCleanInfo(IPod ipod)
        {
            Dictionary<string, object> recordDictionary = ReadRecordLastTimeFile(ipod);
            Dictionary<string, object> cleanInfo = new Dictionary<string, object>();
            if (recordDictionary != null)
            {
                foreach (string key in new[] { "LastCleanFile", "LastCleanSize" })
                {
                    if (recordDictionary.ContainsKey(key))
                    {
                        cleanInfo.Add(key, key == "LastCleanSize" ? (object)Convert.ToInt64(recordDictionary[key]) : recordDictionary[key]);
                    }
                }
            }
            return cleanInfo;
        }

        private static void SaveRecord(Dictionary<string, object> recordDictionary, string filePath)
        {
            try
            {
                PListReadWrite.writeBinary(recordDictionary, filePath);
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
        }

        #endregion

        #region 显示

        /// <summary>
        /// The product name, marked unregistered while no key has been registered.
        /// </summary>
        public static string GetWindowTitle()
        {
            SoftwareInfo si = SoftwareInfo.getInstence();
            if (si.IsFreeProduct || si.IsRegister || ConfigDataManage.CreateInstence().UseLevel == UseLevelType.Free)
            {
                return ProgramContains.AppTitle;
            }
            return ProgramContains.AppTitle + " - Unregistered";
        }

        public static string GetFileSizeString(long fileSize, int decimalPoints)
        {
            return CommonTools.GetFileSizeString(fileSize, decimalPoints);
        }

        /// <summary>
        /// Splits a size into its number ("1.25") and unit ("MB").
        /// </summary>
        public static void FileSizeConvert(long fileSize, int decimalPoints, ref string sizeValue, ref string unitChar)
        {
            string sizeText = CommonTools.GetFileSizeString(fileSize, decimalPoints);
            if (string.IsNullOrEmpty(sizeText))
            {
                sizeText = "0 B";
            }
            string[] parts = sizeText.Split(' ');
            sizeValue = parts[0];
            unitChar = parts.Length > 1 ? parts[1] : "";
        }

        /// <summary>
        /// Elapsed seconds as hh:mm:ss.
        /// </summary>
        public static string GetProgressTimeString(long seconds)
        {
            TimeSpan time = TimeSpan.FromSeconds(seconds);
            return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
        }

        /// <summary>
        /// The language menu of the main window is enabled on the home view only.
        /// </summary>
        public static void ControlHomeViewLangMenu(bool isEnabled)
        {
            MainWindow mainWindow = WindowObjectManage.CreateInstence().MainWindowObject;
            if (mainWindow != null)
            {
                mainWindow.LangMenu.IsEnabled = isEnabled;
            }
        }

        public static void OpenMessageWindow(string message, ButtonType buttonType)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                MessageViewModel messageVM = new MessageViewModel(message, buttonType);
                MessageView messageView = new MessageView();
                messageView.DataContext = messageVM;
                MainWindow mainWindow = WindowObjectManage.CreateInstence().MainWindowObject;
                if (mainWindow != null && mainWindow.IsLoaded)
                {
                    messageView.Owner = mainWindow;
                }
                messageView.ShowDialog();
            }));
        }

        #endregion

        #region 链接、购买

        public static void OpenURL_shellMethod(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(ex.Message);
            }
        }

        /// <summary>
        /// Opens the mail client on a support address (a mailto: link).
        /// </summary>
        public static void OpenSupportEmail(string url)
        {
            OpenURL_shellMethod(url);
        }

        public static void ContactUs()
        {
            string url = LanguageResManager.GetResourceValue("email_url_1");
            if (!string.IsNullOrEmpty(url))
            {
                OpenSupportEmail(string.Format(url, GetWindowTitle()));
            }
        }

        /// <summary>
        /// The buy/upgrade window of a feature the edition does not include.
        /// </summary>
        public static void OpenBuyNowOrUpgradeWindow()
        {
            ShowLimitWindow(new LimitViewModel());
        }

        /// <summary>
        /// The limit window after a scan the edition may not clean.
        /// </summary>
        public static void OpenRegisterLimitWindow(IPod ipod, ScanType scanType)
        {
            ShowLimitWindow(new LimitViewModel(ipod, scanType));
        }

        private static void ShowLimitWindow(LimitViewModel limitVM)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                LimitWindow limitWindow = new LimitWindow();
                limitVM.limitWindowObject = limitWindow;
                limitWindow.DataContext = limitVM;
                MainWindow mainWindow = WindowObjectManage.CreateInstence().MainWindowObject;
                if (mainWindow != null && mainWindow.IsLoaded)
                {
                    limitWindow.Owner = mainWindow;
                }
                limitWindow.ShowDialog();
            }));
        }

        #endregion
    }

    /// <summary>
    /// Text colours of the scan items.
    /// </summary>
    public static class ScanItemFontColor
    {
        public static string DefaultColor = "#000000";
        public static string HoverColor = "#2092c5";
        public static string DisabledColor = "#FFC4C4C4";
    }
}
