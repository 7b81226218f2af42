/*
 * Code-behind for a WPF detail view of scanned app files, which turns checkbox, double-click and
 * column-header events into calls on the AppDetailsViewModel found in DataContext. A row checkbox
 * click sets that item's file count and size either to its junk totals or to zero, then asks the
 * view model to refresh the header checkbox. The header checkbox selects or clears every row.
 * Double-clicking a row opens that app's files through DetailFileCommand, and on load the view
 * model receives the panel it uses for its file animation.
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
    /// AppDetailControl.xaml 的交互逻辑
    /// </summary>
    public partial class AppDetailControl : UserControl
    {
        /// <summary>
        /// Set only while the header checkbox handler is calling the view model, so a nested run of
        /// that handler during the call returns without acting.
        /// </summary>
        private bool _isChecked = false;

        public AppDetailControl()
        {
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // If DataContext is not an AppDetailsViewModel when the control loads, no panel is
            // handed over and the view model's AnimationFilePanel is left unset by this control.
            AppDetailsViewModel vm = this.DataContext as AppDetailsViewModel;
            if (vm != null)
            {
                vm.AnimationFilePanel = this.DetailFilePanel;
            }
        }
        /// <summary>
        /// 全选或者全不选
        /// </summary>      
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (!this._isChecked)
            {
                this._isChecked = true;
                AppDetailsViewModel appdetailsVM = this.DataContext as AppDetailsViewModel;
                CheckBox allCheckBox = sender as CheckBox;
                // The header checkbox's new state picks the call: unchecked clears every row and
                // checked selects every row.
                if (!allCheckBox.IsChecked.Value)
                {
                    appdetailsVM.SelectAllOrUnSelectAppFileList(false);
                }
                else
                {
                    appdetailsVM.SelectAllOrUnSelectAppFileList(true);
                }
                this._isChecked = false;
            }            
        }
        private void Listview_CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox childCheckBox = sender as CheckBox;
            if (childCheckBox.DataContext != null)
            {
                // A three-state checkbox that cycles to null is forced back to unchecked, so the
                // .Value read below has a value and null counts as deselection.
                if (childCheckBox.IsChecked == null)
                {
                    childCheckBox.IsChecked = false;
                }
                AppDetailsViewModel appdetailsVM = this.DataContext as AppDetailsViewModel;
                if (appdetailsVM != null)
                {
                    ScanAppFileViewModel detailcheckitem = childCheckBox.DataContext as ScanAppFileViewModel;
                    if (detailcheckitem != null)
                    {
                        // Checking copies the item's junk totals into both the displayed and the
                        // clean figures, e.g. 12 junk files of 3 MB give FileCount 12,
                        // CleanFileCount 12 and both sizes 3 MB; unchecking zeroes all four.
                        if (childCheckBox.IsChecked.Value)
                        {
                            detailcheckitem.FileCount = detailcheckitem.JunkFileCount;
                            detailcheckitem.FileSize = detailcheckitem.JunkFileSize;
                            detailcheckitem.CleanFileCount = detailcheckitem.JunkFileCount;
                            detailcheckitem.CleanFileSize = detailcheckitem.JunkFileSize;
                        }
                        else
                        {
                            detailcheckitem.FileCount = 0;
                            detailcheckitem.FileSize = 0;
                            detailcheckitem.CleanFileCount = 0;
                            detailcheckitem.CleanFileSize = 0;
                        }
                    }
                    // Runs even when the row data is not a ScanAppFileViewModel, so the header
                    // checkbox is recomputed after every row click that has a view model.
                    appdetailsVM.UpdateBaseCheckBoxState();
                }
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click opens the details; a single click has no effect here.
            if (e.ClickCount == 2)
            {
                Border innerborder = sender as Border;
                object dataContext = innerborder.DataContext;
                if (dataContext != null)
                {
                    AppDetailsViewModel detailsVM = this.DataContext as AppDetailsViewModel;
                    ScanAppFileViewModel filemodel = dataContext as ScanAppFileViewModel;
                    // Both the row data and the view model must be of the expected types,
                    // otherwise the double click is ignored.
                    if (filemodel != null && detailsVM != null)
                    {
                        detailsVM.DetailFileCommand(filemodel.AppKey);
                    }
                }

            }
        }
        #region gridview头部排序
        /// <summary>
        /// gridviewcolume应用名排序
        /// </summary>       
        private void AppNameSort_Click(object sender, RoutedEventArgs e)
        {
            // With no items nothing happens, and the header button's stored direction is not
            // toggled.
            if (this.AppListView.Items != null && this.AppListView.Items.Count > 0)
            {
                if (this.AppListView.Items.SortDescriptions != null)
                {
                    // Clearing first keeps AppName as the only sort key and drops any earlier
                    // sort.
                    this.AppListView.Items.SortDescriptions.Clear();
                }
                ListHeaderButton listheaderbutton = sender as ListHeaderButton;
                // The stored direction flips on each click: a button reading Ascending switches to
                // Descending and sorts the list descending, while any other value switches to
                // Ascending and sorts ascending.
                if (listheaderbutton.SortDirectionVal == SortDirection.Ascending.ToString())
                {
                    listheaderbutton.SortDirectionVal = SortDirection.Descending.ToString();
                    this.AppListView.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("AppName", System.ComponentModel.ListSortDirection.Descending));

                }
                else
                {
                    listheaderbutton.SortDirectionVal = SortDirection.Ascending.ToString();
                    this.AppListView.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("AppName", System.ComponentModel.ListSortDirection.Ascending));
                }
            }
        }
        #endregion gridview头部排序
    }
}
