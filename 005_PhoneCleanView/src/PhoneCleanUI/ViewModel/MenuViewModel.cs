/*
 * Holds the bindable state of one device menu entry: serial number, name, three icon strings for
 * the normal, hover and pressed states, two visibility flags and a click command. Each property
 * raises a change notification when it is set.
 */
using System.Windows.Input;
using System.Windows;

namespace PhoneCleanUI.ViewModel
{
    public class MenuViewModel : ViewModelBase
    {
        private string _serialNumber = "";
        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                _serialNumber = value;
                OnPropertyChanged("SerialNumber");
            }
        }

        private string _deviceName = "";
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
        /// Visibility's default value is Visible, so IsLine and IsMenuContent start out shown until
        /// they are set.
        /// </summary>
        private Visibility _isLine;
        public Visibility IsLine
        {
            get { return _isLine; }
            set
            {
                _isLine = value;
                OnPropertyChanged("IsLine");
            }
        }

        private Visibility _isMenuContent;
        public Visibility IsMenuContent
        {
            get { return _isMenuContent; }
            set
            {
                _isMenuContent = value;
                OnPropertyChanged("IsMenuContent");
            }
        }
        private string _deviceIcon = "";
        public string DeviceIcon
        {
            get { return _deviceIcon; }
            set
            {
                _deviceIcon = value;
                OnPropertyChanged("DeviceIcon");
            }
        }

        private string _deviceHoverIcon = "";
        public string DeviceHoverIcon
        {
            get { return _deviceHoverIcon; }
            set
            {
                _deviceHoverIcon = value;
                OnPropertyChanged("DeviceHoverIcon");
            }
        }

        private string _devicePressedIcon = "";
        public string DevicePressedIcon
        {
            get { return _devicePressedIcon; }
            set
            {
                _devicePressedIcon = value;
                OnPropertyChanged("DevicePressedIcon");
            }
        }

        /// <summary>
        /// This setter raises a change notification, so a command assigned after binding reaches
        /// the view.
        /// </summary>
        private System.Windows.Input.ICommand _clickCommand;
        public System.Windows.Input.ICommand ClickCommand
        {
            get { return _clickCommand; }
            set
            {
                _clickCommand = value;
                OnPropertyChanged("ClickCommand");
            }
        }


        /// <summary>
        /// Leaves every string empty and the command null; the properties are filled in after
        /// construction.
        /// </summary>
        public MenuViewModel()
        {
        }
    }
}
