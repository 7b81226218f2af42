/*
 * Wraps one cookie record from the scan data as a row for the detail list. IsCheck reads and
 * writes straight through to the wrapped CookieContentModel, so ticking a row also marks the
 * cookie record itself. The owning view model copies in the name, size and dates, and it assigns
 * the row's ClickCleanItemCheck command.
 */
using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCookieDB;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PhoneCleanView.ViewModel.Control.Details.Internet
{
    /// <summary>
    /// Safari Cookie detail model
    /// </summary>
    public class SafariCookieDetailModel : ViewModelBase
    {
        #region variable

        private CookieContentModel _cookieContent;

        #endregion


        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="cookieContent"></param>
        public SafariCookieDetailModel(CookieContentModel cookieContent)
        {
            _cookieContent = cookieContent;
        }
        
        private bool _isCheck;
        /// <summary>
        /// Whether check
        /// </summary>
        public bool IsCheck
        {
            // The getter reads the wrapped model rather than _isCheck, so a change made directly
            // on CookieContent shows up here; _isCheck only holds the last value written.
            get { return CookieContent.IsChecked; }
            set
            {
                _isCheck = value;
                if (CookieContent != null)
                {
                    // Writing through keeps the cookie record in step with the row, and the view
                    // model reads that record state back when it builds rows later.
                    CookieContent.IsChecked = _isCheck;
                }
                OnPropertyChanged("IsCheck");
            }
        }

        public CookieContentModel CookieContent
        {
            get { return _cookieContent; }
            // Replacing the wrapped model raises no change notification, so bound IsCheck values
            // are not refreshed by it.
            set { _cookieContent = value; }
        }

        private long _cookieSize;
        /// <summary>
        /// Cookie size
        /// </summary>
        public long CookieSize
        {
            get
            {
                return _cookieSize;
            }
            set
            {
                // The view models store -1 here for a cookie whose source size is 0.
                _cookieSize = value;
                OnPropertyChanged("CookieSize");
            }
        }

        private string _cookieName = "";
        /// <summary>
        /// The name of the cookie
        /// </summary>
        public string CookieName
        {
            get
            {
                return _cookieName;
            }
            set
            {
                _cookieName = value;
                OnPropertyChanged("CookieName");
            }
        }

        private long _createDate;
        /// <summary>
        /// create date
        /// </summary>
        public long CreateDate
        {
            get
            {
                return _createDate;
            }
            set
            {
                // CreateDate and ExpirationDate hold the whole-number part of a double decoded
                // from the cookie's raw bytes, and neither raises a change notification.
                _createDate = value;
            }
        }


        private long _expirationDate;
        /// <summary>
        /// expiration date
        /// </summary>
        public long ExpirationDate
        {
            get { return _expirationDate; }
            set { _expirationDate = value; }
        }



        private ICommand _clickCleanItemCheck;
        public ICommand ClickCleanItemCheck
        {
            get { return _clickCleanItemCheck; }
            set
            {
                // The view model sets this to a command bound to this row that updates the clean
                // totals and the parent check state.
                _clickCleanItemCheck = value;
                OnPropertyChanged("ClickCleanItemCheck");
            }
        }
    }
}
