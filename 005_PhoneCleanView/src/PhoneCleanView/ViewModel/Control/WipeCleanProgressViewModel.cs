using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;
using PhoneCleanView.View.Control;
using System.Windows.Media;
using System.Windows;
using IPhoneConnector;
using ToolsHelper;
using ToolsHelper.SysLog;
using System.IO;
using IPhoneConnector.Applications;

using IPhoneConnector.SyncDevices;
using System.Threading;
using PhoneCleanView.Utilities;
using PhoneCleanView.DataAccess.ManifestMBDB;
using System.Diagnostics;

namespace PhoneCleanView.ViewModel.Control
{
    /// <summary>
    /// Drives one wipe run in order: back up the device, delete personal data from that backup and
    /// from the device, restore the edited backup, wait for the device to reconnect, then sync
    /// photos back and show the completion panel. Several steps are started from event handlers, so
    /// the order lives in the handlers, not in one method.
    /// </summary>
    public class WipeCleanProgressViewModel : ViewModelBase
    {
        public WipeCleanProgressControl wipeCleanControlInstance;
        public double RectBarWidth = 330;
        private IPhone _iPhone;
        private BackUpViewModel backupVM;
        public ApplicationManager appManager;
        private MobileBackupService restoreBackupService;

        private UserControl _wipeCleanAnimation;
        private double _progressRectWidth;
        private double _wipeCleanProgress;
        private Visibility _wipeCleanCompleteVisibility = Visibility.Collapsed;
        private Visibility _wipeCleanningPanelVisibility;
        private string _wipeCleanCompleteText = "";
        private UserControl _wipeCleanCompleteAnimation;
        private TextBlock _wipeCleanCompleteTips = new TextBlock() { FontSize = 14 };

        public TextBlock WipeCleanCompleteTips
        {
            get { return _wipeCleanCompleteTips; }
            set
            {
                _wipeCleanCompleteTips = value;
                OnPropertyChanged("WipeCleanCompleteTips");
            }
        }
        private string _scanMessageText = "";

        public string ScanMessageText
        {
            get
            {
                return _scanMessageText;
            }
            set
            {
                _scanMessageText = value;
                OnPropertyChanged("ScanMessageText");
            }
        }
        private string _defaultText = "";

        public string DefaultText
        {
            get
            {
                return _defaultText;
            }
            set
            {
                _defaultText = value;
                OnPropertyChanged("DefaultText");
            }
        }
        private string _scanDeviceName = "";

        public string ScanDeviceName
        {
            get{return _scanDeviceName;}
            set{
                _scanDeviceName = value;
                OnPropertyChanged("ScanDeviceName");
            }
        }
        private string backupPath = "";
        /// <summary>
        /// Starts signalled, so the first WaitOne in the backup-complete handler passes at once
        /// unless OnStopEraseCommand has reset it while its confirm dialog is open. Being an
        /// AutoResetEvent, each Set releases one WaitOne and then closes again.
        /// </summary>
        private AutoResetEvent _threadReset = new AutoResetEvent(true);
        #region View Models

        public UserControl WipeCleanAnimation
        {
            get { return _wipeCleanAnimation; }
            set
            {
                _wipeCleanAnimation = value;
                OnPropertyChanged("WipeCleanAnimation");
            }
        }

        public double ProgressRectWidth
        {
            get
            {
                return _progressRectWidth;
            }
            set
            {
                _progressRectWidth = value;
                OnPropertyChanged("ProgressRectWidth");
            }
        }

        public double WipeCleanProgress
        {
            get
            {
                return _wipeCleanProgress;
            }
            set
            {
                _wipeCleanProgress = value;
                OnPropertyChanged("WipeCleanProgress");
            }
        }

        public Visibility WipeCleanningPanelVisibility
        {
            get
            {
                return _wipeCleanningPanelVisibility;
            }
            set
            {
                _wipeCleanningPanelVisibility = value;
                OnPropertyChanged("WipeCleanningPanelVisibility");
            }
        }

        public Visibility WipeCleanCompleteVisibility
        {
            get
            {
                return _wipeCleanCompleteVisibility;
            }
            set
            {
                _wipeCleanCompleteVisibility = value;
                OnPropertyChanged("WipeCleanCompleteVisibility");
            }
        }

        public String WipeCleanCompleteText
        {
            get { return _wipeCleanCompleteText; }
            set
            {
                _wipeCleanCompleteText = value;
                OnPropertyChanged("WipeCleanCompleteText");
            }
        }

        public UserControl WipeCleanCompleteAnimation
        {
            get
            {
                return _wipeCleanCompleteAnimation;
            }
            set
            {
                _wipeCleanCompleteAnimation = value;
                OnPropertyChanged("WipeCleanCompleteAnimation");
            }
        }
        private Visibility _restoreControlVisual = Visibility.Collapsed;
        public Visibility RestoreControlVisual
        {
            get { return _restoreControlVisual; }
            set
            {
                _restoreControlVisual = value;
                OnPropertyChanged("RestoreControlVisual");
            }
        }
        private Visibility _stopButtonVisibility;

        public Visibility StopButtonVisibility
        {
            get
            {
                // In the JP build the stop button is always hidden, whatever value was last set.
                if (CustomizedVersionHelper.softwareVersion == EnumVersion.ProxyVersion_JP)
                { 
                    return Visibility.Collapsed; 
                }
                return _stopButtonVisibility;
            }
            set
            {
                _stopButtonVisibility = value;
                OnPropertyChanged("StopButtonVisibility");
            }
        }

