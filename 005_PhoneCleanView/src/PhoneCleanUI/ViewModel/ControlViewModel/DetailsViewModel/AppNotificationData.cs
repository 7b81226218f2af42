using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    /// <summary>
    /// The stored notifications of one app in the notification list.
    /// </summary>
    public class AppNotificationData : ViewModelBase
    {
        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; OnPropertyChanged("IsChecked"); }
        }
        private bool _isExpand;
        public bool IsExpand
        {
            get { return _isExpand; }
            set { _isExpand = value; OnPropertyChanged("IsExpand"); }
        }
        /// <summary>
        /// Collapsed, not expanded and the Up style start in step.
        /// NotificationViewModel.ControlChildListViewShow changes all three together.
        /// </summary>
        private string _btnStyleName = "DetailUpBtnStyle";
        public string BtnStyleName
        {
            get { return _btnStyleName; }
            set { _btnStyleName = value; OnPropertyChanged("BtnStyleName"); }
        }
        private Visibility _messageVisible = Visibility.Collapsed;
        public Visibility MessageVisible
        {
            get { return _messageVisible; }
            set { _messageVisible = value; OnPropertyChanged("MessageVisible"); }
        }
        private string _appTitle;
        public string AppTitle
        {
            get { return _appTitle; }
            set { _appTitle = value; OnPropertyChanged("AppTitle"); }
        }
        /// <summary>
        /// The count shown for the app; nothing here ties it to a list.
        /// </summary>
        private int _pushMsgCount;
        public int PushMsgCount
        {
            get { return _pushMsgCount; }
            set { _pushMsgCount = value; OnPropertyChanged("PushMsgCount"); }
        }
    }
}
