/*
 * Drives an AppShrinkViewModel taken from the DataContext for the app-shrink tool window. On load
 * it gives the view model the DetailPanel as its animation target and a WaitViewModel for this
 * window, then starts the scan. The checkbox handlers keep the select-all, per-app and per-file
 * check states in step through calls on the view model. Double-clicking an app that has files
 * opens its details, and the shrink button shrinks the checked apps. A shared black drop shadow
 * around MainPanel has a wider blur while the window is active and a narrower one while it is
 * inactive.
 */
using PhoneCleanUI.Controls;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.Window.ToolBoxViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace PhoneCleanUI.View.Window.ToolBoxWindow
{
    /// <summary>
    /// AppShrinkWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AppShrinkWindow : System.Windows.Window
    {

        #region 变量
        /// <summary>
        /// A single effect is reused: the activation handlers only change its BlurRadius and assign
        /// it again.
        /// </summary>
        System.Windows.Media.Effects.DropShadowEffect shadowEffect;
        private bool _isClicked = false;
        #endregion

        #region 构造
        public AppShrinkWindow()
        {
            InitializeComponent();
            this.shadowEffect = new System.Windows.Media.Effects.DropShadowEffect();
            this.shadowEffect.Color = Colors.Black;
            this.shadowEffect.BlurRadius = 13;
            // Depth 0 puts the shadow evenly on all sides, as a halo, and does not offset it.
            this.shadowEffect.ShadowDepth = 0;
        }
        #endregion

        #region Event Methods
        private void Window_Deactivated(object sender, EventArgs e)
        {
            this.shadowEffect.BlurRadius = 8;
            this.MainPanel.Effect = this.shadowEffect;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            this.shadowEffect.BlurRadius = 13;
            this.MainPanel.Effect = this.shadowEffect;
        }

        private void HeadPanel_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            object source = e.OriginalSource;
            // A press whose original source is an Image or a Grid returns without dragging. Any
            // other press starts DragMove, which is valid here because the left button is down.
            if (source is System.Windows.Controls.Image
                || source is System.Windows.Controls.Grid)
            {
                return;
            }
            this.DragMove();
        }

        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            // Minimizes the main application window, not this one. If no main window is
            // registered, nothing happens.
            WindowObjectManage mgr = WindowObjectManage.CreateInstence();
            if (null != mgr.MainWindowObject)
            {
                mgr.MainWindowObject.WindowState = WindowState.Minimized;
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AppShrinkViewModel dataModel = this.DataContext as AppShrinkViewModel;
            if (null != dataModel)
            {
                // Both values are set before ScanAppShrink so that they are already in place when
                // the scan starts.
                dataModel.AnimationPanel = DetailPanel;
                dataModel.WaitVM = new WaitViewModel(this);
                dataModel.ScanAppShrink();
            }
        }
        /// <summary>
        /// 处理全选、取消选择
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // A re-entry guard: a nested click that arrives while BaseCheckboxMethod runs is
            // ignored.
            if (!this._isClicked)
            {
                this._isClicked = true;
                CheckBox cbx = sender as CheckBox;
                AppShrinkViewModel dataModel = this.DataContext as AppShrinkViewModel;
                if (null != dataModel)
                {
                    dataModel.BaseCheckboxMethod(cbx.IsChecked.Value);
                }
                this._isClicked = false;
            }
        }

        private void CheckBox_Click_1(object sender, RoutedEventArgs e)
        {
            CheckBox cbx = sender as CheckBox;
            // A null (indeterminate) state is changed to false, so a per-app box stays two-state.
            if (!cbx.IsChecked.HasValue)
            {
                cbx.IsChecked = false;
            }
            AppShrinkViewModel dataModel = this.DataContext as AppShrinkViewModel;
            if (null != dataModel)
            {
                // After one app changes, the view model recomputes the select-all box from the app
                // states.
                dataModel.UpdateBaseCheckBoxState();
            }
        }

        private void InnerBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                Border titleBorder = sender as Border;
                AppShrinkDataModel appModel = titleBorder.DataContext as AppShrinkDataModel;
                // Apps with no files (FileCount 0) are ignored, so there are no empty detail
                // views.
                if (null != appModel && appModel.FileCount > 0)
                {
                    AppShrinkViewModel dataModel = this.DataContext as AppShrinkViewModel;
                    dataModel.DetailsAppShrinkMethod(appModel.AppKey);
                }
            }
        }

        /// <summary>
        /// A file ticked in the detail list sets its app's check state, then the select-all box.
        /// </summary>
        private void DetailCheckBox_Click(object sender, RoutedEventArgs e)
        {
            AppShrinkViewModel dataModel = this.DataContext as AppShrinkViewModel;
            // The click changes nothing unless both the view model and its DetailVM exist.
            if (null != dataModel && null != dataModel.DetailVM)
            {
                dataModel.DetailVM.UpdateCheckBoxState();
                dataModel.UpdateBaseCheckBoxState();
            }
        }

        private void ShrinkBtn_Click(object sender, RoutedEventArgs e)
        {
            AppShrinkViewModel dataModel = this.DataContext as AppShrinkViewModel;
            if (null != dataModel)
            {
                // Shrinks only the apps that are currently checked in the view model.
                dataModel.ShrinkCheckedApps();
            }
        }
        #endregion
    }
}
