namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    /// <summary>
    /// A file of an app that shrinking removes.
    /// </summary>
    public class ShrinkDataModel
    {
        public bool IsChecked { get; set; }
        public string FilePath { get; set; }
        public long FileSize { get; set; }
    }

    /// <summary>
    /// An app of the shrink list with the count of its files to remove.
    /// </summary>
    public class AppShrinkDataModel : ViewModelBase
    {
        private bool? _isChecked;
        public bool? IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; OnPropertyChanged("IsChecked"); }
        }
        public string AppKey { get; set; }
        public string AppName { get; set; }
        public int FileCount { get; set; }
        public long FileSize { get; set; }
    }
}
