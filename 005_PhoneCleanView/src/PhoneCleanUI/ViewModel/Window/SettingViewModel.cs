using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ImobiePodLib;
using IPhoneConnector;
using PhoneCleanUI.Utilities;
using ToolsHelper.Plist;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.ViewModel.Window
{
    /// <summary>
    /// The device settings: the apps left out of scans (kept as "NotScanApp" in the device's
    /// app setting file) and the backup settings.
    /// </summary>
    public class SettingViewModel : ViewModelBase
    {
        private readonly IPod _ipod;

        public SettingViewModel(IPod ipod)
        {
            _ipod = ipod;
            BackupSettingVM = new BackupSettingViewModel();
            LoadAppSetting();
        }

        public ObservableCollection<AppInfoViewModel> AppInfoList { get; } = new ObservableCollection<AppInfoViewModel>();
        public BackupSettingViewModel BackupSettingVM { get; private set; }

        private string SettingPath
        {
            // Each device has its own setting file, found by its serial number.
            get { return ToolsHelpeView.GetConfigFilePath(_ipod.DeviceInfo.SerialNumber); }
        }

        private void LoadAppSetting()
        {
            HashSet<string> notScanApps = new HashSet<string>();
            IPhone phone = _ipod.FileSystem.GetProvider() as IPhone;
            Dictionary<string, object> setting = ToolsHelpeView.ReadBplistData(SettingPath, phone) as Dictionary<string, object>;
            // A missing file, a missing key, or a value of another type leaves every app scanned.
            if (setting != null && setting.ContainsKey("NotScanApp") && setting["NotScanApp"] is List<object>)
            {
                foreach (object appKey in (List<object>)setting["NotScanApp"])
                {
                    // The set drops duplicate keys from the file.
                    notScanApps.Add(Convert.ToString(appKey));
                }
            }
            // Apps whose key starts with "com.apple." are never listed, so they can't be left out.
            // A saved key for an app that is no longer installed is dropped at the next save.
            foreach (var entry in _ipod.ApplicationManager.ParseAppList().Where(a => !a.AppKey.StartsWith("com.apple.")))
            {
                AppInfoList.Add(new AppInfoViewModel { AppKey = entry.AppKey, AppName = entry.AppName, IsNotScan = notScanApps.Contains(entry.AppKey) });
            }
        }

        public void RecordAppSettingContent()
        {
            Dictionary<string, object> setting = new Dictionary<string, object>();
            // The file is rewritten holding only this key, and only the checked apps' keys go into
            // it.
            setting["NotScanApp"] = AppInfoList.Where(a => a.IsNotScan).Select(a => (object)a.AppKey).ToList();
            try
            {
                PListReadWrite.writeBinary(setting, SettingPath);
            }
            catch (Exception ex)
            {
                // A failed write is only logged, and the caller is not told.
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
        }

        public void RecordBackupSettingContent()
        {
            BackupSettingVM.WriteSettingConfig();
        }

        public void CleanData()
        {
            AppInfoList.Clear();
        }
    }
}
