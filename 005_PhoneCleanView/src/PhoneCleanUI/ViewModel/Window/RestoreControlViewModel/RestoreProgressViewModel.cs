/*
 * Drives the restore progress screen for a connected device and hands control back to a
 * RestoreViewModel when the restore ends. The constructor sets the visuals from the device type
 * and builds a bar of 50 gray segments. StartRestoreDevice or OnceAgainRestoreDevice then calls
 * RestoreDispose, which checks the connection, creates a DeviceBackUp in restore mode, subscribes
 * its four events and calls PrepareBackUp. The event handlers run on the UI thread: progress turns
 * segments blue, while error and completion unsubscribe, log the outcome to the procedure ini
 * file, may restart the device and switch the parent view. The flags _isAppointResotre and
 * _isOnceAgainRestore select which branch each of these steps takes.
 */
using System;
using System.Linq;
using System.Windows;
using PhoneCleanUI.DataAccess;
using ToolsHelper;
using ToolsHelper.SysLog;
using PhoneCleanUI.Utilities;
using IPhoneConnector;
using ImobiePodLib;
using System.Collections.ObjectModel;
using PhoneCleanUI.DataAccess.BackUpRestore;
using PhoneCleanUI.View.Window;

namespace PhoneCleanUI.ViewModel.Window.RestoreControlViewModel
{
    public class RestoreProgressViewModel : ViewModelBase
    {
        /// <summary>
        /// Last message passed to SetGraveErrorMessage or MatchErrorCode; it is overwritten on each
        /// failure.
        /// </summary>
        string _errorMessage = "";
        string _errorMsgID = "";
        string _errorCode = "";
        string _tipsMessage = "";
        string _deviceUUID = "";
        string _animationImgPath = "";
        string _percentageVal = "0%";
        string _contextMessage = "";
        string _deviceImage = "";
        Visibility _pcImgVisible = Visibility.Collapsed;
        Visibility _deviceImgVisible = Visibility.Collapsed;
        /// <summary>
        /// Index of the next gray segment in ProgressVMList. It only moves forward and is reset to
        /// 0 by CreateProgress.
        /// </summary>
        int _progressNum = 0;

        ObservableCollection<ProgressTempViewModel> _progressVMList = new ObservableCollection<ProgressTempViewModel>();

        /// <summary>
        /// Restore pipeline for the current run. Each RestoreDispose call replaces it with a new
        /// instance and subscribes fresh handlers.
        /// </summary>
        DeviceBackUp _db = null;
        IPod _ipod = null;
        IPhone _iphone = null;
        RestoreViewModel _restorevm = null;

        /// <summary>
        /// When true, RestoreDispose and IsCheckEncryption pass _restorevm.RestorePath to the
        /// backup classes, the PC and device images are shown, and the device is not restarted
        /// after an error or on completion.
        /// </summary>
        bool _isAppointResotre = false;
        /// <summary>
        /// Set only by OnceAgainRestoreDevice. While true, progress values are ignored and
        /// completion calls ResetRegisterDeviceConnectionEvent instead of RestoreWaitConnection.
        /// </summary>
        bool _isOnceAgainRestore = false;

        bool _isEmergeError;

        /// <summary>
        /// Indicates whether an error is occurring
        /// </summary>
        public bool IsEmergeError
        {
            // This setter and those of ErrorMsgID, ErrorCode and DeviceUUID raise no
            // PropertyChanged, so bindings read them only when they next query the property.
            get { return _isEmergeError; }
            set { _isEmergeError = value; }
        }
        /// <summary>
        /// Error message
        /// </summary>
        public string ErrorMsgID
        {
            get { return _errorMsgID; }
            set { _errorMsgID = value; }
        }
        /// <summary>
        /// Error code
        /// </summary>
        public string ErrorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
        /// <summary>
        /// Prompt message
        /// </summary>
        public string TipsMessage
        {
            get { return _tipsMessage; }
            set
            {
                _tipsMessage = value;
                OnPropertyChanged("TipsMessage");
            }
        }
        /// <summary>
        /// Device UUID
        /// </summary>
        public string DeviceUUID
        {
            get { return _deviceUUID; }
            set { _deviceUUID = value; }
        }
        /// <summary>
        /// Animation image path
        /// </summary>
        public string AnimationImgPath
        {
            get { return _animationImgPath; }
            set
            {
                _animationImgPath = value;
                OnPropertyChanged("AnimationImgPath");
            }
        }
        /// <summary>
        /// Percentage value
        /// </summary>
        public string PercentageVal
        {
            get { return _percentageVal; }
            set
            {
                _percentageVal = value;
                OnPropertyChanged("PercentageVal");
            }
        }

