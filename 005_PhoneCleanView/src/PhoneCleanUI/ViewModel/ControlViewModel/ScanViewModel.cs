using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ImobiePodLib;
using PhoneCleanUI.Animation;
using PhoneCleanUI.Command;
using PhoneCleanUI.DataAccess;
using PhoneCleanUI.DataAccess.ManifestMBDB;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View.Window;
using PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel;
using PhoneCleanUI.ViewModel.Window;

namespace PhoneCleanUI.ViewModel.ControlViewModel
{
    /// <summary>
    /// The scan page of the device frame: the items to scan, scanned one after the other by the
    /// progress view, then cleaned one after the other. A deep scan works on the device backup
    /// taken first; its clean is restored to the device at the end.
    /// </summary>
    public class ScanViewModel : ViewModelBase
    {
        private readonly IPod _ipod;
        /// <summary>
        /// Both indexes start at -1 because each step increments before use, so the first call
        /// works on item 0.
        /// </summary>
        private int _scanIndex = -1;
        private int _cleanIndex = -1;
        private bool _isCleaning;

        public ScanViewModel(ScanType scanType, IEnumerable<ScanItemModel> scanItems)
        {
            _ipod = WindowObjectManage.CreateInstence().GetSelectDevicePodObject();
            ScanDataType = scanType;
            LastClickKey = -1;
            ScanItemVMList = new ObservableCollection<ScanItemModel>(scanItems);
            foreach (ScanItemModel item in ScanItemVMList)
            {
                // A copy for the lambda, so each item's command opens its own details.
                ScanItemModel current = item;
                current.ClickCommand = new RelayCommand(param => ShowScanItemDetail(current));
            }
            // A list of more than 10 items uses the vertical animation, and moving down is enabled
            // from the start.
            IsVerticalAnimation = ScanItemVMList.Count > 10;
            ScanDownEnabled = IsVerticalAnimation;
        }

        #region 属性

        public ScanType ScanDataType { get; private set; }
        public ObservableCollection<ScanItemModel> ScanItemVMList { get; private set; }
        public int LastClickKey { get; set; }
        public bool IsVerticalAnimation { get; set; }
        public Panel AnimationPanel { get; set; }
        public Border SelectSliderBorder { get; set; }
        public Border ListTitleBorder { get; set; }
        public ItemsControl ItemControlPanel { get; set; }
        public DisposeScanResult DisposeResultObject { get; set; }
        public long CleanSize { get; set; }
        public int CleanFileCount { get; set; }

        private bool _scanUpEnabled;
        public bool ScanUpEnabled
        {
            get { return _scanUpEnabled; }
            set { _scanUpEnabled = value; OnPropertyChanged("ScanUpEnabled"); }
        }

        private bool _scanDownEnabled;
        public bool ScanDownEnabled
        {
            get { return _scanDownEnabled; }
            set { _scanDownEnabled = value; OnPropertyChanged("ScanDownEnabled"); }
        }

        private ProgressViewModel _progressVM;
        public ProgressViewModel ProgressVM
        {
            get { return _progressVM; }
            set { _progressVM = value; OnPropertyChanged("ProgressVM"); }
        }

        /// <summary>
        /// The page shown beside the item list: the progress, or the details of an item.
        /// </summary>
        private object _detailContent;
        public object DetailContent
        {
            get { return _detailContent; }
            set { _detailContent = value; OnPropertyChanged("DetailContent"); }
        }

        #endregion

        #region 扫描

        /// <summary>
        /// Starts the scan with the first item.
        /// </summary>
        public void MainStartScanDeviceContent()
        {
            // With no device or no items the scan does not start, and IsScanView is left as it
            // was.
            if (_ipod == null || ScanItemVMList.Count == 0)
            {
                return;
            }
            MainWindowViewModel mainVM = WindowObjectManage.CreateInstence().MainViewModelObject;
            if (mainVM != null)
            {
                mainVM.IsScanView = true;
            }
            // Each scan gets a new ProgressViewModel, shown at once as the detail page.
            ProgressVM = new ProgressViewModel(this);
            DetailContent = ProgressVM;
            ProgressVM.OpenTimeRecord();
            // Reset so that a repeated start scans again from the first item.
            _scanIndex = -1;
            ScanItemComplete();
        }

