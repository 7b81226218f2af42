using System;
using System.Windows;
using System.Windows.Media.Animation;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View;

namespace PhoneCleanUI.Animation
{
    /// <summary>
    /// The panel screens of the main window sit side by side, SliderValues wide each; sliding to
    /// a screen moves the panel by whole screens.
    /// </summary>
    public partial class SliderAnimation
    {
        public static double SliderValues = 984;

        public void SliderToView(SliderToView targetView, SliderToView sourceView)
        {
            MainWindow mainWindow = WindowObjectManage.CreateInstence().MainWindowObject;
            if (mainWindow == null)
            {
                return;
            }
            Thickness from = new Thickness(-(int)sourceView * SliderValues, 0, 0, 0);
            Thickness to = new Thickness(-(int)targetView * SliderValues, 0, 0, 0);
            ThicknessAnimation panelAnimation = new ThicknessAnimation(from, to, new Duration(TimeSpan.FromSeconds(0.5)));
            panelAnimation.FillBehavior = FillBehavior.Stop;
            panelAnimation.Completed += (sender, e) => mainWindow.ViewControlPanel.Margin = to;
            mainWindow.ViewControlPanel.BeginAnimation(FrameworkElement.MarginProperty, panelAnimation);
        }
    }
}
