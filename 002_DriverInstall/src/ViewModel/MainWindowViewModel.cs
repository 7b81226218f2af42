using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DriverInstall.Utilities;

namespace DriverInstall.ViewModel
{
    /// <summary>
    /// Downloads the driver package, runs it, and reports the outcome to the sender window once:
    /// install_success, or install_failed on a failed download, a failed install or a cancel.
    /// </summary>
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        private Window mainWindow = null;
        private long senderWindowHandle = 0;
        private string downloadUrl = "";
        private DownloadWebFile downloader = null;
        private bool isBusy = false;
        private bool isCancel = false;

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand InstallCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        private string statusText = "";
        public string StatusText
        {
            get { return statusText; }
            set { statusText = value; OnPropertyChanged("StatusText"); }
        }

        private double progressValue = 0;
        public double ProgressValue
        {
            get { return progressValue; }
            set { progressValue = value; OnPropertyChanged("ProgressValue"); }
        }

        private string progressMessage = "";
        public string ProgressMessage
        {
            get { return progressMessage; }
            set { progressMessage = value; OnPropertyChanged("ProgressMessage"); }
        }

        private string rateText = "";
        public string RateText
        {
            get { return rateText; }
            set { rateText = value; OnPropertyChanged("RateText"); }
        }

        public MainWindowViewModel(Window window)
        {
            mainWindow = window;
            // Any other window type yields no arguments, so the handle stays 0 and the address
            // comes from the resources.
            string[] args = window is MainWindow ? ((MainWindow)window).Args : new string[0];
            if (args.Length > 0)
            {
                // A non-numeric first argument leaves the handle at 0; Finish then finds no window
                // and the outcome is not sent.
                long.TryParse(args[0], out senderWindowHandle);
            }
            // The address PhoneCleanView passes wins over the one in the language dictionary.
            downloadUrl = args.Length > 1 ? args[1] : LanguageResManager.GetResourceValue("Url_Driver_Download");
            StatusText = LanguageResManager.GetResourceValue("Driver_Tip");
            // Install is disabled while isBusy, so a second download can't start on top of the
            // first.
            InstallCommand = new RelayCommand(o => Install(), o => !isBusy);
            CancelCommand = new RelayCommand(o => Cancel());
        }

        private void Install()
        {
            AgreementWindow agreementWindow = new AgreementWindow();
            agreementWindow.Owner = mainWindow;
            agreementWindow.ShowDialog();

            // Set before the download starts, so the install command turns off and Cancel takes
            // the download-stopping route.
            isBusy = true;
            StatusText = LanguageResManager.GetResourceValue("Driver_Downloading");
            downloader = new DownloadWebFile();
            // The downloader's events are not assumed to be on the UI thread; every bound property
            // is set through the dispatcher.
            downloader.progressValue += value => OnUI(() => ProgressValue = value);
            downloader.progressMessage += message => OnUI(() => ProgressMessage = message);
            // rate is in bytes per second; e.g. 51200 shows as "50" followed by the resource unit
            // and "/s".
            downloader.progressRate += rate => OnUI(() => RateText = (rate / 1024).ToString() + " " + LanguageResManager.GetResourceValue("Capacity_K") + "/s");
            downloader.progressCompleted += Downloader_progressCompleted;
            string url = downloadUrl;
            Task.Run(() =>
            {
                try
                {
                    // new Uri throws on a relative or empty address; the catch below turns that
                    // into install_failed.
                    string fileName = Path.GetFileName(new Uri(url).LocalPath);
                    // An address whose path ends without a file name is saved as DriverSetup.exe
                    // in the temp folder.
                    string filePath = Path.Combine(Path.GetTempPath(), string.IsNullOrEmpty(fileName) ? "DriverSetup.exe" : fileName);
                    // A file left by an earlier run is removed first.
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    downloader.DownlodToPC(filePath, url);
                }
                catch (Exception)
                {
                    // Any failure before or while starting the download is reported as a failed
                    // download.
                    Downloader_progressCompleted(false, false, "");
                }
            });
        }

        private void Downloader_progressCompleted(bool checkedWebFileSuccess, bool downloadSuccess, string filepath)
        {
            // A cancel wins over the download's own result and closes without a message.
            if (isCancel)
            {
                OnUI(() => Finish(false, null));
                return;
            }
            if (!downloadSuccess)
            {
                OnUI(() => Finish(false, LanguageResManager.GetResourceValue("Driver_DownloadFailed")));
                return;
            }
            // The wait below blocks the calling thread until the installer exits; only the UI
            // updates go through the dispatcher.
            OnUI(() => StatusText = LanguageResManager.GetResourceValue("Driver_Installing"));
            bool installSuccess = false;
            try
            {
                using (Process process = Process.Start(filepath))
                {
                    process.WaitForExit();
                    // Only exit code 0 counts as success.
                    installSuccess = process.ExitCode == 0;
                }
            }
            catch (Exception)
            {
                installSuccess = false;
            }
            OnUI(() => Finish(installSuccess, installSuccess ? null : LanguageResManager.GetResourceValue("Driver_InstallFailed")));
        }

        private void Cancel()
        {
            // During a download, cancel only flags and stops it; Finish is left to the completion
            // handler.
            if (isBusy && downloader != null)
            {
                isCancel = true;
                downloader.Cancel();
            }
            else if (!isBusy)
            {
                // Before any download, cancel reports install_failed and closes at once.
                Finish(false, null);
            }
        }

        /// <summary>
        /// Reports the outcome, shows the failure text if there is one, and closes the program.
        /// </summary>
        private void Finish(bool installSuccess, string failedMessage)
        {
            isBusy = false;
            // The outcome is sent before any dialog, so the sender hears it while the message box
            // is still open.
            ContactWithSender.SendMessage("", senderWindowHandle, installSuccess ? "install_success" : "install_failed");
            if (!string.IsNullOrEmpty(failedMessage))
            {
                MessageWindow messageWindow = new MessageWindow();
                messageWindow.Owner = mainWindow;
                messageWindow.WindowText.Text = failedMessage;
                messageWindow.ShowDialog();
            }
            mainWindow.Close();
        }

        private void OnUI(Action action)
        {
            // BeginInvoke queues without waiting, so background callers never block on the UI
            // thread.
            mainWindow.Dispatcher.BeginInvoke(action);
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
