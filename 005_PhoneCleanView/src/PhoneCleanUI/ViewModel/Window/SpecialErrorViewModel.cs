using System.Windows.Input;
using PhoneCleanUI.Command;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.ViewModel.Window
{
    /// <summary>
    /// The error of a backup (or restore) the user can mend on the device, with the support link.
    /// </summary>
    public class SpecialErrorViewModel : ViewModelBase
    {
        private readonly object _parentVM;

        public SpecialErrorViewModel(object parentVM, bool isBackup, bool isOnceAgain, bool isEncryption)
        {
            _parentVM = parentVM;
            ErrorMessage = LanguageResManager.GetResourceValue(isBackup ? "text_id_45" : "text_id_44");
            SupportCommand = new RelayCommand(param => ToolsHelpeView.ContactUs());
        }

        public string ErrorMessage { get; private set; }
        public ICommand SupportCommand { get; private set; }
    }
}
