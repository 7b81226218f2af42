/*
 * Holds one shared MainWindowManage, created on the first getInstence call. Its only state is a
 * settable MainWindow reference that other classes, such as DeviceWindowVM, reach through that
 * shared instance.
 */
namespace PhoneCleanDaemon.ViewModel
{
    public class MainWindowManage
    {
        private static MainWindowManage _instence;
        private MainWindowManage() { }

        public static MainWindowManage getInstence()
        {
            if (_instence == null)
            {
                _instence = new MainWindowManage();
                return _instence;
            }
            return _instence;
        }
        private MainWindow _mainWindow = null;


        public MainWindow MainWindow
        {
            get { return _mainWindow; }
            set { _mainWindow = value; }
        } 
    }
}
