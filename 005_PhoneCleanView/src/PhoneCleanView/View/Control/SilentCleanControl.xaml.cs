/*
 * Drives the on/off switch for silent Wi-Fi cleaning of one device, identified by the view model's
 * _serialnumber. A click flips switchWifi, stores the new state in ProgramCaches, replays the
 * switch animation, reports the action to the analytics tracker and tells the device over the
 * socket client. Enabling only sends its message when the device is not over its scan limit and is
 * not on USB. Loading hands the switch to the view models and restores its state from
 * ToolsHelperView.WifiEnable.
 */
using PhoneCleanView.Controls;
using PhoneCleanView.DataAccess.SocketClient;
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control;
using System.Windows;
using System.Windows.Controls;
using ToolsHelper.SysLog;

namespace PhoneCleanView.View.Control
{
    /// <summary>
    /// SilentCleanControl.xaml 的交互逻辑
    /// </summary>
    public partial class SilentCleanControl : UserControl
    {
        public SilentCleanControl()
        {
            InitializeComponent();
        }

        private void WifiButton_Click(object sender, RoutedEventArgs e)
        {
            SilentCleanViewModel scVM = this.DataContext as SilentCleanViewModel;
            // IsOpen is changed before SendCleanEnableMessage reads it, so the message carries the
            // new state: closing sends disableWifiClean.
            if (switchWifi.IsOpen)
            {
                switchWifi.IsOpen = false;
                WifiCleanDisEnable(false);
                scVM.SwitchAnimation();
                SendCleanEnableMessage(switchWifi.IsOpen);

                GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.Main, "Silent Clean Close", "0");
            }
            else
            {
                GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.Main, "Silent Clean Open", "0");

                switchWifi.IsOpen = true;
                WifiCleanDisEnable(true);
                scVM.SwitchAnimation();

                // The enable message reaches the device only when CheckWifiScanIsLimit returns 0
                // and the connection is not USB. Otherwise the switch and cache still show
                // enabled, and only a log line is written.
                int inLimit = scVM.CheckWifiScanIsLimit(scVM._serialnumber);
                bool isUsb = scVM.CheckCurrDeviceConnectIsUsb(scVM._serialnumber);
                if (inLimit==0 && isUsb==false)
                {
                    SendCleanEnableMessage(switchWifi.IsOpen);
                }
                else
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Enable silent clean complete, Is limit:" + inLimit + " Is Usb:" + isUsb);
                }
            }
            // Runs for both directions, after the switch and the cache have been updated.
            scVM.UpdateSilentCleanStatus(scVM._serialnumber);
        }

        /// <summary>
        /// The flag is the new enabled state, saved per serial number. Nothing is stored when the
        /// DataContext is not a SilentCleanViewModel.
        /// </summary>
        private void WifiCleanDisEnable(bool isWifiEnable)
        {
            if (this.DataContext is SilentCleanViewModel)
            {
                SilentCleanViewModel scVM = this.DataContext as SilentCleanViewModel;
                if (scVM != null)
                {
                    ProgramCaches.CreateInstence().UpdateWifiCleanEnableStatus(isWifiEnable, scVM._serialnumber);
                }
            }
        }

        /// <summary>
        /// Picks enableWifiClean or disableWifiClean from the flag and sends it, cast to int, for
        /// the view model's serial number.
        /// </summary>
        private void SendCleanEnableMessage(bool isWifiEnable)
        {
            SilentCleanViewModel scVM = this.DataContext as SilentCleanViewModel;
            SocketClientCom socketClientCom = SocketClientCom.getInstence();
            if (isWifiEnable)
            {
                socketClientCom.SendMessage(scVM._serialnumber, (int)MessageType.enableWifiClean);
            }
            else
            {
                socketClientCom.SendMessage(scVM._serialnumber, (int)MessageType.disableWifiClean);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SilentCleanViewModel vm = this.DataContext as SilentCleanViewModel;
            if(vm!=null)
            {
                // Both view models get this switch so they can drive it later. The enabled state
                // is then read for the serial number, and SwitchAnimation shows it.
                vm._button = switchWifi;
                ProgramCaches.CreateInstence().MainWindowVM.button = switchWifi;

                bool enable = ToolsHelperView.WifiEnable(vm._serialnumber);
                vm.SilentCleanIsEnable = enable;
                vm.SwitchAnimation();
                vm.UpdateSilentCleanStatus(vm._serialnumber);
            }
        }
    }
}
