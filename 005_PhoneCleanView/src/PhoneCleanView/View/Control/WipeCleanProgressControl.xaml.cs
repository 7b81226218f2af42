/*
 * Drives a wipe-progress view. On Loaded it hands itself to its WipeCleanProgressViewModel, starts
 * the cleaning, and loops a 12-second slide of panelProgress from 330 units left into place.
 * StopAnimation and RemoveProgressAnimation are public, so other code can end the animations while
 * the control stays loaded.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using PhoneCleanView.ViewModel.Control;

namespace PhoneCleanView.View.Control
{
    /// <summary>
    /// WipeCleanProgressControl.xaml 的交互逻辑
    /// </summary>
    public partial class WipeCleanProgressControl : UserControl
    {
        /// <summary>
        /// Storyboard for progressBorder that RemoveProgressAnimation removes; while it is null,
        /// that method does nothing.
        /// </summary>
        System.Windows.Media.Animation.Storyboard processBar_storyboard = null;
        /// <summary>
        /// Looping storyboard for panelProgress; StopAnimation sets it to null, so a second stop
        /// does nothing.
        /// </summary>
        private System.Windows.Media.Animation.Storyboard _storyboard = new System.Windows.Media.Animation.Storyboard();
        public WipeCleanProgressControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model gets this instance before StartClean is called, so it can reach the
            // control during cleaning; without such a DataContext, only the animation starts.
            WipeCleanProgressViewModel viewModel = this.DataContext as WipeCleanProgressViewModel;
            if (viewModel != null)
            {
                viewModel.wipeCleanControlInstance = this;
                viewModel.StartClean();
            }
            StartAnimation();
        }

        private void StartAnimation()
        {
            System.Windows.Media.Animation.ThicknessAnimation _moveAnimation = new System.Windows.Media.Animation.ThicknessAnimation();
            // Slides panelProgress from left margin -330 to 0 over 12 s, then jumps back and
            // repeats forever.
            _moveAnimation.From = new Thickness(-330, 0, 0, 0);
            _moveAnimation.To = new Thickness(0);
            _moveAnimation.Duration = TimeSpan.FromSeconds(12);
            System.Windows.Media.Animation.Storyboard.SetTarget(_moveAnimation, panelProgress);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(_moveAnimation, new PropertyPath(WipeCleanProgressControl.MarginProperty));
            _storyboard.Children.Add(_moveAnimation);
            _storyboard.RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever;
            // Begun as controllable (true) on panelProgress, which the Pause and Remove calls in
            // StopAnimation require.
            _storyboard.Begin(panelProgress, true);
        }

        public void StopAnimation()
        {

            if (_storyboard != null)
            {
                try
                {
                    // Pause and Remove take the animated margin off panelProgress; any exception
                    // from them is swallowed, so stopping never throws to the caller.
                    _storyboard.Pause(panelProgress);
                    _storyboard.Remove(panelProgress);
                    _storyboard = new System.Windows.Media.Animation.Storyboard();
                    _storyboard = null;
                }
                catch
                {

                }
            }
        }

        public void RemoveProgressAnimation()
        {
            if (processBar_storyboard != null)
            {
                // Clearing the field makes later calls do nothing.
                processBar_storyboard.Remove(progressBorder);
                processBar_storyboard = null;
            }
        }
    }
}
