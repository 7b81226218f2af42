/*
 * Shows an update window with no logic of its own beyond setup and looks. The constructor sets
 * both the window title and the title label from ToolsHelpeView.GetWindowTitle. When loading
 * finishes, the window gives UpdateViewModel a reference to itself. Activation and deactivation
 * change MainPanel's drop shadow, and a left-button press on the header drags the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.Window;

namespace PhoneCleanUI.View.Window
{
    public partial class UpdateWindow : System.Windows.Window
    {
        public UpdateWindow()
        {
            InitializeComponent();
            // This must come after InitializeComponent, because lblTitle stays null until the XAML
            // has been loaded and its parts connected.
            SetWindowTitle();
        }

        /// <summary>
        /// Can be called again later to refresh the caption bar and the title label together.
        /// </summary>
        public void SetWindowTitle()
        {
            string title = ToolsHelpeView.GetWindowTitle();
            this.Title = title;
            lblTitle.Content = title;
        }

        private void HeadStackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Each call builds a new effect. Blur 5 when inactive against 8 when active makes the
        /// window's edge fainter while it has lost focus.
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

        /// <summary>
        /// Only an UpdateViewModel receives windowObject. Any other DataContext, or none, leaves
        /// that view model without a window reference.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateViewModel viewModel = this.DataContext as UpdateViewModel;
            if (viewModel != null)
            {
                viewModel.windowObject = this;
            }
        }
    }
}
