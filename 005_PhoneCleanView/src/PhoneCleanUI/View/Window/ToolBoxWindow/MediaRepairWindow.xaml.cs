/*
 * Code-behind for the media repair tool window. A single drop shadow on MainPanel is reused, with
 * a larger blur while the window is active. On load, the window hands itself and a WaitViewModel
 * to the bound MediaRepairViewModel, then asks it to read device media info. Checkbox clicks are
 * forwarded to the view model: one sets all items from the base checkbox, the other refreshes the
 * base checkbox after an item changes.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using System.Windows.Media;
using System.Windows.Media.Effects;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.Window.ToolBoxViewModel;

namespace PhoneCleanUI.View.Window.ToolBoxWindow
{
    /// <summary>
    /// MediaRepairWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MediaRepairWindow
    {
        private DropShadowEffect shadowEffect;
        public MediaRepairWindow()
        {
            InitializeComponent();
            shadowEffect = new DropShadowEffect();
            shadowEffect.Color = Colors.Black;
            shadowEffect.BlurRadius = 13D;
            // A zero depth centres the shadow under the panel, so it shows as an even glow on all
            // sides.
            shadowEffect.ShadowDepth = 0D;
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            shadowEffect.BlurRadius = 8D;
            MainPanel.Effect = shadowEffect;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            shadowEffect.BlurRadius = 13D;
            MainPanel.Effect = shadowEffect;
        }

        /// <summary>
        /// Presses whose original source is an Image or Grid do not start a drag; any other element
        /// in the header does.
        /// </summary>
        private void HeadPanel_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var element = e.OriginalSource;
            if (
                ((element is Image) == false) &&
                ((element is Grid) == false)
                )

            {
                DragMove();
            }
        }

        //最小化按钮
        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            // This minimizes the main window held by WindowObjectManage, not this window, and does
            // nothing if none is registered.
            var wo = WindowObjectManage.CreateInstence();
            if (null != wo.MainWindowObject)
            {
                wo.MainWindowObject.WindowState = WindowState.Minimized;
            }
        }

        //关闭按钮
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MediaRepairViewModel vm = DataContext as MediaRepairViewModel;
            if (vm != null)
            {
                // The window reference and WaitViewModel are set before ReadDeviceMediaInfo runs,
                // so the read can use them.
                vm._mediaRepairWindow = this;
                vm.WaitVM = new WaitViewModel(this);
                vm.ReadDeviceMediaInfo();
            }
        }

        /// <summary>
        /// While BaseCheckedMethod runs, this flag makes any nested call back into CheckBox_Click
        /// return without doing anything.
        /// </summary>
        private bool _isClicked = false;
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (!_isClicked)
            {
                _isClicked = true;

                var checkbox = sender as CheckBox;
                var vm = DataContext as MediaRepairViewModel;
                if (vm != null) vm.BaseCheckedMethod((bool)checkbox.IsChecked);

                _isClicked = false;
            }
        }

        private void CheckBox_Click_1(object sender, RoutedEventArgs e)
        {
            MediaRepairViewModel vm = DataContext as MediaRepairViewModel;
            if (vm != null) vm.UpdateBaseCheckbox();
        }
    }
}
