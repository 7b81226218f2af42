using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ImobiePodLib;
using IPhoneConnector;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.Utilities.PhotosCameraRoll;
using PhoneCleanUI.Utilities.PhotosLibrary;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    /// <summary>
    /// The photo clean tool: the camera-roll photos of the device photo database; the checked ones
    /// are deleted from the device, in the editions that include it.
    /// </summary>
    public class PhotoCleanViewModel : ViewModelBase
    {
        private const string PhotosDB = "/PhotoData/Photos.sqlite";
        private readonly IPod _ipod;
        private readonly bool _isCharge;

        public PhotoCleanViewModel(IPod ipod, bool isCharge)
        {
            _ipod = ipod;
            _isCharge = isCharge;
        }

        public System.Windows.Window _photoCleanWindow;
        public WaitViewModel WaitVM { get; set; }

        public ObservableCollection<PhotoModel> ItemList { get; } = new ObservableCollection<PhotoModel>();

        private bool? _isAllChecked = false;
        public bool? IsAllChecked
        {
            get { return _isAllChecked; }
            set { _isAllChecked = value; OnPropertyChanged("IsAllChecked"); }
        }

        private void CheckAll(bool isChecked)
        {
            foreach (PhotoModel item in ItemList)
            {
                item.IsChecked = isChecked;
            }
            IsAllChecked = isChecked;
        }

        private void UpdateAllChecked()
        {
            int checkedCount = ItemList.Count(i => i.IsChecked == true);
            IsAllChecked = checkedCount == ItemList.Count && checkedCount > 0 ? true : (checkedCount == 0 ? (bool?)false : null);
        }

        /// <summary>
        /// Fills the list on the UI thread, or shows the no-data note of the tool.
        /// </summary>
        private void ShowItems(IEnumerable<PhotoModel> items, ToolboxViewType toolType)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ItemList.Clear();
                foreach (PhotoModel item in items)
                {
                    ItemList.Add(item);
                }
                if (WaitVM != null)
                {
                    if (ItemList.Count == 0)
                    {
                        WaitVM.SetNoDataMessage(toolType);
                    }
                    else
                    {
                        WaitVM.WaitVisible = Visibility.Collapsed;
                    }
                }
            }));
        }

        private static void RunInBackground(Action action)
        {
            Thread thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void BaseCheckedMethod(bool isChecked)
        {
            CheckAll(isChecked);
        }

        public void UpdateBaseCheckbox()
        {
            UpdateAllChecked();
        }

        public void LoadPhotoData()
        {
            RunInBackground(() =>
            {
                List<PhotoModel> photos = new List<PhotoModel>();
                if (_ipod.FileSystem.FileExists(PhotosDB))
                {
                    string localDB = Path.Combine(ToolsHelpeView.GetTempFolderPath(), "Photos.sqlite");
                    _ipod.FileSystem.CopyFileFromDevice(PhotosDB, localDB);
                    photos = new CameraRollManage(_ipod, localDB).QueryCameraRollData() ?? new List<PhotoModel>();
                }
                ShowItems(photos, ToolboxViewType.Photo);
            });
        }

        /// <summary>
        /// Deletes the checked photos from the device; an edition without photo clean opens the buy window.
        /// </summary>
        public void DeletePhotosSqliteDataBase()
        {
            if (!_isCharge)
            {
                ToolsHelpeView.OpenBuyNowOrUpgradeWindow();
                return;
            }
            List<PhotoModel> checkedPhotos = ItemList.Where(p => p.IsChecked).ToList();
            foreach (PhotoModel photo in checkedPhotos)
            {
                string devicePath = "/" + (photo.PhotoDirectory ?? photo.Directory ?? "").Trim('/') + "/" + (photo.PhotoName ?? photo.Filename);
                if (_ipod.FileSystem.FileExists(devicePath))
                {
                    _ipod.FileSystem.DeleteFile(devicePath);
                }
                Application.Current.Dispatcher.Invoke(new Action(() => ItemList.Remove(photo)));
            }
        }
    }
}
