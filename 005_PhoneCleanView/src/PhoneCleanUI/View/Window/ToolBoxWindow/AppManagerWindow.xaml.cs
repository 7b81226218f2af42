/*
 * Code-behind for a borderless app-management window. On load it attaches a WaitViewModel and asks
 * its AppManagerViewModel to load apps. After that it forwards uninstall, reinstall and checkbox
 * clicks to the view model, passing the row's AppInfo where one is needed. A single drop shadow
 * changes blur with activation, and minimizing acts on the main window held by WindowObjectManage.
 * Every view-model call is skipped when DataContext is not an AppManagerViewModel.
 */
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.Window.ToolBoxViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace PhoneCleanUI.View.Window.ToolBoxWindow
{
    /// <summary>
    /// AppManagerWindow.xaml 的交互逻辑
    /// </summary>

    public partial class AppManagerWindow : System.Windows.Window
    {

        /// <summary>
        /// One effect instance is shared; the activation handlers change only its blur radius and
        /// reassign it.
        /// </summary>
        private System.Windows.Media.Effects.DropShadowEffect shadowEffect;

        public AppManagerWindow()
        {
            InitializeComponent();
            shadowEffect = new DropShadowEffect();
            shadowEffect.Color = Colors.Black;
            shadowEffect.BlurRadius = 13;
            // Zero depth centres the shadow, so it spreads evenly around MainPanel.
            shadowEffect.ShadowDepth = 0; ;
        }

        //加载AppManagerViewModel
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AppManagerViewModel appmanagerViewModel = this.DataContext as AppManagerViewModel;
            if (appmanagerViewModel != null)
            {
                // WaitVM is attached before LoadApps is called.
                appmanagerViewModel.WaitVM = new WaitViewModel(this);
                appmanagerViewModel.LoadApps();
            }
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // The inactive window gets a tighter shadow (8) than the active one (13).
            shadowEffect.BlurRadius = 8;
            MainPanel.Effect = shadowEffect;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            shadowEffect.BlurRadius = 13;
            MainPanel.Effect = shadowEffect;
        }

        private void HeadPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var originalSource = e.OriginalSource;
            // Presses that land on an Image or a Grid do not start a drag, so header icons and
            // buttons keep their clicks. DragMove is valid here because this handler runs while
            // the left button is down.
            if (!(originalSource is Image)
                && !(originalSource is System.Windows.Controls.Grid))
            {
                DragMove();
            }
        }

        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            WindowObjectManage windowObjectManage = WindowObjectManage.CreateInstence();
            if (windowObjectManage.MainWindowObject != null)
            {
                // Minimizes the main window, not only this one.
                windowObjectManage.MainWindowObject.WindowState = WindowState.Minimized;
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            AppManagerViewModel appmanagerViewModel = this.DataContext as AppManagerViewModel;
            if (appmanagerViewModel != null)
            {
                appmanagerViewModel.CancelOperate();//点击关闭按钮时首先取消相应操作
            }

            // The window closes even when no view model is present.
            Close();
        }

        private void UninstallButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button uninstallButton = sender as System.Windows.Controls.Button;

            // Each row button's DataContext is that row's AppInfo; a click on a button without one
            // is ignored.
            AppInfo item = uninstallButton.DataContext as AppInfo;
            if (item != null)
            {
                AppManagerViewModel appmanagerViewModel = this.DataContext as AppManagerViewModel;
                if (appmanagerViewModel != null)
                {
                    appmanagerViewModel.UnistallSingleApp(item);
                }
            }
        }

        private void ReinstallButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button reinstallButton = sender as System.Windows.Controls.Button;

            AppInfo item = reinstallButton.DataContext as AppInfo;
            if (item != null)
            {
                AppManagerViewModel appmanagerViewModel = this.DataContext as AppManagerViewModel;
                if (appmanagerViewModel != null)
                {
                    appmanagerViewModel.ReistallSingleApp(item);
                }
            }
        }

        private void BaseCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox basecheckbox = sender as CheckBox;

            AppManagerViewModel appmanagerViewModel = this.DataContext as AppManagerViewModel;
            if (appmanagerViewModel != null)
            {
                // Passes the header checkbox's new checked state to the view model.
                appmanagerViewModel.BaseCheckboxMethod((bool)basecheckbox.IsChecked);
            }
        }

        private void itemCheckBox_Click(object sender, RoutedEventArgs e)
        {
            AppManagerViewModel appmanagerViewModel = this.DataContext as AppManagerViewModel;
            if (appmanagerViewModel != null)
            {
                // After any single item is toggled, the view model recomputes the header checkbox
                // state.
                appmanagerViewModel.UpdateBaseCheckBoxState();
            }
        }
    }
}
