/*
 * Plays a WPF restore animation in three phases, each hiding the grid of the one before it. First,
 * two file icons slide in a loop, half a cycle apart. Next, a restart icon spins. Last, a row of
 * check marks pulses as the highlight steps along them. The waiting phase keeps itself going: the
 * Completed handler of the fourth check-mark storyboard updates the shared _opacity fields and
 * calls StartWaittingAnimation again, until StopWaittingAnimation detaches that handler. On load,
 * the control hands itself to its view model, starts the file phase and starts a looping sweep of
 * the progress panel; on unload, every phase is stopped.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PhoneCleanView.View.Control
{
    /// <summary>
    /// RestoreAnimationControl.xaml 的交互逻辑
    /// </summary>
    public partial class RestoreAnimationControl : UserControl
    {
        #region fields
        /// <summary>
        /// Storyboards for each phase are kept in fields so the Stop methods and the Unloaded
        /// handler can clear them; the waiting ones are rebuilt on every step of the loop.
        /// </summary>
        private Storyboard _restoreFileStoryBoard1;
        private Storyboard _restoreRestartStoryBoard;
        private Storyboard _restoreFileStoryBoard2;
        private bool _isiPad;//设备是否为iPad
        /// <summary>
        /// Opacity each waiting check mark starts from in the next step; the Completed handlers
        /// move these values on after each step. _opacity1 and _opacity5 start at 0, the others at
        /// 0.4, 0.7 and 1.0.
        /// </summary>
        private double _opacity1;
        private double _opacity2 = 0.4;
        private double _opacity3 = 0.7;
        private double _opacity4 = 1.0;
        private double _opacity5;
        private Storyboard _restoreWaittingStoryBoard1;//iPad时：第1个高亮对号 
        private Storyboard _restoreWaittingStoryBoard2;//iPad时：第2个高亮对号 
        private Storyboard _restoreWaittingStoryBoard3;//iPad时：第3个高亮对号 
        private Storyboard _restoreWaittingStoryBoard4;//iPad时：第4个高亮对号 
        private Storyboard _restoreWaittingStoryBoard5;//iPad时：第5个高亮对号 
        private Storyboard _storyboard;

        /// <summary>
        /// Duration in seconds of a single waiting step, shared by every check-mark animation.
        /// </summary>
        private double _waitAnimationSpeed = 0.2;
        #endregion

        #region constructor
        public RestoreAnimationControl(string _deviceName)
        {
            InitializeComponent();
            // The device name must be non-null, because SetBackGroundImage calls ToLower on it.
            SetBackGroundImage(_deviceName);
        } 
        #endregion

        #region private helper
        /// <summary>
        /// Picks the device picture from a language resource key, sets which check marks are
        /// visible and resets the opacity cycle to its starting state (0.4, 0.7, 1.0).
        /// </summary>
        private void SetBackGroundImage(string _deviceName)
        {
          // Matching is case-insensitive through ToLower, so "iPad" and "IPAD" both match; any
          // name other than ipad or ipod falls through to the phone image.
          if (_deviceName.ToLower() == "ipad")//iPad
            {
                DeviceImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(Utilities.LangResManager.GetResourceValue("IMG_Restor_Backup_iPad_black")));
            }
          else if (_deviceName.ToLower() == "ipod")
          {
              DeviceImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(Utilities.LangResManager.GetResourceValue("IMG_Restor_Backup_iPod_black")));
            }
          else//all
          {
              DeviceImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(Utilities.LangResManager.GetResourceValue("IMG_Restor_Backup_Phone_black")));
            }

            // Outside the iPad case, only check marks 2 to 4 take part in the waiting animation,
            // so marks 1 and 5 are collapsed.
            if (!_isiPad)//非iPad设备，等待动画中不需要第1,5个高亮的对号
            {
                detect_right1.Visibility = Visibility.Collapsed;
                detect_right2.Visibility = Visibility.Visible;
                detect_right3.Visibility = Visibility.Visible;
                detect_right4.Visibility = Visibility.Visible;
                detect_right5.Visibility = Visibility.Collapsed;
            }
            // The on-screen opacities and the _opacity fields must agree, because
            // StartWaittingAnimation computes its next targets from the fields alone.
            detect_right2.Opacity = 0.4;
            detect_right3.Opacity = 0.7;
            detect_right4.Opacity = 1.0;
            _opacity2 = 0.4;
            _opacity3 = 0.7;
            _opacity4 = 1.0; 
        }

        /// <summary>
        /// 还原文件动画播放
        /// </summary>
        public void StartRestoreFilesAnimation()
        {
            RestoreFileGrid.Visibility = Visibility.Visible;

            // A one-shot timer starts the second file icon 1.25 s later, which is half of the 2.5
            // s file animation, so the two icons run half a cycle apart.
            var _timer = new System.Windows.Threading.DispatcherTimer();
                _timer.Interval = TimeSpan.FromSeconds(1.25);
                _timer.Tick += _timer_Tick;
            StartFileAnimation1();
            _timer.Start();
        }

        /// <summary>
        /// Stops its own timer before doing anything else, so it fires once and StartFileAnimation2
        /// is not restarted every 1.25 s.
        /// </summary>
        void _timer_Tick(object sender, EventArgs e)
        {
            if (sender is System.Windows.Threading.DispatcherTimer)
            {
                (sender as System.Windows.Threading.DispatcherTimer).Stop();
            }
            StartFileAnimation2();
        }

        private void StartFileAnimation1()
        {
            var restoreFileAnimation1 = new ThicknessAnimation();
            // The bottom margin runs from 140 to -37 over 2.5 s and repeats forever;
            // StartFileAnimation2 uses the same values on RestoreFile2.
            restoreFileAnimation1.From = new Thickness(0, 0, 0, 140);
            restoreFileAnimation1.To = new Thickness(0, 0, 0, -37);
            restoreFileAnimation1.Duration = TimeSpan.FromSeconds(2.5);
            Storyboard.SetTarget(restoreFileAnimation1, RestoreFile1);
            Storyboard.SetTargetProperty(restoreFileAnimation1, new PropertyPath(MarginProperty));

            _restoreFileStoryBoard1 = new Storyboard();
            _restoreFileStoryBoard1.RepeatBehavior = RepeatBehavior.Forever;
            _restoreFileStoryBoard1.Children.Add(restoreFileAnimation1);

            // SnapshotAndReplace replaces any animation already running on Margin, and the
            // storyboard is begun as controllable.
            RestoreFile1.BeginStoryboard(_restoreFileStoryBoard1, HandoffBehavior.SnapshotAndReplace, true);
        }

        /// <summary>
        /// Same animation as StartFileAnimation1, aimed at RestoreFile2; it is called only from the
        /// timer tick.
        /// </summary>
        private void StartFileAnimation2()
        {
            var restoreFileAnimation2 = new ThicknessAnimation();
            restoreFileAnimation2.From = new Thickness(0, 0, 0, 140);
            restoreFileAnimation2.To = new Thickness(0, 0, 0, -37);
            restoreFileAnimation2.Duration = TimeSpan.FromSeconds(2.5);
            Storyboard.SetTarget(restoreFileAnimation2, RestoreFile2);
            Storyboard.SetTargetProperty(restoreFileAnimation2, new PropertyPath(MarginProperty));

            _restoreFileStoryBoard2 = new Storyboard();
            _restoreFileStoryBoard2.RepeatBehavior = RepeatBehavior.Forever;
            _restoreFileStoryBoard2.Children.Add(restoreFileAnimation2);

            RestoreFile2.BeginStoryboard(_restoreFileStoryBoard2, HandoffBehavior.SnapshotAndReplace, true);
        }
        /// <summary>
        /// 停止播放还原文件的动画
        /// </summary>
        private void StopRestoreFilesAnimation()
        {
            // Clears the storyboard references; the icons are hidden by collapsing their grid.
            if (_restoreFileStoryBoard1 != null)
            {
                _restoreFileStoryBoard1 = null;
            }
            if (_restoreFileStoryBoard2 != null)
            {
                _restoreFileStoryBoard2 = null;
            }
            RestoreFileGrid.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 开始播放重启动画 
        /// </summary>
        public void StartRestartAnimation()
        {
            // Starting the restart phase ends the file phase first, so only one phase grid is
            // visible at a time.
            StopRestoreFilesAnimation();
            RestoreRestartGrid.Visibility = Visibility.Visible;
            var restoreRestartAnimation = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));
            Storyboard.SetTarget(restoreRestartAnimation, RestoreRestart);
            // The path resolves against RestoreRestart's RenderTransform, so that transform must
            // expose an Angle property for the 0 to 360 degree, one-second spin to run.
            Storyboard.SetTargetProperty(restoreRestartAnimation, new PropertyPath("RenderTransform" + ".Angle"));

            _restoreRestartStoryBoard = new Storyboard();
            _restoreRestartStoryBoard.Children.Add(restoreRestartAnimation);
            _restoreRestartStoryBoard.RepeatBehavior = RepeatBehavior.Forever;

            RestoreRestart.BeginStoryboard(_restoreRestartStoryBoard, HandoffBehavior.SnapshotAndReplace, true);
        }
        /// <summary>
        /// 停止重启动画
        /// </summary>
        private void StopRestartAnimation()
        {
            if (_restoreRestartStoryBoard != null)
            {
                _restoreRestartStoryBoard = null;
            }
            RestoreRestartGrid.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 开启wait动画
        /// </summary>
        public void StartWaittingAnimation()
        {
            // Called again from the storyboard 4 handler on every step; by then the restart fields
            // are already null, so this only keeps the restart grid collapsed.
            StopRestartAnimation();
            RestoreWaittingGrid.Visibility = Visibility.Visible;
            DoubleAnimation animation1 = null;//iPad时：第1个高亮对号 
            DoubleAnimation animation5 = null;//iPad时：第5个高亮对号
            if (_isiPad)
            {//iPad
                animation1 = new DoubleAnimation();//1
                // iPad branch: a mark whose field is 0.2 would fade to 0, so it jumps to full
                // opacity instead; otherwise the target is 0.2 below the field.
                animation1.To = _opacity1 - 0.2 == 0.0 ? 1 : _opacity1 - 0.2;
                animation1.Duration = TimeSpan.FromSeconds(_waitAnimationSpeed);
                animation1.FillBehavior = FillBehavior.HoldEnd;
                Storyboard.SetTarget(animation1, detect_right1);
                Storyboard.SetTargetProperty(animation1, new PropertyPath(OpacityProperty));

                animation5 = new DoubleAnimation();//5
                animation5.To = _opacity5 - 0.2 == 0.0 ? 1 : _opacity5 - 0.2;
                animation5.Duration = TimeSpan.FromSeconds(_waitAnimationSpeed);
                animation5.FillBehavior = FillBehavior.HoldEnd;
                Storyboard.SetTarget(animation5, detect_right5);
                Storyboard.SetTargetProperty(animation5, new PropertyPath(OpacityProperty));
            }
            var animation2 = new DoubleAnimation();
            if (_isiPad)//2
            {
                animation2.To = _opacity2 - 0.2 == 0.0 ? 1 : _opacity2 - 0.2;
            }
            else
            {
                // Target is the field minus 0.3, but a result at or below 0.2 becomes 1. Start
                // (0.4, 0.7, 1.0) gives targets (1, 0.4, 0.7); after the handlers the fields are
                // (1.0, 0.4, 0.7), giving targets (0.7, 1, 0.4), so the brightest mark steps from
                // 2 to 3 to 4.
                animation2.To = (_opacity2 - 0.3) <= 0.2 ? 1 : (_opacity2 - 0.3);
            }
            animation2.Duration = TimeSpan.FromSeconds(_waitAnimationSpeed);
                animation2.FillBehavior = FillBehavior.HoldEnd;
                Storyboard.SetTarget(animation2, detect_right2);
                Storyboard.SetTargetProperty(animation2, new PropertyPath(OpacityProperty));
            var animation3 = new DoubleAnimation();
            if (_isiPad)//3
            {
                animation3.To = _opacity3 - 0.2 == 0.0 ? 1 : _opacity3 - 0.2;
            }
            else
            {
                animation3.To = (_opacity3 - 0.3) <= 0.2 ? 1 : (_opacity3 - 0.3);
            }
            animation3.Duration = TimeSpan.FromSeconds(_waitAnimationSpeed);
                animation3.FillBehavior = FillBehavior.HoldEnd;
                Storyboard.SetTarget(animation3, detect_right3);
                Storyboard.SetTargetProperty(animation3, new PropertyPath(OpacityProperty));
            var animation4 = new DoubleAnimation();
            if (_isiPad)//4
            {
                animation4.To = _opacity4 - 0.2 == 0.0 ? 1 : _opacity4 - 0.2;
            }
            else
            {
                animation4.To = (_opacity4 - 0.3) <= 0.2 ? 1 : (_opacity4 - 0.3);
            }
            animation4.Duration = TimeSpan.FromSeconds(_waitAnimationSpeed);
                animation4.FillBehavior = FillBehavior.HoldEnd;
                Storyboard.SetTarget(animation4, detect_right4);
                Storyboard.SetTargetProperty(animation4, new PropertyPath(OpacityProperty));

            // HoldEnd keeps each mark at its target after the step, so the next step animates on
            // from there without jumping.
            if (_isiPad)
            {//iPad
                _restoreWaittingStoryBoard1 = new Storyboard();
                _restoreWaittingStoryBoard1.Children.Add(animation1);
                _restoreWaittingStoryBoard1.Completed += _restoreWaittingStoryBoard1_Completed;

                _restoreWaittingStoryBoard2 = new Storyboard();
                _restoreWaittingStoryBoard2.Children.Add(animation2);
                _restoreWaittingStoryBoard2.Completed += _restoreWaittingStoryBoard2_Completed;
                _restoreWaittingStoryBoard3 = new Storyboard();
                _restoreWaittingStoryBoard3.Children.Add(animation3);
                _restoreWaittingStoryBoard3.Completed += _restoreWaittingStoryBoard3_Completed;
                _restoreWaittingStoryBoard4 = new Storyboard();
                _restoreWaittingStoryBoard4.Children.Add(animation4);
                _restoreWaittingStoryBoard4.Completed += _restoreWaittingStoryBoard4_Completed;

                _restoreWaittingStoryBoard5 = new Storyboard();
                _restoreWaittingStoryBoard5.Children.Add(animation5);
                _restoreWaittingStoryBoard5.Completed += _restoreWaittingStoryBoard5_Completed;

                // All storyboards start together with the same 0.2 s duration and finish together.
                detect_right1.BeginStoryboard(_restoreWaittingStoryBoard1);
                detect_right2.BeginStoryboard(_restoreWaittingStoryBoard2);
                detect_right3.BeginStoryboard(_restoreWaittingStoryBoard3);
                detect_right4.BeginStoryboard(_restoreWaittingStoryBoard4);
                detect_right5.BeginStoryboard(_restoreWaittingStoryBoard5);

                Debug.WriteLine("1=>" + _opacity1.ToString());
                Debug.WriteLine("2=>" + _opacity2.ToString());
                Debug.WriteLine("3=>" + _opacity3.ToString());
                Debug.WriteLine("4=>" + _opacity4.ToString());
                Debug.WriteLine("5=>" + _opacity5.ToString());
                return;
            }
            // Non-iPad path: only marks 2 to 4 are animated, and storyboard 4's Completed handler
            // drives the next step.
            _restoreWaittingStoryBoard2 = new Storyboard();
            _restoreWaittingStoryBoard2.Children.Add(animation2);
            _restoreWaittingStoryBoard2.Completed += _restoreWaittingStoryBoard2_Completed;
            _restoreWaittingStoryBoard3 = new Storyboard();
            _restoreWaittingStoryBoard3.Children.Add(animation3);
            _restoreWaittingStoryBoard3.Completed += _restoreWaittingStoryBoard3_Completed;
            _restoreWaittingStoryBoard4 = new Storyboard();
            _restoreWaittingStoryBoard4.Children.Add(animation4);
            _restoreWaittingStoryBoard4.Completed += _restoreWaittingStoryBoard4_Completed;



            detect_right2.BeginStoryboard(_restoreWaittingStoryBoard2);
            detect_right3.BeginStoryboard(_restoreWaittingStoryBoard3);
            detect_right4.BeginStoryboard(_restoreWaittingStoryBoard4);
        }

        /// <summary>
        /// iPad step rule: the field drops by 0.2 while it is at least 0.4, otherwise it wraps back
        /// to 1.0.
        /// </summary>
        void _restoreWaittingStoryBoard1_Completed(object sender, EventArgs e)
        {
            if (_opacity1 >= 0.4)
            {
                _opacity1 = _opacity1 - 0.2;
            }
            else
            {
                _opacity1 = 1.0;
            }            
        }

        /// <summary>
        /// Advances mark 2 to match the target rule used in StartWaittingAnimation: by 0.2 on iPad,
        /// or by 0.3 otherwise.
        /// </summary>
        void _restoreWaittingStoryBoard2_Completed(object sender, EventArgs e)
        {
            if (_isiPad)
            {
                if (_opacity2 >= 0.4)
                {
                    _opacity2 = _opacity2 - 0.2;
                }
                else
                {
                    _opacity2 = 1.0;
                }
            }
            else
            {
                // Non-iPad: 1.0 becomes 0.7 and 0.7 becomes 0.4. Because of floating-point
                // rounding, 0.7 - 0.3 lands just under 0.4, so from 0.4 the check fails and the
                // field wraps to 1.0.
                if (_opacity2 >= 0.6)
                {
                    _opacity2 = _opacity2 - 0.3;
                }
                else
                {
                    _opacity2 = 1.0;
                }
            }
        }

        void _restoreWaittingStoryBoard3_Completed(object sender, EventArgs e)
        {
            if (_isiPad)
            {
                if (_opacity3 >= 0.4)
                {
                    _opacity3 = _opacity3 - 0.2;
                }
                else
                {
                    _opacity3 = 1.0;
                }
            }
            else
            {
                if (_opacity3 >= 0.6)
                {
                    _opacity3 = _opacity3 - 0.3;
                }
                else
                {
                    _opacity3 = 1.0;
                }
            }
        }

        /// <summary>
        /// Same update as the other handlers, but this one also restarts the next step. Detaching
        /// it is the only thing that ends the waiting loop.
        /// </summary>
        void _restoreWaittingStoryBoard4_Completed(object sender, EventArgs e)
        {
            if (_isiPad)
            {
                if (_opacity4 >= 0.4)
                {
                    _opacity4 = _opacity4 - 0.2;
                }
                else
                {
                    _opacity4 = 1.0;
                }
            }
            else
            {
                if (_opacity4 >= 0.6)
                {
                    _opacity4 = _opacity4 - 0.3;
                }
                else
                {
                    _opacity4 = 1.0;
                }
            }
            // Recomputes targets from the updated fields and begins new storyboards, which keeps
            // the waiting loop running.
            StartWaittingAnimation();
        }

        void _restoreWaittingStoryBoard5_Completed(object sender, EventArgs e)
        {
            if (_opacity5 >= 0.4)
            {
                _opacity5 = _opacity5 - 0.2;
            }
            else
            {
                _opacity5 = 1.0;
            }
        }
        /// <summary>
        /// 停止waitting动画的开启
        /// </summary>
        public void StopWaittingAnimation()
        {        
            // Clears every waiting storyboard reference. Only storyboard 4 has its handler
            // removed, because that handler alone calls StartWaittingAnimation again.
            if (_restoreWaittingStoryBoard1 != null)
            {
                _restoreWaittingStoryBoard1 = null;
            }
            if (_restoreWaittingStoryBoard2 != null)
            {
                _restoreWaittingStoryBoard2 = null;
            }
            if (_restoreWaittingStoryBoard3 != null)
            {
                _restoreWaittingStoryBoard3 = null;
            }
            if (_restoreWaittingStoryBoard4 != null)
            {
                // With this handler removed, the step now running ends without starting another.
                _restoreWaittingStoryBoard4.Completed -= _restoreWaittingStoryBoard4_Completed;
                _restoreWaittingStoryBoard4 = null;
            }
            if (_restoreWaittingStoryBoard5 != null)
            {
                _restoreWaittingStoryBoard5 = null;
            }
        }

        /// <summary>
        /// Loops panelProgress's left margin from -330 to 0 over 12 seconds, sweeping the panel in
        /// from the left.
        /// </summary>
        private void StartAnimation()
        {
            var animation = new ThicknessAnimation();
            animation.From = new Thickness(-330, 0, 0, 0);
            animation.To = new Thickness(0);
            animation.Duration = TimeSpan.FromSeconds(12);
            Storyboard.SetTarget(animation, panelProgress);
            Storyboard.SetTargetProperty(animation, new PropertyPath(MarginProperty));

            _storyboard = new Storyboard();
            _storyboard.Children.Add(animation);
            _storyboard.RepeatBehavior = RepeatBehavior.Forever;

            // The storyboard is begun as controllable so that UserControl_Unloaded can stop it
            // with _storyboard.Stop(panelProgress).
            panelProgress.BeginStoryboard(_storyboard, HandoffBehavior.SnapshotAndReplace, true);
        }
        #endregion

        #region event handler
        /// <summary>
        /// If the DataContext is not a RestoreAnimationControlViewModel, no view model is linked
        /// and no restore is triggered, but both animations still start.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //DataContext为还原进度ViewModel ，可提供设备名称
            var _viewModel = DataContext as ViewModel.Control.RestoreAnimationControlViewModel;
            if (_viewModel != null)
            {
                // Gives the view model a reference to this control before RestoreBackupData runs,
                // so it can drive the later phases and progress through the public methods.
                _viewModel._restoreAnimationControl = this;
                _viewModel.RestoreBackupData();
            }
            // The file phase and the progress sweep both begin on load; the restart and waiting
            // phases start only when the public Start methods are called.
            StartRestoreFilesAnimation();
            StartAnimation();

        }
        /// <summary>
        /// 通过数组进度更改信息进度动画
        /// </summary>
        /// <param name="toValue"></param>
        public void  MoveProgressAnimation(double toValue)
    {
        // Progress only grows: a value below the current ActualWidth is ignored. With ActualWidth
        // 120, an input of 150.456 sets Width to 150.46, and an input of 100 changes nothing.
        if (toValue>= progressBorder.ActualWidth)
        {
            progressBorder.Width = Math.Round(toValue, 2);
        }
      

    
    }
        /// <summary>
        /// Tears down all phases and the progress sweep when the control leaves the visual tree.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            StopRestoreFilesAnimation();
            StopRestartAnimation();
            StopWaittingAnimation();
            if (_storyboard != null)
            {
                // Stops the progress sweep on the panel it was begun on before dropping the
                // reference.
                _storyboard.Stop(panelProgress);
                _storyboard = null;
            }
        }
        #endregion
    }
}
