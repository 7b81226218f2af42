/*
 * Holds the display state of one connected device: its class, connection kind, name, storage
 * figures, flags, commands and pictures. A device object, when given, supplies the class and the
 * wired storage figures, while over Wi-Fi the storage figures come from values set on this object.
 * SetDeviceImage turns the class, IsWifi and IsDisconnect into a pair of images on the UI
 * dispatcher. Those three inputs raise no notification, so callers must call SetDeviceImage again
 * after changing them. IsSandbox derives from the device's product version and decides the first
 * quick-scan description entry.
 */
#region

using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using IPhoneConnector;
using PhoneCleanView.Utilities;

#endregion

namespace PhoneCleanView.ViewModel.Control
{
    /// <summary>
    ///     DeviceDataViewModel
    /// </summary>
    public class DeviceDataViewModel : ViewModelBase
    {
        /// <summary>
        /// The connected device. It is null when this object is built through the parameterless or
        /// class-string constructor, and then the wired storage figures read 0 and IsSandbox is
        /// false.
        /// </summary>
        public IPhone _iphone;

        /// <summary>
        ///     Gets or sets DeviceClass
        /// </summary>
        public string DeviceClass
        {
            // An empty or null stored class reads back as the iPhone name. SetDeviceImage tests
            // the raw field instead, so such a device gets no image rather than the iPhone image.
            get
            {
                if (string.IsNullOrEmpty(_deviceClass))
                {
                    return DeviceTypeEnum.iPhone.ToString();
                }
                return _deviceClass;
            }
            set
            {
                // Set without a change notification and without refreshing the images; call
                // SetDeviceImage afterwards to update them.
                _deviceClass = value;
            }
        }

        private string _deviceClass = "";

        /// <summary>
        ///     Gets or sets ConnectType
        /// </summary>
        private ConnectEnum _connectType = ConnectEnum.WifiCacheConnect;

        public ConnectEnum ConnectType
        {
            get { return _connectType; }
            set
            {
                _connectType = value;
                OnPropertyChanged("ConnectType");
            }
        }

        /// <summary>
        ///     Gets or sets SelectDevice
        /// </summary>
        private bool _selectDevice;

        public bool SelectDevice
        {
            get { return _selectDevice; }
            set
            {
                _selectDevice = value;
                OnPropertyChanged("SelectDevice");
            }
        }

        /// <summary>
        ///     Gets or sets DeviceIdentity
        /// </summary>
        private string _deviceIdentity;

        public string DeviceIdentity
        {
            get { return _deviceIdentity; }
            set { _deviceIdentity = value; }
        }

        private DeviceViewEnum _deviceViewIdentity = DeviceViewEnum.DefaultView;

        /// <summary>
        ///     Gets or sets DeviceViewIdentity
        /// </summary>
        public DeviceViewEnum DeviceViewIdentity
        {
            get { return _deviceViewIdentity; }
            set { _deviceViewIdentity = value; }
        }

        /// <summary>
        ///     Gets or sets DeviceImgPath
        /// </summary>
        private BitmapSource _deviceImgPath;

        public BitmapSource DeviceImgPath
        {
            get { return _deviceImgPath; }
            set
            {
                _deviceImgPath = value;
                OnPropertyChanged("DeviceImgPath");
            }
        }

        /// <summary>
        ///     Gets or sets DeviceSelImgPath
        /// </summary>
        private BitmapSource _deviceSelImgPath;

        public BitmapSource DeviceSelImgPath
        {
            get { return _deviceSelImgPath; }
            set
            {
                _deviceSelImgPath = value;
                OnPropertyChanged("DeviceSelImgPath");
            }
        }

