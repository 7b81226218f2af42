/*
 * Shows an endless sliding strip while a scan runs, plus a width-based progress bar. When loaded
 * it registers itself with its ScanProcessViewModel so the view model can call its public methods.
 * It then starts a storyboard that moves panelProgress from a left margin of -330 to 0 every 12
 * seconds, repeating forever. StopAnimation pauses and removes that storyboard and clears the
 * field, after which StartAnimation builds a new one.
 */
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using PhoneCleanView.ViewModel.Control;
using ToolsHelper.SysLog;

namespace PhoneCleanView.View.Control
{
    /// <summary>
    /// ScanProcessControl.xaml 的交互逻辑
    /// </summary>
    public partial class ScanProcessControl : UserControl
    {
        Storyboard processBar_storyboard;
        Storyboard _storyboard = new Storyboard();
        public ScanProcessControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast assumes the DataContext is a ScanProcessViewModel; any other value throws here.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ScanProcessViewModel).ScanProcessInstence = this;
            StartAnimation();
        }

        private void StartAnimation()
        {
            if (_storyboard == null)
            {
                _storyboard = new Storyboard();
            }
            ThicknessAnimation animation = new ThicknessAnimation();
            animation.From = new Thickness(-330, 0, 0, 0);
            animation.To = new Thickness(0, 0, 0, 0);
            animation.Duration = TimeSpan.FromSeconds(12.0);
            Storyboard.SetTarget(animation, panelProgress);
            Storyboard.SetTargetProperty(animation, new PropertyPath(FrameworkElement.MarginProperty));
            _storyboard.Children.Add(animation);
            _storyboard.RepeatBehavior = RepeatBehavior.Forever;
            // The controllable flag set to true is what lets StopAnimation later pause and remove
            // this storyboard on panelProgress.
            panelProgress.BeginStoryboard(_storyboard, HandoffBehavior.SnapshotAndReplace, true);
        }

        public void StopAnimation()
        {
            if (_storyboard != null)
            {
                try
                {
                    _storyboard.Pause(panelProgress);
                    _storyboard.Remove(panelProgress);
                    _storyboard = new Storyboard();
                    _storyboard = null;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// progress bar slide
        /// </summary>
        public void MoveProgressAnimation(double toValue)
        {
            // The bar only grows. A value at or above the current rendered width becomes the new
            // width, a value below 1 resets it to 0, and anything in between is ignored. With
            // ActualWidth 120: 150 sets 150, 80 leaves 120, 0.5 sets 0.
            if (toValue >= progressBorder.ActualWidth)
            {
                progressBorder.Width = toValue;
            }
            else
            {
                if (toValue < 1)
                {
                    progressBorder.Width = 0;
                }
            }  
        }

        /// <summary>
        /// Detaches processBar_storyboard from progressBorder if one is set, then clears the field
        /// so a second call does nothing.
        /// </summary>
        public void RemoveProgressAnimation()
        {
            if (processBar_storyboard != null)
            {
                processBar_storyboard.Remove(progressBorder);
                processBar_storyboard = null;
            }
        }

        public void StartProcessBarAnimation()
        {
        }

        public void StopProcessBarAnimation()
        {
        }
    }
}
