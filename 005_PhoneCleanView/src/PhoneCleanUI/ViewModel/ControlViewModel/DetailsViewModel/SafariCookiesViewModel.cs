using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    /// <summary>
    /// The Safari cookie pages found by the deep scan. The check box of the header shows whether all, none or some rows are checked.
    /// </summary>
    public class SafariCookiesViewModel : ViewModelBase
    {
        public ObservableCollection<SafariCookieData> ItemList { get; } = new ObservableCollection<SafariCookieData>();

        private bool? _isAllChecked = true;
        public bool? IsAllChecked
        {
            get { return _isAllChecked; }
            set { _isAllChecked = value; OnPropertyChanged("IsAllChecked"); }
        }

        public void BaseCheckBoxMethod(bool isChecked)
        {
            foreach (SafariCookieData item in ItemList)
            {
                item.IsChecked = isChecked;
            }
            IsAllChecked = isChecked;
        }

        public void UpdateBaseCheckBoxState()
        {
            int checkedCount = ItemList.Count(i => i.IsChecked);
            IsAllChecked = checkedCount == ItemList.Count ? true : (checkedCount == 0 ? (bool?)false : null);
        }
    }
}