        double _progressVal = 0;
        public double ProgressVal
        {
            get { return _progressVal; }
            set
            {
                _progressVal = value;
                OnPropertyChanged("ProgressVal");
            }
        }
        /// <summary>
        /// Content message
        /// </summary>
        public string ContextMessage
        {
            get { return _contextMessage; }
            set
            {
                _contextMessage = value;
                OnPropertyChanged("ContextMessage");
            }
        }
        /// <summary>
        /// Device display image
        /// </summary>
        public string DeviceImage
        {
            get { return _deviceImage; }
            set
            {
                _deviceImage = value;
                OnPropertyChanged("DeviceImage");
            }
        }
        /// <summary>
        /// Whether the PC image is visible
        /// </summary>
        public Visibility PcImgVisible
        {
            get { return _pcImgVisible; }
            set
            {
                _pcImgVisible = value;
                OnPropertyChanged("PcImgVisible");
            }
        }
        /// <summary>
        /// Whether the device image is visible
        /// </summary>
        public Visibility DeviceImgVisible
        {
            get { return _deviceImgVisible; }
            set
            {
                _deviceImgVisible = value;
                OnPropertyChanged("DeviceImgVisible");
            }
        }

        /// <summary>
        /// The progress segments
        /// </summary>
        public ObservableCollection<ProgressTempViewModel> ProgressVMList
        {
            get { return _progressVMList; }
            set
            {
                _progressVMList = value;
                OnPropertyChanged("ProgressVMList");
            }
        }

        /// <summary>
        /// Build progress view model
        /// </summary>
        /// <param name="ipod">Ipod feed object</param>
        /// <param name="restorevm">Recovery binding model</param>
        /// <param name="IsAppointResotre">Whether to specify the restore</param>
        public RestoreProgressViewModel(IPod ipod, RestoreViewModel restorevm, bool IsAppointResotre)
        {
            // A new instance always starts as a first attempt with no error recorded.
            _isOnceAgainRestore = false;
            _ipod = ipod;
            _restorevm = restorevm;
            _isAppointResotre = IsAppointResotre;

            IsEmergeError = false;
            ErrorCode = "";
            ErrorMsgID = "";

            // With a null ipod, DeviceUUID stays empty, _iphone stays null and both images stay
            // collapsed, but the progress segments are still built.
            if (_ipod != null)
            {
                // DeviceUUID is read only here; ResetiPodObject does not refresh it, so later
                // restores keep this serial number.
                DeviceUUID = ipod.DeviceInfo.SerialNumberForHashing;
                _iphone = _ipod.FileSystem.GetProvider() as IPhone;

                // An appointed restore shows the PC-to-device backup animation. Otherwise the
                // device-family clean animation is used and both images stay hidden.
                if (_isAppointResotre)
                {
                    //Set the view element shows
                    DeviceImgVisible = Visibility.Visible;
                    PcImgVisible = Visibility.Visible;
                    TipsMessage = LanguageResManager.GetResourceValue("text_id_88_1");
                    ContextMessage = LanguageResManager.GetResourceValue("text_id_93_1");
                    AnimationImgPath = "/Resources/Image/BackUpImage/backup.gif";
                    this.SetDeviceShowImage();
                }
                else
                {
                    //Set the view elements hide
                    DeviceImgVisible = Visibility.Collapsed;
                    PcImgVisible = Visibility.Collapsed;
                    TipsMessage = LanguageResManager.GetResourceValue("text_id_88");
                    ContextMessage = LanguageResManager.GetResourceValue("text_id_93");
                    this.CreateAnimationImage();
                }
            }    
            this.CreateProgress();
        }

