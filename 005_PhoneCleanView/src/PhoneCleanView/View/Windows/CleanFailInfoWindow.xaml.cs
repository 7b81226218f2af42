/*
 * Code-behind for a borderless failure-info dialog. It closes on a button and drags with the left
 * mouse button on MainPanel. It swaps MainPanel's drop shadow between a stronger blur while the
 * window is active and a lighter one while it is inactive. On load it hands itself to a
 * CleanFailInfoViewModel found in DataContext, so the view model can reach the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using PhoneCleanView.Utilities;

using PhoneCleanView.ViewModel;
using PhoneCleanView.ViewModel.Windows;
using Model = PhoneCleanView.Model;
using PCViewModel = PhoneCleanView.ViewModel;
using System.Windows.Media.Effects;
using PhoneCleanView.Controls;

namespace PhoneCleanView.View.Windows
{
    /// <summary>
    /// CleanFailInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CleanFailInfoWindow : Window
    {
        DropShadowEffect shadowEffect;
        public CleanFailInfoWindow()
        {
            InitializeComponent();
        }

        private void CloseConfirmWindow_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void MainPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Each activation builds a fresh effect that replaces the previous one; a radius of 13
            // here against 8 when deactivated makes the focused dialog look raised.
            shadowEffect = new DropShadowEffect();
            shadowEffect.BlurRadius = 13;
            shadowEffect.Color = Colors.Black;
            shadowEffect.ShadowDepth = 0;
            MainPanel.Effect = shadowEffect;
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            shadowEffect = new DropShadowEffect();
            shadowEffect.BlurRadius = 8;
            shadowEffect.Color = Colors.Black;
            shadowEffect.ShadowDepth = 0;
            MainPanel.Effect = shadowEffect;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContext must already hold the view model when Loaded fires; null or any other
            // type leaves the reference unset without an error.
            var viewModel = this.DataContext as CleanFailInfoViewModel;
            if (viewModel != null)
            {
                viewModel.cleanFailWindow = this;
            }
        }
    }
}
