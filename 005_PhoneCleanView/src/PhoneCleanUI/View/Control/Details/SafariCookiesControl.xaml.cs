/*
 * Code-behind for a list of Safari cookie rows with a select-all checkbox, per-row checkboxes and
 * sortable column headers. Each handler reads the current DataContext as SafariCookiesViewModel
 * and passes selection changes to it. Select-all pushes one state to the rows through
 * BaseCheckBoxMethod, and a row change asks UpdateBaseCheckBoxState to recompute the select-all
 * box. Sorting is done in the view itself by replacing the ListView's SortDescriptions.
 */
using System.Windows;
using System.Windows.Controls;
using PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel;
using PhoneCleanUI.Controls;
using System.ComponentModel;
using PhoneCleanUI.Utilities;
using System.Windows.Input;

namespace PhoneCleanUI.View.Control.Details
{
    /// <summary>
    /// SafariCookiesControl.xaml 的交互逻辑
    /// </summary>
    public partial class SafariCookiesControl : UserControl
    {
        /// <summary>
        /// Set while BaseCheckBox_Click is calling into the view model, so a Click raised again
        /// during that call returns at once instead of recursing.
        /// </summary>
        private bool _isClicked;
        /// <summary>
        /// Every handler re-reads this from DataContext before using it, so it follows DataContext
        /// changes rather than keeping the value seen at Loaded.
        /// </summary>
        private SafariCookiesViewModel _safariCookiesVM;

        public SafariCookiesControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 全选按钮
        /// </summary>
        private void BaseCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (!_isClicked)
            {
                _isClicked = true;
                _safariCookiesVM = this.DataContext as SafariCookiesViewModel;
                if (_safariCookiesVM != null)
                {
                    var currentCheckBox = sender as CheckBox;
                    // ToggleButton flips its state before raising Click, so IsChecked already
                    // holds the state the user just chose.
                    _safariCookiesVM.BaseCheckBoxMethod(currentCheckBox.IsChecked.Value);
                }
                _isClicked = false;
            }
        }

        /// <summary>
        /// 子节点Click
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Only the select-all state is recomputed here; the clicked row's own state is not
            // touched by this handler.
            _safariCookiesVM = this.DataContext as SafariCookiesViewModel;
            if (_safariCookiesVM != null)
                _safariCookiesVM.UpdateBaseCheckBoxState();
        }

        /// <summary>
        /// UserControl加载
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _safariCookiesVM = this.DataContext as SafariCookiesViewModel;
        }

        /// <summary>
        /// 名称头部点击
        /// </summary>
        private void NameHeader_Click(object sender, RoutedEventArgs e)
        {
            ListHeaderButton listheaderbutton = sender as ListHeaderButton;
            // The string is the property path the view sorts on, so it must match the property
            // name on the row data.
            ListViewSortDirection(listheaderbutton, "CookieName");
        }

        /// <summary>
        /// 大小头部点击
        /// </summary>
        private void CookieSizeHeader_Click(object sender, RoutedEventArgs e)
        {
            ListHeaderButton listheaderbutton = sender as ListHeaderButton;
            ListViewSortDirection(listheaderbutton, "CookieSize");
        }

        /// <summary>
        /// 时间头部点击
        /// </summary>
        private void CreateDateHeader_Click(object sender, RoutedEventArgs e)
        {
            ListHeaderButton listheaderbutton = sender as ListHeaderButton;
            ListViewSortDirection(listheaderbutton, "CreateDate");
        }

        /// <summary>
        /// 过期时间头部点击
        /// </summary>
        private void ExpirationDateHeader_Click(object sender, RoutedEventArgs e)
        {
            ListHeaderButton listheaderbutton = sender as ListHeaderButton;
            ListViewSortDirection(listheaderbutton, "ExpirationDate");
        }

        /// <summary>
        /// Toggles the sort on one column. Any previous sort, on any column, is dropped, and then
        /// the header button's SortDirectionVal flips. A value equal to the Ascending name becomes
        /// descending; anything else, including an unset value on the first click, becomes
        /// ascending. For example, the first click on CookieSize sorts smallest first and the
        /// second click sorts largest first.
        /// </summary>
        private void ListViewSortDirection(ListHeaderButton listheaderbutton, string BindingName)
        {
            // With no items nothing changes, not even the direction stored on the header.
            if (SafariCookiesListView.Items != null && SafariCookiesListView.Items.Count > 0)
            {
                if (SafariCookiesListView.Items.SortDescriptions != null)
                {
                    // Clearing keeps at most one SortDescription, so clicking another column
                    // replaces the old sort instead of adding a secondary key.
                    SafariCookiesListView.Items.SortDescriptions.Clear();
                }

                if (listheaderbutton.SortDirectionVal == SortDirection.Ascending.ToString())
                {
                    listheaderbutton.SortDirectionVal = SortDirection.Descending.ToString();
                    SafariCookiesListView.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription(BindingName, ListSortDirection.Descending));
                }
                else
                {
                    listheaderbutton.SortDirectionVal = SortDirection.Ascending.ToString();
                    SafariCookiesListView.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription(BindingName, ListSortDirection.Ascending));
                }
            }
        }

        /// <summary>
        /// 左击事件
        /// </summary>
        private void InnerBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking anywhere on a row's border toggles that row's IsChecked, the same as
            // clicking its checkbox.
            var b = sender as Border;
            var data = b.DataContext as SafariCookieData;
            if (data != null)
            {
                if (data.IsChecked)
                    data.IsChecked = false;
                else
                    data.IsChecked = true;
                // After the toggle the select-all box is recomputed, so it reflects the row that
                // just changed.
                _safariCookiesVM = this.DataContext as SafariCookiesViewModel;
                if (_safariCookiesVM != null)
                    _safariCookiesVM.UpdateBaseCheckBoxState();
            }
        }
    }
}
