using System.Windows;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    /// <summary>
    /// An event of the device calendar.
    /// </summary>
    public class CalendarDataViewModel : ViewModelBase
    {
        private bool _isChecked;
        public bool IsChecked { get { return _isChecked; } set { _isChecked = value; OnPropertyChanged("IsChecked"); } }
        private bool _isExpaned;
        public bool IsExpaned { get { return _isExpaned; } set { _isExpaned = value; OnPropertyChanged("IsExpaned"); } }
        private string _bgColorVal = "#FFFFFF";
        public string BgColorVal { get { return _bgColorVal; } set { _bgColorVal = value; OnPropertyChanged("BgColorVal"); } }
        private string _buttonStyleName = "DetailDownBtnStyle";
        public string ButtonStyleName { get { return _buttonStyleName; } set { _buttonStyleName = value; OnPropertyChanged("ButtonStyleName"); } }
        private Visibility _contentVisibility = Visibility.Collapsed;
        public Visibility ContentVisibility { get { return _contentVisibility; } set { _contentVisibility = value; OnPropertyChanged("ContentVisibility"); } }
        public bool IsEnabledExpaned { get; set; }
        public string SourceColor { get; set; } = "#FFFFFF";
        public int RowId { get; set; }
        public string Summary { get; set; }
        public string Location { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string Description { get; set; }
    }
}
