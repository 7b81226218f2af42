/*
 * Code-behind for an app settings list whose rows are bound to AppInfoViewModel items. Clicking a
 * row's SliderRectButton flips that item's IsNotScan flag, then animates the button's Image toward
 * the new state. When the animation finishes, its final thickness is written back to the same
 * item.
 */
using System.Windows;
using System.Windows.Controls;
using PhoneCleanUI.Animation;
using PhoneCleanUI.ViewModel.Window;

namespace PhoneCleanUI.View.Window
{
    /// <summary>
    /// AppSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class AppSettingControl
    {
        private AppInfoViewModel appInfovm;
        private ButtonAnimation buttonanimation;
        public AppSettingControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Does nothing unless the sender has a DataContext that is an AppInfoViewModel and its
        /// Content is an Image.
        /// </summary>
        private void SliderRectButton_Click(object sender, RoutedEventArgs e)
        {
            Controls.SliderRectButton button = (sender as Controls.SliderRectButton);
            if (button.DataContext != null)
            {
                buttonanimation = new ButtonAnimation();
                appInfovm = button.DataContext as AppInfoViewModel;
                if (appInfovm != null)
                {
                    if (button.Content is Image)
                    {
                        Image backImage = button.Content as Image;

                        // Toggles the flag before starting the animation, so StartAnimation
                        // receives the new state. For example, true becomes false and the
                        // animation runs toward false.
                        if (appInfovm.IsNotScan)
                        {
                            appInfovm.IsNotScan = false;
                        }
                        else
                        {
                            appInfovm.IsNotScan = true;
                        }
                        // The fields are replaced on every click, so the lambda captures locals to
                        // update the item and animation from this click only.
                        AppInfoViewModel clickedVm = appInfovm;
                        ButtonAnimation clickedAnimation = buttonanimation;
                        // Declared as null first so the lambda can refer to itself and unsubscribe
                        // after its first call.
                        ButtonAnimation.AnimatinCompletedHandle completed = null;
                        completed = thickness =>
                        {
                            clickedVm.ButtonThickness = thickness;
                            clickedAnimation.AnimatinCompletedEvent -= completed;
                        };
                        buttonanimation.AnimatinCompletedEvent += completed;
                        buttonanimation.StartAnimation(appInfovm.IsNotScan, backImage);
                    }
                }
            }
        }
    }
}
