using ImobiePodLib;
using IPhoneConnector;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    /// <summary>
    /// The notes tool: the notes can be cleaned only while iCloud does not keep them.
    /// </summary>
    public class NotesViewModel : ViewModelBase
    {
        private readonly IPod _ipod;

        public NotesViewModel(IPod ipod)
        {
            _ipod = ipod;
        }

        /// <summary>
        /// False while the device keeps this data in iCloud, which a clean on the device can't reach.
        /// </summary>
        public bool VerifyDeviceOpeniCloudService()
        {
            IPhone phone = _ipod.FileSystem.GetProvider() as IPhone;
            return phone == null || !phone.IsOpeniCloud();
        }
    }
}
