using System.Windows;
using System.Windows.Controls;

namespace PhoneClean.View
{
    /// <summary>
    /// Interaction logic for NoConnectView.xaml
    /// </summary>
    public partial class NoConnectView : UserControl
    {
        public NoConnectView()
        {
            InitializeComponent();
        }
    }
}
