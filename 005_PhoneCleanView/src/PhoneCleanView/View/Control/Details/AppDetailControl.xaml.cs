/*
 * Code-behind for a WPF detail panel that shows scanned apps in the appName list and, in appInfo,
 * the files of the selected app, keeping them in step with an AppDetailViewModel read from
 * DataContext. Loaded handlers capture the header check boxes and column text blocks, hand the
 * check boxes to the view model and set them from the parent item's state; the click handlers
 * later use those captured references. Ticking a header check box pushes the state down into app
 * view models, detail view models and AppDetailFile models, then rolls counts and sizes up into
 * ParentItemVM. Scrolling to the bottom asks the view model for more rows, and header buttons
 * toggle a FileSize sort.
 */
using PhoneCleanView.Controls;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control.Details;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanView.View.Control.Details
{
    public partial class AppDetailControl : UserControl
    {
        #region 私有／保护 字段

        /// <summary>
        /// Set by ItemCheckBox_Loaded; allCheckBox_Click mirrors the app header state into it when
        /// it has been captured.
        /// </summary>
        public CheckBox _detailCheckbox;
        /// <summary>
        /// Set by allCheckBox_Loaded; ItemCheckBox_Click writes the three-state result into it, so
        /// that check box must have loaded before the detail header is clicked.
        /// </summary>
        public CheckBox _appCheckbox;
        /// <summary>
        /// Each of these text blocks is captured by its own Loaded handler and relabelled in
        /// viewModel_NoticeLangUpdateEvent.
        /// </summary>
        private TextBlock txtSize;
        private TextBlock txtName;
        private TextBlock txtApp;
        private TextBlock txtTotalSize;

        #endregion 私有／保护 字段

        #region 构造函数

        public AppDetailControl()
        {
            InitializeComponent();
        }

        #endregion 构造函数

        #region 全选框事件



        /// <summary>
        /// Registers this control with the view model when it is not yet set, attaches the
        /// language-update handler, and forwards the newly selected app to the view model.
        /// </summary>
        private void cleanTypelistView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AppDetailViewModel viewModel = this.DataContext as AppDetailViewModel;

            if (viewModel.appDetailInstance == null)
            {
                viewModel.appDetailInstance = this;
            }

            viewModel.NoticeLangUpdateEvent += new BaseDetailViewModel.NoticeLangUpdateHandler(viewModel_NoticeLangUpdateEvent);
            ChangeSelectAppItemContent();
        }



        /// <summary>
        /// Reapplies the column header captions from the language resources; the size key is used
        /// for both the detail size column and the total size column.
        /// </summary>
        void viewModel_NoticeLangUpdateEvent()
        {
            txtSize.Text = LangResManager.GetResourceValue("header_id_5");
            txtName.Text = LangResManager.GetResourceValue("header_id_40");
            txtApp.Text = LangResManager.GetResourceValue("header_id_27");
            txtTotalSize.Text = LangResManager.GetResourceValue("header_id_5");
        }

        /// <summary>
        /// Does nothing unless DataContext is an AppDetailViewModel and the appName selection is a
        /// ScanAppFileViewModel, so an empty or cleared selection is ignored.
        /// </summary>
        private void ChangeSelectAppItemContent()
        {
            AppDetailViewModel viewModel = this.DataContext as AppDetailViewModel;
            if (viewModel != null)
            {
                ScanAppFileViewModel selectApp = this.appName.SelectedItem as ScanAppFileViewModel;
                if (selectApp != null)
                {
                    viewModel.SelectionChanged(selectApp);
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as AppDetailViewModel).appDetailInstance = this;

            // Selecting index 0 in both lists opens the panel on the first app and its first file
            // row.
            this.appName.SelectedIndex = 0;
            this.appInfo.SelectedIndex = 0;
        }

        /// <summary>
        /// 滚动条事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void appInfo_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (this.appInfo.Items.Count == 0)
            {
                return;
            }
            double viewOff = e.VerticalOffset;
            double viewHei = e.ViewportHeight;
            double entHei = e.ExtentHeight;

            // Loads more rows only at the bottom of a scrolled list: offset 400, viewport 200,
            // extent 600 gives 600 >= 600 and triggers a load. Requiring a non-zero offset keeps a
            // list that already fits in the viewport, with offset 0, from triggering it.
            if (viewOff != 0 && viewOff + viewHei >= entHei)
            {
                (this.DataContext as AppDetailViewModel).ChangeDetailFileListData();
            }
        }

        /// <summary>
        /// Finds the ScrollViewer inside appInfo's visual tree and moves it to the top; if no
        /// ScrollViewer is found yet, the call does nothing.
        /// </summary>
        public void ResetVerticalOffset()
        {
            ScrollViewer scrollViewer = UITools.FindVisualChild<ScrollViewer>(this.appInfo);
            if (scrollViewer != null)
            {
                scrollViewer.ScrollToTop();
            }
        }

        /// <summary>
        /// Captures the detail header check box, hands it to the view model and sets it from
        /// ParentItemVM.IsCheck.
        /// </summary>
        private void ItemCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            AppDetailViewModel viewModel = this.DataContext as AppDetailViewModel;

            this._detailCheckbox = sender as CheckBox;

            viewModel._allDetailCheckBox = this._detailCheckbox;

            viewModel._allDetailCheckBox.IsChecked = viewModel.ParentItemVM.IsCheck;
        }

        private void ItemCheckBox_Click(object sender, RoutedEventArgs e)
        {
            AppDetailViewModel viewModel = this.DataContext as AppDetailViewModel;
            if (viewModel != null && viewModel.ScanAppFileList != null && viewModel.ScanAppFileList.Count > 0)
            {
                CheckBox itemCheckBox = sender as CheckBox;
                AppDetailFileViewModel appDetailFileVM = null;

                // The app being edited is identified by the AppKey of the first detail row, so
                // with no rows shown nothing below is changed for a single app.
                if (appInfo.Items != null && appInfo.Items.Count > 0)
                {
                    appDetailFileVM = appInfo.Items[0] as AppDetailFileViewModel;
                }

                if (viewModel.ScanAppFileList != null && appDetailFileVM != null)
                {
                    IEnumerable<ScanAppFileViewModel> curScanAppFileList = viewModel.ScanAppFileList.Where(a => a.AppKey == appDetailFileVM.AppKey);
                    if (curScanAppFileList != null && curScanAppFileList.Count() > 0)
                    {
                        //  如果是全选， 则置为true
                        curScanAppFileList.First().IsCheck = (bool)itemCheckBox.IsChecked;
                    }

                    if (viewModel.DetailFileList != null && viewModel.DetailFileList.Count > 0)
                    {
                        foreach (AppDetailFileViewModel appDetail in viewModel.DetailFileList)
                        {
                            appDetail.IsCheck = (bool)itemCheckBox.IsChecked;
                        }

                        //  选中状态
                        if (curScanAppFileList.First() != null && curScanAppFileList.First().AppInfo != null)
                        {
                            foreach (AppDetailFile file in curScanAppFileList.First().AppInfo.AppDetailList)
                            {
                                file.IsCheck = (bool)itemCheckBox.IsChecked;
                            }

                            // 更新app的size
                            if ((bool)itemCheckBox.IsChecked == true)
                            {
                                // A checked app counts its whole JunkFileSize toward cleaning and
                                // an unchecked one counts 0.
                                curScanAppFileList.First().FileSize = curScanAppFileList.First().JunkFileSize;

                            }
                            else
                            {
                                curScanAppFileList.First().FileSize = 0;

                            }
                        }
                    }
                }

                // The app header is derived from all apps: with 3 apps and 2 checked the count 2
                // is neither 3 nor 0, so IsChecked becomes null, the indeterminate state.
                IEnumerable<ScanAppFileViewModel> allScanAppFileList = viewModel.ScanAppFileList.Where(a => a.IsCheck == true);
                if (allScanAppFileList != null && allScanAppFileList.Count() == viewModel.ScanAppFileList.Count)
                {
                    this._appCheckbox.IsChecked = true;

                }
                else if (allScanAppFileList.Count() > 0)
                {
                    this._appCheckbox.IsChecked = null;
                }
                else
                {
                    this._appCheckbox.IsChecked = false;
                }

                if (viewModel.ParentItemVM != null)
                {
                    if (allScanAppFileList != null && allScanAppFileList.Count() > 0)
                    {
                        // The parent's clean size is the sum of FileSize over checked apps, which
                        // the branch above has just set to either JunkFileSize or 0.
                        viewModel.ParentItemVM.CleanFileSize = allScanAppFileList.Sum(a => a.FileSize);
                    }
                    else
                    {
                        viewModel.ParentItemVM.CleanFileSize = 0;
                    }
                    // The parent takes the app header's three-state
                    // value.
                    viewModel.ParentItemVM.IsCheck = this._appCheckbox.IsChecked;
                }
            }
        }


        /// <summary>
        /// Captures the app header check box, hands it to the view model and sets it from
        /// ParentItemVM.IsCheck.
        /// </summary>
        private void allCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            AppDetailViewModel viewModel = this.DataContext as AppDetailViewModel;
            
            this._appCheckbox = sender as CheckBox;
            
            viewModel._allCheckBox = this._appCheckbox ;
            
            viewModel._allCheckBox.IsChecked = viewModel.ParentItemVM.IsCheck;
        }

        /* Choose All of the Check box  */
        private void allCheckBox_Click(object sender, RoutedEventArgs e)
        {
            AppDetailViewModel viewModel = this.DataContext as AppDetailViewModel;
            // Applies the header state to every detail row, every app and every AppDetailFile
            // model, so rows not shown in appInfo are updated too.
            if (viewModel != null && viewModel.ScanAppFileList != null && viewModel.ScanAppFileList.Count > 0)
            {
                //下面列表全部勾选
                CheckBox headercheckBox = (sender as CheckBox);
                if (viewModel.DetailFileList != null && viewModel.DetailFileList.Count > 0)
                {
                    foreach (AppDetailFileViewModel appDetail in viewModel.DetailFileList)
                    {
                        appDetail.IsCheck = headercheckBox.IsChecked;
                    }
                }

                //app所有item 勾选设置
                foreach (ScanAppFileViewModel item in viewModel.ScanAppFileList)
                {
                    //设置app 列表选中
                    item.IsCheck = (bool)headercheckBox.IsChecked;

                    //设置 每个scanAppFile 下的file列表选中
                    if (item.AppInfo != null && item.AppInfo.AppDetailList != null)
                    {
                        foreach (AppDetailFile file in item.AppInfo.AppDetailList)
                        {
                            file.IsCheck = headercheckBox.IsChecked;
                        }
                    }
                }

                //修改detail列表 checkbox
                if (null != _detailCheckbox)
                {
                    // Keeps the detail header in step with the app header.
                    _detailCheckbox.IsChecked = headercheckBox.IsChecked;
                }

                if (viewModel.ParentItemVM != null)
                {
                    if (headercheckBox.IsChecked == true)
                    {
                        // Checked means every app counts toward cleaning, with the size taken from
                        // StatisticsScanAppsSize; unchecked clears both totals.
                        viewModel.ParentItemVM.CleanFileCount = viewModel.ScanAppFileList.Count;
                        viewModel.ParentItemVM.CleanFileSize = viewModel.StatisticsScanAppsSize();
                    }
                    else
                    {
                        viewModel.ParentItemVM.CleanFileSize = 0;
                        viewModel.ParentItemVM.CleanFileCount = 0;
                    }

                    viewModel.ParentItemVM.IsCheck = headercheckBox.IsChecked;

                }
            }
        }

        #endregion 全选框事件

        #region 文本内容相关事件



        /// <summary>
        /// Despite its name, this handler fills txtTotalSize; txtSize_Loaded_1 fills txtSize.
        /// </summary>
        private void txtSize_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtTotalSize = sender as TextBlock;
        }

        private void txtApp_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtApp = sender as TextBlock;
        }

        private void txtName_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtName = sender as TextBlock;
        }

        private void txtSize_Loaded_1(object sender, RoutedEventArgs e)
        {
            this.txtSize = sender as TextBlock;
        }

        #endregion 文本内容相关事件

        #region 详细列表文件排序相关

        /// <summary>
        /// Clears any earlier sort so only the FileSize key applies, then flips the header's
        /// direction string. Any value other than "Ascending", including an unset one, leads to an
        /// ascending sort, so the first click sorts ascending and the next one sorts descending.
        /// </summary>
        private void ListHeaderButton_Click(object sender, RoutedEventArgs e)
        {
            if (appInfo.Items != null && appInfo.Items.Count > 0)
            {
                if (appInfo.Items.SortDescriptions != null)
                {
                    appInfo.Items.SortDescriptions.Clear();
                }

                ListHeaderButton header = sender as ListHeaderButton;

                if (header.SortDirectionVal == SortDirection.Ascending.ToString())
                {
                    header.SortDirectionVal = SortDirection.Descending.ToString();
                    appInfo.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("FileSize", System.ComponentModel.ListSortDirection.Descending));
                }
                else
                {
                    header.SortDirectionVal = SortDirection.Ascending.ToString();
                    appInfo.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("FileSize", System.ComponentModel.ListSortDirection.Ascending));
                }
            }
        }

        #endregion 详细列表文件排序相关

        /// <summary>
        /// Applies the same FileSize sort toggle to the appName list, using the direction stored on
        /// the clicked header.
        /// </summary>
        private void appSizeSort_Click(object sender, RoutedEventArgs e)
        {
            if (appName.Items != null && appName.Items.Count > 0)
            {
                if (appName.Items.SortDescriptions != null)
                {
                    appName.Items.SortDescriptions.Clear();
                }

                ListHeaderButton header = sender as ListHeaderButton;

                if (header.SortDirectionVal == SortDirection.Ascending.ToString())
                {
                    header.SortDirectionVal = SortDirection.Descending.ToString();
                    appName.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("FileSize", System.ComponentModel.ListSortDirection.Descending));
                }
                else
                {
                    header.SortDirectionVal = SortDirection.Ascending.ToString();
                    appName.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("FileSize", System.ComponentModel.ListSortDirection.Ascending));
                }
            }
        }
    }


}
