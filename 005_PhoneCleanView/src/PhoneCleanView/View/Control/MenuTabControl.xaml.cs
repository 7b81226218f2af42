/*
 * Code-behind for a menu user control that only builds its markup-defined content in the
 * constructor and adds no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PhoneCleanView.View.Control
{
    /// <summary>
    /// MenuTabControl.xaml 的交互逻辑
    /// </summary>
    public partial class MenuTabControl : UserControl
    {
        public MenuTabControl()
        {
            InitializeComponent();
        }
        private void MenuDevicesButton_Checked(object sender, RoutedEventArgs e)
        {

        }
    }
}
