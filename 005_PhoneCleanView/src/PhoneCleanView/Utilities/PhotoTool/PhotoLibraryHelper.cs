/*
 * Moves the device's photo cache aside before a backup and later restores photos from the PC back
 * to the connected device. StartBackupPhotoDataToPC renames the PhotoData folder to PhotoData_1.
 * ExcuteRestorePhotos shows a buttonless modal dialog whose load event starts a background thread.
 * That thread wraps the same phone as an IPod and runs a PhotoAirSync transfer from the PC.
 * Progress and completion are relayed through this class's own events. Completion deletes the
 * renamed folder and closes the dialog. The confirmWindow and photoAirSync fields carry state from
 * the restore's start to its finish handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PhoneCleanView.View.Windows;
using CalrivioPodLib.Transfer.MediaTrans;
using IPhoneConnector;
using CalrivioPodLib.IPodDevice.FileSystems;
using CalrivioPodLib;
using PhoneCleanView.ViewModel.Windows;
using System.Windows;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;
using System.Linq;
using System.Threading;

namespace PhoneCleanView.Utilities.PhotoTool
{
    public class PhotoLibraryHelper
    {

        #region Init
        private bool _isFreeSpace = true;
        public bool IsFreeSpace
        {
            get
            {
                return _isFreeSpace;
            }
            set
            {
                _isFreeSpace = value;
            }
        }
        /// <summary>
        /// 备份的照片名称列表
        /// </summary>
        private string _photoFolderList = "/PhotoData";

        /// <summary>
        /// 备份的照片名称列表
        /// </summary>
        private string _photoRenameFolderList = "/PhotoData_1";

        /// <summary>
        /// 当前扫描照片路径
        /// </summary>
        private string _photoPath = "";

        /// <summary>
        /// 需要扫描的文件夹路径
        /// </summary>
        private string[] _scanPathList = new string[] { "/PhotoData/Sync/"};

        /// <summary>
        /// 需要扫描的文件夹路径
        /// </summary>
        private List<string> _folderPath = new List<string>();

        /// <summary>
        /// 当前扫描路径
        /// </summary>
        private string _scanPath = "";

        /// <summary>
        /// 手机照片本地保存路径
        /// </summary>
        private string tempPhotoPath = "";

        private string localDBPath;

        private string localDBPathWal;

        private string localDBPathShm;

        private string localChangeDBPath;

        private string localChangeDBPathWal;

        private string localChangeDBPathShm;

        private string photoDataPath;

        public bool isExcuteRename = false;

        private IPhone _iphone;
        private IPod _iPod;

        private bool isThumbnailPath;
        private string appPath = "";

        private string PDSyncPath = "";
        private string PDThumbnailPath = "";

        private long totalSize;
        private double transTotalBytes;
        private ConfirmWindow confirmWindow;
        private PhotoAirSync photoAirSync;
        #endregion

        #region Event handle
        /// <summary>
        /// 扫描进度委托
        /// </summary>
        /// <param name="progressVal"></param>
        public delegate void RestorePhotoProgressHandler(double progressVal);
        /// <summary>
        /// 开始扫描委托
        /// </summary>
        public delegate void StartRestorePhotosHandler();
        /// <summary>
        /// 扫描结束委托
        /// </summary>
        public delegate void RestorePhotoCompleteHandler();

        public event StartRestorePhotosHandler StartRestorePhotosEvent;
        public event RestorePhotoProgressHandler RestorePhotoProgressEvent;
        public event RestorePhotoCompleteHandler RestorePhotoCompleteEvent;
        #endregion

        #region 重命名的照片路径操作
        /// <summary>
        /// Stores the device handle used by every later method; nothing is read from the device
        /// here.
        /// </summary>
        public PhotoLibraryHelper(IPhone iphone)
        {
            _iphone = iphone;
            appPath = CommonTools.GetAPPDATAPath();
        }

        #region 保留更换备份目录名称，方便PhotoAir删除。
        /// <summary>
        /// 开始备份前，先把缓存的照片备份目录修改了，方便PhotoAir不扫描，压缩缩略图。
        /// </summary>
        public void StartBackupPhotoDataToPC()
        {
            LogMessager.WriteInfo("StartBackupPhotoDataToPC method.start backup photo");
            RenameEasyLoseFile();
            LogMessager.WriteInfo("StartBackupPhotoDataToPC method.backup photo end");
        }

        /// <summary>
        /// 修改易丢失的备份文件名称
        /// </summary>
        /// <returns></returns>
        private bool RenameEasyLoseFile()
        {
            bool success = true;
            try
            {
                _photoPath = _photoFolderList;
                // Only renames when the folder exists, so a device without a photo cache is left
                // untouched.
                if (_iphone.IsDirectory(_photoPath))
                {
                    // Rename receives bare names with no leading slash.
                    // GetFileNameWithoutExtension("/PhotoData") gives "PhotoData", so the call
                    // asks for PhotoData_1, the folder that VerifyPhotoExist and DeleteRenamePhoto
                    // look for.
                    _iphone.Rename(Path.GetFileNameWithoutExtension(_photoPath), string.Format("{0}_1", Path.GetFileNameWithoutExtension(_photoPath)));
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Rename photo caches exception:" + ex.Message);
            }

            return success;
        }

        /// <summary>
        /// 验证文件是否存在
        /// </summary>
        /// <returns></returns>
        public bool VerifyPhotoExist()
        {
            bool success = false;
            // Reports whether a renamed cache from an earlier backup is still on the device; this
            // is the folder a finished restore removes.
            if (_iphone.IsDirectory("/PhotoData_1"))
            {
                success = true;
            }
            return success;
        }

        /// <summary>
        /// 删除已经备份的照片目录
        /// </summary>
        public void DeleteRenamePhoto()
        {
            try
            {
                _photoPath = _photoRenameFolderList;
                // A missing folder is skipped, and device errors during deletion are only logged.
                if (_iphone.IsDirectory(_photoPath))
                {
                    _iphone.DeleteItem(_photoPath);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Delete photo caches exception:" + ex.Message);
            }

        }

        #endregion

        /// <summary>
        /// 执行还原照片
        /// </summary>
        public void ExcuteRestorePhotos()
        {
            string tip;
            LogMessager.WriteInfo("ExcuteRenameMethod method.start copy photo from pc to device.");
            try
            {
                tip = LangResManager.GetResourceValue("waitRestoringPhoto");

                // Without a running WPF application there is no dispatcher to show the dialog on,
                // so no restore starts.
                if (Application.Current == null)
                    return;
                // Invoke is synchronous and ShowDialog blocks, so this method does not return
                // until the dialog is closed. That happens in photoAirSync_SyncFinishedEvent after
                // the transfer ends.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ProgramCaches caches = ProgramCaches.CreateInstence();
                    ConfirmViewModel vm = new ConfirmViewModel(tip, ButtonType.NoButton);
                    vm.CloseBtnVisual = Visibility.Collapsed;
                    confirmWindow = new ConfirmWindow();
                    // The restore itself starts from the dialog's load event, so the transfer
                    // begins only once the dialog is up.
                    confirmWindow.LoadDataEvent += new ConfirmWindow.LoadDataHandler(confirmWindow_LoadDataEvent);
                    confirmWindow.DataContext = vm;
                    confirmWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    // The owner is set only when the main window exists; otherwise the dialog is
                    // shown without an owner.
                    if (caches.MainWindowVM != null && caches.MainWindowVM.MainWindowInstence != null)
                    {
                        confirmWindow.Owner = caches.MainWindowVM.MainWindowInstence;
                    }
                    confirmWindow.ShowDialog();
                });
               
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("StackTrace:" + ex.StackTrace + "\r\n Message:" + ex.Message);
            }
        }

        #region 恢复照片数据
        /// <summary>
        /// Runs when the dialog loads. It first unsubscribes itself on the UI thread so a later
        /// load cannot start a second restore. It then runs the sync on a named background thread,
        /// leaving the modal dialog's dispatcher free.
        /// </summary>
        private void confirmWindow_LoadDataEvent(ConfirmWindow confirmWindow)
        {
            if (Application.Current == null)
                return;
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (confirmWindow != null)
                {
                    // A new delegate over the same method and target compares equal, so this
                    // removes the handler added in ExcuteRestorePhotos.
                    confirmWindow.LoadDataEvent -= new ConfirmWindow.LoadDataHandler(confirmWindow_LoadDataEvent);
                }
            });

            Thread restoreThread = new Thread(new ThreadStart(() =>
            {
                if (StartRestorePhotosEvent != null)
                {
                    StartRestorePhotosEvent();
                }

                if (_iphone != null)
                {
                    // The IPod wrapper must exist before PhotoAirSync is built over it.
                    CreateIPod();
                    photoAirSync = new PhotoAirSync(_iPod, SyncCtrType.SyncFromPC);
                    // Handlers are attached only when PrepareData succeeds. Otherwise the finish
                    // handler is called directly with false, so the dialog still closes and
                    // completion is still raised.
                    if (photoAirSync.PrepareData())
                    {
                        photoAirSync.PhotoProgressValueEvent += new PhotoAirSync.PhotoProgressValueHandler(photoAirSync_PhotoProgressValueEvent);
                        photoAirSync.SyncFinishedEvent += new PhotoAirSync.SyncFinishedHandler(photoAirSync_SyncFinishedEvent);
                        photoAirSync.StartTransfer();
                    }
                    else
                    {
                        photoAirSync_SyncFinishedEvent(false);
                    }
                }
            })) { Name = "RestorePhotoThread" };
            restoreThread.Start();
        }

        /// <summary>
        /// Finds the registered IPhoneFileSystem, points it at this helper's phone and wraps it as
        /// an IPod. Any exception leaves _iPod null, including the one thrown when no such file
        /// system is registered and the Phone assignment hits the null result.
        /// </summary>
        public void CreateIPod()
        {
            try
            {
                var iPhoneFS = (IPhoneFileSystem)CalrivioPodLib.CalrivioPodLib.RegisteredFileSystems.Find((fileSystem) => fileSystem is IPhoneFileSystem);
                iPhoneFS.Phone = _iphone;
                _iPod = new IPod(iPhoneFS);
            }
            catch
            {
                _iPod = null;
            }
        }

        /// <summary>
        /// Forwards the sync percentage unchanged to RestorePhotoProgressEvent subscribers.
        /// </summary>
        private void photoAirSync_PhotoProgressValueEvent(double percentage)
        {
            if (RestorePhotoProgressEvent != null)
            {
                RestorePhotoProgressEvent(percentage);
            }

        }

        /// <summary>
        /// Ends a restore. The renamed cache is deleted on success, or on failure only when the
        /// sync has not marked itself completed. The dialog is then closed on the UI thread, which
        /// releases the blocked ExcuteRestorePhotos call, and RestorePhotoCompleteEvent is raised
        /// last.
        /// </summary>
        private void photoAirSync_SyncFinishedEvent(bool isSuccess)
        {
            if (isSuccess)
            {
                DeleteRenamePhoto();
            }
            else
            {
                if (photoAirSync != null)
                {
                    if (!photoAirSync._syncCompleted)
                    {
                        DeleteRenamePhoto();
                    }
                }
            }

            // If the application is gone, the method returns here, so neither the dialog close nor
            // RestorePhotoCompleteEvent happens.
            if (Application.Current == null)
                return;
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (confirmWindow != null)
                {
                    confirmWindow.Close();
                }
            });

            if (RestorePhotoCompleteEvent != null)
            {
                RestorePhotoCompleteEvent();
            }
        }

        private void OnFileCopyProgress(long fileLength, long bytesCopied, int byteCopy)
        {
            transTotalBytes += byteCopy;
            double value = Math.Round(transTotalBytes / totalSize, 2);
            if (RestorePhotoProgressEvent != null)
            {
                RestorePhotoProgressEvent(value);
            }
        }
        #endregion
        #endregion

    }
}
