/*
 * Shows an agreement dialog whose close button shuts it, whose head panel drags the window, and
 * whose hyperlink opens a URL looked up from language resources. On activation and deactivation it
 * gives the main panel a 10-unit margin if it has none and swaps in a stronger or fainter drop
 * shadow.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using DriverInstall.Utilities;

namespace DriverInstall {
    public partial class AgreementWindow : Window {
        public AgreementWindow() {
            InitializeComponent();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void HeadPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // DragMove works only while the left button is down, which this handler's event
            // guarantees.
            DragMove();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e) {
            CommonTools.OpenURL(LanguageResManager.GetResourceValue("Url_iTunes_Download"));
        }

        private void Window_Activated(object sender, EventArgs e) {
            if (WindowState == WindowState.Normal) {
                // The 10-unit margin leaves room around the panel for the shadow; any nonzero
                // margin is left as is.
                if (MainPanel.Margin == new Thickness(0d)) {
                    MainPanel.Margin = new Thickness(10d);
                }
            }
            MainPanel.Effect = CreateDropShadowEffect(true);
        }

        private void Window_Deactivated(object sender, EventArgs e) {
            if (WindowState == WindowState.Normal) {
                if (MainPanel.Margin == new Thickness(0d)) {
                    MainPanel.Margin = new Thickness(10d);
                }
            }
            MainPanel.Effect = CreateDropShadowEffect(false);
        }

        /// <summary>
        /// Active gives blur 8 and opacity 0.8; inactive gives blur 6 and opacity 0.6.
        /// </summary>
        private DropShadowEffect CreateDropShadowEffect(bool isActivated) {
            DropShadowEffect effect = new DropShadowEffect();
            effect.Color = Colors.Black;
            if (isActivated) {
                effect.BlurRadius = 8d;
                effect.Opacity = 0.8;
            } else {
                effect.BlurRadius = 6d;
                effect.Opacity = 0.6;
            }
            // Zero depth spreads the shadow evenly on all sides instead of offsetting it.
            effect.ShadowDepth = 0d;
            return effect;
        }
    }
}
