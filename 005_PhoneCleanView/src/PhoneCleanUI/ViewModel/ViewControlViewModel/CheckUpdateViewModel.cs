/*
 * Drives the update dialog. QuerySoftWareUpate asks the AutoUpdate service for the server's
 * UpdateInfo and turns the outcome into the tips text, three numeric button values, the
 * release-detail list and the link that Update Now opens. AutoGetSoftwareUpdateInfo builds the
 * UpdateView on the UI thread, queries on the calling thread and shows the dialog modally only
 * when the query reports an update; after a mandatory one it shuts the application down.
 * ManualGetSoftwareUpdateInfo queries on a worker thread, then chains three storyboards: fade the
 * loading text, resize MainPanel, slide the content in. Skip stores the offered version in user
 * settings so later automatic checks stay silent for it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;

using PhoneCleanUI.Command;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.Properties;
using PhoneCleanUI.Model;
using PhoneCleanUI.View;
using PhoneCleanUI.View.Window;
using System.IO;
using ToolsHelper.RegisterInfo;
using System.Windows.Threading;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;
using System.Threading;
using System.Collections.ObjectModel;
using CommonTools = PhoneCleanUI.Utilities.CommonTools;
using UpdateDetailViewModel = PhoneClean.ViewModel.UpdateDetailViewModel;

namespace PhoneCleanUI.ViewModel.ViewControlViewModel
{
    /// <summary>
    /// Update module ViewModel
    /// </summary>
    public class CheckUpdateViewModel : ViewModelBase
    {
        #region Field
        /// <summary>
        /// Outcome of the last server query, written through the out parameter in
        /// QueryServerUpdateInfo and read by QuerySoftWareUpate to pick a branch.
        /// </summary>
        private UpdateStatueEnum result;
        /// <summary>
        /// Address opened by Update Now: filled from UpdateInfo.UpdateURI, emptied by
        /// ClearUpdateInfo, and replaced by the Download_Url resource if still empty when clicked.
        /// </summary>
        private string linkwebhttp = "";

        /// <summary>
        /// Update tips Visibility field
        /// </summary>
        private Visibility _updateTipsVisPanel = Visibility.Collapsed;

        /// <summary>
        /// Update load Visibility field
        /// </summary>
        private Visibility _updateLoadVisPanel;

        /// <summary>
        /// Text object
        /// </summary>
        private TextBlock _txtTips;

        /// <summary>
        /// The collection list of update version
        /// </summary>
        private ObservableCollection<UpdateDetailViewModel> _upgradeDetailViewList = new ObservableCollection<UpdateDetailViewModel>();

        /// <summary>
        /// Update tips content
        /// </summary>
        private string _initialTips;

        /// <summary>
        /// The update button field
        /// </summary>
        private double _updateNowBtnVisibility;

        /// <summary>
        /// The skip button field
        /// </summary>
        private double _updateSkipBtnVisibility;

        /// <summary>
        /// The remind future button field
        /// </summary>
        private double _updateRemindBtnVisibility;

        /// <summary>
        /// Tips Visibility field
        /// </summary>
        private Visibility _upgradeinitialTips;

        /// <summary>
        /// ListView Visibility field
        /// </summary>
        private Visibility _upgradeListView;

        /// <summary>
        /// Current version field
        /// </summary>
        private string _currversion;

        /// <summary>
        /// Release time field
        /// </summary>
        private string _currReleaseDate;

        /// <summary>
        /// New version field
        /// </summary>
        private string _newVersion;

        /// <summary>
        /// Update image path field
        /// </summary>
        private string _updateImagePath;

        /// <summary>
        /// The Update Now event command field
        /// </summary>
        private ICommand _updateNowCommand;

        /// <summary>
        /// The Remind event command field
        /// </summary>
        private ICommand _remindCommand;

        /// <summary>
        /// The Skip event command field
        /// </summary>
        private ICommand _skipCommand;

        /// <summary>
        /// Close button event command field
        /// </summary>
        private ICommand _closeCommand;

        /// <summary>
        /// Tips height field
        /// </summary>
        private double tipsHeight;

        /// <summary>
        /// Update window
        /// </summary>
        public UpdateView updateFrm;

        /// <summary>
        /// Whether must update
        /// </summary>
        public bool IsMustUpdate = false;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the CheckUpdateViewModel class.
        /// </summary>
        public CheckUpdateViewModel()
        {
            // Starts in the 'checking' state; ClearUpdateInfo restores the same text before each
            // new check.
            this.InitialTips = LanguageResManager.GetResourceValue("UpdateView_Checking");
            this.UpdateImagePath = LanguageResManager.GetResourceValue("UpdateView_UpdateImage");
        }

        #endregion

        #region Property binding

        /// <summary>
        /// Gets or sets update tips visibility
        /// </summary>
        public Visibility UpdateTipsVisPanel
        {
            get
            {
                return _updateTipsVisPanel;
            }
            set
            {
                this._updateTipsVisPanel = value;
                this.OnPropertyChanged("UpdateTipsVisPanel");
            }
        }

        /// <summary>
        /// Gets or sets update loading visibility
        /// </summary>
        public Visibility UpdateLoadVisPanel
        {
            get
            {
                return _updateLoadVisPanel;
            }
            set
            {
                this._updateLoadVisPanel = value;
                this.OnPropertyChanged("UpdateLoadVisPanel");
            }
        }

        /// <summary>
        /// Gets or sets text block 
        /// </summary>
        public TextBlock TxtTips
        {
            get
            {
                return _txtTips;
            }
            // No PropertyChanged is raised: this is a direct handle on the view's TextBlock, whose
            // Height is set to 0 when release details are shown.
            set
            {
                _txtTips = value;
            }
        }

        /// <summary>
        /// Gets release detail viewmodel list
        /// </summary>
        public ObservableCollection<UpdateDetailViewModel> UpgradeDetailViewList
        {
            get
            {
                return _upgradeDetailViewList;
            }
        }

        /// <summary>
        /// Gets or sets inital tips content
        /// </summary>
        public string InitialTips
        {
            get
            {
                return _initialTips;
            }
            set
            {
                this._initialTips = value;
                this.OnPropertyChanged("InitialTips");
            }
        }

        /// <summary>
        /// Gets or sets update Now Visibility status
        /// </summary>
        public double UpdateNowBtnVisibility
        {
            get
            {
                return _updateNowBtnVisibility;
            }
            set
            {
                // Like the Skip and Remind values, this is a double rather than a Visibility; the
                // code only assigns 0, 75 or 100 and the view binds the number.
                this._updateNowBtnVisibility = value;
                this.OnPropertyChanged("UpdateNowBtnVisibility");
            }
        }

        /// <summary>
        /// Gets or sets update Skip Visibility status
        /// </summary>
        public double UpdateSkipBtnVisibility
        {
            get
            {
                return _updateSkipBtnVisibility;
            }
            set
            {
                this._updateSkipBtnVisibility = value;
                this.OnPropertyChanged("UpdateSkipBtnVisibility");
            }
        }

        /// <summary>
        /// Gets or sets update Remind Visibility status
        /// </summary>
        public double UpdateRemindBtnVisibility
        {
            get
            {
                return _updateRemindBtnVisibility;
            }
            set
            {
                this._updateRemindBtnVisibility = value;
                this.OnPropertyChanged("UpdateRemindBtnVisibility");
            }
        }

        /// <summary>
        /// Gets or sets tips Visibility 
        /// </summary>
        public Visibility UpgradeinitialTips
        {
            get
            {
                return _upgradeinitialTips;
            }
            set
            {
                this._upgradeinitialTips = value;
                this.OnPropertyChanged("UpgradeinitialTips");
            }
        }

        /// <summary>
        /// Gets or sets ListView Visibility 
        /// </summary>
        public Visibility UpgradeListView
        {
            get
            {
                return _upgradeListView;
            }
            set
            {
                this._upgradeListView = value;
                this.OnPropertyChanged("UpgradeListView");
            }
        }

        /// <summary>
        /// Gets or sets current version Program
        /// </summary>
        public string Currversion
        {
            get
            {
                return _currversion;
            }
            set
            {
                this._currversion = value;
                this.OnPropertyChanged("Currversion");
            }
        }

        /// <summary>
        /// Gets or sets current program release time
        /// </summary>
        public string CurrReleaseDate
        {
            get
            {
                return _currReleaseDate;
            }
            set
            {
                this._currReleaseDate = value;
                this.OnPropertyChanged("CurrReleaseDate");
            }
        }

        /// <summary>
        /// Gets or sets program new version
        /// </summary>
        public string NewVersion
        {
            get
            {
                return _newVersion;
            }
            set
            {
                // Set without change notification; CheckSkipUpdate reads it and SkipUpdate saves
                // it.
                this._newVersion = value;
            }
        }

        /// <summary>
        /// Gets or sets update image path
        /// </summary>
        public string UpdateImagePath
        {
            get
            {
                return _updateImagePath;
            }
            set
            {
                this._updateImagePath = value;
                this.OnPropertyChanged("UpdateImagePath");
            }
        }

        /// <summary>
        /// Gets or sets the height of tips
        /// </summary>
        public double TipsHeight
        {
            get
            {
                return tipsHeight;
            }
            set
            {
                tipsHeight = value;
                this.OnPropertyChanged("TipsHeight");
            }
        }
        #endregion

        #region Command Binding

        public ICommand UpdateNowCommand
        {
            get
            {
                // Each read builds a fresh RelayCommand that runs LinkUpdateNowPage.
                return new RelayCommand(param => { this.LinkUpdateNowPage(); });
            }
            set
            {
                this._updateNowCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets remind later event command
        /// </summary>
        public ICommand RemindCommand
        {
            get
            {
                // Each read builds a fresh RelayCommand that closes the window without storing
                // anything.
                return new RelayCommand(param => { this.RemindAndCloseWindow(); });
            }
            set
            {
                this._remindCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets skip current version event command
        /// </summary>
        public ICommand SkipCommand
        {
            get
            {
                // Each read builds a fresh RelayCommand that records the skipped version and then
                // closes the window.
                return new RelayCommand(param => { this.SkipUpdate(); });
            }
            set
            {
                this._skipCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets close window event command
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                // Each read builds a fresh RelayCommand that closes the window.
                return new RelayCommand(param => { this.CloseUpdateWindow(); });
            }
            set
            {
                this._closeCommand = value;
            }
        }
        #endregion
        #region Other method

        /// <summary>
        /// Clear residual date
        /// </summary>
        private void ClearResidualDate()
        {
            // Must run before QuerySoftWareUpate: the forced-update branch sets IsMustUpdate, and
            // the detail list only gains an entry while it is empty.
            IsMustUpdate = false;
            this.ClearUpdateInfo();
            // Currversion has to be filled here, because QuerySoftWareUpate parses it with new
            // Version, which throws on a null or malformed string.
            this.GetCurrSoftWareInfo();
        }

        /// <summary>
        /// After opened to automatically check update
        /// </summary>
        /// <param name="MainVm"></param>
        public void AutoGetSoftwareUpdateInfo(MainWindowViewModel MainVm)
        {
            bool GetUpgrade;

            try
            {
                // The window is created on the UI thread because this method may run on another
                // thread; it is owned by the main window only while that window is active,
                // otherwise it has no owner.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    this.updateFrm = new UpdateView();
                    if (MainWindowManager.CreateInstence().MainWindowObject != null)
                    {
                        MainWindow _mainwinfrm = MainWindowManager.CreateInstence().MainWindowObject;
                        if (_mainwinfrm.IsActive)
                        {
                            this.updateFrm.Owner = _mainwinfrm;
                        }
                    }
                    // The dialog binds directly to this view model, so every property set below is
                    // what it displays.
                    this.updateFrm.DataContext = this;
                }));

                // The query runs on the calling thread, so that thread is blocked for the whole
                // server round trip.
                this.ClearResidualDate();
                GetUpgrade = this.QuerySoftWareUpate(true);
                // False covers every error result, a null UpdateInfo and a version the user chose
                // to skip; in those cases the dialog is never shown.
                if (GetUpgrade)
                {
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        this.UpdateLoadVisPanel = Visibility.Collapsed;
                        this.UpdateTipsVisPanel = Visibility.Visible;
                        // This path jumps straight to the final 490 width instead of running the
                        // expansion animations used by the manual path.
                        this.updateFrm.MainPanel.Width = 490;
                        this.TxtTips = this.updateFrm.txtTips;
                        if (this.UpgradeDetailViewList != null && this.UpgradeDetailViewList.Count > 0)
                        {
                            // With release details present, the plain tips block collapses to zero
                            // height so the list takes its place.
                            this.TxtTips.Height = 0;
                        }
                        // ShowDialog blocks inside this Invoke until the dialog closes, so the
                        // IsMustUpdate test below runs only after the user has left it.
                        this.updateFrm.ShowDialog();
                        if (IsMustUpdate)
                        {
                            MainWindow _mainwinfrm = MainWindowManager.CreateInstence().MainWindowObject;
                            if (_mainwinfrm != null)
                            {
                                // After a mandatory-update dialog closes, the main window is sent
                                // back and the application shuts down; with no main window object
                                // this step is skipped.
                                _mainwinfrm.SwitchToBack();
                                Application.Current.Shutdown();
                            }
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from parsing a version, is only logged; no dialog
                // or error text is shown.
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
        }

        /// <summary>
        /// Manual check the update
        /// </summary>
        public void ManualGetSoftwareUpdateInfo()
        {
            // The reset runs on the caller's thread before the worker starts, so the 'checking'
            // text is in place at once.
            this.ClearResidualDate();
            Thread _th = new Thread(new ThreadStart(() =>
            {
                try
                {
                    // The return value is ignored: the manual path always goes on to show an
                    // update, a 'latest' message or an error.
                    this.QuerySoftWareUpate(false);
                    Thread.Sleep(1000);//wait loading animation
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        if (this.UpgradeDetailViewList != null && this.UpgradeDetailViewList.Count > 0)
                        {
                            // The manual check's caller hands TxtTips over with the window.
                            this.TxtTips.Height = 0;
                        }

                        // Starts the chain ExpansionAnimation, then ExpansionAnimation_Completed,
                        // then storyboard_Completed, which calls SlideUpdateInfoText.
                        this.ExpansionAnimation();//Slide to open window
                    }));
                }
                catch (Exception ex)
                {
                    // Exceptions on the worker thread are logged here; an unhandled one on this
                    // thread would end the process.
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
            }));
            _th.Start();
        }

        /// <summary>
        /// Loading animation
        /// </summary>
        private void ExpansionAnimation()
        {
            // With no window or loading text nothing animates, and the later steps of the chain
            // never run either.
            if (this.updateFrm != null && this.updateFrm.TxtLoadUpdate != null)
            {
                // SetTargetName needs a registered name, so it is registered only around Begin,
                // which resolves the target immediately, and removed right after; registering the
                // same name twice would throw.
                this.updateFrm.TxtLoadUpdate.RegisterName("txtLoadTips", this.updateFrm.TxtLoadUpdate);
                // Fades the loading text's opacity from 1 to 0 over 0.7 seconds.
                DoubleAnimation _doubleAnimation = new DoubleAnimation(1, 0,
                    new Duration(TimeSpan.FromSeconds(.7)));
                Storyboard.SetTargetName(_doubleAnimation, "txtLoadTips");
                Storyboard.SetTargetProperty(_doubleAnimation, new PropertyPath(StackPanel.OpacityProperty));

                Storyboard _storyboard = new Storyboard();
                _storyboard.Children.Add(_doubleAnimation);

                _storyboard.Completed += new EventHandler(this.ExpansionAnimation_Completed);

                // SnapshotAndReplace replaces any animation already running on the property; the
                // final true makes the storyboard controllable.
                _storyboard.Begin(this.updateFrm.TxtLoadUpdate, HandoffBehavior.SnapshotAndReplace, true);
                this.updateFrm.TxtLoadUpdate.UnregisterName("txtLoadTips");
            }
        }

        /// <summary>
        /// After loading animation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExpansionAnimation_Completed(object sender, EventArgs e)
        {
            // The panels are swapped first so the tips panel is already visible while MainPanel
            // grows.
            this.UpdateLoadVisPanel = Visibility.Collapsed;
            this.UpdateTipsVisPanel = Visibility.Visible;
            this.updateFrm.MainPanel.RegisterName("updatewindow", this.updateFrm.MainPanel);

            DoubleAnimation _doubleAnimation = null;
            //Get the change window width
            _doubleAnimation = new DoubleAnimation(this.updateFrm.MainPanel.ActualWidth, 490,
                new Duration(TimeSpan.FromSeconds(.2)));
            Storyboard.SetTargetName(_doubleAnimation, "updatewindow");
            Storyboard.SetTargetProperty(_doubleAnimation, new PropertyPath(Grid.WidthProperty));

            //Gets the change height
            if (this.UpgradeDetailViewList != null && this.UpgradeDetailViewList.Count > 0)
            {
                // Example: with one release detail the panel animates from its current height to
                // 360; with an empty list, as after a 'latest' or error result, it goes to 230.
                // Width always ends at 490.
                this.NewWindowHeight = 360;
            }
            else
            {
                this.NewWindowHeight = 230;
            }
            DoubleAnimation _heightAnimation = new DoubleAnimation((updateFrm.MainPanel.ActualHeight), NewWindowHeight,
                new Duration(TimeSpan.FromSeconds(.2)));
            Storyboard.SetTargetName(_heightAnimation, "updatewindow");
            Storyboard.SetTargetProperty(_heightAnimation, new PropertyPath(Grid.HeightProperty));

            // Both animations share one storyboard and run together for 0.2 seconds; its Completed
            // handler starts the text slide.
            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(_heightAnimation);
            storyboard.Children.Add(_doubleAnimation);
            storyboard.Completed += new EventHandler(storyboard_Completed);
            storyboard.Begin(this.updateFrm.MainPanel, true);

            this.updateFrm.MainPanel.UnregisterName("updatewindow");
        }

        /// <summary>
        /// Show the text animation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void storyboard_Completed(object sender, EventArgs e)
        {
            this.SlideUpdateInfoText();
        }

        public void SlideUpdateInfoText()
        {
            // Animates updateContentPanel's margin from its current value to (0,4,0,4) over 0.4
            // seconds, using the same register, begin, unregister pattern; updateFrm must already
            // be set.
            this.updateFrm.updateContentPanel.RegisterName("updatepanel", this.updateFrm.updateContentPanel);
            Thickness _newThickness = new Thickness(0, 4, 0, 4);
            ThicknessAnimation _thicknessAnimation
                = new ThicknessAnimation(this.updateFrm.updateContentPanel.Margin, _newThickness,
                new Duration(TimeSpan.FromSeconds(.4)));
            Storyboard.SetTargetName(_thicknessAnimation, "updatepanel");
            Storyboard.SetTargetProperty(_thicknessAnimation, new PropertyPath(Grid.MarginProperty));

            Storyboard _storyboard = new Storyboard();
            _storyboard.Children.Add(_thicknessAnimation);
            _storyboard.Begin(this.updateFrm.updateContentPanel, true);
            this.updateFrm.updateContentPanel.UnregisterName("updatepanel");
        }

        /// <summary>
        /// Gets current software information
        /// </summary>
        private void GetCurrSoftWareInfo()
        {
            try
            {
                // A failure here is only logged and leaves Currversion unchanged; if it is still
                // null, QuerySoftWareUpate throws later when it parses it.
                SoftwareInfo _softwareinfo = SoftwareInfo.getInstence();
                this.Currversion = _softwareinfo.ProgramBaseInfo.AppVersion;
                this.CurrReleaseDate = _softwareinfo.ReleaseTime;
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
        }

        /// <summary>
        /// Target height chosen in ExpansionAnimation_Completed according to whether release
        /// details exist.
        /// </summary>
        private double NewWindowHeight;

        /// <summary>
        /// Query Server latest version
        /// </summary>
        /// <param name="IsAutoUpdate">automatically</param>
        /// <returns> whether update</returns>
        private bool QuerySoftWareUpate(bool IsAutoUpdate)
        {
            // Returns true only after a successful query whose UpdateInfo is either mandatory or
            // not skipped; every error result and a null UpdateInfo give false. Along the way it
            // sets the tips text, button values, detail list and link that the dialog binds to.
            bool IsUpdate = false;
            SoftwareInfo software = SoftwareInfo.getInstence();
            UpdateInfo updateItem = this.QueryServerUpdateInfo();

            //according to obtain the latest configuration
            if (this.result == UpdateStatueEnum.Success)
            {//successful
                // A successful query that returns no UpdateInfo is treated as already up to date.
                if (updateItem != null)
                {
                    if (updateItem.MustUpdate)
                    {
                        this.linkwebhttp = updateItem.UpdateURI;
                        //Forced to upgrade
                        this.CheckMustUpdate(updateItem);
                        //Get the new update version
                        Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            // Added on the UI thread because the collection is bound; the Count
                            // guard keeps at most one entry, and ClearUpdateInfo empties the list
                            // before each check.
                            if (this.UpgradeDetailViewList.Count == 0)
                            {
                                UpdateDetailViewModel _updatedetailModel = new UpdateDetailViewModel(updateItem);
                                _updatedetailModel.ProductName = software.ProductName;
                                this.UpgradeDetailViewList.Add(_updatedetailModel);
                            }
                        }));
                        //The button of display
                        UpdateNowBtnVisibility = 100;
                        UpdateSkipBtnVisibility = 0;
                        UpdateRemindBtnVisibility = 0;
                        // IsMustUpdate makes AutoGetSoftwareUpdateInfo shut the application down
                        // once the dialog closes.
                        IsMustUpdate = true;
                        IsUpdate = true;

                        // The mandatory version is written under key CleanMaxVersion, in the
                        // section named after the app, only when that ini file already exists; it
                        // is not created here.
                        string _filesupgradepath = Path.Combine(CommonTools.GetRoamingCatalogue(), @"calriVioConfig\ConfigReg.ini");
                        if (System.IO.File.Exists(_filesupgradepath))
                        {
                            string appName = software.ProgramBaseInfo.AppName.ToString();
                            Win32API.WritePrivateProfileString(appName, "CleanMaxVersion", updateItem.AppVersion.ToString(), _filesupgradepath);
                        }
                    }
                    else
                    {
                        // Set before CheckSkipUpdate because that method reads it; SkipUpdate
                        // later saves it if the user skips.
                        NewVersion = updateItem.AppVersion.ToString();
                        //Check whether the user chose to skip this version
                        bool b = CheckSkipUpdate(IsAutoUpdate, updateItem);
                        // Returning early leaves the tips, link and buttons as ClearResidualDate
                        // left them.
                        if (!b)
                            return false;

                        linkwebhttp = updateItem.UpdateURI;
                        //Non mandatory update
                        CheckMustUpdate(updateItem);

                        //determine whether is the latest
                        Version currentversion = new Version(Currversion);
                        // Only equality is tested. Version compares every component, so a current
                        // 1.2.3 against a server 1.2.3 shows the 'latest' message, while any other
                        // server version, lower ones included, fills the detail list.
                        if (currentversion == updateItem.AppVersion)
                        {
                            //Show latest already
                            UpdateNowBtnVisibility = 0;
                            // These zeros override whatever CheckSkipUpdate set, so an up-to-date
                            // result shows no action buttons.
                            UpdateSkipBtnVisibility = 0;
                            UpdateRemindBtnVisibility = 0;
                            this.SetTheLatestTips();
                        }
                        else
                        {
                            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                if (this.UpgradeDetailViewList.Count == 0)
                                {
                                    UpdateDetailViewModel _updatedetailModel = new UpdateDetailViewModel(updateItem);
                                    _updatedetailModel.ProductName = software.ProductName;
                                    this.UpgradeDetailViewList.Add(_updatedetailModel);
                                }
                            }));
                        }
                        // True even when already current, so an automatic check still opens the
                        // dialog to show the 'latest' message.
                        IsUpdate = true;
                    }
                }
                else
                {
                    UpdateNowBtnVisibility = 0;
                    UpdateSkipBtnVisibility = 0;
                    UpdateRemindBtnVisibility = 0;
                    this.SetTheLatestTips();
                }
            }
            else if (this.result == UpdateStatueEnum.NoNetwork)
            {
                //No network
                //text display the error
                //button display
                this.ErrorShowButton();
                // Each error branch shows the same formatted Message_Update_Error text and the
                // 75/0/0 button values; only the order of the two calls differs.
                this.InitialTips = GetUpdateErrorMessage();
            }
            else if (this.result == UpdateStatueEnum.ServerRespondError)
            {
                //message content display the error
                //button Display the Exit
                this.InitialTips = GetUpdateErrorMessage();
                this.ErrorShowButton();
            }
            else if (this.result == UpdateStatueEnum.Failed)
            {
                //message content display the error
                //button Display the Exit
                this.InitialTips = GetUpdateErrorMessage();
                this.ErrorShowButton();
            }
            else if (this.result == UpdateStatueEnum.BadRequest)
            {
                //message content display the error
                //button Display the Exit
                this.InitialTips = GetUpdateErrorMessage();
                this.ErrorShowButton();
            }
            else if (this.result == UpdateStatueEnum.NetworkNotAllowAccess)
            {
                this.InitialTips = GetUpdateErrorMessage();
                this.ErrorShowButton();
            }

            // A result that matches none of the branches changes nothing and gives false.
            return IsUpdate;
        }

        private string GetUpdateErrorMessage()
        {
            // An absent or empty resource gives an empty string instead of being formatted with
            // the product name.
            string strMessage = LanguageResManager.GetResourceValue("Message_Update_Error");
            if (!string.IsNullOrEmpty(strMessage))
            {
                SoftwareInfo softwareInfo = SoftwareInfo.getInstence();

                return string.Format(strMessage, softwareInfo.ProductName);
            }

            return "";
        }

        /// <summary>
        /// Tips that the current software is the latest
        /// </summary>
        private void SetTheLatestTips()
        {
            SoftwareInfo softwareInfo = SoftwareInfo.getInstence();
            // The resource text is formatted with the product name as argument 0.
            this.InitialTips = string.Format(LanguageResManager.GetResourceValue("Message_Update_IsCurrent"), softwareInfo.ProductName);
        }

        /// <summary>
        /// Check whether the skip choose
        /// </summary>
        /// <param name="IsAutoUpdate">WHETHER automatic update</param>
        /// <param name="updateItem">Software update item</param>
        /// <returns>Whether IS continue a new pop-up window</returns>
        private bool CheckSkipUpdate(bool IsAutoUpdate, UpdateInfo updateItem)
        {
            // Returns false only for an automatic check where UpdateSkip is set and SkipVersion
            // equals the offered version; every other path returns true. Example: SkipVersion
            // '2.1.0' hides a server 2.1.0, but a server 2.2.0 gets all three buttons. Version
            // equality compares every component, so '2.1' does not match 2.1.0.
            bool _isContinue = true;

            //see if the latest is to skip version
            if (!string.IsNullOrEmpty(NewVersion))
            {
                if (IsAutoUpdate)
                {
                    //see if it is directly open to automatically check for software
                    bool _updateSkip = Settings.Default.UpdateSkip;
                    if (_updateSkip)
                    {
                        string _skipVersion = Settings.Default.SkipVersion;
                        if (!string.IsNullOrEmpty(_skipVersion))
                        {
                            // A malformed stored value throws here, and the exception reaches the
                            // catch in whichever entry point started the check.
                            Version skipversion = new Version(_skipVersion);

                            //only the skipped version stays hidden
                            if (skipversion != updateItem.AppVersion)
                            {
                                this.ShowAllButton();
                            }
                            else
                            {
                                _isContinue = false;
                            }
                        }
                        else
                        {
                            this.ShowAllButton();
                        }
                    }
                    else
                    {
                        this.ShowAllButton();
                    }
                }
                else
                {
                    // A manual check ignores the skip setting and leaves only the Update Now value
                    // non-zero.
                    UpdateNowBtnVisibility = 75;
                    UpdateSkipBtnVisibility = 0;
                    UpdateRemindBtnVisibility = 0;
                }
            }

            return _isContinue;
        }

        /// <summary>
        /// Get Server latest version
        /// </summary>
        /// <returns>version Information</returns>
        private UpdateInfo QueryServerUpdateInfo()
        {
            // The service fills both updateItem and result; any exception forces result to Failed,
            // so QuerySoftWareUpate takes an error branch whatever updateItem holds.
            UpdateInfo updateItem = null;
            try
            {
                AutoUpdate autoUpdate = AutoUpdate.getInstence();
                SoftwareInfo software = SoftwareInfo.getInstence();

                string resourceUrl = LanguageResManager.GetResourceValue("UpdateFile_Url");
                autoUpdate.GetUpdateInfo(ref updateItem, out this.result, resourceUrl);
            }
            catch (Exception)
            {
                this.result = UpdateStatueEnum.Failed;
            }

            return updateItem;
        }

        /// <summary>
        /// Clear update information
        /// </summary>
        private void ClearUpdateInfo()
        {
            this.InitialTips = LanguageResManager.GetResourceValue("UpdateView_Checking");
            linkwebhttp = "";

            // Emptying the list lets the Count == 0 guards in QuerySoftWareUpate add a fresh
            // entry.
            if (this.UpgradeDetailViewList != null && this.UpgradeDetailViewList.Count > 0)
            {
                UpgradeDetailViewList.Clear();
            }
        }

        /// <summary>
        /// Check whether must update
        /// </summary>
        /// <param name="updateItem"></param>
        private void CheckMustUpdate(UpdateInfo updateItem)
        {
            SoftwareInfo softwareInfo = SoftwareInfo.getInstence();
            // Mandatory updates use Message_Update_Reason1 and optional ones
            // Message_Update_Reason2, each formatted with the product name; the optional text is
            // replaced later if the version turns out to be current.
            if (updateItem.MustUpdate)
            {
                this.InitialTips = string.Format(LanguageResManager.GetResourceValue("Message_Update_Reason1"), softwareInfo.ProductName);
            }
            else
            {
                this.InitialTips = string.Format(LanguageResManager.GetResourceValue("Message_Update_Reason2"), softwareInfo.ProductName);
            }
        }

        /// <summary>
        /// Show the remind future
        /// </summary>
        private void ShowRemindButton()
        {
            this.UpdateNowBtnVisibility = 0;
            this.UpdateSkipBtnVisibility = 0;
            this.UpdateRemindBtnVisibility = 100;
        }

        /// <summary>
        /// Partial error hide button
        /// </summary>
        private void ErrorShowButton()
        {
            // The same values as the manual-check case in CheckSkipUpdate: only Update Now keeps a
            // non-zero value.
            this.UpdateNowBtnVisibility = 75;
            this.UpdateSkipBtnVisibility = 0;
            this.UpdateRemindBtnVisibility = 0;
        }

        /// <summary>
        /// Show all the buttons
        /// </summary>
        private void ShowAllButton()
        {
            // Used by automatic checks that offer a new optional version; an equal version
            // afterwards sets all three back to 0.
            this.UpdateNowBtnVisibility = 75;
            this.UpdateSkipBtnVisibility = 100;
            this.UpdateRemindBtnVisibility = 100;
        }

        /// <summary>
        /// The Update Now event pop-up browser update page
        /// </summary>
        private void LinkUpdateNowPage()
        {
            try
            {
                // After an error or an up-to-date result the link is empty, so Update Now falls
                // back to the Download_Url resource.
                if (string.IsNullOrEmpty(linkwebhttp))
                {
                    linkwebhttp = LanguageResManager.GetResourceValue("Download_Url");
                }
                // Process.Start passes the address to the shell; if it throws, the catch below
                // discards the error and the window stays open, because the close call is skipped.
                System.Diagnostics.Process.Start(linkwebhttp);
                this.RemindAndCloseWindow();

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Remind later and close the windows
        /// </summary>
        private void RemindAndCloseWindow()
        {
            // Only closes the window; nothing is stored, so the same version is offered again on
            // the next check. In the automatic path, closing after a mandatory update leads to
            // shutdown.
            if (this.updateFrm != null)
            {
                this.updateFrm.Close();
            }
        }

        /// <summary>
        /// Skip current version and close the window
        /// </summary>
        private void SkipUpdate()
        {
            // Saved at once so the choice survives a restart; only automatic checks read it, in
            // CheckSkipUpdate.
            Settings.Default.UpdateSkip = true;//Whether skip the update
            Settings.Default.SkipVersion = this.NewVersion;//Record skip version
            Settings.Default.Save();
            this.RemindAndCloseWindow();
        }

        /// <summary>
        /// Close the window
        /// </summary>
        private void CloseUpdateWindow()
        {
            // Same effect as RemindAndCloseWindow: the window closes and no choice is stored.
            if (this.updateFrm != null)
            {
                this.updateFrm.Close();
            }
        }

        #endregion
    }
}
