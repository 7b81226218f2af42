using PhoneCleanUI.View;
using PhoneCleanUI.View.ViewControl;
using PhoneCleanUI.ViewModel;

namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// The main window as the panel screens reach it; the window and its view model are the ones
    /// WindowObjectManage holds.
    /// </summary>
    public class MainWindowManager
    {
        private static MainWindowManager _instance;
        private static readonly object _lockObj = new object();

        /// <summary>
        /// Creates the one shared instance lazily under a lock, so threads calling at the same time
        /// get the same object.
        /// </summary>
        public static MainWindowManager CreateInstence()
        {
            lock (_lockObj)
            {
                if (_instance == null)
                {
                    _instance = new MainWindowManager();
                }
            }
            return _instance;
        }

        /// <summary>
        /// Nothing is stored here. The value lives in WindowObjectManage, so setting it through
        /// either class changes the same window.
        /// </summary>
        public MainWindow MainWindowObject
        {
            get { return WindowObjectManage.CreateInstence().MainWindowObject; }
            set { WindowObjectManage.CreateInstence().MainWindowObject = value; }
        }

        public MainWindowViewModel MainWindowVm
        {
            get { return WindowObjectManage.CreateInstence().MainViewModelObject; }
            set { WindowObjectManage.CreateInstence().MainViewModelObject = value; }
        }

        /// <summary>
        /// Unlike the two properties above, these are kept on this instance only.
        /// </summary>
        public CleanResultView CleanResultObj { get; set; }
        public bool IsCurrResult { get; set; }
        public bool IsComputWebBrowserLocation { get; set; }
    }
}
