/*
 * Controls the panels and texts of a toolbox progress window: a waiting panel, a completion panel
 * and a no-data panel. Callers move between states with SetWaitTipsMessage, SetCompleteMessage,
 * SetNoDataMessage and SetRestartMessage. Each sets the Visibility properties and localized
 * strings the view binds to. The no-data path also shows a modal prompt chosen by toolbox type and
 * then closes the owning window. The completion path picks an extra tip from the owning window's
 * runtime type. All texts come from LanguageResManager by resource id.
 */
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.Dialog;
using PhoneCleanUI.ViewModel.Window.ToolBoxViewModel;
using PhoneCleanUI.View.Dialog;
using PhoneCleanUI.View.Window.ToolBoxWindow;
using System.Windows;
using System.Text;
using System;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    public class WaitViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts Visible so the window opens in the waiting state; the other two panels start
        /// Collapsed.
        /// </summary>
        private System.Windows.Visibility _waitVisible = Visibility.Visible;
        public System.Windows.Visibility WaitVisible
        {
            get { return _waitVisible; }
            set
            {
                _waitVisible = value;
                OnPropertyChanged("WaitVisible");
            }
        }

        /// <summary>
        /// Serves two purposes: it is the owner of the no-data dialog, and its runtime type selects
        /// the completion tip. It may be null, which the dialog code checks before use.
        /// </summary>
        System.Windows.Window _parentWindow;

        public System.Windows.Window ParentWindow
        {
            get { return _parentWindow; }
            set { _parentWindow = value; }
        }

        private string _baseMessage = "";

        public string BaseMessage
        {
            get { return _baseMessage; }
            set
            {
                _baseMessage = value;
                OnPropertyChanged("BaseMessage");
            }
        }

        private string _tipsMessage = "";

        public string TipsMessage
        {
            get { return _tipsMessage; }
            set
            {
                _tipsMessage = value;
                OnPropertyChanged("TipsMessage");
            }
        }

        private Visibility _noDataVisible = Visibility.Collapsed;
        public Visibility NoDataVisible
        {
            get
            {
                return _noDataVisible;
            }
            set
            {
                _noDataVisible = value;
                OnPropertyChanged("NoDataVisible");
            }
        }

        private Visibility _completeVisible = Visibility.Collapsed;
        public Visibility CompleteVisible
        {
            get
            {
                return _completeVisible;
            }
            set
            {
                _completeVisible = value;
                OnPropertyChanged("CompleteVisible");
            }
        }

        public WaitViewModel(System.Windows.Window window)
        {
            _parentWindow = window;
            // The generic wait text is the main line until a caller replaces it.
            this.BaseMessage = LanguageResManager.GetResourceValue("text_id_107");//Please wait while processing
        }

        //Set the  results page
        public void SetNoDataMessage(ToolboxViewType toolboxViewType)
        {
            // Switches to the no-data panel and clears the main text before the prompt appears.
            // The prompt then blocks and closes the window afterward.
            WaitVisible = Visibility.Collapsed;
            CompleteVisible = Visibility.Collapsed;
            NoDataVisible = Visibility.Visible;
            this.BaseMessage = "";
            //Open Prompt
            OpenTipsMessageWindow(toolboxViewType);
        }

        /// <summary>
        /// Unlike the other state setters, this leaves both the waiting and no-data panels visible,
        /// with the reconnect hint as the main text and an empty tip.
        /// </summary>
        public void SetRestartMessage()
        {
            this.BaseMessage = LanguageResManager.GetResourceValue("text_id_89_1");//Reconnect your device to the computer or restart software if incorrect information displayed here
            this.TipsMessage = "";
            WaitVisible = Visibility.Visible;
            CompleteVisible = Visibility.Collapsed;
            NoDataVisible = Visibility.Visible;
        }

        /// <summary>
        /// Chooses the prompt text by toolbox type. A type not listed in the switch leaves the text
        /// empty, but the dialog is still shown.
        /// </summary>
        private void OpenTipsMessageWindow(ToolboxViewType toolboxViewType)
        {
            //With resource management to achieve multi-language:
            string messageText = "";
            switch(toolboxViewType)
            {
                case ToolboxViewType.AppClean:
                    messageText = LanguageResManager.GetResourceValue("text_id_271");
                    break;
                case ToolboxViewType.Calendar:
                    messageText = LanguageResManager.GetResourceValue("text_id_268");
                    break;
                case ToolboxViewType.Contact:
                    messageText = LanguageResManager.GetResourceValue("text_id_266");
                    break;
                case ToolboxViewType.MediaClean:
                    messageText = LanguageResManager.GetResourceValue("text_id_269");
                    break;
                case ToolboxViewType.MediaRepaired:
                    messageText = LanguageResManager.GetResourceValue("text_id_270");
                    break;
                case ToolboxViewType.Note:
                    messageText = LanguageResManager.GetResourceValue("text_id_267");
                    break;
                case ToolboxViewType.Photo:
                     messageText = LanguageResManager.GetResourceValue("text_id_272");
                     break;
                case ToolboxViewType.JailbreakClean:
                     messageText = LanguageResManager.GetResourceValue("text_id_273");
                     break;
                case ToolboxViewType.AppShrink:
                    messageText = LanguageResManager.GetResourceValue("text_id_435");
                    break;
                case ToolboxViewType.Recordings:
                    messageText = LanguageResManager.GetResourceValue("text_id_436");
                    break;
            }

            //Display window:
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(
            () =>
            {
                // Runs on the UI dispatcher because it creates WPF windows. Invoke makes the
                // calling thread wait until the dialog is closed and the parent is closed.
                MessageView view = new MessageView();
                MessageViewModel viewModel = new MessageViewModel(messageText, ButtonType.Ok);
                view.DataContext = viewModel;
                if (ParentWindow != null)
                {
                    // Setting the owner keeps the modal prompt attached to the toolbox window.
                    view.Owner = ParentWindow;
                }
                // ShowDialog blocks until the user presses OK, so the parent closes only after the
                // prompt is dismissed.
                view.ShowDialog();

                if (ParentWindow != null)
                {
                    // Closes the toolbox window, since there is no data to show once the user has
                    // read the prompt.
                    ParentWindow.Close();
                }

            }));
        }

        /// <summary>
        /// Shows only the completion panel, then fills the tip line for the window kind.
        /// </summary>
        public void SetCompleteMessage()
        {
            WaitVisible = Visibility.Collapsed;
            CompleteVisible = Visibility.Visible;
            NoDataVisible = Visibility.Collapsed;

            DecideTipsMessage();
        }

        /// <summary>
        /// Tests the window types in order with is. Any other type, or a null parent, gives an
        /// empty tip. The StringBuilder receives at most one value.
        /// </summary>
        private void DecideTipsMessage()
        {
            string value = "";
            StringBuilder sb = new StringBuilder();
            if (_parentWindow is CalendarWindow)
            {
                value = LanguageResManager.GetResourceValue("text_id_109");//, Sync with iTunes, and view these calendars via iCal/TimeMachine.
                sb.Append(value);
            }
            else if (_parentWindow is ContactWindow)
            {
                value = LanguageResManager.GetResourceValue("text_id_110");//, Sync with iTunes, and view these contacts via Address book/Outlook.
                sb.Append(value);
            }
            else if (_parentWindow is JailbreakCleanWindow)
            {
                value = LanguageResManager.GetResourceValue("text_id_111");
                sb.Append(value);
            }
            else if (_parentWindow is NotesWindow)
            {
                value = LanguageResManager.GetResourceValue("text_id_112");//, Sync with iTunes, and view these notes from your iPhone.
                sb.Append(value);
            }

            TipsMessage = sb.ToString();
        }

        /// <summary>
        /// Puts the caller's text on the main line and moves the generic wait text to the tip line.
        /// Panel visibility is not changed, so this fits the waiting state.
        /// </summary>
        public void SetWaitTipsMessage(string message)
        {
            this.BaseMessage = message;
            this.TipsMessage = LanguageResManager.GetResourceValue("text_id_107");//Please wait while processing
        }
    }
}
