using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    /// <summary>
    /// One call of the call history list.
    /// </summary>
    public class CallHistoryDataViewModel : ViewModelBase
    {
        /// <summary>
        /// A call row starts unchecked, unlike a contact row.
        /// </summary>
        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; OnPropertyChanged("IsChecked"); }
        }
        /// <summary>
        /// The key for this call row.
        /// </summary>
        private int _rowId;
        public int RowId
        {
            get { return _rowId; }
            set { _rowId = value; OnPropertyChanged("RowId"); }
        }
        private string _address;
        public string Address
        {
            get { return _address; }
            set { _address = value; OnPropertyChanged("Address"); }
        }
        /// <summary>
        /// Date and duration are kept as text and never parsed here.
        /// </summary>
        private string _callDate;
        public string CallDate
        {
            get { return _callDate; }
            set { _callDate = value; OnPropertyChanged("CallDate"); }
        }
        private string _duration;
        public string Duration
        {
            get { return _duration; }
            set { _duration = value; OnPropertyChanged("Duration"); }
        }
    }
}