        private RelayCommand _stopEraseCommand;
        public RelayCommand StopEraseCommand
        {
            get
            {
                // A new RelayCommand is built on each read, and it always runs OnStopEraseCommand.
                return new RelayCommand(p => OnStopEraseCommand());
            }
            set
            {
                _stopEraseCommand = value;
                OnPropertyChanged("StopEraseCommand");
            }
        }
        private RestoreAnimationControl _eraseRestoreControl;

        #region event

        public delegate void RestoreCompleteHandler(bool isRestoreComplete);
        public event RestoreCompleteHandler RestoreCompleteEvent;

        public delegate void BackupFailHandler();
        public event BackupFailHandler BackupFailHandlerEvent;

        #endregion

        public RestoreAnimationControl EraseRestoreControl
        {
            get { return _eraseRestoreControl; }
            set
            {
                _eraseRestoreControl = value;
                OnPropertyChanged("EraseRestoreControl");
            }
        }
        #endregion


        private double _currRectWidth;
        private double _averageWidth;

        #region WipeItemRule
        List<WipeCleanModel> wipeCleanItems = new List<WipeCleanModel>();
        /// <summary>
        /// List order sets the order of deletion and of progress steps. Manifest items only remove
        /// backup domains, while Media, Books, Voicememos and App act on the device directly
        /// through _iPhone or appManager.
        /// </summary>
        private void CreateWipeCleanItems()
        {
            //Clean all data related to user
            WipeCleanModel eraseInfo = new WipeCleanModel();
            eraseInfo.WipeItemName = LangResManager.GetResourceValue("eraseType_info");
            eraseInfo.WipeType = WipeEnum.Manifest;
            eraseInfo.DomainName.Add("MediaDomain");
            eraseInfo.DomainName.Add("WirelessDomain");
            eraseInfo.DomainName.Add("HomeDomain");
            eraseInfo.DomainName.Add("AppDomain");
            eraseInfo.DomainName.Add("HealthDomain");
            wipeCleanItems.Add(eraseInfo);

            //Clean data related to album
            WipeCleanModel erasePhoto = new WipeCleanModel();
            erasePhoto.WipeItemName = LangResManager.GetResourceValue("eraseType_photo");
            erasePhoto.WipeType = WipeEnum.Manifest;
            erasePhoto.DomainName.Add("CameraRollDomain");
            wipeCleanItems.Add(erasePhoto);

            WipeCleanModel eraseSetting = new WipeCleanModel();
            eraseSetting.WipeItemName = LangResManager.GetResourceValue("eraseType_setting");
            eraseSetting.WipeType = WipeEnum.Manifest;
            eraseSetting.DomainName.Add("SystemPreferencesDomain");
            eraseSetting.DomainName.Add("KeychainDomain");
            wipeCleanItems.Add(eraseSetting);
           
            //Clean Safari cache
            WipeCleanModel eraseSafari = new WipeCleanModel();
            eraseSafari.WipeItemName = LangResManager.GetResourceValue("eraseType_safari");
            eraseSafari.WipeType = WipeEnum.Safari;
            wipeCleanItems.Add(eraseSafari);

            WipeCleanModel eraseBook = new WipeCleanModel();
            eraseBook.WipeItemName = LangResManager.GetResourceValue("eraseType_book");
            eraseBook.WipeType = WipeEnum.Books;
            wipeCleanItems.Add(eraseBook);

            WipeCleanModel eraseMedia = new WipeCleanModel();
            eraseMedia.WipeItemName = LangResManager.GetResourceValue("eraseType_media");
            eraseMedia.WipeType = WipeEnum.Media;
            wipeCleanItems.Add(eraseMedia);

            WipeCleanModel eraseVoicememo = new WipeCleanModel();
            eraseVoicememo.WipeItemName = LangResManager.GetResourceValue("eraseType_voicememo");
            eraseVoicememo.WipeType = WipeEnum.Voicememos;
            wipeCleanItems.Add(eraseVoicememo);

            WipeCleanModel eraseApp = new WipeCleanModel();
            eraseApp.WipeItemName = LangResManager.GetResourceValue("eraseType_app");
            eraseApp.WipeType = WipeEnum.App;
            wipeCleanItems.Add(eraseApp);
        }
        #endregion

        public WipeCleanProgressViewModel(IPhone deviceDataVM)
        {
            #region Value init
            this.ScanMessageText = LangResManager.GetResourceValue("IMB_Quick_Clean_Cleaning_Prompt");
            this._iPhone = deviceDataVM;
            appManager = new ApplicationManager(_iPhone);
            backupPath = ToolsHelperView.GetBackupPath();
            // Falls back to the iTunes backup folder when the configured path is empty or does not
            // exist on disk.
            if (string.IsNullOrEmpty(backupPath) || !Directory.Exists(backupPath))
            {
                backupPath = ToolsHelperView.GetiTunesBackupPath();
            }
            InitProcessVal();
            CreateWipeCleanItems();
            #endregion
        }


