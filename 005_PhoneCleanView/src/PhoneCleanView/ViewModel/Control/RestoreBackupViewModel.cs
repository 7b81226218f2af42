/*
 * Shows a restore in progress on a RestoreBackupControl, with no completion screen or backup
 * deletion. RestoreBackupData builds a RestoreViewModel with false as its third argument, copies
 * the clean totals and scan items into it, subscribes to its events and starts it. Reported
 * progress is scaled onto a 330-pixel bar. A Restart step starts a five-second timer that moves a
 * simulated value, and StartDetectAnimation moves that value into a later phase capped at 90. Each
 * step that starts an animation on the control also stops the previous one, and errors are only
 * forwarded to this class's own event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using IPhoneConnector;
using PhoneCleanView.View.Control;
using PhoneCleanView.ViewModel.Control.Restore;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.ViewModel.Control
{
    public class RestoreBackupViewModel : ViewModelBase
    {
        public delegate void ProgressErrorMessageHandler(int errcode, string errDescription);

        public event ProgressErrorMessageHandler ProgressErrorMessageEvent;

        /// <summary>
        /// Control whose animation methods are called; while it is null, those calls are skipped
        /// but bound properties still update.
        /// </summary>
        public RestoreBackupControl restoreBackupInstance;

        /// <summary>
        /// Created on the UI thread at the Restart step and stopped only once the detection phase
        /// reaches 90.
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
        /// Bar width in pixels that a percentage is scaled to; 100 percent gives 330.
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

        private string _backupFolder = "";
        /// <summary>
        /// Simulated percentage driven by the timer; it starts at 1 and is set to 50 when detection
        /// starts.
        /// </summary>
        private double progressValue = 1;

        /// <summary>
        /// Keeps the simulated value around 50, never above 54, until StartDetectAnimation clears
        /// it.
        /// </summary>
        private bool isRestarting = true;

        public RestoreBackupViewModel(IPhone iphone)
        {
            this._iPhone = iphone;
            _backupFolder = "";
        }

        public RestoreBackupViewModel(IPhone iphone, string backupFolder)
        {
            this._iPhone = iphone;
            this._backupFolder = backupFolder;
        }


        /// <summary>
        /// 恢复备份数据
        /// </summary>
        public void RestoreBackupData()
        {
            // The shared restoring flag is set before the restore starts; this class never clears
            // it.
            ProgramCaches.CreateInstence().IsRestoring = true;
            RestoreViewModel restorvm = new RestoreViewModel(_iPhone, _backupFolder, false);
            restorvm.CleanSize = this.CleanSize;
            restorvm.CleanCount = this.CleanCount;
            restorvm.ScanItemsList = this.ScanItemsList;
            restorvm.ProgressValueEvent += restorvm_ProgressValueEvent;
            restorvm.NoticeMessageEvent += restorvm_NoticeMessageEvent;
            // Subscriptions come before RestoreMain, so no early event is missed.
            restorvm.RestoreStepEvent += this.restoreVM_RestoreStepEvent;
            restorvm.ProgressErrorMessageEvent += restoreVM_ProgressErrorMessageEvent;
            restorvm.RestoreMain();
        }

        /// <summary>
        /// Only forwards the error; no failure state is kept and no completion screen is shown
        /// here.
        /// </summary>
        private void restoreVM_ProgressErrorMessageEvent(int errcode, string errDescription)
        {
            if (this.ProgressErrorMessageEvent != null)
            {
                this.ProgressErrorMessageEvent(errcode, errDescription);
            }
        }

        private void restorvm_NoticeMessageEvent(string message)
        {
            this.RestoreTips = message;
        }

        /// <summary>
        /// Clamps at 100 and scales to the bar: 250 becomes 100, giving 1.00 times 330. A value of
        /// 12.345 rounds to 0.12 times 330, a width of 39.6 pixels.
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
                        this.MovingProgress(0);
                        // No application means no dispatcher, so the handler returns before
                        // starting the timer or changing visibility.
                        if (Application.Current == null)
                        {
                            return;
                        }
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            // Creating the timer inside the dispatcher call ties its ticks to the
                            // UI thread.
                            this.progressTimer = new DispatcherTimer();
                            this.progressTimer.Tick += SetProgressValue;
                            this.progressTimer.Interval = TimeSpan.FromSeconds(5);
                            this.progressTimer.Start();
                        }));
                        this.RestoreAnimationVisibility = Visibility.Hidden;
                        this.RestartAnimationVisibility = Visibility.Visible;
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (this.restoreBackupInstance != null)
                            {
                                this.restoreBackupInstance.StartRestartAnimation();
                                // The restore animation is stopped as the restart animation
                                // starts, so only one of them runs.
                                this.restoreBackupInstance.StopRestoreAnimation();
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
        /// Adds 5 points every five seconds. While restarting, the value climbs 1, 6 … 46, 51, then
        /// alternates between 49 and 54. After detection starts it climbs 55 … 90, where the timer
        /// stops.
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
        /// Enters the detection phase. It lifts the restart cap, jumps the bar to 50 and shows only
        /// the detect animation, then starts that animation and stops the restart one on the
        /// control.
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
                    if (this.restoreBackupInstance != null)
                    {
                        this.restoreBackupInstance.StartDetectAnimation();
                        this.restoreBackupInstance.StopRestartAnimation();
                    }
                })
            );
        }

        /// <summary>
        /// Converts a percentage to a bar width without clamping, so 50 gives 165 pixels, then
        /// pushes the width to the control.
        /// </summary>
        public void MovingProgress(double proValue)
        {
            this.ProgressRectWidth = Math.Round(proValue / 100, 2) * RectBarWidth;
            SetProgressBarValue();
        }

        /// <summary>
        /// Synchronous hand-off to the UI thread; it does nothing when there is no application or
        /// no control.
        /// </summary>
        private void SetProgressBarValue()
        {
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (this.restoreBackupInstance != null)
                {
                    this.restoreBackupInstance.MoveProgressAnimation(this.ProgressRectWidth);
                }
            }));
        }
    }
}
