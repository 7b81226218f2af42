/*
 * Runs a device backup on a worker thread and passes its progress, errors and completion to the UI
 * through bindable properties and this class's own events. BackUpDevice picks the backup folder,
 * builds a DeviceBackUp, attaches three handlers and calls PrepareBackUp. The progress handlers
 * turn a percent into label text and a bar width taken from RectBarWidth. The error handlers send
 * passcode codes to a modal prompt and restart the backup on Retry, and forward every other code
 * as an int. The completion handler writes an Info.plist into the device's backup folder and then
 * raises BackUpCompleteEvent(true).
 */
using CalrivioPodLib.Parsers.Backup;
using IPhoneConnector;
using PhoneCleanView.Utilities;
using PhoneCleanView.View.Control;
using PhoneCleanView.View.Windows;
using PhoneCleanView.ViewModel.Windows;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using ToolsHelper.SysLog;

namespace PhoneCleanView.ViewModel.Control
{
    /// <summary>
    /// Subscribers can be called from the worker thread: the PrepareBackUp catch raises the error
    /// path on BackupThread. Handlers that touch WPF objects must switch to the dispatcher
    /// themselves.
    /// </summary>
    public class BackUpViewModel : ViewModelBase
    {
        #region 进度条改变事件处理委托
        //传递进度条当前进度
        public delegate void ProgressValueHandler(double provalue);
        /// <summary>
        /// Carries the progress as a percent and is raised before BackupProgressVal and
        /// ProgressRectWidth are updated.
        /// </summary>
        public event ProgressValueHandler ProgressValueEvent;

        //传递错误信息
        public delegate void ProgressErrorMessageHandler(int errcode, string errDescription);
        public event ProgressErrorMessageHandler ProgressErrorMessageEvent;

        //传递完成状态
        public delegate void BackUpCompeleteHandler(bool complete);
        public event BackUpCompeleteHandler BackUpCompleteEvent;

        #endregion

        #region 私有变量
        
        private IPhone _iPhone;
        /// <summary>
        /// Public and set by the owner; read on the UI dispatcher to animate the bar and to close
        /// the window.
        /// </summary>
        public BackupWindow _backupWindow;
        private MobileBackupService backupService;
        DeviceBackUp deviceBackupTool;

        /// <summary>
        /// Width in pixels of a full bar; a percent p maps to round(p/100, 2) * 330, so 50 gives
        /// 165.
        /// </summary>
        public double RectBarWidth = 330;
        private string _backupProgressVal = "0";
        private double _progressRectWidth = 0;
        private ICommand _stopBackupCommand = null;
        /// <summary>
        /// Last progress percent received from either progress handler.
        /// </summary>
        double value = 0;
        bool isProgressError = false;
        /// <summary>
        /// Written on the backup thread in BackUpDevice and read again in the completion handler to
        /// find the device folder.
        /// </summary>
        private string backUpPath = "";

        #endregion

        #region

        public string BackupProgressVal
        {
            get { return _backupProgressVal; }
            set
            {
                _backupProgressVal = value;
                OnPropertyChanged("BackupProgressVal");
            }
        }

        public double ProgressRectWidth
        {
            get
            {
                return _progressRectWidth;
            }

            set
            {
                _progressRectWidth = value;
                OnPropertyChanged("ProgressRectWidth");
            }
        }

        /// <summary>
        /// Each read builds a new RelayCommand that calls CancelBackupCommandMethod.
        /// </summary>
        public ICommand StopBackupCommand
        {
            get
            {
                return new RelayCommand(p => this.CancelBackupCommandMethod());
            }
            set
            {
                _stopBackupCommand = value;
            }
        }

        #endregion

        #region Constractor
        public BackUpViewModel(IPhone iphone)
        {
            this._iPhone = iphone;
        }

        #endregion


