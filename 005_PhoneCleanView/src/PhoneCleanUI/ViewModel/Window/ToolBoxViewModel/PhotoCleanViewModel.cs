using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using ImobiePodLib;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.Utilities.PhotosCameraRoll;
using PhoneCleanUI.Utilities.PhotosLibrary;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    /// <summary>
    /// The photo clean tool: the camera-roll photos of the device photo database; the checked ones
    /// are deleted from the device, in the editions that include it.
    /// </summary>
    public class PhotoCleanViewModel : ToolListViewModel<PhotoModel>
    {
        private const string PhotosDB = "/PhotoData/Photos.sqlite";
        /// <summary>
        /// False makes DeletePhotosSqliteDataBase open the buy window instead of deleting.
        /// </summary>
        private readonly bool _isCharge;

        public PhotoCleanViewModel(IPod ipod, bool isCharge)
            : base(ipod)
        {
            _isCharge = isCharge;
        }

        public System.Windows.Window _photoCleanWindow;

        protected override bool? IsItemChecked(PhotoModel item)
        {
            return item.IsChecked;
        }

        protected override void SetItemChecked(PhotoModel item, bool isChecked)
        {
            item.IsChecked = isChecked;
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
                    // A null result becomes an empty list, so ShowItems always gets something to
                    // enumerate and shows the no-data note.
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
                // Prefers PhotoDirectory and PhotoName, falling back to Directory and Filename.
                // For example, "DCIM/100APPLE/" and "IMG_0001.JPG" give
                // "/DCIM/100APPLE/IMG_0001.JPG".
                string devicePath = "/" + (photo.PhotoDirectory ?? photo.Directory ?? "").Trim('/') + "/" + (photo.PhotoName ?? photo.Filename);
                // A file already gone is skipped, but its item still leaves the list.
                if (_ipod.FileSystem.FileExists(devicePath))
                {
                    _ipod.FileSystem.DeleteFile(devicePath);
                }
                // Removal goes through the dispatcher, so it reaches the bound list on the UI
                // thread whichever thread runs this.
                Application.Current.Dispatcher.Invoke(new Action(() => ItemList.Remove(photo)));
            }
        }
    }
}
