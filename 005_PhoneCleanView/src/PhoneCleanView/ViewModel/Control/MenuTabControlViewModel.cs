using System.Collections.ObjectModel;
using System.Linq;

namespace PhoneCleanView.ViewModel.Control
{
    /// <summary>
    /// The device list of the main window (the device popup): every device seen since start, USB
    /// or wireless, and the one the views work on (CurrDeviceData).
    /// </summary>
    public class MenuTabControlViewModel : ViewModelBase
    {
        private ObservableCollection<DeviceDataViewModel> _deviceCollection = new ObservableCollection<DeviceDataViewModel>();
        public ObservableCollection<DeviceDataViewModel> DeviceCollection
        {
            get { return _deviceCollection; }
            set
            {
                _deviceCollection = value;
                OnPropertyChanged("DeviceCollection");
            }
        }

        private DeviceDataViewModel _currDeviceData;
        public DeviceDataViewModel CurrDeviceData
        {
            get { return _currDeviceData; }
            set
            {
                _currDeviceData = value;
                foreach (DeviceDataViewModel item in _deviceCollection)
                {
                    item.SelectDevice = item == value;
                }
                OnPropertyChanged("CurrDeviceData");
            }
        }

        /// <summary>
        /// Devices that are still connected, by USB or wireless.
        /// </summary>
        public int DeviceCount
        {
            get { return _deviceCollection.Count(d => !d.IsDisconnect); }
        }

        public int GetUsbConnectCount()
        {
            return _deviceCollection.Count(d => !d.IsDisconnect && d.ConnectType == ConnectEnum.UsbConnect);
        }

        /// <summary>
        /// Any listed device with this identity, connected or not.
        /// </summary>
        public DeviceDataViewModel FindDeviceDataViewModel(string deviceIdentity)
        {
            return _deviceCollection.FirstOrDefault(d => d.DeviceIdentity == deviceIdentity);
        }

        /// <summary>
        /// The connected device with this serial number, or null.
        /// </summary>
        public DeviceDataViewModel FindDeviceDataVM(string serialNumber)
        {
            return _deviceCollection.FirstOrDefault(d => !d.IsDisconnect && d.DeviceIdentity == serialNumber);
        }

        public void AddDevice(DeviceDataViewModel deviceData)
        {
            DeviceDataViewModel old = FindDeviceDataViewModel(deviceData.DeviceIdentity);
            if (old != null)
            {
                _deviceCollection[_deviceCollection.IndexOf(old)] = deviceData;
                if (_currDeviceData == old)
                {
                    CurrDeviceData = deviceData;
                }
            }
            else
            {
                _deviceCollection.Add(deviceData);
            }
            OnPropertyChanged("DeviceCount");
        }

        public void RemoveDevice(DeviceDataViewModel deviceData)
        {
            _deviceCollection.Remove(deviceData);
            if (_currDeviceData == deviceData)
            {
                CurrDeviceData = _deviceCollection.FirstOrDefault(d => !d.IsDisconnect);
            }
            OnPropertyChanged("DeviceCount");
        }
    }
}
