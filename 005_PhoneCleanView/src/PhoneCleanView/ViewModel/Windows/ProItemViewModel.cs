using System.Windows.Media;

namespace PhoneCleanView.ViewModel.Windows
{
    /// <summary>
    /// One PRO feature in the registration window: its title and picture.
    /// </summary>
    public class ProItemViewModel : ViewModelBase
    {
        private string _title = "";
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                // The string must match the property name exactly, or bindings to Title are never
                // told it changed.
                OnPropertyChanged("Title");
            }
        }

        private ImageSource _proImgThumbnail;
        public ImageSource ProImgThumbnail
        {
            get { return _proImgThumbnail; }
            set
            {
                _proImgThumbnail = value;
                OnPropertyChanged("ProImgThumbnail");
            }
        }
    }
}
