/*
 * Drives the display for a restore that ends on an erase-clean completion screen.
 * RestoreBackupData builds a RestoreViewModel, copies the clean totals and scan items into it,
 * subscribes to its progress, notice, step and error events, and starts it. The handlers turn
 * those events into bound properties and into calls on the attached RestoreAnimationControl, made
 * through the application dispatcher. A Restart step starts a five-second DispatcherTimer that
 * moves a simulated progress value, and StartDetectAnimation moves that value into a later phase.
 * WipeCleanComplete builds the completion message and deletes the device backup folder unless an
 * error was reported.
 */
using GoogleTracing;
using IPhoneConnector;
using PhoneCleanView.Controls;
using PhoneCleanView.Utilities;
using PhoneCleanView.View.Control;
using PhoneCleanView.ViewModel.Control.Restore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using ToolsHelper.SysLog;

namespace PhoneCleanView.ViewModel.Control
{
    public class RestoreAnimationControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Signature of the forwarded error event: an error code and its description, as received
        /// from the RestoreViewModel.
        /// </summary>
        public delegate void ProgressErrorMessageHandler(int errcode, string errDescription);

        public event ProgressErrorMessageHandler ProgressErrorMessageEvent;

        /// <summary>
        /// View whose animation methods the handlers call; while it is null, every animation and
        /// progress-bar call is skipped, though bound properties still change.
        /// </summary>
        public RestoreAnimationControl _restoreAnimationControl;

        /// <summary>
        /// Created on the UI thread when the Restart step arrives, so its SetProgressValue ticks
        /// run on the UI thread; it is stopped only when the post-detection phase reaches 90.
        /// </summary>
        private DispatcherTimer progressTimer;

        private IPhone _iPhone;

        private long _cleanSize;
        public long CleanSize
        {
            get { return this._cleanSize; }
            set
            {
                this._cleanSize = value;
                this.OnPropertyChanged("CleanSize");
            }
        }

        private int _cleanCount;
        public int CleanCount
        {
            get { return this._cleanCount; }
            set
            {
                this._cleanCount = value;
                this.OnPropertyChanged("CleanCount");
            }
        }

        private string _restoreTips;
        public string RestoreTips
        {
            get { return this._restoreTips; }
            set
            {
                this._restoreTips = value;
                this.OnPropertyChanged("RestoreTips");
            }
        }

        private List<ScanItemClassModel> _scanItemsList;
        public List<ScanItemClassModel> ScanItemsList
        {
            get { return this._scanItemsList; }
            set { this._scanItemsList = value; }
        }

        private double _progressValue;
        public double ProgressValue
        {
            get { return this._progressValue; }
            set
            {
                this._progressValue = value;
                this.OnPropertyChanged("ProgressValue");
            }
        }

        private double _progressRectWidth;
        public double ProgressRectWidth
        {
            get { return this._progressRectWidth; }
            set
            {
                this._progressRectWidth = value;
                this.OnPropertyChanged("ProgressRectWidth");
            }
        }

        /// <summary>
        /// Full pixel width of the progress bar; a percentage is scaled to this width, so 100
        /// percent maps to 330.
        /// </summary>
        public double RectBarWidth = 330;

        private Visibility _proressVisibility;
        public Visibility ProressVisibility
        {
            get { return this._proressVisibility; }
            set
            {
                this._proressVisibility = value;
                this.OnPropertyChanged("ProressVisibility");
            }
        }

        private Visibility _restoreAnimationVisibility;
        public Visibility RestoreAnimationVisibility
        {
            get { return this._restoreAnimationVisibility; }
            set
            {
                this._restoreAnimationVisibility = value;
                this.OnPropertyChanged("RestoreAnimationVisibility");
            }
        }

        private Visibility _restartAnimationVisibility = Visibility.Collapsed;
        public Visibility RestartAnimationVisibility
        {
            get { return this._restartAnimationVisibility; }
            set
            {
                this._restartAnimationVisibility = value;
                this.OnPropertyChanged("RestartAnimationVisibility");
            }
        }

        private Visibility _detectAnimationVisibility = Visibility.Collapsed;
        public Visibility DetectAnimationVisibility
        {
            get { return this._detectAnimationVisibility; }
            set
            {
                this._detectAnimationVisibility = value;
                this.OnPropertyChanged("DetectAnimationVisibility");
            }
        }


        private Visibility _wipeCleanAnimationVislbility;
        public Visibility WipeCleanAnimationVislbility
        {
            get { return this._wipeCleanAnimationVislbility; }
            set
            {
                this._wipeCleanAnimationVislbility = value;
                this.OnPropertyChanged("WipeCleanAnimationVislbility");
            }

        }

