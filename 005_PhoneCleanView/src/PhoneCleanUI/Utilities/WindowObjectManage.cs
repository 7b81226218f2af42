using System.Windows.Controls;
using ImobiePodLib;
using PhoneCleanUI.Controls.WebBrowseControl;
using PhoneCleanUI.View;
using PhoneCleanUI.ViewModel;
using PhoneCleanUI.ViewModel.ControlViewModel;

namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// Holds the windows and state the screens share: main window and view model, splash, the
    /// view on show, the edition's language flags.
    /// </summary>
    public class WindowObjectManage
    {
        private static WindowObjectManage _instance;
        private static readonly object _lockObj = new object();

        /// <summary>
        /// CreateInstence is the only way to get an instance. A new instance starts on the welcome
        /// view.
        /// </summary>
        private WindowObjectManage()
        {
            StayView = CurrentStayView.WelcomeView;
        }

        /// <summary>
        /// Lazy creation under a lock, so concurrent callers share one instance.
        /// </summary>
        public static WindowObjectManage CreateInstence()
        {
            lock (_lockObj)
            {
                if (_instance == null)
                {
                    _instance = new WindowObjectManage();
                }
            }
            return _instance;
        }

        public MainWindow MainWindowObject { get; set; }
        public MainWindowViewModel MainViewModelObject { get; set; }
        public SplashWindow SplashWindow { get; set; }
        public CurrentStayView StayView { get; set; }
        public bool IsJpVersion { get; set; }
        public bool IsSelLang { get; set; }
        public WebBrowserOverlay wbo { get; set; }
        public ResultViewModel ResultVM { get; set; }
        public bool IsCleanBrowse { get; set; }
        public bool IsDelAtt { get; set; }

        /// <summary>
        /// The device shown in the device frame, null when none is connected.
        /// </summary>
        public IPod GetSelectDevicePodObject()
        {
            // Null until the main view model and its device view exist.
            if (MainViewModelObject == null || MainViewModelObject.DeviceVM == null)
            {
                return null;
            }
            IPod ipod = null;
            // The frame's DataContext is read on the view's dispatcher thread. Invoke waits for
            // that read, so ipod is set before the return.
            MainViewModelObject.DeviceVM.Dispatcher.Invoke(() =>
            {
                DeviceFrameViewModel frameVM = MainViewModelObject.DeviceVM.DataContext as DeviceFrameViewModel;
                if (frameVM != null)
                {
                    ipod = frameVM._ipod;
                }
            });
            return ipod;
        }
    }
}
