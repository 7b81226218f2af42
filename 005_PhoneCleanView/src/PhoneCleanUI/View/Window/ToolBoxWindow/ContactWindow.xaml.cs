/*
 * Connects a contact window to the ContactViewModel found in its DataContext and forwards user
 * actions to it. On load, the window hands the view model a reference to itself and a new
 * WaitViewModel, then calls RevealDataMain. On closing, it calls CleanViewData. Checkbox clicks
 * and the delete button each call a view model method. One DropShadowEffect is reused on
 * MainPanel, with a wider blur while the window is active.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.Window.ToolBoxViewModel;

namespace PhoneCleanUI.View.Window.ToolBoxWindow
{
    /// <summary>
    /// ContactWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ContactWindow : System.Windows.Window
    {
        DropShadowEffect shadowEffect;
        /// <summary>
        /// Re-entry guard. It stays true while BaseCheckBoxMethod runs, so a nested click on that
        /// checkbox during the call is ignored.
        /// </summary>
        private bool _isClicked = false;
        public ContactWindow()
        {
            InitializeComponent();
            // The effect is created once and only its blur radius changes later. A depth of 0
            // spreads the shadow evenly around MainPanel.
            shadowEffect = new DropShadowEffect();
            shadowEffect.Color = Colors.Black;
            shadowEffect.BlurRadius = 13;
            shadowEffect.ShadowDepth = 0;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var dataModel = this.DataContext as ContactViewModel;
            if (dataModel != null)
            {
                // Both references are set before RevealDataMain runs, so they are available during
                // that call.
                dataModel.contactWindow = this;
                dataModel.WaitVM = new WaitViewModel(this);
                dataModel.RevealDataMain();
            }
        }
        private void Window_Deactivated(object sender, EventArgs e)
        {
            shadowEffect.BlurRadius = 8;
            this.MainPanel.Effect = shadowEffect;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            shadowEffect.BlurRadius = 13;
            this.MainPanel.Effect = shadowEffect;
        }

        private void HeadPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            object v = e.OriginalSource;
            // Presses that start on an Image or a Grid do not start DragMove, so only other parts
            // of the header drag the window.
            if (!(v is Image || v is Grid))
            {
                DragMove();
            }
        }

        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            // Minimizes the window registered as MainWindowObject, not this window. Nothing
            // happens if none is registered.
            WindowObjectManage wom = WindowObjectManage.CreateInstence();
            if (wom.MainWindowObject != null)
            {
                wom.MainWindowObject.WindowState = WindowState.Minimized;
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            var dataModel = this.DataContext as ContactViewModel;
            if (dataModel != null)
            {
                // Closing is never cancelled here. The view model clears its data on every close.
                dataModel.CleanViewData();
            }
        }

        #region HeadListBox选中
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var dataModel = this.DataContext as ContactViewModel;
            if (dataModel != null)
            {
                // A click on a row checkbox lets the view model recompute the base checkbox state.
                dataModel.UpdateBaseCheckBoxState();
            }
        }

        private void CheckBox_Click_1(object sender, RoutedEventArgs e)
        {
            if (_isClicked == false)
            {
                _isClicked = true;
                CheckBox box = sender as CheckBox;
                var dataModel = this.DataContext as ContactViewModel;
                if (dataModel != null)
                {
                    dataModel.BaseCheckBoxMethod(box.IsChecked.Value);
                }
                _isClicked = false;
            }
        }
        #endregion

        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            var dataModel = this.DataContext as ContactViewModel;
            if (dataModel != null)
            {
                dataModel.DeleteCheckedContacts();
            }
        }
    }
}
