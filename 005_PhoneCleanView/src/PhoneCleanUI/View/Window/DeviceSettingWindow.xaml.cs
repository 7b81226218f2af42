/*
 * Code-behind for a borderless device settings window. The constructor sets the displayed title
 * and window title from a shared helper, and names the window after an enum member. On load, the
 * main panel grows from zero to full size. The header drags the window and the close button closes
 * it. On closing, the bound SettingViewModel saves app and backup settings before its data is
 * cleared.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.View.Window
{
    /// <summary>
    /// DeviceSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceSettingWindow
    {
        public DeviceSettingWindow()
        {
            InitializeComponent();

            var lbltext = ToolsHelpeView.GetWindowTitle();
            lblTitle.Content = lbltext;
            this.Title = lbltext;
            // The Name is the enum member's text, "DeviceSettingWindow".
            this.Name = WindowsNameEnum.DeviceSettingWindow.ToString();
        }

        private void HeadStackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void CloseBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            BeginWindowLoadAnimation();
        }

        private void BeginWindowLoadAnimation()
        {
            // Storyboard.SetTargetName resolves names within MainPanel's name scope, so the panel
            // is registered under the target name first.
            MainPanel.RegisterName("windowAnimation", MainPanel);

            // Both animations run together in the one storyboard, taking width from 0 to 674 and
            // height from 0 to 412 over 0.2 seconds.
            DoubleAnimation windowWidthAnimation = new DoubleAnimation(0, 674, new Duration(TimeSpan.FromSeconds(0.2)));
            Storyboard.SetTargetName(windowWidthAnimation, "windowAnimation");
            Storyboard.SetTargetProperty(windowWidthAnimation, new PropertyPath(WidthProperty));

            DoubleAnimation windowHeightAnimation = new DoubleAnimation(0, 412, new Duration(TimeSpan.FromSeconds(0.2)));
            Storyboard.SetTargetName(windowHeightAnimation, "windowAnimation");
            Storyboard.SetTargetProperty(windowHeightAnimation, new PropertyPath(HeightProperty));

            Storyboard sb = new Storyboard();
            sb.Children.Add(windowWidthAnimation);
            sb.Children.Add(windowHeightAnimation);

            // Passing true makes the storyboard controllable. Targets are resolved when Begin is
            // called, so the name can be removed right afterward.
            sb.Begin(MainPanel, true);
            MainPanel.UnregisterName("windowAnimation");
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            var vm = DataContext as ViewModel.Window.SettingViewModel;
            if (vm != null)
            {
                // Both settings are recorded before CleanData, so the current values are saved
                // before the view model's data is cleared.
                vm.RecordAppSettingContent();
                vm.RecordBackupSettingContent();
                vm.CleanData();
            }
        }
    }
}
