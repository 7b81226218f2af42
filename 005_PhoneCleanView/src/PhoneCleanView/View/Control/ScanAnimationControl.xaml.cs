/*
 * Plays a looping scan animation over a device picture chosen from a device-type string. The
 * constructor sets the image sources; Loaded starts an upward pass; each pass's Completed handler
 * flips _isToTop and starts the opposite pass. An upward pass shrinks MoveDevice's Height from 224
 * to 0 while ScanLineToTop's bottom margin rises from -10 to 216. A downward pass grows it from 0
 * to 224 while ScanLineToBottom's margin falls from 210 to -14. Only the moving line is visible,
 * and _storyBoard holds the pass in progress.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.View.Control
{
    /// <summary>
    /// ScanAnimationControl.xaml 的交互逻辑
    /// </summary>
    public partial class ScanAnimationControl
    {
        #region 成员变量声明
        /// <summary>
        /// True means the next pass chosen in the Completed handler is upward; it is flipped before
        /// that choice is made.
        /// </summary>
        private Boolean _isToTop = true;                    // 设备动画是否从底部到顶部

        /// <summary>
        /// Seconds per pass; the device and line animations share it, so they end together.
        /// </summary>
        private Double _speed = 2;                          // 单程动画时长(秒)
        private Storyboard _storyBoard;                     // 动画
        #endregion

        #region 构造与析构

        /// <summary>
        /// 构造函数
        /// </summary>
        public ScanAnimationControl(String DeviceType)
        {
            InitializeComponent();
            SetImgSource(DeviceType);
        }

        #endregion

        #region 初始化

        /// <summary>
        /// 设置图片源
        /// </summary>
        /// <param name="type">设备类型</param>
        private void SetImgSource(String type)
        {
            // The type is compared with enum names as strings, so it must match exactly, such as
            // "iPad"; any other value, including null, gets the phone images.
            if (type == DeviceTypeEnum.iPad.ToString())
            {
                // Each resource value must be an absolute URI string, because new Uri throws on a
                // relative or malformed one; only this branch also sets the scan lines and
                // background, while the other branches leave them as they are.
                Img_device1.Source = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Restor_Scan_Pad_white")));
                Img_device2.Source = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Restor_Scan_Pad_black")));
                ScanLineToTop.Source = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Restor_Scan_light_pad")));
                ScanLineToBottom.Source = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Restor_Scan_light_pad")));
                ScanBackground.Source = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Restor_ScanBg_iPad")));
            }
            else if (type == DeviceTypeEnum.iPod.ToString())
            {
                Img_device1.Source = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Restor_Scan_Pod_white")));
                Img_device2.Source = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Restor_Scan_Pod_black")));
            }
            else
            {
                Img_device1.Source = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Restor_Scan_Phone_white")));
                Img_device2.Source = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Restor_Scan_Phone_black")));
            }
        }
        #endregion

        #region 事件
        /// <summary>
        /// 画面加载事件（开始设备动画）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Starting here ties the first pass to the control entering the visual tree, not to
            // construction.
            StartToTopStoryBoard();
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 开始从底动画
        /// </summary>
        private void StartToTopStoryBoard()
        {
            var animationdevice = new DoubleAnimation();
            animationdevice.From = 224;
            animationdevice.To = 0;
            animationdevice.Duration = TimeSpan.FromSeconds(_speed);
            // HoldEnd keeps Height at 0 after an upward pass, so the downward pass, which starts
            // from 0, continues without a jump.
            animationdevice.FillBehavior = FillBehavior.HoldEnd;
            Storyboard.SetTarget(animationdevice, this.MoveDevice);
            Storyboard.SetTargetProperty(animationdevice, new PropertyPath(Border.HeightProperty));
            //设置light线
            var animationLine = new ThicknessAnimation();
            animationLine.From = new Thickness(-10, 0, 0, -10);
            animationLine.To = new Thickness(-10, 0, 0, 216);

            animationLine.Duration = TimeSpan.FromSeconds(_speed);
            Storyboard.SetTarget(animationLine, ScanLineToTop);
            Storyboard.SetTargetProperty(animationLine, new PropertyPath(Border.MarginProperty));

            _storyBoard = new Storyboard();
            _storyBoard.Children.Add(animationLine);
            _storyBoard.Children.Add(animationdevice);
            _storyBoard.Completed += _storyBoard_Completed;
            //底动画结束后，开始顶动画
            ScanLineToBottom.Visibility = Visibility.Hidden;
            ScanLineToTop.Visibility = Visibility.Visible;
            // Begun once: the explicit targets carry it to both elements, so one clock runs per
            // pass; SnapshotAndReplace cuts off the previous pass.
            ScanLineToTop.BeginStoryboard(_storyBoard, HandoffBehavior.SnapshotAndReplace, true);
        }

        private void _storyBoard_Completed(object sender, EventArgs e)
        {
            // The flag flips first and then picks the pass: after the first upward pass it becomes
            // false and StartToBottomStoryBoard runs, and after that it becomes true again.
            _isToTop = !_isToTop;

            if (_storyBoard != null)
            {
                // The finished storyboard is detached before a new one replaces the field, so it
                // cannot raise this handler again.
                _storyBoard.Completed -= _storyBoard_Completed;
                _storyBoard = null;
            }

            if (_isToTop)
            {
                //底动画结束后，开始顶动画
                StartToTopStoryBoard();
            }
            else
            {
                //顶动画结束后，开始底动画
                StartToBottomStoryBoard();
            }
        }
        /// <summary>
        /// 开始到底动画
        /// </summary>
        private void StartToBottomStoryBoard()
        {
            var animationdevice = new DoubleAnimation();
            animationdevice.From = 0;
            animationdevice.To = 224;
            animationdevice.Duration = TimeSpan.FromSeconds(_speed);
            animationdevice.FillBehavior = FillBehavior.HoldEnd;
            Storyboard.SetTarget(animationdevice, MoveDevice);
            Storyboard.SetTargetProperty(animationdevice, new PropertyPath(Border.HeightProperty));

            //设置轨迹线
            var animationLine = new ThicknessAnimation(
                new Thickness(-10, 0, 0, -14),
                new Duration(TimeSpan.FromSeconds(_speed)));
            // These From and To values replace the ones given to the constructor, so the line
            // moves from 210 to -14.
            animationLine.From = new Thickness(-10, 0, 0, 210);
            animationLine.To = new Thickness(-10, 0, 0, -14);

            animationLine.Duration = TimeSpan.FromSeconds(_speed);
            Storyboard.SetTarget(animationLine, ScanLineToBottom);
            Storyboard.SetTargetProperty(animationLine, new PropertyPath(Border.MarginProperty));

            _storyBoard = new Storyboard();
            _storyBoard.Children.Add(animationdevice);
            _storyBoard.Children.Add(animationLine);
            _storyBoard.Completed += _storyBoard_Completed;
            //顶动画结束后，开始底动画
            ScanLineToTop.Visibility = Visibility.Hidden;
            ScanLineToBottom.Visibility = Visibility.Visible;
            // Like the upward pass, this is begun once; its explicit targets carry it to both
            // MoveDevice and ScanLineToBottom.
            ScanLineToBottom.BeginStoryboard(_storyBoard, HandoffBehavior.SnapshotAndReplace, true);
        }

        /// <summary>
        /// Only the field reference is cleared when the control unloads; the last storyboard
        /// created keeps its own Completed subscription.
        /// </summary>
        private void ScanAnimationControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_storyBoard != null)
            {
                _storyBoard = null;
            }
        }
        #endregion
    }
}
