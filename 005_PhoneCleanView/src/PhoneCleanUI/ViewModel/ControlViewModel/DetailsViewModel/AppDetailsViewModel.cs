using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    /// <summary>
    /// The apps with junk files found by the quick scan. The check box of the header shows whether all, none or some rows are checked.
    /// </summary>
    public class AppDetailsViewModel : ViewModelBase
    {
        public ObservableCollection<ScanAppFileViewModel> ItemList { get; } = new ObservableCollection<ScanAppFileViewModel>();

        /// <summary>
        /// Starts as all checked before any row has been counted.
        /// </summary>
        private bool? _isAllChecked = true;
        public bool? IsAllChecked
        {
            get { return _isAllChecked; }
            set { _isAllChecked = value; OnPropertyChanged("IsAllChecked"); }
        }

        public void BaseCheckBoxMethod(bool isChecked)
        {
            foreach (ScanAppFileViewModel item in ItemList)
            {
                item.IsCheck = isChecked;
            }
            // All rows now share one value, so the header takes it directly without counting.
            IsAllChecked = isChecked;
        }

        public void UpdateBaseCheckBoxState()
        {
            int checkedCount = ItemList.Count(i => i.IsCheck);
            // With 5 rows: 5 checked gives true, 0 gives false, 3 gives null (some). An empty list
            // gives true, since 0 equals 0.
            IsAllChecked = checkedCount == ItemList.Count ? true : (checkedCount == 0 ? (bool?)false : null);
        }

        public Panel AnimationFilePanel { get; set; }

        private ObservableCollection<AppDetailFileViewModel> _fileList = new ObservableCollection<AppDetailFileViewModel>();
        public ObservableCollection<AppDetailFileViewModel> FileList
        {
            get { return _fileList; }
            set { _fileList = value; OnPropertyChanged("FileList"); }
        }

        public System.Collections.Generic.List<PhoneCleanUI.Model.AppInfo> AppInfoList { get; set; }

        public ScanViewModel ScanVM { get; set; }

        /// <summary>
        /// Back from the details to the progress of the scan and its Clean button.
        /// </summary>
        public System.Windows.Input.ICommand BackCommand
        {
            // A new command is built on each read. ScanVM must be set before it runs; the list
            // title background starts at 700 after the animation starts at 0.
            get { return new PhoneCleanUI.Command.RelayCommand(param => { ScanVM.StartAnimation(0); ScanVM.StartListTitleBg(700); }); }
        }

        /// <summary>
        /// Shows the junk files of one app.
        /// </summary>
        public void DetailFileCommand(string appKey)
        {
            ObservableCollection<AppDetailFileViewModel> files = new ObservableCollection<AppDetailFileViewModel>();
            // An unknown key or a null AppInfoList yields an empty FileList, never the previous
            // app's files.
            PhoneCleanUI.Model.AppInfo app = AppInfoList != null ? AppInfoList.FirstOrDefault(a => a.AppKey == appKey) : null;
            if (app != null)
            {
                foreach (AppDetailFile file in app.AppDetailList)
                {
                    // Only a true IsCheck checks the row.
                    files.Add(new AppDetailFileViewModel { IsCheck = file.IsCheck == true, FileName = file.FileName, FilePath = file.FilePath, FileSize = file.FileSize });
                }
            }
            // The whole collection is replaced, so bindings get a single FileList change.
            FileList = files;
        }

        public void SelectAllOrUnSelectAppFileList(bool isChecked)
        {
            // This acts on the app rows in ItemList, not on FileList.
            BaseCheckBoxMethod(isChecked);
        }
    }
}
