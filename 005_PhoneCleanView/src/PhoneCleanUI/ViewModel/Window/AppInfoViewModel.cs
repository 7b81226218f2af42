using System.Windows;

namespace PhoneCleanUI.ViewModel.Window
{
    /// <summary>
    /// A setting of the app settings list: whether the app is left out of scans.
    /// </summary>
    public class AppInfoViewModel : ViewModelBase
    {
        private bool _isNotScan;
        public bool IsNotScan
        {
            get { return _isNotScan; }
            set { _isNotScan = value; OnPropertyChanged("IsNotScan"); }
        }

        private Thickness _buttonThickness;
        public Thickness ButtonThickness
        {
            get { return _buttonThickness; }
            set { _buttonThickness = value; OnPropertyChanged("ButtonThickness"); }
        }

        public string AppKey { get; set; }
        public string AppName { get; set; }
    }
}
