/*
 * Code-behind for the recording tool window. It shares the same shadow, drag and minimize handling
 * as the other toolbox windows. On load, the window gives the RecordingViewModel a parent-window
 * reference and a WaitViewModel tied to itself, then starts reading voice memo data. Two checkbox
 * handlers forward clicks to the view model: one applies the base checkbox's state, the other
 * reports that an item's check changed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.Window.ToolBoxViewModel;

namespace PhoneCleanUI.View.Window.ToolBoxWindow
{
    /// <summary>
    /// RecordingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RecordingWindow
    {
        private DropShadowEffect shadowEffect;
        public RecordingWindow()
        {
            InitializeComponent();
            shadowEffect = new DropShadowEffect();
            shadowEffect.Color = Colors.Black;
            shadowEffect.BlurRadius = 13D;
            // The blur is 13 while the window is active and 8 while it is inactive. ShadowDepth 0
            // keeps the shadow centred.
            shadowEffect.ShadowDepth = 0D;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as RecordingViewModel;
            if (vm != null)
            {
                // These must be assigned before VoiceMemosDataRead, which runs immediately
                // afterward in the same handler.
                vm.parentWindow = this; 
                vm.WaitVM = new WaitViewModel(this);
                vm.VoiceMemosDataRead();
            }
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
        /// Drags the window only when the click did not land on an Image or a Grid.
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

        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            // Minimizes the main application window obtained from WindowObjectManage, and does
            // nothing when it is null.
            var wo = WindowObjectManage.CreateInstence();
            if (null != wo.MainWindowObject)
            {
                wo.MainWindowObject.WindowState = WindowState.Minimized;
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BaseCheckox_Click(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            var vm = DataContext as RecordingViewModel;
            // The base checkbox's current checked state is passed to the view model on every
            // click.
            if (vm != null) vm.BaseCheckedMethod((bool)checkbox.IsChecked);
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            RecordingViewModel vm = DataContext as RecordingViewModel;
            // Called for item checkboxes so the view model can react to the change.
            if (vm != null) vm.OnChangageChecked();
        }
    }
}
