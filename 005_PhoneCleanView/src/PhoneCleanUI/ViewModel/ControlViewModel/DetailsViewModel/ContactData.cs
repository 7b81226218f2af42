using System.Collections.Generic;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    /// <summary>
    /// A contact of the call history list with the count of its calls and of those to clean.
    /// </summary>
    public class ContactData : ViewModelBase
    {
        /// <summary>
        /// A contact starts checked, while its call rows start unchecked.
        /// </summary>
        private bool _isChecked = true;
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; OnPropertyChanged("IsChecked"); }
        }

        private int _historyCount;
        public int HistoryCount
        {
            get { return _historyCount; }
            set { _historyCount = value; OnPropertyChanged("HistoryCount"); }
        }

        private int _cleanCallCount;
        public int CleanCallCount
        {
            get { return _cleanCallCount; }
            set { _cleanCallCount = value; OnPropertyChanged("CleanCallCount"); }
        }

        public int RowId { get; set; }
        public string ContactName { get; set; }
        public string LastCallDate { get; set; }
        public int CallHistoryCount { get; set; }
        /// <summary>
        /// Starts empty rather than null, so callers can loop it without a check.
        /// </summary>
        public List<CallHistoryDataViewModel> CallList { get; set; } = new List<CallHistoryDataViewModel>();
    }
}
