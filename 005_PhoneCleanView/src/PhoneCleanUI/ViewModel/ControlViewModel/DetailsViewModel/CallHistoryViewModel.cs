using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    /// <summary>
    /// The calls of the call history, by contact. The check box of the header shows whether all, none or some rows are checked.
    /// </summary>
    public class CallHistoryViewModel : ViewModelBase
    {
        public ObservableCollection<ContactData> ItemList { get; } = new ObservableCollection<ContactData>();

        private bool? _isAllChecked = true;
        public bool? IsAllChecked
        {
            get { return _isAllChecked; }
            set { _isAllChecked = value; OnPropertyChanged("IsAllChecked"); }
        }

        public void BaseCheckBoxMethod(bool isChecked)
        {
            foreach (ContactData item in ItemList)
            {
                // The header checks contacts only; the calls in each contact's CallList keep their
                // own state.
                item.IsChecked = isChecked;
            }
            IsAllChecked = isChecked;
        }

        public void UpdateBaseCheckBoxState()
        {
            int checkedCount = ItemList.Count(i => i.IsChecked);
            // With 4 contacts: 4 checked gives true, 0 gives false, 2 gives null. An empty list
            // gives true.
            IsAllChecked = checkedCount == ItemList.Count ? true : (checkedCount == 0 ? (bool?)false : null);
        }

        public Panel AnimationPanel { get; set; }

        private CallHistoryDetailViewModel _detailVM;
        public CallHistoryDetailViewModel DetailVM
        {
            get { return _detailVM; }
            set { _detailVM = value; OnPropertyChanged("DetailVM"); }
        }

        /// <summary>
        /// Shows the calls of one contact.
        /// </summary>
        public void EntryDetailMethod(int rowId)
        {
            // A fresh detail view model each time. An unknown rowId gives an empty detail list,
            // and with duplicate RowIds the first contact wins.
            CallHistoryDetailViewModel detailVM = new CallHistoryDetailViewModel();
            ContactData contact = ItemList.FirstOrDefault(i => i.RowId == rowId);
            if (contact != null)
            {
                foreach (CallHistoryDataViewModel item in contact.CallList)
                {
                    // The same call objects are shared, so checking a call in the detail also
                    // changes it in contact.CallList.
                    detailVM.ItemList.Add(item);
                }
            }
            // The detail header starts true whatever the calls hold, until its
            // UpdateBaseCheckBoxState runs.
            DetailVM = detailVM;
        }
    }
    /// <summary>
    /// The calls of one contact. The check box of the header shows whether all, none or some rows are checked.
    /// </summary>
    public class CallHistoryDetailViewModel : ViewModelBase
    {
        public ObservableCollection<CallHistoryDataViewModel> ItemList { get; } = new ObservableCollection<CallHistoryDataViewModel>();

        private bool? _isAllChecked = true;
        public bool? IsAllChecked
        {
            get { return _isAllChecked; }
            set { _isAllChecked = value; OnPropertyChanged("IsAllChecked"); }
        }

        public void BaseCheckBoxMethod(bool isChecked)
        {
            foreach (CallHistoryDataViewModel item in ItemList)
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
