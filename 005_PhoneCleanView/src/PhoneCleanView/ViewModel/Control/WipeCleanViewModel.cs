/*
 * Drives the wipe-clean page for one connected device: it builds localized images and explanatory
 * text, and on the wipe command runs a chain of gates before handing the device to a
 * WipeCleanProgressViewModel. StartWipeClean asks for confirmation, then registration, then the
 * restore flag, then VeriryExcuteScan, which repeats VerifyRestoreExcute until the Find My Device,
 * backup encryption and disk space checks pass or the user cancels. Passing the gates swaps three
 * visibility properties to show the progress control, and a backup failure reported by the
 * progress model calls StartOverMethod to swap them back. The disk check shares the _fileSize
 * accumulator across CheckIsExistFreeSpace, GetLastBackUpFolderSize and GetDirectorySize.
 */
using IPhoneConnector;
using PhoneCleanView.ViewModel.Windows;
using PhoneCleanView.View.Windows;
using PhoneCleanView.View.Control;
using System.Linq;
using System.Windows.Media.Imaging;
using PhoneCleanView.Utilities;
using System.Windows;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ToolsHelper.RegisterInfo;
using GoogleTracing;
using ToolsHelper.SysLog;
using SysLog = ToolsHelper.SysLog;
using System.IO;
using PhoneCleanView.Model;

namespace PhoneCleanView.ViewModel.Control
{
    public class WipeCleanViewModel : ViewModelBase
    {
        /// <summary>
        /// Folder whose drive is checked for free space and under which the device's last backup is
        /// measured; resolved in the constructor.
        /// </summary>
        private string backupPath = "";
        /// <summary>
        /// Get and set DeviceObject, Get when show this page ,set when connect device.  <IPhone>
        /// </summary>
        public IPhoneConnector.IPhone _deviceObject;
        /// <summary>
        /// Created for each started wipe and cleared by StartOverMethod; its events reach this view
        /// model through the handlers attached in StartWipeClean.
        /// </summary>
        private WipeCleanProgressViewModel wipeProcessVM;


        WipeCleanModel _currentWipeModel;
        public WipeCleanModel CurrentWipeModel
        {
            get { return _currentWipeModel; }
            set
            {
                _currentWipeModel = value;
                OnPropertyChanged("CurrentWipeModel");
            }
        }

        private ImageSource _wipeCleanBackground;
        public ImageSource WipeCleanBackground
        {
            get { return _wipeCleanBackground; }
            set { _wipeCleanBackground = value; OnPropertyChanged("WipeCleanBackground"); }
        }

        private ImageSource _wipeCleanDescription;
        public ImageSource WipeCleanDescription
        {
            get { return _wipeCleanDescription; }
            set { _wipeCleanDescription = value; OnPropertyChanged("WipeCleanDescription"); }
        }
        private string _operationText = "";
        public string OperationText
        {
            get { return _operationText; }
            set
            {
                _operationText = value;
                OnPropertyChanged("OperationText");
            }
        }

        /// <summary>
        /// Holds a TextBlock instance rather than a string, so the view shows the control that
        /// SetTips builds, with its mixed bold and colored pieces.
        /// </summary>
        private TextBlock _remarkText;
        public TextBlock RemarkText
        {
            get { return _remarkText; }
            set
            {
                _remarkText = value;
                OnPropertyChanged("RemarkText");
            }
        }

        private WipeCleanProgressControl _wipeCleanProcess;
        public WipeCleanProgressControl WipeCleanProcess
        {
            get { return _wipeCleanProcess; }
            set
            {
                _wipeCleanProcess = value;
                OnPropertyChanged("WipeCleanProcess");
            }
        }

        /// <summary>
        /// Starts at Visibility.Visible, the enum's default value, so the connected view shows
        /// while the progress view, initialized to Collapsed, stays hidden.
        /// </summary>
        private Visibility _conectedBorderVisual;
        public Visibility ConectedBorderVisual
        {
            get { return _conectedBorderVisual; }
            set
            {
                _conectedBorderVisual = value;
                OnPropertyChanged("ConectedBorderVisual");
            }
        }

