/*
 * Collects a diagnostic report about the application, the Windows installation and a chosen
 * connected device, packs it into a zip archive in a temp folder, and passes it to a native mail
 * routine with a mailto fallback. The send command runs GetSendInfo, which first appends text
 * sections to the shared fileBuilder according to the check box flags. CreateFileAndCopyToFolder
 * then writes that text, copied log files and device database files into a LogFile staging folder,
 * zips the folder and deletes the staged copies. ZipList, ZipFileOutPut and IsCancel carry the
 * result of staging over to the mailing step, so sections must be built before staging, and
 * staging must finish before the mail step reads ZipFileOutPut. Report building, copying and
 * zipping run on the calling thread, while mailing runs on a new background thread.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections;
using System.Diagnostics;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using System.Management;
using Point=System.Windows.Point;
using System.Windows.Threading;
using System.Data.SQLite;
using System.Linq;

using ToolsHelper;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;
using ImobiePodLib.CPod;
using ImobiePodLib;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View.Window;
using ToolsHelper.RegisterInfo;
using System.Management.Instrumentation;
using PhoneCleanUI.ViewModel.Dialog;
using PhoneCleanUI.View.Dialog;
using PhoneCleanUI.Command;
using IpodFileSystem;

namespace PhoneCleanUI.ViewModel.ViewControlViewModel
{
    /// <summary>
    /// View model behind the report window. The window passes in its native handle, the main view
    /// model that supplies the device list, and the panel that receives the device check box.
    /// </summary>
    public class SendEmailViewModel : ViewModelBase
    {
        /// <summary>
        /// Panel whose CheckBox children stand for devices. CheckDevices and GetDeviceInfo read
        /// each box's IsChecked and Tag values, and ignore any child that is not a CheckBox.
        /// </summary>
        private StackPanel _devicesPanel;
        private bool _isSendLogFile = true;
        private bool _isSendSystemInfo = true;
        private bool _isEnabledDevicesList = false;
        /// <summary>
        /// Folder that holds logfile.zip after a staging run reaches the zip step. It keeps its
        /// value between sends, and the mail step builds the attachment path from it.
        /// </summary>
        private string _zipFileOutPut = "";
        private string _cbRunningContent = "";
        /// <summary>
        /// Full path of the last archive, for example the ZipFileOutPut folder joined with
        /// "logfile.zip".
        /// </summary>
        public string ZipPath = "";
        private string _cbSystemContent = "";
        private string _cbDeviceContent = "";
        private MainWindowViewModel _mainwindowvm;
        private SendEmailInfo _sendEmailInfo;
        private SendEmailWindow _sendEmailWindow;
        /// <summary>
        /// Report text shared by every Get...Info method. It is cleared at the start of each send
        /// and written to writeFile.txt during staging.
        /// </summary>
        StringBuilder fileBuilder = new StringBuilder();
        /// <summary>
        /// Paths of files placed in the staging folder. It is only checked for being non-empty
        /// before zipping; the archive itself is built from the folder's contents.
        /// </summary>
        List<string> ZipList = new List<string>();
        /// <summary>
        /// Native handle of the owning window, passed to ShellExecute as the parent window.
        /// </summary>
        private IntPtr _windowIntPtr = IntPtr.Zero;
        /// <summary>
        /// Set to true when staging finds no temp output folder, which makes GetSendInfo skip
        /// mailing.
        /// </summary>
        private bool IsCancel = false;
        
        /// <summary>
        /// Maps a BackUpFileEnum member name to the list of file names to copy from a device.
        /// ReadDBToFolder reloads it for each device.
        /// </summary>
        Dictionary<string, List<string>> BDFileDictionary;
        
        /// <summary>
        /// Label texts are formatted with the product name from SoftwareInfo. The device check box
        /// is added here, so the panel must already exist when the view model is built.
        /// </summary>
        public SendEmailViewModel(IntPtr windowIntPtr, MainWindowViewModel mainwindowvm, StackPanel DevicesPanel, SendEmailWindow sendEmail)
        {
            this._sendEmailInfo = new SendEmailInfo();
            this._windowIntPtr = windowIntPtr;
            this._devicesPanel = DevicesPanel;
            this._mainwindowvm = mainwindowvm;
            this._sendEmailWindow = sendEmail;

            SoftwareInfo softinfo = SoftwareInfo.getInstence();
            string appName = softinfo.ProductName;
            CbRunningContent = string.Format(LanguageResManager.GetResourceValue("SendEmail_CheckBox_RunningInfo"), appName);
            CbSystemContent = LanguageResManager.GetResourceValue("SendEmail_CheckBox_OperationSystem");
            CbDeviceContent = string.Format(LanguageResManager.GetResourceValue("SendEmail_CheckBox_DeviceSystem"), appName);
            CreateDeviesList();
        }

        /// <summary>
        /// Declared without CharSet, so the strings marshal as ANSI. nShowCmd 1 is SW_SHOWNORMAL.
        /// The returned instance handle signals failure with values of 32 or less, and the calls
        /// below do not read it.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, int nShowCmd);

        /// <summary>
        /// Native mail routine using the cdecl calling convention, taking address, subject, body
        /// text and attachment path. A true result ends the send; false switches to the mailto
        /// fallback.
        /// </summary>
        [DllImport("SendMail.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SendMail(
                                    string address, string subject, string head, string attach);

        #region Property


        /// <summary>
        /// Bound to the running-info check box. When true, GetSendInfo appends software details and
        /// staging copies the log files.
        /// </summary>
        public bool IsSendLogFile
        {
            get
            {
                return _isSendLogFile;
            }
            set
            {
               _isSendLogFile = value;
               base.OnPropertyChanged("IsSendLogFile");
            }
        }

        /// <summary>
        /// When true, GetSendInfo appends Windows and drive sections; both are written only for an
        /// administrator token.
        /// </summary>
        public bool IsSendSystemInfo
        {
            get
            {
                return _isSendSystemInfo;
            }
            set
            {
                _isSendSystemInfo = value;
                base.OnPropertyChanged("IsSendSystemInfo");
            }
        }

        /// <summary>
        /// Only stores the flag and raises the change notification.
        /// </summary>
        public bool IsEnabledDevicesList
        {
            get
            {
                return _isEnabledDevicesList;
            }
            set
            {
                _isEnabledDevicesList = value;
                base.OnPropertyChanged("IsEnabledDevicesList");
            }
        }

        /// <summary>
        /// The setter raises no change notification, so a binding to this property does not refresh
        /// when staging changes it.
        /// </summary>
        public string ZipFileOutPut
        {
            get
            {
                return _zipFileOutPut;
            }
            set
            {
                _zipFileOutPut = value;
            }
        }

        /// <summary>
        /// 显示运行信息
        /// </summary>
        public string CbRunningContent
        {
            get
            {
                return _cbRunningContent;
            }
            set { _cbRunningContent = value;
            base.OnPropertyChanged("CbRunningContent");
            }
        }
        /// <summary>
        /// 显示操作系统信息
        /// </summary>
        public string CbSystemContent
        {
            get
            {
                return _cbSystemContent;
            }
            set { _cbSystemContent = value;
            base.OnPropertyChanged("CbSystemContent");
            }
        }

        /// <summary>
        /// 显示设备信息
        /// </summary>
        public string CbDeviceContent
        {
            get
            {
                return _cbDeviceContent;
            }
            set { _cbDeviceContent = value;
            base.OnPropertyChanged("CbDeviceContent");
            }
        }
        #endregion

        #region Command

        ICommand _sendEmailCommand;
        /// <summary>
        /// Each read of the getter creates a new RelayCommand, and every execution of it runs a
        /// full send.
        /// </summary>
        public ICommand SendEmailCommand
        {
            get
            {
                return new RelayCommand((param) =>
                this.SendEmailToImobie()
                );
            }
            set
            {
                _sendEmailCommand = value;
            }
        }

        #endregion
        #region Event

        /// <summary>
        /// Offers at most one device, because only the first key in DeviceIDList is used. A check
        /// box is added only when CIPodManager resolves that key. The box starts checked and stores
        /// the key in Tag, which GetDeviceInfo later uses to find the device again. With a null or
        /// empty list, or an unknown key, the panel stays empty and CheckDevices returns false.
        /// </summary>
        private void CreateDeviesList()
        {
            if (_mainwindowvm.DeviceIDList != null)
            {
              string guidkey=  _mainwindowvm.DeviceIDList.Count> 0 ?_mainwindowvm.DeviceIDList[0]:"";
              if (!string.IsNullOrEmpty(guidkey))
              {
                  IPod ipod = CIPodManager.getInstence().GetCIPodByKey(guidkey);
                  if (ipod!=null)
                  {
                      CheckBox cb = new CheckBox();
                      cb.Margin = new Thickness(15, 10, 5, 0);
                      cb.Content = string.Format(LanguageResManager.GetResourceValue("SendEmail_CheckBox_DeviceSystem"), ipod.DeviceInfo.DeviceName);
                      cb.IsChecked = true;
                      cb.Tag = guidkey;
                      this._devicesPanel.Children.Add(cb); 
                  }
              }

            }
            
        }

        /// <summary>
        /// Clearing fileBuilder and IsCancel first makes each press start from an empty report, so
        /// sections from an earlier send are not repeated.
        /// </summary>
        private void SendEmailToImobie()
        {
            if (fileBuilder!=null)
            {
                fileBuilder.Clear();
            }
            this.IsCancel = false;
            GetSendInfo();

        }

        /// <summary>
        /// Builds the chosen report sections, stages and zips them, then mails the zip. When both
        /// flags are false and no device box is checked, the only result is the "least item"
        /// message.
        /// </summary>
        private void GetSendInfo()
        { 
            if (IsSendLogFile)
            {
                try
                {
                    // GetSoftWareInfo catches its own errors, so this try mainly guards
                    // GetiTunesLibInfo, which has no handler of its own.
                    GetSoftWareInfo();
                    GetiTunesLibInfo();
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                }
            }

            if (IsSendSystemInfo)
            {
                // Both calls append nothing unless IsAdministrator returns true.
                GetWindowInfo();
                GetDriveLetterFreeSpace();
            }

            if (IsSendLogFile ||
                IsSendSystemInfo || CheckDevices())
            {
                // Staging also runs when only a device is checked. In that case the text file
                // holds just the device section.
                CreateFileAndCopyToFolder();
            }

            if (IsSendLogFile || IsSendSystemInfo || CheckDevices())
            {
                // IsCancel is set by staging and is true when no temp folder could be found.
                if (!IsCancel)
                {
                    try
                    {
                        SoftwareInfo softinfo = SoftwareInfo.getInstence();
                        string subject = softinfo.ProgramBaseInfo.AppName + " LogFile";
                        // An empty ZipFileOutPut, as after a first send whose staging added
                        // nothing to ZipList, skips mailing without showing any message.
                        if (!string.IsNullOrEmpty(ZipFileOutPut))
                        {
                            // Matches the zip path built in CreateFileAndCopyToFolder. For
                            // example, the folder "...\LogFile" gives "...\LogFile\logfile.zip".
                            string pathzip = Path.Combine(ZipFileOutPut, "logfile.zip");

                            // The "{0}" slot in the resource text receives a CRLF line break.
                            string bodyContent = string.Format(LanguageResManager.GetResourceValue("SupportWindow_SendEmail_Success_body"), "\r\n");
                            // The lambda captures url-free locals (subject, bodyContent, pathzip)
                            // and reads the ZipFileOutPut field when it runs, not when the thread
                            // is created.
                            Thread t = new Thread(() => {
                              try
                              {
                                string url = LanguageResManager.GetResourceValue("logfile_url");
                                // A true result means the native routine handled the mail, so the
                                // fallback is skipped.
                                if(SendMail(url, subject, bodyContent, pathzip))
                                {
                                    return;
                                }
                                // The fallback swaps in the failure body text, again with CRLF in
                                // its slot.
                                bodyContent = string.Format(LanguageResManager.GetResourceValue("SupportWindow_SendEmail_Fail_body"), "\r\n");
                                // Produces a link of the form "mailto:<address>?subject=<app>
                                // LogFile&body=<text>", with subject and body inserted as they
                                // are.
                                string cmdParam = "mailto:" + url + "?" + "subject=" + subject + "&" + "body=" + bodyContent;
                                // ShellExecute returns a handle value rather than throwing. Failures
                                // inside the thread are logged by the thread's own catch block.
                                ShellExecute(_windowIntPtr, "open", cmdParam, pathzip, null, 1);
                                // Opens the output folder so the user can see where logfile.zip
                                // is.
                                if (!string.IsNullOrEmpty(ZipFileOutPut))
                                {
                                    ShellExecute(_windowIntPtr, "open", ZipFileOutPut, null, null, 1);
                                }
                              }
                              catch (Exception threadEx)
                              {
                                  LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", threadEx.StackTrace, threadEx.Message));
                              }
                            });
                            // Start returns at once and the thread is not joined, so GetSendInfo
                            // returns before mailing finishes.
                            t.Start();
                        }                        
                    }
                    catch (Exception ex)
                    {
                        // Shown for any exception raised before the thread starts, for example
                        // while reading SoftwareInfo or resource strings.
                        string noMailHanderMsg = LanguageResManager.GetResourceValue("Message_About_NoEmail");

                        ShowDialogMessage(noMailHanderMsg);
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                    }
                }
            }
            else
            {
                ShowDialogMessage(LanguageResManager.GetResourceValue("SupportWindow_LeastItem"));
            }
        }

        /// <summary>
        /// Shows a modal OK-only message. When a report window was given it becomes the owner, so
        /// the dialog blocks that window until closed.
        /// </summary>
        void ShowDialogMessage(string TipsText)
        {
            MessageViewModel msgViewModel = new MessageViewModel(TipsText, ButtonType.Ok);
            msgViewModel.MinBtnVisibility = Visibility.Hidden;
            MessageView msgView = new MessageView();
            if(_sendEmailWindow!=null)
            {
                msgView.Owner = _sendEmailWindow;
            }
            msgView.DataContext = msgViewModel;
            msgView.ShowDialog();
        }

        /// <summary>
        /// Returns true when at least one CheckBox in the panel is checked. A null panel, or a
        /// panel with no checked box, gives false.
        /// </summary>
        private bool CheckDevices()
        {
            List<CheckBox> CheckedDevices = new List<CheckBox>();
            if (this._devicesPanel != null)
            {
                UIElementCollection fontList = this._devicesPanel.Children;
                if (fontList != null && fontList.Count > 0)
                {
                    foreach (var item in fontList)
                    {
                        if (item is CheckBox)
                        {
                            CheckBox cb = item as CheckBox;
                            if (cb.IsChecked.Value)
                                CheckedDevices.Add(cb);
                        }
                    }
                }
                if (CheckedDevices != null && CheckedDevices.Count > 0)
                {
                    return true;
                }
                return false;
            }
            else { return false; }
        }

        /// <summary>
        /// Create file
        /// </summary>
        private void CreateFileAndCopyToFolder()
        {
            // The staging folder is "<roaming>\ErrorLog\LogFile" when the ErrorLog folder exists,
            // and "<app folder>\LogFile" otherwise. With an empty log path the method does nothing
            // at all, so ZipFileOutPut keeps any earlier value.
            string errorFloder = getErrorLogPath();
            string createFolderPath = "";
            if (!string.IsNullOrEmpty(errorFloder))
            {
                if (Directory.Exists(errorFloder))
                {
                    createFolderPath = Path.Combine(errorFloder, "LogFile");
                }
                else
                {
                    string AppFolderPath = AppDomain.CurrentDomain.BaseDirectory;
                    if (!string.IsNullOrEmpty(AppFolderPath))
                    {
                        createFolderPath = Path.Combine(AppFolderPath, "LogFile");
                    }
                }

                // Empties a leftover staging folder so that files from an earlier send do not end
                // up in this zip.
                CreateFolder(createFolderPath);
                // Must run before WriteInFile, because it appends the device section to
                // fileBuilder and copies database files into per-device subfolders.
                GetDeviceInfo(createFolderPath);
                string writePath = Path.Combine(createFolderPath, "writeFile.txt");
                // Writes the whole report text at this point; any section appended later would be
                // missing from the file.
                WriteInFile(writePath);
                // Logs are copied only when the running-info option is set. A system-only report
                // therefore zips just writeFile.txt and any device folders.
                if (IsSendLogFile)
                {
                    GetLogFile(createFolderPath);
                }

                try
                {
                    // ZipList normally holds at least writeFile.txt. If writing that file failed
                    // and no log was copied, zipping is skipped and IsCancel keeps its value.
                    if (ZipList != null && ZipList.Count > 0)
                    {
                       
                        // The output folder lives under the temp directory, outside the staging
                        // folder, so the cleanup below does not delete the zip.
                        ZipFileOutPut = GetTempFolderPath();
                        //获取TEMP环境变量字符串
                        if (!string.IsNullOrEmpty(ZipFileOutPut))
                        {
                            string zipFilePath = Path.Combine(ZipFileOutPut, "LogFile");
                            if (!Directory.Exists(zipFilePath))
                            {
                                Directory.CreateDirectory(zipFilePath);
                            }

                            // ZipFileOutPut now names the LogFile subfolder, for example
                            // "<TEMP>\<subfolder>\LogFile".
                            ZipFileOutPut = zipFilePath;
                            string zipPath = Path.Combine(zipFilePath, "logfile.zip");
                            // Removes any older archive first so each send produces a fresh
                            // logfile.zip.
                            if (File.Exists(zipPath))
                            {
                                File.Delete(zipPath);
                            }

                            // The file list comes from ZipClass.GetFiles on the staging folder
                            // rather than from ZipList. Nothing is zipped when GetFiles returns
                            // null or an empty array.
                            string[] zipFolderPath = ZipClass.GetFiles(createFolderPath);
                            if (zipFolderPath != null && zipFolderPath.Length > 0)
                            {
                                ZipClass.MakeZipFile(zipFolderPath, zipPath, 6, null, null);
                            }

                            // Set even when no archive was written because GetFiles returned
                            // nothing.
                            ZipPath = zipPath;

                            this.IsCancel = false;
                        }
                        else
                        {
                            // No temp folder was found, so GetSendInfo will skip mailing.
                            this.IsCancel = true;
                        }

                    }
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                }


                try
                {
                    //清空文件
                    string[] files = Directory.GetFiles(createFolderPath);
                    // The staging folder is removed in this order: its files, then its subfolders
                    // depth first, then the folder itself. Directory.Delete without the recursive
                    // flag fails on a non-empty folder, which is why this order is needed. Errors
                    // are logged, and any leftovers are cleared by CreateFolder on the next send.
                    string[] folders = Directory.GetDirectories(createFolderPath);
                    CleanFiles(files);
                    CleanFolder(folders);
                    if (Directory.Exists(createFolderPath))
                    {
                        Directory.Delete(createFolderPath);
                    }

                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                }
            }
        }

        /// <summary>
        /// Builds the output base from TEMP plus a fixed subfolder, creating it when missing. A
        /// missing TEMP variable makes the Hashtable indexer return null, so ToString throws and
        /// the catch clears the path. That triggers the fallback to a fixed folder under the user's
        /// documents. Returns "" when neither location is available.
        /// </summary>
        private string GetTempFolderPath()
        {
            string fPath = "";
            try
            {
                IDictionary envDictionarys = Environment.GetEnvironmentVariables();
                string TEMP = envDictionarys["TEMP"].ToString();
                fPath = Path.Combine(TEMP, "iMobie");
                if (!string.IsNullOrEmpty(fPath) && !Directory.Exists(fPath))
                {
                    Directory.CreateDirectory(fPath);
                }
            }
            catch (Exception ex)
            {

                // An empty result here triggers the documents-folder fallback below.
                fPath = "";
            }

            if (string.IsNullOrEmpty(fPath))
            {
                string p = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // If the documents folder does not exist, the method returns "", which makes
                // staging set IsCancel.
                if (Directory.Exists(p))
                {
                    string fpath = Path.Combine(p, "PhoneClean");

                    if (!Directory.Exists(fpath))
                    {
                        Directory.CreateDirectory(fpath);
                    }
                    fPath = fpath;
                }
            }

            return fPath;
        }
        /// <summary>
        /// Clean Files and floders
        /// </summary>
        /// <param name="files"></param>
        private void CleanFiles(string[] files)
        {
            // Deletes each listed file that still exists. A null or empty array does nothing, and
            // the first failed delete throws to the caller.
            if (files != null && files.Length > 0)
            {
                foreach (var filepath in files)
                {
                    if (File.Exists(filepath))
                    {
                        File.Delete(filepath);
                    }
                }
            }
        }

        /// <summary>
        /// Empties and deletes each folder recursively, files before subfolders, because
        /// Directory.Delete without the recursive flag needs an empty directory. For a folder "A"
        /// holding "A\b.txt" and "A\C\d.db", the order is b.txt, d.db, C, then A.
        /// </summary>
        private void CleanFolder(string[] folders)
        {
            if (folders != null && folders.Length > 0)
            {
                foreach (var folderpath in folders)
                {
                    string[] files = Directory.GetFiles(folderpath);
                    string[] directories = Directory.GetDirectories(folderpath);
                    if (files != null && files.Length > 0)
                    {
                        CleanFiles(files);
                    }
                    if (directories != null && directories.Length > 0)
                    {
                        CleanFolder(directories);
                    }

                    Directory.Delete(folderpath);
                }
            }
        }
        /// <summary>
        /// Checks whether the current Windows identity is in the built-in Administrators role,
        /// returning false on any exception. Under UAC, a non-elevated token of an admin account
        /// also gives false, which leaves the system sections empty.
        /// </summary>
        public bool IsAdministrator()
        {
            bool returnValue = false;
            try
            {
                System.Security.Principal.WindowsIdentity identity = System.Security.Principal.WindowsIdentity.GetCurrent();
                System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(identity);
                returnValue = principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
            }
            catch (System.Exception ex)
            {
                returnValue = false;
            }
            return returnValue;
        }
        /// <summary>
        /// Obtain Computer information
        /// </summary>
        private void GetWindowInfo()
        {
            try
            {
                if (IsAdministrator())
                {
                    // Reads product name, version, build, system root and registered owner from
                    // the HKLM "Windows NT\CurrentVersion" key. If OpenSubKey returns null, the
                    // first GetValue throws after the header line is already appended, and the
                    // exception is logged.
                    RegistryKey regist = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");

                    fileBuilder.Append("--------------------------------------System Info--------------------------------------\r\n");
                    fileBuilder.Append("System Name：" + regist.GetValue("ProductName") + "\r\n");
                    fileBuilder.Append("System Version：" + regist.GetValue("CurrentVersion") + "   " + regist.GetValue("CurrentBuildNumber") + "\r\n");
                    fileBuilder.Append("System Path：" + regist.GetValue("SystemRoot") + "\r\n");
                    fileBuilder.Append("System User：" + regist.GetValue("RegisteredOwner") + "\r\n");
                    // An AddressWidth of "64" yields the line "Windows 64"; an empty result yields
                    // "Windows ".
                    fileBuilder.Append("Windows " + Distinguish64or32System() + "\r\n");
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
        }


        /// <summary>
        /// system64bit
        /// </summary>
        /// <returns></returns>
        public string Distinguish64or32System()
        {
            // Queries WMI Win32_Processor.AddressWidth on the local machine. With several
            // processors the last one's value wins, and with none the result stays empty. Any
            // error returns an empty string after writing it to the console.
            try
            {
                string num = string.Empty;
                ConnectionOptions connOptions = new ConnectionOptions();
    
                ManagementScope scope = new ManagementScope(@"\\localhost", connOptions);
    
                ObjectQuery oq = new ObjectQuery("select AddressWidth from Win32_Processor");
    
                ManagementObjectSearcher mos = new ManagementObjectSearcher(scope, oq);
    
                ManagementObjectCollection moc = mos.Get();
    
                foreach (ManagementObject mo in moc)
                {
                    num = mo["AddressWidth"].ToString();
                }return num;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return string.Empty;
            }
        }


        /// <summary>
        /// Obtain DriveLetter Information
        /// </summary>
        private void GetDriveLetterFreeSpace()
        {
            try
            {
                if (IsAdministrator())
                {
                    // Lists each drive with its free space formatted by
                    // CommonTools.GetFileSizeString, passing 2 as its second argument. Each drive
                    // prints as its name, for example "C:\".
                    DriveInfo[] drives = DriveInfo.GetDrives();
                    if (drives != null && drives.Length > 0)
                    {
                        fileBuilder.Append("--------------------------------------User DriveLetter--------------------------------------\r\n");
                        foreach (var item in drives)
                        {
                            // AvailableFreeSpace throws IOException for a drive that is not ready.
                            // That exception is swallowed without logging, and because the try
                            // encloses the whole loop, drives after it are not listed.
                            fileBuilder.Append(item + " FreeSpace:" + PhoneCleanUI.Utilities.CommonTools.GetFileSizeString(item.AvailableFreeSpace, 2) + "\r\n");

                        }
                    }
                }
            }
            catch (IOException ex)
            {

            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            } 
        }
        /// <summary>
        /// Obtain SoftWare Information
        /// </summary>
        private void GetSoftWareInfo()
        {
            // Appends name, version, release time and registration state. When the config file
            // exists, it then appends every non-empty line of ConfigReg.ini from a config folder
            // under the roaming directory.
            try
            {
                fileBuilder.Append("--------------------------------------SoftWare Info--------------------------------------\r\n");
                SoftwareInfo softinfo = SoftwareInfo.getInstence();
                fileBuilder.Append("Product Name:" + softinfo.ProgramBaseInfo.AppName.ToString() + "\r\n");
                fileBuilder.Append("Product Version:" + softinfo.ProgramBaseInfo.AppVersion + "\r\n");
                fileBuilder.Append("Release Time:" + softinfo.ReleaseTime + "\r\n");
                fileBuilder.Append("IsRegister:" + softinfo.IsRegister + "\r\n");
                string configPath = Path.Combine(GetRoamingCatalogue(), @"iMobieConfig\ConfigReg.ini");
                if (File.Exists(configPath))
                {
                    List<string> configReg = GetConfigInfo(configPath);
                    if (configReg != null && configReg.Count >0 )
                    {
                        foreach (var item in configReg)
                        {
                            fileBuilder.Append(item + "\r\n");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }

        }

        private void GetiTunesLibInfo()
        {
            // Has no handler of its own; the try in GetSendInfo catches its errors.
            SoftwareInfo softinfo = SoftwareInfo.getInstence();
            fileBuilder.Append("iTunes Version:" + softinfo.SystemiTunesVersion + "\r\n");
        }

        /// <summary>
        /// Obtain all devices information
        /// </summary>
        private void GetDeviceInfo(string FolderPath)
        {
            // For each checked box, the Tag key finds the device, and its name, serial numbers and
            // family are appended, plus version and sync flag when IsIosDevice is set. Its
            // database files are then copied into a subfolder of FolderPath named after the
            // device. A null panel throws on Children, ending the section after its header, and
            // the error is logged.
            try
            {
                fileBuilder.Append("--------------------------------------Devices Info--------------------------------------\r\n");
                List<CheckBox> CheckedDevices = new List<CheckBox>();
                UIElementCollection fontList = this._devicesPanel.Children;
                if (fontList != null && fontList.Count > 0)
                {
                    foreach (var item in fontList)
                    {
                        if (item is CheckBox)
                        {
                            CheckBox cb = item as CheckBox;
                            if (cb.IsChecked.Value)
                                CheckedDevices.Add(cb);
                        }
                    }
                }
                if (CheckedDevices != null && CheckedDevices.Count() > 0)
                {
                    foreach (var item in CheckedDevices)
                    {
                        IPod ipod = CIPodManager.getInstence().GetCIPodByKey(item.Tag.ToString());
                        
                            if (ipod != null)
                            {
                                fileBuilder.Append("Device Name:" + ipod.DeviceInfo.DeviceName);
                                fileBuilder.Append("\r\n");
                                fileBuilder.Append("SerialNumber:" + ipod.DeviceInfo.SerialNumber);
                                fileBuilder.Append("\r\n");
                                fileBuilder.Append("SerialNumberForHashing:" + ipod.DeviceInfo.SerialNumberForHashing);
                                fileBuilder.Append("\r\n");
                                fileBuilder.Append("Family:" + ipod.DeviceInfo.Family);
                                fileBuilder.Append("\r\n");
                                if (ipod.DeviceInfo.IsIosDevice)
                                {
                                    fileBuilder.Append("Ios Version:" + ipod.DeviceInfo.Version);
                                    fileBuilder.Append("\r\n");
                                    fileBuilder.Append("AirSync:" + ipod.DeviceInfo.IsAirSync);
                                    fileBuilder.Append("\r\n");
                                }
                                // This line gets no line break of its own; the CRLF appended after
                                // each device ends it.
                                fileBuilder.Append("Jailbreaked:" + ipod.IsJailbreaked);

                                // Copies run per device while the report is still being built,
                                // before WriteInFile writes the text.
                                ReadDBToFolder(ipod, ipod.DeviceInfo.DeviceName, FolderPath);
                            }
                        
                        // Appended for every checked box, including one whose key no longer
                        // resolves to a device, which leaves a blank line.
                        fileBuilder.Append("\r\n");
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }


        }

        /// <summary>
        /// The folder is named after the device: dPath "...\LogFile" and name "Phone" give
        /// "...\LogFile\Phone". An existing folder has its top-level files deleted, while its
        /// subfolders remain. Four readers then copy their file groups, and each catches and logs
        /// its own errors, so one failing group does not stop the others.
        /// </summary>
        private void ReadDBToFolder(IPod ipod, string DeviceName, string dPath)
        {
            string DirectoryMusicFolderPath = Path.Combine(dPath, DeviceName);

            if (!Directory.Exists(DirectoryMusicFolderPath))
            {
                Directory.CreateDirectory(DirectoryMusicFolderPath);
            }
            else
            {
                string[] deviceFolderfiles = Directory.GetFiles(DirectoryMusicFolderPath);
                if (deviceFolderfiles != null && deviceFolderfiles.Length > 0)
                {
                    foreach (var deviceFolderfilePath in deviceFolderfiles)
                    {
                        if (File.Exists(deviceFolderfilePath))
                        {
                            File.Delete(deviceFolderfilePath);
                        }
                    }
                }
            }

            // Fetched again for each device, replacing the previous dictionary.
            BDFileDictionary = DBFileBackUp.getInstence().CreateFileNameDirectory();

            ReadiTunesCDBFile(ipod, DirectoryMusicFolderPath);
            ReadIOS5SqliteDB(ipod, DirectoryMusicFolderPath);
            ReadiTunesSD(ipod, DirectoryMusicFolderPath);
            ReadSqliteDB(ipod, DirectoryMusicFolderPath);
        }

        /// <summary>
        /// Copies this reader's group from the device folder formed by DriveLetter plus
        /// ITunesFolderPath, into the top level of the device folder. A dictionary key that is
        /// absent throws KeyNotFoundException, which is logged.
        /// </summary>
        private void ReadiTunesCDBFile(IPod ipod, string DirectoryFolderPath)
        {
            try
            {
                List<string> ITunesCDBfileList = BDFileDictionary[DBFileBackUp.BackUpFileEnum.iTunesCDBFile.ToString()];

                string mac_itunesFolderPath = Path.Combine(ipod.FileSystem.DriveLetter, ipod.FileSystem.ITunesFolderPath);
                if (ipod.FileSystem.DirectoryExists(mac_itunesFolderPath))
                {
                    CopyFileToPcFolder(ITunesCDBfileList, mac_itunesFolderPath, DirectoryFolderPath, ipod);
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
        }

        /// <summary>
        /// Same pattern for the IOS5SqliteDB group: same device source folder and same PC target.
        /// </summary>
        private void ReadIOS5SqliteDB(IPod ipod, string DirectoryFolderPath)
        {
            try
            {
                List<string> IOS5dbfileList = BDFileDictionary[DBFileBackUp.BackUpFileEnum.IOS5SqliteDB.ToString()];
                string mac_itunesFolderPath = Path.Combine(ipod.FileSystem.DriveLetter, ipod.FileSystem.ITunesFolderPath);
                if (ipod.FileSystem.DirectoryExists(mac_itunesFolderPath))
                {
                    CopyFileToPcFolder(IOS5dbfileList, mac_itunesFolderPath, DirectoryFolderPath, ipod);
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
        }

        /// <summary>
        /// Same pattern for the ArtworkDB group.
        /// </summary>
        private void ReadArtworkDB(IPod ipod, string DirectoryFolderPath)
        {
            try
            {
                List<string> ArtworkDBList = BDFileDictionary[DBFileBackUp.BackUpFileEnum.ArtworkDB.ToString()];
                string mac_itunesFolderPath = Path.Combine(ipod.FileSystem.DriveLetter, ipod.FileSystem.ITunesFolderPath);
                if (ipod.FileSystem.DirectoryExists(mac_itunesFolderPath))
                {
                    CopyFileToPcFolder(ArtworkDBList, mac_itunesFolderPath, DirectoryFolderPath, ipod);
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
        }

        /// <summary>
        /// Same pattern for the iTunesDB group.
        /// </summary>
        private void ReadiTunesDB(IPod ipod, string DirectoryFolderPath)
        {
            try
            {
                List<string> iTunesDBList = BDFileDictionary[DBFileBackUp.BackUpFileEnum.iTunesDB.ToString()];

                string mac_itunesFolderPath = Path.Combine(ipod.FileSystem.DriveLetter, ipod.FileSystem.ITunesFolderPath);
                if (ipod.FileSystem.DirectoryExists(mac_itunesFolderPath))
                {
                    CopyFileToPcFolder(iTunesDBList, mac_itunesFolderPath, DirectoryFolderPath, ipod);
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
        }

        /// <summary>
        /// Same pattern for the Ringtone group.
        /// </summary>
        private void ReadRingtone(IPod iPod, string DirectoryFolderPath)
        {
            try
            {
                List<string> RingtoneList = BDFileDictionary[DBFileBackUp.BackUpFileEnum.Ringtone.ToString()];

                string mac_itunesFolderPath = Path.Combine(iPod.FileSystem.DriveLetter, iPod.FileSystem.ITunesFolderPath);
                if (iPod.FileSystem.DirectoryExists(mac_itunesFolderPath))
                {
                    CopyFileToPcFolder(RingtoneList, mac_itunesFolderPath, DirectoryFolderPath, iPod);
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
        }

        /// <summary>
        /// Same pattern for the iTunesSD group.
        /// </summary>
        private void ReadiTunesSD(IPod iPod, string DirectoryFolderPath)
        {
            try
            {
                List<string> iTunesSDList = BDFileDictionary[DBFileBackUp.BackUpFileEnum.iTunesSD.ToString()];

                string mac_itunesFolderPath = Path.Combine(iPod.FileSystem.DriveLetter, iPod.FileSystem.ITunesFolderPath);
                if (iPod.FileSystem.DirectoryExists(mac_itunesFolderPath))
                {
                    CopyFileToPcFolder(iTunesSDList, mac_itunesFolderPath, DirectoryFolderPath, iPod);
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
        }

        /// <summary>
        /// Copies the SqliteDB group from a library subfolder nested in the device folder into a
        /// matching PC subfolder, which is created when missing. The library path is tested with
        /// DirectoryExists, so it is treated as a folder. Nothing is copied when it is absent.
        /// </summary>
        private void ReadSqliteDB(IPod iPod, string DirectoryFolderPath)
        {
            try
            {
                List<string> SqliteDBList = BDFileDictionary[DBFileBackUp.BackUpFileEnum.SqliteDB.ToString()];
                string mac_itunesFolderPath = Path.Combine(iPod.FileSystem.DriveLetter, iPod.FileSystem.ITunesFolderPath);
                if (iPod.FileSystem.DirectoryExists(mac_itunesFolderPath))
                {
                    string ItunesLibPath = Path.Combine(mac_itunesFolderPath, "iTunes Library.itlp");
                    if (iPod.FileSystem.DirectoryExists(ItunesLibPath))
                    {
                        string pc_ItunesLibPath = Path.Combine(DirectoryFolderPath, "iTunes Library.itlp");

                        if (!Directory.Exists(pc_ItunesLibPath))
                        {
                            Directory.CreateDirectory(pc_ItunesLibPath);
                        }

                        CopyFileToPcFolder(SqliteDBList, ItunesLibPath, pc_ItunesLibPath, iPod);
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
        }

        /// <summary>
        /// Reads from a Books folder at the device root instead of the folder the other readers
        /// use. The files go into a Books subfolder of the device folder.
        /// </summary>
        private void ReadiBooks(IPod iPod, string DirectoryFolderPath)
        {
            try
            {
                List<string> iBooksDBList = BDFileDictionary[DBFileBackUp.BackUpFileEnum.iBooksDB.ToString()];
                string mac_BooksFolderPath = Path.Combine(iPod.FileSystem.DriveLetter, "Books");
                if (iPod.FileSystem.DirectoryExists(mac_BooksFolderPath))
                {
                    string pc_BooksFolderPath = Path.Combine(DirectoryFolderPath, "Books");
                    if (!Directory.Exists(pc_BooksFolderPath))
                    {
                        Directory.CreateDirectory(pc_BooksFolderPath);
                    }

                    CopyFileToPcFolder(iBooksDBList, mac_BooksFolderPath, pc_BooksFolderPath, iPod);
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
        }

        /// <summary>
        /// Joins the same file name onto both folders: folderPath "F:\X" and name "a.db" map
        /// "F:\X\a.db" to "&lt;device folder&gt;\a.db". Missing and zero-length files are skipped.
        /// The try wraps the whole loop, so the first failed copy ends the rest of the list; a null
        /// list throws and is logged.
        /// </summary>
        private void CopyFileToPcFolder(List<string> fileNameList, string folderPath, string PcFolderPath, IPod iPod)
        {
            try
            {

                string deviceFilePath = "";
                string pcFilePath = "";
                foreach (string fileName in fileNameList)
                {
                    deviceFilePath = Path.Combine(folderPath, fileName);
                    pcFilePath = Path.Combine(PcFolderPath, fileName);
                    if (iPod.FileSystem.FileExists(deviceFilePath))
                    {
                        if (iPod.FileSystem.GetFileLength(deviceFilePath) > 0)
                        {
                            // The destination folder must already exist; every caller creates it
                            // before calling.
                            iPod.FileSystem.CopyFileFromDevice(deviceFilePath, pcFilePath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
        }

        /// <summary>
        /// Copy the log files into the folder
        /// </summary>
        private void GetLogFile(string FolderPath)
        {
            // Copies up to three files from the ErrorLog folder into the staging folder,
            // overwriting existing ones, and adds each copied target to ZipList. Missing source
            // files are skipped. The appInfo file is included only when ProgramAppName contains a
            // fixed product marker.
            try
            {
                if (!string.IsNullOrEmpty(FolderPath))
                {

                    string logFilePath = Path.Combine(getErrorLogPath(), "log_system.log");
                    string targetpath = Path.Combine(FolderPath, "log_system.log");
                    if (File.Exists(logFilePath))
                    {
                        File.Copy(logFilePath, @targetpath, true);
                        ZipList.Add(@targetpath);
                    }

                    string imobileLogfFilePath =Path.Combine(getErrorLogPath(), "imobiledevice.log");
                    string Imobiletargetpath = Path.Combine(FolderPath, "imobiledevice.log");
                    if (File.Exists(imobileLogfFilePath))
                    {
                        File.Copy(imobileLogfFilePath, @Imobiletargetpath, true);
                        ZipList.Add(@Imobiletargetpath);
                    }

                    if (!string.IsNullOrEmpty(SoftwareInfo.ProgramAppName) && SoftwareInfo.ProgramAppName.Contains("PhoneClean"))
                    {
                        string appfPath = Path.Combine(getErrorLogPath(), "appInfo");
                        string appinfopath = Path.Combine(FolderPath, "appInfo");
                        if (File.Exists(appfPath))
                        {
                            File.Copy(appfPath, appinfopath, true);
                            ZipList.Add(@appinfopath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
        }

        /// <summary>
        /// Returns null rather than an empty array when ZipList is null or empty.
        /// </summary>
        private string[] CreateZipArray()
        {
            string[] fileList = null;
            if (ZipList != null && ZipList.Count > 0)
            {
                fileList = ZipList.ToArray();
            }

            return fileList;
        }

        /// <summary>
        /// Obtain log file path
        /// </summary>
        /// <returns></returns>
        private string getErrorLogPath()
        {
            // Result is "<roaming>\ErrorLog", or "" when the roaming path is empty or the lookup
            // throws; callers treat "" as having no log location.
            string returnValue = "";
            try
            {
                returnValue= GetRoamingCatalogue();
                if (!string.IsNullOrEmpty(returnValue))
                {
                    returnValue = Path.Combine(returnValue, "ErrorLog");
                }
            }
            catch (Exception ex)
            {
                returnValue = "";
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
            return returnValue;

        }

        private string GetRoamingCatalogue()
        {
            //获取本地系统盘的路径C:\Users\用户名\appdata\Roaming
            string appDAta = ToolsHelper.Tool.CommonTools.GetAPPDATAPath();

            // Passes through whatever ToolsHelper's GetAPPDATAPath returns, including an empty
            // string.
            return appDAta;
        }
       
        /// <summary>
        /// Create folder
        /// </summary>
        /// <param name="FolderPath"></param>
        private void CreateFolder(string FolderPath)
        {
            // Ensures FolderPath exists and is empty. An existing folder has its files and
            // subfolders removed, and CreateDirectory on an existing path does nothing, so the
            // folder itself survives. Errors while emptying are logged and can leave old files
            // that then enter the next zip.
            if (!Directory.Exists(FolderPath))
            {
                Directory.CreateDirectory(FolderPath);
            }
            else
            {
                try
                {
                    //清空文件
                    string[] files = Directory.GetFiles(FolderPath);
                    string[] folders = Directory.GetDirectories(FolderPath);
                    CleanFiles(files);
                    CleanFolder(folders);
                    Directory.CreateDirectory(FolderPath);
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                }

            }
        }

        /// <summary>
        /// Write information into file
        /// </summary>
        /// <param name="writePath"></param>
        private void WriteInFile(string writePath)
        {
            // Replaces any earlier file with the current report text plus one extra line break
            // from WriteLine, then records the path in ZipList. StreamWriter with append set to
            // false writes UTF-8 without a byte order mark. The file is written even when
            // fileBuilder is empty.
            try
            {
                if (fileBuilder != null)
                {
                    if (!string.IsNullOrEmpty(writePath))
                    {
                        if (File.Exists(writePath))
                        {
                            File.Delete(writePath);
                        }
                        string writeInInfomaiton = fileBuilder.ToString();
                        StreamWriter writer = new StreamWriter(writePath, false);
                        writer.WriteLine(writeInInfomaiton);
                        writer.Close();
                        ZipList.Add(writePath);
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
        }

        /// <summary>
        /// Returns the file's lines in order, skipping lines that equal "" but keeping
        /// whitespace-only ones. A missing file gives an empty list, and a read error keeps the
        /// lines read so far; the result is never null.
        /// </summary>
        private List<string> GetConfigInfo(string configPath)
        {
            List<string> configRegList = new List<string>();
            try
            {
                if (File.Exists(configPath))
                {
                    StreamReader reader = new StreamReader(configPath);
                    string LineInfo = "";
                    while (LineInfo != null)
                    {
                        LineInfo = reader.ReadLine();
                        if (LineInfo != null && !LineInfo.Equals(""))
                        {
                            configRegList.Add(LineInfo);
                        }
                    }

                    reader.Close();
                }

            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
            return configRegList;
        }

        #endregion
    }
}