        /// <summary>
        /// All setup runs on a new thread, so the caller returns at once. The error handlers also
        /// call this method again after a passcode Retry, and each call builds a new tool with new
        /// subscriptions.
        /// </summary>
        public void BackUpDevice()
        {
            Action d = delegate
            {
                // An empty custom path falls back to the iTunes backup location.
                backUpPath = ToolsHelperView.GetBackupPath();
                if (string.IsNullOrEmpty(backUpPath))
                {
                    backUpPath = ToolsHelperView.GetiTunesBackupPath();
                }
                LogMessager.WriteInfo("--------------------------BackUP Path:" + backUpPath);
                // deviceBackupTool is replaced on every call, so cancel reaches only the latest
                // run.
                deviceBackupTool = new DeviceBackUp(_iPhone.DeviceId, PipeType.PipeNormal);
                deviceBackupTool.BackupPath = backUpPath;

                // Handlers are attached before PrepareBackUp so they are already in place for
                // anything it raises.
                deviceBackupTool.ProgressValueEvent += new DeviceBackUp.ProgressValueHandler(sourceDeviceBackupTool_ProgressValueEvent);
                deviceBackupTool.ProgressErrorEvent += new DeviceBackUp.ProgressErrorHandler(sourceDeviceBackupTool_ProgressErrorEvent);
                deviceBackupTool.ProgressCompleteEvent += new DeviceBackUp.ProgressCompleteHandler(sourceDeviceBackupTool_ProgressCompleteEvent);

                try
                {
                    deviceBackupTool.PrepareBackUp();
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("----error----: BackupDeviceData method.backup device unknow error:" + ex.StackTrace.ToString() + ex.Message);
                    // A failure to prepare is routed into the error handler as code -80, the code
                    // the restore reports for an exception while starting.
                    sourceDeviceBackupTool_ProgressErrorEvent("UnknowError", "-80");
                }
            };
            // A new Thread is foreground by default, so an unfinished backup keeps the process
            // alive.
            System.Threading.Thread thrDel = new System.Threading.Thread(new System.Threading.ThreadStart(d)) { Name = "BackupThread" };
            thrDel.Start();
        }

        /// <summary>
        /// Detaches only the backupService handlers; the DeviceBackUp handlers attached in
        /// BackUpDevice stay on that tool instance.
        /// </summary>
        private void CleanBackUpEvent()
        {
            if (backupService != null)
            {
                backupService.ProgressValueEvent -= backupService_ProgressValueEvent;
                backupService.ProgressErrorMessageEvent -= backupService_ProgressErrorMessageEvent;
                backupService.BackUpCompleteEvent -= backupService_BackUpCompleteEvent;
            }
        }


        /// <summary>
        /// Subscribers are notified before detaching, and QuitFlag is set only on success.
        /// </summary>
        private void backupService_BackUpCompleteEvent(bool complete)
        {
            BackUpCompleteEvent(complete);

            CleanBackUpEvent();
            if (complete)
            {
                backupService.QuitFlag = true;
                LogMessager.WriteInfo("BackUp Completed!");
            }
        }

        /// <summary>
        /// Example: 37.46 gives the label "37.5" and a width of round(0.3746, 2) = 0.37 * 330 =
        /// 122.1.
        /// </summary>
        private void backupService_ProgressValueEvent(double provalue)
        {
            ProgressValueEvent(provalue);

            value = provalue;
            this.BackupProgressVal = Math.Round(provalue,1).ToString();
            this.ProgressRectWidth = Math.Round(provalue / 100, 2) * RectBarWidth;
        }

        /// <summary>
        /// Code -102 asks for the passcode and restarts through BackUpDevice on Retry. Because of
        /// the else-if, a cancelled -102 prompt is not forwarded to subscribers.
        /// </summary>
        private void backupService_ProgressErrorMessageEvent(int errcode, string errDescription)
        {
            CleanBackUpEvent();
            if (errcode == -102)
            {
                if (OpenInputPasscode())
                {
                    BackUpDevice();
                    return;
                }
            }
            else if (ProgressErrorMessageEvent != null)
            {
                ProgressErrorMessageEvent(errcode, errDescription);
            }
        }

        /// <summary>
        /// Runs synchronously on the UI dispatcher and does nothing when no WPF Application exists.
        /// </summary>
        private void SetCurrProgressMoving()
        {
            if (Application.Current == null)
                return;
            Application.Current.Dispatcher.Invoke(delegate
            {
                if (_backupWindow!=null)
                    _backupWindow.MoveProgressAnimation(ProgressRectWidth);
            });
        }

        /// <summary>
        /// Blocks the calling thread until the modal dialog closes, since Dispatcher.Invoke waits
        /// for the delegate. Returns false when there is no Application.
        /// </summary>
        private bool OpenInputPasscode()
        {
            bool result = false;
            if (Application.Current == null)
                return false;
            Application.Current.Dispatcher.Invoke(delegate
            {
                string message = LangResManager.GetResourceValue("IMB_InputPasscode_Text");
                ProgramCaches _caches = ProgramCaches.CreateInstence();

                ConfirmViewModel confirmModel = new ConfirmViewModel(message, ButtonType.RetryCancel, false);
                ConfirmWindow confirmWindow = new ConfirmWindow();
                confirmWindow.DataContext = confirmModel;
                confirmWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The dialog is centred on the main window only when the cache holds one;
                // otherwise it has no owner.
                if (_caches.MainWindowVM != null && _caches.MainWindowVM.MainWindowInstence != null)
                    confirmWindow.Owner = _caches.MainWindowVM.MainWindowInstence;
                confirmWindow.ShowDialog();
                // Captured in the closure and safe to read after Invoke returns, because Invoke is
                // synchronous.
                result = confirmModel.ConfirmResult;
            });
            return result;
        }

