/*
 * Shows the voice memo recordings stored on a connected device, lets the user tick them and
 * deletes the ticked ones, with an option to restart the device. RecordingViewModel reads the
 * records through RecordingManage on worker threads. It wraps each RecordingModel in a
 * RecordingDataViewModel that the UI binds to, and changes the observable list only through the
 * application dispatcher. Deletion runs inside a modal LoadingWindow whose load event starts a
 * worker that checks the device, deletes, and stores the outcome in a shared flag. The UI thread
 * reads that flag once the dialog closes and either reloads the list or closes the owning window.
 * The select-all box and the per-item boxes are kept in step by BaseCheckedMethod and
 * OnChangageChecked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using CalrivioPodLib;
using IPhoneConnector;
using PhoneCleanUI.Command;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.Utilities.VoiceMemos;
using PhoneCleanUI.View.Dialog;
using PhoneCleanUI.View.Window.ToolBoxWindow;
using ToolsHelper.SysLog;
using System.Windows.Threading;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    public class RecordingViewModel : ViewModelBase
    {
        /// <summary>
        /// Window that is closed when the voice memo database is missing or a clean ends without
        /// success; it may stay null, and every close checks for that.
        /// </summary>
        public RecordingWindow parentWindow = null;
        /// <summary>
        /// _recordingManage and _iphone stay null when the constructor gets a null device;
        /// VoiceMemosDataRead and RestartDevice check for that and only log.
        /// </summary>
        private IPod _ipod = null;
        private IPhone _iphone = null;
        private RecordingManage _recordingManage = null;
        /// <summary>
        /// Written by the worker in CleanWindowEvent and read on the UI thread after the loading
        /// dialog returns; true means reload the list, false means close parentWindow.
        /// </summary>
        private bool _isResult = false;

        private string _warningText = "";

        /// <summary>
        /// Select-all state; it is set back to false after an empty first read and after every
        /// refresh.
        /// </summary>
        private bool _baseChecked = false;
        /// <summary>
        /// The wait overlay is visible from construction until the first read finishes.
        /// </summary>
        private Visibility _visibleWaitControl = Visibility.Visible;
        private WaitViewModel _waitVM = null;
        private Visibility _warningVisible = Visibility.Collapsed;

        public bool BaseChecked
        {
            get { return this._baseChecked; }
            set
            {
                this._baseChecked = value;
                this.OnPropertyChanged("BaseChecked");
            }
        }

        public Visibility VisibleWaitControl
        {
            get { return this._visibleWaitControl; }
            set
            {
                this._visibleWaitControl = value;
                this.OnPropertyChanged("VisibleWaitControl");
            }
        }

        public WaitViewModel WaitVM
        {
            get { return this._waitVM; }
            set
            {
                this._waitVM = value;
                this.OnPropertyChanged("WaitVM");
            }
        }

        public Visibility WarningVisible
        {
            get { return this._warningVisible; }
            set
            {
                this._warningVisible = value;
                this.OnPropertyChanged("WarningVisible");
            }
        }

        public string WarningText
        {
            get { return this._warningText; }
            set
            {
                this._warningText = value;
                this.OnPropertyChanged("WarningText");
            }
        }

        private ICommand _cleanCommand = null;

        /// <summary>
        /// Each get builds a new RelayCommand that ignores its parameter and runs
        /// DeleteRecordingsData.
        /// </summary>
        public ICommand CleanCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    this.DeleteRecordingsData();
                });
            }
            set { this._cleanCommand = value; }
        }

        /// <summary>
        /// Bound list; Clear and Add run inside Dispatcher.Invoke because the reads that fill it
        /// run on worker threads.
        /// </summary>
        private ObservableCollection<RecordingDataViewModel> _recordingDataList =
            new ObservableCollection<RecordingDataViewModel>();

        public ObservableCollection<RecordingDataViewModel> RecordingDataList
        {
            get { return this._recordingDataList; }
            set
            {
                _recordingDataList = value;
                this.OnPropertyChanged("RecordingDataList");
            }
        }

        /// <summary>
        /// A null device leaves the manager and phone objects unset, which later calls detect and
        /// log instead of using.
        /// </summary>
        public RecordingViewModel(IPod ipod)
        {
            _ipod = ipod;
            if (_ipod != null)
            {
                _recordingManage = new RecordingManage(_ipod);
                _iphone = RestoreTools.GetiPhoneObject(_ipod);
            }
        }

        /// <summary>
        /// Needs _recordingManage to be set. When the voice memo database check fails it shows a
        /// blocking message with an Ok button, closes parentWindow on the UI thread and returns
        /// false so no read starts.
        /// </summary>
        private bool VerifyDataBaseExist()
        {
            if (!_recordingManage.VerifyVoiceMemosDataBase())
            {
                ToolsHelpeView.OpenMessageWindow(
                    LanguageResManager.GetResourceValue("text_id_438"), ButtonType.Ok);

                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (this.parentWindow != null)
                    {
                        this.parentWindow.Close();
                    }
                }));
                return false;
            }
            return true;
        }


        /// <summary>
        /// Starts the first load on a new thread so the UI stays responsive; after the read the
        /// wait overlay is hidden, and with no records the select-all box is cleared.
        /// </summary>
        public void VoiceMemosDataRead()
        {
            if (_recordingManage != null)
            {
                if (VerifyDataBaseExist())
                {
                    Thread singleTreadRecord = new Thread(new ThreadStart(() =>
                        {
                            this.ReadRecordingsMethod();
                            VisibleWaitControl = Visibility.Collapsed;
                            if (this.RecordingDataList.Count == 0)
                            {
                                BaseChecked = false;
                            }
                        }));

                    singleTreadRecord.Start();
                }
            }
            else
            {
                LogMessager.WriteInfo("RecordingManage Class Is Invalid.");
            }
        }

        /// <summary>
        /// Called from worker threads. Reloads the records into RecordingManage.RecordList, then
        /// rebuilds the bound list: the clear and each add are marshalled to the UI thread one at a
        /// time, so items appear as they are wrapped. A null or empty RecordList leaves the list
        /// empty.
        /// </summary>
        private void ReadRecordingsMethod()
        {
            _recordingManage.ReadRecordingsItems();

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (RecordingDataList.Count > 0)
                {
                    RecordingDataList.Clear();
                }

            }));

            List<RecordingModel> recordList = _recordingManage.RecordList;
            if (recordList != null && recordList.Count > 0)
            {
                foreach (RecordingModel recordingModel in recordList)
                {
                    RecordingDataViewModel RecordingDataItem = new RecordingDataViewModel();
                    // RecodingItem is set before IsChecked because the IsChecked setter writes
                    // through to it and would fail on a null model.
                    RecordingDataItem.RecodingItem = recordingModel;
                    // Damaged recordings start ticked, so a clean removes them unless the user
                    // unticks them.
                    if (recordingModel.IsDamage)
                    {
                        RecordingDataItem.IsChecked = true;
                    }
                    RecordingDataItem.Zpk = recordingModel.Zpk;
                    RecordingDataItem.Zdate = (long)recordingModel.Zdate;
                    RecordingDataItem.Duration = recordingModel.Duration;
                    RecordingDataItem.Path = recordingModel.Path;
                    // A damaged record's title is its CustomLabel, a space and a localized marker;
                    // other records show CustomLabel alone.
                    if (recordingModel.IsDamage)
                    {
                        RecordingDataItem.Title = recordingModel.CustomLabel + " " +
                                                  LanguageResManager.GetResourceValue(
                                                      "text_id_437");
                    }
                    else
                    {
                        RecordingDataItem.Title = recordingModel.CustomLabel;
                    }

                    RecordingDataItem.FileSize = recordingModel.FileSize;
                    // RecordingDataItem is a new local on each pass, so each queued lambda adds
                    // its own item.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        RecordingDataList.Add(RecordingDataItem);
                    }));
                }
            }
        }

        /// <summary>
        /// Reloads after a successful clean. ShowDialog blocks until loadingWindow_LoadDataEvent
        /// closes the window; the dialog is owned by the main window when one is registered.
        /// </summary>
        private void RefreshRecordingsContent()
        {
            string titleStr = LanguageResManager.GetResourceValue("text_id_12");
            LoadingWindow loadingWindow = new LoadingWindow();
            loadingWindow.LoadDataEvent += new LoadingWindow.LoadDataHanlder(loadingWindow_LoadDataEvent);
            var manageObject = WindowObjectManage.CreateInstence();
            if (manageObject.MainWindowObject != null)
            {
                loadingWindow.Owner = (System.Windows.Window)manageObject.MainWindowObject;
            }

            loadingWindow.ShowDialog();
        }

        /// <summary>
        /// Load handler of the refresh dialog: rereads on a worker thread, clears select-all,
        /// closes the dialog on the UI thread, then asks WaitVM to show the no-records message if
        /// nothing is left.
        /// </summary>
        private void loadingWindow_LoadDataEvent(LoadingWindow window)
        {
            Thread refreshThread = new Thread(new ThreadStart(() =>
                {
                    this.ReadRecordingsMethod();
                    this.BaseChecked = false;
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (window != null)
                        {
                            window.Close();
                        }
                    }));

                    if (this.RecordingDataList.Count == 0 && WaitVM != null)
                    {
                        WaitVM.SetNoDataMessage(ToolboxViewType.Recordings);
                    }
                }));

            refreshThread.Start();
        }

        /// <summary>
        /// Runs on the UI thread from CleanCommand. Nothing happens on an empty list, and with no
        /// ticked item a message is shown instead. Otherwise the modal loading window runs
        /// CleanWindowEvent, and once it closes, _isResult picks the next step.
        /// </summary>
        private void DeleteRecordingsData()
        {
            if (RecordingDataList != null && RecordingDataList.Count > 0)
            {
                // Where is lazy, so each Count() call enumerates the list again.
                IEnumerable<RecordingDataViewModel> result =
                             RecordingDataList.Where(r => r.IsChecked);
                if (result != null && result.Count() > 0)
                {
                    string resStr = LanguageResManager.GetResourceValue("text_id_87");
                    var loadingWindow = new LoadingWindow(resStr);
                    loadingWindow.LoadDataEvent += new LoadingWindow.LoadDataHanlder(CleanWindowEvent);
                    var manageObject = WindowObjectManage.CreateInstence();
                    if (manageObject.MainWindowObject != null)
                    {
                        loadingWindow.Owner = (System.Windows.Window)manageObject.MainWindowObject;
                    }

                    loadingWindow.ShowDialog();

                    // True reloads the remaining records; false means the clean was refused or
                    // failed, so the tool window is closed.
                    if (_isResult)
                    {
                        RefreshRecordingsContent();
                    }
                    else
                    {
                        if (this.parentWindow != null)
                        {
                            this.parentWindow.Close();
                        }
                    }
                }
                else
                {
                    string resStr = LanguageResManager.GetResourceValue("text_id_219");
                    ToolsHelpeView.OpenMessageWindow(resStr, ButtonType.NoButton);
                }
            }
        }

        /// <summary>
        /// Load handler of the clean dialog. It does the device work on a worker thread and reports
        /// each step through SetTipMsgText without closing the window itself. If no item is ticked
        /// when the thread runs, _isResult keeps its previous value.
        /// </summary>
        private void CleanWindowEvent(LoadingWindow window)
        {
            Thread clearThread = new Thread(new ThreadStart(() =>
                {
                    IEnumerable<RecordingDataViewModel> result =
                        RecordingDataList.Where(r => r.IsChecked);
                    if (result != null && result.Count() > 0)
                    {
                        bool verifyResult = false;
                        // A true result stops the clean. An exception from the check is treated
                        // like true, so a failed check never leads to deletion.
                        try
                        {
                            verifyResult = _recordingManage.VerifyVoiceMemosRecording();
                        }
                        catch (Exception ex)
                        {
                            verifyResult = true;
                            LogMessager.WriteInfo("Verify Voice Memos Exception:" + ex.Message);
                        }

                        if (verifyResult)
                        {
                            string resStr = LanguageResManager.GetResourceValue("text_id_439");
                            window.SetTipMsgText(resStr);
                            // False makes DeleteRecordingsData close the tool window instead of
                            // reloading.
                            this._isResult = false;
                            return;
                        }

                        // When this database check fails the run ends with _isResult true, so the
                        // list is reloaded rather than the window closed; only this message is
                        // shown with the second argument true.
                        if (!_recordingManage.VerifyVoiceMemosDB())
                        {
                            _isResult = true;
                            window.SetTipMsgText(LanguageResManager.GetResourceValue("text_id_440"), true);
                            return;
                        }

                        window.SetTipMsgText(LanguageResManager.GetResourceValue("text_id_248"));
                        // On success VoiceMemosDBFromComputer is called before success is reported
                        // and _isResult set; on failure _isResult becomes false.
                        bool deleteResult = _recordingManage.DeleteRecordingsItems();
                        if (deleteResult)
                        {
                            _recordingManage.VoiceMemosDBFromComputer();
                            string resStr = LanguageResManager.GetResourceValue("text_id_441");
                            window.SetTipMsgText(resStr);
                            _isResult = true;
                        }
                        else
                        {
                            string resStr = LanguageResManager.GetResourceValue("text_id_442");
                            window.SetTipMsgText(resStr);
                            _isResult = false;
                        }
                    }
                }));
            clearThread.Start();
        }

        /// <summary>
        /// Applies the select-all state to every item, and each setter also updates its
        /// RecordingModel. Does nothing on an empty list.
        /// </summary>
        public void BaseCheckedMethod(bool isChecked)
        {
            if (RecordingDataList != null && RecordingDataList.Count > 0)
            {
                foreach (RecordingDataViewModel recordingDataModel in RecordingDataList)
                {
                    recordingDataModel.IsChecked = isChecked;
                }
            }
        }

        /// <summary>
        /// Recomputes select-all from the items: true only when every item is ticked. With 3 items,
        /// 3 ticked gives true and 2 ticked gives false. An empty list leaves BaseChecked
        /// unchanged.
        /// </summary>
        public void OnChangageChecked()
        {
            if (RecordingDataList != null && RecordingDataList.Count > 0)
            {
                IEnumerable<RecordingDataViewModel> result = RecordingDataList.Where(r => r.IsChecked);
                if (result != null && result.Count() > 0)
                {
                    if (result.Count() == RecordingDataList.Count)
                    {
                        BaseChecked = true;
                    }
                    else
                    {
                        BaseChecked = false;
                    }
                }
                else
                {
                    BaseChecked = false;
                }
            }
        }
        /// <summary>
        /// The restart goes ahead only when InitRestartDeviceSpringBoard(true) returns true. The
        /// view switches to the restart message before RestartUserDevice is called, and the restart
        /// connection is closed afterwards.
        /// </summary>
        public void RestartDevice()
        {
            if (_iphone == null)
            {
                LogMessager.WriteInfo("iPhone Object Is Null.");
                return;
            }

            if (_iphone.InitRestartDeviceSpringBoard(true))
            {
                SwitchingView();
                _iphone.RestartUserDevice(true);
                _iphone.CloseRestartDeviceconnect();
            }
        }

        /// <summary>
        /// Skipped entirely when WaitVM is null, so no warning text appears then; otherwise the
        /// warning and WaitVM message are set through Dispatcher.Invoke, so callers on any thread
        /// can use it.
        /// </summary>
        private void SwitchingView()
        {
            if (WaitVM != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    WarningText = LanguageResManager.GetResourceValue("text_id_85");
                    WarningVisible = Visibility.Visible;
                    WaitVM.SetRestartMessage();
                }));
            }
        }
    }

    /// <summary>
    /// Bindable wrapper for one RecordingModel. The copied fields are filled by
    /// ReadRecordingsMethod and raise change events, while IsPaused, IsRecording and IsDamage read
    /// the model live and raise none.
    /// </summary>
    public class RecordingDataViewModel : ViewModelBase
    {
        public RecordingModel RecodingItem;

        private bool _isChecked = false;
        private int _zpk = 0;
        private long _zdate = 0;
        private double _duration = 0;
        private string _title = "";
        private string _path = "";
        private long _fileSize = 0;

        /// <summary>
        /// RecodingItem must be set before this setter runs, since the tick is mirrored into the
        /// model.
        /// </summary>
        public bool IsChecked
        {
            get { return this._isChecked; }
            set
            {
                this._isChecked = value;
                this.RecodingItem.IsChecked = _isChecked;
                this.OnPropertyChanged("IsChecked");
            }
        }

        public bool IsPaused
        {
            get { return RecodingItem.IsPaused; }
        }

        public bool IsRecording
        {
            get { return RecodingItem.IsRecording; }
        }

        public bool IsDamage
        {
            get { return RecodingItem.IsDamage; }
        }

        public int Zpk
        {
            get { return this._zpk; }
            set
            {
                this._zpk = value;
                this.OnPropertyChanged("Zpk");
            }
        }

        public long Zdate
        {
            get { return this._zdate; }
            set
            {
                this._zdate = value;
                this.OnPropertyChanged("Zdate");
            }
        }

        public double Duration
        {
            get { return this._duration; }
            set
            {
                this._duration = value;
                this.OnPropertyChanged("Duration");

            }
        }

        public string Title
        {
            get { return this._title; }
            set
            {
                this._title = value;
                this.OnPropertyChanged("Title");
            }
        }

        public string Path
        {
            get { return this._path; }
            set
            {
                this._path = value;
                this.OnPropertyChanged("Path");
            }
        }

        public long FileSize
        {
            get { return this._fileSize; }
            set
            {
                this._fileSize = value;
                this.OnPropertyChanged("FileSize");
            }
        }
    }
}