        #region Function method
        private void InitProcessVal()
        {
            _currRectWidth = 0;
            _averageWidth = 0;
            ProgressRectWidth = 0;
            ScanMessageText = "";
        }
        /// <summary>
        /// start backup
        /// </summary>
        public void StartClean()
        {
            if (Application.Current != null)
            {
                // Animation controls are UI elements, so they are created on the dispatcher
                // thread. Invoke waits until they exist before the work continues.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    WipeCleanAnimation = new BackupAnimationControl(_iPhone.DeviceBaseInfo.DeviceClass);
                }));
            }
            BackupPrepareWork backupPrepare = BackupPrepareWork.CreateInstence();
            LogMessager.WriteInfo("Init BackupPrepare Data.");
            backupPrepare.SetInitData(_iPhone);
            LogMessager.WriteInfo("Verify backupcount is to toplimit.");
            backupPrepare.StartPrepareData();
            BackupMethod();
        }
        /// <summary>
        /// Delete device data
        /// </summary>
        public void WipeCleanDevice()
        {
            DefaultText  = string.Format(LangResManager.GetResourceValue("eraseDataTips"), _iPhone.DeviceBaseInfo.DeviceName);
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (_iPhone != null && _iPhone.DeviceBaseInfo != null)
                        WipeCleanAnimation = new PhoneCleanView.View.Control.WipeCleanAnimation(_iPhone.DeviceBaseInfo.DeviceClass.ToString());
                    else
                        WipeCleanAnimation = new PhoneCleanView.View.Control.WipeCleanAnimation("");
                }));
            }
            //start clean
            ProgressRectWidth = 0;

            string backUpPath = Path.Combine(backupPath, _iPhone.DeviceId);
            // If the backup folder lacks a manifest or a plist, the method ends quietly: nothing
            // is deleted, no restore starts, and only the check writes a log line.
            if (this.JudgeIsBackupList(backUpPath))
            {
                //Determine the IOS version Manifest and Backups
                string filename = "";
                // System.Version needs at least major.minor, such as "10.3". A single number like
                // "10" makes the constructor throw, and nothing in this method catches it.
                System.Version dataVersion = new System.Version(_iPhone.DeviceBaseInfo.ProductVersion);
                bool isDB = false;
                // iOS 10 and later use a Manifest.db backup layout, and earlier versions use
                // Manifest.mbdb. isDB also decides how hashed file paths are built below and
                // whether WriteMBDB runs at the end.
                if (dataVersion.Major >= 10)
                {
                    isDB = true;
                    filename = Path.Combine(backUpPath, "Manifest.db");
                }
                else
                {
                    isDB = false;
                    filename = Path.Combine(backUpPath, "Manifest.mbdb");
                }
                // If the manifest does not match the version's layout (for example, only
                // Manifest.mbdb is present on iOS 10), nothing is wiped and no restore starts.
                if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                {
                    ManifestDataManage ManifestData = new ManifestDataManage(backupPath, filename);
                    double FileCount = wipeCleanItems.Count;
                    double count = 0;
                    foreach (WipeCleanModel welItem in wipeCleanItems)
                    {
                        ScanDeviceName = string.Format(LangResManager.GetResourceValue("eraseDataTips"), welItem.WipeItemName);
                        if (welItem.WipeType == WipeEnum.Manifest)
                        {
                            // Each domain is removed from the backup manifest. A domain with no
                            // entries leaves nothing to remove.
                            foreach (string domain in welItem.DomainName)
                            {
                                ManifestData.DeleteAppDomain(domain, isDB);
                            }
                        }
                        else if (welItem.WipeType == WipeEnum.App)
                        {
                            List<ApplicationEntry> appList = appManager.DeviceApplist;
                            // A null app list skips app removal, and that step still counts toward
                            // progress.
                            if (appList != null)
                            {
                                foreach (ApplicationEntry app in appList)
                                {
                                    appManager.RemoveApplication(app.AppKey, app.AppName, false);
                                }
                            }
                        }
                        else if (welItem.WipeType == WipeEnum.Media)
                        {
                            // The media library files are deleted only when the iTunes folder
                            // exists, so a device without one is left as it is.
                            if (_iPhone.IsDirectory("/iTunes_Control/iTunes/"))
                            {
                                _iPhone.DeleteFile("/iTunes_Control/iTunes/iTunesCDB");
                                _iPhone.DeleteFile("/iTunes_Control/iTunes/MediaLibrary.sqlitedb");
                                _iPhone.DeleteFile("/iTunes_Control/iTunes/MediaLibrary.sqlitedb-shm");
                                _iPhone.DeleteFile("/iTunes_Control/iTunes/MediaLibrary.sqlitedb-wal");
                                _iPhone.DeleteFile("/iTunes_Control/iTunes/Ringtones.plist");
                            }
                        }
                        else if (welItem.WipeType == WipeEnum.Books)
                        {
                            if (_iPhone.IsDirectory("/Books"))
                            {
                                // Only the contents of /Books are removed; the folder itself
                                // stays.
                                _iPhone.DeleteSubItem("/Books");
                            }
                        }
                        else if (welItem.WipeType == WipeEnum.Voicememos)
                        {
                            if (_iPhone.IsDirectory("/Recordings"))
                            {
                                // Only the contents of /Recordings are removed; the folder itself
                                // stays.
                                _iPhone.DeleteSubItem("/Recordings");
                            }

                        }
                        else if (welItem.WipeType == WipeEnum.Safari)
                        {
                            string suspendStateFilePath = "";
                            string suspendStateHashKey = "c7f38a522ee49ab7709dc4cfb74544972c3bb79a";
                            if (isDB)
                            {
                                // In the Manifest.db layout each file sits in a subfolder named
                                // after the first two characters of its hash. For a key starting
                                // "c7", the path is backUpPath\c7\<key>. The mbdb layout keeps the
                                // file directly under backUpPath.
                                suspendStateFilePath = Path.Combine(Path.Combine(backUpPath, suspendStateHashKey.Substring(0, 2)), suspendStateHashKey);
                            }
                            else
                            {
                                suspendStateHashKey = "daa5ae5308250ad766b12e280198bc3a432b671e";
                                suspendStateFilePath = Path.Combine(backUpPath, suspendStateHashKey);
                            }
                            string browserHistoryFilePath = "";
                            string browserHistoryHashKey = "e74113c185fd8297e140cfcf9c99436c5cc06b57";
                            // The browser history key depends on the iOS major version: one key
                            // for 8 and later, another for 7, and a third for anything older. Only
                            // 8 and later combine it with the two-character subfolder layout.
                            if (dataVersion.Major >= 8)
                            {
                                if (isDB)
                                {
                                    browserHistoryFilePath = Path.Combine(Path.Combine(backUpPath, browserHistoryHashKey.Substring(0, 2)), browserHistoryHashKey);
                                }
                                else
                                {
                                    browserHistoryFilePath = Path.Combine(backUpPath, browserHistoryHashKey);
                                }
                            }
                            else
                            {
                                if (dataVersion.Major == 7)
                                {
                                    browserHistoryHashKey = "ed50eadf14505ef0b433e0c4a380526ad6656d3a";
                                }
                                else
                                {
                                    browserHistoryHashKey = "1d6740792a2b845f4c1e6220c43906d7f0afe8ab";
                                }
                                browserHistoryFilePath = Path.Combine(backUpPath, browserHistoryHashKey);
                            }
                            //Browsing History Database path
                            PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariHistoryDB.WebHistoryManage BHistoryManage = new DataAccess.DeepClean.InternetClean.SafariHistoryDB
                                .WebHistoryManage(_iPhone, browserHistoryFilePath);
                            // iOS 8 and later keep history in a database, and older versions keep
                            // it in a plist, so the erase call must match the file format picked
                            // above.
                            if (dataVersion.Major >= 8)
                            {
                                BHistoryManage.EraseSafariHistoryDB();   //清空浏览记录数据库
                            }
                            else
                            {
                                BHistoryManage.EraseSafariHistoryPlist();
                            }
                            // On iOS 10 and later the backup's Manifest.db entry is refreshed from
                            // the edited file, so the restore sees the changed file rather than a
                            // stale record. Older versions update the mbdb record in memory
                            // instead; it is written out once after the loop.
                            if (dataVersion.Major >= 10)
                            {
                                long Manifileid2;
                                byte[] Manifiledata;
                                ManifestData.UpdateManifestDBFile(browserHistoryFilePath, out Manifileid2, out Manifiledata);
                                ManifestData.UpdateManifestDB(browserHistoryHashKey, Manifileid2, Manifiledata);
                            }
                            else
                            {
                                ManifestData.FindFileKeyItemRecord(browserHistoryHashKey, browserHistoryFilePath);
                            }
                            PhoneCleanView.DataAccess.DeepClean.InternetClean.BrowsingHistoryDB.SuspendStateManage sManage = new DataAccess.DeepClean.InternetClean.BrowsingHistoryDB
                                .SuspendStateManage(_iPhone, suspendStateFilePath);
                            if (isDB)
                            {
                                sManage.EraseBrosingHistoryDB();    //清空状态栏记录数据库           
                            }
                            else
                            {
                                sManage.EraseBrosingHistoryPlist();

                            }
                            // Same manifest refresh as for the history file, done separately
                            // because the suspend-state file has its own hash key and record.
                            if (dataVersion.Major >= 10)
                            {
                                long Manifileid1;
                                byte[] Manifiledata1;
                                ManifestData.UpdateManifestDBFile(suspendStateFilePath, out Manifileid1, out Manifiledata1);
                                ManifestData.UpdateManifestDB(suspendStateHashKey, Manifileid1, Manifiledata1);
                            }
                            else
                            {
                                ManifestData.FindFileKeyItemRecord(suspendStateHashKey, suspendStateFilePath);
                            }
                        }
                        count++;
                        double lastProcess = count / FileCount;
                        // Progress is the share of finished items, rounded to two places and
                        // scaled to 280. With 8 items, after 3 items: 3/8 = 0.375, which rounds to
                        // 0.38, so the width is 0.38 × 280 = 106.4.
                        ProgressRectWidth = Math.Round(lastProcess, 2) * 280;
                    }
                    // The mbdb is written once, after every item has been processed, so all domain
                    // deletions and record updates land in a single write. The Manifest.db path
                    // has already updated its records in place.
                    if (!isDB)
                    {
                        ManifestData.WriteMBDB();
                    }
                    StartRestoreDevice();
                }
            }
        }


        /// <summary>
        /// Determine whether can backup
        /// </summary>
        /// <param name="itemPath"></param>
        /// <returns></returns>
        private bool JudgeIsBackupList(string itemPath)
        {
            bool isBackup = false;
            //first  Determine whether there is Manifest.mbdb
            string mbdbFile = Path.Combine(itemPath, "Manifest.mbdb");
            string dbFile = Path.Combine(itemPath, "Manifest.db");
            if (File.Exists(mbdbFile)  || File.Exists(dbFile))
            {
                isBackup = true;
            }
            else
            {
                LogMessager.WriteInfo("Backup dont exist Manifest.db or Manifest.mbdb.Path:" + dbFile);
            }
            //  Determine whether there is a Info.plist
            if (isBackup)
            {
                string infoPlist = Path.Combine(itemPath, "Info.plist");
                string manPlist = Path.Combine(itemPath, "Manifest.plist");
                if (File.Exists(infoPlist) || File.Exists(manPlist))
                {
                    isBackup = true;
                }
                else
                {
                    isBackup = false;
                }
            }
            if (!isBackup)
            {
                LogMessager.WriteInfo("Backup Path:" + itemPath + "is not a backup");
            }
            return isBackup;
        }
        #endregion

        #region BackupMethod
        /// <summary>
        /// backup method
        /// </summary>
        private void BackupMethod()
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (_iPhone != null)
                        WipeCleanAnimation = new BackupAnimationControl(_iPhone.DeviceBaseInfo.DeviceClass.ToString());
                    else
                        WipeCleanAnimation = new BackupAnimationControl("");
                }));
            }
            LogMessager.WriteInfo("Start BackupMethod");
            ProgramCaches.CreateInstence().IsBackup = true;
            //Determine whether the directory already exists 
            string backUpPath = Path.Combine(backupPath, _iPhone.DeviceId);
            // An existing device folder means the backup adds to a previous one, so the prompt
            // text changes to say so.
            if (Directory.Exists(backUpPath))
            {
                LogMessager.WriteInfo("Incremental backup.");
                DefaultText = string.Format(LangResManager.GetResourceValue("IMB_Deep_Clean_Backup_Prompt_2"));
            }
            else
            {
                LogMessager.WriteInfo("Common backup.");
                DefaultText = string.Format(LangResManager.GetResourceValue("IMB_Deep_Clean_Backup_Prompt_1"));
            }
            ScanDeviceName = string.Format(LangResManager.GetResourceValue("IMB_Deep_Clean_Backup"), _iPhone.DeviceBaseInfo.DeviceClass);
            //have processed, disable mainwindow button.
            ProgramCaches thevm = ProgramCaches.CreateInstence();
            // Marks a task as running and turns off main navigation until the run ends or is
            // stopped.
            thevm.IsProcess = true;
            thevm.DisableMainNavBtn(ScanEnum.WipeDevice, false);

            backupVM = new BackUpViewModel(_iPhone);
            backupVM.ProgressValueEvent += new BackUpViewModel.ProgressValueHandler(backupVM_ProgressValueEvent);
            backupVM.ProgressErrorMessageEvent += new BackUpViewModel.ProgressErrorMessageHandler(backupVM_ProgressErrorMessageEvent);
            backupVM.BackUpCompleteEvent += new BackUpViewModel.BackUpCompeleteHandler(backupVM_BackUpCompleteEvent);
            backupVM.BackUpDevice();
        }
        private void backupVM_BackUpCompleteEvent(bool complete)
        {
            if (CustomizedVersionHelper.softwareVersion == EnumVersion.ProxyVersion_JP)
            {
                CleanBackUpEvent();
            }
            //wait for user to confirm whether to continue erase data
            _threadReset.WaitOne();
            if (_isStopErase == true)
            {
                //if user choose stop, then return
                _threadReset.Set();
                return;
            }
            _threadReset.Set();
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (_iPhone != null)
                        WipeCleanAnimation = new ScanAnimationControl(_iPhone.DeviceBaseInfo.DeviceClass.ToString());
                    else
                        WipeCleanAnimation = new ScanAnimationControl("");
                }));
            }
            // In the JP build this runs a second time. Removing a delegate that is no longer
            // subscribed does nothing in C#, so the repeat is harmless.
            CleanBackUpEvent();
            // Copies the manifest to the path where it will be edited, before the wipe starts
            // changing the backup.
            ConfigureTool configureEntity = ConfigureTool.CreateInstence();
            configureEntity.GetBackupModifyPath(_iPhone);
            configureEntity.CopyManifestFileToDestPath();
            LogMessager.WriteInfo("Backup completed!");
            RecordLastBackUpTime();
            ProgramCaches.CreateInstence().IsBackup = false;

            // The wipe starts only after a backup that reports success. A failed backup ends the
            // run here.
            if (complete)
            {
                Thread.Sleep(1000);
                if (CustomizedVersionHelper.softwareVersion == EnumVersion.ProxyVersion_JP)
                {
                    StopButtonVisibility = System.Windows.Visibility.Collapsed;
                }
                LogMessager.WriteInfo("Start LoopScan method.");
                WipeCleanDevice();
            }
        }
        private void backupVM_ProgressErrorMessageEvent(int errcode, string errDescription)
        {
            if (CustomizedVersionHelper.softwareVersion == EnumVersion.ProxyVersion_JP)
            {
                // Once the JP build has stopped the erase, errors that follow from cancelling the
                // backup are ignored instead of shown to the user.
                if (_isStopErase == true)
                {
                    return;
                }
            }
            ProgramCaches windowVMCaches = ProgramCaches.CreateInstence();
            LogMessager.WriteInfo(string.Format("Backup Error:{0},ErrorCode:{1}", errDescription, errcode));
            //given to user, backup error, backup iphone.
            if (errcode != -102) 
            {
                string errMsg = "";
                switch (errcode)
                {
                    case -10:
                    case -1:
                        {
                            //connect device unsucessfully.
                            errMsg = LangResManager.GetResourceValue("error_text_19");
                            break;
                        }
                    case -36:
                    case -55:
                    case -56:
                        {
                            //no available space on Destination path.
                            errMsg = LangResManager.GetResourceValue("error_text_36");
                            break;
                        }
                    default:
                        {
                            errMsg = LangResManager.GetResourceValue("error_text_unkonw");
                            break;
                        }
                }
                // After the user confirms the error, the backup name and Info.plist are set up
                // again so the device's earlier backup stays usable, and then the page is sent
                // back to its start through BackupFailHandlerEvent.
                if (ToolsHelperView.OpenConfirmWindow(errMsg, ButtonType.Ok))
                {
                    BackupPrepareWork bprepare = BackupPrepareWork.CreateInstence();
                    bprepare.SetInitData(_iPhone);
                    bprepare.StartUpdateBackupName();
                    bprepare.CreateInfoPlist();
                    StartOverCommandMethod();
                }
            }
        }

        /// <summary>
        /// update progress.
        /// </summary>
        /// <param name="provalue"></param>
        void backupVM_ProgressValueEvent(double provalue)
        {
            if (provalue > 100)
                provalue = 100;
            //update progress 
            ProgressRectWidth = Math.Round(provalue / 100, 2) * RectBarWidth;
        }
        /// <summary>
        /// Restore device method
        /// </summary>
        public void StartRestoreDevice()
        {//Restore
            try
            {
                //Switch animation
                WipeCleanCompleteVisibility = Visibility.Collapsed;
                WipeCleanningPanelVisibility = Visibility.Collapsed;
                RestoreControlVisual = Visibility.Visible;

                //Update progress
                ProgressRectWidth = 0;

                #region Connection verification
                LogMessager.WriteInfo("Verify Device Connection");
                bool ret = ToolsHelperView.AgainCheckDeviceConnection(_iPhone);
                LogMessager.WriteInfo("Progress Verify Result:" + ret.ToString());
                #endregion

                if (ret)
                {
                    try
                    {
                        //have processed, disable mainwindow button.
                        ProgramCaches.CreateInstence().IsRestoring = true;
                        // The restore control and its view model are created on the UI thread.
                        // Restore errors are routed back to this class so the backup name can be
                        // recovered.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            //Restore page record progress
                            RestoreAnimationControlViewModel vm = new RestoreAnimationControlViewModel(_iPhone);
                            vm.ProgressErrorMessageEvent += new RestoreAnimationControlViewModel.ProgressErrorMessageHandler(restoreBackupService_ProgressErrorMessageEvent);
                            EraseRestoreControl = new RestoreAnimationControl(_iPhone.DeviceBaseInfo.DeviceClass);                           
                            ProgramCaches vmCache = ProgramCaches.CreateInstence();
                            vmCache.IsProcess = true;
                            vmCache.DisableMainNavBtn(vmCache.MainWindowVM.ScanEnumType, false);
                            EraseRestoreControl.DataContext = vm;
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("Restore Error：StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
        }

        void RestoreBackupService_ProgressValueEvent(double provalue)
        {
            if (provalue > 100)
                provalue = 100;
            ProgressRectWidth = Math.Round(provalue / 100, 2) * RectBarWidth;
        }

        void restoreBackupService_RestoreCompleteEvent(bool complete)
        {
            if (complete == true)
            { 
                //switch device restore 
                RegisterDeviceConnectionEvent();
                CleanRestoreEvent();
                ProgramCaches thevm = ProgramCaches.CreateInstence();
                // Main navigation is turned back on only when no restore is still marked as
                // running.
                if (!thevm.IsRestoring)
                {
                    thevm.DisableMainNavBtn(thevm.MainWindowVM.ScanEnumType, true);
                }
                //restore manual restart the device
                LogMessager.WriteInfo("----Manual Restart Device Start----");
                // The device is restarted only if the SpringBoard restart connection opens. Its
                // reconnect then raises the connection event registered just above.
                if (_iPhone.InitRestartDeviceSpringBoard(true))
                {
                    _iPhone.RestartUserDevice(true);
                    _iPhone.CloseRestartDeviceconnect();
                }
            }
        }
        void restoreBackupService_ProgressErrorMessageEvent(int errcode, string errDescription)
        {
            ProgramCaches.CreateInstence().IsRestoring = false;
            //give user hint, backup the original device
            CleanRestoreEvent();
            // Tells listeners the restore did not complete before the earlier backup information
            // is rebuilt.
            if (RestoreCompleteEvent != null)
            {
                RestoreCompleteEvent(false);
            }
            //recover original device backup information
            BackupPrepareWork bprepare = BackupPrepareWork.CreateInstence();
            bprepare.SetInitData(_iPhone);
            bprepare.StartUpdateBackupName();
            bprepare.CreateInfoPlist();
        }
        #endregion
        #region Command Methods

        private bool _isStopErase = false;
        /// <summary>
        /// Reset runs before the dialog opens, so a backup that finishes while the user is still
        /// deciding cannot go on to the wipe. Both branches below must call Set, or the waiting
        /// backup thread stays blocked for good.
        /// </summary>
        private void OnStopEraseCommand()
        {
            //wait user process
            _threadReset.Reset();
            bool res = ToolsHelperView.OpenConfirmWindow(string.Format(LangResManager.GetResourceValue("IMB_Deep_Clean_Stop_Confirm"), LangResManager.GetResourceValue("IMB_Main_Window_Wipe")),ButtonType.YesNO,true);
            if (res)
            {
                // The flag is set before Set so the released thread sees it and returns instead of
                // wiping. The flag is never cleared, so this view model cannot be used for a
                // second run after a stop.
                _isStopErase = true;
                //user choose stop,set threadreset state true, then return
                _threadReset.Set();
                //stop backup
                if (backupVM != null)
                {
                    backupVM.CancelBackupCommandMethod();
                }
                ProgramCaches.CreateInstence().IsProcess = false;
                if (ProgramCaches.CreateInstence().MainWindowObject != null)
                {
                    ProgramCaches.CreateInstence().MainWindowObject.ChangeNavBtnIsEnabled(ScanEnum.WipeDevice, true);
                }
                //Given to user, backup failure and then start over backup
                StartOverCommandMethod();
            }
            else
            {
                _threadReset.Set();
            }
        }

        #endregion

        #region Clean Event
        private void CleanRestoreEvent()
        {
            if(restoreBackupService != null)
            {
                restoreBackupService.ProgressValueEvent -= new MobileBackupService.ProgressValueHandler(backupVM_ProgressValueEvent);
                restoreBackupService.ProgressErrorMessageEvent -= new MobileBackupService.ProgressErrorMessageHandler(restoreBackupService_ProgressErrorMessageEvent);
                restoreBackupService.RestoreCompleteEvent -= new MobileBackupService.RestoreCompeleteHandler(restoreBackupService_RestoreCompleteEvent);
            }
        }
        #endregion

        /// <summary>
        /// Maps backup and restore error codes to localized messages and returns the dialog result.
        /// Codes -36, -55 and -56 share the disk-space message; any unlisted code gets the
        /// unknown-error text.
        /// </summary>
        public bool MatchErrorCode(int errorCode, string Message)
        {
            bool res = false;
            if (errorCode == -37)
            {
                //This iPhone is not registered with iTune
                res = ToolsHelperView.OpenConfirmWindow(string.Format(LangResManager.GetResourceValue("error_text_37")), ButtonType.Ok);
            }
            else if (errorCode == -10)
            {
                //Confirm failed when backup data
                res = ToolsHelperView.OpenConfirmWindow(string.Format(LangResManager.GetResourceValue("error_text_4"), errorCode), ButtonType.Ok);
            }
            else if (errorCode == -35)
            {
                //Initilaze the operation data failed, Recovery iPhone
                res = ToolsHelperView.OpenConfirmWindow(string.Format(LangResManager.GetResourceValue("error_text_2")), ButtonType.Ok);
            }
            else if (errorCode == -36 || errorCode == -55 || errorCode == -56)
            {
                //No space to save your backup data. Free up some space on your computer, then try again
                res = ToolsHelperView.OpenConfirmWindow(string.Format(LangResManager.GetResourceValue("error_text_36")), ButtonType.Ok);
            }
            else
            {
                //Unknow error occured
                res = ToolsHelperView.OpenConfirmWindow(string.Format(LangResManager.GetResourceValue("error_text_unkonw")), ButtonType.Ok);
            }
            return res;
        }
        /// <summary>
        /// Records the time of the last backup
        /// </summary>
        private void RecordLastBackUpTime()
        {
            if (_iPhone == null)
            {
                return;
            }
            string deviceId = _iPhone.SerialNumber;
            // The last-backup record is stored per serial number. Nothing is written when there is
            // no device.
            string resault = ToolsHelperView.WriteRecordToPlist(RecordType.LastBackup, deviceId) ;
            if (string.IsNullOrEmpty(resault))
            {
                DateTime.Now.ToShortDateString();
            }
        }

        private void CleanBackUpEvent()
        {
            if (backupVM != null)
            {
                backupVM.ProgressValueEvent -= new BackUpViewModel.ProgressValueHandler(backupVM_ProgressValueEvent);
                backupVM.ProgressErrorMessageEvent -= new BackUpViewModel.ProgressErrorMessageHandler(backupVM_ProgressErrorMessageEvent);
                backupVM.BackUpCompleteEvent -= new BackUpViewModel.BackUpCompeleteHandler(backupVM_BackUpCompleteEvent);
            }
        }
       
        /// <summary>
        /// Raising BackupFailHandlerEvent sends the page back to its start. Stop, a confirmed
        /// backup error and the completion button all end here.
        /// </summary>
        public void StartOverCommandMethod()
        {
            if (BackupFailHandlerEvent != null)
            {
                BackupFailHandlerEvent();
            }
        }
        /// <summary>
        /// register device connection
        /// </summary>
        public void RegisterDeviceConnectionEvent()
        {
            if (_mainwindowvm == null)
            {
                ProgramCaches thevm = ProgramCaches.CreateInstence();
                _mainwindowvm = thevm.MainWindowVM;
            }
            if (_mainwindowvm != null)
                _mainwindowvm.NoticeRestoreConnectionEvent += new MainWindowViewModel.NoticeDeviceConnectionHandler(mainwindowvm_NoticeDeviceConnectionEvent);
        }
        public void UnRegisterDeviceConnectionEvent()
        {
            if (_mainwindowvm == null)
            {
                ProgramCaches thevm = ProgramCaches.CreateInstence();
                _mainwindowvm = thevm.MainWindowVM;
            }
            if (_mainwindowvm != null)
                _mainwindowvm.NoticeRestoreConnectionEvent -= new MainWindowViewModel.NoticeDeviceConnectionHandler(mainwindowvm_NoticeDeviceConnectionEvent);
        }
        private void mainwindowvm_NoticeDeviceConnectionEvent(IPhone iphone)
        {
            // Unsubscribes first, so a later reconnect does not run the photo restore again.
            UnRegisterDeviceConnectionEvent();
            LogMessager.WriteInfo("after restore restarting, reconnect device.");
            // Only the same physical device, matched by UUID, continues. Any other device ends the
            // run without syncing photos.
            bool compareSerialNumberReslut = CompareSerialNumberForHashing(_iPhone, iphone);
            ProgramCaches t = ProgramCaches.CreateInstence();
            LogMessager.WriteInfo("Compare SerialNumber UUID Result:" + compareSerialNumberReslut.ToString());
            if (compareSerialNumberReslut)
            { 
                // The reconnected device object replaces the stored one, because the object from
                // before the restart no longer has a live connection.
                ResetApplicaitonIpodObject(iphone);
                RestorePrelude.CreateInstence().CumulationRestoreCount();
                if (t.MainWindowVM == null)
                {
                    LogMessager.WriteInfo("MainWindow viewmodel object lost.");
                    return;
                }
                //Restore photo
                RestoreBackupPhotos();
            }
        }
        private void RestoreComplete()
        {
            //Switch animation
            ProgramCaches windowVMCaches = ProgramCaches.CreateInstence();
            windowVMCaches.DisableMainNavBtn(windowVMCaches.MainWindowVM.ScanEnumType, true);
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                WipeCleanCompleteVisibility = Visibility.Visible;
                WipeCleanningPanelVisibility = Visibility.Collapsed;
                RestoreControlVisual = Visibility.Collapsed;
                WipeCleanCompleteText = LangResManager.GetResourceValue("erasecompleteTips");
                // The localized description is split on the literal "XXXX". The text before it is
                // shown, followed by the start-over button. Text after the marker is not
                // displayed.
                string[] res=string.Format(LangResManager.GetResourceValue("erasecompleteDescriptoin"),_iPhone.DeviceBaseInfo.DeviceName).Split(new string[]{"XXXX"},StringSplitOptions.None);
                Run item=new Run();
                item.Foreground=new SolidColorBrush(Color.FromRgb(0x73,0x73,0x73));
                item.Text=res[0];

                // Inlines are added to the existing TextBlock and never cleared, so each
                // completion adds another copy of the text and button.
                WipeCleanCompleteTips.Inlines.Add(item);
                Border ctlBorder=new Border();
                ctlBorder.Margin=new Thickness(0,0,0,-3);

                Controls.FontBtnControl startOverBtn = CreateStartOverBtn();
                ctlBorder.Child=startOverBtn;
                WipeCleanCompleteTips.Inlines.Add(ctlBorder);
                 // Clears the busy flag only once the completion panel is built, so navigation and
                 // the running state end together.
                 windowVMCaches.IsProcess = false;
            }));
        }
        private Controls.FontBtnControl CreateStartOverBtn()
        {
            Controls.FontBtnControl startOverBtn = new Controls.FontBtnControl();
            object objectStyle = Application.Current.TryFindResource("StartOverStyle");
            if (objectStyle != null && objectStyle is System.Windows.Style)
            {
                // Clearing Foreground lets the style's colour apply. A local value would take
                // priority over the style.
                startOverBtn.Foreground = null;//In order to prevent the default font red.
                startOverBtn.Style = (System.Windows.Style)objectStyle;
            }
            startOverBtn.VerticalAlignment = VerticalAlignment.Bottom;
            startOverBtn.Command = new RelayCommand(parms =>
            {
                StartOverCommandMethod();
            });
            return startOverBtn;
        }
        /// <summary>
        /// Comparison device serial number
        /// </summary>
        /// <param name="iphone"></param>
        /// <param name="connIphone"></param>
        /// <returns></returns>
        public static bool CompareSerialNumberForHashing(IPhone iphone, IPhone connIphone)
        {
            string str1 = iphone.DeviceBaseInfo.DeviceUuid;
            // A missing connected device compares as an empty string. A stored UUID is not
            // expected to be empty, so that case returns false.
            string str2 = (connIphone != null) ? connIphone.DeviceBaseInfo.DeviceUuid : "";
            if (str1 == str2)
            {
                return true;
            }
            return false;
        }

        #region restore Backup
        private AirSync _airSync;
        //<--backup photo
        private void RestoreBackupPhotos()
        {
            LogMessager.WriteInfo("Start airsyc photo.");
            // Photos go back through AirSync after the restore. Completion is reported through
            // FileProgressCompleteEvent, which finishes the run.
            _airSync = new AirSync(_iPhone, SyncCtrType.SyncControl);
            _airSync.FileProgressCompleteEvent += new AirSync.FileProgressCompleteHandle(
                OnAirSync_FileProgressCompleteEvent);
            _airSync.StartAirSync();
        }

        private MainWindowViewModel _mainwindowvm;
        private RestoreBackupViewModel restoreBackup;
        void OnAirSync_FileProgressCompleteEvent(string messID, params object[] parms)
        {
            // The moving progress is pushed to full only when a restore view model has been
            // assigned.
            if (restoreBackup != null)
            {
                restoreBackup.MovingProgress(100);
            }
            // Unsubscribes after the first completion, so RestoreComplete runs once per sync.
            _airSync.FileProgressCompleteEvent -= new AirSync.FileProgressCompleteHandle(
                OnAirSync_FileProgressCompleteEvent);

            LogMessager.WriteInfo("SyncPhoto Complete!");
            RestoreComplete();
        }
        private void ResetApplicaitonIpodObject(IPhone iphone)
        {
            this._iPhone = iphone;
        }
        #endregion
    }
}
