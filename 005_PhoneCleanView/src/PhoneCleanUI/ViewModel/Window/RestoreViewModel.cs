using System.Windows.Input;
using ImobiePodLib;
using PhoneCleanUI.Command;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View.Window;
using PhoneCleanUI.ViewModel.Window.RestoreControlViewModel;

namespace PhoneCleanUI.ViewModel.Window
{
    /// <summary>
    /// The restore window's steps: the note before restoring, the progress, the wait for the device
    /// to come back after its restart, an error, and the result.
    /// </summary>
    public class RestoreViewModel : ViewModelBase
    {
        private readonly IPod _ipod;
        private RestoreProgressViewModel _progressVM;
        private MainWindowViewModel _mainWindowVM;

        public RestoreViewModel(IPod ipod)
        {
            this._ipod = ipod;
            // Restore moves to the progress step. Cancel closes the window with Stop as its
            // result.
            RestoreCommand = new RelayCommand(param => StartRestore());
            CancelCommand = new RelayCommand(param => CloseWindow(RestoreResultType.Stop));
        }

        public RestoreWindow RestoreWindowObj { get; set; }
        public long CleanSize { get; set; }
        public int CleanCount { get; set; }
        public bool IsAfterRestore { get; set; }
        public bool IsContinue { get; set; }
        public bool IsAppointRestore { get; set; }
        public string RestorePath { get; set; }
        public ICommand RestoreCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        private string _errorTips = "";
        public string ErrorTips
        {
            get { return _errorTips; }
            set { _errorTips = value; OnPropertyChanged("ErrorTips"); }
        }

        private CurrShowView _currShowView = CurrShowView.RestoreMain;
        public CurrShowView CurrShowView
        {
            get { return _currShowView; }
            set { _currShowView = value; OnPropertyChanged("CurrShowView"); }
        }

        /// <summary>
        /// The view model of the step shown (null on the first step).
        /// </summary>
        private object _viewContent;
        public object ViewContent
        {
            get { return _viewContent; }
            set { _viewContent = value; OnPropertyChanged("ViewContent"); }
        }

        public void RestoreMain()
        {
            // Clearing the content goes back to the first step, which has no view model.
            ViewContent = null;
            CurrShowView = CurrShowView.RestoreMain;
        }

        private void StartRestore()
        {
            // A new progress view model is made on every start. IsAppointRestore is read at this
            // moment, so set it before the command runs.
            _progressVM = new RestoreProgressViewModel(_ipod, this, IsAppointRestore);
            ViewContent = _progressVM;
            CurrShowView = CurrShowView.RestoreProgress;
            // Content and step are set first, so the progress page is bound before the restore
            // begins reporting.
            _progressVM.StartRestoreDevice();
        }

        public void RestoreWaitConnection()
        {
            CurrShowView = CurrShowView.WaitConnection;
        }

        /// <summary>
        /// Waits for the device to connect again after its restart, then goes on with the restore.
        /// </summary>
        public void ResetRegisterDeviceConnectionEvent()
        {
            _mainWindowVM = WindowObjectManage.CreateInstence().MainViewModelObject;
            if (_mainWindowVM != null)
            {
                // Each call adds one more handler. The handler removes itself on the first notice,
                // so each registration resumes the restore only once.
                _mainWindowVM.NoticeLoseWindowConnEvent += MainWindowVM_NoticeLoseWindowConnEvent;
            }
        }

        private void MainWindowVM_NoticeLoseWindowConnEvent(IPod ipod)
        {
            // Unhooking first keeps a later notice from restarting the device steps again.
            _mainWindowVM.NoticeLoseWindowConnEvent -= MainWindowVM_NoticeLoseWindowConnEvent;
            // If no restore was started, the newly connected device is ignored.
            if (_progressVM != null)
            {
                CurrShowView = CurrShowView.RestoreProgress;
                // The reconnected device comes as a new IPod object, and the restore goes on with
                // it.
                _progressVM.ResetiPodObject(ipod);
                _progressVM.RestartDeviceOrDataInfo();
            }
        }

        public void RestoreError(ErrorType errorType)
        {
            ViewContent = new ErrorViewModel(this, errorType);
            CurrShowView = CurrShowView.RestoreError;
        }

        public void RestoreGraveError(string message)
        {
            GraveErrorViewModel graveVM = new GraveErrorViewModel();
            graveVM.SetIPodObject();
            graveVM.SetErrorToView(message);
            ViewContent = graveVM;
            CurrShowView = CurrShowView.RestoreError;
        }

        public void SetSpecialErrorMessage(bool isRestore, bool isOnceAgain)
        {
            ViewContent = new SpecialErrorViewModel(this, isRestore, isOnceAgain, false);
            CurrShowView = CurrShowView.RestoreError;
        }

        private void CloseWindow(RestoreResultType result)
        {
            // With no window set, closing does nothing and no result is recorded.
            if (RestoreWindowObj != null)
            {
                RestoreWindowObj.RestoreResult = result;
                // The result and the must-close flag are set before Close, so the window sees them
                // while it closes.
                RestoreWindowObj.IsMustClose = true;
                RestoreWindowObj.Close();
            }
        }
    }
}