        private Visibility _progressBorderVisual = Visibility.Collapsed;
        public Visibility ProgressBorderVisual
        {
            get { return _progressBorderVisual; }
            set
            {
                _progressBorderVisual = value;
                OnPropertyChanged("ProgressBorderVisual");
            }
        }

        private Visibility _bottomBgVisual;
        public Visibility BottomBgVisual
        {
            get { return _bottomBgVisual; }
            set
            {
                _bottomBgVisual = value;
                OnPropertyChanged("BottomBgVisual");
            }
        }
        private ICommand _wipeCleanCommand;
        public ICommand WipeCleanCommand
        {
            get
            {
                // Each read builds a new RelayCommand whose action calls StartWipeClean; the
                // command parameter is ignored.
                return new RelayCommand(param =>
               {
                   this.StartWipeClean();
               }
                );
            }
            set
            {
                _wipeCleanCommand = value;
                OnPropertyChanged("WipeCleanCommand");
            }

        }

        /// <summary>
        /// Running byte estimate for the disk-space check, reset to zero in CheckIsExistFreeSpace
        /// and added to by GetLastBackUpFolderSize and GetDirectorySize.
        /// </summary>
        private long _fileSize;
        public WipeCleanViewModel(IPhoneConnector.IPhone deviceData)
        {
            _deviceObject = deviceData;
            // Runs before backupPath is resolved; it only loads images and text, so it does not
            // depend on the path.
            InitializationData();
            backupPath = ToolsHelperView.GetBackupPath();
            // When the configured path is empty or does not exist, the iTunes backup location is
            // used instead for the later size and space checks.
            if (string.IsNullOrEmpty(backupPath) || !Directory.Exists(backupPath))
            {
                backupPath = ToolsHelperView.GetiTunesBackupPath();
            }
            // Rebuilds the tips whenever the language changes, so OperationText and RemarkText
            // follow the new culture.
            RadioNotification.getInstence().UpdateLanguageEvent += new RadioNotification.UpdateLanguageHandler(WipeCleanViewModel_UpdateLanguageEvent);
        }

        private void WipeCleanViewModel_UpdateLanguageEvent()
        {
            SetTips();
        }

        /// <summary>
        /// Loads the disconnected-state images from URIs held in language resources, shows the
        /// bottom background and builds the tips.
        /// </summary>
        private void InitializationData()
        {
            this.WipeCleanBackground = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_DisConnect_WipeCleanBackgroud")));
            this.WipeCleanDescription = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_DisConnect_WipeCleanConnect")));
            this.BottomBgVisual = Visibility.Visible;
            SetTips();
        }

        public void SetTips()
        {
            // Returns without change when no WPF Application exists, since the dispatcher used
            // below comes from it.
            if (System.Windows.Application.Current == null)
                return;
            // Invoke runs the block synchronously on the UI thread, where the new TextBlock and
            // its inlines are created.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
             {
                 this.OperationText = LangResManager.GetResourceValue("IMB_Main_Window_Wipe");
                 // A fresh TextBlock replaces the old one on each call, so pieces from a previous
                 // language are not kept.
                 RemarkText = new TextBlock() { TextWrapping = TextWrapping.Wrap, LineHeight = 22, TextAlignment = TextAlignment.Center };
                 // For cultures whose name contains "es", the explanation is split on the "XXXX"
                 // marker and two bold resource strings are inserted between the pieces; the
                 // resource needs at least three markers, because indices 0 to 3 are read.
                 if (LangResManager.Culture.Contains("es"))
                 {
                     var tempDes = LangResManager.GetResourceValue("IMB_Wipe_Clean_Connect_Explain");
                     // For "AXXXXBXXXXCXXXXD" the pieces are A, B, C and D, so the text reads A,
                     // bold part 1, B, bold part 2, C, D.
                     string[] desList = tempDes.Split(new string[] { "XXXX" }, StringSplitOptions.None);
                     TextBlock temp = CreatTextBlock(desList[0], false);
                     this.RemarkText.Inlines.Add(temp);

                     tempDes = LangResManager.GetResourceValue("IMB_Wipe_Clean_Connect_Explain_1");
                     temp = CreatTextBlock(tempDes, true);
                     this.RemarkText.Inlines.Add(temp);

                     temp = CreatTextBlock(desList[1], false);
                     this.RemarkText.Inlines.Add(temp);

                     tempDes = LangResManager.GetResourceValue("IMB_Wipe_Clean_Connect_Explain_2");
                     temp = CreatTextBlock(tempDes, true);
                     this.RemarkText.Inlines.Add(temp);

                     temp = CreatTextBlock(desList[2], false);
                     this.RemarkText.Inlines.Add(temp);

                     temp = CreatTextBlock(desList[3], false);
                     this.RemarkText.Inlines.Add(temp);
                 }
                 else
                     this.RemarkText.Text = LangResManager.GetResourceValue("IMB_Wipe_Clean_Connect_Explain");
             }
            );
        }