        private Visibility _wipeCleanConpleteVisbility = Visibility.Collapsed;
        public Visibility WipeCleanConpleteVisbility
        {
            get { return this._wipeCleanConpleteVisbility; }
            set
            {
                this._wipeCleanConpleteVisbility = value;
                this.OnPropertyChanged("WipeCleanConpleteVisbility");
            }
        }

        /// <summary>
        /// Rich completion message, rebuilt on the UI thread in WipeCleanComplete as a text run
        /// followed by an inline start-over button.
        /// </summary>
        private TextBlock _wipeCleanCompleteTips = new TextBlock() { FontSize = 13 };
        public TextBlock WipeCleanCompleteTips
        {
            get { return _wipeCleanCompleteTips; }
            set
            {
                _wipeCleanCompleteTips = value;
                OnPropertyChanged("WipeCleanCompleteTips");
            }
        }

        private string _wipeCleanSuccessTips;
        public string WipeCleanSuccessTips
        {
            get { return _wipeCleanSuccessTips; }
            set
            {
                _wipeCleanSuccessTips = value;
                OnPropertyChanged("WipeCleanSuccessTips");
            }
        }

        private string _backupFolder = "";
        /// <summary>
        /// Backup folder of this device; it stays empty after the one-argument constructor, and
        /// WipeCleanComplete then derives it before deleting.
        /// </summary>
        private string _currentDeviceFolder = "";
        /// <summary>
        /// Simulated percentage advanced by the restart timer; it starts at 1 and
        /// StartDetectAnimation resets it to 50.
        /// </summary>
        private double progressValue = 1;

        /// <summary>
        /// True while the device restarts, which keeps the simulated progress around 50;
        /// StartDetectAnimation clears it so the timer can advance to 90.
        /// </summary>
        private bool isRestarting = true;

        /// <summary>
        /// Set when the restore reports an error. The backup folder is then kept.
        /// </summary>
        private bool _restoreFailed = false;

        /// <summary>
        /// No backup folder is given, so WipeCleanComplete works out the device folder later from
        /// the configured backup paths.
        /// </summary>
        public RestoreAnimationControlViewModel(IPhone iphone)
        {
            this._iPhone = iphone;
            _backupFolder = "";
        }

        public RestoreAnimationControlViewModel(IPhone iphone, string backupFolder)
        {
            this._iPhone = iphone;
            this._backupFolder = backupFolder;
            // The device folder is the backup folder joined with the device UUID; DeviceBaseInfo
            // must be non-null here or the constructor throws.
            this._currentDeviceFolder = Path.Combine(backupFolder, iphone.DeviceBaseInfo.DeviceUuid);
        }


        /// <summary>
        /// 恢复备份数据
        /// </summary>
        public void RestoreBackupData()
        {
            // The restoring flag in the shared program cache is raised before the restore begins;
            // nothing in this class lowers it again.
            ProgramCaches.CreateInstence().IsRestoring = true;
            // Passes true as the third argument, where RestoreBackupViewModel passes false to the
            // same constructor.
            RestoreViewModel restorvm = new RestoreViewModel(_iPhone, _backupFolder, true);
            restorvm.CleanSize = this.CleanSize;
            restorvm.CleanCount = this.CleanCount;
            restorvm.ScanItemsList = this.ScanItemsList;
            // Handlers are attached before RestoreMain, so events raised from the very start of
            // the restore are received.
            restorvm.ProgressValueEvent += restorvm_ProgressValueEvent;
            restorvm.NoticeMessageEvent += restorvm_NoticeMessageEvent;
            restorvm.RestoreStepEvent += this.restoreVM_RestoreStepEvent;
            restorvm.ProgressErrorMessageEvent += restoreVM_ProgressErrorMessageEvent;
            restorvm.RestoreMain();
        }

        /// <summary>
        /// Forwards the error to this view model's own subscribers, if any, then marks the restore
        /// as failed and shows the completion screen.
        /// </summary>
        private void restoreVM_ProgressErrorMessageEvent(int errcode, string errDescription)
        {
            if (this.ProgressErrorMessageEvent != null)
            {
                this.ProgressErrorMessageEvent(errcode, errDescription);
            }

            // An error also ends on the completion screen, but the backup folder is kept on
            // failure because it may still hold data that was not restored.
            this._restoreFailed = true;
            WipeCleanComplete();
        }

        private void restorvm_NoticeMessageEvent(string message)
        {
            this.RestoreTips = message;
        }

        /// <summary>
        /// Caps the reported percentage at 100 and scales it to the bar width, rounding the
        /// fraction to two places first: 37.46 becomes 0.37 times 330, a width of 122.1. Only the
        /// upper end is clamped.
        /// </summary>
        private void restorvm_ProgressValueEvent(double provalue)
        {
            if (provalue >= 100)
            {
                provalue = 100;
            }
            this.ProgressRectWidth = Math.Round(provalue / 100, 2) * RectBarWidth;
            SetProgressBarValue();
        }

