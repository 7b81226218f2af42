// Stand-in for the maker's device-connection listener (ToolsHelper.PcCommunicateTool). It watches the
// device folders named by the environment variable PHONECLEAN_DEVICE_ROOT (or the appSettings key of
// that name; several separated by the path separator): a folder holding Device.plist is a connected
// phone (Connecting, then Connected with the IPhone as sender); when the folder (or its plist) goes
// away the phone is disconnected (Disconnected). Events come on a worker thread, as from a phone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IPhoneConnector;

namespace ToolsHelper.PcCommunicateTool
{
    public static class IPhoneConnectionListener
    {
        public delegate void ConnectingHandler(string message);
        public delegate void FailToConnectHandler(string message);
        public delegate void OpenServiceFaildHandler();

        public static event ConnectingHandler Connecting;
        public static event EventHandler Connected;
        public static event EventHandler Disconnected;
        public static event FailToConnectHandler FailToConnect;
        public static event OpenServiceFaildHandler OpenServiceFaildEvent;

        private static readonly object Sync = new object();
        private static readonly Dictionary<string, IPhone> ConnectedDevices = new Dictionary<string, IPhone>();
        private static Timer _timer;

        public static bool IsSupportWifi { get; set; }

        public static bool IsSupportJailbreak { get; set; }

        /// <summary>How often the device folders are looked at, in milliseconds.</summary>
        public static int PollInterval { get; set; } = 1000;

        /// <summary>The phones connected now.</summary>
        public static List<IPhone> Devices
        {
            get
            {
                lock (Sync)
                    return ConnectedDevices.Values.ToList();
            }
        }

        /// <summary>The connected phone with that serial number or device id (else one opened by its folder).</summary>
        public static IPhone FindDevice(string serialNumber)
        {
            return Devices.FirstOrDefault(d => d.SerialNumber == serialNumber || d.DeviceId == serialNumber) ?? IPhone.FindOpened(serialNumber);
        }

        /// <summary>Starts listening: the present devices are connected at once, then the folders are watched.</summary>
        public static void ListenForEvents(FileSystemAccess access)
        {
            lock (Sync)
            {
                if (_timer == null)
                    _timer = new Timer(state => Poll(), null, 0, Timeout.Infinite);
            }
        }

        public static void StopListening()
        {
            lock (Sync)
            {
                if (_timer != null)
                    _timer.Dispose();
                _timer = null;
            }
        }

        private static void Poll()
        {
            List<string> roots = DeviceFolder.ConfiguredRoots();
            foreach (string root in roots)
            {
                string key = System.IO.Path.GetFullPath(root);
                DeviceFolder folder = new DeviceFolder(root);
                bool known;
                lock (Sync)
                    known = ConnectedDevices.ContainsKey(key);
                if (known || !folder.Present)
                    continue;
                if (Connecting != null)
                    Connecting(folder.Get("DeviceName", key));
                IPhone phone;
                try
                {
                    phone = new IPhone(folder);
                }
                catch (Exception ex)
                {
                    if (FailToConnect != null)
                        FailToConnect(ex.Message);
                    continue;
                }
                lock (Sync)
                    ConnectedDevices[key] = phone;
                if (Connected != null)
                    Connected(phone, EventArgs.Empty);
            }
            List<KeyValuePair<string, IPhone>> gone;
            lock (Sync)
                gone = ConnectedDevices.Where(d => d.Value.Restarting || !d.Value.Folder.Present || !roots.Any(r => System.IO.Path.GetFullPath(r) == d.Key)).ToList();
            foreach (KeyValuePair<string, IPhone> device in gone)
            {
                lock (Sync)
                    ConnectedDevices.Remove(device.Key);
                device.Value.IsQuerySerialNumber = false;
                if (Disconnected != null)
                    Disconnected(device.Value, EventArgs.Empty);
            }
            lock (Sync)
                if (_timer != null)
                    _timer.Change(PollInterval, Timeout.Infinite);
        }
    }
}
