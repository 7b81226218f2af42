using System;
using System.Collections.Generic;
using PhoneCleanDaemon.SocketService;
using PhoneCleanDaemon.ToolHelper;
using PhoneCleanDaemon.Utilities;
using PhoneCleanDaemon.ViewModel;
using ToolsHelper.Enum;
using ToolsHelper.SysLog;

namespace PhoneCleanDaemon.Model
{
    /// <summary>
    /// 所有连接设备静默处理状态的集合 (the daemon's side of PhoneCleanView.Model.SocketDevicesData)
    /// </summary>
    public class SocketDevicesData
    {
        private static SocketDevicesData _instence;

        /// <summary>
        /// Creates the one shared instance on first use; all callers then share the same
        /// dictionaries.
        /// </summary>
        public static SocketDevicesData CreateInstence()
        {
            if (_instence == null)
            {
                _instence = new SocketDevicesData();
                return _instence;
            }
            else
            {
                return _instence;
            }
        }

        /// <summary>
        /// 静默处理
        /// </summary>
        private Dictionary<string, SlientDataModel> _slientDatas = new Dictionary<string, SlientDataModel>();

        /// <summary>
        /// 静默数据
        /// </summary>
        public Dictionary<string, SlientDataModel> SlientDatas
        {
            get { return _slientDatas; }
            set { _slientDatas = value; }
        }

        private Dictionary<string, DeviceWindowVM> _deviceVMs = new Dictionary<string, DeviceWindowVM>();

        /// <summary>
        /// 每台设备的清理任务
        /// </summary>
        public Dictionary<string, DeviceWindowVM> DeviceVMs
        {
            get { return _deviceVMs; }
            set { _deviceVMs = value; }
        }

        /// <summary>
        /// 修改静默的信息
        /// </summary>
        public void UpdateSlientDataDict(SlientDataModel slientData)
        {
            try
            {
                // Entries without a serial number are never stored.
                if (string.IsNullOrEmpty(slientData.SerialNumber))
                {
                    return;
                }
                if (!SlientDatas.ContainsKey(slientData.SerialNumber))
                {
                    // The first model for a serial is stored as given, so later updates reach
                    // anyone holding that reference.
                    SlientDatas.Add(slientData.SerialNumber, slientData);
                }
                else
                {
                    // Only these five fields are copied; SerialNumber and all other fields keep
                    // their first values.
                    var tempData = SlientDatas[slientData.SerialNumber];
                    tempData.FileCount = slientData.FileCount;
                    tempData.FileSize = slientData.FileSize;
                    tempData.CommandName = slientData.CommandName;
                    tempData.SlientState = slientData.SlientState;
                    tempData.MessageName = slientData.MessageName;
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
                LogMessager.WriteInfo("SlientDataModel data number:" + slientData.SerialNumber);
            }
        }

        /// <summary>
        /// Returns null for an empty or unknown serial.
        /// </summary>
        public SlientDataModel FindSilentData(string serialNumber)
        {
            if (!string.IsNullOrEmpty(serialNumber) && SlientDatas.ContainsKey(serialNumber))
            {
                return SlientDatas[serialNumber];
            }
            return null;
        }

        /// <summary>
        /// 向PhoneClean发送设备消息.
        /// </summary>
        public void SendMessageDataToPhoneClean(SlientDataModel slientData, CommandEnum command, string messageName)
        {
            // Command and message are stamped and stored before serializing, so the dictionary
            // matches what was sent.
            slientData.CommandName = command.ToString();
            slientData.MessageName = messageName;
            UpdateSlientDataDict(slientData);
            string message = JsonSerializer.Stringify(slientData);
            // An empty serialization is not sent.
            if (!string.IsNullOrEmpty(message))
            {
                // Broadcast to every connected client, not only to the one handling this device.
                SocketCommnication.SendMessage(message);
            }
        }

        /// <summary>
        /// 静默清理状态: isCleanComplete 今日已清理完成 (SilentComplete=1), isScan PhoneClean 正通过usb使用设备,
        /// isClean 用户已开启Wifi静默清理 (WifiConfig.ini).
        /// </summary>
        public void ValidateWifiScanStatus(string serialNumber, ref bool isCleanComplete, ref bool isScan, ref bool isClean)
        {
            // Only the exact value "1" counts as completed today.
            isCleanComplete = ToolsHelpeView.GetIniConfigValue(serialNumber, "SilentComplete") == "1";
            MainWindow mainWindow = MainWindowManage.getInstence().MainWindow;
            // Without a main window the device counts as not in USB use.
            isScan = mainWindow != null && mainWindow.usbConnected.Contains(serialNumber);
            isClean = ToolsHelpeView.WifiEnable(serialNumber);
        }
    }
}
