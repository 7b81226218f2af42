/*
 * Loads data and changes the look of a window; it has no other logic. When the window finishes
 * loading, it asks its data context to load its data if that context is a PublicViewModel.
 * Activation and deactivation change the drop shadow around MainPanel. A left-button press on the
 * header strip drags the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using PhoneCleanUI.ViewModel.Window;

namespace PhoneCleanUI.View.Window
{
    public partial class PublicWindow : System.Windows.Window
    {
        public PublicWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any DataContext that is not a PublicViewModel, including null, skips InitPublicLoadData
        /// without an error.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PublicViewModel viewModel = this.DataContext as PublicViewModel;
            if (viewModel != null)
            {
                viewModel.InitPublicLoadData();
            }
        }

        /// <summary>
        /// Blur 5 makes the inactive shadow lighter than the active blur of 8. ShadowDepth 0 keeps
        /// the shadow centred, so it shows as an even halo on every side.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            DropShadowEffect effect = new DropShadowEffect();
            effect.Color = Colors.Black;
            effect.BlurRadius = 5d;
            effect.ShadowDepth = 0d;
            MainPanel.Effect = effect;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            DropShadowEffect effect = new DropShadowEffect();
            effect.Color = Colors.Black;
            effect.BlurRadius = 8d;
            effect.ShadowDepth = 0d;
            MainPanel.Effect = effect;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// DragMove needs the left button to be held down, and this handler runs on
        /// MouseLeftButtonDown, so that is true when it is called.
        /// </summary>
        private void HeadStackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
