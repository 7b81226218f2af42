using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    /// <summary>
    /// A page of Safari cookies in the cookie list.
    /// </summary>
    public class SafariCookieData : ViewModelBase
    {
        /// <summary>
        /// A page row starts unchecked.
        /// </summary>
        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; OnPropertyChanged("IsChecked"); }
        }
        private string _pageName;
        public string PageName
        {
            get { return _pageName; }
            set { _pageName = value; OnPropertyChanged("PageName"); }
        }
        /// <summary>
        /// The count shown for the page; nothing here ties it to a list.
        /// </summary>
        private int _cookieCount;
        public int CookieCount
        {
            get { return _cookieCount; }
            set { _cookieCount = value; OnPropertyChanged("CookieCount"); }
        }
    }
}
