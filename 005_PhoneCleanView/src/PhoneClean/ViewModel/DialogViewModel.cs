namespace PhoneClean.ViewModel
{
    /// <summary>
    /// Message shown by DiaLogBox.
    /// </summary>
    public class DialogViewModel : ViewModelBase
    {
        private string _dialogMessage;
        public string DialogMessage
        {
            get { return _dialogMessage; }
            set
            {
                _dialogMessage = value;
                // The name passed must match the property name exactly, or bound text won't
                // update.
                OnPropertyChanged("DialogMessage");
            }
        }
    }
}
