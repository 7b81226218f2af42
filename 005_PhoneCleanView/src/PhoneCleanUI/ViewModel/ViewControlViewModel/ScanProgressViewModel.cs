using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using ImobiePodLib;
using PhoneCleanUI.DataAccess;
using PhoneCleanUI.Model;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View.ViewControl;

namespace PhoneCleanUI.ViewModel.ViewControlViewModel
{
    /// <summary>
    /// The scan page of the panel screens: the junk folders chosen on the device options page,
    /// scanned app by app, with the size found per folder kind.
    /// </summary>
    public class ScanProgressViewModel : ViewModelBase
    {
        private readonly List<ScanFolderModel> _checkFolderList;
        private readonly IPod _ipod;
        private JunkFilesRepository _repository;

        public ScanProgressViewModel(List<ScanFolderModel> checkFolderList, IPod ipod)
        {
            // A null list becomes an empty one, so the page shows no rows and the scan gets an
            // empty list.
            _checkFolderList = checkFolderList ?? new List<ScanFolderModel>();
            _ipod = ipod;
            ScanListCollection = new ObservableCollection<ScanListViewModel>();
            foreach (ScanFolderModel folder in _checkFolderList)
            {
                // One row per chosen folder. Later results find their row by comparing the
                // ScanFileType text with the app's ScanFolderName.
                ScanListCollection.Add(new ScanListViewModel { ScanFileType = folder.ScanFileType, ScanType = ScanType.Waiting });
            }
            AppDetailList = new List<AppDetailViewModel>();
            MediaDetailList = new List<MediaDetailViewModel>();
        }

        public ScanProgressView scanProgressView;
        public ObservableCollection<ScanListViewModel> ScanListCollection { get; private set; }
        public List<AppDetailViewModel> AppDetailList { get; private set; }
        public List<MediaDetailViewModel> MediaDetailList { get; private set; }
        public bool IsAllCheckBox { get; set; }

        private string _selectItemTotalSize = "";
        public string SelectItemTotalSize
        {
            get { return _selectItemTotalSize; }
            set { _selectItemTotalSize = value; OnPropertyChanged("SelectItemTotalSize"); }
        }

        private Visibility _itemPanel = Visibility.Collapsed;
        public Visibility ItemPanel
        {
            get { return _itemPanel; }
            set { _itemPanel = value; OnPropertyChanged("ItemPanel"); }
        }

        private Visibility _scanningPanel = Visibility.Visible;
        public Visibility ScanningPanel
        {
            get { return _scanningPanel; }
            set { _scanningPanel = value; OnPropertyChanged("ScanningPanel"); }
        }

        private Thickness _detailMargin;
        public Thickness DetailMargin
        {
            get { return _detailMargin; }
            set { _detailMargin = value; OnPropertyChanged("DetailMargin"); }
        }

        /// <summary>
        /// Scans the chosen folders of every app on a worker thread.
        /// </summary>
        public void RegisterJunkFilesEvent()
        {
            _repository = new JunkFilesRepository(_ipod);
            _repository.EndScanOneAppEvent += Repository_EndScanOneAppEvent;
            _repository.CompletedEvent += Repository_CompletedEvent;
            // The scan runs off the UI thread and raises its events on that worker thread. As a
            // background thread it does not keep the process alive on exit.
            Thread thread = new Thread(() => _repository.ScanFilesJunks(_checkFolderList));
            thread.IsBackground = true;
            thread.Start();
        }

        private void Repository_EndScanOneAppEvent(AppInfo appInfo)
        {
            // Invoke waits until the UI thread has applied this app, so each app's results land in
            // the order the scan reports them.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                AppDetailList.Add(new AppDetailViewModel(appInfo));
                // An app whose folder name matches no row is still listed in AppDetailList but
                // adds to no total.
                ScanListViewModel item = ScanListCollection.FirstOrDefault(s => s.ScanFileType.ToString() == appInfo.ScanFolderName);
                if (item != null)
                {
                    item.ScanType = ScanType.Quick;
                    // Counts and sizes add up across all apps found under the same folder kind.
                    item.ScanFileCount += appInfo.AppFileCount;
                    item.ScanFileSize += appInfo.AppFileSize;
                }
            }));
        }

        private void Repository_CompletedEvent(string scanTips)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                foreach (ScanListViewModel item in ScanListCollection)
                {
                    // Every row leaves its scanning state here, including rows that never received
                    // an app.
                    item.ScanType = ScanType.None;
                }
                ScanningPanel = Visibility.Collapsed;
                ItemPanel = Visibility.Visible;
                // The shown total is the sum of every row's size, formatted with two decimals.
                ComputeJunkFileSize();
            }));
        }

        public void ComputeJunkFileSize()
        {
            long totalSize = ScanListCollection.Sum(s => s.ScanFileSize);
            SelectItemTotalSize = CommonTools.GetFileSizeString(totalSize, 2);
        }

        /// <summary>
        /// Slides the file details of a junk kind in (or out).
        /// </summary>
        public void BookScanJunkFileDetailAnimation(Thickness margin)
        {
            DetailMargin = margin;
        }

        /// <summary>
        /// This hides the base Dispose, so it runs only when called through this type. It sets the
        /// cancel flag and unhooks the events, but it does not wait for the worker thread.
        /// </summary>
        public new void Dispose()
        {
            if (_repository != null)
            {
                _repository.IsCancel = true;
                _repository.EndScanOneAppEvent -= Repository_EndScanOneAppEvent;
                _repository.CompletedEvent -= Repository_CompletedEvent;
            }
        }
    }
}
