using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using ImobiePodLib;
using PhoneCleanUI.Command;
using PhoneCleanUI.DataAccess.BackUpRestore;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View.Window;
using PhoneCleanUI.ViewModel.Window;

namespace PhoneCleanUI.ViewModel.ControlViewModel
{
    /// <summary>
    /// The backups kept of the device (taken before its cleans), to restore or delete.
    /// Restoring is not part of the free edition.
    /// </summary>
    public class RestoreListViewModel : ViewModelBase
    {
        public ObservableCollection<RestoreDataViewModel> RestoreDataList { get; } = new ObservableCollection<RestoreDataViewModel>();

        /// <summary>
        /// Back to the scan options, as the toolbox's Back does.
        /// </summary>
        public System.Windows.Input.ICommand BackCommand
        {
            // A new command is made on every read of the property.
            get { return new RelayCommand(param => ToolBoxViewModel.BackupView()); }
        }

        public void LoadDeviceRestoreList()
        {
            RestoreDataList.Clear();
            IPod ipod = WindowObjectManage.CreateInstence().GetSelectDevicePodObject();
            string backupRoot = HelperClass.GetiTunesBackupDirectory();
            // With no device, or no backup folder, the list stays empty because it was cleared
            // above.
            if (ipod == null || !Directory.Exists(backupRoot))
            {
                return;
            }
            string deviceUUID = ipod.DeviceInfo.SerialNumberForHashing;
            int rowId = 0;
            // The backups of this device are the folders whose names start with its hashing serial
            // number. They are listed newest first, so RowID 0 is the newest.
            foreach (DirectoryInfo folder in new DirectoryInfo(backupRoot).GetDirectories(deviceUUID + "*").OrderByDescending(d => d.LastWriteTime))
            {
                RestoreDataViewModel item = new RestoreDataViewModel();
                item.RowID = rowId++;
                item.FolderName = folder.Name;
                item.FolderPath = folder.FullName;
                // The size adds up every file in the folder and all its subfolders.
                item.RestoreSize = folder.GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
                item.RestoreName = ipod.DeviceInfo.DeviceName;
                item.BackupDate = ToolsHelpeView.GetDeviceBackupDate(folder.FullName, ipod.DeviceInfo.TimeZoneOffsetFromUTC);
                item.FromAddress = backupRoot;
                // The item is declared inside the loop, so each row's commands act on that row.
                item.RestoreBackup = new RelayCommand(param => RestoreBackupMethod(ipod, item));
                item.DeleteBackup = new RelayCommand(param => DeleteBackupMethod(item));
                RestoreDataList.Add(item);
            }
        }

        private void RestoreBackupMethod(IPod ipod, RestoreDataViewModel item)
        {
            if (!ConfigDataManage.CreateInstence().FunctionExecuteVerfiy(FunctionType.Restore, VerifyType.Restore))
            {
                ToolsHelpeView.OpenBuyNowOrUpgradeWindow();
                return;
            }
            RestoreWindow restoreWindow = new RestoreWindow(false, true);
            RestoreViewModel restoreVM = new RestoreViewModel(ipod);
            // Only the folder name is passed to the restore, not the full path.
            restoreVM.RestorePath = item.FolderName;
            restoreWindow.DataContext = restoreVM;
            if (WindowObjectManage.CreateInstence().MainWindowObject != null)
            {
                restoreWindow.Owner = WindowObjectManage.CreateInstence().MainWindowObject;
            }
            restoreWindow.ShowDialog();
        }

        private void DeleteBackupMethod(RestoreDataViewModel item)
        {
            // The row is removed after the delete call returns.
            ToolsHelpeView.DeleteFolder(item.FolderPath);
            RestoreDataList.Remove(item);
        }
    }
}
