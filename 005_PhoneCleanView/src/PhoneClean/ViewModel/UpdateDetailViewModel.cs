using System.Collections.Generic;
using System.Linq;
using PhoneCleanUI.Model;

namespace PhoneClean.ViewModel
{
    /// <summary>
    /// One release of the update list: its version, release date and the notes marked for display.
    /// </summary>
    public class UpdateDetailViewModel : ViewModelBase
    {
        private UpdateInfo _updateInfo;
        private string _productName;

        public UpdateDetailViewModel(UpdateInfo updateItem)
        {
            _updateInfo = updateItem;
        }

        public string ProductName
        {
            get { return _productName; }
            set
            {
                _productName = value;
                OnPropertyChanged("ProductName");
            }
        }

        public string AppVersion
        {
            // Gives an empty string rather than null when the info carries no version.
            get { return _updateInfo.AppVersion == null ? "" : _updateInfo.AppVersion.ToString(); }
        }

        public string ReleaseDate
        {
            // Shows a four-digit year, then month, then day, separated by dashes. The time of day
            // is dropped.
            get { return _updateInfo.ReleaseDateTime.ToString("yyyy-MM-dd"); }
        }

        public List<ReleaseLog> ReleaseLogList
        {
            get
            {
                // Never returns null. Each read builds a new filtered list, so changes made to a
                // returned list aren't kept.
                if (_updateInfo.ReleaseLogList == null)
                    return new List<ReleaseLog>();
                return _updateInfo.ReleaseLogList.Where(l => l.Display).ToList();
            }
        }
    }
}
