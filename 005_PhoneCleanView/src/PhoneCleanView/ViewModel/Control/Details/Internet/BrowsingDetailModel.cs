/*
 * Wraps one browsing-history page entry list as a bindable row: IsCheck and FileSize are read from
 * the wrapped PageEntries object, while Title and ForwardURL are kept in the row and raise change
 * notifications. Setting IsCheck writes through to PageEntries when one is attached, and reading
 * IsCheck or FileSize needs PageEntries to be set.
 */
using System.Windows.Input;

namespace PhoneCleanView.ViewModel.Control.Details.Internet
{
    public class BrowsingDetailModel : ViewModelBase
    {
        private bool? _isCheck = false;
        private PhoneCleanView.DataAccess.DeepClean.InternetClean.BrowsingHistoryDB.PageEntriesList _pageEntries = null;

        private string _title = "";
        private long _fileSize = 0;
        private string _forwardURL = "";

        public PhoneCleanView.DataAccess.DeepClean.InternetClean.BrowsingHistoryDB.PageEntriesList PageEntries
        {
            get { return _pageEntries; }
            set { _pageEntries = value; }
        }
        /// <summary>
        /// The getter reports the entries' own IsChecked, not the local copy, so a change made on
        /// PageEntries elsewhere shows on the next read. The setter keeps the local copy, copies it
        /// to PageEntries when present and raises IsCheck.
        /// </summary>
        public bool? IsCheck
        {
            get
            {
                return _pageEntries.IsChecked;
            }
            set
            {
                _isCheck = value;
                if (PageEntries != null)
                {
                    _pageEntries.IsChecked = _isCheck;
                }
                OnPropertyChanged("IsCheck");
            }
        }
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }
        /// <summary>
        /// Reports EntriesSize from PageEntries; setting FileSize raises no change notification.
        /// </summary>
        public long FileSize
        {
            get
            {
                return _pageEntries.EntriesSize;
            }
            set
            {
                _fileSize = value;
            }

        }
        public string ForwardURL
        {
            get
            {
                return _forwardURL;
            }
            set
            {
                _forwardURL = value;
                OnPropertyChanged("ForwardURL");
            }
        }

        private ICommand _clickCleanItemCheck;
        public ICommand ClickCleanItemCheck
        {
            get
            {
                return _clickCleanItemCheck;
            }
            set
            {
                _clickCleanItemCheck = value;
                OnPropertyChanged("ClickCleanItemCheck");
            }
        }
    }
}
