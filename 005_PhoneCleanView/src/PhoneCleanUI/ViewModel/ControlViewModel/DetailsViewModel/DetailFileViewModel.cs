using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    /// <summary>
    /// The junk files of one app. The check box of the header shows whether all, none or some rows are checked.
    /// </summary>
    public class DetailFileViewModel : ViewModelBase
    {
        public ObservableCollection<AppDetailFileViewModel> ItemList { get; } = new ObservableCollection<AppDetailFileViewModel>();

        private bool? _isAllChecked = true;
        public bool? IsAllChecked
        {
            get { return _isAllChecked; }
            set { _isAllChecked = value; OnPropertyChanged("IsAllChecked"); }
        }

        /// <summary>
        /// Sets every row and then the header, without counting.
        /// </summary>
        public void BaseCheckBoxMethod(bool isChecked)
        {
            foreach (AppDetailFileViewModel item in ItemList)
            {
                item.IsCheck = isChecked;
            }
            IsAllChecked = isChecked;
        }

        public void UpdateBaseCheckBoxState()
        {
            int checkedCount = ItemList.Count(i => i.IsCheck);
            // With 6 files: 6 checked gives true, 0 gives false, 2 gives null. An empty list gives
            // true.
            IsAllChecked = checkedCount == ItemList.Count ? true : (checkedCount == 0 ? (bool?)false : null);
        }

        private int _checkCount;
        public int CheckCount
        {
            get { return _checkCount; }
            set { _checkCount = value; OnPropertyChanged("CheckCount"); }
        }

        public void SelectAllOrUnSelectDetailFileList(CheckBox checkBox, bool isChecked)
        {
            BaseCheckBoxMethod(isChecked);
            // After the bulk change the count and header are refreshed together.
            ComputeListIsCheckCount();
        }

        public void ComputeListIsCheckCount()
        {
            // The count comes first, then the header from the same rows.
            CheckCount = ItemList.Count(i => i.IsCheck);
            UpdateBaseCheckBoxState();
        }
    }
}
