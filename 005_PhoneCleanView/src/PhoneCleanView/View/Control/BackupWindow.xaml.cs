/*
 * Backup progress window. On load it hands itself to its BackUpViewModel, starts the device backup
 * and begins an endless sliding animation on panelProgress. While the backup runs, the view model
 * can call MoveProgressAnimation to widen progressBorder and StopAnimation to halt the slide. The
 * _storyboard field is shared by StartAnimation and StopAnimation. The DataContext must already be
 * a BackUpViewModel when Loaded fires.
 */
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace PhoneCleanView.View.Control
{
    /// <summary>
    /// BackupWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BackupWindow : Window
    {
        Storyboard _storyboard = new Storyboard();

        public BackupWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only grows the bar. A value below the border's current rendered width is ignored, so
        /// progress never moves backward. With an ActualWidth of 120, a call with 100 does nothing
        /// and a call with 150 sets Width to 150.
        /// </summary>
        public void MoveProgressAnimation(double toValue)
        {
            if (toValue >= this.progressBorder.ActualWidth)
            {
                this.progressBorder.Width = toValue;

            }

        }

      

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            BackUpViewModel viewModel = this.DataContext as BackUpViewModel;
            // The view model receives the window before the backup starts, so its progress and
            // stop calls can reach this window.
            viewModel._backupWindow = this;
            viewModel.BackUpDevice();

            StartAnimation();
        }

        void StartAnimation()
        {

            // Slides the panel from a left margin of -330 to 0 over 12 seconds. It then jumps back
            // to -330 and repeats until StopAnimation removes the storyboard.
            ThicknessAnimation animation = new ThicknessAnimation();
            animation.From =new Thickness (-330,0,0,0);
            animation.To = new Thickness(0);
            animation.Duration = TimeSpan.FromSeconds(12);
            Storyboard.SetTarget(animation, this.panelProgress);
            Storyboard.SetTargetProperty(animation, new PropertyPath(WrapPanel.MarginProperty));
            _storyboard.Children.Add(animation);
            _storyboard.RepeatBehavior = RepeatBehavior.Forever; 
            this.panelProgress.BeginStoryboard(_storyboard);
        }

        public void StopAnimation()
        {
            if (_storyboard != null)
            {
                try
                {
                    // Pause and Remove use the same panelProgress the storyboard was begun on.
                    // Exceptions are swallowed, so stopping never throws. The field ends as null,
                    // so a second call skips this block.
                    _storyboard.Pause(this.panelProgress);
                    _storyboard.Remove(this.panelProgress);
                    _storyboard = new Storyboard();
                    _storyboard = null;
                }
                catch
                { }
            }
        }

        private void CloseBackupWindow_Click(object sender, RoutedEventArgs e)
        {
            // When the window was opened with ShowDialog, the caller gets false as the dialog
            // result.
            this.DialogResult = false;

            this.Close();
        }

      

        private void MainPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
