/*
 * Backs the update-check window. The private QuerySoftWareUpate calls QueryWebUpdateInfo, which
 * writes the shared result field. It then branches on that status to set the tip text, tip height,
 * download link and button visibility, and to queue a detail item onto the UI thread.
 * ManualUpdateInfo resets the visibilities and runs the check on a worker thread.
 * getSoftwareUpdateInfo runs a background check and opens UpdateFrm only when an update is found.
 * The button command opens linkwebhttp through UpdateWebPage.
 */
using PhoneClean.Command;
using PhoneClean.Model;
using PhoneClean.Model.Entity;
using PhoneClean.Utilities;
using PhoneClean.View.Dialog;
using PhoneClean.View.Windows;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ToolsHelper.RegisterInfo;
using PhoneCleanUI.Model;
using AutoUpdate = PhoneCleanUI.Utilities.AutoUpdate;
using UpdateStatueEnum = PhoneCleanUI.Utilities.UpdateStatueEnum;

namespace PhoneClean.ViewModel
{
    public class UpdateViewModel : ViewModelBase
    {
        /// <summary>
        /// Status of the most recent query. QueryWebUpdateInfo sets it, and QuerySoftWareUpate
        /// reads it right after on the same thread, so the two calls must stay in that order.
        /// </summary>
        UpdateStatueEnum result;
        /// <summary>
        /// Created at most once per instance, because nothing in this class sets it back to null.
        /// Later background checks that find an update therefore do not open a second window.
        /// </summary>
        public UpdateFrm updateFrm;
        private ICommand _updateBtnCommand;
        private string _initialTips;
        private Visibility _updateButton;
        /// <summary>
        /// Bound to the view. It is only cleared or added to through the Dispatcher, never directly
        /// from a worker thread.
        /// </summary>
        private ObservableCollection<UpdateDetailViewModel> _upgradeDetailViewList = new ObservableCollection<UpdateDetailViewModel>();
        private Visibility _upgradeinitialTips;
        private string _updateTips;
        private Visibility _upgradeListView;
        /// <summary>
        /// Download link opened by UpdateWebPage. Each query result sets it, and ClearUpdateInfo
        /// resets it to empty.
        /// </summary>
        private string linkwebhttp = "";
        /// <summary>
        /// Tip height: 20 when an update was found, 0 for the checking, up-to-date and failure
        /// messages.
        /// </summary>
        private double _headTips = 20;
        private string _currversion;
        private string _currReleaseDate;
        /// <summary>
        /// 构造
        /// </summary>
        public UpdateViewModel()
        {
           
        }
        /// <summary>
        /// Command
        /// </summary>
        public ICommand UpdateBtnCommand
        {
            // Each read builds a new RelayCommand that ignores its parameter and calls
            // UpdateWebPage.
            get { return new RelayCommand((param) => UpdateWebPage()); }
            set { _updateBtnCommand = value; }
        }

        public ObservableCollection<UpdateDetailViewModel> UpgradeDetailViewList
        {
            get { return _upgradeDetailViewList; }
        }

        public string InitialTips
        {
            get { return _initialTips; }
            set
            {
                _initialTips = value;
                OnPropertyChanged("InitialTips");
            }
        }
        public Visibility UpdateButton
        {
            get { return _updateButton; }
            set
            {
                _updateButton = value;
                OnPropertyChanged("UpdateButton");
            }
        }
        public Visibility UpgradeinitialTips
        {
            get { return _upgradeinitialTips; }
            set
            {
                _upgradeinitialTips = value;
                OnPropertyChanged("UpgradeinitialTips");
            }
        }
        public string UpdateTips
        {
            get { return _updateTips; }
            set
            {
                _updateTips = value;
                OnPropertyChanged("UpdateTips");
            }
        }
        public Visibility UpgradeListView
        {
            get { return _upgradeListView; }
            set
            {
                _upgradeListView = value;
                OnPropertyChanged("UpgradeListView");
            }
        }
        
