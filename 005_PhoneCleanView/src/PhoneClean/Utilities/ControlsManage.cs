/*
 * Holds one lazily created, shared ControlsManage object carrying a single view-model reference,
 * and declares enums for iTunes download need, dialog buttons, scan progress and update results.
 * getInstance builds the object on its first call and then returns that same object; the
 * constructor stays public, so other instances can still be created beside it.
 */
namespace PhoneClean.Utilities
{
    public class ControlsManage
    {
        private static ControlsManage _instence;
        private PhoneClean.ViewModel.ViewModelBase _mainViewBase;


        public ControlsManage()
        {
        }

        /// <summary>
        /// Returns the shared instance, creating it only when the static field is still null; it
        /// takes no lock around that check.
        /// </summary>
        public static ControlsManage getInstance()
        {
            if (_instence == null)
            {
                _instence = new ControlsManage();
                return _instence;
            }
            return _instence;
        }

        /// <summary>
        /// Plain stored reference with no change notification, so readers see only whatever was
        /// last assigned.
        /// </summary>
        public PhoneClean.ViewModel.ViewModelBase MainViewBase
        {
            get { return _mainViewBase; }
            set { _mainViewBase = value; }
        }

    }

    #region Main-Status
    
    public enum DowniTunesType
    {
        NeedUpdate,
        NoInstall,
        Phishing
    }
    
    #endregion

    #region ProgressViewModel.Dialogs

    public enum DialogButton
    {
        OK,
        OKCancel,
    }

    /// <summary>
    /// Cancel, NotScan and Complete describe the scan as a whole, while the three Scan_ values name
    /// which phase is running.
    /// </summary>
    public enum ScanStatus
    {
        Cancel,
        NotScan,
        Complete,
        Scan_AppToMedia,
        Scan_Media,  // for "Media" , "Contact"
        Scan_App,    // for "App"
    }

    public enum UpdateStatueEnum
    {
        Success,                    //成功
        Failed,                     //失败
        NoNetwork,                  //无连网
        ServerRespondError,         //服务器回应错误
        NetworkNotAllowAccess,      //网络不允许访问
    }

    #endregion

}
