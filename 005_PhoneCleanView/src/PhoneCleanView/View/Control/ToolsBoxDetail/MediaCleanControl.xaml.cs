/*
 * Code-behind for a media clean list view, holding a MediaCleanViewModel from DataContext. On load
 * it starts a looping spin of a loading image and gives the view model a reference to this
 * control. A select-all check box and the IsChecked flags of MediaCleanDataList are kept in step
 * in both directions. The select-all box comes from CheckBox_Loaded, so that handler must run
 * before an item click updates it. The spin repeats every second until StopRenderTransform clears
 * isTransform and hides the image.
 */
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control.ToolsBoxDetail;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace PhoneCleanView.View.Control.ToolsBoxDetail
{
    /// <summary>
    /// MediaCleanControl.xaml 的交互逻辑
    /// </summary>
    public partial class MediaCleanControl : UserControl
    {
        /// <summary>
        /// Read when each spin run completes; true restarts the animation, false lets the loop end.
        /// </summary>
        public bool isTransform = true;
        /// <summary>
        /// 选择checkBox
        /// </summary>
        private CheckBox _checkBox;

        /// <summary>
        /// 加载图片旋转动画
        /// </summary>
        private Storyboard rotateStoryboard;
        
        public MediaCleanControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 媒体页面显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Completed fires only after the one-second run, so setting isTransform afterwards is
            // still in time for the restart check.
            StartRenderTransform();
            isTransform = true;
            LoadingImge.Visibility = System.Windows.Visibility.Visible; 
            //获取当前实例
            MediaCleanViewModel viewModel = this.DataContext as MediaCleanViewModel;
            if (viewModel != null)
            {
                // Lets the view model reach this control, for example its public
                // StopRenderTransform.
                viewModel.mediaCleanControl = this;
            }
        }

        /// <summary>
        /// 选择CheckBox显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            _checkBox = sender as CheckBox;
        }

        /// <summary>
        /// checkbox选中 or 不选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            MediaCleanViewModel viewModel = this.DataContext as MediaCleanViewModel;

            // Does nothing when there is no view model or the list is null or empty.
            if (viewModel != null && viewModel.MediaCleanDataList != null&&viewModel.MediaCleanDataList.Count>0)
            {
                // Only true checks all items; false and the indeterminate null both clear them
                // all.
                if ((sender as CheckBox).IsChecked == true)
                {
                    for (int i = 0; i < viewModel.MediaCleanDataList.Count; i++)
                    {
                        viewModel.MediaCleanDataList[i].IsChecked = true;
                    }
                }
                else
                {
                    for (int i = 0; i < viewModel.MediaCleanDataList.Count; i++)
                    {
                        viewModel.MediaCleanDataList[i].IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// CheckBox 全选 or 全不选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Click_1(object sender, RoutedEventArgs e)
        {
            MediaCleanViewModel viewModel = this.DataContext as MediaCleanViewModel;


            if (viewModel != null && viewModel.MediaCleanDataList != null && viewModel.MediaCleanDataList.Count > 0)
            {
                // Sets the select-all box from the number of checked items after an item is
                // clicked.
                int total = viewModel.MediaCleanDataList.Count();
                var list = viewModel.MediaCleanDataList.Where(d =>
                {
                    return d.IsChecked == true;
                });

                // For example, with 4 items: 4 checked gives true, 0 gives false, and 2 gives null
                // (indeterminate).
                if (list.Count() ==total)
                {
                    _checkBox.IsChecked = true;
                }
                else if (list.Count() == 0)
                {
                    _checkBox.IsChecked = false;
                }
                else
                {
                    _checkBox.IsChecked = null;
                }
            }
        }

        /// <summary>
        /// 加载图片旋转动画
        /// </summary>
        public void StartRenderTransform()
        {
            // Built once and reused on each restart; after StopRenderTransform nulls it, the next
            // start rebuilds it.
            if (null == rotateStoryboard)
            {
                rotateStoryboard = new Storyboard();
                // Each run rotates LoadingImge from 0 to 360 degrees over one second.
                DoubleAnimation rotateAnimation = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));
                Storyboard.SetTarget(rotateAnimation, LoadingImge);
                // Needs LoadingImge's RenderTransform to expose an Angle property.
                Storyboard.SetTargetProperty(rotateAnimation, new PropertyPath("RenderTransform.Angle"));
                rotateStoryboard.Children.Add(rotateAnimation);
                rotateStoryboard.Completed += rotateStoryboard_Completed;
                // Stop returns the angle to its base value after each run, so each restart begins
                // at 0.
                rotateStoryboard.FillBehavior = FillBehavior.Stop;
            }

            // Controllable (last argument true) so Remove can stop it later; SnapshotAndReplace
            // replaces any run still active on the angle.
            LoadingImge.BeginStoryboard(rotateStoryboard, HandoffBehavior.SnapshotAndReplace, true);
        }

        /// <summary>
        /// 刷新物理器动画执行完毕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void rotateStoryboard_Completed(object sender, EventArgs e)
        {
            // Chaining restarts here keeps the image spinning until isTransform is cleared.
            if (isTransform)
            {
                StartRenderTransform();
            }

        }

        /// <summary>
        /// 停止旋转动画
        /// </summary>
        public void StopRenderTransform()
        {
            // Cleared before anything else so a pending Completed event does not start a new run.
            isTransform = false;
            if (null != rotateStoryboard)
            {
                // Remove stops the storyboard on the image; detaching Completed ends the restart
                // chain for this instance.
                rotateStoryboard.Remove(LoadingImge);
                rotateStoryboard.Completed -= rotateStoryboard_Completed;
                rotateStoryboard = new Storyboard();
                rotateStoryboard = null;
            }
            // Hidden keeps the space the image takes in the layout.
            LoadingImge.Visibility = System.Windows.Visibility.Hidden;
            GC.Collect();
        }
    }
}
