/*
 * Loops a progress animation. On Loaded, panelProgress slides its left margin from -330 to 0 over
 * 12 seconds and repeats this forever. On Unloaded, the storyboard is paused, removed from the
 * panel and dropped.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
namespace PhoneCleanView.View.Control
{
    /// <summary>
    /// Interaction logic for CleanControl.xaml
    /// </summary>
    public partial class CleanControl : UserControl
    {
        private Storyboard _storyboard;
        public CleanControl()
        {
            InitializeComponent();

        }

        /// <summary>
        /// A storyboard left over from an earlier call keeps its children, and this call adds one
        /// more; Unloaded nulls the field, so the next Loaded starts with a fresh one.
        /// </summary>
        private void StartAnimation()
        {
            if (null == _storyboard)
            {
                _storyboard = new Storyboard();
            }

            ThicknessAnimation animation = new ThicknessAnimation();
            animation.From = new Thickness(-330, 0, 0, 0);
            animation.To = new Thickness(0);
            animation.Duration = TimeSpan.FromSeconds(12);
            Storyboard.SetTarget(animation, panelProgress);
            Storyboard.SetTargetProperty(animation, new PropertyPath(Border.MarginProperty));
            _storyboard.Children.Add(animation);
            _storyboard.RepeatBehavior = RepeatBehavior.Forever;
            // The final true makes the storyboard controllable, which the Pause and Remove calls
            // in Unloaded need in order to act on the panel.
            panelProgress.BeginStoryboard(_storyboard, HandoffBehavior.SnapshotAndReplace, true);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            StartAnimation();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
 
            if (_storyboard != null)
            {
                try
                {
                    // 该参数指定一个命名空间以访问动画所应用到的对象。
                    _storyboard.Pause(panelProgress);
                    _storyboard.Remove(panelProgress);
                    _storyboard = null;
                }
                catch { }
            }
        }

    }
}
