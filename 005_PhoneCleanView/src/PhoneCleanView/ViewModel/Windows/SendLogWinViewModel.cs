using PhoneCleanView.Utilities;
using PhoneCleanView.View.Windows;
using System;
using System.Windows.Input;
using ToolsHelper.SysLog;

namespace PhoneCleanView.ViewModel.Windows
{
    /// <summary>
    /// The send-log window: Send opens the support page, where the log is handed in, and closes
    /// the window; Cancel only closes it.
    /// </summary>
    public class SendLogWinViewModel : ViewModelBase
    {
        private IntPtr _windowHandle;

        public SendLogWindow sendLogWindow;

        public SendLogWinViewModel(IntPtr windowHandle)
        {
            _windowHandle = windowHandle;
        }

        private ICommand _sendLogCommand;
        public ICommand SendLogCommand
        {
            get
            {
                if (_sendLogCommand == null)
                {
                    _sendLogCommand = new RelayCommand(param => SendLogMethod());
                }
                return _sendLogCommand;
            }
        }

        private ICommand _cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new RelayCommand(param => CloseWindow());
                }
                return _cancelCommand;
            }
        }

        private void SendLogMethod()
        {
            string url = AgentsCustom.CreateInstence().GetProductAssignUrl("SupportUrl");
            LogMessager.WriteInfo("Send log to support page.");
            if (!string.IsNullOrEmpty(url))
            {
                ToolsHelperView.OpenWebPage(url);
            }
            CloseWindow();
        }

        private void CloseWindow()
        {
            if (sendLogWindow != null)
            {
                sendLogWindow.Close();
            }
        }
    }
}
