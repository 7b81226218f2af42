/*
 * Code-behind that links this view to its ScanProgressViewModel and drives the spinning animation
 * on SeachImg. When the DataContext changes, the view finds a view model, stores itself on it and
 * starts a scan animation. StartCleanAnimation runs the same steps with the clean animation type.
 * A header checkbox sets IsCheck on every scan list item, and labels whose text is "-" are blanked
 * when they resize.
 */
using System.Windows;
using System.Windows.Controls;
using PhoneCleanUI.ViewModel;
using PhoneCleanUI.ViewModel.ViewControlViewModel;
using PhoneCleanUI.Animation;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.Controls;
using PhoneCleanUI.Model;
using System.Windows.Controls.Primitives;
using PhoneCleanUI.Command;

namespace PhoneCleanUI.View.ViewControl
{
    /// <summary>
    /// Interaction logic for ScanProgressView.xaml
    /// </summary>
    public partial class ScanProgressView : UserControl
    {
        public ScanProgressView()
        {
            InitializeComponent();                                
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Check or cancel all items
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Only a CheckBox sender is acted on; any other sender is ignored.
            CheckBox cbk = sender as CheckBox;
            if (cbk != null)
            {
                ScanProgressViewModel scanprogressvm = this.DataContext as ScanProgressViewModel;
                if (scanprogressvm != null && scanprogressvm.ScanListCollection != null)
                {
                    // IsChecked is a nullable bool, so the indeterminate state (null) is treated
                    // like false and unchecks every item.
                    if (cbk.IsChecked == true)
                    {
                        foreach (ScanListViewModel item in scanprogressvm.ScanListCollection)
                        {
                            item.IsCheck = true;
                        }
                    }
                    else
                    {
                        foreach (ScanListViewModel item in scanprogressvm.ScanListCollection)
                        {
                            item.IsCheck = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Start circular animation
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ScanProgressViewModel scanProgressVM = null;
            // The DataContext is used when it is a ScanProgressViewModel; when it is null or
            // another type, the view model held by the main window's view model is used instead.
            if (this.DataContext != null && this.DataContext is ScanProgressViewModel)
            {
                scanProgressVM = this.DataContext as ScanProgressViewModel;
                if (scanProgressVM != null)
                {
                    // The view model keeps this reference to the view it is shown in.
                    scanProgressVM.scanProgressView = this;
                }
            }
            else
            {
                MainWindowViewModel mainwindowvm = MainWindowManager.CreateInstence().MainWindowVm;
                if (mainwindowvm != null && mainwindowvm.ScanProgressVM != null)
                {
                    scanProgressVM = mainwindowvm.ScanProgressVM;
                    scanProgressVM.scanProgressView = this;
                }
            }

            // The animation starts only when a view model was found. This runs on every
            // DataContext change, so each change requests and starts the animation again.
            if (scanProgressVM != null)
            {
                CircularAnimation circular = CircularAnimation.CreateInstence(SeachImg);
                // The Scan type selects the orbit used while scanning; StartCleanAnimation builds
                // the same animation with the Clean type.
                circular.CreateCircularOrbitList(AnimationType.Scan);
                circular.Scanprogressvm = scanProgressVM;
                circular.StartAnimation();
            }
        }

        /// <summary>
        /// Start clean animation
        /// </summary>
        /// <param name="scanprogressvm"></param>
        public void StartCleanAnimation(ScanProgressViewModel scanprogressvm)
        {
            // Unlike the DataContext handler, the view model passed in is not null-checked here.
            CircularAnimation circular = CircularAnimation.CreateInstence(SeachImg);
            circular.CreateCircularOrbitList(AnimationType.Clean);
            circular.Scanprogressvm = scanprogressvm;
            circular.StartAnimation();
        }

        /// <summary>
        /// Clears the label when it shows -
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Label_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Label lb = sender as Label;
            if (lb != null)
            {
                // Only content that is exactly "-" is cleared, and only when the label's size
                // changes.
                if (lb.Content != null &&lb.Content.ToString() == "-")
                {
                    lb.Content = "";
                }
            }
        }
    }
}
