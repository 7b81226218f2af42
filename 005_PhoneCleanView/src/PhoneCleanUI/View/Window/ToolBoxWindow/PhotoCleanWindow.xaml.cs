/*
 * Code-behind for a photo cleaning window that hands its work to the PhotoCleanViewModel found in
 * DataContext. On load it gives the view model this window and a WaitViewModel, then asks it to
 * load photo data. Checkbox clicks are forwarded to the view model, and closing asks it to delete
 * its photo SQLite database. One DropShadowEffect on MainPanel is reused, with a wider blur while
 * the window is active.
 */
using PhoneCleanUI.Controls;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.Window.ToolBoxViewModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;


namespace PhoneCleanUI.View.Window.ToolBoxWindow
{
    /// <summary>
    /// PhotoCleanWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PhotoCleanWindow : System.Windows.Window
    {
        /// <summary>
        /// Built once in the constructor; the activation handlers only change BlurRadius and
        /// reassign it.
        /// </summary>
        private DropShadowEffect shadowEffect;
        public PhotoCleanWindow()
        {
            InitializeComponent();
            shadowEffect = new DropShadowEffect();
            shadowEffect.Color = Colors.Black;
            shadowEffect.BlurRadius = 13;
            // A depth of 0 spreads the shadow evenly around the panel rather than offsetting it.
            shadowEffect.ShadowDepth = 0;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PhotoCleanViewModel photoCleanViewModel = this.DataContext as PhotoCleanViewModel;
            if (photoCleanViewModel != null)
            {
                // The window and the wait view model are set before LoadPhotoData runs, so loading
                // can use them.
                photoCleanViewModel._photoCleanWindow = this;
                photoCleanViewModel.WaitVM = new WaitViewModel(this);
                photoCleanViewModel.LoadPhotoData();
            }
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Inactive windows get a blur of 8, against 13 when active.
            shadowEffect.BlurRadius = 8;
            this.MainPanel.Effect = shadowEffect;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            shadowEffect.BlurRadius = 13;
            this.MainPanel.Effect = shadowEffect;
        }

        private void HeadPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            object target = e.OriginalSource;
            // OriginalSource is the innermost element that was hit, so presses on an Image or Grid
            // do not start a drag.
            if (!(target is Image) && !(target is Grid))
            {
                this.DragMove();
            }
        }

        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            // Minimizes the main window held by WindowObjectManage, not this window, and does
            // nothing when MainWindowObject is null.
            WindowObjectManage manage = WindowObjectManage.CreateInstence();
            if (manage.MainWindowObject != null)
            {
                manage.MainWindowObject.WindowState = System.Windows.WindowState.Minimized;
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 复选框点击事件
        /// </summary>
        private void BaseCheckox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            PhotoCleanViewModel photoCleanViewModel = this.DataContext as PhotoCleanViewModel;
            if (photoCleanViewModel != null)
            {
                // Forwards the header checkbox's new checked state to the view model.
                photoCleanViewModel.BaseCheckedMethod(checkbox.IsChecked.Value);
            }
        }

        /// <summary>
        /// 列表checkbox点击事件
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            PhotoCleanViewModel photoCleanViewModel = this.DataContext as PhotoCleanViewModel;
            if (photoCleanViewModel != null)
            {
                // A row checkbox changed, so the view model is asked to update the header
                // checkbox.
                photoCleanViewModel.UpdateBaseCheckbox();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            PhotoCleanViewModel photoCleanViewModel = this.DataContext as PhotoCleanViewModel;
            if (photoCleanViewModel != null)
            {
                // Runs on every close, including through CloseBtn, and the close is never
                // cancelled here.
                photoCleanViewModel.DeletePhotosSqliteDataBase();
            }
        }
    }
}
