/*
 * Drives the media-clean screen. On load, a worker thread builds a device media library from the
 * connected phone and asks a repair/clean manager for duplicate tracks and for tracks it cannot
 * fix. Each result becomes a MediaDataModel row in the bound list. Changes to the list, the
 * spinner, the empty state and the count text go through the application dispatcher, because the
 * scan runs off the UI thread. Cleaning splits the checked rows into duplicate and damaged lists
 * and hands both to the manager created during loading, so a load must have finished before
 * CleanCommand is used. When cleaning completes, the handler only stops the spinner.
 */
using DllRegSvrLibrary.Register;
using CalrivioPodLib;
using CalrivioPodLib.ParsesSqlite;
using CalrivioPodLib.Parsers.iTunesDB;
using CalrivioPodLib.RepairCleanMedia;
using IPhoneConnector;
using CalrivioPodLib.IPodDevice.FileSystems;
using PhoneCleanView.Utilities;
using PhoneCleanView.View.Control.ToolsBoxDetail;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
    /// Uses OnPropertyChanged for bindings and OnBackToToolBoxView for navigation from
    /// ToolboxVMBase.
    /// </summary>
    public class MediaCleanViewModel : ToolboxVMBase
    {
        /// <summary>
        /// The connected device. CreateIPod binds it to the file system, and SetNotCleanVisual
        /// reads its product version.
        /// </summary>
        private IPhoneConnector.IPhone _iphone;
        /// <summary>
        /// Set by CreateIPod, or set to null when building the library failed. Loading treats null
        /// as "no data", and GetMediaFilesSize checks it before touching the file system.
        /// </summary>
        private IPod _iPod;
        /// <summary>
        /// A new manager is created on every load. It is kept so that cleaning uses the same
        /// instance whose search produced the displayed rows, and so the completion event can be
        /// attached to it.
        /// </summary>
        private RepairCleanMediaManager _mediaRepairCleanManager;
        /// <summary>
        /// Public so the view can attach itself. Every use in this class is null-checked, so the
        /// model also runs without a view.
        /// </summary>
        public MediaCleanControl mediaCleanControl = null;
        /// <summary>
        /// Damaged tracks chosen in the last clean. It is reset to null at the start of each clean,
        /// and stays null when no damaged row was checked.
        /// </summary>
        private List<TrackStatus> _notRepairList;
        /// <summary>
        /// Duplicate tracks chosen in the last clean, with the same reset-to-null rule as
        /// _notRepairList.
        /// </summary>
        private List<SimilarTrack> _similarList;

        public MediaCleanViewModel() { }

        public MediaCleanViewModel(IPhoneConnector.IPhone iPhone)
        {
            this._iphone = iPhone;
        }

        /// <summary>
        /// Rows are added from the scan thread only through the dispatcher, because WPF requires a
        /// bound ObservableCollection to be changed on the UI thread.
        /// </summary>
        ObservableCollection<MediaDataModel> _mediaCleanDataList = new ObservableCollection<MediaDataModel>();

        /// <summary>
        /// 媒体数据列表
        /// </summary>
        public ObservableCollection<MediaDataModel> MediaCleanDataList
        {
            get
            {
                return _mediaCleanDataList;
            }
            set
            {
                _mediaCleanDataList = value;
                this.OnPropertyChanged("MediaCleanDataList");
            }
        }

        /// <summary>
        /// Finds the registered IPhoneFileSystem, points it at this phone and fully loads the media
        /// library. Any exception leaves _iPod null. That includes the case where no such file
        /// system is registered: Find returns null, and setting Phone then throws.
        /// </summary>
        public void CreateIPod()
        {
            try
            {
                IPhoneFileSystem fs = CalrivioPodLib.CalrivioPodLib.RegisteredFileSystems.Find(a => a is IPhoneFileSystem) as IPhoneFileSystem;
                // This is the instance held in the registry list, so assigning Phone changes the
                // registered object itself, not a copy.
                fs.Phone = this._iphone; 
                this._iPod = new IPod(fs, IPodLoadAction.FullLoad);
            }
            catch
            {
                this._iPod = null;
            }
        }

        string _title = "";

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                this._title = value;
                this.OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Holds the count text, for example "(12 " + localized text + ")". It is emptied at the
        /// start of each load and each clean.
        /// </summary>
        string _countCalendarInfo = "";
        /// <summary>
        /// 共找到多少条媒体数据
        /// </summary>
        public string CountCalendarInfo
        {
            get
            {
                return _countCalendarInfo;
            }
            set
            {
                _countCalendarInfo = value;
                this.OnPropertyChanged("CountCalendarInfo");
            }
        }

        bool _isCleanBtnEnabled = true;
        /// <summary>
        /// 清理按钮禁用属性
        /// </summary>
        public bool IsCleanBtnEnabled
        {
            get
            {
                return _isCleanBtnEnabled;
            }
            set
            {
                _isCleanBtnEnabled = value;
                this.OnPropertyChanged("IsCleanBtnEnabled");
            }
        }

        /// <summary>
        /// Becomes Visible when the library could not be built, or when a scan ends with no rows.
        /// </summary>
        Visibility _noDataVisual = Visibility.Collapsed;
        /// <summary>
        /// 当没有找到数据，显示suceesUI
        /// </summary>
        public Visibility NoDataVisual
        {
            get
            {
                return _noDataVisual;
            }
            set
            {
                this._noDataVisual = value;
                this.OnPropertyChanged("NoDataVisual");
            }
        }

        Visibility _notCleanVisual = Visibility.Collapsed;
        public Visibility NotCleanVisual
        {
            get
            {
                return this._notCleanVisual;
            }
            set
            {
                this._notCleanVisual = value;
                this.OnPropertyChanged("NotCleanVisual");
            }
        }
        #region 定义按钮命令

        ICommand _backCommand;
        public ICommand BackCommand
        {
            get
            {
                // Each read returns a new RelayCommand wired to BackToView.
                return new RelayCommand(p => this.BackToView());
            }
            set
            {
                _backCommand = value;
            }
        }

        ICommand _refreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                // Refresh reruns the whole load, which clears the list and creates a new manager.
                return new RelayCommand(p => this.LoadedMediaCleanData());
            }
            set
            {
                _refreshCommand = value;
            }
        }

        ICommand _cleanCommand;
        public ICommand CleanCommand
        {
            get
            {
                return new RelayCommand(p => this.CleanSimilarMedia());
            }
            set
            {
                _cleanCommand = value;
            }
        }

        #endregion

        /// <summary>
        /// Set from a resource-named URI on the dispatcher before the scan starts. The Analyse
        /// methods copy this reference into each row, so it must be ready before they run.
        /// </summary>
        BitmapSource _videoIcon = null;
        /// <summary>
        /// 视频类型图标
        /// </summary>
        public BitmapSource VideoIcon
        {
            get
            {
                return _videoIcon;
            }
            set
            {
                _videoIcon = value;
                this.OnPropertyChanged("VideoIcon");
            }
        }


        BitmapSource _audioIcon = null;
        /// <summary>
        /// 音频类型图标
        /// </summary>
        public BitmapSource AudioIcon
        {
            get
            {
                return _audioIcon;
            }
            set
            {
                _audioIcon = value;
                this.OnPropertyChanged("AudioIcon");
            }
        }


        private void BackToView()
        {
            this.OnBackToToolBoxView();
        }

        /// <summary>
        /// Resets the UI first. Dispatcher.Invoke is synchronous, so the list is cleared and the
        /// spinner is started before the worker thread begins. The worker then loads the device,
        /// runs both searches, adds rows and finally stops the spinner and sets the count or the
        /// empty state.
        /// </summary>
        public void LoadedMediaCleanData()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.NoDataVisual = Visibility.Collapsed;
                // This reads the phone's version string, so _iphone must be set at this point.
                SetNotCleanVisual();
                Title = LangResManager.GetResourceValue("IMB_ToolBox_Title_3");
                this.CountCalendarInfo = "";

                if (this.mediaCleanControl != null)
                {
                    this.mediaCleanControl.StartRenderTransform();
                    this.mediaCleanControl.isTransform = true;
                    this.mediaCleanControl.LoadingImge.Visibility = Visibility.Visible;
                }

                // Clearing here keeps a refresh from appending new results after the old rows.
                if (this.MediaCleanDataList != null && this.MediaCleanDataList.Count > 0)
                {
                    this.MediaCleanDataList.Clear();
                }
            });


            // The device load and both searches block, so they run on their own thread. A new
            // Thread is a foreground thread by default, so it keeps the process alive until it
            // ends.
            Thread thread = new Thread(new ThreadStart(() =>
            {
                // Every later step uses this dispatcher, so the thread stops at once when no WPF
                // Application exists.
                if (Application.Current == null)
                {
                    return;
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The icons are built on the UI thread, since a BitmapImage created there
                    // belongs to that dispatcher.
                    VideoIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_ToolBox_Video")));
                    AudioIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_ToolBox_Audio")));
                });
                // This runs on the worker thread, because a full load can take a long time.
                this.CreateIPod();
                if (this._iPod == null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (this.mediaCleanControl != null)
                        {
                            this.mediaCleanControl.StopRenderTransform();
                        }

                        NoDataVisual = Visibility.Visible;
                    });
                    return;
                }

                // These locals are null until the manager fills them.
                List<SimilarTrack> SimilarTrackList = null;//相似歌曲列表
                List<TrackStatus> TrackStatusList = null;//损坏歌曲列表
                try
                {
                    LogMessager.WriteInfo("Search Similar Media Track");
                    this._mediaRepairCleanManager = new RepairCleanMediaManager(this._iPod);
                    // The search stores its result on the manager's SimilarTrackList, which is
                    // read on the next line.
                    this._mediaRepairCleanManager.SearchSimilarTack();
                    SimilarTrackList = this._mediaRepairCleanManager.SimilarTrackList;

                    LogMessager.WriteInfo("Get UnFixe Media Track");
                    TrackStatusList = _mediaRepairCleanManager.GetUnFixeMedia();

                    //相似音视频数据处理
                    if (SimilarTrackList != null && SimilarTrackList.Count > 0)
                    {
                        LogMessager.WriteInfo("Analyse Similar Track");
                        // Duplicate rows are added before damaged rows, so duplicates always
                        // appear at the top of the list.
                        this.AnalyseSimilarTrack(SimilarTrackList);
                    }

                    //丢失音视频数据处理
                    if (TrackStatusList != null && TrackStatusList.Count > 0)
                    {
                        LogMessager.WriteInfo("Analyse UnFixe Media Track");
                        this.AnalyseUnFixeMedia(TrackStatusList);
                    }
                }
                catch (Exception ex)
                {
                    SimilarTrackList = null;
                    TrackStatusList = null;
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                }
                // Runs on both paths, success and exception, so the spinner always stops and the
                // result text is set.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (this.mediaCleanControl != null)
                    {
                        this.mediaCleanControl.StopRenderTransform();
                    }

                    if (this.MediaCleanDataList.Count == 0)
                    {
                        NoDataVisual = Visibility.Visible;
                    }
                    else
                    {
                        // For example, 12 rows produce "(12 " + localized text + ")".
                        StringBuilder sbDescFormat = new StringBuilder();
                        string listCountValue = this.MediaCleanDataList.Count().ToString();
                        sbDescFormat.Append("(");
                        sbDescFormat.Append(listCountValue);
                        sbDescFormat.Append(" ");
                        sbDescFormat.Append(LangResManager.GetResourceValue("IMB_ToolBox_Text_12"));
                        sbDescFormat.Append(")");
                        CountCalendarInfo = sbDescFormat.ToString();
                    }
                });
            }));

            thread.Start();
        }

        /// <summary>
        /// 设置清理内容不支持图标
        /// </summary>
        private void SetNotCleanVisual()
        {
            // The Version constructor needs at least major.minor. "9.3.5" compares as >= "8.0" and
            // collapses the icon, "7.1.2" leaves it as it is, and a one-part string such as "8"
            // makes the constructor throw.
            Version curVersion = new Version(this._iphone.DeviceBaseInfo.ProductVersion);
            Version targetVersion = new Version("8.0");
            if (curVersion >= targetVersion)
            {
                this.NotCleanVisual = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 处理相似歌曲
        /// </summary>
        /// <param name="SimilarTrackList"></param>
        private void AnalyseSimilarTrack(List<SimilarTrack> SimilarTrackList)
        {
            if (SimilarTrackList != null && SimilarTrackList.Count > 0)
            {
                foreach (SimilarTrack item in SimilarTrackList)
                {
                    MediaDataModel mediaData = new MediaDataModel();
                    mediaData.IsSimilar = true;
                    mediaData.TrackSimilarItem = item;
                    mediaData.ItemID = item.ItemPid;
                    mediaData.IsChecked = false;
                    if (item.MediaObject != null)
                    {
                        if (item.MediaObject is TrackFromSqlite)
                        {
                            TrackFromSqlite track = item.MediaObject as TrackFromSqlite;
                            // The media type comes from the file extension; see verifyFileIsVideo.
                            if (this.verifyFileIsVideo(track.FilePath))
                            {
                                mediaData.TypeIcon = VideoIcon;
                            }
                            else
                            {
                                mediaData.TypeIcon = AudioIcon;
                            }
                            mediaData.Name = track.Title;
                            mediaData.Time = track.TrackLength.Seconds;
                            mediaData.Artist = CheckIsUnkown(track.Artist, "Artist");
                            mediaData.Album = CheckIsUnkown(track.Album, "Album");
                            mediaData.Genre = CheckIsUnkown(track.Genre, "Genre");
                            mediaData.Size = track.FileSize.ByteCount;
                            mediaData.State = MediaFileType.Duplicate.ToString();
                        }
                        else if (item.MediaObject is Track)
                        {
                            Track track = item.MediaObject as Track;
                            if (this.verifyFileIsVideo(track.FilePath))
                            {
                                mediaData.TypeIcon = VideoIcon;
                            }
                            else
                            {
                                mediaData.TypeIcon = AudioIcon;
                            }
                            mediaData.Name = track.Title;
                            // This is integer division, so 215999 ms becomes 215 seconds.
                            // Fractions are dropped, never rounded.
                            mediaData.Time = track.Length.MilliSeconds / 1000;
                            mediaData.Artist = CheckIsUnkown(track.Artist, "Artist");
                            mediaData.Album = CheckIsUnkown(track.Album, "Album");
                            mediaData.Genre = CheckIsUnkown(track.Genre, "Genre");
                            mediaData.Size = track.FileSize.ByteCount;
                            mediaData.State = MediaFileType.Duplicate.ToString();
                        }
                    }

                    // The row is added outside the type checks, so every SimilarTrack produces
                    // exactly one row.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.MediaCleanDataList.Add(mediaData);
                    });
                }
            }
        }

        /// <summary>
        /// 处理错误歌曲
        /// </summary>
        /// <param name="TrackStatusList"></param>
        private void AnalyseUnFixeMedia(List<TrackStatus> TrackStatusList)
        {
            if (TrackStatusList != null && TrackStatusList.Count > 0)
            {
                foreach (TrackStatus item in TrackStatusList)
                {
                    MediaDataModel mediaData = new MediaDataModel();
                    mediaData.TrackStatusItem = item;
                    mediaData.IsNotRepair = true;
                    mediaData.IsChecked = false;
                    mediaData.ItemID = item.ItemPid;
                    if (item.MediaObject is TrackFromSqlite)
                    {
                        TrackFromSqlite track = item.MediaObject as TrackFromSqlite;
                        if (this.verifyFileIsVideo(track.FilePath))
                        {
                            mediaData.TypeIcon = VideoIcon;
                        }
                        else
                        {
                            mediaData.TypeIcon = AudioIcon;
                        }
                        mediaData.Name = track.Title;
                        mediaData.Artist = CheckIsUnkown(track.Artist, "Artist");
                        mediaData.Album = CheckIsUnkown(track.Album, "Album");
                        mediaData.Genre = CheckIsUnkown(track.Genre, "Genre");
                        mediaData.Size = track.FileSize.ByteCount;
                        mediaData.State = MediaFileType.Damaged.ToString();

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            this.MediaCleanDataList.Add(mediaData);
                        });
                    }
                    else if (item.MediaObject is Track)
                    {
                        Track track = item.MediaObject as Track;
                        if (track != null)
                        {
                            if (track.IsVideo)
                            {
                                mediaData.TypeIcon = VideoIcon;
                            }
                            else
                            {
                                mediaData.TypeIcon = AudioIcon;
                            }

                            mediaData.Name = track.Title;
                            mediaData.Artist = CheckIsUnkown(track.Artist, "Artist");
                            mediaData.Album = CheckIsUnkown(track.Album, "Album");
                            mediaData.Genre = CheckIsUnkown(track.Genre, "Genre");
                            // The size is read from the device. It is 0 when the library is
                            // missing or the file is not there.
                            mediaData.Size = this.GetMediaFilesSize(track.FilePath);
                            mediaData.State = MediaFileType.Damaged.ToString();

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                this.MediaCleanDataList.Add(mediaData);
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces a null or empty tag value with the localized placeholder text. Any other value
        /// is returned unchanged, whatever checkType says.
        /// </summary>
        private string CheckIsUnkown(string checkvalues, string checkType)
        {
            if (string.IsNullOrEmpty(checkvalues))
            {
                return LangResManager.GetResourceValue("text_id_308");
            }
            else
            {
                return checkvalues;
            }
        }

        /// <summary>
        /// 验证文件是否为视频类型
        /// </summary>
        /// <param name="filePath">文件路径</param>
        private bool verifyFileIsVideo(string filePath)
        {
            bool isvideo = false;

            string extension = "";
            if (!string.IsNullOrEmpty(filePath))
            {
                extension = System.IO.Path.GetExtension(filePath);
            }

            switch (extension)
            {
                case ".mp3":
                case ".m4a":
                    isvideo = false;
                    break;
                case ".mov":
                case ".mp4":
                case ".m4v":
                case ".m4p":
                    isvideo = true;
                    break;
                default:
                    isvideo = false;
                    break;
            }

            return isvideo;
        }

        private void CleanSimilarMedia()
        {
            // Cleaning starts only when RegisterTools reports an internet connection. Otherwise a
            // message box is shown and nothing is changed.
            if (!RegisterTools.GetInstence().VerifyInternetConnected())
            {
                ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("IMB_Common_Text_id_35"), ButtonType.Ok, false);
                return;
            }

            this.CleanninMediaMethod();
        }

        private void CleanninMediaMethod()
        {
            // Deferred LINQ: this query and the two below re-scan MediaCleanDataList on every
            // Count() call and every foreach.
            IEnumerable<MediaDataModel> selectedMediaList = MediaCleanDataList.Where(n => n.IsChecked == true);
            if (selectedMediaList != null && selectedMediaList.Count() > 0)
            {
                List<MediaDataModel> deleteMediaList = new List<MediaDataModel>();
                this._similarList = null;
                this._notRepairList = null;

                IEnumerable<MediaDataModel> similarMediaList = selectedMediaList.Where(f => f.IsSimilar);
                IEnumerable<MediaDataModel> notRepairMediaList = selectedMediaList.Where(f => f.IsNotRepair);

                LogMessager.WriteInfo("Media Similar Count:" + similarMediaList.Count().ToString());
                LogMessager.WriteInfo("Media Not Repair Count:" + notRepairMediaList.Count().ToString());

                if (similarMediaList != null && similarMediaList.Count() > 0)
                {
                    this._similarList = new List<SimilarTrack>();
                    foreach (MediaDataModel item in similarMediaList)
                    {
                        if (item.TrackSimilarItem != null)
                        {
                            this._similarList.Add(item.TrackSimilarItem);
                            deleteMediaList.Add(item);
                        }
                    }
                }

                if (notRepairMediaList != null && notRepairMediaList.Count() > 0)
                {
                    this._notRepairList = new List<TrackStatus>();
                    foreach (MediaDataModel item in notRepairMediaList)
                    {
                        if (item.TrackStatusItem != null)
                        {
                            this._notRepairList.Add(item.TrackStatusItem);
                            deleteMediaList.Add(item);
                        }
                    }
                }

                // Both lists stay null only when no checked row carried a source item of its kind.
                // In that case nothing is sent to the manager and only a log line is written.
                if (this._similarList != null || this._notRepairList != null)
                {
                    // Restarts the spinner and clears the count text while cleaning runs. Rows are
                    // not removed here; a later load rebuilds the list.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.NoDataVisual = Visibility.Collapsed;
                        this.CountCalendarInfo = "";

                        if (this.mediaCleanControl != null)
                        {
                            this.mediaCleanControl.StartRenderTransform();
                            this.mediaCleanControl.isTransform = true;
                            this.mediaCleanControl.LoadingImge.Visibility = Visibility.Visible;
                        }
                    });

                    // The handler is attached before cleaning starts, so a completion raised
                    // during the call is not missed. The handler detaches itself, so each clean
                    // leaves no extra subscription behind.
                    this._mediaRepairCleanManager.MediaCleanAllCompleteEvent += new RepairCleanMediaManager.MediaCleanAllCompleteHandle(RepairCleanManager_MediaRepairAllCompleteEvent);
                    this._mediaRepairCleanManager.CleanSimilarAndUnfixeTrack(this._similarList, this._notRepairList);
                }
                else
                {
                    LogMessager.WriteInfo("Media Similart List Is Null.");
                }
            }
            else
            {
                // Shown when no row is checked at all.
                ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("IMB_ToolBox_Text_4"), ButtonType.Ok, false);
            }
        }

        /// <summary>
        /// The body runs on the dispatcher, so the event may be raised from any thread. Removing a
        /// new delegate instance works because delegate equality compares the target and the
        /// method.
        /// </summary>
        void RepairCleanManager_MediaRepairAllCompleteEvent()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this._mediaRepairCleanManager.MediaCleanAllCompleteEvent -= new RepairCleanMediaManager.MediaCleanAllCompleteHandle(RepairCleanManager_MediaRepairAllCompleteEvent);
                if (this.mediaCleanControl != null)
                {
                    this.mediaCleanControl.StopRenderTransform();
                }
            });
        }

        /// <summary>
        /// Returns the file's length on the device in bytes. It returns 0 when no library is loaded
        /// or the file does not exist.
        /// </summary>
        private long GetMediaFilesSize(string filePath)
        {
            long filesize = 0;
            if (this._iPod != null && this._iPod.FileSystem.FileExists(filePath))
            {
                filesize = this._iPod.FileSystem.GetFileLength(filePath);
            }
            return filesize;
        }

    }
}
