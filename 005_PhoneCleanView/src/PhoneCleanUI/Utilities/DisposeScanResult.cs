/*
 * Handles the end of a backup run for one device. The constructor captures the device's hashing
 * serial number, the result kind and the scan view model. Disposes then deletes the temporary
 * backup and restore folders on a separate thread when the result is failed, stopped or broken
 * off; a success result does nothing. A private helper slides back to the options view and clears
 * the scan view data once the slide animation finishes.
 */
using System.Threading;
using CalrivioPodLib;
using PhoneCleanUI.DataAccess;
using PhoneCleanUI.Animation;
using PhoneCleanUI.DataAccess.BackUpRestore;
using PhoneCleanUI.ViewModel.ControlViewModel;

namespace PhoneCleanUI.Utilities
{
    public class DisposeScanResult
    {
        private IPod _ipod;
        private BackupResultType _backupResult;

        /// <summary>
        /// Stays empty when no device is given, which turns both delete methods into no-ops.
        /// </summary>
        private string _deviceUUID = "";

        private ScanViewModel _scanvm;
        private FrameSliderAnimation _frameSlider;

        public DisposeScanResult(IPod ipod, BackupResultType backupResult, ScanViewModel scanvm)
        {
            _ipod = ipod;
            _scanvm = scanvm;

            _backupResult = backupResult;
            if (this._ipod != null)
            {
                _deviceUUID = this._ipod.DeviceInfo.SerialNumberForHashing;
            }
            _frameSlider = FrameSliderAnimation.CreateInstence();
        }

        public void Disposes()
        {
            // Result values not listed in this switch pass through without any action.
            switch (_backupResult)
            {
                case BackupResultType.Success:
                    DisposeSuccess();
                    break;
                case BackupResultType.Failed:
                    DisposeFailed();
                    break;
                case BackupResultType.Stop:
                    DisposeStop();
                    break;
                case BackupResultType.BreakOff:
                    DisposeBreakOff();
                    break;
            }
        }

        private void DisposeBreakOff()
        {
            DisposeBackupFiles();
        }

        private void DisposeFailed()
        {
            DisposeBackupFiles();
        }

        private void DisposeStop()
        {
            DisposeBackupFiles();
        }

        private void DisposeSuccess()
        {

        }

        /// <summary>
        /// Deletes the device's info plist output folder and the configured backup and restore
        /// paths, skipping each configured path that is empty. The work runs on a new thread, so
        /// the method returns before deletion ends. Because a new Thread is a foreground thread by
        /// default, the process does not exit until that thread finishes.
        /// </summary>
        public void DisposeBackupFiles()
        {
            if (!string.IsNullOrEmpty(_deviceUUID))
            {
                ConfigureTool configureTool = ConfigureTool.CreateInstence();
                //(1)Delete the restore Folder
                string backPath = HelperClass.CreateInfoPlistOutPutPath(_deviceUUID);
                Thread thread = new Thread(() =>
                {
                    ToolsHelpeView.DeleteFolder(backPath);
                    if (!string.IsNullOrEmpty(configureTool.BackupPath))
                    {
                        ToolsHelpeView.DeleteFolder(configureTool.BackupPath);
                    }
                    if (!string.IsNullOrEmpty(configureTool.RestorePath))
                    {
                        ToolsHelpeView.DeleteFolder(configureTool.RestorePath);
                    }
                });
                thread.Start();
            }
        }

        /// <summary>
        /// Removes only the configured restore path, on its own thread, and leaves the backup data
        /// in place.
        /// </summary>
        public void DisposeBackupRestoreFiles()
        {
            if (!string.IsNullOrEmpty(_deviceUUID))
            {
                ConfigureTool configureTool = ConfigureTool.CreateInstence();
                //(1)Delete the restore Folder
                string backPath = HelperClass.CreateInfoPlistOutPutPath(_deviceUUID);
                Thread thread = new Thread(() =>
                {
                    if (!string.IsNullOrEmpty(configureTool.RestorePath))
                    {
                        ToolsHelpeView.DeleteFolder(configureTool.RestorePath);
                    }
                });
                thread.Start();
            }
        }

        /// <summary>
        /// 返回设备界面
        /// </summary>
        private void ReturnToDeviceView()
        {
            // Subscribes before starting the slide so that the completion handler is already
            // attached when the animation ends. The handler then unsubscribes itself, so repeated
            // returns do not stack handlers on the shared animation instance.
            _frameSlider.AnimationCompleteEvent += new FrameSliderAnimation.AnimationCompleteHandler(frameSlider_AnimationCompleteEvent);
            _frameSlider.StartSliderAnimation(_frameSlider.FrameViewStruce.OptionsView);
            SliderAnimation slider = SliderAnimation.CreateInstence();
            slider.StartSliderBottomBorderAnimation();
        }

        private void frameSlider_AnimationCompleteEvent()
        {
            if (_scanvm != null)
            {
                _scanvm.CleanViewData();
            }
            // Removing a new delegate instance works because delegates compare equal by target and
            // method. This line therefore detaches the handler added in ReturnToDeviceView.
            _frameSlider.AnimationCompleteEvent -= new FrameSliderAnimation.AnimationCompleteHandler(frameSlider_AnimationCompleteEvent);
        }
    }
}
