/*
 * Code-behind for the borderless update window: it sets the localized title, changes the panel's
 * shadow blur with window focus, lets the header drag the window, and squeezes buttons that have
 * no minimum width. In automatic mode it resizes the window to its content, centers it vertically,
 * and on load starts the view model's sliding update text. The manual-update constructor fixes the
 * panel height and turns off both of those automatic steps.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Forms;
using PhoneCleanUI.ViewModel.ViewControlViewModel;

namespace PhoneCleanUI.View.Window
{
    /// <summary>
    /// UpdateView.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateView : System.Windows.Window
    {
        /// <summary>
        /// False for the parameterless constructor; decides whether SizeChanged and Loaded do their
        /// automatic work.
        /// </summary>
        private bool _isManualUpdate = false;

        public UpdateView()
        {
            InitializeComponent();
            var resVal = Utilities.LanguageResManager.GetResourceValue("Window_Title");
            lblTitle.Content = resVal;
            this.Title = resVal;
        }

        public UpdateView(bool IsManualUpdate)
        {
            InitializeComponent();
            // Manual mode fixes the panel at 115 units, and the window is not resized to its
            // content later.
            MainPanel.Height = 115d;
            _isManualUpdate = IsManualUpdate;
            var resVal = Utilities.LanguageResManager.GetResourceValue("Window_Title");
            lblTitle.Content = resVal;
            this.Title = resVal;
        }

        #region 事件响应方法

        /// <summary>
        /// The shadow blur is 5 while the window is inactive and 8 while it is active, which gives
        /// a visual cue of focus.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            System.Windows.Media.Effects.DropShadowEffect myDropShadowEffect =
               new System.Windows.Media.Effects.DropShadowEffect();
            myDropShadowEffect.Color = Colors.Black;
            myDropShadowEffect.BlurRadius = 5.0;
            myDropShadowEffect.ShadowDepth = 0.0;
            MainPanel.Effect = myDropShadowEffect;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            var myDropShadowEffect =
                new System.Windows.Media.Effects.DropShadowEffect();
            myDropShadowEffect.Color = Colors.Black;
            myDropShadowEffect.BlurRadius = 8.0;
            myDropShadowEffect.ShadowDepth = 0.0;
            MainPanel.Effect = myDropShadowEffect;
        }

        private void HeadStackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void updateContentPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!_isManualUpdate)
            {
                // Window height is the content height plus every other fixed part and 10 units of
                // padding. The window is then centered on the primary screen's working area: with
                // a 1040 high working area and a 300 high window, Top = 520 - 150 = 370.
                this.Height = TopImageCanvas.ActualHeight + e.NewSize.Height + updateContentPanel.Margin.Top + updateContentPanel.Margin.Bottom + buttonPanel.ActualHeight + BottomBorder.ActualHeight + HeadPanel.ActualHeight + 10;
                double height = SystemInformation.WorkingArea.Height;
                this.Top = (height / 2) - (this.Height / 2);
            }
        }

        private void Button_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var btn = sender as System.Windows.Controls.Button;
            // Buttons whose MinWidth is 0 are set to zero width each time their size changes.
            if (btn.MinWidth == 0)
                btn.Width = 0;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isManualUpdate)
            {
                var vmObj = this.DataContext as CheckUpdateViewModel;
                if (vmObj != null)
                {

                    // Runs only in automatic mode and only when the DataContext is a
                    // CheckUpdateViewModel.
                    vmObj.SlideUpdateInfoText();
                }
            }
        }

        #endregion
    }
}