        /// <summary>
        /// 提示高度
        /// </summary>
        public double HeadTips
        {
            get { return _headTips; }
            set
            {
                _headTips = value;
                OnPropertyChanged("HeadTips");
            }
        }
        /// <summary>
        /// 当前版本
        /// </summary>
        public string Currversion
        {
            get { return _currversion; }
            set
            {
                _currversion = value;
                OnPropertyChanged("Currversion");
            }
        }
        /// <summary>
        /// 发布日期
        /// </summary>
        public string CurrReleaseDate
        {
            get { return _currReleaseDate; }
            set
            {
                _currReleaseDate = value;
                OnPropertyChanged("CurrReleaseDate");
            }
        }
        /// <summary>
        /// 加载当前软件信息
        /// </summary>
        private void LoadCurrSoftWareInfo()
        {
            // Exceptions are swallowed, so on failure the version and date keep their previous
            // values.
            try
            {
                SoftwareInfo SoftwareInfo = SoftwareInfo.getInstence();
                Currversion = SoftwareInfo.ProgramBaseInfo.AppVersion;
                CurrReleaseDate = SoftwareInfo.ReleaseTime;
            }
            catch (Exception)
            {
              
            }
        }
        /// <summary>
        /// 手动检测更新
        /// </summary>
        public void ManualUpdateInfo()
        {
            // Hides the list and button before the query runs, so a previous result's controls are
            // not shown while checking. QuerySoftWareUpate later decides the button's visibility
            // again.
            UpgradeListView = Visibility.Hidden;
            UpgradeinitialTips = Visibility.Visible;
            UpdateButton = Visibility.Hidden;
            LoadCurrSoftWareInfo();
            LoadUpdateSoftWare();
        }
        /// <summary>
        /// 查询升级信息
        /// </summary>
        /// <returns></returns>
        private UpdateInfo QueryWebUpdateInfo()
        {
            UpdateInfo itemInfo = null;
            try
            {
                AutoUpdate AutoUpdate = AutoUpdate.getInstence();
                // GetUpdateInfo fills itemInfo by ref and result by out, using the
                // "UpdateFile_Url" app setting.
                AutoUpdate.GetUpdateInfo(ref itemInfo, out result, System.Configuration.ConfigurationManager.AppSettings["UpdateFile_Url"]);
            }
            catch (Exception)
            {
                // An exception maps to Failed, so the caller shows the failure tip and offers the
                // fallback download link. itemInfo stays null.
                result = UpdateStatueEnum.Failed;
            }
            return itemInfo;
        }
        /// <summary>
        /// 查询软件更新信息
        /// </summary>
        public void getSoftwareUpdateInfo()
        {
            // Runs on a worker thread. The property setters called inside raise change
            // notifications from that thread, but the window itself must be created on the UI
            // thread.
            Thread thread = new Thread(() =>
            {
                try
                {
                    ClearUpdateInfo();
                    LoadCurrSoftWareInfo();
                    bool isUpdate = QuerySoftWareUpate();
                    if (isUpdate)
                    {
                        // Queued to the UI thread only when an update was found, so no window
                        // opens for up-to-date or failure results.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            MainWindowViewModel mainWindowViewModel = ControlsManage.getInstance().MainViewBase as MainWindowViewModel;
                            if (updateFrm == null)
                            {
                                updateFrm = new UpdateFrm();
                                updateFrm.Owner = mainWindowViewModel.WindowOwner;
                                updateFrm.DataContext = this;
                                updateFrm.Show();
                            }
                        }));
                    }
                }
                catch (Exception)
                {
                }
            });
            thread.Start();
        }

        /// <summary>
        /// 更新提示
        /// </summary>
        /// <param name="updateItem"></param>
        private void CheckMustUpdateTips(UpdateInfo updateItem)
        {
            SoftwareInfo SoftwareInfo = SoftwareInfo.getInstence();
            AppNameEnum appname = SoftwareInfo.ProgramBaseInfo.AppName;
            // Both branches use tip height 20 and differ only in the wording. A required update
            // gets the stronger warning. The app name is the enum member's name.
            if (!updateItem.MustUpdate)
            {
                HeadTips = 20;
                InitialTips = string.Format("Please update {0} to enjoy more features.", appname.ToString());
                
            }
            else
            {
                HeadTips = 20;
                InitialTips = string.Format("Now please update {0} or otherwise some functions may not work properly.", appname.ToString());
            }
        }
        /// <summary>
        /// 加载软件升级信息
        /// </summary>
        public void LoadUpdateSoftWare()
        {
            // Clears on the calling thread first and shows the checking text with height 0 until
            // the worker replaces it.
            ClearUpdateInfo();
            HeadTips = 0;
            InitialTips = "Checking for updates...";

            Thread thread = new Thread(() =>
            {
                 try
                {
                     // The returned flag is discarded here, since this path never opens a window.
                     // Exceptions are swallowed, so the checking text can remain if the query
                     // throws before setting tips.
                     QuerySoftWareUpate();
                }
                catch (Exception)
                {
                }
            });
            thread.Start();
           
        }

        private void ClearUpdateInfo()
        {
            InitialTips = "";
            linkwebhttp = "";
            // Called before every query so that the tips, link and detail list from an earlier
            // result are never shown again. The list is bound to the view, so it is cleared on the
            // UI thread also when the background check calls this from its worker thread.
            if (UpgradeDetailViewList != null && UpgradeDetailViewList.Count > 0)
            {
                // Invoke blocks the worker until the list is empty, so the clear cannot run after,
                // and remove, the item that QuerySoftWareUpate queues later.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    UpgradeDetailViewList.Clear();
                }));
            }
        }

        /// <summary>
        /// 查询软件更新信息
        /// </summary>
        /// <returns></returns>
        private bool QuerySoftWareUpate()
        {
            // Returns true only for a Success status with a non-null item. Any result value not
            // matched below leaves the tips and button as they were and returns false.
            bool haveUpdate = false;
            UpdateInfo updateItem = QueryWebUpdateInfo();
            if (result == UpdateStatueEnum.Success)
            {
                if (updateItem != null)
                {
                    CheckMustUpdateTips(updateItem);
                    linkwebhttp = updateItem.UpdateURI;
                    UpdateButton = Visibility.Visible;
                    // The detail view model is built and added on the UI thread because the list
                    // is bound. BeginInvoke does not wait, so the method returns before the item
                    // appears.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        UpdateDetailViewModel upgradeDetailItem = new UpdateDetailViewModel(updateItem);
                        UpgradeDetailViewList.Add(upgradeDetailItem);
                    }));
                    haveUpdate = true;
                }
                else
                {
                    // Success with no item means no newer version is available, so the button is
                    // hidden and the up-to-date text is shown.
                    UpdateButton = Visibility.Hidden;
                    SoftwareInfo SoftwareInfo = SoftwareInfo.getInstence();
                    AppNameEnum appname = SoftwareInfo.ProgramBaseInfo.AppName;
                    HeadTips = 0;
                    InitialTips = string.Format("This version of {0} is the current version.", appname.ToString());
                }
            }
            else if (result == UpdateStatueEnum.NoNetwork)
            {
                // The fallback link is set even though the button stays hidden. It would only be
                // used if UpdateWebPage were invoked some other way.
                linkwebhttp = "http://www.calrivio.com/phoneclean";
                InitialTips = "You are currently not connected with any network. Please set up network connection first and check update again.";
                HeadTips = 0;
                UpdateButton = Visibility.Hidden;
            }
            else if (result == UpdateStatueEnum.NetworkNotAllowAccess || result == UpdateStatueEnum.ServerRespondError)
            {
                // For access or server errors the button stays visible, so the user can go to the
                // site link hard-coded here instead.
                linkwebhttp = "http://www.calrivio.com/phoneclean";
                InitialTips = "Failed to get update data, please check it later or download the latest version of PhoneClean from our website.";
                HeadTips = 0;
                UpdateButton = Visibility.Visible;
            }
            else if (result == UpdateStatueEnum.Failed)
            {
                // A thrown exception in QueryWebUpdateInfo also arrives here as Failed.
                linkwebhttp = "http://www.calrivio.com/phoneclean";
                InitialTips = "Failed to get available update data, please download the latest version of PhoneClean from our website.";
                HeadTips = 0;
                UpdateButton = Visibility.Visible;
            }
            
            return haveUpdate;
        }

        /// <summary>
        /// 打开下载页面
        /// </summary>
        public void UpdateWebPage()
        {
            // Falls back to the hard-coded site link when linkwebhttp is empty, not an absolute
            // URI, or not http/https. For example, an ftp link fails the scheme test and is
            // replaced. The replacement is stored back into linkwebhttp, so later clicks use it
            // too. Any exception from Process.Start is swallowed.
            try
            {
                Uri pageUri;
                if (string.IsNullOrEmpty(linkwebhttp)
                    || !Uri.TryCreate(linkwebhttp, UriKind.Absolute, out pageUri)
                    || (pageUri.Scheme != Uri.UriSchemeHttp && pageUri.Scheme != Uri.UriSchemeHttps))
                    linkwebhttp = "http://www.calrivio.com/phoneclean";
                System.Diagnostics.Process.Start(linkwebhttp);
            }
            catch (Exception)
            {
            }
        }
    }
}
