/*
 * Lists media tracks on a connected phone that a repair manager flags, and lets the user repair
 * the checked ones. LoadedMediaCleanData resets the view on the UI thread and then starts a worker
 * thread. That thread opens the device through CreateIPod, builds a RepairCleanMediaManager and
 * turns each returned TrackStatus into a MediaDataModel row. RepairMediaCommand checks for an
 * internet connection and then, on another worker thread, hands the checked rows' TrackStatus
 * items back to that same manager. Changes to bound properties and to MediaDataList made from
 * worker threads go through the application dispatcher, and the loading animation on
 * mediaRepairControl is started before and stopped after each long step.
 */
using DllRegSvrLibrary.Register;
using CalrivioPodLib;
using CalrivioPodLib.IPodDevice.FileSystems;
using CalrivioPodLib.RepairCleanMedia;
using PhoneCleanView.Utilities;
using PhoneCleanView.View.Control.ToolsBoxDetail;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ToolsHelper.SysLog;

namespace PhoneCleanView.ViewModel.Control.ToolsBoxDetail
{
    /// <summary>
    /// View model for the media repair tool page. The view assigns mediaRepairControl; every use of
    /// it is skipped while it is null, so without it no loading animation runs.
    /// </summary>
    public class MediaRepairViewModel : ToolboxVMBase
    {

        private IPhoneConnector.IPhone _iphone;

        private CalrivioPodLib.IPod _iPod;

        /// <summary>
        /// Created by each load run and reused by RepairMediaMethod, so a load must have built it
        /// before a repair is started.
        /// </summary>
        private RepairCleanMediaManager _mediaRepairCleanManager;
 
        public MediaRepairControl mediaRepairControl;

        /// <summary>
        /// Rebuilt on each repair from the checked rows; only rows that carry a TrackStatusItem are
        /// added.
        /// </summary>
        private List<TrackStatus> _repairTrackList;

        /// <summary>
        /// Loaded from a resource URI on the UI thread at the start of each load, before any row is
        /// built, so every row built in that run can take this bitmap as its type icon.
        /// </summary>
        private BitmapSource _videoIcon;

        public BitmapSource VideoIcon
        {
            get { return _videoIcon; }
            set
            {
                _videoIcon = value; OnPropertyChanged("VideoIcon");
            }
        }

        private BitmapSource _audioIcon;

        public BitmapSource AudioIcon
        {
            get { return _audioIcon; }
            set { _audioIcon = value; OnPropertyChanged("AudioIcon"); }
        }

        public ICommand BackCommand
        {
            get
            {
                return new RelayCommand((param) => { BackToView(); });
            }
            set { _backCommand = value; }
        }

        public ICommand RefreshCommand
        {
            get
            {
                // Refresh reruns the whole load, so it clears the current rows and queries the
                // device again.
                return new RelayCommand((param) => { LoadedMediaCleanData(); });
            }
            set { _refreshCommand = value; }
        }

        public ICommand CleanCommand
        {
            get
            {
                // Clean runs the repair flow for the rows the user has checked.
                return new RelayCommand((param) => { RepairMediaCommand(); });
            }
            set { _cleanCommand = value; }
        }

        private string _title = "";

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value; OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Holds the count label built once loading ends, and is emptied while a load or repair is
        /// running.
        /// </summary>
        private string _countCalendarInfo = "";

        public string CountCalendarInfo
        {
            get { return _countCalendarInfo; }
            set
            {
                _countCalendarInfo = value; OnPropertyChanged("CountCalendarInfo");
            }
        }

        private bool _isCleanBtnEnabled = true;

        public bool IsCleanBtnEnabled
        {
            get { return _isCleanBtnEnabled; }
            set { _isCleanBtnEnabled = value; OnPropertyChanged("IsCleanBtnEnabled"); }
        }

        /// <summary>
        /// Shown when the device could not be opened or when a load produced no rows.
        /// </summary>
        private Visibility _noDataVisual = Visibility.Collapsed;

        public Visibility NoDataVisual
        {
            get { return _noDataVisual; }
            set
            {
                _noDataVisual = value; OnPropertyChanged("NoDataVisual");
            }
        }

        private Visibility _notCleanVisual = Visibility.Collapsed;

        public Visibility NotCleanVisual
        {
            get { return _notCleanVisual; }
            set
            {
                _notCleanVisual = value; OnPropertyChanged("NotCleanVisual");
            }
        }

        private ICommand _backCommand;

