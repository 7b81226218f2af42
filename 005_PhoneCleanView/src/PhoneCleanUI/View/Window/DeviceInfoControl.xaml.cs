using System.Windows;
using System.Windows.Controls;
using PhoneClean.Controllers;
using PhoneCleanUI.View.SubPanels;
using PhoneCleanUI.ViewModel.Window;
using PhoneCleanUI.ViewModel.ReportData;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.Baseinfo;
using PhoneCleanUI.ViewModel.AnimaView;
using PhoneCleanUI.ViewModel.Singleton;

namespace PhoneCleanUI.View.Window
{
    /// <summary>
    /// Interaction logic for DeviceInfoControl.xaml
    /// </summary>
    public partial class DeviceInfoControl : UserControl
    {
        public DeviceInfoControl()
        {
            // Only loads the XAML, which holds one empty border; the control has no logic of its
            // own.
            InitializeComponent();
        }
    }
}