        /// <summary>
        /// Set the device display graphics
        /// </summary>
        private void SetDeviceShowImage()
        {
            // Contains is case-sensitive and "iPad" is tested first. A ProType such as "iPhone 6"
            // gives the iPhone image, any other non-empty text gives the iPod image, and an empty
            // or null type falls back to the iPhone image.
            string PType = _ipod.DeviceInfo.ProType;
            if (!string.IsNullOrEmpty(PType))
            {
                if (PType.Contains("iPad"))
                {
                    DeviceImage = "/Resources/Image/BackUpImage/backup_ipad.png";
                    return;
                }
                else if (PType.Contains("iPhone"))
                {
                    DeviceImage = "/Resources/Image/BackUpImage/backup_iphone.png";
                    return;
                }
                else
                {
                    DeviceImage = "/Resources/Image/BackUpImage/backup_ipod.png";
                    return;
                }
            }
            else
            {
                DeviceImage = "/Resources/Image/BackUpImage/backup_iphone.png";
            }
        }

        /// <summary>
        /// Create animation graphics
        /// </summary>
        private void CreateAnimationImage()
        {
            // Matching uses the enum member's name, so a family named like "iPhone4" picks the
            // iPhone animation; any name without "iPad" or "iPhone" gets the iPod animation.
            IPodFamily dpf = _ipod.DeviceInfo.Family;
            if (dpf.ToString().Contains("iPad"))
            {
                AnimationImgPath = "/Resources/Image/RestoreImage/clean_ipad.gif";
                return;
            }
            else if (dpf.ToString().Contains("iPhone"))
            {
                AnimationImgPath = "/Resources/Image/RestoreImage/clean_iphone.gif";
                return;
            }
            else
            {
                AnimationImgPath = "/Resources/Image/RestoreImage/clean_ipod.gif";
                return;
            }
        }

        /// <summary>
        /// Reset the ipod object
        /// </summary>
        public void ResetiPodObject(IPod ipod)
        {
            // Only the device objects are swapped. Visuals, DeviceUUID and progress state are left
            // as they are.
            _ipod = ipod;
            _iphone = _ipod.FileSystem.GetProvider() as IPhone;
        }
        /// <summary>
        /// Start restoring the device
        /// </summary>
        public void StartRestoreDevice()
        {
            // Clearing the flag lets progress values update the bar and makes completion return to
            // the wait-connection view.
            _isOnceAgainRestore = false;
            this.RestoreDispose();
        }
        /// <summary>
        /// To restart recovery device
        /// </summary>
        public void OnceAgainRestoreDevice()
        {
            // The parent view switches to waiting for connection before the new run starts, and
            // the error flag is cleared for it.
            _restorevm.CurrShowView = CurrShowView.WaitConnection;
            IsEmergeError = false;
            _isOnceAgainRestore = true;
            this.RestoreDispose();
        }

