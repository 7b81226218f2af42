/*
 * Runs a backup of the selected device and drives the window that shows it. The constructor reads
 * the device from the WindowObjectManage singleton and builds 50 gray progress segments.
 * BackupMain then starts a worker thread. That thread removes an incomplete earlier backup folder,
 * checks disk space and encryption, and starts a DeviceBackUp after subscribing to its four
 * events. Each event handler goes through Application.Current.Dispatcher.Invoke before touching
 * bound properties, so it can be called from any thread. On completion the code writes Info.plist,
 * renames the backup folder and closes BackupRestore with Success; on error, MatchErrorCode either
 * closes the window with a result type or swaps ContentVM to an error control.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PhoneCleanUI.Command;
using PhoneCleanUI.View;
using PhoneCleanUI.View.Window;
using ToolsHelper.SysLog;
using PhoneCleanUI.Utilities;
using System.IO;
using System.Windows;
using System.Threading;
using CalrivioPodLib;
using IPhoneConnector;
using SysLog = ToolsHelper.SysLog;
namespace PhoneCleanUI.ViewModel.Window
{
    public class BackUpViewModel : ViewModelBase
    {
        #region 变量定义
        /// <summary>
        /// The 50 segment view models that db_ProgressValueEvent lights in order; CreateProgress
        /// fills it in the constructor, so it is never empty when progress arrives.
        /// </summary>
        private ObservableCollection<ProgressTempViewModel> _progressVMList = new ObservableCollection<ProgressTempViewModel>();
        /// <summary>
        /// Selected device, read once in the constructor; when it is null, BackupMain does nothing
        /// and CheckIsExistFreeSpace returns false.
        /// </summary>
        private IPod _ipod = null;
        /// <summary>
        /// Set only when the device's file system provider is an IPhone; StopBackUpMethod uses it
        /// to stop the backup and skips the call when it is null.
        /// </summary>
        private IPhone _iphone = null;
        private string _deviceUUID = "";
        private string _percentageVal = "0%";
        private string _progresMessage = "";
        private string _tipsMessage = "";
        private string _deviceImage = "";
        /// <summary>
        /// Byte total built up by GetLastBackUpFolderSize and GetDirectorySize;
        /// CheckIsExistFreeSpace resets it to 0 before each estimate, because both helpers only add
        /// to it.
        /// </summary>
        private long _fileSize = 0;
        /// <summary>
        /// The running backup process object; its events feed the progress, message, error and
        /// complete handlers, and KilliTunesBackUp uses it to end the process.
        /// </summary>
        private PhoneCleanUI.DataAccess.BackUpRestore.DeviceBackUp db = null;
        private PhoneCleanUI.DataAccess.BackUpRestore.CreateInfoPlist createInfoPlist = null;
        private Visibility _controlVisible = Visibility.Collapsed;
        /// <summary>
        /// Count of segments already lit. It only grows, so a lower percentage reported after a
        /// higher one lights nothing new.
        /// </summary>
        private int progressNum = 0;
        private MainWindow _mainwindow = null;
        private string _mainTitle = "";
        /// <summary>
        /// The window this view model closes or fills with an error view; every close and error
        /// path checks it for null first, and KilliTunesBackUp clears it.
        /// </summary>
        public BackUpWindow BackupRestore = null;
        private System.Windows.Input.ICommand _supportCommand;
        /// <summary>
        /// Set by StopBackUpMethod once the user agrees to stop the backup.
        /// </summary>
        private bool _isBack = false;
        private Visibility _supportVisible = Visibility.Collapsed;
        #endregion

        #region 事件响应
        /// <summary>
        /// Each read builds a new RelayCommand that ignores its parameter and opens the contact
        /// page through SupportCommandMethod.
        /// </summary>
        public ICommand SupportCommand
        {
            get
            {
                return new RelayCommand(
                  (param) =>
                  {
                      this.SupportCommandMethod();
                  }
                  );
            }
            set
            {
                _supportCommand = value;
            }
        }
        #endregion

        #region 属性
        /// <summary>
        /// Replacing the whole collection raises a change notification; the segment updates
        /// themselves notify through each ProgressTempViewModel.
        /// </summary>
        public ObservableCollection<ProgressTempViewModel> ProgressVMList
        {
            get
            {
                return _progressVMList;
            }
            set
            {
                _progressVMList = value;
                OnPropertyChanged("ProgressVMList");
            }
        }
        /// <summary>
        /// Plain flag with no change notification, so bindings are not refreshed when it flips.
        /// </summary>
        public bool IsBack
        {
            get { return _isBack; }
            set { _isBack = value; }
        }
        /// <summary>
        /// 机器的UUID
        /// </summary>
        public string DeviceUUID
        {
            get
            {
                return _deviceUUID;
            }
            set
            {
                _deviceUUID = value;
            }
        }
        /// <summary>
        /// 备份进度数值：0~100%
        /// </summary>
        public string PercentageVal
        {
            get { return _percentageVal; }
            set
            {
                _percentageVal = value;
                OnPropertyChanged("PercentageVal");
            }
        }

        private double _progressVal = 0.0;
        /// <summary>
        /// 进度条赋值
        /// </summary>
        public double ProgressVal
        {
            get { return _progressVal; }
            set
            {
                _progressVal = value;
                OnPropertyChanged("ProgressVal");
            }
        }
        /// <summary>
        /// 进度条显示文本
        /// </summary>
        public string ProgresMessage
        {
            get { return _progresMessage; }
            set
            {
                _progresMessage = value;
                OnPropertyChanged("ProgresMessage");
            }
        }
        /// <summary>
        /// 备份提示语言
        /// </summary>
        public string TipsMessage
        {
            get { return _tipsMessage; }
            set
            {
                _tipsMessage = value;
                OnPropertyChanged("TipsMessage");
            }
        }
        /// <summary>
        /// 设备图片显示
        /// </summary>
        public string DeviceImage
        {
            get { return _deviceImage; }
            set
            {
                _deviceImage = value;
                OnPropertyChanged("DeviceImage");
            }
        }
        Visibility _ProgressVisible;
        public Visibility ProgressVisible
        {
            get { return _ProgressVisible; }
            set { _ProgressVisible = value; OnPropertyChanged("ProgressVisible"); }
        }
        /// <summary>
        /// 进度条控制的内容的显示
        /// </summary>
        public Visibility ControlVisible
        {
            get
            {
                return _controlVisible;
            }
            set
            {
                _controlVisible = value;
                OnPropertyChanged("ControlVisible");
            }
        }
        System.Windows.Controls.UserControl _contentVM;
        public System.Windows.Controls.UserControl ContentVM
        {
            get { return _contentVM; }
            set
            {
                _contentVM = value;
                OnPropertyChanged("ContentVM");
            }
        }
        public string MainTitle
        {
            get { return _mainTitle; }
            set
            {
                _mainTitle = value;
                OnPropertyChanged("MainTitle");
            }
        }

        private System.Windows.Media.Imaging.BitmapSource _bottomImage;
        public System.Windows.Media.Imaging.BitmapSource BottomImage
        {
            get { return _bottomImage; }
            set
            {
                _bottomImage = value;
                OnPropertyChanged("BottomImage");
            }
        }
        private Visibility _tipsVisible;
        public Visibility TipsVisible
        {
            get { return _tipsVisible; }
            set
            {
                _tipsVisible = value;
                OnPropertyChanged("TipsVisible");
            }
        }
        public Visibility SupportVisible
        {
            get { return _supportVisible; }
            set
            {
                _supportVisible = value;
                OnPropertyChanged("SupportVisible");
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// Order matters: the device and UUID must be read before SetDeviceShowImage and BackupMain
        /// use them, and CreateProgress must run before any progress value arrives, because
        /// db_ProgressValueEvent indexes ProgressVMList by position.
        /// </summary>
        public BackUpViewModel()
        {
            WindowObjectManage wobm = WindowObjectManage.CreateInstence();

            _ipod = wobm.GetSelectDevicePodObject();
            if (_ipod != null)
            {
                // SerialNumberForHashing becomes the UUID that names the backup folder and is
                // passed to DeviceBackUp and CreateInfoPlist.
                DeviceUUID = _ipod.DeviceInfo.SerialNumberForHashing;
                _iphone = _ipod.FileSystem.GetProvider() as IPhone;
                string devicename = _ipod.DeviceInfo.DeviceName;
                MainTitle = LanguageResManager.GetResourceValue("text_id_48");
            }
            if (wobm.MainWindowObject != null)
            {
                _mainwindow = wobm.MainWindowObject;
            }
            // Starts the bottom area in its normal tips state; SetErrorMessage switches it to the
            // error state later.
            SetWindowBottomBackground(false);
            SetDeviceShowImage();
            CreateProgress();
            TipsMessage = LanguageResManager.GetResourceValue("text_id_44");

            _fileSize = 0;
        }
        #endregion

        #region 函数
        #region 备份函数及回调函数相关内容
        /// <summary>
        /// 备份主函数
        /// </summary>
        public void BackupMain()
        {
            // No thread is started when there is no device or no UUID, so the window stays in its
            // initial state.
            if (_ipod == null) return;
            if (string.IsNullOrEmpty(DeviceUUID)) return;
            // Clean-up and the start of the backup run on a separate thread; the handlers and the
            // low-space dialog go back to the UI thread through the Dispatcher.
            Thread t = new Thread(() =>
            {
                this.CleanDoNotDeleteDeviceBackup();
                this.StartBackupMethod();
            });
            t.Start();
        }

        /// <summary>
        /// 开始备份
        /// </summary>
        public void StartBackupMethod()
        {
           

            #region 备份操作前的数据处理

            // Free space is checked first, so no preparation or encryption check runs when the
            // disk is too full.
            if (CheckIsExistFreeSpace())
            {

                // BackupPrepareWork is a shared instance; SetInitData must receive the device
                // before StartPrepareData runs.
                PhoneCleanUI.Utilities.BackupPrepareWork bpw = PhoneCleanUI.Utilities.BackupPrepareWork.CreateInstence();
                SysLog.LogMessager.WriteInfo("Init Backup Data.");
                bpw.SetInitData(_ipod);
                bpw.StartPrepareData();

                PhoneCleanUI.DataAccess.BackUpRestore.BREncryption bre = new PhoneCleanUI.DataAccess.BackUpRestore.BREncryption(_ipod);
                bool result = bre.CheckDeviceBackUpEncryption();
                SysLog.LogMessager.WriteInfo("BackUp Encryption:" + result);
                // The backup goes ahead only when the encryption check returns false; a true
                // result shows text_id_45 through SetErrorMessage and ends here.
                if (result == false)
                {
                    // These two visibility setters run on the worker thread, not through the
                    // Dispatcher as the handlers below do.
                    ProgressVisible = Visibility.Visible;
                    ControlVisible = Visibility.Collapsed;

                    db = new PhoneCleanUI.DataAccess.BackUpRestore.DeviceBackUp(this.DeviceUUID, PhoneCleanUI.DataAccess.BackUpRestore.PipeType.BackUp);
                    // All four handlers are attached before PrepareBackUp, so events raised while
                    // the process starts are still received.
                    db.ProgressMessageEvent += new PhoneCleanUI.DataAccess.BackUpRestore.DeviceBackUp.ProgressMessageHandler(db_ProgressMessageEvent);
                    db.ProgressValueEvent += new PhoneCleanUI.DataAccess.BackUpRestore.DeviceBackUp.ProgressValueHandler(db_ProgressValueEvent);
                    db.ProgressErrorEvent += new PhoneCleanUI.DataAccess.BackUpRestore.DeviceBackUp.ProgressErrorHandler(db_ProgressErrorEvent);
                    db.ProgressCompleteEvent += new PhoneCleanUI.DataAccess.BackUpRestore.DeviceBackUp.ProgressCompleteHandler(db_ProgressCompleteEvent);
                    try
                    {

                        // A failure here is only logged; no error view is shown and the progress
                        // area stays visible.
                        db.PrepareBackUp();
                    }
                    catch (Exception ex)
                    {
                        ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                    }
                }
                else
                {
                    TipsMessage = PhoneCleanUI.Utilities.LanguageResManager.GetResourceValue("text_id_45");
                    SetErrorMessage(TipsMessage);
                    return;
                }
            }
            else
            {
                // This branch runs on the worker thread, so the modal dialog is created and shown
                // on the UI thread through Dispatcher.Invoke.
                System.Windows.Application.Current.Dispatcher.Invoke(delegate()
                {
                    TipsMessage = LanguageResManager.GetResourceValue("text_id_46");
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Check User Drive Result:" + TipsMessage);
                    ViewModel.Dialog.MessageViewModel mvm = new Dialog.MessageViewModel(TipsMessage, ButtonType.Ok);
                    View.Dialog.MessageView mv = new View.Dialog.MessageView();
                    mv.DataContext = mvm;
                    if (BackupRestore != null)
                    {
                        // The dialog is owned by the backup window when one is set; otherwise it
                        // has no owner.
                        mv.Owner = BackupRestore;
                    }
                    mv.ShowDialog();
                    if (BackupRestore != null)
                    {
                        // After OK, IsMustClose is set before Close, and the result is Failed.
                        BackupRestore.IsMustClose = true;
                        BackupRestore.BackupResult = BackupResultType.Failed;
                        BackupRestore.Close();
                    }
                });

                return;
            }
            #endregion
        }

        /// <summary>
        /// 停止备份
        /// </summary>
        private void StopBackUpMethod()
        {
            // IsBack is set even when there is no IPhone provider to stop.
            this.IsBack = true;
            if (_iphone != null)
            {
                _iphone.StopBackUp();
            }

        }
        /// <summary>
        /// 备份窗口的关闭方法，用于关闭窗口时弹出框
        /// </summary>
        public bool WindowClosingMethod()
        {
            // Asks with a Yes/No dialog owned by the main window; this method does not close the
            // window itself.
            string message = LanguageResManager.GetResourceValue("text_id_47");
            ViewModel.Dialog.MessageViewModel mvm = new Dialog.MessageViewModel(message, ButtonType.YesNO);
            View.Dialog.MessageView mv = new View.Dialog.MessageView();
            mv.DataContext = mvm;
            if (_mainwindow != null)
            {
                mv.Owner = _mainwindow;
            }
            mv.ShowDialog();
            // Only a yes answer stops the backup.
            if (mvm.DiaResult.Value)
            {
                StopBackUpMethod();
            }
            // Returns false whatever the answer.
            return false;
        }
        /// <summary>
        /// 技术支持
        /// </summary>
        private void SupportCommandMethod()
        {
            // Goes through the Dispatcher so the command can open the contact page from any
            // thread.
            System.Windows.Application.Current.Dispatcher.Invoke(delegate()
                {
                    ToolsHelpeView.ContactUs();
                });
        }
        /// <summary>
        /// 备份进度显示委托函数
        /// </summary>
        /// <param name="progressval"></param>
        private void db_ProgressValueEvent(int progressval)
        {
            // Logging is limited to the start and end of the run: a value of 3 or 95 is logged, a
            // value of 50 is not.
            if (progressval < 5
                || progressval > 90)
            {
                SysLog.LogMessager.WriteInfo("Backup progress value:" + progressval);
            }
            System.Windows.Application.Current.Dispatcher.Invoke(
                delegate()
                {
                    // The text is updated for every value, including values of 100 or more.
                    this.PercentageVal = progressval + "%";
                    // Example: with 10 segments lit, a report of 37 gives 37 / 2 = 18.5, cast to
                    // 18, so segments 10 to 17 turn blue and progressNum becomes 18.
                    if (progressval < 100)
                    {
                        try
                        {
                            // ProgressVal holds the latest reported percentage, the same value
                            // PercentageVal above shows.
                            double newprogressVal = progressval;
                            // Each segment stands for 2 percent. Segments are lit until the lit
                            // count matches the reported value, up to 50.
                            while (progressNum < 50 && progressNum < (int)(newprogressVal / 2))
                            {
                                // ProgressImage notifies its own change, so each segment redraws
                                // without replacing the collection.
                                this.ProgressVMList[progressNum].ProgressImage = @"/Resources/Image/BackUpImage/bule.png";
                                progressNum++;
                            }
                            this.ProgressVal = newprogressVal;
                        }
                        catch (Exception ex)
                        {
                            ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                        }
                    }
                    else
                    {
                        try
                        {
                            // At 100 or more, every segment from progressNum to the end is lit at
                            // once, even when the reported values skipped ahead; progressNum
                            // itself is not advanced.
                            for (int i = progressNum; i < this.ProgressVMList.Count; i++)
                            {
                                this.ProgressVMList[i].ProgressImage = @"/Resources/Image/BackUpImage/bule.png";
                            }
                            // ProgressVal is capped at 100 here, so a report of 120 still shows a
                            // full bar.
                            this.ProgressVal = 100;
                        }
                        catch (Exception ex)
                        {
                            ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                        }
                    }

                }
            );
        }
        /// <summary>
        /// 设置当前进度条界面和备份界面的Message委托函数
        /// </summary>
        /// <param name="messID"></param>
        /// <param name="parms"></param>
        private void db_ProgressMessageEvent(string messID, params object[] parms)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(
                delegate()
                {
                    // Example: messID "Copied {0} of {1}" with parms 3 and 10 gives "Copied 3 of
                    // 10"; with no parms, messID is shown as it is.
                    string message = "";
                    if (parms != null && parms.Length > 0)
                    {
                        try
                        {
                            // When the format fails, message stays empty, so the progress text is
                            // cleared rather than left unchanged.
                            message = string.Format(messID, parms);
                        }
                        catch (Exception ex)
                        {
                            ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                        }
                    }
                    else
                    {
                        message = messID;
                    }
                    ProgresMessage = message;
                });
        }

        /// <summary>
        /// BackupRestore is cleared before the process is ended, so later error or close callbacks
        /// find no window: SetErrorMessage only logs, and CloseBackupWindow logs and reaches
        /// SetErrorMessage, which then does nothing more.
        /// </summary>
        public void KilliTunesBackUp()
        {
            BackupRestore = null;
            if (db != null)
            {
                db.KilliMobieBackUp();
            }
        }
        /// <summary>
        /// 备份出错和成功后对备份窗口的操作
        /// </summary>
        /// <param name="messID"></param>
        /// <param name="parms"></param>
        private void db_ProgressErrorEvent(string messID, params object[] parms)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(
                delegate()
                {
                    // All four handlers are removed before the error is handled, so this object
                    // receives no further progress, message or complete events for this backup.
                    if (db != null)
                    {
                        this.db.ProgressMessageEvent -= new PhoneCleanUI.DataAccess.BackUpRestore.DeviceBackUp.ProgressMessageHandler(db_ProgressMessageEvent);
                        this.db.ProgressCompleteEvent -= new PhoneCleanUI.DataAccess.BackUpRestore.DeviceBackUp.ProgressCompleteHandler(db_ProgressCompleteEvent);
                        this.db.ProgressValueEvent -= new PhoneCleanUI.DataAccess.BackUpRestore.DeviceBackUp.ProgressValueHandler(db_ProgressValueEvent);
                        this.db.ProgressErrorEvent -= new PhoneCleanUI.DataAccess.BackUpRestore.DeviceBackUp.ProgressErrorHandler(db_ProgressErrorEvent);
                    }
                    ToolsHelper.SysLog.LogMessager.WriteInfo("message Error ID:" + messID);
                    if (parms != null && parms.Length > 0)
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("message Error Parms:" + parms[0]);
                        // The first parameter is read as the error code; only parms[0] is used.
                        int errorcode = Convert.ToInt32(parms[0]);
                        this.MatchErrorCode(errorcode, messID);
                    }
                    else
                    {
                        // With no parameters the code is 0, which falls into MatchErrorCode's
                        // general branch and shows messID as the error text.
                        this.MatchErrorCode(0, messID);
                    }
                });
        }
        /// <summary>
        /// 备份完成后的回调
        /// </summary>
        private void db_ProgressCompleteEvent()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(
                delegate()
                {
                    // The handlers are removed first, so a late progress or error event cannot
                    // change the window while it is being finished and closed.
                    if (db != null)
                    {
                        this.db.ProgressMessageEvent -= new PhoneCleanUI.DataAccess.BackUpRestore.DeviceBackUp.ProgressMessageHandler(db_ProgressMessageEvent);
                        this.db.ProgressCompleteEvent -= new PhoneCleanUI.DataAccess.BackUpRestore.DeviceBackUp.ProgressCompleteHandler(db_ProgressCompleteEvent);
                        this.db.ProgressValueEvent -= new PhoneCleanUI.DataAccess.BackUpRestore.DeviceBackUp.ProgressValueHandler(db_ProgressValueEvent);
                        this.db.ProgressErrorEvent -= new PhoneCleanUI.DataAccess.BackUpRestore.DeviceBackUp.ProgressErrorHandler(db_ProgressErrorEvent);
                    }
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Backup Progress Complete!");
                    // CreateInfoPlist uses the same UUID, so the Info.plist goes into the folder
                    // that the rename below moves.
                    createInfoPlist = new PhoneCleanUI.DataAccess.BackUpRestore.CreateInfoPlist(_ipod, DeviceUUID);

                    // Stays false when creation throws, which sends the run to the error view
                    // below.
                    bool result = false;
                    try
                    {
                        result = createInfoPlist.CreateInfoPlistToBackUpFolder();
                    }
                    catch (Exception ex)
                    {
                        result = false;
                        ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                    }
                    if (result)
                    {
                        // Called from the UI thread inside Dispatcher.Invoke; its own Invoke then
                        // runs the update directly, so the bar is full before the window closes.
                        this.db_ProgressValueEvent(100);
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Create Info Plist Complete!");
                        // The finished backup is dated and named in ConfigureTool, which the deep
                        // scan and the restore open.
                        this.UpdateLastBackUpFolderName();

                        // Success is reported only after both the plist and the rename are done;
                        // with no window, the run only logs.
                        if (BackupRestore != null)
                        {
                            try
                            {
                                this.BackupRestore.IsMustClose = true;
                                this.BackupRestore.BackupResult = BackupResultType.Success;
                                this.BackupRestore.Close();
                            }
                            catch (Exception ex)
                            {
                                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                            }
                        }
                        else
                        {
                            SysLog.LogMessager.WriteInfo("Backup Window Is Null.");
                        }
                    }
                    else
                    {
                        SysLog.LogMessager.WriteInfo("[BackupViewModel]Create Info Plist Result:" + result);
                        string message = LanguageResManager.GetResourceValue("error_id_5");
                        // Code 0 sends the error_id_5 text through MatchErrorCode's general branch
                        // to SetErrorMessage, which marks the run Failed.
                        this.MatchErrorCode(0, message);
                    }
                }
            );
        }
        #endregion
        /// <summary>
        /// 进行错误判定，设置界面显示状态
        /// </summary>
        /// <param name="errorCode">备份进程传回的代码0：表示正常备份；-10：用户check the update先退出;-21：备份过程被其他进程中断</param>
        /// <param name="Message">备份传回的提示语言</param>
        private void MatchErrorCode(int errorCode, string Message)
        {
            // The codes map as follows: -10 closes with BreakOff, -21 closes with Stop, -36 shows
            // the same text_id_46 text as the low-space dialog, -35 shows the special error view,
            // and any other code shows the error view.
            if (errorCode == -10)
            {
                CloseBackupWindow(BackupResultType.BreakOff);
            }
            else if (errorCode == -21)
            {
                CloseBackupWindow(BackupResultType.Stop);
            }
            else if (errorCode == -36)
            {
                // The incoming message is replaced, so the text from the backup process is not
                // shown for -36 or -35.
                Message = LanguageResManager.GetResourceValue("text_id_46");
                SetErrorMessage(Message);
            }
            else if (errorCode == -35)
            {
                Message = LanguageResManager.GetResourceValue("text_id_414");
                SetSpecialErrorMessage(Message);
            }

            else
            {
                // Example: code 0 with an empty message shows "0" as the error text.
                if (string.IsNullOrEmpty(Message))
                {
                    Message = errorCode.ToString();
                }
                SetErrorMessage(Message);

            }

        }

        private void CloseBackupWindow(BackupResultType backupResult)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(
                delegate()
                {
                    // IsMustClose is set before Close, as in every other close path in this class.
                    if (BackupRestore != null)
                    {
                        this.BackupRestore.BackupResult = backupResult;
                        this.BackupRestore.IsMustClose = true;
                        this.BackupRestore.Close();
                    }
                    else
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Backup View lost!");
                        // This fixed English text goes to SetErrorMessage, which only logs it
                        // here, because BackupRestore is null on this path.
                        string Message = "Connection to device lost! Reconnected to device.";
                        SetErrorMessage(Message);
                    }

                }
            );
        }

        /// <summary>
        /// 设置错误信息
        /// </summary>
        /// <param name="errorMessage"></param>
        private void SetErrorMessage(string errorMessage)
        {
            ToolsHelper.SysLog.LogMessager.WriteInfo("errorMessage:" + errorMessage);
            // With no window, only the log line is written and the view is left as it is.
            if (BackupRestore != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    delegate()
                    {
                        // Switches the bottom area to the error background and shows the support
                        // link in place of the tips.
                        this.SetWindowBottomBackground(true);
                        this.BackupRestore.BackupResult = BackupResultType.Failed;
                        // IsMustClose is set here, but the window is not closed; the error view
                        // takes the place of the progress content.
                        this.BackupRestore.IsMustClose = true;
                        View.Window.GraveErrorControl gecontrol = new PhoneCleanUI.View.Window.GraveErrorControl();

                        GraveErrorViewModel gevm = new GraveErrorViewModel();
                        gecontrol.DataContext = gevm;
                        // The device must be set on the error view model before the message is
                        // given to it.
                        gevm.SetIPodObject();
                        gevm.SetErrorToView(errorMessage);
                        this.ContentVM = gecontrol;

                        this.ProgressVisible = Visibility.Collapsed;
                        this.ControlVisible = Visibility.Visible;
                    }
                );
            }
        }

        /// <summary>
        /// Differs from SetErrorMessage in two ways: IsMustClose is not set, and the view model
        /// receives this instance and three fixed flags.
        /// </summary>
        private void SetSpecialErrorMessage(string errorMessage)
        {
            ToolsHelper.SysLog.LogMessager.WriteInfo("errorMessage:" + errorMessage);
            if (BackupRestore != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    delegate()
                    {
                        this.SetWindowBottomBackground(true);
                        this.BackupRestore.BackupResult = BackupResultType.Failed;
                        View.Window.SpecialErrorControl gecontrol = new PhoneCleanUI.View.Window.SpecialErrorControl();

                        SpecialErrorViewModel gevm = new SpecialErrorViewModel(this, true, false, false);
                        gecontrol.DataContext = gevm;
                        this.ContentVM = gecontrol;

                        this.ProgressVisible = Visibility.Collapsed;
                        this.ControlVisible = Visibility.Visible;
                    }
                );
            }
        }


        /// <summary>
        /// 清除非正常备份的目录
        /// </summary>
        private void CleanDoNotDeleteDeviceBackup()
        {
            // Runs on the worker thread before StartBackupMethod, so a damaged folder is gone
            // before the space estimate measures it.
            ToolsHelper.SysLog.LogMessager.WriteInfo("Clean -1 Device Backup.");
            if (!string.IsNullOrEmpty(DeviceUUID))
            {
                string DeviceBackUpPath = PhoneCleanUI.DataAccess.BackUpRestore.HelperClass.CreateInfoPlistOutPutPath(DeviceUUID);
                if (!string.IsNullOrEmpty(DeviceBackUpPath)
                    &&
                   System.IO.Directory.Exists(DeviceBackUpPath))
                {
                    string infoplistpath = System.IO.Path.Combine(DeviceBackUpPath, "Info.plist");
                    string maniplistpath = System.IO.Path.Combine(DeviceBackUpPath, "Manifest.plist");
                    // A folder is kept only when both Info.plist and Manifest.plist exist; a
                    // folder missing either one is deleted whole.
                    if (!File.Exists(infoplistpath) || !File.Exists(maniplistpath))
                    {
                        ToolsHelpeView.DeleteFolder(DeviceBackUpPath);
                    }
                }
            }
        }

        /// <summary>
        /// 检查备份文件夹下是否有足够的空间
        /// </summary>
        /// <returns></returns>
        private bool CheckIsExistFreeSpace()
        {
            ToolsHelper.SysLog.LogMessager.WriteInfo("Check Drive Free Space");
            // A missing device gives false. With a device, the result is false only when the
            // estimate is larger than the free space; equal sizes still pass.
            bool isExist = true;
            if (_ipod != null)
            {
                this._fileSize = 0;
                long userFreeSpace = 0;
                try
                {
                    // When the drive lookup throws, userFreeSpace stays 0. Every estimate adds at
                    // least 524902400 bytes, so the check then always fails.
                    userFreeSpace = this.GetDriveFreeSpace();
                }
                catch (Exception ex)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Get User Drivce Free Space Is Error, Exception:" + ex.Message);
                }
                // 10737418240 bytes is 10 GiB. Above that, no folder size is measured and the
                // backup may start.
                long tenG = 10737418240;

                if (userFreeSpace > tenG)
                {
                    isExist = true;
                }
                else
                {
                    // Example: 4 GiB free and an existing 3 GiB folder give 3 GiB + 524902400
                    // bytes, which is under 4 GiB, so the check passes.
                    this.GetLastBackUpFolderSize();
                    if (this._fileSize > userFreeSpace)
                    {
                        isExist = false;
                    }
                }
            }
            else
            {
                isExist = false;
            }
            return isExist;
        }

        private void GetLastBackUpFolderSize()
        {
            string path = "";
            try
            {
                path = PhoneCleanUI.DataAccess.BackUpRestore.HelperClass.CreateInfoPlistOutPutPath(DeviceUUID);
            }
            catch (Exception ex)
            {
                path = "";
                ToolsHelper.SysLog.LogMessager.WriteInfo("Get Backup Folder Path Is Error, Exception:" + ex.Message);
            }
            if (string.IsNullOrEmpty(path))
            {
                // The fixed 524902400 bytes is added on all three paths, whether or not a backup
                // folder exists.
                this._fileSize += 524902400;
            }
            else if (System.IO.Directory.Exists(path))
            {
                // The recursive size is added first, then the fixed amount.
                this.GetDirectorySize(path);
                this._fileSize += 524902400;
            }
            else
            {
                this._fileSize += 524902400;
            }
        }


        /// <summary>
        /// Walks the whole tree and adds each file's length to _fileSize; it returns nothing
        /// itself.
        /// </summary>
        private void GetDirectorySize(string DirectoryPath)
        {
            string[] folderlist = System.IO.Directory.GetDirectories(DirectoryPath);
            string[] filelist = System.IO.Directory.GetFiles(DirectoryPath);
            if (filelist != null && filelist.Count() > 0)
            {
                foreach (string fp in filelist)
                {
                    // A file whose size cannot be read is logged and left out, so the total can
                    // come in low.
                    try
                    {
                        System.IO.FileInfo fi = new FileInfo(fp);
                        this._fileSize += fi.Length;
                    }
                    catch (Exception ex)
                    {
                        SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), SysLog.LogMessager.LogMessageType.Error);
                    }
                }
            }

            if (folderlist != null && folderlist.Count() > 0)
            {
                foreach (string folder in folderlist)
                {
                    // Subfolders are handled after the files, to any depth.
                    this.GetDirectorySize(folder);
                }
            }

        }

        /// <summary>
        /// 获取磁盘的可用空间大小
        /// </summary>
        /// <returns></returns>
        private long GetDriveFreeSpace()
        {
            long driveFreeSpace = 0;
            // The result is the available free space of one drive, measured in bytes; it is 0 when
            // no drives are listed.
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            if (allDrives != null && allDrives.Count() > 0)
            {
                //查找C盘
                DriveInfo drive = allDrives.First(
                    (d) => d.Name.ToLower().Contains("c")
                );
                if (drive != null)
                {
                    driveFreeSpace = drive.AvailableFreeSpace;
                }
            }
            return driveFreeSpace;
        }
        /// <summary>
        /// Runs after Info.plist is written; it returns true on every path, including when the
        /// folder does not exist and nothing is moved.
        /// </summary>
        private bool UpdateLastBackUpFolderName()
        {
            bool isSuccess = true;
            string infoplistPath = PhoneCleanUI.DataAccess.BackUpRestore.HelperClass.CreateInfoPlistOutPutPath(DeviceUUID);
            if (!string.IsNullOrEmpty(infoplistPath)
                &&
               System.IO.Directory.Exists(infoplistPath)
               )
            {
                // The device's UTC offset is passed so that the date in the new name follows the
                // device's time zone.
                long selectDeviceTimeZone = _ipod.DeviceInfo.TimeZoneOffsetFromUTC;
                string lastBackupDate = ToolsHelpeView.GetDeviceBackupDate(infoplistPath, selectDeviceTimeZone).Replace(":", "-");


                DirectoryInfo olddi = new DirectoryInfo(infoplistPath);
                // The folder is renamed to the UUID, a dash and the device's last backup date (its
                // colons made dashes, as BackupPrepareWork names it). The date comes from the
                // device's UTC offset. ConfigureTool records the new name before the move.
                string newname = this.DeviceUUID + "-" + lastBackupDate;
                string newfoldername = PhoneCleanUI.DataAccess.BackUpRestore.HelperClass.CreateInfoPlistOutPutPath(newname);
                PhoneCleanUI.Utilities.ConfigureTool ct = PhoneCleanUI.Utilities.ConfigureTool.CreateInstence();
                ct.FolderName = newname;
                // The move runs after ConfigureTool has the new name, so the stored name is set
                // even if the move throws.
                olddi.MoveTo(newfoldername);
                if (System.IO.Directory.Exists(newfoldername))
                {
                    isSuccess = true;
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// ProType is checked for "iPad" before "iPhone"; any other type, such as an iPod, gets the
        /// iPod image. Example: "iPhone12,1" shows backup_iphone.png.
        /// </summary>
        private void SetDeviceShowImage()
        {
            if (_ipod == null) return;
            string devicename = _ipod.DeviceInfo.ProType;
            if (devicename.Contains("iPad"))
            {
                DeviceImage = @"/Resources/Image/BackUpImage/backup_ipad.png";
            }
            else if (devicename.Contains("iPhone"))
            {
                DeviceImage = @"/Resources/Image/BackUpImage/backup_iphone.png";
            }
            else
            {
                DeviceImage = @"/Resources/Image/BackUpImage/backup_ipod.png";
            }

        }
        /// <summary>
        /// 创建50条进度条
        /// </summary>
        private void CreateProgress()
        {
            // Resets the lit count so that lighting starts from segment 0.
            progressNum = 0;
            for (int i = 0; i < 50; i++)
            {
                ProgressTempViewModel ptvm = new ProgressTempViewModel();
                // Key matches the segment's position, 0 to 49.
                ptvm.Key = i;
                ptvm.ProgressImage = "/Resources/Image/BackUpImage/gray.png";
                this.ProgressVMList.Add(ptvm);
            }
        }
        /// <summary>
        /// 设置备份页面底部区域的显示
        /// </summary>
        /// <param name="isError"></param>
        public void SetWindowBottomBackground(bool isError)
        {
            if (isError)
            {
                SupportVisible = Visibility.Visible;
                TipsVisible = Visibility.Collapsed;
                // Pack URIs load the background image from the application's own resources.
                BottomImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Resources/Image/BackUpImage/tips_bg2.png"));
            }
            else
            {
                SupportVisible = Visibility.Collapsed;
                TipsVisible = Visibility.Visible;
                BottomImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Resources/Image/BackUpImage/tips_bg.png"));
            }
        }
        #endregion
    }
    /// <summary>
    /// One segment of the 50-part bar; only ProgressImage raises change notification, so it can be
    /// swapped from gray to blue in place.
    /// </summary>
    public class ProgressTempViewModel : ViewModelBase
    {
        private int _key = 0;
        private string _progressImage = "";
        public int Key
        {
            get { return _key; }
            set { _key = value; }
        }
        public string ProgressImage
        {
            get
            {
                return _progressImage;
            }
            set
            {
                _progressImage = value;
                OnPropertyChanged("ProgressImage");
            }
        }
    }
}
