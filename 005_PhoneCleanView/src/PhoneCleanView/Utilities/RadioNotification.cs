/*
 * Acts as a process-wide event hub: one lazily created instance exposes events for language
 * changes, theme switches, window drag or deactivation, Enter key presses, and device connecting,
 * connected, loaded and disconnected. Publishers call the matching On method, and each subscribed
 * handler then runs synchronously on the publisher's thread; with no subscribers the call does
 * nothing. Subscribers must attach to the instance returned by getInstence, because that is the
 * object the On methods raise events on.
 */
using ImobiePodLib;

namespace PhoneCleanView.Utilities
{
    /// <summary>
    /// implement the notification between message,
    /// a message should be definded in this class
    /// </summary>
    public class RadioNotification
    {
        public delegate void WindowDragOrDeactivatedHandler();
        public delegate void UpdateLanguageHandler();
        public delegate void ConnectdeviceHandler(IPod ipod);
        public delegate void LoadDeviceDataCompleteHandler(string serialNumber);
        public delegate void DisconnectDeviceHandler(string serialNumber);
        public delegate void ConnectingDeviceHandler();
        public delegate void SwitchThemeHandler();
        public delegate void KeyDownEnterHandler();
        /// <summary>
        /// Shared instance returned by getInstence; created on first use.
        /// </summary>
        private  static RadioNotification _instence = null;
        bool _isSendRadio = false;
       
        public bool IsSendRadio
        {
            get { return _isSendRadio; }
            set { _isSendRadio = value; }
        }

        public event UpdateLanguageHandler UpdateLanguageEvent;
        public event WindowDragOrDeactivatedHandler WindowDragOrDeactivatedEvent;
        public event LoadDeviceDataCompleteHandler LoadDeviceDataCompleteEvent;
        public event DisconnectDeviceHandler DisconnectDeviceEvent;
        public event ConnectdeviceHandler ConnectdeviceEvent;
        public event ConnectingDeviceHandler ConnectingDeviceEvent;
        public event SwitchThemeHandler SwitchThemeEvent;
        public event KeyDownEnterHandler KeyDownEnterEvent;
       

        /// <summary>
        /// Returns the shared hub, creating it on the first call so publishers and subscribers
        /// reach the same events.
        /// </summary>
        public static RadioNotification getInstence()
        {
            if (_instence == null)
            {
                _instence = new RadioNotification();
                return _instence;
            }
            else
            {
                return _instence; 
            }
        }

        /// <summary>
        /// Each On method raises its event only when at least one handler is attached, so calling
        /// it with no subscribers does nothing.
        /// </summary>
        public void OnConnectingDeviceEvent()
        {
            if (ConnectingDeviceEvent != null)
            {
                ConnectingDeviceEvent();
            }
        }

        /// <summary>
        /// Passes serialNumber unchanged to every attached handler, in the order they subscribed.
        /// </summary>
        public void OnLoadDeviceDataCompleteEvent(string serialNumber)
        {
            if (LoadDeviceDataCompleteEvent != null)
            {
                LoadDeviceDataCompleteEvent(serialNumber);
            }
        }

        public void OnDisconnectDeviceEvent(string serialNumber)
        {
            if (DisconnectDeviceEvent != null)
            {
                DisconnectDeviceEvent(serialNumber);
            }
        }

        /// <summary>
        /// Hands the same device object to every attached handler in subscription order.
        /// </summary>
        public void OnConnectdeviceEvent(IPod ipod)
        {
            if (ConnectdeviceEvent != null)
            {
                ConnectdeviceEvent(ipod);
            }
        }

        public void OnWindowKeyDownEnterEvent()
        {
            if (KeyDownEnterEvent != null)
            {
                KeyDownEnterEvent();
            }
        }

        public void OnWindowDragOrDeactivatedEvent()
        {
            if (WindowDragOrDeactivatedEvent != null)
            {
                WindowDragOrDeactivatedEvent();
            }
        }

        public void OnUpdateLanguageNotification()
        {
            if (UpdateLanguageEvent != null)
            {
                UpdateLanguageEvent();
            }
        }

        public void OnSwitchThemeNotification()
        {
            if(SwitchThemeEvent != null)
            {
                SwitchThemeEvent();
            }
        }
    }
}