        private ICommand _refreshCommand;

        private ICommand _cleanCommand;

        private System.Collections.ObjectModel.ObservableCollection<MediaDataModel> _mediaDataList = new System.Collections.ObjectModel.ObservableCollection
            <MediaDataModel>();

        public System.Collections.ObjectModel.ObservableCollection<MediaDataModel> MediaDataList
        {
            get { return _mediaDataList; }
            set { _mediaDataList = value; OnPropertyChanged("MediaDataList"); }
        }

        /// <summary>
        /// Leaves _iphone null; SetNotCleanVisual reads _iphone, so LoadedMediaCleanData needs an
        /// instance made with the constructor that takes a phone.
        /// </summary>
        public MediaRepairViewModel()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public MediaRepairViewModel(IPhoneConnector.IPhone iphone)
        {
            this._iphone = iphone;
        }

        public void CreateIPod()
        {
            try
            {
                // Takes the first registered file system that is an IPhoneFileSystem and attaches
                // this phone to it. If none is registered, ifs is null, the next line throws, and
                // the catch below leaves _iPod null.
                IPhoneFileSystem ifs = CalrivioPodLib.CalrivioPodLib.RegisteredFileSystems.Find(a => a is IPhoneFileSystem) as IPhoneFileSystem;
                ifs.Phone = _iphone;
                // Called from the worker thread in LoadedMediaCleanData, and LoadEverything asks
                // the library to load the device data up front.
                _iPod = new CalrivioPodLib.IPod(ifs, CalrivioPodLib.IPodLoadAction.LoadEverything);
            }
            catch
            {
                // Any failure leaves _iPod null, which the caller turns into the no-data panel.
                _iPod = null;
            }
        }