        /// <summary>
        /// The Restore step changes nothing, and other steps return at once; only Restart switches
        /// the display.
        /// </summary>
        private void restoreVM_RestoreStepEvent(RestoreStepEnum step)
        {
            switch (step)
            {
                case RestoreStepEnum.Restore:
                {
                    break;
                }
                case RestoreStepEnum.Restart:
                {
                    // The bar resets to empty for the restart phase. From here the timer drives it
                    // from the simulated value instead of from reported progress.
                    this.MovingProgress(0);
                    // Without a running application there is no dispatcher, so the handler returns
                    // before starting the timer or changing visibilities.
                    if (Application.Current == null)
                    {
                        return;
                    }
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // The timer is created inside the dispatcher call, so it belongs to the UI
                        // thread and its ticks run there.
                        this.progressTimer = new DispatcherTimer();
                        this.progressTimer.Tick += SetProgressValue;
                        this.progressTimer.Interval = TimeSpan.FromSeconds(5);
                        this.progressTimer.Start();
                    }));
                    this.RestoreAnimationVisibility = Visibility.Hidden;
                    this.RestartAnimationVisibility = Visibility.Visible;
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (this._restoreAnimationControl != null)
                        {
                            this._restoreAnimationControl.StartRestartAnimation();
                        }
                    }));
                    break;
                }
                default:
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Restart timer tick, which moves the bar by 5 points every five seconds. While
        /// restarting, the value climbs 1, 6 … 46, 51, then drops to 49 and alternates between 49
        /// and 54 until detection starts. After StartDetectAnimation it climbs 55, 60 … 90, and at
        /// 90 the timer stops, so the value never reaches 100.
        /// </summary>
        private void SetProgressValue(object sender, EventArgs e)
        {
            if (this.isRestarting)
            {
                if (this.progressValue >= 50)
                {
                    this.progressValue = 49;
                }
                else
                {
                    this.progressValue += 5;
                }
            }
            else
            {
                if (this.progressValue >= 90)
                {
                    this.progressTimer.Stop();
                    this.progressValue = 90;
                }
                else
                {
                    this.progressValue += 5;
                }
            }

            this.MovingProgress(this.progressValue);
        }

        /// <summary>
        /// Switches to the detection phase. It lifts the restart cap, jumps the bar to 50 percent,
        /// hides the restore and restart animations and shows the detect animation. A timer started
        /// at the Restart step keeps ticking and now advances toward 90.
        /// </summary>
        public void StartDetectAnimation()
        {
            this.isRestarting = false;
            this.progressValue = 50;
            this.MovingProgress(this.progressValue);
            this.RestoreAnimationVisibility = Visibility.Hidden;
            this.RestartAnimationVisibility = Visibility.Collapsed;
            this.DetectAnimationVisibility = Visibility.Visible;
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (this._restoreAnimationControl != null)
                    {
                        this._restoreAnimationControl.StartWaittingAnimation();
                    }
                })
            );
        }

        /// <summary>
        /// Sets the bar from a percentage without the cap that reported progress gets: 50 gives 0.5
        /// times 330, a width of 165.
        /// </summary>
        public void MovingProgress(double proValue)
        {
            this.ProgressRectWidth = Math.Round(proValue / 100, 2) * RectBarWidth;
            SetProgressBarValue();
        }

        /// <summary>
        /// Pushes the current ProgressRectWidth to the control synchronously on the UI thread; it
        /// is skipped when there is no application or no control.
        /// </summary>
        private void SetProgressBarValue()
        {
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (this._restoreAnimationControl != null)
                {
                    this._restoreAnimationControl.MoveProgressAnimation(this.ProgressRectWidth);
                }
            }));
        }



        /// <summary>
        /// 清空完成
        /// </summary>
        public void WipeCleanComplete()
        {
            // The finish action is logged to analytics before any UI change, so it is recorded
            // even when the method later returns for lack of an application.
            TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.ACTION, "Erase Clean Finish", "0");

            this.WipeCleanAnimationVislbility = Visibility.Collapsed;

            this.WipeCleanConpleteVisbility = Visibility.Visible;
            this.WipeCleanSuccessTips = LangResManager.GetResourceValue("erasecompleteTips");
            // The first format placeholder of this localized text, if it has one, later receives
            // the device name.
            string message = LangResManager.GetResourceValue("erasecompleteDescriptoin");

            // With no running application the method ends here: the completion message is not
            // built and the backup folder is not deleted.
            if (Application.Current == null)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // A fresh TextBlock replaces the old one, so a repeated completion does not append
                // its inlines to an earlier message.
                this.WipeCleanCompleteTips = new TextBlock() { FontSize = 13 };

                if (this._iPhone != null && this._iPhone.DeviceBaseInfo != null)
                {
                    message = string.Format(message, this._iPhone.DeviceBaseInfo.DeviceName);
                }
                else
                {
                    // Without device info, the placeholder is filled with an empty string.
                    message = string.Format(message, "");
                }

                Run run = new Run();
                run.Foreground = new SolidColorBrush(Color.FromRgb(115, 115, 115));

                // The literal "XXXX" marker is stripped from the formatted text before it is
                // shown.
                run.Text = message.Replace("XXXX", "");
                this.WipeCleanCompleteTips.Inlines.Add(run);

                var border = new Border();

                border.Margin = new Thickness(0, 0, 0, -3);
                var startOverBtn = CreateStartOverBtn();

                border.Child = startOverBtn;
                // Adding the Border to Inlines wraps it in an inline UI container, so the
                // start-over button sits in the text flow right after the message.
                this.WipeCleanCompleteTips.Inlines.Add(border);
            }));

            //删除备份
            if (string.IsNullOrEmpty(this._currentDeviceFolder))
            {
                var backupFolder = ToolsHelperView.GetBackupPath();
                if (string.IsNullOrEmpty(backupFolder) || !Directory.Exists(backupFolder))
                {
                    backupFolder = ToolsHelperView.GetiTunesBackupPath();
                }

                if (this._iPhone != null)
                {
                    this._currentDeviceFolder = Path.Combine(backupFolder, this._iPhone.DeviceBaseInfo.DeviceUuid);
                }
            }
            // Deletion happens only on success; the error handler sets the failure flag before it
            // calls this method.
            if (!this._restoreFailed)
            {
                DeleteFolder(this._currentDeviceFolder);
            }
        }

        /// <summary>
        /// Removes a directory tree. Files are deleted one by one, any other entry is treated as a
        /// subdirectory and handled recursively, and then the directory itself is removed. Each
        /// failure is logged and skipped, so a locked file stays behind with its parent directories
        /// while the rest is removed. A path that does not exist does nothing.
        /// </summary>
        public static void DeleteFolder(string deleteDirectory)
        {
            if (Directory.Exists(deleteDirectory))
            {
                string[] deleteFileList = null;
                // If listing fails, for example on access rights, the error is logged and removing
                // the directory is still attempted.
                try
                {
                    deleteFileList = Directory.GetFileSystemEntries(deleteDirectory);
                }
                catch (Exception e)
                {
                    deleteFileList = null;
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.ERROR);
                }
                if (deleteFileList != null && deleteFileList.Length != 0)
                {
                    foreach (string path in deleteFileList)
                    {
                        if (File.Exists(path))
                        {
                            try
                            {
                                File.Delete(path);
                            }
                            catch (Exception e)
                            {
                                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.ERROR);
                            }
                        }
                        else
                        {
                            DeleteFolder(path);
                        }
                    }
                }
                try
                {
                    // Non-recursive delete: if anything inside could not be removed, it throws and
                    // the error is logged.
                    Directory.Delete(deleteDirectory);
                }
                catch (Exception e)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.ERROR);
                }
            }
        }

        /// <summary>
        /// Called only from inside the dispatcher call in WipeCleanComplete, after
        /// Application.Current was checked for null.
        /// </summary>
        private FontBtnControl CreateStartOverBtn()
        {
            var newBtn = new FontBtnControl();
            var btnStyle = Application.Current.TryFindResource("StartOverStyle");
            if (btnStyle != null && btnStyle is Style)
            {
                newBtn.Foreground = null;
                newBtn.Style = btnStyle as Style;
            }
            newBtn.VerticalAlignment = VerticalAlignment.Bottom;
            // The command ignores its parameter and runs StartOverCommandMethod.
            newBtn.Command = new RelayCommand((parms) =>
            {
                StartOverCommandMethod();
            });
            return newBtn;
        }

        /// <summary>
        /// Hides the completion screen. Only when both the main window and main control view models
        /// exist does it clear the process flag, call DisableMainNavBtn for the wipe item, return
        /// to the home view and clear the program caches for this device's serial number, or for an
        /// empty one when there is no device.
        /// </summary>
        public void StartOverCommandMethod()
        {
            WipeCleanConpleteVisbility = Visibility.Collapsed;
            ProgramCaches caches = ProgramCaches.CreateInstence();
            if (caches.MainWindowVM != null)
            {
                MainWindowViewModel mainwindowVM = caches.MainWindowVM;
                if (mainwindowVM.MainControlVM != null)
                {
                    caches.IsProcess = false;
                    caches.DisableMainNavBtn(ScanEnum.WipeDevice, true);
                    mainwindowVM.MainControlVM.StartOvertToHomeView();
                    string serialNumber = this._iPhone != null ? this._iPhone.SerialNumber : "";
                    mainwindowVM.CleanProgramCaches(serialNumber);
                }
            }
        }
    }
}
