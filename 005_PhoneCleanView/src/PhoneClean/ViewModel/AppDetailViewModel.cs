using PhoneClean.Model;

namespace PhoneClean.ViewModel
{
    /// <summary>
    /// PhoneCleanUI's app row with the row height this program collapses empty apps with.
    /// </summary>
    public class AppDetailViewModel : PhoneCleanUI.ViewModel.ViewControlViewModel.AppDetailViewModel
    {
        private double _itemHeight = 53;

        public AppDetailViewModel(AppInfo appItem) : base(appItem)
        {
        }

        public double ItemHeight
        {
            get { return _itemHeight; }
            set
            {
                _itemHeight = value;
                OnPropertyChanged("ItemHeight");
            }
        }
    }
}
