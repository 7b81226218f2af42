/*
 * Code-behind for a list of surplus files that forwards clicks to the SurplusFileViewModel in
 * DataContext; when that view model is absent, the check handlers do nothing. The header check box
 * applies one state to the whole list. Row check boxes and clicks on a row's border change one
 * SurplusFileDataModel, then call OnChanageCheckedMethod so the view model can react. Header
 * buttons sort SurplusFileListView by file name or size and flip the direction on each click.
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
    /// SurplusFileControl.xaml 的交互逻辑
    /// </summary>
    public partial class SurplusFileControl : System.Windows.Controls.UserControl
    {
        public SurplusFileControl()
        {
            InitializeComponent();
        }

        private void BaseCheckBox_Click(object sender, RoutedEventArgs e)
        {
            SurplusFileViewModel surplusFileViewModel = this.DataContext as SurplusFileViewModel;
            if (surplusFileViewModel != null)
            {
                CheckBox cb = sender as CheckBox;

                // The box has already toggled when Click fires, so its new definite state is
                // passed on for the whole list.
                surplusFileViewModel.BaseCheckedMethod(cb.IsChecked.Value);
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            SurplusFileViewModel surplusFileViewModel = this.DataContext as SurplusFileViewModel;
            if (surplusFileViewModel != null)
            {
                // The row's binding has already written the new state, so only the view model's
                // follow-up is needed here.
                surplusFileViewModel.OnChanageCheckedMethod();
            }
        }

        private void InnerBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border bd = sender as Border;
            SurplusFileViewModel surplusFileViewModel = this.DataContext as SurplusFileViewModel;
            if (bd.DataContext != null && surplusFileViewModel != null)
            {
                SurplusFileDataModel model = bd.DataContext as SurplusFileDataModel;

                if (model != null)
                {
                    // Flips the row's IsChecked so that a click anywhere on the border acts like
                    // the row's check box; a DataContext of another type is ignored.
                    if (model.IsChecked)
                        model.IsChecked = false;
                    else
                        model.IsChecked = true;

                    surplusFileViewModel.OnChanageCheckedMethod();
                }
            }
        }

        private void NameHeader_Click(object sender, RoutedEventArgs e)
        {
            ListHeaderButton lhb = sender as ListHeaderButton;

            ListViewSortDirection(lhb, "FileName");
        }

        private void SizeHeader_Click(object sender, RoutedEventArgs e)
        {
            ListHeaderButton lhb = sender as ListHeaderButton;

            ListViewSortDirection(lhb, "FileSize");
        }

        private void ListViewSortDirection(PhoneCleanUI.Controls.ListHeaderButton listheaderbutton, string BindingName)
        {
            // An empty list leaves the header's direction untouched.
            if ((SurplusFileListView.Items != null) && (SurplusFileListView.Items.Count > 0))
            {
                //SortDescriptions.Clear()方法就是只有一个提供了排序规则列类 ，点其他列是清掉以前排序规则 
                if (SurplusFileListView.Items.SortDescriptions != null)
                    SurplusFileListView.Items.SortDescriptions.Clear();
                // "Ascending" switches to a descending sort, and any other value switches to an
                // ascending one. For example, two clicks on the size header sort by FileSize
                // ascending, then descending.
                if (listheaderbutton.SortDirectionVal == SortDirection.Ascending.ToString())
                {
                    listheaderbutton.SortDirectionVal = SortDirection.Descending.ToString();
                    SurplusFileListView.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription(BindingName, System.ComponentModel.ListSortDirection.Descending));
                }
                else
                {
                    listheaderbutton.SortDirectionVal = SortDirection.Ascending.ToString();
                    SurplusFileListView.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription(BindingName, System.ComponentModel.ListSortDirection.Ascending));
                }
            }
        }
    }
}
