/*
 * Code-behind for a user control whose constructor only loads the layout defined in its XAML and
 * adds no other behavior.
 */
using PhoneClean.ViewModel;
using PhoneClean.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace PhoneClean.View
{
    /// <summary>
    /// DeviceInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceInfoView : UserControl
    {
        public DeviceInfoView()
        {
            InitializeComponent();
        }

    }
}