        /// <summary>
        /// Dividing by 100.0 avoids integer division: 45 gives the label "45" and a width of 0.45 *
        /// 330 = 148.5.
        /// </summary>
        private void sourceDeviceBackupTool_ProgressValueEvent(int provalue)
        {
            if (ProgressValueEvent != null)
            {
                ProgressValueEvent(provalue);
            }

            value = provalue;
            this.BackupProgressVal = Math.Round((double)provalue, 1).ToString();
            this.ProgressRectWidth= Math.Round((provalue / 100.0), 2) * this.RectBarWidth;
        }

        private void sourceDeviceBackupTool_ProgressCompleteEvent()
        {
            // The device's backup folder is backUpPath joined with the device UUID.
            String bkupFullPath = Path.Combine(backUpPath, _iPhone.DeviceBaseInfo.DeviceUuid);
            // The Info.plist is written only when that folder exists; completion is raised either
            // way.
            if (Directory.Exists(bkupFullPath))
            {
                CreateInfoPlist createInfoPlistManager = new CreateInfoPlist(_iPhone, bkupFullPath);
                // The attached handler has an empty body, so its messages are dropped.
                createInfoPlistManager.ProgressMessageEvent += createInfoPlistManager_ProgressMessageEvent;

                createInfoPlistManager.CreateInfoPlistToBackUpFolder();
            }

            if (BackUpCompleteEvent != null)
            {
                BackUpCompleteEvent(true);
            }

            CleanBackUpEvent();

            LogMessager.WriteInfo("BackUp Completed!");
        }

        void createInfoPlistManager_ProgressMessageEvent(string messID, params object[] parms)
        {
            
        }

        /// <summary>
        /// parms[0] carries the error code as text, for example "-35" or the "-80" sent from
        /// BackUpDevice.
        /// </summary>
        private void sourceDeviceBackupTool_ProgressErrorEvent(string messID, params object[] parms)
        {
            //Clean events
            CleanBackUpEvent();

            // A null parms yields an empty code, which matches neither passcode case.
            string errcode = parms !=null? parms[0].ToString():"";
            // Codes -35 and -30 both prompt for the passcode; Retry starts a fresh backup thread
            // and returns without reporting.
            if (errcode == "-35")
            {
                if (OpenInputPasscode())
                {
                    BackUpDevice();
                    return;
                }
            }
            else if(errcode == "-30")
            {
                if (OpenInputPasscode())
                {
                    BackUpDevice();
                    return;
                }
            }
            // A cancelled passcode prompt falls through and is reported like any other error.
            {
                int errCode;
                try
                {
                    // Non-numeric text, including the empty code, makes Convert.ToInt32 throw; the
                    // catch then drops it and no error event reaches subscribers. "-80" is
                    // forwarded as -80 with messID "UnknowError".
                    errCode = Convert.ToInt32(errcode);
                    if (ProgressErrorMessageEvent != null)
                    {
                        ProgressErrorMessageEvent(errCode, messID);
                    }
                }
                catch (Exception) { } 
            }
        }

        /// <summary>
        /// Stops the DeviceBackUp run started in BackUpDevice, and sets the QuitFlag on
        /// backupService when one is set.
        /// </summary>
        public void CancelBackupCommandMethod()
        {
            LogMessager.WriteInfo("Cancel BackUp!");
            if (backupService != null)
            {
                backupService.QuitFlag = true;
            }
            if (deviceBackupTool != null)
            {
                deviceBackupTool.KilliMobieBackUp();
            }
        }

        /// <summary>
        /// Unsubscribes itself first so it runs once, then closes the window synchronously on the
        /// UI dispatcher.
        /// </summary>
        void backupService_StopBackUpEvent()
        {
            if (backupService != null)
            {
                backupService.StopBackUpEvent -= new MobileBackupService.StopBackUpHandler(backupService_StopBackUpEvent);

            }
            Application.Current.Dispatcher.Invoke(delegate
            {
                _backupWindow.Close();
            });
            
        }

    }
}
