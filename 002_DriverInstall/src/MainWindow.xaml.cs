using System.Windows;
using System.Windows.Input;

namespace DriverInstall
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The command line: the sender's window handle, then optionally the driver's download address.
        /// </summary>
        public string[] Args { get; private set; }

        public MainWindow(string[] args)
        {
            Args = args ?? new string[0];
            InitializeComponent();
        }

        private void HeadPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
