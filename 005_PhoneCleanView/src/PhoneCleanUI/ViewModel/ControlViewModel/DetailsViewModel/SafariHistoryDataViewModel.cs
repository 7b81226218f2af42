using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    /// <summary>
    /// A visited page of the Safari history list.
    /// </summary>
    public class SafariHistoryDataViewModel : ViewModelBase
    {
        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; OnPropertyChanged("IsChecked"); }
        }
        private int _keyID;
        public int KeyID
        {
            get { return _keyID; }
            set { _keyID = value; OnPropertyChanged("KeyID"); }
        }
        private double _lastVisitedDate;
        public double LastVisitedDate
        {
            get { return _lastVisitedDate; }
            set { _lastVisitedDate = value; OnPropertyChanged("LastVisitedDate"); }
        }
        private string _title;
        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged("Title"); }
        }
        private string _visitURL;
        public string VisitURL
        {
            get { return _visitURL; }
            set { _visitURL = value; OnPropertyChanged("VisitURL"); }
        }
        private int _visitCount;
        public int VisitCount
        {
            get { return _visitCount; }
            set { _visitCount = value; OnPropertyChanged("VisitCount"); }
        }

        private readonly HistoryDataModel _history;

        /// <summary>
        /// The model may be null. The row then keeps its check to itself.
        /// </summary>
        public SafariHistoryDataViewModel(HistoryDataModel history)
        {
            _history = history;
        }

        /// <summary>
        /// Every change of IsChecked is copied to the model before the notice goes out, so the
        /// model's check always follows the row. Other properties only raise the notice.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            if (propertyName == "IsChecked" && _history != null)
            {
                _history.IsChecked = IsChecked;
            }
            base.OnPropertyChanged(propertyName);
        }
    }
}