        /// <summary>
        /// Chooses one image and assigns it to both the normal and the selected picture. The Wi-Fi
        /// variant is used only when IsWifi is set and IsDisconnect is not. Example: class iPad
        /// with IsWifi true and IsDisconnect true gives the plain iPad image. An empty class leaves
        /// both pictures unchanged.
        /// </summary>
        public void SetDeviceImage()
        {
            // Dispatcher.Invoke runs the body synchronously on the application's UI thread and
            // blocks the caller until it returns, so the BitmapImage objects belong to that
            // thread; Application.Current must exist.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (!string.IsNullOrEmpty(_deviceClass))
                {
                    if (_deviceClass == DeviceTypeEnum.iPhone.ToString())
                    {
                        if (IsWifi)
                        {
                            if (!IsDisconnect)
                            {
                                // Each resource value must be an absolute URI string, because the
                                // Uri constructor throws on a relative or malformed one.
                                DeviceImgPath =
                                    new BitmapImage(
                                        new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceiPhoneWifi_1")));
                                DeviceSelImgPath =
                                    new BitmapImage(
                                        new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceiPhoneWifi_1")));
                            }
                            else
                            {
                                DeviceImgPath =
                                    new BitmapImage(
                                        new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceiPhone_1")));
                                DeviceSelImgPath =
                                    new BitmapImage(
                                        new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceiPhone_1")));
                            }
                        }
                        else
                        {
                            DeviceImgPath =
                                new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceiPhone_1")));
                            DeviceSelImgPath =
                                new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceiPhone_1")));
                        }
                    }
                    else if (_deviceClass == DeviceTypeEnum.iPad.ToString())
                    {
                        if (IsWifi)
                        {
                            if (!IsDisconnect)
                            {
                                DeviceImgPath =
                                    new BitmapImage(
                                        new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceiPadWifi_1")));
                                DeviceSelImgPath =
                                    new BitmapImage(
                                        new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceiPadWifi_1")));
                            }
                            else
                            {
                                DeviceImgPath =
                                    new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceiPad_1")));
                                DeviceSelImgPath =
                                    new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceiPad_1")));
                            }
                        }
                        else
                        {
                            DeviceImgPath =
                                new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceiPad_1")));
                            DeviceSelImgPath =
                                new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceiPad_1")));
                        }
                    }
                    else
                    {
                        // Any non-empty class that is neither iPhone nor iPad, including
                        // unrecognised ones, falls through to the iPod images.
                        if (IsWifi)
                        {
                            if (!IsDisconnect)
                            {
                                DeviceImgPath =
                                    new BitmapImage(
                                        new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceiPodWifi_1")));
                                DeviceSelImgPath =
                                    new BitmapImage(
                                        new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceiPodWifi_1")));
                            }
                            else
                            {
                                DeviceImgPath =
                                    new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceiPod_1")));
                                DeviceSelImgPath =
                                    new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceiPod_1")));
                            }
                        }
                        else
                        {
                            DeviceImgPath =
                                new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceiPod_1")));
                            DeviceSelImgPath =
                                new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_DeviceiPod_1")));
                        }
                    }
                }
            });
        }

        /// <summary>
        ///     Gets or sets DeviceName
        /// </summary>
        private string _deviceName;

        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                _deviceName = value;
                OnPropertyChanged("DeviceName");
            }
        }

        /// <summary>
        ///     Gets or sets DeviceTotalCapacity
        /// </summary>
        private long _deviceTotalCapacity;

        /// <summary>
        /// Over Wi-Fi the figure comes from DiskTotalCapacity, which is set from outside. On a
        /// wired link it is read from the device info on every get, and it is 0 when there is no
        /// device or no device info.
        /// </summary>
        public long DeviceTotalCapacity
        {
            get
            {
                // 总可用空间，wifi下需要用真实总空间做计算
                if (IsWifi)
                {
                    return DiskTotalCapacity;
                }
                else
                {
                    if (null != _iphone && null != _iphone.DeviceBaseInfo)
                    {
                        return _iphone.DeviceBaseInfo.TotalDiskCapacity;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            set
            {
                _deviceTotalCapacity = value;
                OnPropertyChanged("DeviceTotalCapacity");
            }
        }

        /// <summary>
        ///     Gets or sets DeviceFreeCapacity
        /// </summary>
        private long _deviceFreeCapacity;

        /// <summary>
        /// Uses the same split as the total: DeviceFree over Wi-Fi, otherwise the device's
        /// TotalDataAvailable read on every get, or 0 without a device. Changing IsWifi switches
        /// the source at once but raises no notification for this property.
        /// </summary>
        public long DeviceFreeCapacity
        {
            get
            {
                if (IsWifi)
                {
                    return DeviceFree;
                }
                else
                {
                    if (null != _iphone && null != _iphone.DeviceBaseInfo)
                    {
                        return _iphone.DeviceBaseInfo.TotalDataAvailable;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            set
            {
                _deviceFreeCapacity = value;
                OnPropertyChanged("DeviceFreeCapacity");
            }
        }

        /// <summary>
        ///     Gets or sets DiskTotalCapacity
        /// </summary>
        private long _diskTotalCapacity;

        /// <summary>
        /// Holds the Wi-Fi total that DeviceTotalCapacity reads; its setter notifies only under its
        /// own name, not for DeviceTotalCapacity.
        /// </summary>
        public long DiskTotalCapacity
        {
            get { return _diskTotalCapacity; }
            set
            {
                _diskTotalCapacity = value;
                OnPropertyChanged("DiskTotalCapacity");
            }
        }


        /// <summary>
        ///     Gets or sets DeviceSystemCapacity
        /// </summary>
        private long _deviceSystemCapacity;

        public long DeviceSystemCapacity
        {
            get { return _deviceSystemCapacity; }
            set
            {
                _deviceSystemCapacity = value;
                OnPropertyChanged("DeviceSystemCapacity");
            }
        }

        /// <summary>
        ///     Gets or sets DeviceFree
        /// </summary>
        private long _deviceFree;

        /// <summary>
        /// Holds the Wi-Fi free space that DeviceFreeCapacity reads; like the total, its
        /// notification is raised under its own name only.
        /// </summary>
        public long DeviceFree
        {
            get { return _deviceFree; }
            set
            {
                _deviceFree = value;
                OnPropertyChanged("DeviceFree");
            }
        }

        /// <summary>
        ///     Gets or sets LastCleanSize
        /// </summary>
        private long _lastCleanSize;

        public long LastCleanSize
        {
            get { return _lastCleanSize; }
            set
            {
                _lastCleanSize = value;
                OnPropertyChanged("LastCleanSize");
            }
        }

        /// <summary>
        ///     Gets or sets IsExitVisible
        /// </summary>
        private Visibility _isExitVisible;

        /// <summary>
        /// The field has no initialiser, so it starts at the enum's zero value, Visible, while
        /// IsDeleteVisible starts as Collapsed.
        /// </summary>
        public Visibility IsExitVisible
        {
            get { return _isExitVisible; }
            set
            {
                _isExitVisible = value;
                OnPropertyChanged("IsExitVisible");
            }
        }

        /// <summary>
        ///     Gets or sets IsDisconnect
        /// </summary>
        private bool _isDisconnect;

        /// <summary>
        /// SetDeviceImage reads this to choose between the Wi-Fi and the plain picture; setting it
        /// changes nothing on screen until SetDeviceImage runs again.
        /// </summary>
        public bool IsDisconnect
        {
            get { return _isDisconnect; }
            set { _isDisconnect = value; }
        }

        /// <summary>
        ///     Gets or sets IsDeleteVisible
        /// </summary>
        private Visibility _isDeleteVisible = Visibility.Collapsed;

        public Visibility IsDeleteVisible
        {
            get { return _isDeleteVisible; }
            set { _isDeleteVisible = value; OnPropertyChanged("IsDeleteVisible"); }
        }


        /// <summary>
        ///     Gets or sets IsSelectTab
        /// </summary>
        private bool _isSelectTab;

        public bool IsSelectTab
        {
            get { return _isSelectTab; }
            set
            {
                _isSelectTab = value;
                OnPropertyChanged("IsSelectTab");
            }
        }

        /// <summary>
        ///     Gets or sets IsiTunesLib
        /// </summary>
        private bool _isiTunesLib;

        public bool IsiTunesLib
        {
            get { return _isiTunesLib; }
            set { _isiTunesLib = value; }
        }

        /// <summary>
        ///     Gets or sets IsWifi
        /// </summary>
        private bool _isWifi;

        /// <summary>
        /// Selects both the image variant and the source of the two capacity figures. It raises no
        /// notification, so setting it alone refreshes neither for bindings.
        /// </summary>
        public bool IsWifi
        {
            get { return _isWifi; }
            set { _isWifi = value; }
        }

        /// <summary>
        ///     Gets or sets DelDeviceCommand
        /// </summary>
        private ICommand _delDeviceCommand;

        /// <summary>
        /// Commands are assigned from outside and this class never executes them; each setter
        /// notifies so a binding picks up a late assignment.
        /// </summary>
        public ICommand DelDeviceCommand
        {
            get { return _delDeviceCommand; }
            set
            {
                _delDeviceCommand = value;
                OnPropertyChanged("DelDeviceCommand");
            }
        }

        /// <summary>
        ///     Gets or sets ClickTabCommand
        /// </summary>
        private ICommand _clickTabCommand;

        public ICommand ClickTabCommand
        {
            get { return _clickTabCommand; }
            set
            {
                _clickTabCommand = value;
                OnPropertyChanged("ClickTabCommand");
            }
        }

        /// <summary>
        ///     Gets or sets CloseTabCommand
        /// </summary>
        private ICommand _closeTabCommand;

        public ICommand CloseTabCommand
        {
            get { return _closeTabCommand; }
            set
            {
                _closeTabCommand = value;
                OnPropertyChanged("CloseTabCommand");
            }
        }

        /// <summary>
        ///     Gets or sets SettingCommand
        /// </summary>
        private ICommand _settingCommand;

        public ICommand SettingCommand
        {
            get { return _settingCommand; }
            set
            {
                _settingCommand = value;
                OnPropertyChanged("SettingCommand");
            }
        }

        /// <summary>
        /// Leaves the device null and the class empty, so DeviceClass reads as iPhone, no picture
        /// is set and IsSandbox is false.
        /// </summary>
        public DeviceDataViewModel()
        {

        }

        /// <summary>
        /// Requires a non-null device with non-null DeviceBaseInfo, since both are dereferenced
        /// here. Images are set at once, before IsWifi can be assigned, so they are the wired
        /// variant until SetDeviceImage is called again.
        /// </summary>
        public DeviceDataViewModel(IPhone iphone)
        {
            this._iphone = iphone;
            this._deviceClass = this._iphone.DeviceBaseInfo.DeviceClass;
            SetDeviceImage();
        }
        /// <summary>
        /// Sets only the class; no image is chosen until SetDeviceImage is called.
        /// </summary>
        public DeviceDataViewModel(String deviceClass)
        {
            this._deviceClass = deviceClass;
        }

        /// <summary>
        /// Compares versions numerically through System.Version, so 10.0 counts as above 8.3, where
        /// a string comparison would not. Examples: 8.3 or 9.0.2 gives true; 8.2.1 gives false; an
        /// empty version becomes 8.0 and gives false; no device gives false.
        /// </summary>
        public bool IsSandbox
        {
            get
            {
                if (null != _iphone && null != _iphone.DeviceBaseInfo)
                {
                    // 是8.3以上版本则隔离掉，8.3以下版本还不确定具体是那个版本支持隔离，故目前不隔离，由连接过程避免crash，如连接初始化为8.0
                    string currentVersion = _iphone.DeviceBaseInfo.ProductVersion;
                    if (string.IsNullOrEmpty(currentVersion))
                    {
                        currentVersion = "8.0";
                    }
                    Version sandBoxVersion = new Version("8.3");
                    // The Version constructor needs at least major and minor parts, so a version
                    // string such as "9", or one with non-numeric parts, makes this getter throw.
                    Version curVersion = new Version(currentVersion);
                    if (curVersion >= sandBoxVersion)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
        }
    }
}