        /// <summary>
        /// Makes one centered inline piece: bold pieces keep the default foreground, and the others
        /// take a brush that BrushConverter parses from the IMB_TextBox_Foreground resource string,
        /// which throws if that text is not a valid brush.
        /// </summary>
        private TextBlock CreatTextBlock(string _text, bool _isBold = false)
        {
            TextBlock txt = new TextBlock() { TextAlignment = TextAlignment.Center};
            txt.Text = _text;
            if (_isBold)
                txt.FontWeight = FontWeights.Bold;
            else
            {
                BrushConverter converter = new System.Windows.Media.BrushConverter();
                txt.Foreground = (Brush)converter.ConvertFromString(LangResManager.GetResourceValue("IMB_TextBox_Foreground"));
            }
            return txt;
        }


        /// <summary>
        /// Start Wipe Clean Execute.
        /// </summary>
        public void StartWipeClean()
        {
            // Does nothing unless a device with a non-empty name is attached, because the
            // confirmation message embeds that name.
            if (_deviceObject == null || _deviceObject.DeviceBaseInfo == null || string.IsNullOrEmpty(_deviceObject.DeviceBaseInfo.DeviceName))
                return;
            bool isOpenConfirmWindow = ToolsHelperView.OpenConfirmWindow(string.Format(LangResManager.GetResourceValue("Erase_tip"), _deviceObject.DeviceBaseInfo.DeviceName), ButtonType.YesNO, false);
            if (isOpenConfirmWindow)
            {
                // Gates after confirmation run in order: registration, no restore in progress,
                // then the device checks; any failure returns with the page unchanged.
                if (!VerifyRegister())
                    return;
                if (ProgramCaches.CreateInstence().IsRestoring)
                    return;
                if (_deviceObject == null)
                    return;
                ToolsHelper.SysLog.LogMessager.WriteInfo("Check excute wipe clean.");
                // Yields only 0 or -2, because -1 results are retried inside VeriryExcuteScan; -2
                // means the user cancelled or disk space is short.
                var ret = VeriryExcuteScan();
                if (ret == -2)
                    return;
                TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.ConfirmErase, "Erase Clean Start", "0");
                ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Start wipe clean"));
                // The progress view model is built before its events are attached and before the
                // control receives it as DataContext.
                wipeProcessVM = new WipeCleanProgressViewModel(_deviceObject);
                if (_deviceObject != null)
                    ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Scan iphone UUID :{0},Version:{1}",
                        _deviceObject.DeviceId, _deviceObject.ProductVersion));
                wipeProcessVM.RestoreCompleteEvent += new WipeCleanProgressViewModel.RestoreCompleteHandler(wipeProcessVM_RestoreCompleteEvent);
                wipeProcessVM.BackupFailHandlerEvent += new WipeCleanProgressViewModel.BackupFailHandler(wipeProcessVM_BackupFailHandlerEvent);
                // Swaps the page from the connected view to the progress view; StartOverMethod
                // reverses exactly these three values.
                this.ProgressBorderVisual = System.Windows.Visibility.Visible;
                this.ConectedBorderVisual = System.Windows.Visibility.Collapsed;
                this.BottomBgVisual = System.Windows.Visibility.Collapsed;

                // A new control for each run; assigning WipeCleanProcess raises a property change
                // so the bound view picks up the new control.
                WipeCleanProcess = new WipeCleanProgressControl();
                WipeCleanProcess.DataContext = wipeProcessVM;
            }
        }


        /// <summary>
        /// Check Register
        /// </summary>
        private bool VerifyRegister()
        {
            // An already registered copy returns true at once; otherwise a modal registration
            // window owned by the main window is shown and the flag is read again after it closes.
            // With no main window cached, it returns false without asking.
            bool ret = false;
            ToolsHelper.RegisterInfo.SoftwareInfo SoftwareInfo_Static = ToolsHelper.RegisterInfo.SoftwareInfo.getInstence();
            if (SoftwareInfo_Static.IsRegister == false)
            {
                ProgramCaches programCaches = ProgramCaches.CreateInstence();
                if (programCaches.MainWindowObject != null)
                {
                    PhoneCleanView.View.Windows.RegisterWindow registerWin = new View.Windows.RegisterWindow(programCaches.MainWindowObject, 1);
                    RegisterViewModel registerVM = new RegisterViewModel();
                    registerVM.CreatInitData();
                    registerWin.DataContext = registerVM;
                    registerWin.Owner = programCaches.MainWindowObject;
                    registerWin.ShowDialog();
                    if (SoftwareInfo_Static.IsRegister == true)
                        ret = true;
                }
            }
            else
            {
                ret = true;
            }
            return ret;
        }

        void wipeProcessVM_RestoreCompleteEvent(bool isRestoreComplete)
        {
        }

        /// <summary>
        /// A failed backup in the progress model returns the page to its starting view.
        /// </summary>
        void wipeProcessVM_BackupFailHandlerEvent()
        {
            StartOverMethod();
        }
       
        /// <summary>
        /// Start over wipe clean
        /// </summary>
        public void StartOverMethod()
        {
            // Restores the visibility that InitializationData and the field defaults give, and
            // drops the control and view model so the next StartWipeClean builds fresh ones.
            this.ProgressBorderVisual = System.Windows.Visibility.Collapsed;
            this.ConectedBorderVisual = System.Windows.Visibility.Visible;
            this.BottomBgVisual = System.Windows.Visibility.Visible;

            WipeCleanProcess = null;
            wipeProcessVM = null;
        }

        #region Verify Backup
         /// <summary>
        /// verify excute if have Encryption and Find My Device
        /// </summary>
        /// <returns></returns>
        private int VeriryExcuteScan()
        {
            // Re-runs the whole check after each Continue, so a user who turns off Find My Device
            // or encryption can proceed; it ends only with 0 or -2.
            var ret = VerifyRestoreExcute();
            if (ret == -1)
            {
                //Countinue                 
                ret = VeriryExcuteScan();
            }
            return ret;
        }

        /// <summary>
        /// Verifies the restore excute.
        /// </summary>
        /// <returns>0:ready, -1:check again, -2:cancel</returns>
        public int VerifyRestoreExcute()
        {
            // Find My Device is checked first, then backup encryption, then disk space; the first
            // check that blocks decides the result.
            bool isFindOpen = _deviceObject.IsOpeniCloud();
            ToolsHelper.SysLog.LogMessager.WriteInfo("Is Open Find My Device:" + isFindOpen.ToString());
            if (isFindOpen)
            {
                // Continue returns -1 so the caller checks again; Cancel returns -2.
                if (ToolsHelperView.OpenConfirmWindow(string.Format(LangResManager.GetResourceValue("IMB_Deep_Clean_Backup_FindMyDevice"),
                    _deviceObject.DeviceBaseInfo.DeviceClass), ButtonType.ContinueCancel, false))
                    return -1;
                return -2;
            }
            BREncryption bre = new BREncryption(_deviceObject);
            bool blEncry = bre.CheckDeviceBackUpEncryption();
            ToolsHelper.SysLog.LogMessager.WriteInfo("BackUp Encryption:" + blEncry.ToString());
            if (blEncry)
            {
                if (ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("IMB_Deep_Clean_Backup_Encrypt"), ButtonType.ContinueCancel, false))
                    return -1;
                return -2;
            }

            if (!CheckIsExistFreeSpace())
            {
                // The disk-space message offers only Ok, so this case always cancels.
                ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("IMB_Deep_Clean_Backup_DiskSpace"), ButtonType.Ok, false);                   
                return -2;
            }
            return 0;
        }

        private bool CheckIsExistFreeSpace()
        {
            ToolsHelper.SysLog.LogMessager.WriteInfo("Check Drive Free Space");
            bool isEnoughSpace = true;
            if (_deviceObject != null)
            {
                // Resets the shared total so a repeated check does not add to an earlier estimate.
                _fileSize = 0;
                long freeSpace = 0;
                try
                {
                    // If reading free space throws, freeSpace stays 0; since the estimate is never
                    // below 524902400 bytes, the check then reports not enough space.
                    freeSpace = ToolsHelperView.GetDiskFreeSpace(backupPath);
                    ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("{0} Free space:{1}", backupPath, ToolsHelperView.SizeConvert(freeSpace, 2)));
                }
                catch (Exception e)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Get User Drivce Free Space Is Error, Exception:" + e.Message);
                }
                // More free space than this byte count passes without measuring the backup folder.
                var tempGBValue = 10737418240L;
                if (freeSpace > tempGBValue)
                    isEnoughSpace = true;
                else
                {
                    // Below the threshold, the estimate is the last backup folder's size plus
                    // 524902400 bytes. With 3,000,000,000 bytes in the folder and 4,000,000,000
                    // free, the estimate of 3,524,902,400 fits and the check passes; with
                    // 3,500,000,000 free, it fails.
                    GetLastBackUpFolderSize();
                    ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Get lastbackup size:{0}", ToolsHelperView.SizeConvert(_fileSize, 2)));
                    if (_fileSize > freeSpace)
                        isEnoughSpace = false;
                }
            }
            else
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("your iphone object is null.");
                isEnoughSpace = false;
            }
            return isEnoughSpace;
        }

        private void GetLastBackUpFolderSize()
        {
            // Estimates the space a new backup needs: the size of the device's folder under
            // backupPath, if present, plus a fixed 524902400 bytes that every branch adds.
            string backupFolderPath = "";
            try
            {
                // Path.Combine throws when an argument is null or holds invalid characters; the
                // catch then leaves an empty path, and only the fixed amount is added.
                backupFolderPath = Path.Combine(backupPath, _deviceObject.DeviceId);
            }
            catch (Exception e)
            {
                backupFolderPath = "";
                ToolsHelper.SysLog.LogMessager.WriteInfo("Get Backup Folder Path Is Error, Exception:" + e.Message);
            }

            if (string.IsNullOrEmpty(backupFolderPath))
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("there is no lastbackup .");
                _fileSize += 524902400L;
                return;
            }
            if (Directory.Exists(backupFolderPath))
            {
                GetDirectorySize(backupFolderPath);
                _fileSize += 524902400L;
            }
            else _fileSize += 524902400L;

        }

        /// <summary>
        /// Adds the length of each file under the folder to _fileSize and recurses into each
        /// subdirectory; files whose info cannot be read are logged and skipped, while errors from
        /// listing a directory are not caught here.
        /// </summary>
        private void GetDirectorySize(string DirectoryPath)
        {
            //  we need to get sub directories first
            string[] subDirs = Directory.GetDirectories(DirectoryPath);
            // get all files
            string[] files = Directory.GetFiles(DirectoryPath);
            if (files != null && files.Count() > 0)
            {
                foreach (string name in files)
                {
                    try
                    {
                        FileInfo info = new FileInfo(name);
                        _fileSize += info.Length;
                    }
                    catch (Exception err)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", err.StackTrace, err.Message), LogMessager.LogMessageType.Error);
                    }
                }
            }
            // digging to sub directories if any.
            if (subDirs != null && subDirs.Count() > 0)
            {
                foreach (string name in subDirs)
                {
                    GetDirectorySize(name);
                }
            }
        }
        #endregion
    }

}
