using ImobiePodLib;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.ViewModel.Window
{
    /// <summary>
    /// A serious error of a backup or restore, shown with the device it happened on.
    /// </summary>
    public class GraveErrorViewModel : ViewModelBase
    {
        private string _deviceName = "";
        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; OnPropertyChanged("DeviceName"); }
        }

        private string _errorMessage = "";
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; OnPropertyChanged("ErrorMessage"); }
        }

        /// <summary>
        /// With no device selected the name stays empty, so the error still shows without a device
        /// name.
        /// </summary>
        public void SetIPodObject()
        {
            IPod ipod = WindowObjectManage.CreateInstence().GetSelectDevicePodObject();
            DeviceName = ipod != null ? ipod.DeviceInfo.DeviceName : "";
        }

        public void SetErrorToView(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }
    }
}
