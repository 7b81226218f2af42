/*
 * Code-behind for a two-level list of web app cookies, where parent rows group child rows and can
 * be expanded or collapsed. Clicks on the select-all box, row checkboxes, the expand button and a
 * row's border go to the WebAppCookieViewModel found in DataContext. A checkbox change is first
 * copied to the linked data object, and then the view model updates the parent, by ParentId, or
 * the children, by CacheId. Expanding sets IsExpand, swaps the button's style key and asks the
 * view model to show or hide child rows.
 */
using System.Windows;
using System.Windows.Controls;
using PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel;
using System.Windows.Input;

namespace PhoneCleanUI.View.Control.Details
{
    /// <summary>
    /// WebAppCookiesControl.xaml 的交互逻辑
    /// </summary>
    public partial class WebAppCookiesControl : UserControl
    {
        /// <summary>
        /// Re-entry guard for the select-all handler; a Click raised during BaseCheckBoxMethod
        /// returns without acting.
        /// </summary>
        private bool _isClicked;

        public WebAppCookiesControl()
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
                var vm = this.DataContext as WebAppCookieViewModel;
                if (vm != null)
                {
                    var currentCheckBox = sender as CheckBox;
                    vm.BaseCheckBoxMethod(currentCheckBox.IsChecked.Value);
                }
                _isClicked = false;
            }
        }

        /// <summary>
        /// 子节点Click
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as WebAppCookieViewModel;
            if (vm != null)
            {
                var currentCheckBox = sender as CheckBox;

                // An indeterminate (null) state is forced to false so the .Value reads below
                // always have a value, and a click that lands on indeterminate acts as unchecking.
                if (currentCheckBox.IsChecked == null)
                {
                    currentCheckBox.IsChecked = false;
                }

                var clickCheckBoxDataContext = currentCheckBox.DataContext as WebAppCookieData;

                if (clickCheckBoxDataContext.IsChildData)        //点击某一子项checkbox，更新自身checkbox和对应父级checkbox
                {
                    if (clickCheckBoxDataContext.ChildCookieData != null)
                    {
                        // The new state is copied onto the linked ChildCookieData object before
                        // the view model recomputes the parent from ParentId.
                        clickCheckBoxDataContext.ChildCookieData.IsChecked = currentCheckBox.IsChecked.Value;
                    }
                    vm.UpdateParentCheckBoxState(clickCheckBoxDataContext.ParentId);
                }
                else      //点击某父项checkbox，更新自身checkbox和对应所有子级checkbox
                {
                    if (clickCheckBoxDataContext.ParentCookieData != null)
                    {
                        clickCheckBoxDataContext.ParentCookieData.IsChecked = currentCheckBox.IsChecked.Value;
                    }
                    // Asks the view model to apply this same state to the child rows identified by
                    // this row's CacheId.
                    vm.UpdateChildCheckBoxsState(currentCheckBox.IsChecked.Value, clickCheckBoxDataContext.CacheId);
                }
            }
        }

        /// <summary>
        /// 子节点展开收缩按钮
        /// </summary>
        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as WebAppCookieViewModel;
            if (vm != null)
            {
                var currentCheckBox = sender as Button;
                var clickExpandBtnDataContext = currentCheckBox.DataContext as WebAppCookieData;

                if (clickExpandBtnDataContext != null)
                {
                    if (clickExpandBtnDataContext.IsExpand)      // 收缩
                    {
                        clickExpandBtnDataContext.IsExpand = false;
                        // The style key follows the state: DetailDownBtnStyle while collapsed and
                        // DetailUpBtnStyle while expanded.
                        clickExpandBtnDataContext.BtnStyleName = "DetailDownBtnStyle";
                        vm.ControlListViewExpandShrink(clickExpandBtnDataContext, Visibility.Collapsed);
                    }
                    else
                    {
                        clickExpandBtnDataContext.IsExpand = true;
                        clickExpandBtnDataContext.BtnStyleName = "DetailUpBtnStyle";
                        vm.ControlListViewExpandShrink(clickExpandBtnDataContext, Visibility.Visible);
                    }
                }
            }
        }

        /// <summary>
        /// Same expand and collapse toggle as the expand button, started by clicking the row
        /// border. It acts only on rows whose ResourceVisible is Visible, and it never changes
        /// IsChecked.
        /// </summary>
        private void InnerBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var vm = this.DataContext as WebAppCookieViewModel;
            Border b = sender as Border;

            // The sender is cast to Border and used without a null check, so this handler must
            // only be attached to a Border.
            if (b.DataContext != null && vm != null)
            {
                WebAppCookieData data = b.DataContext as WebAppCookieData;
                if (data != null && data.ResourceVisible == Visibility.Visible)
                {
                    if (data.IsExpand)
                    {
                        data.IsExpand = false;
                        data.BtnStyleName = "DetailDownBtnStyle";
                        vm.ControlListViewExpandShrink(data, Visibility.Collapsed);
                    }
                    else
                    {
                        data.IsExpand = true;
                        data.BtnStyleName = "DetailUpBtnStyle";
                        vm.ControlListViewExpandShrink(data, Visibility.Visible);
                    }
                }
            }
        }
    }
}
