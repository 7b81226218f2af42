using System.Collections.Generic;
using System.Linq;
using PhoneCleanUI.Model;

namespace PhoneCleanUI.ViewModel.ViewControlViewModel
{
    /// <summary>
    /// One release of the update notes: its version, date and the changes shown.
    /// </summary>
    public class UpdateDetailViewModel : ViewModelBase
    {
        public UpdateDetailViewModel(UpdateInfo updateInfo)
        {
            AppVersion = updateInfo.AppVersion != null ? updateInfo.AppVersion.ToString() : "";
            ReleaseDate = updateInfo.ReleaseDateTime.ToShortDateString();
            ReleaseLogList = updateInfo.ReleaseLogList != null
                ? updateInfo.ReleaseLogList.Where(l => l.Display).Select(l => l.Detail).ToList()
                : new List<string>();
        }

        private string _productName = "";
        public string ProductName
        {
            get { return _productName; }
            set { _productName = value; OnPropertyChanged("ProductName"); }
        }

        public string AppVersion { get; private set; }
        public string ReleaseDate { get; private set; }
        public List<string> ReleaseLogList { get; private set; }
    }
}
