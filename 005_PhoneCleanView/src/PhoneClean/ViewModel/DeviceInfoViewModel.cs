/*
 * Shows a connected device's storage usage, name and picture, and starts the junk-file scan. The
 * constructor reads the device once through LoadDeviceInfo. LoadDeviceInfo fills a DeviceInfo
 * snapshot, formats used, free and total space as strings, works out the bar width and picks an
 * image by device family. RefreshDeviceInfo repeats the size part on a worker thread and hands the
 * property updates to the UI dispatcher. ScanCommand builds a scan view and its view model, places
 * the view in the main window through the shared ControlsManage singleton, and starts the scan.
 */
using System;
using PhoneClean.Model.Entity;
using ImobiePodLib;
using PhoneClean.Utilities;
using PhoneClean.View;
using System.Windows.Input;
using PhoneClean.Command;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PhoneClean.ViewModel
{
    public class DeviceInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// Device handle that loading, refreshing and scanning all read; when it is null,
        /// LoadDeviceInfo and RefreshDeviceInfo do nothing.
        /// </summary>
        public IPod _ipod;
        /// <summary>
        /// Snapshot of capacities and name; DeviceName reads and writes through it, and
        /// RefreshDeviceInfo replaces it with a new instance.
        /// </summary>
        DeviceInfo _deviceinfo;
        private ControlsManage _controlsManage;
        /// <summary>
        /// Passed on to the scan view model when a scan starts.
        /// </summary>
        private DeviceInfoView _deviceView;

        #region Property
        private string _capacity;
        /// <summary>
        /// 磁盘容量大小
        /// </summary>
        public string Capacity
        {
            get { return _capacity; }
            set
            {
                // Equal values return early so bindings are told only about real changes; Used,
                // Free, DeviceName and ProgressBarWidth follow the same pattern.
                if (value == _capacity) return;
                _capacity = value;
                base.OnPropertyChanged("Capacity");
            }
        }

        /// <summary>
        /// 已使用空间
        /// </summary>
        private string _used;
        public string Used
        {
            get { return _used; }
            set
            {
                if (value == _used) return;
                _used = value;
                base.OnPropertyChanged("Used");
            }
        }

        /// <summary>
        /// 可用空间
        /// </summary>
        private string _free;
        public string Free
        {
            get { return _free; }
            set
            {
                if (value == _free) return;
                _free = value;
                base.OnPropertyChanged("Free");
            }
        }

        /// <summary>
        /// Ipod device name 
        /// </summary>
        public string DeviceName
        {
            get
            {
                // Reads straight from the snapshot, so it shows whichever DeviceInfo
                // LoadDeviceInfo or RefreshDeviceInfo assigned last.
                return _deviceinfo.DeviceName;
            }
            set
            {
                if (value == _deviceinfo.DeviceName) return;
                _deviceinfo.DeviceName = value;
                base.OnPropertyChanged("DeviceName");
            }
        }

        /// <summary>
        /// device image
        /// </summary>
        private BitmapSource _deviceimg;
        public BitmapSource Deviceimg
        {
            get
            {
                return _deviceimg;
            }
            set
            {
                // Unlike the size properties, this setter notifies on every assignment, even when
                // the same image is set again.
                _deviceimg = value;
                base.OnPropertyChanged("Deviceimg");
            }
        }

        /// <summary>
        /// progress bar width
        /// </summary>
        private double _progressBarWidth;
        /// <summary>
        /// Used share of the disk scaled to 200, as computed in LoadDeviceInfo and
        /// RefreshDeviceInfo.
        /// </summary>
        public double ProgressBarWidth
        {
            get { return _progressBarWidth; }
            set
            {
                if (value == _progressBarWidth)
                    return;

                _progressBarWidth = value;
                base.OnPropertyChanged("ProgressBarWidth");
            }
        }

        /// <summary>
        /// Keep offline files
        /// </summary>
        private bool _keepOffLineFiles;
        public bool KeepOffLineFiles
        {
            get { return _keepOffLineFiles; }
            set
            {
                // Notifies on every assignment; its current value is handed to the scan view model
                // when ScanAppJunkFiles runs.
                _keepOffLineFiles = value;
                base.OnPropertyChanged("KeepOffLineFiles");
            }
        }
        #endregion

        #region Command

        /// <summary>
        /// scan app junk files
        /// </summary>
        private ICommand _scanCommand;
        public ICommand ScanCommand
        {
            get
            {
                // Each read of the getter builds a new RelayCommand that calls ScanAppJunkFiles.
                return new RelayCommand(param => ScanAppJunkFiles());
            }
            set
            {
                _scanCommand = value;
            }
        }
        #endregion

        public DeviceInfoViewModel(IPod Ipod, DeviceInfoView DeviceView)
        {
            _ipod = Ipod;
            _deviceView = DeviceView;

            // Fetched before loading because ScanAppJunkFiles later reaches the main window view
            // model through it.
            _controlsManage = ControlsManage.getInstance();
            LoadDeviceInfo();
        }

        /// <summary>
        /// set device info
        /// </summary>
        public void LoadDeviceInfo()
        {
            try
            {
                if (null != _ipod)
                {
                    // A new snapshot is built on each load, so no values carry over from an
                    // earlier read.
                    _deviceinfo = new DeviceInfo();
                    _deviceinfo.DiskTotalCapacity = _ipod.DeviceInfo.TotalDiskCapacity;
                    _deviceinfo.DataAvailableCapacity = _ipod.DeviceInfo.TotalDataAvailable;

                    _deviceinfo.DeviceName = _ipod.DeviceInfo.DeviceName;
                    // Used bytes are total minus available; for example, 16 GB total and 4 GB
                    // available give 12 GB used.
                    double tempused = _deviceinfo.DiskTotalCapacity - _deviceinfo.DataAvailableCapacity;
                    if (tempused != 0)
                    {
                        // The ratio is rounded to two decimals before scaling to 200: 12/16 = 0.75
                        // gives 150, while 0.756 rounds to 0.76 and gives 152.
                        _deviceinfo.ProgressBarWidth = (Math.Round(tempused / _deviceinfo.DiskTotalCapacity, 2) * 200);
                    }
                    else
                    {
                        _deviceinfo.ProgressBarWidth = 0;
                    }
                    // Each size is turned into display text by CommonTool.GetFileSizeString, with
                    // 2 as its second argument.
                    Used = CommonTool.GetFileSizeString(_deviceinfo.DiskTotalCapacity - _deviceinfo.DataAvailableCapacity, 2);
                    Free = CommonTool.GetFileSizeString(_deviceinfo.DataAvailableCapacity, 2);
                    Capacity = CommonTool.GetFileSizeString(_deviceinfo.DiskTotalCapacity, 2);
                    // The same width is set again on the bound property so the view is notified;
                    // setting the snapshot's copy raises no change event.
                    if (tempused != 0)
                    {
                        ProgressBarWidth = (Math.Round(tempused / _deviceinfo.DiskTotalCapacity, 2) * 200);
                    }
                    else
                    {
                        ProgressBarWidth = 0;
                    }
                    // Runs last, after the sizes are set; any exception here or above is caught,
                    // and the properties keep whatever was already assigned.
                    LoadDeviceImage();
                }
            }
            catch (Exception)
            {
            }
        }


        public void RefreshDeviceInfo()
        {
            if (null != _ipod)
            {
                // Querying the device runs on a new thread rather than on the caller's thread.
                Thread threadRefresh = new Thread(new ThreadStart(() =>
                    {
                        try
                        {
                        _ipod.RefreshDeviceInfo();
                        // Short pause after the device refresh, before its capacities are read.
                        Thread.Sleep(100);
                        _deviceinfo = new DeviceInfo();
                        _deviceinfo.DiskTotalCapacity = _ipod.DeviceInfo.TotalDiskCapacity;
                        _deviceinfo.DataAvailableCapacity = _ipod.DeviceInfo.TotalDataAvailable;
                        // Computed on the worker thread and captured by the dispatcher callback
                        // below.
                        double usedspace = _deviceinfo.DiskTotalCapacity - _deviceinfo.DataAvailableCapacity;
                        //must done by UI Thread
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // These setters raise PropertyChanged for bound controls, so they run
                            // inside BeginInvoke on the application dispatcher and not on the
                            // worker thread.
                            Used = CommonTool.GetFileSizeString(_deviceinfo.DiskTotalCapacity - _deviceinfo.DataAvailableCapacity, 2);
                            Free = CommonTool.GetFileSizeString(_deviceinfo.DataAvailableCapacity, 2);
                            Capacity = CommonTool.GetFileSizeString(_deviceinfo.DiskTotalCapacity, 2);
                            if (usedspace != 0)
                            {
                                ProgressBarWidth = (Math.Round(usedspace / _deviceinfo.DiskTotalCapacity, 2) * 200);
                            }
                            else
                            {
                                ProgressBarWidth = 0;
                            }
                        }));
                        }
                        catch (Exception)
                        {
                        }
                    }));
                // Start returns at once; the new values appear later, when the dispatcher runs the
                // queued update.
                threadRefresh.Start();
            }
        }
        /// <summary>
        /// load product image
        /// </summary>
        private void LoadDeviceImage()
        {
            // Images are relative resource URIs; families not named in any branch leave Deviceimg
            // unchanged.
            IPodFamily ifamily = _ipod.DeviceInfo.Family;
            if (ifamily == IPodFamily.IPOD_CLASSIC || ifamily == IPodFamily.IPOD_NANO || ifamily == IPodFamily.IPOD_TOUCH || ifamily == IPodFamily.IPOD_NANO_WITH_VIDEO)
            {
                // The iPod classic, nano, nano-with-video and touch families share one image.
                Deviceimg = new BitmapImage(new Uri("/Resource/image/DeviceInfo/itouch.png", UriKind.Relative));
            }
            else if (ifamily == IPodFamily.IPHONE || ifamily == IPodFamily.IPAD || ifamily == IPodFamily.IPHONE3G || ifamily == IPodFamily.IPHONE4 || ifamily == IPodFamily.IPHONE4G)
            {
                Deviceimg = new BitmapImage(new Uri("/Resource/image/DeviceInfo/iphone.png", UriKind.Relative));
            }
            else if (ifamily == IPodFamily.IPAD_FAMILY_3 || ifamily == IPodFamily.IPAD_FAMILY_4)
            {
                Deviceimg = new BitmapImage(new Uri("/Resource/image/DeviceInfo/ipad.png", UriKind.Relative));
            }
        }

        #region button event

        public void ScanAppJunkFiles()
        {
            // Does nothing unless the shared main view model is a MainWindowViewModel.
            if (_controlsManage.MainViewBase is MainWindowViewModel)
            {
                MainWindowViewModel windowVM = _controlsManage.MainViewBase as MainWindowViewModel;
                ScanFileView ucview = new ScanFileView();
                // Receives the device, the current KeepOffLineFiles choice and the device view.
                ScanFileViewModel scanViewModel = new ScanFileViewModel(_ipod, KeepOffLineFiles, _deviceView);
                // View elements are handed to the view model before the view becomes the window's
                // content and before the scan starts.
                scanViewModel.txtProgressTips = ucview.txtProgressTips;
                scanViewModel.AppControl = ucview.AppDatePanel;
                scanViewModel.MediaControl = ucview.MediaDatePanel;
                scanViewModel.AppRetractingImage = ucview.ImgAppExpander;
                scanViewModel.MediaRetractingImage = ucview.ImgExpanderBtn;
                scanViewModel.scrollviwers = ucview.scrollviwers;
                ucview.DataContext = scanViewModel;

                // Replaces the window's current content with the scan view.
                windowVM.LoadControl = ucview;

                // The scan begins only after the view, its DataContext and its element references
                // are in place.
                scanViewModel.ScanJunkFiles();
            }
        }
        #endregion
    }
}
