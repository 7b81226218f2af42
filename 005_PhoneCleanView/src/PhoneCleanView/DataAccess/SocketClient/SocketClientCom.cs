using System;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control;
using ToolsHelper.Enum;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.SocketClient
{
    /// <summary>
    /// This app's link to the silent-clean service. Sends "serial|status" lines; reads the
    /// service's SlientDataModel JSON, turns its command into the state SilentCleanViewModel
    /// shows, keeps it in SocketDevicesData and refreshes the silent-clean view.
    /// The port is PHONECLEAN_SILENT_PORT when set, else 50210 (as the service).
    /// </summary>
    public class SocketClientCom
    {
        private static SocketClientCom _instence;
        private static object _lock = new object();
        private SocketClient _socketClient;

        /// <summary>
        /// Every call also reconnects if the link is down, under the same lock as SendMessage.
        /// </summary>
        public static SocketClientCom getInstence()
        {
            lock (_lock)
            {
                if (_instence == null)
                {
                    _instence = new SocketClientCom();
                }
                _instence.CheckConnect();
                return _instence;
            }
        }

        private void CheckConnect()
        {
            if (_socketClient != null && _socketClient.IsConnected)
                return;
            int port;
            string setting = Environment.GetEnvironmentVariable("PHONECLEAN_SILENT_PORT");
            // An unset or non-numeric value falls back to 50210.
            if (string.IsNullOrEmpty(setting) || !int.TryParse(setting, out port))
            {
                port = 50210;
            }
            _socketClient = new SocketClient();
            _socketClient.ReceiveMessageEvent += SocketClient_ReceiveMessageEvent;
            if (_socketClient.Connect(port))
            {
                //连接后请求服务重发已连接设备的状态.
                _socketClient.Send("Request|" + (int)MessageType.request);
            }
        }

        public void SendMessage(string serialNumber, int status)
        {
            lock (_lock)
            {
                CheckConnect();
                // If Connect failed, the status is dropped without a retry.
                if (_socketClient.IsConnected)
                {
                    // For example, "serial|2" for enableWifiClean.
                    _socketClient.Send(serialNumber + "|" + status);
                }
            }
        }

        private void SocketClient_ReceiveMessageEvent(string message)
        {
            // Runs on the socket's receive thread. An exception that escapes here ends the read
            // loop and closes the connection.
            SlientDataModel slientData = JsonSerializer.Parse<SlientDataModel>(message);
            if (slientData == null || string.IsNullOrEmpty(slientData.SerialNumber))
            {
                LogMessager.WriteInfo("Unknown silent clean message:" + message);
                return;
            }
            SocketDevicesData devicesData = SocketDevicesData.CreateInstence();
            // A disconnect removes the device's entry. Other commands are mapped first, so
            // SocketDevicesData only holds view states.
            if (slientData.CommandName == CommandEnum.DisConnected.ToString())
            {
                devicesData.SlientDatas.Remove(slientData.SerialNumber);
            }
            else
            {
                slientData.CommandName = ToViewCommand(slientData.CommandName);
                devicesData.UpdateSlientDataDict(slientData);
            }
            try
            {
                // Caught here so that a view error does not close the connection.
                RefreshSilentCleanView(slientData.SerialNumber);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Refresh silent clean view failed:" + ex.Message);
            }
        }

        /// <summary>
        /// 静默清理页面正显示该设备时刷新.
        /// </summary>
        private void RefreshSilentCleanView(string serialNumber)
        {
            SilentCleanViewModel silentVM = ProgramCaches.CreateInstence().MainWindowVM.ControlViewModel as SilentCleanViewModel;
            // Refreshes only when the silent-clean page is showing this same device.
            if (silentVM != null && silentVM._serialnumber == serialNumber)
            {
                silentVM.ChangeDeviceWifiCleanData(serialNumber);
            }
        }

        /// <summary>
        /// The service's command names and the silent-clean states they show.
        /// UpdateItemFeature stays as it is: the view shows it as progress (count, size, file).
        /// </summary>
        public static string ToViewCommand(string commandName)
        {
            if (commandName == CommandEnum.Connected.ToString() || commandName == CommandEnum.Response.ToString())
                return CommandEnum.Still.ToString();
            if (commandName == CommandEnum.CleanComplete.ToString())
                return CommandEnum.Completed.ToString();
            if (commandName == CommandEnum.ReturnCleanOverPassFromDevice.ToString())
                return CommandEnum.ImproWifiScanIsLimit.ToString();
            if (commandName == CommandEnum.ReturnCleanStopFromDevice.ToString())
                return CommandEnum.UserPause.ToString();
            if (commandName == CommandEnum.CleanFailedFromDevice.ToString())
                return CommandEnum.Terminate.ToString();
            // Unknown names pass through unchanged.
            return commandName;
        }
    }
}
