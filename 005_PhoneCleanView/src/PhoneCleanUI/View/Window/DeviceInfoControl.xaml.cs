/*
 * Code-behind for a user control that only loads its XAML layout and adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using PhoneCleanUI.ViewModel.Window;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.View.Window
{
    /// <summary>
    /// Interaction logic for DeviceInfoControl.xaml
    /// </summary>
    public partial class DeviceInfoControl : UserControl
    {
        public DeviceInfoControl()
        {
            InitializeComponent();
        }
    }
}