        /// <summary>
        /// The deep scan starts once the device backup it reads is complete.
        /// </summary>
        public void BackupSuccessMethod()
        {
            // The result object and the backup info are set up before the scan reads the backup.
            DisposeResultObject = new DisposeScanResult(_ipod, BackupResultType.Success, this);
            ConfigureTool.CreateInstence().ReadBackupInfoPlistContent();
            MainStartScanDeviceContent();
        }

        /// <summary>
        /// Goes on with the next item, or shows the scan result after the last.
        /// </summary>
        public void ScanItemComplete()
        {
            // Only one item is started per call. The next item starts only when this method is
            // called again, and after the last one the complete view shows.
            _scanIndex++;
            if (_scanIndex < ScanItemVMList.Count)
            {
                ScanItemModel item = ScanItemVMList[_scanIndex];
                // Each item runs on its own background thread.
                RunInBackground(() => ProgressVM.StartScanDevice(item));
            }
            else
            {
                // Dispatcher.Invoke blocks the calling thread until the view has switched. Without
                // an Application nothing is switched.
                InvokeOnUI(() => ProgressVM.SwitchScanCompleteView());
            }
        }

        #endregion

        #region 清理

        /// <summary>
        /// Cleans the scanned items one after the other.
        /// </summary>
        public void StartCleanPrepareMethod()
        {
            _isCleaning = true;
            _cleanIndex = -1;
            CleanItemComplete();
        }

        public void CleanItemComplete()
        {
            // Calls that come after CleanViewData or after the end of the clean do nothing.
            if (!_isCleaning)
            {
                return;
            }
            _cleanIndex++;
            if (_cleanIndex < ScanItemVMList.Count)
            {
                ScanItemModel item = ScanItemVMList[_cleanIndex];
                RunInBackground(() => ProgressVM.StartCleanDevice(item));
                return;
            }
            // The flag is cleared before the UI work, so calls that arrive while the restore
            // dialog is open are ignored.
            _isCleaning = false;
            InvokeOnUI(() =>
            {
                ProgressVM.StopCleanTimeNumber();
                ProgressVM.RecordLastCleanTime();
                // The restore dialog is modal, so for a deep clean the result page shows only
                // after it closes.
                if (ScanDataType == ScanType.Deep)
                {
                    RestoreCleanedBackup();
                }
                ShowCleanResult();
            });
        }

        /// <summary>
        /// The deep clean edited the device backup; restoring it puts the cleaned data on the
        /// device.
        /// </summary>
        private void RestoreCleanedBackup()
        {
            ManifestDataManage manifest = ConfigureTool.CreateInstence().ManifestData;
            if (manifest != null)
            {
                // The manifest is reset before the cleaned backup is restored.
                manifest.ResetWriteRemoveDataMBDB();
            }
            RestoreWindow restoreWindow = new RestoreWindow(true, false);
            RestoreViewModel restoreVM = new RestoreViewModel(_ipod);
            restoreVM.CleanSize = CleanSize;
            restoreVM.CleanCount = CleanFileCount;
            restoreWindow.DataContext = restoreVM;
            MainWindowViewModel mainVM = WindowObjectManage.CreateInstence().MainViewModelObject;
            if (WindowObjectManage.CreateInstence().MainWindowObject != null)
            {
                restoreWindow.Owner = WindowObjectManage.CreateInstence().MainWindowObject;
            }
            restoreWindow.ShowDialog();
        }

