/*
 * Wraps one Safari history record as a row for the detail list. IsCheck and FileSize read straight
 * from the wrapped HistoryDataModel, and IsCheck writes back to it, so ticking a row marks the
 * record itself. The owning view model copies in the other fields and assigns ClickCleanItemCheck.
 */
using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariHistoryDB;
using System.Windows.Input;

namespace PhoneCleanView.ViewModel.Control.Details.Internet
{
    /// <summary>
    /// Safari History detail model
    /// </summary>
    public class SafariHistoryDetailModel : ViewModelBase
    {
        #region variable

        private HistoryDataModel _historyData;

        #endregion


        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="historyData"></param>
        public SafariHistoryDetailModel(HistoryDataModel historyData)
        {
            _historyData = historyData;
        }


        private bool _isCheck;
        /// <summary>
        /// Whether check
        /// </summary>
        public bool IsCheck
        {
            // Reads the wrapped record, not _isCheck, which only keeps the last value written.
            get { return _historyData.IsChecked; }
            set
            {
                _isCheck = value;
                if (_historyData != null)
                {
                    // Because of the write-through, the record keeps the state even after this row
                    // is dropped, and a rebuilt row can read it back.
                    _historyData.IsChecked = _isCheck;
                }
                OnPropertyChanged("IsCheck");
            }
        }

        private int _keyID;
        /// <summary>
        /// key id
        /// </summary>
        public int KeyID
        {
            get
            {
                return _keyID;
            }
            set
            {
                // KeyID raises no change notification, so a later change does not refresh bound
                // views.
                _keyID = value;

            }
        }

        private string _visitURL = "";
        /// <summary>
        /// Access to the address
        /// </summary>
        public string VisitURL
        {
            get
            {
                return _visitURL;
            }
            set
            {
                _visitURL = value;
                OnPropertyChanged("VisitURL");
            }
        }

        private long _fileSize;
        /// <summary>
        /// The size of the file
        /// </summary>
        public long FileSize
        {
            get
            {
                // The size comes from the wrapped record; the setter stores into _fileSize, which
                // this getter never reads.
                return _historyData.FileSize;
            }
            set
            {
                _fileSize = value;
            }
        }

        private double _lastVisitedDate;
        /// <summary>
        /// The latest time of the visit
        /// </summary>
        public double LastVisitedDate
        {
            get
            {
                return _lastVisitedDate;
            }
            set
            {
                // Kept as the double taken from the record, with no conversion.
                _lastVisitedDate = value;
                OnPropertyChanged("LastVisitedDate");
            }
        }

        private string _title = "";
        /// <summary>
        /// webpage title
        /// </summary>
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

        private int _visitCount;
        /// <summary>
        /// Number of visits
        /// </summary>
        public int VisitCount
        {
            get
            {
                return _visitCount;
            }
            set
            {
                _visitCount = value;
                OnPropertyChanged("VisitCount");
            }
        }

        private ICommand _clickCleanItemCheck;
        /// <summary>
        /// The view model sets this to a command that updates the clean totals for this row.
        /// </summary>
        public ICommand ClickCleanItemCheck
        {
            get { return _clickCleanItemCheck; }
            set
            {
                _clickCleanItemCheck = value;
                OnPropertyChanged("ClickCleanItemCheck");
            }
        }
    }
}
