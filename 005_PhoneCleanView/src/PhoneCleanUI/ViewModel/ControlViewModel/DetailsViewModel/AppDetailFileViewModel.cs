using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    /// <summary>
    /// A junk file of one app.
    /// </summary>
    public class AppDetailFileViewModel : ViewModelBase
    {
        /// <summary>
        /// A file row starts unchecked.
        /// </summary>
        private bool _isCheck;
        public bool IsCheck
        {
            get { return _isCheck; }
            set { _isCheck = value; OnPropertyChanged("IsCheck"); }
        }
        private string _fileName;
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; OnPropertyChanged("FileName"); }
        }
        private string _filePath;
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; OnPropertyChanged("FilePath"); }
        }
        /// <summary>
        /// Every setter raises PropertyChanged even when the value is unchanged.
        /// </summary>
        private long _fileSize;
        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; OnPropertyChanged("FileSize"); }
        }
    }
}
