/*
 * Code-behind for a file-detail list that forwards user clicks to the DetailFileViewModel in
 * DataContext. The header check box selects or clears every row. Row check boxes and clicks on a
 * row's border change one item, then ask the view model to recount the checked items. Header
 * buttons re-sort the FileListView items by one bound property and flip the direction on each
 * click.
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
    /// DetailFileControl.xaml 的交互逻辑
    /// </summary>
    public partial class DetailFileControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Set only while CheckBox_Click is inside its view-model call, so a Click that reaches
        /// this handler during that call is skipped instead of running the select-all logic again.
        /// </summary>
        bool _isClicked;
        public DetailFileControl()
        {
            InitializeComponent();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (!_isClicked)
            {
                _isClicked = true;
                DetailFileViewModel viewModel = this.DataContext as DetailFileViewModel;
                CheckBox checkBox = sender as CheckBox;
                // The check box has already toggled when Click fires, so its new state picks the
                // action: unchecked clears every file and checked selects every file.
                if (!(bool)checkBox.IsChecked)
                {
                    viewModel.SelectAllOrUnSelectDetailFileList(checkBox, false);
                }
                else
                {
                    viewModel.SelectAllOrUnSelectDetailFileList(checkBox, true);
                }
                _isClicked = false;
            }
        }
        
        private void Listview_CheckBox_Click(object sender, RoutedEventArgs e)
        {
            DetailFileViewModel detailFileViewModel = this.DataContext as DetailFileViewModel;
            // The row's binding has already updated the item, so recounting here lets the view
            // model refresh the select-all state.
            detailFileViewModel.ComputeListIsCheckCount();
        }

        private void ItemBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border bd = sender as Border;
            object obj = bd.DataContext;
            if (obj != null)
            {
                AppDetailFileViewModel model = obj as AppDetailFileViewModel;

                if (model != null)
                {
                    // Clicking anywhere on the row border flips the item's IsCheck, so the row
                    // behaves like its check box; borders whose DataContext is not an
                    // AppDetailFileViewModel are ignored.
                    if (model.IsCheck)
                        model.IsCheck = false;
                    else
                        model.IsCheck = true;

                     //全选按钮是否变化
                    DetailFileViewModel viewModel = this.DataContext as DetailFileViewModel;
                    viewModel.ComputeListIsCheckCount();
                }
            }
        }

        private void FileNameSort_Click(object sender, RoutedEventArgs e)
        {
            ListHeaderButton lhb = sender as ListHeaderButton;

            FileListSortDirection(lhb, "ShamFilePath");
        }

        private void SizeSort_Click(object sender, RoutedEventArgs e)
        {
            ListHeaderButton lhb = sender as ListHeaderButton;

            FileListSortDirection(lhb, "FileSize");
        }

        private void FileListSortDirection(PhoneCleanUI.Controls.ListHeaderButton listheaderbutton, string BindingName)
        {
            // With no items the method returns at once, and the header button keeps its previous
            // direction.
            if ((FileListView.Items != null) && (FileListView.Items.Count > 0))
            {
                if (FileListView.Items.SortDescriptions != null)
                    FileListView.Items.SortDescriptions.Clear();
                // Any value other than "Ascending", such as an unset one, leads to an ascending
                // sort: the first click sorts ascending, the second descending, the third
                // ascending again. Clearing first keeps a single sort key, so switching columns
                // drops the old column's order.
                if (listheaderbutton.SortDirectionVal == SortDirection.Ascending.ToString())
                {
                    listheaderbutton.SortDirectionVal = SortDirection.Descending.ToString();
                    FileListView.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription(BindingName, System.ComponentModel.ListSortDirection.Descending));
                }
                else
                {
                    listheaderbutton.SortDirectionVal = SortDirection.Ascending.ToString();
                    FileListView.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription(BindingName, System.ComponentModel.ListSortDirection.Ascending));
                }
            }
        }

    }
}
