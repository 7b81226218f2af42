/*
 * Drives the update-check window. InitUpdateData shows the current version and starts a worker
 * thread, which waits for the update config download to leave its Waiting state, parses the result
 * and compares builds. From that it decides which of the update, skip and remind buttons show, the
 * release-notes text and the download URL. Skipped builds, the need-update flag and the URL go to
 * application Settings. windowObject must be set before the worker finishes, because it stops the
 * window's animation through the dispatcher, and the commands close that same window.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel;
using System.Threading;
using PhoneCleanView.View.Windows;
using System.Diagnostics;
using PhoneCleanView.Properties;
using ToolsHelper;
using ToolsHelper.RegisterInfo;
using ToolsHelper.SysLog;

namespace PhoneCleanView.Windows
{
    /// <summary>
    /// Commands read the state that the worker thread leaves behind: _updateBuild for skip and
    /// UpdateNowURL for update.
    /// </summary>
    public class UpdateViewModel : ViewModelBase
    {
        /// <summary>
        /// Parsed update description; stays null until VerifyIsSkipVersion fills it.
        /// </summary>
        private UpdateDataModel updateDataItem;
        /// <summary>
        /// Culture name, compared case-insensitively against each release-notes language.
        /// </summary>
        private string _cultureName = "";
        /// <summary>
        /// When true, no download is started here and the skip and remind buttons always show for a
        /// newer build.
        /// </summary>
        private bool _autoUpdate;
        /// <summary>
        /// Version and build of the offered update, set in ReadConfig; _updateBuild is what the
        /// skip command stores.
        /// </summary>
        private string _updateVersion = "";
        private string _updateBuild = "";
        public UpdateWindow windowObject = null;

        #region 属性

        /// <summary>
        /// 加载当前版本UI显示隐藏
        /// </summary>
        private Visibility _waitCurrVisible = System.Windows.Visibility.Collapsed;
        public Visibility WaitCurrVisible
        {
            get { return _waitCurrVisible; }
            set
            {
                _waitCurrVisible = value;
                OnPropertyChanged("WaitCurrVisible");
            }
        }

        /// <summary>
        /// 版本更新提示
        /// </summary>
        private string _versionTips = "";
        /// <summary>
        /// 版本更新提示
        /// </summary>
        public string VersionTips
        {
            get
            {
                return _versionTips;
            }
            set
            {
                _versionTips = value;
                OnPropertyChanged("VersionTips");
            }
        }
        /// <summary>
        /// 当前版本提示
        /// </summary>
        private string _currVersionText = "";
        /// <summary>
        /// 当前版本提示
        /// </summary>
        public string CurrVersionText
        {
            get
            {
                return _currVersionText;
            }
            set
            {
                _currVersionText = value;
                OnPropertyChanged("CurrVersionText");
            }
        }
        /// <summary>
        /// 更新内容
        /// </summary>
        private string _updateText = "";
        /// <summary>
        /// 更新内容
        /// </summary>
        public string UpdateText
        {
            get
            {
                return _updateText;
            }
            set
            {
                _updateText = value;
                OnPropertyChanged("UpdateText");
            }
        }
        /// <summary>
        /// 点击我要更新的URL
        /// </summary>
        private string _updateNowURL = "";
        /// <summary>
        /// 点击我要更新的URL
        /// </summary>
        public string UpdateNowURL
        {
            get
            {
                return _updateNowURL;
            }
            set
            {
                _updateNowURL = value;
                OnPropertyChanged("UpdateNowURL");
            }
        }
        /// <summary>
        /// 版本号信息
        /// </summary>
        private string _versionText = "";
        /// <summary>
        /// 版本号信息
        /// </summary>
        public string VersionText
        {
            get
            {
                return _versionText;
            }
            set
            {
                _versionText = value;
                OnPropertyChanged("VersionText");
            }
        }
        /// <summary>
        /// 跳过按钮显示
        /// </summary>
        private Visibility _skipBtnVisible = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// 跳过按钮显示
        /// </summary>
        public Visibility SkipBtnVisible
        {
            get
            {
                return _skipBtnVisible;
            }
            set
            {
                _skipBtnVisible = value;
                OnPropertyChanged("SkipBtnVisible");
            }
        }
        /// <summary>
        /// 提醒按钮显示
        /// </summary>
        private Visibility _remindBtnVisible = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// 提醒按钮显示
        /// </summary>
        public Visibility RemindBtnVisible
        {
            get
            {
                return _remindBtnVisible;
            }
            set
            {
                _remindBtnVisible = value;
                // The margin depends on SkipBtnVisible at the moment of the call, so
                // SkipBtnVisible must be set before this property; the callers keep that order.
                if (SkipBtnVisible == System.Windows.Visibility.Visible)
                {
                    RemindBtnMargin = new Thickness(24, 0, 0, 0);
                }
                else
                {
                    RemindBtnMargin = new Thickness(0);
                }
                OnPropertyChanged("RemindBtnVisible");
            }
        }
        /// <summary>
        /// 提醒按钮位置
        /// </summary>
        private Thickness _remindBtnMargin = new Thickness(24, 0, 0, 0);
        /// <summary>
        /// 提醒按钮位置
        /// </summary>
        public Thickness RemindBtnMargin
        {
            get
            {
                return _remindBtnMargin;
            }
            set
            {
                _remindBtnMargin = value;
                OnPropertyChanged("RemindBtnMargin");
            }
        }
        /// <summary>
        /// 更新按钮位置
        /// </summary>
        private Thickness _updateBtnMargin = new Thickness(24, 0, 0, 0);
        /// <summary>
        /// 更新按钮位置
        /// </summary>
        public Thickness UpdateBtnMargin
        {
            get
            {
                return _updateBtnMargin;
            }
            set
            {
                _updateBtnMargin = value;
                OnPropertyChanged("UpdateBtnMargin");
            }
        }
        /// <summary>
        /// 更新按钮显示
        /// </summary>
        private Visibility _updateBtnVisible = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// 更新按钮显示
        /// </summary>
        public Visibility UpdateBtnVisible
        {
            get
            {
                return _updateBtnVisible;
            }
            set
            {
                _updateBtnVisible = value;
                // Reads both other buttons' visibility, so it is set last; with neither visible
                // the update button gets no left margin.
                if ((RemindBtnVisible == System.Windows.Visibility.Visible) || (SkipBtnVisible == System.Windows.Visibility.Visible))
                {
                    UpdateBtnMargin = new Thickness(24, 0, 0, 0);
                }
                else
                {
                    UpdateBtnMargin = new Thickness(0);
                }
                OnPropertyChanged("UpdateBtnVisible");
            }
        }


        private bool _isNeedUpdate = false;
        /// <summary>
        /// No change notification is raised; the value reaches Settings through SetIsNeedUpdate.
        /// </summary>
        public bool IsNeedUpdate
        {
            get { return _isNeedUpdate; }
            set { _isNeedUpdate = value; }
        }

        #endregion

        #region 构造

        public UpdateViewModel(bool IsAutoUpdate)
        {
            _autoUpdate = IsAutoUpdate;
            _cultureName = LangResManager.GetCultureValues();
        }


        /// <summary>
        /// Runs on the caller's thread and then starts the worker. The thread is not marked as
        /// background, so it keeps the process alive while it polls.
        /// </summary>
        public void InitUpdateData()
        {
            string PhoneClean_Version = LangResManager.GetResourceValue("PhoneClean_Version");
            string PhoneClean_Build = LangResManager.GetResourceValue("PhoneClean_Build");
            string currText = LangResManager.GetResourceValue("text_id_297_1");
            CurrVersionText = string.Format(currText, PhoneClean_Version, PhoneClean_Build);
            Thread InitUpdateDataThread = new Thread(VerifyDownFilesStatue);
            InitUpdateDataThread.Name = "UpdateThread";
            InitUpdateDataThread.Start();
        }
        private void VerifyDownFilesStatue()
        {
            DownloadConfig dlfConfig = DownloadConfig.getInstence();
            // In manual mode this prepares the download path, shows the checking text, clears
            // cached downloads and starts a fresh config download. In auto mode it only waits on
            // whatever state the downloader already has.
            if (!_autoUpdate)
            {
                dlfConfig.SetDownLoadPath();
                UpdateText = LangResManager.GetResourceValue("text_id_301");
                dlfConfig.CleanDownloadCaches();
                dlfConfig.DownLoadCalrivioConfigFiles();
            }
            // Polls every 300 ms on this thread while the download is still Waiting.
            while (dlfConfig.StatueTypeEnum == ToolsHelper.StatueEnum.Waiting)
            {
                Thread.Sleep(300);
            }

            if (dlfConfig.StatueTypeEnum != ToolsHelper.StatueEnum.Waiting)
            {
                if (dlfConfig.StatueTypeEnum == ToolsHelper.StatueEnum.Success)
                {
                    ReadConfig();
                }
                else
                {
                    // On any non-success result only the update button shows, and it points to the
                    // agent's culture-specific download page.
                    UpdateText = LangResManager.GetResourceValue("text_id_300");
                    SkipBtnVisible = System.Windows.Visibility.Collapsed;
                    RemindBtnVisible = System.Windows.Visibility.Collapsed;
                    UpdateBtnVisible = System.Windows.Visibility.Visible;
                    AgentsCustom ctomInfo = AgentsCustom.CreateInstence();
                    UpdateNowURL = ctomInfo.GetCulturePageUrl("DownLoadUrl");
                }
                if (Application.Current != null)
                {
                    // Stopping the animation has to run on the UI thread, and it needs
                    // windowObject to be non-null.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        windowObject.StopRenderTransform1();
                    }));
                }
            }
        }
        public void ReadConfig()
        {
            // Only manual mode parses the config here, so in auto mode updateDataItem must come
            // from an earlier VerifyIsSkipVersion call, or nothing is shown. The bool it returns
            // is not used here.
            if (!_autoUpdate)
            {
                VerifyIsSkipVersion();
            }
            if (updateDataItem != null)
            {
                UpdateText = "";
                _updateVersion = updateDataItem.Version;
                _updateBuild = updateDataItem.Build;
                string VersionContent = LangResManager.GetResourceValue("text_id_297");
                VersionText = _updateVersion + "." + _updateBuild;
                VersionTips = string.Format(VersionContent, _updateVersion, _updateBuild);

                // The first line of UpdateText is the formatted version tip. VerifyButtonUIShow
                // replaces the whole text when the build is not newer.
                UpdateText += VersionTips + "\n";
                if (VerifyButtonUIShow())
                {
                    if (updateDataItem.LanguageList.Count > 0)
                    {
                        // Takes the notes for the current culture, or failing that "en-us". If
                        // neither exists, UpdateNowURL and the notes are left as they were.
                        LanguageModel lm = updateDataItem.LanguageList.Find(l => { return l.Language.ToLower() == _cultureName.ToLower(); });
                        if (lm == null)
                        {
                            lm = updateDataItem.LanguageList.Find(l => { return l.Language.ToLower() == "en-us"; });
                        }
                        if (lm != null)
                        {
                            UpdateNowURL = lm.Url;
                            StringBuilder UpdateTextBuilder = new StringBuilder();
                            string UpdateContent = LangResManager.GetResourceValue("text_id_298");
                            UpdateTextBuilder.Append(UpdateContent + "\n");
                            if (lm.TextList.Count > 0)
                            {
                                foreach (string text in lm.TextList)
                                {
                                    UpdateTextBuilder.Append(text + "\n");
                                }
                            }
                            UpdateText += UpdateTextBuilder.ToString();
                        }
                    }
                }
                // Persists the flag and URL whenever an update description was parsed, including
                // when no update is needed.
                SetIsNeedUpdate();
            }
        }

        /// <summary>
        /// Parses the downloaded local config into updateDataItem. It returns true when the offered
        /// build equals the stored skipped build, or is not numerically above the current build,
        /// e.g. offered "120" against current "118" gives false.
        /// </summary>
        public bool VerifyIsSkipVersion()
        {
            bool isSkip = false;

            DownloadConfig dlfConfig = DownloadConfig.getInstence();
            AnalyzeConfig anaConfig = AnalyzeConfig.getInstence();
            anaConfig.PlistPath = dlfConfig.LocalConfigPath;
            anaConfig.InitAnalyzeConfig();
            anaConfig.AnalyzeUpdateContent();
            updateDataItem = anaConfig.UpdateModel;
            if (updateDataItem != null)
            {
                string skipUpdate = GetSkipBuild();
                if (updateDataItem.Build == skipUpdate)
                {
                    isSkip = true;
                }
                if (!isSkip)
                {
                    string currBuild = LangResManager.GetResourceValue("PhoneClean_Build");
                    try
                    {
                        // Convert.ToInt32 turns null into 0, and non-numeric text throws; that
                        // exception is caught, which leaves the version not skipped.
                        if (Convert.ToInt32(updateDataItem.Build) <= Convert.ToInt32(currBuild))
                        {
                            isSkip = true;
                        }
                    }
                    catch
                    {
                        isSkip = false;
                    }
                }
            }
            return isSkip;
        }

        #endregion

        #region Command

        /// <summary>
        /// 立刻更新
        /// </summary>
        private ICommand _updateNowCommand;
        /// <summary>
        /// Each read builds a new RelayCommand that calls UpdateNowMethod.
        /// </summary>
        public ICommand UpdateNowCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    UpdateNowMethod();
                });
            }
            set { this._updateNowCommand = value; }
        }

        /// <summary>
        /// 跳过本版
        /// </summary>
        private ICommand _skipVersionCommand;
        public ICommand SkipVersionCommand
        {
            get
            {
                return new RelayCommand(param =>
                    {
                        SkipVersionMethod();
                    });
            }
            set { this._skipVersionCommand = value; }
        }

        /// <summary>
        /// 下次提醒
        /// </summary>
        private ICommand _remindCommand;
        public ICommand RemindCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    RemindUpdateMethod();
                });
            }
            set { this._remindCommand = value; }
        }

        #endregion

        #region Method
        
        /// <summary>
        /// 立刻更新
        /// </summary>
        private void UpdateNowMethod()
        {
            // Without a URL, for example when no notes language matched, clicking does nothing.
            if (!string.IsNullOrEmpty(UpdateNowURL))
            {
                ToolsHelperView.OpenWebPage(UpdateNowURL);
            }
        }

        /// <summary>
        /// 跳过本版
        /// </summary>
        private void SkipVersionMethod()
        {
            // Does nothing until ReadConfig has set _updateBuild; otherwise it stores that build
            // as skipped and closes the window.
            if (!string.IsNullOrEmpty(_updateBuild))
            {
                SetSkipBuild(_updateBuild);
                CloseUpdateWindow();
            }
        }

        /// <summary>
        /// 下次提醒
        /// </summary>
        private void RemindUpdateMethod()
        {
            // Closes without storing anything, so the same build is offered again at the next
            // check.
            CloseUpdateWindow();
        }

        /// <summary>
        /// 判断调用升级UI显示是否显示
        /// </summary>
        /// <returns></returns>
        private bool VerifyButtonUIShow()
        {
            // Three cases, checked in order. If the current build is below the minimum supported
            // build, only the update button shows, IsNeedUpdate is set and skipping has no effect.
            // If the offered build is newer, the update button shows, with skip and remind as well
            // unless the build was already skipped in manual mode. Otherwise all buttons hide, the
            // up-to-date text replaces UpdateText and the method returns false.
            bool isContinue = true;
            SoftwareInfo ConstSoftwareInfo = SoftwareInfo.getInstence();
            int updateBuild = 0;
            int supportBuild = 0;
            string currBuild = LangResManager.GetResourceValue("PhoneClean_Build");
            // An empty current build counts as 0, which puts it below any positive minimum or
            // update build.
            int currentBuild = string.IsNullOrEmpty(currBuild) ? 0 : Convert.ToInt32(currBuild);
            if (!string.IsNullOrEmpty(updateDataItem.Build))
            {
                updateBuild = Convert.ToInt32(updateDataItem.Build);
            }
            if (!string.IsNullOrEmpty(updateDataItem.SupportMinVersion))
            {
                try
                {
                    supportBuild = Convert.ToInt32(updateDataItem.SupportMinVersion);
                }
                catch
                {
                    // A minimum that is not numeric falls back to a fixed build number instead of
                    // failing.
                    supportBuild = 20151126;
                }
            }
            // Example: current 100 with minimum 105 is a forced update; current 110 with minimum
            // 105 and update 120 falls through to the optional-update branch.
            if (currentBuild < supportBuild)
            {
                SkipBtnVisible = System.Windows.Visibility.Collapsed;
                RemindBtnVisible = System.Windows.Visibility.Collapsed;
                UpdateBtnVisible = System.Windows.Visibility.Visible;
                IsNeedUpdate = true;
            }
            else if (currentBuild < updateBuild)
            {
                bool IsShowSkip = false;
                if (_autoUpdate)
                {
                    IsShowSkip = true;
                }
                else
                {
                    // _updateBuild is set by ReadConfig before this runs, so the check compares
                    // against the build being offered now.
                    string skipBuild = GetSkipBuild();
                    if (!string.IsNullOrEmpty(skipBuild))
                    {
                        if (skipBuild == _updateBuild)
                        {
                            IsShowSkip = false;
                        }
                        else
                        {
                            IsShowSkip = true;
                        }
                    }
                    else
                    {
                        IsShowSkip = true;
                    }
                }
                if (IsShowSkip)
                {
                    SkipBtnVisible = System.Windows.Visibility.Visible;
                    RemindBtnVisible = System.Windows.Visibility.Visible;
                }
                else
                {
                    SkipBtnVisible = System.Windows.Visibility.Collapsed;
                    RemindBtnVisible = System.Windows.Visibility.Collapsed;
                }

                UpdateBtnVisible = System.Windows.Visibility.Visible;
                IsNeedUpdate = false;
            }
            else
            {
                UpdateBtnVisible = System.Windows.Visibility.Collapsed;
                SkipBtnVisible = System.Windows.Visibility.Collapsed;
                RemindBtnVisible = System.Windows.Visibility.Collapsed;
                IsNeedUpdate = false;
                isContinue = false;
                UpdateText = LangResManager.GetResourceValue("text_id_299");
            }
            return isContinue;
        }

        /// <summary>
        /// 获取已跳过的版本
        /// </summary>
        /// <returns></returns>
        private string GetSkipBuild()
        {
            // Read failures are logged and give "", which never matches a non-empty build.
            string SkipBulidVal = "";
            try
            {
                SkipBulidVal = Settings.Default.SkipBulid;
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return SkipBulidVal;
        }
        /// <summary>
        /// 设置已跳过的版本
        /// </summary>
        /// <returns></returns>
        private void SetSkipBuild(string skipBuild)
        {
            // An empty build is ignored, so an existing skipped build is never cleared here.
            if (!string.IsNullOrEmpty(skipBuild))
            {
                try
                {
                    Settings.Default.SkipBulid = skipBuild;
                    Settings.Default.Save();
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
            }
        }

        private void SetIsNeedUpdate()
        {
            try
            {
                Settings.Default.IsNeedUpdate = IsNeedUpdate;
                Settings.Default.UpdateNowURL = UpdateNowURL;
                Settings.Default.Save();
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
        }

        private void CloseUpdateWindow()
        {
            // Runs synchronously on the UI thread and does nothing if no window was assigned.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (windowObject != null)
                {
                    windowObject.Close();
                }
            }));
        }

        #endregion


    }
}
