/*
 * Shows a list of restore entries whose column headers sort the list by a bound property and
 * toggle between ascending and descending on each click. On construction it records the restore
 * view as the current view in a WindowObjectManage instance and clears the main view model's
 * scan-view flag. When the data context changes, each header's style is re-bound to a named
 * resource.
 */
using PhoneCleanUI.Controls;
using PhoneCleanUI.Utilities;
using System.ComponentModel;
using System.Windows;

namespace PhoneCleanUI.View.Control
{
    public partial class RestoreListControl : System.Windows.Controls.UserControl
    {
        public RestoreListControl()
        {
            this.InitializeComponent();
            // The manager is fetched through CreateInstence rather than constructed here, so the
            // view state written below goes to the object it returns.
            WindowObjectManage wObjMag = WindowObjectManage.CreateInstence();
            // When no main view model is set yet, neither StayView nor IsScanView is changed.
            if (wObjMag.MainViewModelObject != null)
            {
                wObjMag.StayView = CurrentStayView.RestoreView;
                wObjMag.MainViewModelObject.IsScanView = false;
            }
        }
        #region events

        private void SizeHeader_Click(object sender, RoutedEventArgs e)
        {
            this.ListViewSortDirection(sender, "RestoreSize");
        }
        private void BackupTimeHeader_Click(object sender, RoutedEventArgs e)
        {
            this.ListViewSortDirection(sender, "DateTicks");
        }
        private void FromAddressHeader_Click(object sender, RoutedEventArgs e)
        {
            this.ListViewSortDirection(sender, "FromAddress");
        }
        /// <summary>
        /// The header's stored SortDirectionVal string decides the next direction. For example,
        /// "Ascending" becomes "Descending" and the rows are sorted descending by the given
        /// property (e.g. RestoreSize). Any other value, including an unset one, becomes
        /// "Ascending". With an empty list nothing happens and the header keeps its state.
        /// </summary>
        private void ListViewSortDirection(object sender, string BindingName)
        {
            ListHeaderButton listheader = sender as ListHeaderButton;
            if (listheader == null)
            {
                return;
            }
            if (this.RestoreDataListView.Items != null && this.RestoreDataListView.Items.Count > 0)
            {
                if (this.RestoreDataListView.Items.SortDescriptions != null)
                {
                    // Clearing first keeps only one sort key active, so the last clicked column
                    // alone decides the order.
                    this.RestoreDataListView.Items.SortDescriptions.Clear();
                }
                if (listheader.SortDirectionVal == SortDirection.Ascending.ToString())
                {
                    listheader.SortDirectionVal = SortDirection.Descending.ToString();
                    this.RestoreDataListView.Items.SortDescriptions.Add(new SortDescription(BindingName, ListSortDirection.Descending));
                }
                else
                {
                    listheader.SortDirectionVal = SortDirection.Ascending.ToString();
                    this.RestoreDataListView.Items.SortDescriptions.Add(new SortDescription(BindingName, ListSortDirection.Ascending));
                }
            }
        }
        #endregion
        #region private method

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // SetResourceReference resolves each style dynamically, so a resource replaced later
            // is picked up without rebinding.
            this.NameHeader.SetResourceReference(FrameworkElement.StyleProperty, "AssociatedStyle");
            this.SizeHeader.SetResourceReference(FrameworkElement.StyleProperty, "SizeStyle");
            this.BackupTimeHeader.SetResourceReference(FrameworkElement.StyleProperty, "BackupTimeStyle");
            this.FromAddressHeader.SetResourceReference(FrameworkElement.StyleProperty, "FromAddressStyle");
            this.RestoreOrDelHeader.SetResourceReference(FrameworkElement.StyleProperty, "RestoreOrDeleteStyle");
        }
        #endregion
    }
}
