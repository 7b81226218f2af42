using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    /// <summary>
    /// The stored notifications found by the deep scan, by app. The check box of the header shows whether all, none or some rows are checked.
    /// </summary>
    public class NotificationViewModel : ViewModelBase
    {
        public ObservableCollection<AppNotificationData> ItemList { get; } = new ObservableCollection<AppNotificationData>();

        private bool? _isAllChecked = true;
        public bool? IsAllChecked
        {
            get { return _isAllChecked; }
            set { _isAllChecked = value; OnPropertyChanged("IsAllChecked"); }
        }

        public void BaseCheckBoxMethod(bool isChecked)
        {
            foreach (AppNotificationData item in ItemList)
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

        /// <summary>
        /// Opens or closes the notification list of one app.
        /// </summary>
        public void ControlChildListViewShow(AppNotificationData data, Visibility visibility)
        {
            data.MessageVisible = visibility;
            data.IsExpand = visibility == Visibility.Visible;
            data.BtnStyleName = data.IsExpand ? "DetailDownBtnStyle" : "DetailUpBtnStyle";
        }

        public void UpdateBaseCheckboxState()
        {
            UpdateBaseCheckBoxState();
        }
    }
}