        /// <summary>
        /// Restore processing
        /// </summary>
        private void RestoreDispose()
        {
            // restorePath stays empty if there is no parent view model, even for an appointed
            // restore.
            string restorePath = "";
            if (_isAppointResotre)
            {
                if (_restorevm != null)
                {
                    restorePath = _restorevm.RestorePath;
                }
                new BREncryption(_ipod, DeviceUUID, _isAppointResotre, restorePath);
            }
            else
            {
                new BREncryption(_ipod, DeviceUUID);
            }

            try
            {
                LogMessager.WriteInfo("Verify Device Connection");
                //recheck the Device Connect
                bool deviceCheckFlag = ToolsHelpeView.AgainCheckDeviceConnection(_ipod);
                LogMessager.WriteInfo("Progress Verify Result:" + deviceCheckFlag);
                if (deviceCheckFlag)
                {
                    // _iphone is null when the constructor received no ipod or the provider was
                    // not an IPhone, so it is looked up again here.
                    if (_iphone == null)
                    {
                        _iphone = _ipod.FileSystem.GetProvider() as IPhone;
                    }

                    if (_isAppointResotre)
                    {
                        _db = new DeviceBackUp(DeviceUUID, PipeType.Restore, _isAppointResotre, restorePath);
                    }
                    else
                    {
                        _db = new DeviceBackUp(DeviceUUID, PipeType.Restore);
                    }
                    // The handlers are attached before PrepareBackUp so that any event it raises
                    // reaches them. They detach themselves on error or completion.
                    _db.ProgressMessageEvent += new DeviceBackUp.ProgressMessageHandler(db_ProgressMessageEvent);
                    _db.ProgressValueEvent += new DeviceBackUp.ProgressValueHandler(db_ProgressValueEvent);
                    _db.ProgressErrorEvent += new DeviceBackUp.ProgressErrorHandler(db_ProgressErrorEvent);
                    _db.ProgressCompleteEvent += new DeviceBackUp.ProgressCompleteHandler(db_ProgressCompleteEvent);
                    try
                    {
                        _db.PrepareBackUp();
                        LogMessager.WriteInfo("Execute PrepareBackUp Method()");
                    }
                    catch (Exception backEx)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", backEx.StackTrace, backEx.Message), LogMessager.LogMessageType.Error);
                        _errorMessage = backEx.Message;
                        SetGraveErrorMessage(_errorMessage);
                    }
                }
                else
                {
                    _errorMessage = LanguageResManager.GetResourceValue("error_text_4");
                    SetGraveErrorMessage(_errorMessage);
                }
            }
            catch (System.Exception e)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
                _errorMessage = e.Message;
                SetGraveErrorMessage(_errorMessage);
            }
        }

        /// <summary>
        /// Checks whether the backup to restore is encrypted
        /// </summary>        
        public bool IsCheckEncryption()
        {
            string restorePath = "";
            BREncryption brEncryption = null;
            // Uses the same BREncryption overload choice as RestoreDispose, so both see the same
            // backup location.
            if (_isAppointResotre)
            {
                if (_restorevm != null)
                {
                    restorePath = _restorevm.RestorePath;
                }
                brEncryption = new BREncryption(_ipod, DeviceUUID, _isAppointResotre, restorePath);
            }
            else
            {
                brEncryption = new BREncryption(_ipod, DeviceUUID);
            }

            bool isHit = false;
            try
            {
                isHit = brEncryption.CheckDeviceRestore();
            }
            catch (Exception ex)
            {
                // An exception counts the same as a positive check, so the method returns true
                // whenever CheckDeviceRestore cannot complete.
                isHit = true;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return isHit;
        }

        //The progress of progress bar
        void db_ProgressValueEvent(int progressval)
        {
            // On a repeated restore the whole update is skipped, so the bar and percentage keep
            // their last values.
            if (!_isOnceAgainRestore)
            {
                // Dispatcher.Invoke blocks the reporting thread until the UI thread has applied
                // the update.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    PercentageVal = progressval + "%";//Current progress percentage

                    //The current progress of the progress bar value
                    double _currProgressVal = progressval;
                    // Each of the 50 segments created in CreateProgress stands for 2 percent. Segments
                    // are filled until their count matches the reported value. _progressNum is the
                    // index of the next gray segment.
                    while (_progressNum < ProgressVMList.Count && _progressNum < (int)(_currProgressVal / 2))
                    {
                        // Example: a report of 37 gives (int)(37 / 2) = 18, so segments 0 to 17
                        // turn blue. A later report of 36 changes nothing, and 100 gives 50, which
                        // the Count check caps at the last segment.
                        ProgressVMList[_progressNum].ProgressImage = "/Resources/Image/BackUpImage/bule.png";
                        _progressNum++;
                    }
                    ProgressVal = _currProgressVal;
                }));
            }
        }

        /// <summary>
        /// Recovery progress message processing
        /// </summary>
        void db_ProgressMessageEvent(string messID, params object[] parms)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // The message is processed only when format arguments are supplied; a bare message
                // ID is ignored.
                if (parms != null && parms.Length > 0)
                {
                    string.Format(messID, parms);
                }
            }));
        }

        /// <summary>
        /// Restore progress errors
        /// </summary>
        void db_ProgressErrorEvent(string messID, params object[] parms)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (_db != null)
                {
                    // Removing a newly built delegate works because delegate equality compares
                    // target and method. Detaching first means no later event from this _db
                    // reaches the view model.
                    _db.ProgressMessageEvent -= new DeviceBackUp.ProgressMessageHandler(db_ProgressMessageEvent);
                    _db.ProgressCompleteEvent -= new DeviceBackUp.ProgressCompleteHandler(db_ProgressCompleteEvent);
                    _db.ProgressValueEvent -= new DeviceBackUp.ProgressValueHandler(db_ProgressValueEvent);
                    _db.ProgressErrorEvent -= new DeviceBackUp.ProgressErrorHandler(db_ProgressErrorEvent);
                }
                //record the Error Message
                IsEmergeError = true;
                ErrorMsgID = messID;
                //match the error code
                if (parms != null && parms.Length > 0 && parms.First() != null)
                {
                    ErrorCode = parms.First().ToString();
                }
                else
                {
                    ErrorCode = "";
                }
                int errCode = 0;
                // The device is restarted by default. An empty code never reaches the -35 check,
                // so it also takes the restart path.
                bool isRestart = true;
                LogMessager.WriteInfo("Progress Error Code:" + ErrorCode);
                if (!string.IsNullOrEmpty(ErrorCode))
                {
                    // Only a non-empty code is written to the procedure ini file under
                    // "ErrorCode".
                    string iniFilePath = RestoreTools.GetProcedureIniPath(_ipod);
                    RestoreTools.RecordRunningResult(iniFilePath, "ErrorCode", ErrorCode);
                    try
                    {
                        // Text that does not parse as an integer becomes 0, which is not -35, so
                        // the device is restarted.
                        errCode = Convert.ToInt32(ErrorCode);
                    }
                    catch (Exception)
                    {
                        errCode = 0;
                    }
                    if (errCode == -35)//Error -35 is handled without restarting the device
                    {
                        isRestart = false;
                    }
                    else
                    {
                        isRestart = true;
                    }
                }
                if (isRestart)//Restart Normal
                {
                    RestartDeviceOrDataInfo();
                }
                else
                {
                    // From this handler only -35 reaches MatchErrorCode; every other code restarts
                    // the device and returns to the wait-connection view.
                    MatchErrorCode(errCode, messID);
                }
            }));
        }
        /// <summary>
        /// Restart the device or process data
        /// </summary>
        public void RestartDeviceOrDataInfo()
        {
            // Only a non-appointed restore restarts the device. An appointed restore goes straight
            // to the wait-connection view.
            if (!_isAppointResotre)
            {
                if (_iphone.InitRestartDeviceSpringBoard(true))//active device connection
                {
                    _iphone.RestartUserDevice(true);//Restart
                    _iphone.CloseRestartDeviceconnect();//Close device,Otherwise,the device may crash.
                }
            }
            // Without a parent view model the device may still restart, but no view change
            // follows.
            if (_restorevm != null)
            {
                LogMessager.WriteInfo("Switch View To WaitConnection");
                _restorevm.RestoreWaitConnection();
            }
        }

        /// <summary>
        /// Restore completed
        /// </summary>
        void db_ProgressCompleteEvent()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (_db != null)//Cancellation event
                {
                    _db.ProgressMessageEvent -= new DeviceBackUp.ProgressMessageHandler(db_ProgressMessageEvent);
                    _db.ProgressCompleteEvent -= new DeviceBackUp.ProgressCompleteHandler(db_ProgressCompleteEvent);
                    _db.ProgressValueEvent -= new DeviceBackUp.ProgressValueHandler(db_ProgressValueEvent);
                    _db.ProgressErrorEvent -= new DeviceBackUp.ProgressErrorHandler(db_ProgressErrorEvent);
                }

                LogMessager.WriteInfo("----Restart Device----");
                if (_restorevm != null)
                {
                    // Success is recorded in the procedure ini file as ExecuteResult=True before
                    // the device is restarted.
                    string iniFilePath = RestoreTools.GetProcedureIniPath(_ipod);
                    RestoreTools.RecordRunningResult(iniFilePath, "ExecuteResult", "True");
                    if (!_isAppointResotre)
                    {
                        if (_iphone.InitRestartDeviceSpringBoard(true))//active device connection
                        {
                            _iphone.RestartUserDevice(true);//Restart
                            _iphone.CloseRestartDeviceconnect();//Close device,Otherwise,the device may crash.
                        }
                    }
                    LogMessager.WriteInfo("----Restart Device End----");
                    // A repeated restore re-registers the device connection events instead of
                    // showing the wait-connection view.
                    if (_isOnceAgainRestore)
                    {
                        _restorevm.ResetRegisterDeviceConnectionEvent();
                    }
                    else
                    {
                        _restorevm.RestoreWaitConnection();
                    }
                }
                else
                {
                    // A missing parent view model leaves this path with only the log line, as
                    // SetGraveErrorMessage also needs _restorevm.
                    LogMessager.WriteInfo("Operate Object Is Null. ProgressCompleteEvent Exception.");
                    SetGraveErrorMessage(null);
                }
            }));
        }

        /// <summary>
        /// Error code
        /// </summary>
        public void MatchErrorCode(int errorCode, string Message)
        {
            _errorMessage = Message;
            // -37 shows the Find My Device error, -10 and -21 close the window as BreakOff and
            // Stop, and -35 is passed to the parent as a special error.
            if (errorCode == -37)//Find my device is enabled
            {
                SetErrorMessage(_errorMessage, ErrorType.FindMyDevice);
            }
            else if (errorCode == -10)//cancel
            {
                CloseRestoreWindow(RestoreResultType.BreakOff);
            }
            else if (errorCode == -21)//stop
            {
                CloseRestoreWindow(RestoreResultType.Stop);
            }
            else if (errorCode == -35)
            {
                if (_restorevm != null)
                {
                    _restorevm.SetSpecialErrorMessage(false, _isOnceAgainRestore);
                }
            }
            else
            {
                // For an unrecognized code the grave error shows the numeric code text instead of
                // the original message.
                _errorMessage = errorCode.ToString();
                SetGraveErrorMessage(_errorMessage);
            }
        }

        /// <summary>
        /// Close the recovery window
        /// </summary>
        private void CloseRestoreWindow(RestoreResultType restoreResult)
        {
            // Invoke runs the delegate directly when already on the UI thread, so calls from the
            // error handler close the window synchronously.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (_restorevm != null)
                {
                    RestoreWindow window = _restorevm.RestoreWindowObj;
                    if (window != null)
                    {
                        // RestoreResult and IsMustClose are set before Close so they are already
                        // in place when the window closes.
                        window.RestoreResult = restoreResult;
                        window.IsMustClose = true;
                        window.Close();
                    }
                }
            }));
        }

        /// <summary>
        /// Cancel the restore
        /// </summary>
        public void StopBackUpMethod()
        {
            // Has no effect when no IPhone provider was obtained.
            if (_iphone != null)
            {
                _iphone.StopBackUp();
            }
        }

        /// <summary>
        /// After the restore is completed, the error message is displayed
        /// </summary>
        private void SetErrorMessage(string message, ErrorType errorType)
        {
            if (_restorevm != null)
            {
                // ErrorTips is assigned before RestoreError so the error view has the message when
                // it is raised.
                _restorevm.ErrorTips = message;
                _restorevm.RestoreError(errorType);
            }
        }

        /// <summary>
        /// The serious error message is displayed after the recovery is completed
        /// </summary>
        private void SetGraveErrorMessage(string message)
        {
            if (_restorevm != null)
            {
                // The message may be null, as on the completion path; the parent decides how to
                // display it.
                _restorevm.RestoreGraveError(message);
            }
        }

        /// <summary>
        /// create progress
        /// </summary>
        private void CreateProgress()
        {
            _progressNum = 0;
            // 50 segments match the divisor of 2 in db_ProgressValueEvent, so 100 percent fills
            // exactly the last segment. Keys run from 0 to 49 and every segment starts gray.
            for (int i = 0; i < 50; i++)
            {
                ProgressTempViewModel temp = new ProgressTempViewModel();
                temp.Key = i;
                temp.ProgressImage = "/Resources/Image/BackUpImage/gray.png";
                ProgressVMList.Add(temp);
            }
        }
    }
}
