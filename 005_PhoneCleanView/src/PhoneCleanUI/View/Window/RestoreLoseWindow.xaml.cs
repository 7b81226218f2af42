/*
 * Hosts the window that restores lost files. The constructor sets the title and window name. On
 * load, the window hands itself to its RestoreLoseViewModel and starts the restore on a background
 * thread. The rest is UI behaviour: header dragging, closing, and shadows that change with focus.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.Window;

namespace PhoneCleanUI.View.Window
{
    /// <summary>
    /// Interaction logic for RestoreLoseWindow.xaml
    /// </summary>
    public partial class RestoreLoseWindow
    {
        public RestoreLoseWindow()
        {
            InitializeComponent();
            SetWindowTitle();
        }

        private void SetWindowTitle()
        {
            string titleStr = ToolsHelpeView.GetWindowTitle();
            lblTitle.Content = titleStr;
            // The header label and the window title share one string, so the taskbar and the
            // header match.
            Title = titleStr;
            Name = WindowsNameEnum.RestoreWindow.ToString();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var winModel = DataContext as RestoreLoseViewModel;
            // If DataContext is not a RestoreLoseViewModel, no restore starts and the window
            // simply stays open.
            if (winModel != null)
            {
                // The view model closes this window once the lost files are back.
                winModel.RestoreLoseObject = this;
                // A separate thread keeps the UI responsive while files are restored; it is not
                // joined, so Loaded returns at once.
                var thread = new Thread(() => winModel.StartRestoreLoseFiles());
                thread.Start();
            }
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Blur 5 when inactive versus 8 when active gives a visual focus cue.
            var dsf = new System.Windows.Media.Effects.DropShadowEffect
                          {
                              Color = Colors.Black,
                              BlurRadius = 5,
                              ShadowDepth = 0
                          };
            MainPanel.Effect = dsf;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            var dsf = new System.Windows.Media.Effects.DropShadowEffect
                          {
                              Color = Colors.Black,
                              BlurRadius = 8,
                              ShadowDepth = 0
                          };
            MainPanel.Effect = dsf;
        }

        private void HeadStackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be down, which this handler's event guarantees.
            DragMove();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
