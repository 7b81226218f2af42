/*
 * Holds the text and visibility flags that a confirm window binds to. Only LinkMessage raises a
 * change notification, so new values set on the two Visibility properties after binding do not
 * reach the view.
 */
using PhoneCleanUI.Utilities;
using System.Windows;

namespace PhoneCleanUI.ViewModel.Window
{
    public class ConfirmViewModel : ViewModelBase
    {
        private string _linkMessage;
        private Visibility _isJpLanguage = Visibility.Collapsed;
        /// <summary>
        /// Left at the Visibility default, which is Visible, while the Japanese flag starts
        /// Collapsed.
        /// </summary>
        private Visibility _otherLanguage;
        public ConfirmViewModel(string linkmessage)
        {
            LinkMessage = linkmessage;
        }
        public string LinkMessage
        {
            get { return _linkMessage; }
            set
            {
                _linkMessage = value;
                this.OnPropertyChanged("LinkMessage");

            }
        }
        public Visibility IsJpLanguage
        {
            get { return _isJpLanguage; }
            set { _isJpLanguage = value; }
        }
        public Visibility OtherLanguage
        {
            get 
            {
                return _otherLanguage;
            }
            set 
            {
                _otherLanguage = value;
            }
        }
    }
}
