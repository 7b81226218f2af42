/*
 * Code-behind for the main window: it sets the localized title, fills the language menu from the
 * Language folder, and handles the header, menu and close events. Once content has rendered, it
 * passes the window handle to the view model, shows any service or passcode tips, and starts a
 * worker thread. That thread loads the trigger list, sends the news or reinstall step back to the
 * UI thread, then starts the automatic update check. Switching language swaps the culture
 * dictionaries and refreshes text set in code on the visible page. Closing stops device listening,
 * runs exit triggers, kills matching processes and shuts the application down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using PhoneCleanUI.Controls;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View.Dialog;
using PhoneCleanUI.View.ViewControl;
using PhoneCleanUI.View.Window;
using PhoneCleanUI.ViewModel;
using PhoneCleanUI.ViewModel.Dialog;
using PhoneCleanUI.ViewModel.ViewControlViewModel;
using MessageViewModel = PhoneCleanUI.ViewModel.Dialog.MessageViewModel;
using ToolsHelper.Tool;
using ToolsHelper.RegisterInfo;
using PhoneCleanUI.Model;
using CalrivioPodLib;
using CommonTools = PhoneCleanUI.Utilities.CommonTools;

namespace PhoneCleanUI.View
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {

        public DowniTunesType downiTunes;
        /// <summary>
        /// Set outside this class before rendering; when true, OnContentRendered shows the failure
        /// tips with the message field.
        /// </summary>
        public bool IsPassCode = false;
        /// <summary>
        /// When true, OnContentRendered shows the service tips once content has rendered.
        /// </summary>
        public bool IsService = false;
        /// <summary>
        /// Set to true whenever OnContentRendered shows either the service tips or the passcode
        /// tips.
        /// </summary>
        public bool IsLoadWindow = false;
        /// <summary>
        /// Written by the worker thread in AntoPromptInfo and read by OpenNewsWindow, which is
        /// invoked only after the write, so the value it sees is current.
        /// </summary>
        public UpdateStatueEnum updateStatue;
        public MainWindow()
        {
            InitializeComponent();

            // The title comes from the current language resources.
            string title = LanguageResManager.GetResourceValue("Window_Title");

            this.Title = title;                                  
        }

        /// <summary>
        /// The title names the edition, which changes once the program is registered.
        /// </summary>
        public void SetWindowTitle()
        {
            this.Title = ToolsHelpeView.GetWindowTitle();
        }

        protected override void OnContentRendered(EventArgs e)
        {
            // Runs after rendering, when the native handle exists, so the view model receives a
            // real window handle.
            MainWindowViewModel mainWindowVM = DataContext as MainWindowViewModel;
            if (mainWindowVM != null)
            {
                IntPtr mwPtr = new WindowInteropHelper(this).Handle;
                mainWindowVM.WindowIntPtr = mwPtr;

                
                {
                    // Both checks are independent, so when both flags are set both tips are shown,
                    // service tips first.
                    if (IsService)
                    {
                        IsLoadWindow = true;
                        mainWindowVM.ShowServiceTips();                    
                    }
                    if (IsPassCode)
                    {
                        IsLoadWindow = true;
                        mainWindowVM.ShowFailTipsInfo(message);                    
                    }
                }
                // Started last, so the tips above are already queued before the background trigger
                // and update work begins.
                AntoPromptInfo(mainWindowVM);         
            }
            
        }

       

        #region Language Menu

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel mainWindowVM = DataContext as MainWindowViewModel;
            if (mainWindowVM != null)
            {
               // The menu is built before checking so that CheckLangMenuItem has items to compare
               // against the current culture.
               LoadLanguageMenu();  
               CheckLangMenuItem();
            }
        }

        private void AntoPromptInfo(MainWindowViewModel MainWindowVm)
        {

            // A plain thread keeps the trigger list load and the update check off the UI thread.
            Thread thread = new Thread(new ThreadStart(() =>
            {
               

                SingletonInfomer info = SingletonInfomer.CreateInstence();
                // The status must be stored before OpenNewsWindow runs, because that method
                // branches on it.
                updateStatue = info.CreateTriggerList();
                

                // Invoke blocks the worker until OpenNewsWindow returns, so the update check below
                // starts only after the news or reinstall step is finished.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {

                    OpenNewsWindow();
                }));

                // Runs on the worker thread, after the UI work above.
                MainWindowVm.AutoCheckUpdateInfo();
            }));

            thread.Start();
        }

        private void LoadLanguageMenu()
        {
            // Maps a menu tag (the file name without ".xaml") to the full file path; Add throws if
            // two files reduce to the same tag.
            Dictionary<string, string> fileNames = new Dictionary<string, string>();

            string baseFilePath = AppDomain.CurrentDomain.BaseDirectory;
            if (!string.IsNullOrEmpty(baseFilePath))
            {
                string languageCatalogue = Path.Combine(baseFilePath, "Language");
                if (Directory.Exists(languageCatalogue))
                {
                    string[] files = Directory.GetFiles(languageCatalogue);
                    if (files != null && files.Count() > 0)
                    {
                        fileNames.Clear();

                        foreach (string fileName in files)
                        {
                            string tagName = Path.GetFileName(fileName);
                            if (!string.IsNullOrEmpty(tagName))
                            {
                                // Replace removes every ".xaml" in the name, so "zh-CN.xaml"
                                // becomes the tag "zh-CN".
                                tagName = tagName.Replace(".xaml", "");
                            }
                            fileNames.Add(tagName, fileName);
                        }
                    }
                }
            }

            if (fileNames.Count > 0)
            {
                foreach (KeyValuePair<string, string> fileName in fileNames)
                {
                    string tagName = fileName.Key;

                    MenuItem menuItem = new MenuItem();

                    // For example, tag "fr-FR" gets the French header resource, while "en-US" has
                    // no case below and is shown as "en-US".
                    menuItem.Header = LoadMenuHeadResource(tagName);
                    // The tag is the culture string that LanguageMenuItem_Click passes to
                    // UpdateCulture and that CheckLangMenuItem compares with the current culture.
                    menuItem.Tag = tagName;
                    menuItem.Height = 25;
                    menuItem.Padding = new Thickness(0, 5, 0, 0);
                    menuItem.Click += LanguageMenuItem_Click;

                    this.LangMenu.Items.Add(menuItem);
                }
            }

        }

        /// <summary>
        /// Maps a culture tag to its localized display name, falling back to the tag itself for
        /// cultures without a case.
        /// </summary>
        private string LoadMenuHeadResource(string tagName)
        {
            string resultValue = "";
            switch (tagName)
            {
                case "ja-JP":
                    resultValue = LanguageResManager.GetResourceValue("SettingMenu_Lang_Japanese");
                    break;
                case "zh-CN":
                    resultValue = LanguageResManager.GetResourceValue("SettingMenu_Lang_Chinese");
                    break;
                case "fr-FR":
                    resultValue = LanguageResManager.GetResourceValue("SettingMenu_Lang_French");
                    break;
                case "de-DE":
                    resultValue = LanguageResManager.GetResourceValue("SettingMenu_Lang_German");
                    break;
                case "it-IT":
                    resultValue = LanguageResManager.GetResourceValue("SettingMenu_Lang_Italian");
                    break;
                case "pt-PT":
                    resultValue = LanguageResManager.GetResourceValue("SettingMenu_Lang_Portuguese");
                    break;
                case "es-ES":
                    resultValue = LanguageResManager.GetResourceValue("SettingMenu_Lang_Spanish");
                    break;

                default:
                    resultValue = tagName;
                    break;
            }
            return resultValue;

        }        
        #endregion

        /// <summary>
        /// Passed to ShowFailTipsInfo when IsPassCode is set.
        /// </summary>
        public string message = "";



        #region OpenNewsInfo
        /// <summary>
        /// Invoked on the UI thread from the AntoPromptInfo worker, after updateStatue has been
        /// set; statuses other than the two handled leave the window as it is.
        /// </summary>
        public void OpenNewsWindow()
        {
            MainWindowViewModel MainWindowVm = DataContext as MainWindowViewModel;
            
            if (MainWindowVm != null)
            {
                // When the news list was downloaded, the startup trigger window is loaded and the
                // reinstall prompt below is skipped.
                if (updateStatue == UpdateStatueEnum.Success)
                {
                    SingletonInfomer infomer = SingletonInfomer.CreateInstence();
                    infomer.ControlWindowLoadMode(TriggerOccasion.OnStartup, true);
                    return;
                }

                // This status means the reinstall prompt is shown; whatever the user answers, the
                // application shuts down afterwards.
                if (updateStatue == UpdateStatueEnum.NoDownLoadDLL)
                {
                    Dispatcher dp = Application.Current.Dispatcher;
                    Action action = () =>
                    {
                        string restxt = LanguageResManager.GetResourceValue("Message_Reinstall");
                        MessageViewModel messageViewModel = new MessageViewModel(restxt, ButtonType.OkCancel);

                        MessageView messageView = new MessageView
                        {
                            DataContext = messageViewModel,
                            Owner = this
                        };


                        messageView.ShowDialog();

                        // OK opens the download page before shutdown; Cancel only shuts down.
                        if (messageViewModel.DiaResult.Value)
                        {
                            string downPath = LanguageResManager.GetResourceValue("Download_Url");
                            CommonTools.OpenWebPage(downPath);
                        }
                        Application.Current.Shutdown();
                    };

                    // This method already runs on the dispatcher thread, so Invoke runs the action
                    // at once and the dialog blocks here.
                    dp.Invoke(action);
                }
            }
        }

        #endregion

        #region Mouse

        private void HeadPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            object obj = e.OriginalSource;

            // Clicks on images or grids in the header are left to those elements; only clicks on
            // other parts of the header start a window drag.
            if (!(obj is Image) && !(obj is Grid))
            {

                this.DragMove();
            }
        }

        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MenuImg_Click(object sender, RoutedEventArgs e)
        {
            // The menu opens below the menu image at width 170; a right click closes it again and
            // collapses the width to 0.
            MenuItmes.IsOpen = true;
            MenuItmes.PlacementTarget = this.MenuImg;
            MenuItmes.Placement = PlacementMode.Bottom;
            MenuItmes.Width = 170;
        }

        private void MenuImg_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            MenuItmes.IsOpen = false;
            MenuItmes.Width = 0;
        }

        private void menu_about_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow aboutWindow = new AboutWindow()
            {
                Owner = this
            };
            aboutWindow.ShowDialog();
        }

        private void menu_contactUs_Click(object sender, RoutedEventArgs e)
        {
        }

        private void menu_Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void menu_home_Click(object sender, RoutedEventArgs e)
        {
            SoftwareInfo.getInstence();

            string urlPath = LanguageResManager.GetResourceValue("Home_Url");
            
            CommonTools.OpenWebPage(urlPath);
        }

        private void menu_support_Click(object sender, RoutedEventArgs e)
        {
            SoftwareInfo.getInstence();

            string urlPath = LanguageResManager.GetResourceValue("Guid_Url");
            CommonTools.OpenWebPage(urlPath);
        }

        private void menu_facebook_Click(object sender, RoutedEventArgs e)
        {
            string faceBookUrl = LanguageResManager.GetResourceValue("Facebook_Url");
            CommonTools.OpenWebPage(faceBookUrl);
        }

        private void menu_Email_Click(object sender, RoutedEventArgs e)
        {

            MainWindowViewModel mainWindowViewModel = DataContext as MainWindowViewModel;
            if (mainWindowViewModel != null)
            {
                SendEmailWindow sendEmailWindow = new SendEmailWindow();
                IntPtr mwPtr = new WindowInteropHelper(sendEmailWindow).Handle;
                // The email view model gets this window's view model and the email window's device
                // panel, so it can work with the connected devices.
                SendEmailViewModel sendEmailViewModel = new SendEmailViewModel(mwPtr, mainWindowViewModel, sendEmailWindow.DevicePanel, sendEmailWindow);
                sendEmailWindow.DataContext = sendEmailViewModel;
                sendEmailWindow.Owner = this;
                sendEmailWindow.ShowDialog();
            }

        }

        private void menu_update_Click(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel mainWindowViewModel = DataContext as MainWindowViewModel;
            if (mainWindowViewModel != null)
            {
                // The same view model also runs the automatic check from AntoPromptInfo; this is
                // the user-triggered variant.
                mainWindowViewModel.ManualCheckUpdateInfo();
            }
        }


        /// <summary>
        /// 取消选中所有语言菜单项
        /// </summary>
        private void UncheckAllLangMenuItem()
        {
            foreach (MenuItem item in LangMenu.Items)
            {
                item.IsChecked = false;
            }
        }

        private void CheckLangMenuItem()
        {
            foreach (MenuItem item in LangMenu.Items)
            {
                // Only the item whose tag equals the current culture string is checked; if none
                // match, no item is checked.
                if (item.Tag.ToString().Equals(LanguageResManager.Culture))
                {
                    item.IsChecked = true;
                }
            }
        }
        /// <summary>
        /// The order matters: old culture dictionaries are removed, the new culture is loaded,
        /// code-set text is refreshed, and the language notice is checked last.
        /// </summary>
        private void LanguageMenuItem_Click(object sender, RoutedEventArgs e)
        {
            UncheckAllLangMenuItem();

            MenuItem menuItem = sender as MenuItem;
            menuItem.IsChecked = true;

            string currCulture = menuItem.Tag.ToString();

            List<ResourceDictionary> removeResDicList = new List<ResourceDictionary>();

            // Dictionaries are collected first and removed in a second loop, because removing from
            // MergedDictionaries while enumerating it would throw.
            foreach (ResourceDictionary resDic in Application.Current.Resources.MergedDictionaries)
            {
                // Culture dictionaries are told apart by a hyphen in their source, as in
                // "de-DE.xaml"; any other dictionary whose source has a hyphen is removed as well.
                if (resDic.Source.OriginalString.Contains("-"))
                {
                    removeResDicList.Add(resDic);
                }
            }

            foreach (ResourceDictionary resDic in removeResDicList)
            {
                try
                {
                    Application.Current.Resources.MergedDictionaries.Remove(resDic);
                }
                catch { }
            }


            LanguageResManager.UpdateCulture(currCulture);

            // Text set from code does not follow the resource swap, so the visible page is
            // refreshed by hand.
            ReLoadDate();

            CheckCurrCulture(currCulture);
        }

        /// <summary>
        /// May show the language notice for any culture except en-US, ja-JP and zh-CN; the choice
        /// to stop showing it is kept in ConfigReg.ini in the roaming directory.
        /// </summary>
        private void CheckCurrCulture(string cultureStr)
        {
            string roamingDir = CommonTools.GetRoamingCatalogue();

            string logPath = "";
            if (!string.IsNullOrEmpty(roamingDir))
            {
                // If the roaming directory is empty, logPath stays empty, the file check fails,
                // and no notice is shown.
                logPath = System.IO.Path.Combine(roamingDir, @"calriVioConfig\ConfigReg.ini");
            }

            if (cultureStr != "en-US" && cultureStr != "ja-JP" && cultureStr != "zh-CN")
            {
                bool resultValue = CheckShowDailogBox(cultureStr, logPath);
                if (resultValue)
                {
                    DailogBoxTips(logPath, cultureStr);
                }
            }
        }

        /// <summary>
        /// Shows the language notice with its "don't show again" box visible; when the box is
        /// ticked, writes "true" under Lang_Culture in the app's section of the config file, but
        /// only if that file already exists.
        /// </summary>
        private void DailogBoxTips(string configPath, string cultureStr)
        {
                InformLangView informLangView = new InformLangView();
                informLangView.ckbTips.Visibility = System.Windows.Visibility.Visible;
                informLangView.Owner = this;
                informLangView.ShowDialog();
                if (informLangView.ckbTips.IsChecked.Value)
                {
                    if (File.Exists(configPath))
                    {
                        SoftwareInfo softInfo = SoftwareInfo.getInstence();
                        string appName = softInfo.ProgramBaseInfo.AppName.ToString();
                        string KeyName = string.Format("Lang_{0}", "Culture");
                        
                        Win32API.WritePrivateProfileString(appName, KeyName, "true", configPath);
                        
                    }

                }
        }


        /// <summary>
        /// Returns true only when the config file exists and its Lang_Culture value is not "true".
        /// For example: file missing gives false; key absent or empty gives true; value "false"
        /// gives true; value "true" gives false.
        /// </summary>
        private bool CheckShowDailogBox(string cultureStr, string configPath)
        {
            bool resultValue = false;


            SoftwareInfo softInfo = SoftwareInfo.getInstence();
            string appName = softInfo.ProgramBaseInfo.AppName.ToString();

            StringBuilder buff = new StringBuilder(400);
            if (File.Exists(configPath))
            {
                string KeyName = string.Format("Lang_{0}", "Culture");
                // The StringBuilder capacity matches the declared buffer size of 400 characters.
                Win32API.GetPrivateProfileString(appName, KeyName, null, buff, 400, configPath);
                if (buff != null && !string.IsNullOrEmpty(buff.ToString()))
                {
                    if (buff.ToString() == "true")
                    {
                        resultValue = false;
                    }
                    else
                    {
                        resultValue = true;
                    }
                }
                else
                {
                    resultValue = true;
                }
            }

            return resultValue;
        }



        /// <summary>
        /// Works out which page is visible from how far ViewControlPanel has slid left in steps of
        /// NotConnectionBorder's width. With a width of 800, a left margin of -800 is the device
        /// page and -1600 is the scan or result page; the checks use exact double equality.
        /// </summary>
        private void ReLoadDate()
        {
            double controlLeft = ViewControlPanel.Margin.Left;
            double widthOffset = NotConnectionBorder.Width;
            bool isCurrResult = MainWindowManager.CreateInstence().IsCurrResult;
            if (controlLeft == -widthOffset)
            {
                DeviceOptionsViewModel deviceOptionsViewModel = deviceControl.Content as DeviceOptionsViewModel;
                if (deviceOptionsViewModel != null)
                {
                    deviceOptionsViewModel.LoadCapacityInfo();
                    deviceOptionsViewModel.deviceOptionsView.LoadRemarkInfo(deviceOptionsViewModel);
                }
            }
            else if (controlLeft == -widthOffset * 2 && !isCurrResult)
            {
                ScanProgressViewModel scanProgressViewModel = scanControl.Content as ScanProgressViewModel;
                // Only a scan page that already has items needs relabeling.
                if (scanProgressViewModel != null && scanProgressViewModel.ScanListCollection != null && scanProgressViewModel.ScanListCollection.Count > 0)
                {
                    string s = "ScanProgress_State_{0}";
                    string keyName = "";

                    // Declared outside the loop, so an item whose type matches none of the
                    // branches reuses the previous item's key, or the empty key for the first
                    // item.
                    string s1 = "";
                    foreach (ScanListViewModel item in scanProgressViewModel.ScanListCollection)
                    {
                        if (item.ScanFileType == ScanFileType.Tmp)
                        {
                            s1 = "DeviceOptions_DeviceBaseInfo_ListFirstName";
                        }
                        else if (item.ScanFileType == ScanFileType.Caches)
                        {
                            s1 = "DeviceOptions_DeviceBaseInfo_ListSecondName";

                        }
                        else if (item.ScanFileType == ScanFileType.Cookies)
                        {
                            s1 = "DeviceOptions_DeviceBaseInfo_ListThirdName";

                        }
                        else if (item.ScanFileType == ScanFileType.Media)
                        {
                            s1 = "DeviceOptions_DeviceBaseInfo_ListFourthName";

                        }
                        item.ScanName = LanguageResManager.GetResourceValue(s1);
                        // The size text is rebuilt with two decimals so its format follows the new
                        // culture.
                        item.ScanFileSizeString = CommonTools.GetFileSizeString(item.ScanFileSize, 2);

                        // For example, a ScanType named Done gives the key
                        // "ScanProgress_State_Done".
                        keyName = string.Format(s, item.ScanType.ToString());
                        item.StatusContent = LanguageResManager.GetResourceValue(keyName);
                    }
                    // Recomputes the total junk size after the items have been relabeled.
                    scanProgressViewModel.ComputeJunkFileSize();
                }
            }
            else if (controlLeft == -widthOffset * 2)
            {
                if (isCurrResult)
                {
                    CleanResultView crView = MainWindowManager.CreateInstence().CleanResultObj;
                    if (crView != null)
                    {
                        if (crView.wbo != null)
                        {
                            // Each member of the result view that is set is asked to recompute its
                            // size and location after the language change.
                            crView.wbo.OnSizeLocationChanged();
                        }

                        if (crView.fbwbo != null)
                        {
                            crView.fbwbo.OnSizeLocationChanged();
                        }
                    }
                }
            }
        }


        #endregion Mouse

        #region LostFocus

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // An inactive window gets a smaller shadow blur (8) than an active one (13), so focus
            // is visible at the border.
            DropShadowEffect shadowEffect = new DropShadowEffect();
            shadowEffect.Color = System.Windows.Media.Colors.Black;
            shadowEffect.BlurRadius = 8;
            shadowEffect.ShadowDepth = 0;
            MainPanel.Effect = shadowEffect;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            DropShadowEffect shadowEffect = new DropShadowEffect();
            shadowEffect.Color = System.Windows.Media.Colors.Black;
            shadowEffect.BlurRadius = 13;
            shadowEffect.ShadowDepth = 0;
            MainPanel.Effect = shadowEffect;
        }
        #endregion

        #region ExitApp


        /// <summary>
        /// Ejects only the first device in DeviceIDList; when the list is empty, nothing happens.
        /// </summary>
        public void SwitchToBack()
        {
            MainWindowViewModel viewModel = DataContext as MainWindowViewModel;

            if (viewModel.DeviceIDList.Count > 0)
            {
                string deviceId = viewModel.DeviceIDList[0];
                viewModel.EjectDevices(deviceId);
            }

        }

        /// <summary>
        /// Any exception during shutdown is swallowed, so a failure in one step skips the steps
        /// after it but never cancels the close.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                MainWindowViewModel viewModel = DataContext as MainWindowViewModel;
                if (viewModel != null && viewModel.IsConnDevice)
                {
                    // Device change listening is stopped only when the view model reports a
                    // connected device.
                    CalrivioPodLib.Device.StopListeningForDeviceChanges();
                }

                SingletonInfomer infomer = SingletonInfomer.CreateInstence();

                // Exit trigger windows run only when the startup trigger list loaded successfully,
                // matching the check in OpenNewsWindow.
                if (infomer.StatueEnum == UpdateStatueEnum.Success)
                {
                    infomer.ControlWindowLoadMode(TriggerOccasion.OnExit, true);
                }

                Process[] pCollection = Process.GetProcesses();
                foreach (Process process in pCollection)
                {
                    // Names are lowercased before comparison, so any process whose name matches
                    // either string in any letter case is killed.
                    if (process.ProcessName.ToString().ToLower() == "phoneclean" || process.ProcessName.ToString().ToLower() == "phoneclean.vshost")
                    {
                        process.Kill();
                    }
                }

                // Shuts down explicitly so the application ends even when other windows are still
                // open.
                Application.Current.Shutdown();
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }



}
