/*
 * Wraps one CallHistoryModel record for a details list and exposes bindable properties that raise
 * change notification through ViewModelBase's OnPropertyChanged, so bound views refresh when a
 * value is assigned. The check state lives on the wrapped record itself. The icon, size, address,
 * date, duration, deleted flag and type text are held locally and must be assigned by the code
 * that builds this object. The click command is also supplied from outside.
 */
using System.Windows.Media.Imaging;

using System.Windows;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.CallHistoryDB;

namespace PhoneCleanView.ViewModel.Control.Details
{
    using global::System.Windows.Input;
    public class CallHistoryDetailModel : ViewModelBase
    {
        private CallHistoryModel _callHistoryItem;
        private bool? _isCheck = false; //是否选中，默认不选中
        private bool _isPaging;
        private string _address = "";
        private BitmapSource _typeIcon;
        private long _callSize;
        private double _callDate;
        private double _duration;
        private bool _isDeletedData;
        private string _callingType = "";
        private ICommand _clickCleanItemCheck;

        /// <summary>
        /// Only the record reference is stored here; every other display property keeps its field
        /// default until it is assigned.
        /// </summary>
        public CallHistoryDetailModel(CallHistoryModel callHistoryItem)
        {
            _callHistoryItem = callHistoryItem;
        }

        public bool? IsCheck
        {
            // Reads straight from the wrapped record, so a change made to the record elsewhere
            // shows here on the next read; _isCheck only mirrors the last value written through
            // this setter.
            get { return _callHistoryItem.IsChecked; }
            set
            {
                _isCheck = value;
                // The write-back is skipped when no record is wrapped, but the change notification
                // is still raised.
                if (_callHistoryItem != null)
                {
                    _callHistoryItem.IsChecked = _isCheck;
                }
                base.OnPropertyChanged("IsCheck");
            }
        }

        /// <summary>
        /// Assigning this raises no change notification, so bound views see a new value only when
        /// they read it again.
        /// </summary>
        public bool IsPaging
        {
            get { return _isPaging; }
            set { _isPaging = value; }
        }

        //显示类型
        public BitmapSource TypeIcon
        {
            get { return _typeIcon; }
            set
            {
                _typeIcon = value;
                base.OnPropertyChanged("TypeIcon");
            }

        }

        //通话记录大小
        public long CallSize
        {
            get { return _callSize; }
            set
            {
                _callSize = value;
                OnPropertyChanged("CallSize");
            }
        }

        public string Address
        {
            get { return _address; }
            set
            {
                _address = value;
                base.OnPropertyChanged("Address");
            }
        }

        public double CallDate
        {
            get
            {
                return _callDate;
            }
            set
            {
                _callDate = value;
                base.OnPropertyChanged("CallDate");
            }
        }

        public double Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                _duration = value;
                base.OnPropertyChanged("Duration");
            }
        }

        public bool IsDeletedData
        {
            get
            {
                return _isDeletedData;
            }
            set
            {
                _isDeletedData = value;
                OnPropertyChanged("IsDeletedData");
            }
        }

        public string CallingType
        {
            get
            {
                return _callingType;
            }
            set
            {
                _callingType = value;
                base.OnPropertyChanged("CallingType");
            }
        }

        /// <summary>
        /// Settable so the owner can attach the handler after construction, and bindings are told
        /// when it is replaced.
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
