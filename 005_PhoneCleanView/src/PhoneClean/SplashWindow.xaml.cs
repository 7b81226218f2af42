/*
 * Displays the version and release time, fades the splash in over half a second, and after three
 * seconds fades it out; when that fade ends it opens the main window with a new view model and
 * closes itself. Control runs from Window_Loaded to OnTick to the animation's Completed handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using PhoneClean.ViewModel;
using ToolsHelper.RegisterInfo;
using System.Windows.Threading;


namespace PhoneClean
{
    /// <summary>
    /// SplashWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SplashWindow : Window
    {
        private DispatcherTimer timer = new DispatcherTimer();

        public SplashWindow()
        {
            InitializeComponent();
            SoftwareInfo info = SoftwareInfo.getInstence();
            txtVersion.Text = info.ProgramBaseInfo.AppVersion;
            txtReleaseDate.Text = info.ReleaseTime;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            DoubleAnimation daImage = new DoubleAnimation(0.0, 1.0, new Duration(TimeSpan.FromSeconds(0.5)));
            SplashBorder.BeginAnimation(StackPanel.OpacityProperty, daImage);
            timer.Tick += OnTick;
            // The three seconds are counted from Start, so the half-second fade-in plays within
            // them.
            timer.Interval = TimeSpan.FromSeconds(3);
            timer.Start();
        }

        private void OnTick(object sender, EventArgs e)
        {

            // Stopping first makes this run once; otherwise each further three-second tick would
            // start another fade-out and open another main window.
            timer.Stop();

            DoubleAnimation daImage = new DoubleAnimation(1.0, 0.0, new Duration(TimeSpan.FromSeconds(0.5)));
            daImage.Completed += OpacityAnimation_Completed;
            SplashBorder.BeginAnimation(StackPanel.OpacityProperty, daImage);
        }

        private void OpacityAnimation_Completed(object sender, EventArgs e)
        {

            MainWindow win = new MainWindow();

            MainWindowViewModel viewModel = new MainWindowViewModel();
            win.DataContext = viewModel;
            win.Show();

            this.Close();
        }
    }
}
