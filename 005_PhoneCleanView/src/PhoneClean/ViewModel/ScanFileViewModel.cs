/*
 * Drives a phone junk-file scan and clean screen for one connected device. ScanJunkFiles starts a
 * worker thread that lists installed apps and walks each app's cache and tmp folders, then hands
 * off to a JunkMediaRepository whose progress, message, item and completion events stream junk
 * media back. Results go into two observable lists and many string, size and visibility properties
 * bound by the view; CleanFiles runs a second worker thread that deletes the checked apps' folders
 * and media files and recomputes the totals. The view must assign the TextBlock, StackPanel, Image
 * and ScrollViewer properties before scanning, because the completion, cancel and rescan paths use
 * them without null checks. The counters are shared between worker threads and the UI dispatcher,
 * and ReScanFile resets them through ClearSize before starting again.
 */
using IPhoneConnector;
using CalrivioPodLib;
using CalrivioPodLib.Applications;
using PhoneClean.Command;
using PhoneClean.Model;
using PhoneClean.Model.Entity;
using PhoneClean.Model.ModelAccess;
using PhoneClean.Utilities;
using PhoneClean.View;
using PhoneClean.View.Windows;
using PhoneCleanUI.ViewModel.ViewControlViewModel;
using PhoneCleanView.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace PhoneClean.ViewModel
{
    /// <summary>
    /// Scanning ViewModel
    /// </summary>
    public class ScanFileViewModel : ViewModelBase
    {


        #region Fields

        /// <summary>
        /// Folder path inside each app's container that is counted and deleted only when offline
        /// files are not kept; _tempFile below is counted and deleted regardless of that flag.
        /// </summary>
        string _libTempFile = "/Library/Caches";
        string _tempFile = "/tmp";  
        /// <summary>
        /// Totals of junk files across all apps in the current scan. StatisticsCleanFile adds to
        /// them file by file, CleanAppJunkFiles recomputes them from the unchecked rows, and
        /// ClearSize zeroes them.
        /// </summary>
        private long _totalAppFileSize;
        private long _totalAppFileCnt;
        /// <summary>
        /// Totals of junk media found, increased once per JunkMediaEvent and recomputed from the
        /// remaining rows after each media deletion.
        /// </summary>
        private long _junkMediaSize;
        private long _junkMediaCount;
        /// <summary>
        /// Set by CancelScan and cleared only by ReScanFile; the scan thread polls it before each
        /// app and in every StatisticsCleanFile call, and ScanJunkMedia skips the media phase when
        /// it is set.
        /// </summary>
        private bool IsCancel;
        /// <summary>
        /// Repository of the running media scan; it stays null until the app phase finishes, so
        /// CancelScan only forwards the flag and collapses the panels once media scanning has
        /// begun.
        /// </summary>
        private JunkMediaRepository JunMedia = null;
        /// <summary>
        /// Taken from the constructor; when true, the Library/Caches folder is neither counted nor
        /// deleted.
        /// </summary>
        private bool IsKeepOffLineFiles;
        /// <summary>
        /// Bytes removed by the current clean run; CleanFiles zeroes both before starting, and the
        /// sum of both is the figure shown when cleaning finishes.
        /// </summary>
        private long CleanAppSize;
        private long CleanMediaSize;
        /// <summary>
        /// Incremented once per checked app in CleanAppJunkFiles, so it counts cleaned apps rather
        /// than files.
        /// </summary>
        private int CleanAppFileCount;
        private int CleanMediaFileCount;
        private DeviceInfoView _deviceView;
        private string _totalFilesSize = "";
        private string _totalFilesCount = "0 Files" ;
        private Visibility _totalFilesSizeVisibility = Visibility.Hidden;
        /// <summary>
        /// Scan phase: Scan_App while apps are scanned, Scan_AppToMedia at the handoff, Scan_Media
        /// during the media scan, then Complete, or Cancel when the user stops.
        /// </summary>
        private ScanStatus StatusType = ScanStatus.NotScan;

        /// <summary>
        /// Backing fields for the command properties; each getter builds a new RelayCommand and
        /// does not read these fields.
        /// </summary>
        private ICommand _cancelCommand;
        private ICommand _cleanCommand;
        private ICommand _ReScanCommand;
        private ICommand _returnCommand;
        private ICommand _hideApps;      
        private bool _isLastScan = false;
        /// <summary>
        /// TotalCount rises by one per app iterated; MediaTotalCount rises per "Checking" message
        /// and falls per cleaned media item.
        /// </summary>
        private double _totalCount = 0;
        private double _mediaTotalCount = 0;
        private string _progressTips;
        /// <summary>
        /// Width of the progress bar as a percentage from 0 to 100, computed by ImputedWidth and
        /// reset to 0 between phases.
        /// </summary>
        private double _progressBarWidth;
        /// <summary>
        /// Switches between CornerRadius(8,0,0,8) while the bar is filling and CornerRadius(8) when
        /// a phase is reset.
        /// </summary>
        private CornerRadius _progressBorderCorner;

        private Visibility _cancelBtnVisibility;
        private string _strJunkMediaSize = "";
        private string _strJunkMediaCount = "0 Files";
        private bool _cleanBtnIsEnabled = true;

        private Visibility _strJunkMediaSizeVisibility = Visibility.Hidden;
        private Visibility _clearBtnVisibility = Visibility.Hidden;
        private string _scanImage;
        private bool _isAppChecked = true;
        private bool _isMediaChecked = true;

        /// <summary>
        /// Bound to the view; items are added and removed through the dispatcher, because the scan
        /// and clean loops run on worker threads.
        /// </summary>
        private ObservableCollection<AppDetailViewModel> _appDetailViewList = new ObservableCollection<AppDetailViewModel>();
        private ObservableCollection<MediaDetailViewModel> _mediaDetailViewList = new ObservableCollection<MediaDetailViewModel>();

        private Visibility _canvasProgressVisibility;
        private Visibility _canvasTipsVisibility = Visibility.Hidden;
        private Visibility _progressTipsVis;
        private Visibility _progressTipsInfoVis = Visibility.Hidden;
        private Visibility _returnButton = Visibility.Hidden;
        /// <summary>
        /// Defaults to true, so an app with no junk files has its row collapsed as soon as its own
        /// scan ends.
        /// </summary>
        private bool _isHideCleanFile = true;
        private bool _isHideMediaCleanFile;
        /// <summary>
        /// Set to false while cleaning so the user cannot leave the page mid-clean; restored in
        /// CleanFiles' finally block.
        /// </summary>
        private bool _isReturnEnabled = true;       
        #endregion

        #region Constructors

        /// <summary>
        /// Stores the device, the device info view to return to and the keep-offline flag, and
        /// shows the animated scan image; no scan starts here, as ScanJunkFiles must be called
        /// separately.
        /// </summary>
        public ScanFileViewModel(IPod ipod, bool ishandlerOffLineFiles, DeviceInfoView DeviceView)
        {
            _ipod = ipod;
            _deviceView = DeviceView;
            IsKeepOffLineFiles = ishandlerOffLineFiles;
            ScanImage = "/Resource/image/ScanFile/scan.gif";
        }

        #endregion


        #region Properties

        /// <summary>
        /// Device connection used for the app list, directory queries and every deletion.
        /// </summary>
        public IPod _ipod { get; set; }

        /// <summary>
        /// Gets or sets the cancel command.
        /// </summary>
        /// <value>The command.</value>
        public ICommand CancelCommand
        {
            // Each read returns a new RelayCommand that calls CancelScan; a value passed to the
            // setter goes into _cancelCommand, which the getter does not use.
            get { return new RelayCommand(param => this.CancelScan()); }
            set { _cancelCommand = value; }
        }
        /// <summary>
        /// Gets or sets the clean command.
        /// </summary>
        /// <value>The command.</value>
        public ICommand CleanCommand
        {
            // Each read returns a new RelayCommand that starts CleanFiles.
            get { return new RelayCommand(param => this.CleanFiles()); }
            set { _cleanCommand = value; }
        }

        /// <summary>
        /// Gets or sets the re scan command.
        /// </summary>
        /// <value>The command.</value>
        public ICommand ReScanCommand
        {
            // Each read returns a new RelayCommand that starts ReScanFile.
            get { return new RelayCommand(param => this.ReScanFile()); }
            set { _ReScanCommand = value; }
        }

        /// <summary>
        /// Gets or sets the return command.
        /// </summary>
        /// <value>The command.</value>
        public ICommand ReturnCommand
        {
            // Each read returns a new RelayCommand that calls ReturnDeviceInfoPage.
            get { return new RelayCommand(param => this.ReturnDeviceInfoPage()); }
            set { _returnCommand = value; }
        }

      
        /// <summary>
        /// Gets or sets the hide apps.
        /// </summary>
        /// <value>The details.</value>
        public ICommand HideApps
        {
            // Each read returns a new RelayCommand that applies IsHideCleanFile to the existing
            // rows through HideCleanApps.
            get { return new RelayCommand(param => this.HideCleanApps()); }
            set { _hideApps = value; }
        }

        /// <summary>
        /// Gets or sets the app detail view list.
        /// </summary>
        /// <value>The app detail view list.</value>
        public ObservableCollection<AppDetailViewModel> AppDetailViewList
        {
            get { return _appDetailViewList; }
        }
   
        /// <summary>
        /// Gets or sets the media detail view list.
        /// </summary>
        /// <value>The media detail view list.</value>
        public ObservableCollection<MediaDetailViewModel> MediaDetailViewList
        {
            get { return _mediaDetailViewList; }
        }


        /// <summary>
        /// View elements supplied by the code behind. SetTextBlockRun writes the result text into
        /// txtProgressTips, and the panels and images are collapsed by the retracting methods,
        /// CancelScan and ReScanFile. Their Tag is set to 1 when collapsed and to 3 after cleaning
        /// or hiding apps.
        /// </summary>
        public TextBlock txtProgressTips { get; set; }
        public StackPanel AppControl { get; set; }
        public StackPanel MediaControl { get; set; }
        public Image AppRetractingImage { get; set; }
        public Image MediaRetractingImage { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether this instance is last scan.
        /// </summary>
        /// <value><c>true</c> if this instance is last scan; otherwise, <c>false</c>.</value>
        public bool IsLastScan
        {
            // Plain property with no change notification.
            get { return _isLastScan; }
            set { _isLastScan = value; }
        }

        /// <summary>
        /// Gets or sets the total count.
        /// </summary>
        /// <value>The total count.</value>
        public double TotalCount
        {
            get { return _totalCount; }
            set
            {
                // The scan thread increments this before checking IsCancel, so an app reached just
                // after cancelling is still counted.
                _totalCount = value;
                OnPropertyChanged("TotalCount");
            }
        }
        /// <summary>
        /// Gets or sets the total files count.
        /// </summary>
        /// <value>The total files count.</value>
        public string TotalFilesSize
        {
            // Setting any value, even an empty string, makes TotalFilesSizeVisibility visible;
            // ClearSize therefore hides it again after assigning "0".
            get { return _totalFilesSize; }
            set
            {
                _totalFilesSize = value;
                TotalFilesSizeVisibility = Visibility.Visible;
                OnPropertyChanged("TotalFilesSize");
            }
        }

        /// <summary>
        /// Gets or sets the total files size visibility.
        /// </summary>
        /// <value>The total files size visibility.</value>
        public Visibility TotalFilesSizeVisibility
        {
            get { return _totalFilesSizeVisibility; }
            set
            {
                // Notifies only on an actual change, so repeated Visible assignments from
                // TotalFilesSize raise no events.
                if (value != _totalFilesSizeVisibility)
                {
                    _totalFilesSizeVisibility = value;
                    OnPropertyChanged("TotalFilesSizeVisibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets the total files count.
        /// </summary>
        /// <value>The total files count.</value>
        public string TotalFilesCount {
            get { return _totalFilesCount; }
            set {
                _totalFilesCount = value;
                OnPropertyChanged("TotalFilesCount");
            }
        }

        public double MediaTotalCount
        {
            get { return _mediaTotalCount; }
            set
            {
                _mediaTotalCount = value;
                OnPropertyChanged("MediaTotalCount");
            }
        }

        /// <summary>
        /// Set without the " in " prefix during the scan and with it after media cleaning.
        /// </summary>
        public string StrJunkMediaSize
        {
            get { return _strJunkMediaSize; }
            set
            {
                _strJunkMediaSize = value;
                OnPropertyChanged("StrJunkMediaSize");
            }
        }

        public Visibility StrJunkMediaSizeVisibility
        {
            get { return _strJunkMediaSizeVisibility; }
            set
            {
                if (value != _strJunkMediaSizeVisibility)
                {
                    _strJunkMediaSizeVisibility = value;
                    OnPropertyChanged("StrJunkMediaSizeVisibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets the total files count.
        /// </summary>
        /// <value>The total files count.</value>
        public string StrJunkMediaCount
        {
            get { return _strJunkMediaCount; }
            set
            {
                _strJunkMediaCount = value;
                // As with TotalFilesSize, setting the count string makes the media size visible;
                // setting StrJunkMediaSize itself does not.
                StrJunkMediaSizeVisibility = Visibility.Visible;
                OnPropertyChanged("StrJunkMediaCount");
            }
        }
       
        /// <summary>
        /// Gets or sets the scan progress tips.
        /// </summary>
        /// <value>The scan progress tips.</value>
        public string ProgressTips
        {
            get { return _progressTips; }
            set
            {
                _progressTips = value;
                OnPropertyChanged("ProgressTips");
            }
        }

        /// <summary>
        /// Gets or sets the width of the scan progress.
        /// </summary>
        /// <value>The width of the scan progress.</value>
        public double ProgressBarWidth
        {
            get { return _progressBarWidth; }
            set
            {
                _progressBarWidth = value;
                OnPropertyChanged("ProgressBarWidth");
            }
        }

        /// <summary>
        /// Gets or sets the scan progress border corner.
        /// </summary>
        /// <value>The scan progress border corner.</value>
        public CornerRadius ProgressBorderCorner
        {
            get { return _progressBorderCorner; }
            set
            {
                _progressBorderCorner = value;
                OnPropertyChanged("ProgressBorderCorner");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [clean BTN is enabled].
        /// </summary>
        /// <value><c>true</c> if [clean BTN is enabled]; otherwise, <c>false</c>.</value>
        public bool CleanBtnIsEnabled
        {
            get { return _cleanBtnIsEnabled; }
            set
            {
                _cleanBtnIsEnabled = value;
                OnPropertyChanged("CleanBtnIsEnabled");
            }

        }

        /// <summary>
        /// Gets or sets the clear BTN visibility.
        /// </summary>
        /// <value>The clear BTN visibility.</value>
        public Visibility ClearBtnVisibility
        {
            get { return _clearBtnVisibility; }
            set
            {
                _clearBtnVisibility = value;
                OnPropertyChanged("ClearBtnVisibility");
            }

        }

        /// <summary>
        /// Gets or sets the cancel BTN visibility.
        /// </summary>
        /// <value>The cancel BTN visibility.</value>
        public Visibility CancelBtnVisibility
        {
            get { return _cancelBtnVisibility; }
            set
            {
                _cancelBtnVisibility = value;
                OnPropertyChanged("CancelBtnVisibility");
            }

        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is app checked.
        /// </summary>
        /// <value><c>true</c> if this instance is app checked; otherwise, <c>false</c>.</value>
        public bool IsAppChecked
        {
            get { return _isAppChecked; }
            set
            {
                _isAppChecked = value;
                // Pushes the new value to every existing app row before notifying; rows created
                // later copy IsAppChecked when they are built in ScanJunkFiles.
                UpdateAppIsSelect(IsAppChecked);
                OnPropertyChanged("IsAppChecked");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is media checked.
        /// </summary>
        /// <value><c>true</c> if this instance is media checked; otherwise, <c>false</c>.</value>
        public bool IsMediaChecked
        {
            get { return _isMediaChecked; }
            set
            {
                _isMediaChecked = value;
                // Pushes the new value to every existing media row; rows added later copy
                // IsMediaChecked in JunMedia_JunkMediaEvent.
                UpdateMediaIsSelect(IsMediaChecked);
                OnPropertyChanged("IsMediaChecked");
            }
        }

        /// <summary>
        /// Gets or sets the scan image.
        /// </summary>
        /// <value>The scan image.</value>
        public string ScanImage
        {
            get { return _scanImage; }
            set
            {
                _scanImage = value;
                OnPropertyChanged("ScanImage");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [canvas visibility].
        /// </summary>
        /// <value><c>true</c> if [canvas visibility]; otherwise, <c>false</c>.</value>
        public Visibility CanvasProgressVisibility
        {
            get { return _canvasProgressVisibility; }
            set
            {
                _canvasProgressVisibility = value;
                OnPropertyChanged("CanvasProgressVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the canvas tips visibility.
        /// </summary>
        /// <value>The canvas tips visibility.</value>
        public Visibility CanvasTipsVisibility
        {
            get { return _canvasTipsVisibility; }
            set
            {
                _canvasTipsVisibility = value;
                OnPropertyChanged("CanvasTipsVisibility");
            }
        }

        public Visibility ProgressTipsVis
        {
            get { return _progressTipsVis; }
            set
            { _progressTipsVis = value;
            OnPropertyChanged("ProgressTipsVis");
            }
        }

        public Visibility ProgressTipsInfoVis
        {
            get { return _progressTipsInfoVis; }
            set
            {
                _progressTipsInfoVis = value;
                OnPropertyChanged("ProgressTipsInfoVis");
            }
        }

        /// <summary>
        /// Gets or sets the return button.
        /// </summary>
        /// <value>The return button.</value>
        public Visibility ReturnButton
        {
            get { return _returnButton; }
            set
            {
                _returnButton = value;
                OnPropertyChanged("ReturnButton");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is hide clean file.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is hide clean file; otherwise, <c>false</c>.
        /// </value>
        public bool IsHideCleanFile
        {
            get { return _isHideCleanFile; }
            set
            {
                // Read during the scan, to collapse empty rows, and by HideCleanApps; setting it
                // does not hide or show rows by itself.
                _isHideCleanFile = value;
                OnPropertyChanged("IsHideCleanFile");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is hide media clean file.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is hide media clean file; otherwise, <c>false</c>.
        /// </value>
        public bool IsHideMediaCleanFile
        {
            get { return _isHideMediaCleanFile; }
            set
            {
                _isHideMediaCleanFile = value;
                OnPropertyChanged("IsHideMediaCleanFile");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is return enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is return enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsReturnEnabled
        {
            get { return _isReturnEnabled; }
            set
            {
                _isReturnEnabled = value;
                OnPropertyChanged("IsReturnEnabled");
            }
        }       
        /// <summary>
        /// Gets or sets the scrollviwers.
        /// </summary>
        /// <value>The scrollviwers.</value>
        public ScrollViewer scrollviwers { get; set; }

        #endregion

        #region Scan

        /// <summary>
        /// Retractings the app animation.
        /// </summary>
        private void RetractingAppAnimation()
        {
            // Collapses the app panel to zero height, marks it with Tag 1, switches the expander
            // image style and scrolls to the top; it touches WPF elements, so the scan thread
            // queues it through the dispatcher.
            AppControl.Height = 0;
            AppControl.Tag = 1;
            AppRetractingImage.SetResourceReference(Control.StyleProperty, "DownExpanderImage");
            scrollviwers.ScrollToHome();
        }

        /// <summary>
        /// Retractings the media animation.
        /// </summary>
        private void RetractingMediaAnimation()
        {
            // Same as RetractingAppAnimation for the media panel; it runs from the completion
            // handler through the dispatcher.
            MediaControl.Height = 0;
            MediaControl.Tag = 1;
            MediaRetractingImage.SetResourceReference(Control.StyleProperty, "DownExpanderImage");
            scrollviwers.ScrollToHome();
        }

        /// <summary>
        /// Scans the junk files.
        /// </summary>
        public void ScanJunkFiles()
        {
            // Returns as soon as the worker thread starts, and all app and media scanning runs on
            // that thread. The outer try only guards creating the thread, and exceptions inside
            // the thread are swallowed by the inner catch.
            try
            {
                double AppsCount = 0;
                List<ApplicationEntry> appEntryList = null;
                // Read on the calling thread before the worker starts; if it is null, no app is
                // scanned but the media phase still runs.
                ApplicationManager appManager = _ipod.ApplicationManager;
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        if (appManager != null)
                        {
                            ProgressTips = "Analyzing, please wait...";
                            appEntryList = appManager.ParseAppList();
                            // Kept as a double so that ImputedWidth divides in floating point
                            // rather than integer arithmetic.
                            AppsCount = appEntryList.Count;
                            StatusType = ScanStatus.Scan_App;
                        }
                        int currentCnt = 0;
                        if (appEntryList != null  && appEntryList.Count>0 && !IsCancel)
                        {
                            // Sorting by AppName makes the rows appear alphabetically as they are
                            // added one by one.
                            appEntryList = appEntryList.OrderBy(a => a.AppName).ToList();
                            foreach (var item in appEntryList)
                            {
                                this.TotalCount++;
                                if (IsCancel)
                                {
                                    break;
                                }
                                currentCnt++;
                                // Advances the bar after each app; for example, the first of 4
                                // apps gives 1/4 = 0.25, which becomes a width of 25.
                                ImputedWidth(currentCnt, AppsCount);
                                // The row is built on the worker thread from the entry's key and
                                // name only; file counts and sizes are filled in later by
                                // ScanSingleAppJunkFiles.
                                AppDetailViewModel appDetailvm = new AppDetailViewModel(new AppInfo()
                                {

                                    AppKey = item.AppKey,
                                    AppName = item.AppName
                             
                                });
                                appDetailvm.IsChecked = IsAppChecked;
                                appDetailvm.StrAppFileCount = "Scanning...";
                                // Called with the entry before its AppIcon is turned into a bitmap
                                // on the UI thread below.
                                appManager.GetApplicationIcon(item.AppKey, item);
                                // Invoke blocks the worker until the row is in the list, so the
                                // following scan updates a row that is already visible.
                                Application.Current.Dispatcher.Invoke(new Action(delegate
                                {
                                    appDetailvm.AppIcon = ImageHelper.GetIconBitMapSource(item.AppIcon);
                                    appDetailvm.AppIcon = ImageHelper.GetIconBitMapSource(item.AppIcon);
                                    this.AppDetailViewList.Add(appDetailvm);
                                }));

                                #region scanItem
                                ScanSingleAppJunkFiles(appDetailvm);

                                #endregion

                            }
                        }
                        // Runs even when the loop was cancelled: it queues the bar reset and the
                        // app panel collapse without waiting, and ScanJunkMedia then decides
                        // whether the media phase runs.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                         {
                             ProgressBorderCorner = new CornerRadius(8);
                             StatusType = ScanStatus.Scan_AppToMedia;
                             ProgressBarWidth = 0;
                             RetractingAppAnimation();
                         }));
                        ScanJunkMedia();
                        
                    }
                    catch (Exception ex)
                    {

                    }
                    finally
                    {
                        // Also reached after a swallowed exception. When cancelled, the header is
                        // reset and the summary shows the app and media sizes counted so far.
                        if (IsCancel)
                        {                            
                            ResetHeaderONCompleted();
                            SetTextBlockRun("Scanning stoped!", "Clean up now you’ll save ", CommonTool.GetFileSizeString(_junkMediaSize + _totalAppFileSize, 2), " space.");
                        }
                    }
                });
                thread.Start();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Scans the junk media.
        /// </summary>
        private void ScanJunkMedia()
        {
            // When the scan was cancelled during the app phase, nothing is subscribed and no
            // completion event follows, so the finally block in ScanJunkFiles gives the only
            // summary.
            if (!IsCancel)
            {
                // A new repository is made for each scan; the four handlers attached here are
                // detached in UnsignEvent when the completion event arrives.
                JunMedia = new JunkMediaRepository(_ipod);
                JunMedia.ProgressEvent += JunMedia_ProgressEvent;
                JunMedia.MessageEvent += JunMedia_MessageEvent;
                JunMedia.JunkMediaEvent += JunMedia_JunkMediaEvent;
                JunMedia.CompletedEvent += JunMedia_CompletedEvent;
                StatusType = ScanStatus.Scan_Media;
                JunMedia.GetJunkMedias();

            }
        }

        /// <summary>
        /// Handles the ProgressEvent event of the JunMedia control.
        /// </summary>
        /// <param name="TotalCount">The total count.</param>
        /// <param name="CurrentCount">The current count.</param>
        void JunMedia_ProgressEvent(int TotalCount, int CurrentCount)
        {
            // Media progress reuses the same bar, with the repository's total and current counts
            // in the places of the app counts.
            this.ImputedWidth(CurrentCount, TotalCount);
        }

        /// <summary>
        /// Handles the MessageEvent event of the JunMedia control.
        /// </summary>
        /// <param name="MessageText">The message text.</param>
        void JunMedia_MessageEvent(string MessageText)
        {
            // Messages containing "Checking" are counted as media items checked; null messages
            // skip the count but are still assigned as the tip.
            if (MessageText!=null && MessageText.Contains("Checking"))
            {
                this.MediaTotalCount += 1;
            }
            this.ProgressTips = MessageText;
        }

        /// <summary>
        /// Handles the JunkMediaEvent event of the JunMedia control.
        /// </summary>
        /// <param name="JunkMediaItem">The junk media item.</param>
        void JunMedia_JunkMediaEvent(MediaInfo JunkMediaItem)
        {
            try
            {
                // Totals are updated on the thread that raised the event, while the row itself is
                // queued to the UI thread with BeginInvoke.
                _junkMediaCount++;
                _junkMediaSize += JunkMediaItem.MediaFileSize;
                // The row gets a copy holding the display string from GetFileSizeString and the
                // raw byte size, which the later Sum calls use.
                MediaDetailViewModel mediaDetailvm = new MediaDetailViewModel(new MediaInfo()
                {
                    FileName = JunkMediaItem.FileName,
                    FilePath = JunkMediaItem.FilePath,
                    FileSize = CommonTool.GetFileSizeString(JunkMediaItem.MediaFileSize, 2),
                    MediaFileSize = JunkMediaItem.MediaFileSize
                });
                mediaDetailvm.IsChecked = IsMediaChecked;
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MediaDetailViewList.Add(mediaDetailvm);
                }));
                StrJunkMediaSize = CommonTool.GetFileSizeString(_junkMediaSize, 2);
                StrJunkMediaCount = _junkMediaCount + " Files";
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Handles the CompletedEvent event of the JunMedia control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        void JunMedia_CompletedEvent(object sender)
        {
            // Final step of a full scan: reset the header, show the combined app and media
            // savings, detach from the repository, then queue the UI changes that mark the scan
            // Complete.
            ProgressBorderCorner = new CornerRadius(8);
            ResetHeaderONCompleted();
            string CleanSizeString = CommonTool.GetFileSizeString(_junkMediaSize + _totalAppFileSize, 2);
            SetTextBlockRun("Scanning completed!", "Clean up now you’ll save ", CleanSizeString, " space");          
            // UnsignEvent casts this sender to JunkMediaRepository and uses the result without a
            // null check.
            UnsignEvent(sender);
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ReturnButton = Visibility.Visible;
                StatusType = ScanStatus.Complete;
                ProgressBarWidth = 0;
                RetractingMediaAnimation();
            }));
        }

        /// <summary>
        /// Builds a two-line message on the UI thread: the first argument, a line break, then the
        /// start text, the value in red and the end text, so the saved size stands out within the
        /// sentence.
        /// </summary>
        private void SetTextBlockRun(string lineBreakTips, string TipsStart, string TipsValue, string TipsEnd)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Clears earlier runs so each call replaces the message instead of appending to
                // it.
                if (txtProgressTips.Inlines != null && txtProgressTips.Inlines.Count > 0)
                {
                    txtProgressTips.Inlines.Clear();
                }
                txtProgressTips.Inlines.Add(lineBreakTips);
                txtProgressTips.Inlines.Add(new LineBreak());
                txtProgressTips.Inlines.Add(new Run(TipsStart));
                Run TipsRun = new Run(TipsValue);
                TipsRun.Foreground = Brushes.Red;
                txtProgressTips.Inlines.Add(TipsRun);
                txtProgressTips.Inlines.Add(new Run(TipsEnd));
            }));
        }

        /// <summary>
        /// Uns the singin event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        private void UnsignEvent(object sender)
        {
            // Removes exactly the handlers that ScanJunkMedia attached, so a later repository
            // created by a rescan does not deliver events twice.
            var jmRepos = sender as JunkMediaRepository;
            jmRepos.ProgressEvent -= JunMedia_ProgressEvent;
            jmRepos.MessageEvent -= JunMedia_MessageEvent;
            jmRepos.JunkMediaEvent -= JunMedia_JunkMediaEvent;
            jmRepos.CompletedEvent -= JunMedia_CompletedEvent;
        }

        /// <summary>
        /// Scans the singe app junk files.
        /// </summary>
        /// <param name="AppItem">The app item.</param>
        private AppDetailViewModel ScanSingleAppJunkFiles(AppDetailViewModel AppItem)
        {
            // Scans one app's tmp folder, and its Library/Caches folder unless offline files are
            // kept, then formats the row and header strings. An AppFileCount of -1 is treated as
            // "no file found yet".
            try
            {
                if (!string.IsNullOrEmpty(AppItem.AppKey))
                {
                    ProgressTips = string.Format("Scanning Apps: {0}", AppItem.AppName);                   
                    if (!IsKeepOffLineFiles)
                    {
                        StatisticsCleanFile(AppItem, _libTempFile);
                    }
                    StatisticsCleanFile(AppItem, _tempFile);

                    // For example, an app with no files in either folder still has -1 here: with
                    // hiding on, its row is visible for one second, because the worker thread
                    // sleeps, and then collapses; the next check then turns -1 into 0 and the
                    // label becomes "0 Files".
                    if (IsHideCleanFile && AppItem.AppFileCount==-1)
                    {
                        Thread.Sleep(1000);
                        AppItem.ItemHeight = 0;                      
                    }
                    if (AppItem.AppFileCount == -1)
                    {
                        AppItem.AppFileCount = 0;
                    }
                    if (AppItem.AppFileCount != 0)
                    {
                        AppItem.StrAppFileCount = AppItem.AppFileCount.ToString() + " Files";
                    }
                    if (AppItem.AppFileSize != 0)
                    {
                        AppItem.StrAppFileSize = " in " + CommonTool.GetFileSizeString(AppItem.AppFileSize, 2);
                    }
                    // Header totals are refreshed after every app, so the user sees the running
                    // sum while the scan goes on.
                    if (_totalAppFileSize != 0)
                    {
                        TotalFilesSize = " in " + CommonTool.GetFileSizeString(_totalAppFileSize, 2);
                    }

                    if (_totalAppFileCnt != 0)
                    {
                        TotalFilesCount = _totalAppFileCnt + " Files";
                    }

                    // Clears the size label for apps with nothing to clean, and the next check
                    // sets their count label, which otherwise still says "Scanning...".
                    if (AppItem.AppFileSize == 0)
                    {
                        AppItem.StrAppFileSize ="";
                    }
                    if (AppItem.AppFileCount == 0)
                    {
                        AppItem.StrAppFileCount = "0 Files";
                    }

                }

            }
            catch (Exception ex)
            {

            }
            // Returns the same row instance it was given; the scan loop ignores the return value.
            return AppItem;
        }

        /// <summary>
        /// Statisticses the clean file.
        /// </summary>
        /// <param name="AppItem">The app item.</param>
        /// <param name="CleanPath">The clean path.</param>
        private void StatisticsCleanFile(AppDetailViewModel AppItem, string CleanPath)
        {
            // Recursively counts files under one path. Each File entry adds to the row and to the
            // global totals, each Directory entry recurses with its own Path, and entries of other
            // types are ignored. An exception is caught at the level where it occurs, so the
            // parent listing goes on with its next entry.
            try
            {
                if (!IsCancel)
                {
                    // The top-level call passes a relative folder such as "/tmp", and recursive
                    // calls pass the Path reported for each subdirectory.
                    List<IPhoneFileInfo> appFileDirectory = _ipod.ApplicationManager.GetAppDirectory(AppItem.AppKey, CleanPath);

                    if (appFileDirectory != null)
                    {
                        if (appFileDirectory.Count > 0)
                        {
                            foreach (var filedata in appFileDirectory)
                            {
                                if (filedata.Type == FileType.File)
                                {
                                    // Turns the "nothing found" value of -1 into 0 before the
                                    // first file is counted.
                                    if (AppItem.AppFileCount == -1)
                                        AppItem.AppFileCount = 0;

                                    AppItem.AppFileCount += 1;
                                    AppItem.AppFileSize += filedata.Size;
                                    this._totalAppFileSize += filedata.Size;
                                    this._totalAppFileCnt += 1;
                                }

                                if (filedata.Type == FileType.Directory)
                                {
                                    StatisticsCleanFile(AppItem, filedata.Path);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Imputeds the width.
        /// </summary>
        /// <param name="progressCount">The progress count.</param>
        /// <param name="totalCount">The total count.</param>
        private void ImputedWidth(int progressCount, double totalCount)
        {
            // Rounds the fraction to two decimals and scales it to a percentage; a total of 0
            // shows a full bar of 100 instead of dividing by zero.
            ProgressBorderCorner =new CornerRadius(8,0,0,8); 
            if (totalCount != 0)
                ProgressBarWidth = Math.Round(progressCount / totalCount, 2) * 100;
            else
                ProgressBarWidth = 100;
        }

        /// <summary>
        /// Cancels the scan.
        /// </summary>
        private void CancelScan()
        {
            // Runs on the UI thread from the command. The app thread sees IsCancel before its next
            // app and then skips the media phase; once media scanning has started, the flag is
            // forwarded to the repository and both panels are collapsed here.
            this.StatusType = ScanStatus.Cancel;
            IsCancel = true;
            if (JunMedia != null)
            {
                JunMedia.IsCancel = IsCancel;
                AppControl.Height = 0;
                AppControl.Tag = 1;
                MediaControl.Height = 0;
                MediaControl.Tag = 1;
                AppRetractingImage.SetResourceReference(Control.StyleProperty, "DownExpanderImage");
                MediaRetractingImage.SetResourceReference(Control.StyleProperty, "DownExpanderImage");
            }
        }

        /// <summary>
        /// Resets the header ON completed.
        /// </summary>
        private void ResetHeaderONCompleted()
        {
            // Yellow radar when any app or media size remains, and green when nothing was found.
            if (AppDetailViewList.Sum(p => p.AppFileSize) > 0 || MediaDetailViewList.Sum(p => p.FileSize) > 0)
                ScanImage = "/Resource/image/ScanFile/radar_yellow.png";
            else
                ScanImage = "/Resource/image/ScanFile/redar_green.png";
            // Swaps the cancel button for the clean button, shows the tips canvas in place of the
            // progress canvas, and clears the bar.
            CancelBtnVisibility = Visibility.Hidden;
            ClearBtnVisibility = Visibility.Visible;
            CanvasTipsVisibility = Visibility.Visible;
            CanvasProgressVisibility = Visibility.Hidden;
            ReturnButton = Visibility.Visible;           
            ProgressBarWidth = 0;
        }

        /// <summary>
        /// Updates the app is select.
        /// </summary>
        /// <param name="IsCheck">if set to <c>true</c> [is check].</param>
        private void UpdateAppIsSelect(bool IsCheck)
        {
            // Sets the checked state of every existing app row; an empty list does nothing.
            if (AppDetailViewList != null && AppDetailViewList.Count > 0)
            {
                foreach (AppDetailViewModel AppItem in AppDetailViewList)
                {
                    AppItem.IsChecked = IsCheck;
                }
            }
        }

        /// <summary>
        /// Updates the media is select.
        /// </summary>
        /// <param name="IsCheck">if set to <c>true</c> [is check].</param>
        private void UpdateMediaIsSelect(bool IsCheck)
        {
            // Sets the checked state of every existing media row; an empty list does nothing.
            if (MediaDetailViewList != null && MediaDetailViewList.Count > 0)
            {
                foreach (MediaDetailViewModel MediaItem in MediaDetailViewList)
                {
                    MediaItem.IsChecked = IsCheck;
                }
            }
        }
        #endregion

        #region SinglItem Clean

        /// <summary>
        /// Delects the forder.
        /// </summary>
        /// <param name="AppKey">The app key.</param>
        private void DelectForder(string AppKey)
        {
            // An empty key is ignored. Otherwise it opens a connection to that app, deletes the
            // same relative folders the scan counted, following the same keep-offline rule, and
            // closes the connection; exceptions are swallowed.
            if (!string.IsNullOrEmpty(AppKey))
            {
                try
                {
                    ApplicationManager appManager = _ipod.ApplicationManager;
                    appManager.OpenAppConnection(AppKey);
                    if (!IsKeepOffLineFiles)
                    {

                        appManager.DeleteForder(_libTempFile);
                    }

                    appManager.DeleteForder(_tempFile);
                    appManager.CloseAppConnection();
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Deletes the media file.
        /// </summary>
        /// <param name="MediaPath">The media path.</param>
        private void DeleteMediaFile(string MediaPath)
        {
            try
            {
                // This local repository is separate from the JunMedia field, with one created per
                // file deleted.
                JunkMediaRepository JunMedia = new JunkMediaRepository(_ipod);
                JunMedia.DeleteFile(MediaPath);
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region Clean

        /// <summary>
        /// Cleans the files.
        /// </summary>
        private void CleanFiles()
        {
            // These UI changes run on the calling thread before the worker starts; Return and
            // Clean stay disabled until the worker's finally block.
            ProgressTips = "Start to Clean...";
            ProgressTipsInfoVis = Visibility.Visible;
            ProgressTipsVis = Visibility.Hidden;
            IsReturnEnabled = false;
            CleanBtnIsEnabled = false;        
            CleanAppSize = 0;
            CleanMediaSize = 0;
            Support supportFrm = null;
            try
            {
                ThreadStart threadStart = delegate
                {
                    try
                    {
                        // Queued to the UI thread, where the Support window is created and hidden.
                        // The BeginInvoke near the end is queued later, so supportFrm is assigned
                        // before it is shown.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            supportFrm = new Support();
                            // The owner comes from the main window view model held by
                            // ControlsManage, so the dialog opens over the main window.
                            MainWindowViewModel wind = ControlsManage.getInstance().MainViewBase as MainWindowViewModel;
                            supportFrm.Owner = wind.WindowOwner;                            
                            supportFrm.Hide();
                            this.MediaControl.Tag = 3;
                        }));
                        #region   clean app junkFiles

                        ProgressTips = "Clean files in Apps...";
                        // Each half-second pause leaves the phase tip on screen before the
                        // per-item tips replace it.
                        Thread.Sleep(500);
                        CleanAppJunkFiles();

                        #endregion

                        #region Clean Media junkFiles

                        ProgressTips = "Clean files in Media...";
                        Thread.Sleep(500);
                        CleanMediaJunkFiles();

                        #endregion
                        // Total saved is the sum of the checked apps' scanned sizes and the
                        // checked media sizes, both collected during this run.
                        long CleanTotalSize = CleanAppSize + CleanMediaSize;
                        string CleanSizeString = CommonTool.GetFileSizeString(CleanTotalSize, 2);
                        ProgressTipsInfoVis = Visibility.Hidden;
                        ProgressTipsVis = Visibility.Visible;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                            SetTextBlockRun("Cleaning completed!", "Saved ", CleanSizeString, " free space for you in all!");
                            supportFrm.SetCleanSize(CleanSizeString);
                            // Shown modally with the saved size, after the result text is written.
                            supportFrm.ShowDialog();

                        }));
                    }
                    catch (Exception ex)
                    {
                    }
                    finally
                    {
                        // Runs on the worker thread once cleaning ends or fails; it can run before
                        // the queued dialog has appeared.
                        CleanBtnIsEnabled = true;
                        CancelBtnVisibility = Visibility.Hidden;
                        ClearBtnVisibility = Visibility.Visible;
                        IsReturnEnabled = true;
                        ScanImage = "/Resource/image/ScanFile/redar_green.png";
                    }
                };
                Thread threadClean = new Thread(threadStart);
                threadClean.Start();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Cleans the app junk files.
        /// </summary>
        private void CleanAppJunkFiles()
        {
            // For each checked app, deletes its folders, adds its scanned size to CleanAppSize and
            // zeroes its row, so the size comes from the scan rather than from what was actually
            // removed.
            CleanAppFileCount = 0;
            foreach (AppDetailViewModel AppItem in AppDetailViewList)
            {
                if (AppItem.IsChecked)
                {
                    ProgressTips = string.Format("Clean files in App: {0}...", AppItem.AppName);
                    DelectForder(AppItem.AppKey);
                    CleanAppSize += AppItem.AppFileSize;
                    CleanAppFileCount++;
                    AppItem.AppFileCount = 0;
                    AppItem.AppFileSize = 0;
                    AppItem.StrAppFileCount = "0 Files";
                    AppItem.StrAppFileSize = "";
                }
            }
            // Recomputes the totals from unchecked rows only; for example, apps with 10, 20 and 30
            // files where only the second is unchecked leave "20 Files".
            _totalAppFileCnt = AppDetailViewList.Where(p => !p.IsChecked).Sum(p => p.AppFileCount);
            _totalAppFileSize = AppDetailViewList.Where(p => !p.IsChecked).Sum(p => p.AppFileSize);
            TotalFilesCount = _totalAppFileCnt + " Files";
            if (_totalAppFileCnt == 0)
                TotalFilesSize = "";
            else
                TotalFilesSize = " in " + CommonTool.GetFileSizeString(_totalAppFileSize, 2);
        }

        /// <summary>
        /// Cleans the media junk files.
        /// </summary>
        private void CleanMediaJunkFiles()
        {
            // Checked rows are collected into a separate list first, because removing items from
            // MediaDetailViewList while enumerating it would throw.
            if (MediaDetailViewList != null && MediaDetailViewList.Count > 0)
            {
                List<MediaDetailViewModel> mediaList = new List<MediaDetailViewModel>();
                foreach (MediaDetailViewModel MediaItem in MediaDetailViewList)
                {
                    if (MediaItem.IsChecked)
                    {
                        CleanMediaSize += MediaItem.FileSize;
                        mediaList.Add(MediaItem);
                    }
                }

                foreach (var MediaItem in mediaList)
                {
                    // Decremented once per cleaned item and never below 0.
                    if (MediaTotalCount > 0)
                    {
                        MediaTotalCount -= 1;
                    }
                    ProgressTips = string.Format("Clean Media:{0}...", MediaItem.MediaName);
                    DeleteMediaFile(MediaItem.MediaFilePath);
                    // Invoke waits for each removal on the UI thread, then recomputes the count
                    // and size from the rows that remain.
                    Application.Current.Dispatcher.Invoke((Action)(() => {
                        MediaDetailViewList.Remove(MediaItem);
                        _junkMediaCount = MediaDetailViewList.Count();
                        _junkMediaSize = MediaDetailViewList.Sum(p => p.FileSize);

                        // The " in " prefix is used only while media rows remain, so an emptied
                        // list shows just "0 Files".
                        if (_junkMediaCount > 0)
                            StrJunkMediaSize = " in " + CommonTool.GetFileSizeString(_junkMediaSize, 2);
                        else
                            StrJunkMediaSize = "";

                        StrJunkMediaCount = _junkMediaCount + " Files";

                    }));
                }
            }
        }
        #endregion

        #region Rescan

        /// <summary>
        /// Res the scan file.
        /// </summary>
        private void ReScanFile()
        {
            // Runs on the UI thread. The lists are cleared and the panels collapsed before the
            // selection flags are reset, so the flag setters loop over empty lists while new rows
            // still copy true.
            MediaDetailViewList.Clear();
            AppDetailViewList.Clear();
            AppControl.Height = 0;
            MediaControl.Height = 0;
            ReturnButton = Visibility.Hidden;
            ProgressTips = "";
            // Assigning Text also replaces the Inlines that SetTextBlockRun built.
            txtProgressTips.Text = "";
            IsAppChecked = true;
            IsMediaChecked = true;
            // Must be cleared before ScanJunkFiles, or the new thread would skip every app and the
            // media phase.
            IsCancel = false;

            InitialVisibility();
            ClearSize();
            ScanJunkFiles();
        }

        /// <summary>
        /// Clears the size.
        /// </summary>
        private void ClearSize()
        {
            // Resets every counter and label for a fresh scan; the two visibility lines come last
            // because the string setters above make the totals visible.
            _totalAppFileSize = 0;
            _totalAppFileCnt = 0;
            CleanAppSize = 0;
            CleanMediaSize = 0;
            TotalCount = 0;
            TotalFilesSize = "0";
            TotalFilesCount = "0 Files";
            MediaTotalCount = 0;
            _junkMediaCount = 0;
            _junkMediaSize = 0;
            StrJunkMediaSize = "0";
            StrJunkMediaCount = "0 Files";
            TotalFilesSizeVisibility = Visibility.Hidden;
            StrJunkMediaSizeVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Initials the visibility.
        /// </summary>
        private void InitialVisibility()
        {
            // Restores the scanning layout: animated image, cancel button shown, clean button and
            // tips hidden, progress canvas visible.
            ScanImage = "/Resource/image/ScanFile/scan.gif";
            CancelBtnVisibility = Visibility.Visible;
            ClearBtnVisibility = Visibility.Hidden;
            CanvasTipsVisibility = Visibility.Hidden;
            CanvasProgressVisibility = Visibility.Visible;
        }

        #endregion

        #region Return DeviceInfoPage

        /// <summary>
        /// Returns the device info page.
        /// </summary>
        private void ReturnDeviceInfoPage()
        {
            // Does nothing unless the device view exists and its DataContext is a
            // DeviceInfoViewModel; it shows placeholders, swaps that view into the main window,
            // then asks it to reload the capacity figures.
            if (_deviceView != null)
            {
                MainWindowViewModel MainWindowView = ControlsManage.getInstance().MainViewBase as MainWindowViewModel;
                DeviceInfoViewModel vm = _deviceView.DataContext as DeviceInfoViewModel;
                if (vm != null)
                {
                    vm.Capacity = "loading...";
                    vm.Used = "loading...";
                    vm.Free = "loading...";
                    MainWindowView.LoadControl = _deviceView;
                    vm.RefreshDeviceInfo();
                }
            }
        }

        #endregion



        #region Hide Apps

        /// <summary>
        /// Hides or shows the apps that have no files to clean.
        /// </summary>
        private void HideCleanApps()
        {
            // Only rows with zero files are changed: they collapse to height 0 when hiding is on
            // and return to height 53 when it is off, while rows with junk files keep their
            // height.
            if (AppDetailViewList != null && AppDetailViewList.Count > 0)
            {
                foreach (AppDetailViewModel AppItem in AppDetailViewList)
                {
                    
                    if (IsHideCleanFile)
                    {
                        
                        if (AppItem.AppFileCount == 0)
                        {                          
                            AppItem.ItemHeight = 0;
                        }
                    }
                    else
                    {
                        if (AppItem.AppFileCount == 0)
                        {
                            AppItem.ItemHeight = 53;
                        }
                    }
                }
                // Marks the app panel with Tag 3 after the rows change height.
                AppControl.Tag = 3;
            }
        }
        #endregion
    }
}
