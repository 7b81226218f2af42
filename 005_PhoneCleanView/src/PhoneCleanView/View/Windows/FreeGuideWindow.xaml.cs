/*
 * Runs a timed four-page guide in which the window cannot be closed until the last page has been
 * shown. The constructor starts a one-second countdown text. Window_Loaded shows the first page
 * and starts a five-second page timer. Each tick of that timer reads the view model's PageIndex,
 * shows the next control with a margin animation and passes the new index to
 * ChangeCleanTypeControl. Once the view model reports page 4, the next tick stops both timers and
 * hides the countdown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

namespace PhoneCleanView.View.Windows
{
    /// <summary>
    /// Interaction logic for FreeGuideWindow.xaml
    /// </summary>
    public partial class FreeGuideWindow : Window
    {
        /// <summary>
        /// Window_Closing cancels every close while this is false. Only the page-4 branch of
        /// dispatcherTimer_Tick sets it to true.
        /// </summary>
        bool _isCanClose = false;

        public DispatcherTimer calcuTimer = null;

        public DispatcherTimer dispatcherTimer = null;

        DropShadowEffect shadowEffect = null;

        Storyboard leftMarginStoryboard = null;
        Storyboard recoverMarginStoryboard = null;

        /// <summary>
        /// Starting value of the countdown shown in calculateTime. It is decremented once per
        /// calcuTimer tick.
        /// </summary>
        int seconds = 20;

        public FreeGuideWindow()
        {
            InitializeComponent();

            string title = PhoneCleanView.Utilities.LangResManager.GetResourceValue("freeGuide_Title");
            window_Title.Text = title;
            this.Title = title;
            string timerText = string.Format(PhoneCleanView.Utilities.LangResManager.GetResourceValue("freeGuide_timer"), seconds);
            calculateTime.Text = timerText;

            // The field initializer leaves this null at construction, so a new timer is created
            // here. Window_Loaded uses the same pattern for the page timer.
            if (calcuTimer == null)
            {
                calcuTimer = new DispatcherTimer();
            }
            calcuTimer.Interval = TimeSpan.FromSeconds(1);
            calcuTimer.Tick += calcuTimer_Tick;
            calcuTimer.Start();
        }

        /// <summary>
        /// Runs every second and re-renders the localized countdown format with the decremented
        /// value. For example, 20 becomes 19 on the first tick.
        /// </summary>
        void calcuTimer_Tick(object sender, EventArgs e)
        {
            seconds--;
            string timerText = string.Format(PhoneCleanView.Utilities.LangResManager.GetResourceValue("freeGuide_timer"),seconds);
            calculateTime.Text = timerText;
        }

        /// <summary>
        /// The active window gets a wider, lighter, slightly offset shadow: blur 20, opacity 0.3,
        /// depth 0.2. Window_Deactivated swaps in a tighter one.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            shadowEffect = new DropShadowEffect();
            shadowEffect.BlurRadius = 20;
            shadowEffect.Color = System.Windows.Media.Colors.Black;
            shadowEffect.ShadowDepth = 0.2;
            shadowEffect.Opacity = 0.3;
            MainPanel.Effect = shadowEffect;
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            shadowEffect = new DropShadowEffect();
            shadowEffect.BlurRadius = 15;
            shadowEffect.Color = System.Windows.Media.Colors.Black;
            shadowEffect.ShadowDepth = 0;
            shadowEffect.Opacity = 0.4;
            MainPanel.Effect = shadowEffect;
        }

        private void MainPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be down, which this handler guarantees. It lets
            // the user move the window by dragging the panel.
            this.DragMove();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts on the first page's radio selector, matching the controls made visible below.
            page1.IsChecked = true;

            PhoneCleanView.ViewModel.Windows.FreeGuidViewModel viewModel = this.DataContext as PhoneCleanView.ViewModel.Windows.FreeGuidViewModel;

            // The page timer is started even when the DataContext is not a FreeGuidViewModel. Each
            // tick then does nothing.
            if (dispatcherTimer == null)
            {
                dispatcherTimer = new DispatcherTimer();
            }
            dispatcherTimer.Interval = TimeSpan.FromSeconds(5);
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            dispatcherTimer.Start();

            if (viewModel != null)
            {
                // Gives the view model a back-reference to this window.
                viewModel.freeGuideInstance = this;

                silentContorl.Visibility = System.Windows.Visibility.Visible;
                safeDeletionControl.Visibility = System.Windows.Visibility.Collapsed;
                fasterCleanControl.Visibility = System.Windows.Visibility.Collapsed;
                buyNowControl.Visibility = System.Windows.Visibility.Collapsed;

                viewModel.ChangeCleanTypeControl(1);
            }
        }

        /// <summary>
        /// Advances the guide one page per tick. pageIndex stays 0 when the view model is already
        /// on page 4, so no page branch runs and ChangeCleanTypeControl receives 0. Otherwise it is
        /// PageIndex + 1. For example, PageIndex 2 gives 3, which shows fasterCleanControl and
        /// releases the silent-clean guide.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            PhoneCleanView.ViewModel.Windows.FreeGuidViewModel viewModel = this.DataContext as PhoneCleanView.ViewModel.Windows.FreeGuidViewModel;
            if (viewModel != null)
            {
                int pageIndex = 0;

                if (viewModel.PageIndex == 4)
                {
                    // Both timers are stopped, unhooked and nulled here, so neither the countdown
                    // nor the paging runs again.
                    dispatcherTimer.Stop();
                    dispatcherTimer.Tick -= dispatcherTimer_Tick;
                    dispatcherTimer = null;

                    calcuTimer.Stop();
                    calcuTimer.Tick -= calcuTimer_Tick;
                    calcuTimer = null;

                    calculateTime.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    pageIndex = viewModel.PageIndex + 1;
                }

                // Page 1 is reached only when PageIndex was 0. In that case only the radio
                // selector changes and the visible control stays as it is.
                if (pageIndex == 1)
                {
                    page1.IsChecked = true;
                }
                else if (pageIndex == 2)
                {
                    silentContorl.Visibility = System.Windows.Visibility.Collapsed;
                    safeDeletionControl.Visibility = System.Windows.Visibility.Visible;
                    fasterCleanControl.Visibility = System.Windows.Visibility.Collapsed;
                    buyNowControl.Visibility = System.Windows.Visibility.Collapsed;

                    StartAnimation(safeDeletionControl);

                    // Stops the faster-clean control's animations before the view model drops its
                    // reference to it.
                    if (viewModel.FasterCleanControl != null)
                    {
                        viewModel.FasterCleanControl.StopAllAnimation();
                    }
                    viewModel.FasterCleanControl = null;

                    page2.IsChecked = true;
                }
                else if (pageIndex == 3)
                {
                    silentContorl.Visibility = System.Windows.Visibility.Collapsed;
                    safeDeletionControl.Visibility = System.Windows.Visibility.Collapsed;
                    fasterCleanControl.Visibility = System.Windows.Visibility.Visible;
                    buyNowControl.Visibility = System.Windows.Visibility.Collapsed;

                    StartAnimation(fasterCleanControl);

                    if (viewModel.SilentCleanGuide != null)
                    {
                        viewModel.SilentCleanGuide.StopAllAnimation();
                    }
                    viewModel.SilentCleanGuide = null;

                    page3.IsChecked = true;
                }
                else if (pageIndex == 4)
                {
                    // Reaching the last page makes the window closable.
                    _isCanClose = true;

                    silentContorl.Visibility = System.Windows.Visibility.Collapsed;
                    safeDeletionControl.Visibility = System.Windows.Visibility.Collapsed;
                    fasterCleanControl.Visibility = System.Windows.Visibility.Collapsed;
                    buyNowControl.Visibility = System.Windows.Visibility.Visible;

                    StartAnimation(buyNowControl);

                    if (viewModel.SafeDeletionGuide != null)
                    {
                        viewModel.SafeDeletionGuide.StopAllAnimation();
                    }
                    viewModel.SafeDeletionGuide = null;

                    page4.IsChecked = true;
                }

                viewModel.ChangeCleanTypeControl(pageIndex);
            }
        }

        /// <summary>
        /// Animates the given border's Margin back to 0 over 0.3 s. It builds a fresh recover
        /// storyboard whenever the previous one has been cleared by its Completed handler.
        /// </summary>
        public void StartAnimation(Border border)
        {
            if (leftMarginStoryboard == null)
            {
                leftMarginStoryboard = new Storyboard();
            }
            if (recoverMarginStoryboard == null)
            {
                recoverMarginStoryboard = new Storyboard();
            }

            ThicknessAnimation recoverAnimation = new ThicknessAnimation(new Thickness(0), 
                new Duration(TimeSpan.FromSeconds(0.3)));
            Storyboard.SetTarget(recoverAnimation, border);
            Storyboard.SetTargetProperty(recoverAnimation, new PropertyPath(System.Windows.Controls.Control.MarginProperty));
            recoverMarginStoryboard.Children.Add(recoverAnimation);
            recoverMarginStoryboard.Completed += recoverMarginStoryboard_Completed;

            border.BeginStoryboard(recoverMarginStoryboard);
        }

        private void recoverMarginStoryboard_Completed(object sender, EventArgs e)
        {
            // Clearing, unhooking and nulling the storyboard makes the next StartAnimation call
            // build a new one rather than add children to this one.
            recoverMarginStoryboard.Children.Clear();
            recoverMarginStoryboard.Completed -= recoverMarginStoryboard_Completed;
            recoverMarginStoryboard = null;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancels the close while _isCanClose is false, so the window stays open until the
            // guide reaches page 4.
            e.Cancel = !_isCanClose;
        }
    }
}
