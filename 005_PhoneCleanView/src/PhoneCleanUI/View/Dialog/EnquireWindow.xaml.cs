/*
 * Modal question dialog that shows a message and lets the user pick a "before" choice, an "after"
 * choice or cancel. After the window closes, the caller reads Result to see whether a choice was
 * made, then reads IsCleanBefore to see which one. The constructor's EnquireEnum decides which
 * choice buttons appear, and the title comes from ToolsHelpeView. The drop shadow's blur changes
 * when the window gains or loses focus, and dragging the header moves the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.View.Dialog
{
    /// <summary>
    /// Interaction logic for EnquireWindow.xaml
    /// </summary>
    public partial class EnquireWindow : System.Windows.Window
    {
        /// <summary>
        /// Becomes true only through BtnBefore or BtnAfter. Cancel sets it false, and the close
        /// button leaves it at its default of false.
        /// </summary>
        private bool _result;
        public bool Result
        {
            get { return _result; }
            set { _result = value; }
        }

        /// <summary>
        /// Meaningful only when Result is true. It stays true unless BtnAfter is clicked.
        /// </summary>
        private bool _isCleanBefore = true;//default is true
        public bool IsCleanBefore
        {
            get { return _isCleanBefore; }
            set { _isCleanBefore = value; }
        }

        public EnquireWindow()
        {
            InitializeComponent();
            string title = ToolsHelpeView.GetWindowTitle();
            lblTitle.Content = title;
            Title = title;
        }

        /// <summary>
        /// For AfterButton only BtnAfter is visible, and for BeforeButton only BtnBefore. AllButton
        /// shows both. Any other value leaves the visibility set in the XAML.
        /// </summary>
        public EnquireWindow(string message, EnquireEnum enquireButton)
        {
            InitializeComponent();
            string title = ToolsHelpeView.GetWindowTitle();
            lblTitle.Content = title;
            Title = title;
            txtMessage.Text = message;
            switch (enquireButton)
            {
                case EnquireEnum.AfterButton:
                    BtnAfter.Visibility = Visibility.Visible;
                    BtnBefore.Visibility = Visibility.Collapsed;
                    break;
                case EnquireEnum.BeforeButton:
                    BtnBefore.Visibility = Visibility.Visible;
                    BtnAfter.Visibility = Visibility.Collapsed;
                    break;
                case EnquireEnum.AllButton:
                    BtnAfter.Visibility = Visibility.Visible;
                    BtnBefore.Visibility = Visibility.Visible;
                    break;
            }
        }
        #region Event

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The inactive window uses a blur of 5 and the active one 8, so the shadow's strength
        /// shows which window has focus.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            MainPanel.Effect = new DropShadowEffect() { Color = Colors.Black, BlurRadius = 5, ShadowDepth = 0 };
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            MainPanel.Effect = new DropShadowEffect() { Color = Colors.Black, BlurRadius = 8, ShadowDepth = 0 };
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            // Minimizes the owner window, not this dialog, so it needs Owner to be set by the
            // caller.
            Owner.WindowState = WindowState.Minimized;
        }
        #endregion

        /// <summary>
        /// DragMove needs the left mouse button held down, which this event guarantees. It lets the
        /// header move the window.
        /// </summary>
        private void HeadStackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void TextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            double topPadding = textBlock.Margin.Top;
            double bottomPadding = textBlock.Margin.Bottom;
            double winHeight = e.NewSize.Height;

        }

        private void PanelContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {


        }

        private void BtnBefore_Click(object sender, RoutedEventArgs e)
        {
            Result = true;
            IsCleanBefore = true;
            this.Close();
        }

        private void BtnAfter_Click(object sender, RoutedEventArgs e)
        {
            Result = true;
            IsCleanBefore = false;
            this.Close();
        }

        /// <summary>
        /// IsCleanBefore is left unchanged here, so callers must check Result before trusting it.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Result = false;
            this.Close();
        }
    }
}
