/*
 * Code-behind for a WPF list of browser history entries, which passes selection and sorting
 * actions to the SafariHistoryViewModel in DataContext. Clicking a row's border toggles that
 * entry's IsChecked. Both border clicks and row checkbox clicks then ask the view model to
 * recompute the header checkbox. The header checkbox hands its new state to BaseCheckedMethod
 * under a reentrancy flag. Four column-header buttons share one routine that toggles the button's
 * stored direction and sorts the view by the matching property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PhoneCleanUI.Controls;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel;

namespace PhoneCleanUI.View.Control.Details
{
    /// <summary>
    /// SafariHistoryControl.xaml 的交互逻辑
    /// </summary>
    public partial class SafariHistoryControl : UserControl
    {
        /// <summary>
        /// Reloaded from DataContext at the start of each handler, so it follows the current view
        /// model rather than the one seen at load.
        /// </summary>
        SafariHistoryViewModel _safariHistoryVM = null;
        /// <summary>
        /// True only while BaseCheckBox_Click is calling the view model; a nested run of that
        /// handler during the call does nothing.
        /// </summary>
        private bool _isClicked = false;
        public SafariHistoryControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 选中listview中的CheckBox触发事件
        /// </summary>      
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            this._safariHistoryVM = this.DataContext as SafariHistoryViewModel;
            if (this._safariHistoryVM != null)
            {
                // This handler leaves the row's own data alone and only refreshes the header
                // checkbox state.
                this._safariHistoryVM.UpdateBaseCheckBoxState();
            }
        }
        /// <summary>
        ///  选中gridview控件的baseCheckbox
        /// </summary>      
        private void BaseCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // A click that arrives while the flag is set is dropped, not queued.
            if (!_isClicked)
            {
                this._isClicked = true;
                this._safariHistoryVM = this.DataContext as SafariHistoryViewModel;
                if (this._safariHistoryVM != null)
                {
                    CheckBox baseCheckBox = sender as CheckBox;
                    this._safariHistoryVM.BaseCheckedMethod(baseCheckBox.IsChecked.Value);
                }
                this._isClicked = false;
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                // Caches the view model at load; the other handlers overwrite this field before
                // using it.
                this._safariHistoryVM = this.DataContext as SafariHistoryViewModel;
            }
        }
        private void InnerBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border CheckBorder = sender as Border;
            if (CheckBorder.DataContext != null)
            {
                SafariHistoryDataViewModel history = CheckBorder.DataContext as SafariHistoryDataViewModel;
                if (history != null)
                {                    
                    // Toggle: a checked entry becomes unchecked, and an unchecked or null one
                    // becomes checked.
                    if (history.IsChecked == true)
                    {
                        history.IsChecked = false;
                    }
                    else
                    { 
                        history.IsChecked = true; 
                    }
                    this._safariHistoryVM = this.DataContext as SafariHistoryViewModel;
                    if (this._safariHistoryVM != null)
                    {
                        // After the row changes, the header checkbox is recomputed so that it
                        // matches the entries.
                        this._safariHistoryVM.UpdateBaseCheckBoxState();
                    }
                }
            }
        }

        #region gridview头部排序
        /// <summary>
        /// gridviewcolume VisiteURL排序
        /// </summary>       
        private void VisiteURLHeader_Click(object sender, RoutedEventArgs e)
        {
            ListHeaderButton listheaderbutton = sender as ListHeaderButton;
            // The string is a property path on the row data, handed to the SortDescription built
            // by ListViewSortDirection.
            ListViewSortDirection(listheaderbutton, "VisitURL");
        }
        /// <summary>
        /// gridviewcolume Titlet排序
        /// </summary>       
        private void TitleHeader_Click(object sender, RoutedEventArgs e)
        {
            ListHeaderButton listheaderbutton = sender as ListHeaderButton;
            ListViewSortDirection(listheaderbutton, "Title");
        }
        /// <summary>
        /// gridviewcolume LastVisitedDate排序
        /// </summary>       
        private void LastVisitHeader_Click(object sender, RoutedEventArgs e)
        {
            ListHeaderButton listheaderbutton = sender as ListHeaderButton;
            ListViewSortDirection(listheaderbutton, "LastVisitedDate");
        }
        /// <summary>
        /// gridviewcolume VisitCount排序
        /// </summary>       
        private void VisitCountHeader_Click(object sender, RoutedEventArgs e)
        {
            ListHeaderButton listheaderbutton = sender as ListHeaderButton;
            ListViewSortDirection(listheaderbutton, "VisitCount");
        }
        #endregion gridview头部排序

        #region 数据排序处理
        /// <summary>
        /// gridview头部数据排序
        /// </summary>     
        private void ListViewSortDirection(ListHeaderButton listheaderbutton, string BindingName)
        {
            // An empty list is left unsorted, and the button's direction is not toggled.
            if (this.SafariHistoryListView.Items != null && this.SafariHistoryListView.Items.Count > 0)
            {
                if (this.SafariHistoryListView.Items.SortDescriptions != null)
                {
                    // Removing earlier descriptions means only the clicked column orders the list,
                    // so sorts on different columns never combine.
                    this.SafariHistoryListView.Items.SortDescriptions.Clear();
                }
                // Example: a button reading Ascending switches to Descending and the list sorts
                // descending by BindingName; any other value switches to Ascending.
                if (listheaderbutton.SortDirectionVal == SortDirection.Ascending.ToString())
                {
                    listheaderbutton.SortDirectionVal = SortDirection.Descending.ToString();
                    this.SafariHistoryListView.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription(BindingName, System.ComponentModel.ListSortDirection.Descending));
                }
                else
                {
                    listheaderbutton.SortDirectionVal = SortDirection.Ascending.ToString();
                    this.SafariHistoryListView.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription(BindingName, System.ComponentModel.ListSortDirection.Ascending));
                }
            }
        }
        #endregion 数据排序处理
    }
}
