using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    /// <summary>
    /// One radio play of the history list.
    /// </summary>
    public class RadioViewModel : ViewModelBase
    {
        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; OnPropertyChanged("IsChecked"); }
        }
        /// <summary>
        /// The history entry whose IsChecked follows this row.
        /// </summary>
        private PhoneCleanUI.DataAccess.QuickClean.RadioHistoryModel _radioHistoryItem;
        public PhoneCleanUI.DataAccess.QuickClean.RadioHistoryModel RadioHistoryItem
        {
            get { return _radioHistoryItem; }
            set { _radioHistoryItem = value; OnPropertyChanged("RadioHistoryItem"); }
        }
        private int _historyPK;
        public int HistoryPK
        {
            get { return _historyPK; }
            set { _historyPK = value; OnPropertyChanged("HistoryPK"); }
        }
        private double _storeId;
        public double StoreId
        {
            get { return _storeId; }
            set { _storeId = value; OnPropertyChanged("StoreId"); }
        }
        private int _trackID;
        public int TrackID
        {
            get { return _trackID; }
            set { _trackID = value; OnPropertyChanged("TrackID"); }
        }
        private string _album;
        public string Album
        {
            get { return _album; }
            set { _album = value; OnPropertyChanged("Album"); }
        }
        private string _artist;
        public string Artist
        {
            get { return _artist; }
            set { _artist = value; OnPropertyChanged("Artist"); }
        }
        private string _title;
        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged("Title"); }
        }
        private double _date;
        public double Date
        {
            get { return _date; }
            set { _date = value; OnPropertyChanged("Date"); }
        }
        private string _stationName;
        public string StationName
        {
            get { return _stationName; }
            set { _stationName = value; OnPropertyChanged("StationName"); }
        }

        /// <summary>
        /// The history entry is cleaned with the row.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            // Only a change of IsChecked is copied, before the change is raised. Assigning
            // RadioHistoryItem later does not copy the current IsChecked to it.
            if (propertyName == "IsChecked" && RadioHistoryItem != null)
            {
                RadioHistoryItem.IsChecked = IsChecked;
            }
            // The base call must stay, or bindings lose every change.
            base.OnPropertyChanged(propertyName);
        }
    }
}