        public void LoadedMediaCleanData()
        {
            // Dispatcher.Invoke waits for this reset to finish before the worker thread is
            // created. The reset clears old rows so that a refresh does not append to earlier
            // results.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                NoDataVisual = Visibility.Collapsed;

                SetNotCleanVisual();

                this.Title = LangResManager.GetResourceValue("SELLEVEX_ToolBox_Title_4");

                this.CountCalendarInfo = "";

                if (mediaRepairControl != null)
                {
                    mediaRepairControl.StartRenderTransform();
                    mediaRepairControl.isTransform = true;
                    mediaRepairControl.LoadingImge.Visibility = Visibility.Visible;
                }

                if (MediaDataList != null && MediaDataList.Count > 0)
                {
                    MediaDataList.Clear();
                }
            }));

            Thread performanceThread = new Thread(() =>
            {
                // Without a current Application there is no dispatcher to post to, so the worker
                // thread returns at once.
                if (Application.Current == null)
                    return;

                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    VideoIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_ToolBox_Video")));
                    AudioIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_ToolBox_Audio")));
                }));

                CreateIPod();

                // The device could not be opened: the worker stops the animation, shows the
                // no-data panel and returns before any manager is created.
                if (_iPod == null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (mediaRepairControl != null)
                        {
                            mediaRepairControl.StopRenderTransform();
                        }

                        NoDataVisual = Visibility.Visible;
                    }));
                    return;
                }

                List<TrackStatus> mediaList = null;
                try
                {
                    _mediaRepairCleanManager = new RepairCleanMediaManager(_iPod);
                    // Subscribed before CheckTrackPlaylistValidity and GetFixeMedia so that
                    // messages raised during those calls reach the handler; it is removed again
                    // after the try block.
                    _mediaRepairCleanManager.MediaCleanErrorMessageEvent += new RepairCleanMediaManager.MediaCleanErrorMessageHandler(MediaRepairCleanManager_MediaCleanErrorMessageEvent);

                    _mediaRepairCleanManager.CheckTrackPlaylistValidity();

                    mediaList = _mediaRepairCleanManager.GetFixeMedia();
                    if (mediaList != null && mediaList.Count > 0)
                    {
                        foreach (TrackStatus trackItem in mediaList)
                        {
                            MediaDataModel mediaData = new MediaDataModel();
                            mediaData.TrackStatusItem = trackItem;
                            mediaData.ItemID = trackItem.ItemPid;
                            mediaData.IsChecked = false;

                            // The icon is first chosen from the file extension; when a
                            // NewTrackItem exists, its IsVideo flag replaces that choice.
                            CheckTrackIsVideo(mediaData, trackItem.FilePath);
                            NewTrack newtrackItem = trackItem.NewTrackItem;
                            if (newtrackItem != null)
                            {
                                if (newtrackItem.IsVideo.Value)
                                {
                                    mediaData.TypeIcon = VideoIcon;
                                }
                                else
                                {
                                    mediaData.TypeIcon = AudioIcon;
                                }

                                mediaData.Name = newtrackItem.Title;
                                // Length is divided by 1000, so a value of 215000 gives 215.
                                mediaData.Time = newtrackItem.Length / 1000;
                                // An empty artist, album or genre is replaced by resource
                                // text_id_308 through CheckIsUnkown.
                                mediaData.Artist = CheckIsUnkown(newtrackItem.Artist, "Artist");
                                mediaData.Album = CheckIsUnkown(newtrackItem.Album, "Album");
                                mediaData.Genre = CheckIsUnkown(newtrackItem.Genre, "Genre");

                                mediaData.Size = GetMediaFilesSize(newtrackItem.FilePath);

                                // Rows are added one by one on the UI thread, so the list fills
                                // while the tracks are still being processed.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                               {
                                   MediaDataList.Add(mediaData);
                               }));

                            }
                            else if (!string.IsNullOrEmpty(trackItem.FilePath))
                            {
                                // Without a NewTrackItem, the row is built from the path alone:
                                // the file name, a time of 0, and resource text_id_17 for artist,
                                // album and genre. A track with neither a NewTrackItem nor a path
                                // gets no row.
                                mediaData.Name = System.IO.Path.GetFileName(trackItem.FilePath);
                                mediaData.Time = 0;
                                mediaData.Artist = LangResManager.GetResourceValue("text_id_17");
                                mediaData.Album = LangResManager.GetResourceValue("text_id_17");
                                mediaData.Genre = LangResManager.GetResourceValue("text_id_17");
                                mediaData.Size = GetMediaFilesSize(trackItem.FilePath);

                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                 {
                                     MediaDataList.Add(mediaData);
                                 }));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends the loop and is logged with its stack trace and message;
                    // rows already added stay in the list.
                    mediaList = null;
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }

                // Removes the handler added before the checks; a delegate built from the same
                // method matches the one that was added.
                _mediaRepairCleanManager.MediaCleanErrorMessageEvent -= new RepairCleanMediaManager.MediaCleanErrorMessageHandler(MediaRepairCleanManager_MediaCleanErrorMessageEvent);

                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (mediaRepairControl != null)
                    {
                        mediaRepairControl.StopRenderTransform();
                    }

                    // No rows shows the no-data panel. Otherwise the label reads, for 3 rows, "(3
                    // " followed by the SELLEVEX_ToolBox_Text_12 text and ")".
                    if (MediaDataList.Count == 0)
                    {
                        NoDataVisual = Visibility.Visible;
                    }
                    else
                    {
                        StringBuilder countNum = new StringBuilder();
                        string itemCount = MediaDataList.Count().ToString();
                        countNum.Append("(");
                        countNum.Append(itemCount);
                        countNum.Append(" ");
                        countNum.Append(LangResManager.GetResourceValue("SELLEVEX_ToolBox_Text_12"));
                        countNum.Append(")");
                        CountCalendarInfo = countNum.ToString();
                    }
                }));
            });

            performanceThread.Start();
        }

        private void SetNotCleanVisual()
        {
            // The product version is parsed with System.Version. For example, "9.3" is at least
            // 8.0 and collapses NotCleanVisual, while a lower version leaves the property
            // unchanged.
            Version currentDeviceVersion = new Version(_iphone.DeviceBaseInfo.ProductVersion);
            Version supportVersion = new Version("8.0");

            if (currentDeviceVersion >= supportVersion)
            {
                this.NotCleanVisual = Visibility.Collapsed;
            }
        }

        private void BackToView()
        {
            this.OnBackToToolBoxView();
        }

        private void MediaRepairCleanManager_MediaCleanErrorMessageEvent(string MessageID, params object[] parms)
        {
            string msg = "";

            if (!string.IsNullOrEmpty(MessageID))
            {
                msg = MessageID;
            }
            else if (parms != null && parms.Count() > 0)
            {
                string parmsVal = parms.First() != null ? parms.First().ToString() : "";
            }
        }

        private void RepairMediaCommand()
        {
            // A repair proceeds only when RegisterTools reports an internet connection; otherwise
            // an OK-only notice with SELLEVEX_Common_Text_id_35 is shown and nothing starts.
            bool isConn = RegisterTools.GetInstence().VerifyInternetConnected();
            if (isConn == false)
            {
                ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("SELLEVEX_Common_Text_id_35"), ButtonType.Ok, false);
                return;
            }

            // The repair runs on a new thread, so the command returns at once.
            Thread fileTranferThread = new Thread(() =>
            {
                RepairMediaMethod();
            });

            fileTranferThread.Start();
        }

        private void RepairMediaMethod()
        {
            // Reads the checked rows of MediaDataList; when none is checked, a notice with
            // SELLEVEX_ToolBox_Text_4 is shown instead.
            var checkedMediaList = MediaDataList.Where(n => n.IsChecked == true);
            if (checkedMediaList != null && checkedMediaList.Count() > 0)
            {
                _repairTrackList = new List<TrackStatus>();
                foreach (var checkItem in checkedMediaList)
                {
                    if (checkItem.TrackStatusItem != null)
                    {
                        _repairTrackList.Add(checkItem.TrackStatusItem);
                    }
                }

                // The repair starts only when at least one checked row carries a TrackStatusItem;
                // first the count label is cleared and the loading animation is started.
                if (_repairTrackList != null && _repairTrackList.Count > 0)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        NoDataVisual = Visibility.Collapsed;
                        this.CountCalendarInfo = "";

                        if (mediaRepairControl != null)
                        {
                            mediaRepairControl.StartRenderTransform();
                            mediaRepairControl.isTransform = true;
                            mediaRepairControl.LoadingImge.Visibility = Visibility.Visible;
                        }
                    }));

                    //start fix track
                    _mediaRepairCleanManager.MediaRepairAllCompleteEvent += new RepairCleanMediaManager.MediaRepairAllCompleteHandle(RepairCleanManager_MediaRepairAllCompleteEvent);

                    // The completion handler was subscribed on the line above, before this call.
                    // The handler removes itself, so each repair run adds one subscription and
                    // drops it when the run completes.
                    _mediaRepairCleanManager.FixingInvalidTrack(_repairTrackList);
                }

            }
            else
            {
                ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("SELLEVEX_ToolBox_Text_4"), ButtonType.Ok, false);
            }
        }

        private void RepairCleanManager_MediaRepairAllCompleteEvent(int TotalItem, int SuccessItem)
        {
            // On the UI thread, the handler unsubscribes itself and stops the loading animation.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                _mediaRepairCleanManager.MediaRepairAllCompleteEvent -= new RepairCleanMediaManager.MediaRepairAllCompleteHandle(RepairCleanManager_MediaRepairAllCompleteEvent);

                if (mediaRepairControl != null)
                {
                    mediaRepairControl.StopRenderTransform();
                }
            }));
        }

        private long GetMediaFilesSize(string filePath)
        {
            long fileSize = 0;
            // Returns 0 when the path is not found on the device file system. It needs _iPod,
            // which the load has set before any row is built.
            if (_iPod.FileSystem.FileExists(filePath))
            {
                fileSize = _iPod.FileSystem.GetFileLength(filePath);
            }

            return fileSize;
        }

        private string CheckIsUnkown(string checkvalues, string checkType)
        {
            // Null or empty values become resource text_id_308; any other value is returned
            // unchanged.
            if (string.IsNullOrEmpty(checkvalues))
            {
                return LangResManager.GetResourceValue("text_id_308");
            }
            return checkvalues;
        }

        private void CheckTrackIsVideo(MediaDataModel mediaData, string filePath)
        {
            if (verifyFileIsVideo(filePath))
            {
                mediaData.TypeIcon = VideoIcon;
            }
            else
            {
                mediaData.TypeIcon = AudioIcon;
            }
        }

        private bool verifyFileIsVideo(string filePath)
        {
            bool fileIsVideo = false;
            string fileExt = "";
            if (!string.IsNullOrEmpty(filePath))
            {
                fileExt = System.IO.Path.GetExtension(filePath);
            }

            // The string switch is case-sensitive, so ".m4v" gives true while ".MP4" falls to
            // default and counts as audio. A null or empty path leaves the extension empty and
            // also gives false.
            switch (fileExt)
            {
                case ".mp3":
                case ".m4a":
                    fileIsVideo = false;
                    break;

                case ".mov":
                case ".mp4":
                case ".m4v":
                case ".m4p":
                    fileIsVideo = true;
                    break;
                default:
                    fileIsVideo = false;
                    break;
            }
            return fileIsVideo;
        }
    }
}
