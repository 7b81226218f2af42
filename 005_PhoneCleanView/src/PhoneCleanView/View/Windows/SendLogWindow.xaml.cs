/*
 * Log-sending window. It shows the shared application title, keeps the device name it was opened
 * for, and can be dragged or closed. On Loaded it gives its SendLogWinViewModel a reference to
 * itself, and skips that step when the DataContext is of another type. The shadow around
 * mainBorder is rebuilt whenever the window gains or loses focus.
 */
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace PhoneCleanView.View.Windows
{
    /// <summary>
    /// SendLogWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SendLogWindow : Window
    {
        /// <summary>
        /// Starts as a localized default text that the constructor replaces with its argument.
        /// </summary>
        string _deviceName = LangResManager.GetResourceValue("MainView_id_3");

        DropShadowEffect shadowEffect;

        public SendLogWindow(string deviceName)
        {
            InitializeComponent();

            string windTitle = ToolsHelperView.GetWindowTitle();
            // The same title string is shown in the custom title bar and used as the system window
            // title.
            this.window_Title.Text = windTitle;
            this.Title = windTitle;

            _deviceName = deviceName;

        }

        private void MoveSettingWin_Click(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
	
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SendLogWinViewModel viewModel = this.DataContext as SendLogWinViewModel;
            if (viewModel != null)
            {
                viewModel.sendLogWindow = this;
            }
        }
	
	
	    private void Window_Deactivated(object sender, EventArgs e)
        {
            // Inactive look: blur 15, no depth, opacity 0.4. The active look uses blur 20, depth
            // 0.2 and opacity 0.3. A new effect object replaces the old one each time.
            shadowEffect = new DropShadowEffect();
            shadowEffect.BlurRadius = 15;
            shadowEffect.Color = System.Windows.Media.Colors.Black;
            shadowEffect.ShadowDepth = 0;
            shadowEffect.Opacity = 0.4;
            this.mainBorder.Effect = shadowEffect;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            shadowEffect = new DropShadowEffect();
            shadowEffect.BlurRadius = 20;
            shadowEffect.Color = System.Windows.Media.Colors.Black;
            shadowEffect.ShadowDepth = 0.2;
            shadowEffect.Opacity = 0.3;
            this.mainBorder.Effect = shadowEffect;
        }
    }
}
