/*
 * Drives a draggable message window whose MainPanel shadow follows focus. Activation and
 * deactivation both set a 10-unit margin if the margin is zero and the window is in normal state.
 * Each then assigns a new drop shadow: darker and wider when active, lighter when inactive.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace DriverInstall
{
    /// <summary>
    /// MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {
        public MessageWindow()
        {
            InitializeComponent();
        }
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void HeadPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, which this MouseLeftButtonDown handler
            // ensures.
            this.DragMove();
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Normal)
            {
                // Only a zero margin is replaced, so a non-zero margin stays, and a maximized or
                // minimized window keeps its margin.
                if (MainPanel.Margin == new Thickness(0))
                {
                    MainPanel.Margin = new Thickness(10);
                }
            }
            // A new effect object is built on every activation rather than reused.
            MainPanel.Effect = CreateDropShadowEffect(true);
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Normal)
            {
                if (MainPanel.Margin == new Thickness(0))
                {
                    MainPanel.Margin = new Thickness(10);
                }
            }
            MainPanel.Effect = CreateDropShadowEffect(false);
        }

        private DropShadowEffect CreateDropShadowEffect(bool isActivated)
        {
            DropShadowEffect pDropShadowEffect = new DropShadowEffect();
            pDropShadowEffect.Color = Colors.Black;
            if (isActivated)
            {
                // Active gives blur 8 and opacity 0.8, while inactive gives 6 and 0.6, so an
                // unfocused window looks flatter.
                pDropShadowEffect.BlurRadius = 8;
                pDropShadowEffect.Opacity = 0.8;
            }
            else
            {
                pDropShadowEffect.BlurRadius = 6;
                pDropShadowEffect.Opacity = 0.6;
            }
            // Depth 0 keeps the shadow centred, so it spreads evenly on all sides.
            pDropShadowEffect.ShadowDepth = 0;
            return pDropShadowEffect;
        }
    }
}
