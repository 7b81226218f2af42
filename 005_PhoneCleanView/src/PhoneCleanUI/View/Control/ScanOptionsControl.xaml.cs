/*
 * Drives a panel of four image buttons whose Tag keys are "quick", "deep", "toolbox" and
 * "restore". On hover the button rises, the matching shadow image narrows and ChildTips shows a
 * localized tip; on leave the motion reverses and the default tip returns. The mouse handlers
 * store the current button, its key and its shadow in fields. SetShadowImage must run before
 * ButtonAnimation, which reads those fields, and storyboard_Completed reads them again later. On
 * load the control hands itself to its ScanOptionsViewModel, and a grid click closes the frame
 * view's menu border.
 */
using PhoneCleanUI.Animation;
using PhoneCleanUI.Controls;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.ControlViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace PhoneCleanUI.View.Control
{
    /// <summary>
    /// ScanOptionsControl.xaml 的交互逻辑
    /// </summary>
    public partial class ScanOptionsControl : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Margin storyboard of the latest hover animation; storyboard_Completed pauses it, removes
        /// it, and finally nulls it.
        /// </summary>
        Storyboard _storyboard;
        ImageButton _button;//保存按钮
        double _shadowWidth;//保存阴影宽度

        System.Windows.Controls.Image _shadowImg;//保存阴影图片

        /// <summary>
        /// Final margin of the last started animation, written as the button's local Margin once
        /// the storyboard stops.
        /// </summary>
        Thickness targetThick = new Thickness(0);

        /// <summary>
        /// Key read from the hovered button's Tag; it selects both the shadow image and the tip
        /// text.
        /// </summary>
        String _itemName = "";//保存按钮key

        public ScanOptionsControl()
        {
            InitializeComponent();
        }

        #region 首页按钮事件处理

        /// <summary>
        /// Does nothing when no frame view has been registered with the SliderAnimation instance.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SliderAnimation frameView = SliderAnimation.CreateInstence();
            if (frameView.FrameView != null)
            {
                frameView.FrameView.CloseMenuBorder();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Gives the view model a reference back to this control; any other DataContext type is
            // ignored.
            ScanOptionsViewModel scanOptionsVM = this.DataContext as ScanOptionsViewModel;
            if (scanOptionsVM != null)
            {
                scanOptionsVM.ScanOptionsObj = this;
            }
        }

        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            _button = sender as ImageButton;
            // Each hovered button needs a non-null Tag, because the key is taken from
            // Tag.ToString().
            _itemName = _button.Tag.ToString();
            // Sets _shadowImg, which ButtonAnimation animates next.
            SetShadowImage();
            ButtonAnimation(true);
            SetTipsMessage();
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            _button = sender as ImageButton;
            _itemName = _button.Tag.ToString();
            SetShadowImage();
            ButtonAnimation(false);
            // Every button restores the same default tip, "button_text_6", on leave.
            SetChildTips();
        }

        public void SetChildTips()
        {
            ChildTips.Text = LanguageResManager.GetResourceValue("button_text_6");
        }

        private void SetTipsMessage()
        {
            // Any unrecognized key leaves the current tip text unchanged.
            switch (_itemName)
            {
                case "quick":
                    ChildTips.Text = LanguageResManager.GetResourceValue("button_text_2");
                    break;
                case "deep":
                    ChildTips.Text = LanguageResManager.GetResourceValue("button_text_3");
                    break;
                case "toolbox":
                    ChildTips.Text = LanguageResManager.GetResourceValue("button_text_4");
                    break;
                case "restore":
                    ChildTips.Text = LanguageResManager.GetResourceValue("button_text_5");
                    break;
                default:
                    break;
            }
        }

        private void SetShadowImage()
        {
            // An unrecognized key leaves _shadowImg as it was from the previous hover, so the last
            // chosen shadow is animated.
            switch (_itemName)
            {
                case "quick":
                    _shadowImg = quickShadow;
                    ChildTips.Text = LanguageResManager.GetResourceValue("button_text_2");
                    break;
                case "deep":
                    _shadowImg = deepShadow;
                    ChildTips.Text = LanguageResManager.GetResourceValue("button_text_3");
                    break;
                case "toolbox":
                    _shadowImg = toolboxShadow;
                    ChildTips.Text = LanguageResManager.GetResourceValue("button_text_4");
                    break;
                case "restore":
                    _shadowImg = restoreShadow;
                    ChildTips.Text = LanguageResManager.GetResourceValue("button_text_5");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Entering sets a 15-unit bottom margin and shrinks the shadow to 110 wide; leaving
        /// returns the margin to 0 and the width to 140. Both animations take 0.1 s.
        /// </summary>
        private void ButtonAnimation(bool isEnter)
        {
            if (isEnter)
            {
                targetThick = new Thickness(0, 0, 0, 15);
                _shadowWidth = 110;
            }
            else
            {
                targetThick = new Thickness(0);
                _shadowWidth = 140;
            }

            _button.RegisterName("buttonAnimation", _button);

            //按钮Margin动画
            ThicknessAnimation lengthAnimation = new ThicknessAnimation(targetThick, new Duration(TimeSpan.FromSeconds(0.1)));
            Storyboard.SetTargetProperty(lengthAnimation, new PropertyPath(MarginProperty));
            _storyboard = new Storyboard();
            _storyboard.Children.Add(lengthAnimation);
            _storyboard.Completed += new EventHandler(storyboard_Completed);//动画完成的事件
            // SnapshotAndReplace starts from the current animated value, so leaving mid-animation
            // reverses smoothly. Making it controllable lets storyboard_Completed pause and remove
            // it on _button.
            _storyboard.Begin(_button, HandoffBehavior.SnapshotAndReplace, true);

            _button.UnregisterName("buttonAnimation");

            //阴影拉伸动画
            _shadowImg.RegisterName("shadowAnimation", _shadowImg);
            DoubleAnimation oneAnimation = new DoubleAnimation(_shadowWidth, new Duration(TimeSpan.FromSeconds(0.1)));
            Storyboard.SetTargetProperty(oneAnimation, new PropertyPath(WidthProperty));
            Storyboard sb = new Storyboard();
            sb.Children.Add(oneAnimation);
            // The shadow storyboard has no Completed handler, so its animated width stays applied
            // until the next hover replaces it.
            sb.Begin(_shadowImg, HandoffBehavior.SnapshotAndReplace, true);
            _shadowImg.UnregisterName("shadowAnimation");
        }

        /// <summary>
        /// Clears the finished margin animation from the button and keeps its end state as a plain
        /// property value. For example, after an enter animation finishes, Margin becomes
        /// (0,0,0,15) with no storyboard attached.
        /// </summary>
        void storyboard_Completed(object sender, EventArgs e)
        {
            if (_storyboard != null)
            {
                _storyboard.Pause(_button);
                _storyboard.Remove(_button);
                _storyboard = new Storyboard();         //清除动画结果，设置为最终效果

                // The sender is the storyboard's clock; targetThick is committed only when that
                // clock has reached Stopped.
                ClockGroup cg = sender as ClockGroup;
                if (cg.CurrentState == ClockState.Stopped)
                {
                    _button.Margin = targetThick;
                    _storyboard = null;
                    System.GC.Collect();
                }
            }
        }
        #endregion
    }
}
