/*
 * Connects the SMS detail view to the SMSViewModel found in its DataContext, and every handler
 * does nothing when the DataContext is not one. On load it gives the view model the DetailPanel.
 * The select-all box pushes its state to every chat. A row's checkbox resets that row's clean
 * totals and then asks the view model to recompute the select-all state. A double-click on a row
 * opens the details for that row's RowId.
 */
using PhoneCleanUI.Controls;
using PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PhoneCleanUI.View.Control.Details
{
    /// <summary>
    /// SMSControl.xaml 的交互逻辑
    /// </summary>
    public partial class SMSControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Set only while AllCheckChatMessage runs, so a nested AllCheckBox_Click that arrives
        /// during that call returns without doing anything.
        /// </summary>
        private bool _isClicked = false;
        public SMSControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SMSViewModel dataModel = this.DataContext as SMSViewModel;
            if (dataModel != null)
            {
                dataModel.MainPanel = this.DetailPanel;
            }
        }

        private void AllCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (!this._isClicked)
            {
                this._isClicked = true;
                SMSViewModel dataModel = this.DataContext as SMSViewModel;
                if (null != dataModel)
                {
                    CheckBox cbx = sender as CheckBox;
                    dataModel.AllCheckChatMessage(cbx.IsChecked.Value);
                }
                this._isClicked = false;
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            SMSViewModel dataModel = this.DataContext as SMSViewModel;
            if (null != dataModel)
            {
                CheckBox cbx = sender as CheckBox;
                // A null (indeterminate) state is changed to false, so the row box only switches
                // between checked and unchecked.
                if (!cbx.IsChecked.HasValue)
                {
                    cbx.IsChecked = false;
                }
                if (null != cbx.DataContext)
                {
                    SMSDataModel sms = cbx.DataContext as SMSDataModel;
                    if (null != sms)
                    {
                        // Whatever the new check state, the amount to clean is reset to the row's
                        // full totals, both its message count and its size.
                        sms.CleanMsgCount = sms.MessageCount;
                        sms.CleanMsgSize = sms.MessageSize;
                    }
                }
                // Runs after the row has changed, so the select-all box reflects the new row
                // state.
                dataModel.ControlAllCheckState();
            }
        }

        private void InnerBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click opens the details; a single press does nothing here.
            if (e.ClickCount == 2)
            {
                SMSViewModel dataModel = this.DataContext as SMSViewModel;
                if (null != dataModel)
                {
                    Border bd = sender as Border;
                    if (null != bd.DataContext)
                    {
                        SMSDataModel sms = bd.DataContext as SMSDataModel;
                        if (null != sms)
                        {
                            dataModel.DetailFileCommand(sms.RowId);
                        }
                    }
                }
            }
        }
    }
}