        private void ShowCleanResult()
        {
            // The result lists every scanned item with its own clean counts, including items where
            // nothing was cleaned.
            List<CleanDataModel> cleanDataList = ScanItemVMList.Select(i => new CleanDataModel
            {
                ItemSource = i.ResourceName,
                CleanItemName = i.ScanName,
                CleanItemCount = i.CleanFileCount,
                CleanItemSize = i.CleanFileSize
            }).ToList();
            ResultViewModel resultVM = new ResultViewModel(cleanDataList, ScanDataType);
            FrameSliderAnimation frameSlider = FrameSliderAnimation.CreateInstence();
            if (frameSlider.FrameView != null)
            {
                DeviceFrameViewModel frameVM = frameSlider.FrameView.DataContext as DeviceFrameViewModel;
                if (frameVM != null)
                {
                    frameVM.ResultVM = resultVM;
                }
            }
            frameSlider.StartSliderAnimation(frameSlider.FrameViewStruce.ResultView);
        }

        public void CleanViewData()
        {
            _isCleaning = false;
            DetailContent = null;
            ProgressVM = null;
        }

        #endregion

        #region 详情

        /// <summary>
        /// The details of a scanned item (its files, apps or records), where the item has them.
        /// </summary>
        private void ShowScanItemDetail(ScanItemModel item)
        {
            // No details are shown before a scan has started or while a clean runs.
            if (ProgressVM == null || _isCleaning)
            {
                return;
            }
            AbstractDeviceJunk junk = ProgressVM.GetDeviceJunk(item.ClassName);
            if (junk == null)
            {
                return;
            }
            // LastClickKey is set even when the item turns out to have no detail page.
            LastClickKey = item.ScanKey;
            object detail = null;
            // The first list that is not null decides the page, in this order: apps, files, radio
            // history, remaining app data, surplus files.
            if (junk.ScanAppResult != null)
            {
                AppDetailsViewModel appDetails = new AppDetailsViewModel { AppInfoList = junk.ScanAppResult, ScanVM = this };
                foreach (PhoneCleanUI.Model.AppInfo app in junk.ScanAppResult)
                {
                    // FileCount and FileSize take the junk count and size.
                    appDetails.ItemList.Add(new ScanAppFileViewModel { AppInfo = app, IsCheck = app.IsCheck, AppKey = app.AppKey, AppName = app.AppName, JunkFileCount = app.JunkFileCount, JunkFileSize = app.JunkFileSize, FileCount = app.JunkFileCount, FileSize = app.JunkFileSize });
                }
                detail = appDetails;
            }
            else if (junk.ScanFileList != null)
            {
                detail = new UsuallyDetailViewModel(_ipod, junk.ScanFileList, this, item);
            }
            else if (junk.RadioHistoryList != null)
            {
                detail = new iTunesRadioViewModel(_ipod, junk.RadioHistoryList, item, this);
            }
            else if (junk.AppRemainList != null)
            {
                detail = new AppRemainViewModel(junk.AppRemainList, item, this);
            }
            else if (junk.SurplusFileList != null)
            {
                detail = new SurplusFileViewModel(junk.SurplusFileList, item, this);
            }
            // An item with none of these lists leaves the current page in place.
            if (detail != null)
            {
                DetailContent = detail;
            }
        }

        /// <summary>
        /// Back from the details to the progress of the scan.
        /// </summary>
        public void StartAnimation(double topValue)
        {
            if (AnimationPanel != null)
            {
                AnimationPanel.Margin = new Thickness(0, topValue, 0, 0);
            }
            // The progress page returns even when there is no panel to move.
            DetailContent = ProgressVM;
        }

        public void StartListTitleBg(double width)
        {
            if (ListTitleBorder != null)
            {
                ListTitleBorder.Width = width;
            }
        }

        #endregion

        private static void RunInBackground(Action action)
        {
            // A background thread does not keep the process alive when the window closes.
            Thread thread = new Thread(() => action());
            thread.IsBackground = true;
            thread.Start();
        }

        private static void InvokeOnUI(Action action)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(action);
            }
        }
    }
}
