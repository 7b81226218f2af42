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
            return ToolsHelper.Tool.CommonTools.GetAPPDATAPath();
        }

        public static string GetStartupPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public static string GetTempFolderPath()
        {
            string roamingFolderPath = GetRoamingCatalogue();
            if (string.IsNullOrEmpty(roamingFolderPath))
            {
                LogMessager.WriteInfo("Roaming Catalogue Path Is Null!Error: GetTempFolderPath.");
                return "";
            }
            string tempFolderPath = Path.Combine(roamingFolderPath, "TempFiles");
            if (!Directory.Exists(tempFolderPath))
            {
                Directory.CreateDirectory(tempFolderPath);
            }
            return tempFolderPath;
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
            if (string.IsNullOrEmpty(iTunesBackupPath))
            {
                return "";
            }
            string currentName = new DirectoryInfo(iTunesBackupPath).Name;
            if (currentName.Contains(ProgramContains.BackupUDIDTag))
            {
                string preUdid = currentName.Split(ProgramContains.BackupUDIDTag[0])[0];
                currentName = currentName.Replace(preUdid, serialNumber);
            }
            else
            {
                currentName = serialNumber;
            }
            return Path.Combine(GetRoamingCatalogue(), PathContains.LoseFileFolderName, currentName);
        }

        #endregion

        #region 文件

        public static void DeleteFolder(string deleteDirectory)
        {
            try
            {
                if (!string.IsNullOrEmpty(deleteDirectory) && Directory.Exists(deleteDirectory))
                {
                    Directory.Delete(deleteDirectory, true);
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
        }

        /// <summary>
        /// Deletes a folder of the device when nothing is left in it.
        /// </summary>
        public static void DeleteNullFolder(string folderpath, IPhone _iphone)
        {
            if (_iphone == null || string.IsNullOrEmpty(folderpath))
            {
                return;
            }
            try
            {
                if (_iphone.ItemExists(folderpath) && _iphone.GetItemsInDirectory(folderpath).Count == 0)
                {
                    _iphone.DeleteFolder(folderpath);
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
        }

        /// <summary>
        /// Reads a binary plist copied from the device.
        /// </summary>
        public static object ReadBplistData(string filepath, IPhone iphone)
        {
            if (iphone == null || string.IsNullOrEmpty(filepath) || !File.Exists(filepath))
            {
                return null;
            }
            try
            {
                byte[] targetData = iphone.FormatPlistToXMLData(File.ReadAllBytes(filepath));
                return targetData != null ? PListReadWrite.readPlist(targetData) : null;
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                return null;
            }
        }

        /// <summary>
        /// The phone still answers: its root can be read.
        /// </summary>
        public static bool AgainCheckDeviceConnection(IPod ipod)
        {
            if (ipod == null)
            {
                return false;
            }
            try
            {
                return ((IPhone)ipod.FileSystem.GetProvider()).ItemExists("/");
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Error message:" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// The date of a device backup, from the "Last Backup Date" of its Info.plist, shifted to
        /// the device's time zone.
        /// </summary>
        public static string GetDeviceBackupDate(string backPath, long timeZone)
        {
            DateTime lastBackupTime = Directory.Exists(backPath) ? Directory.GetLastWriteTime(backPath) : DateTime.Now;
            string infoplist = Path.Combine(backPath, FileNameFileExtension.Info);
            if (File.Exists(infoplist))
            {
                try
                {
                    Dictionary<string, object> dic = PListReadWrite.readPlist(infoplist) as Dictionary<string, object>;
                    if (dic != null && dic.ContainsKey("Last Backup Date") && dic["Last Backup Date"] is DateTime)
                    {
                        lastBackupTime = ((DateTime)dic["Last Backup Date"]).ToUniversalTime().AddSeconds(timeZone);
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
            }
            return lastBackupTime.ToString("yyyy-MM-dd HH:mm");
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
