/*
 * Drives the update window. It shows the running version, then checks on a worker thread whether
 * the shared DownloadConfig has fetched the update configuration. The configuration is parsed
 * through AnalyzeConfig, and the code decides which of the update, skip and remind buttons appear.
 * InitUpdateData starts the flow; VerifyDownFilesStatue waits for the download and calls
 * ReadConfig on success. ReadConfig calls VerifyIsSkipVersion (in manual mode) and
 * VerifyButtonUIShow to fill the text, buttons and download link. The skipped build, the
 * need-to-update flag and the link are persisted in application Settings, and the command handlers
 * open the link, record a skip or close the window.
 */
using PhoneCleanUI.Command;
using PhoneCleanUI.Properties;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View.Window;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using RegisterInfo = ToolsHelper.RegisterInfo;
using ToolsHelper.SysLog;
using ToolsHelper;

namespace PhoneCleanUI.ViewModel.Window
{
    /// <summary>
    /// 更新窗体的视图代码
    /// </summary>
    public class UpdateViewModel : ViewModelBase
    {
        /// <summary>
        /// 存储当前语言和地区
        /// </summary>
        string _cultureName = "";

        #region 成员对象
        /// <summary>
        /// Parsed update entry. Only VerifyIsSkipVersion assigns it, so ReadConfig sees null until
        /// that method has run.
        /// </summary>
        private UpdateDataModel updateDataItem;
        /// <summary>
        /// True for an automatic check. It stops VerifyDownFilesStatue from starting a download and
        /// ReadConfig from reparsing the config, and it makes a newer build always offer skip and
        /// remind.
        /// </summary>
        private bool _autoUpdate;
        /// <summary>
        /// Set by the code that creates the window; CloseUpdateWindow closes it and does nothing
        /// while it is null.
        /// </summary>
        public UpdateWindow windowObject;
        /// <summary>
        /// True only when the running build is below the minimum supported build; SetIsNeedUpdate
        /// persists it.
        /// </summary>
        private bool _isNeedUpdate;
        private ICommand _updateNowCommand;
        private ICommand _skipVersionCommand;
        private ICommand _remindCommand;

        /// <summary>
        /// _updateVersion and _updateBuild hold the offered version and build once ReadConfig has
        /// run; while _updateBuild is empty the skip command does nothing.
        /// </summary>
        private string _updateVersion = "";
        private string _updateBuild = "";
        private string _versionTips = "";
        private string _currVersionText = "";
        private string _updateText = "";
        private string _updateNowURL = "";
        private string _versionText = "";
        /// <summary>
        /// All three buttons start collapsed until VerifyDownFilesStatue or VerifyButtonUIShow
        /// decides which to show.
        /// </summary>
        private Visibility _skipBtnVisible = Visibility.Collapsed;
        private Visibility _remindBtnVisible = Visibility.Collapsed;
        private Visibility _updateBtnVisible = Visibility.Collapsed;
        #endregion

        #region 属性
        public string VersionTips
        {
            get { return _versionTips; }
            set
            {
                _versionTips = value;
                base.OnPropertyChanged("VersionTips");
            }
        }

        public string CurrVersionText
        {
            get { return _currVersionText; }
            set
            {
                _currVersionText = value;
                base.OnPropertyChanged("CurrVersionText");
            }
        }

        public string UpdateText
        {
            get { return _updateText; }
            set
            {
                _updateText = value;
                base.OnPropertyChanged("UpdateText");
            }
        }

        public string UpdateNowURL
        {
            get { return _updateNowURL; }
            set
            {
                _updateNowURL = value;
                base.OnPropertyChanged("UpdateNowURL");
            }
        }

        public string VersionText
        {
            get { return _versionText; }
            set
            {
                _versionText = value;
                base.OnPropertyChanged("VersionText");
            }
        }

        public Visibility SkipBtnVisible
        {
            get { return _skipBtnVisible; }
            set
            {
                _skipBtnVisible = value;
                base.OnPropertyChanged("SkipBtnVisible");
            }
        }

        public Visibility RemindBtnVisible
        {
            get { return _remindBtnVisible; }
            set
            {
                _remindBtnVisible = value;
                base.OnPropertyChanged("RemindBtnVisible");
            }
        }

        public Visibility UpdateBtnVisible
        {
            get { return _updateBtnVisible; }
            set
            {
                _updateBtnVisible = value;
                base.OnPropertyChanged("UpdateBtnVisible");
            }
        }

        /// <summary>
        /// Raises no change notification; SetIsNeedUpdate reads it when persisting the result.
        /// </summary>
        public bool IsNeedUpdate
        {
            get { return _isNeedUpdate; }
            set { _isNeedUpdate = value; }
        }

        public ICommand UpdateNowCommand
        {
            // Each read builds a new RelayCommand that ignores its parameter and calls the
            // handler; the skip and remind commands below follow the same pattern.
            get { return new RelayCommand(param => UpdateNowMethod()); }
            set { _updateNowCommand = value; }
        }

        public ICommand SkipVersionCommand
        {
            get { return new RelayCommand(param => SkipVersionMethod()); }
            set { _skipVersionCommand = value; }
        }

        public ICommand RemindCommand
        {
            get { return new RelayCommand(param => RemindUpdateMethod()); }
            set { _remindCommand = value; }
        }
        #endregion

        public UpdateViewModel(bool IsAutoUpdate)
        {
            // The culture name is read once here and later chooses the release-notes language in
            // ReadConfig.
            _autoUpdate = IsAutoUpdate;
            _cultureName = LanguageResManager.GetCultureValues();
        }

        /// <summary>
        /// 初始化更新数据
        /// </summary>
        public void InitUpdateData()
        {
            string version = LanguageResManager.GetResourceValue("PhoneClean_Version");
            string build = LanguageResManager.GetResourceValue("PhoneClean_Build");
            string format = LanguageResManager.GetResourceValue("text_id_297_1");
            // Shows the running version and build through a format resource, then runs
            // VerifyDownFilesStatue on a new thread so its polling loop does not block the calling
            // thread.
            CurrVersionText = string.Format(format, version, build);
            Thread thread = new Thread(() => VerifyDownFilesStatue());
            thread.Start();
        }

        /// <summary>
        /// 检查配置文件下载状态
        /// </summary>
        private void VerifyDownFilesStatue()
        {
            // Shared singleton; its StatueTypeEnum is the state this method waits on.
            DownloadConfig config = DownloadConfig.getInstence();
            // A manual check starts its own download: it selects the path by resource key, shows a
            // waiting text, clears cached files, then starts fetching. In auto mode nothing is
            // started here and the method only waits on the singleton's state.
            if (!_autoUpdate)
            {
                config.SetDownLoadPath("url_text_5");
                UpdateText = LanguageResManager.GetResourceValue("text_id_301");
                config.CleanDownloadCaches();
                config.DownLoadCalrivioConfigFiles();
            }
            // Polls every 300 ms on this worker thread while the download state is still Waiting.
            while (config.StatueTypeEnum == StatueEnum.Waiting)
            {
                Thread.Sleep(300);
            }
            if (config.StatueTypeEnum != StatueEnum.Waiting)
            {
                if (config.StatueTypeEnum == StatueEnum.Success)
                {
                    ReadConfig();
                    return;
                }
                // Any finished state other than Success leaves only the update button visible,
                // linked to the general download page from resources.
                UpdateText = LanguageResManager.GetResourceValue("text_id_300");
                SkipBtnVisible = Visibility.Collapsed;
                RemindBtnVisible = Visibility.Collapsed;
                UpdateBtnVisible = Visibility.Visible;
                UpdateNowURL = LanguageResManager.GetResourceValue("url_pc_download");
                return;
            }
        }

        /// <summary>
        /// 读取更新配置
        /// </summary>
        public void ReadConfig()
        {
            // Manual checks parse the downloaded config here. In auto mode updateDataItem is only
            // set if VerifyIsSkipVersion was called earlier; otherwise nothing below runs.
            if (!_autoUpdate)
            {
                VerifyIsSkipVersion();
            }
            if (updateDataItem != null)
            {
                // The text is rebuilt from scratch, starting with a version line; e.g. version 3.1
                // and build 120 give VersionText 3.1.120.
                UpdateText = "";
                _updateVersion = updateDataItem.Version;
                _updateBuild = updateDataItem.Build;
                string tipsFormat = LanguageResManager.GetResourceValue("text_id_297");
                VersionText = _updateVersion + "." + _updateBuild;
                VersionTips = string.Format(tipsFormat, _updateVersion, _updateBuild);
                UpdateText = UpdateText + VersionTips + "\n";
                // VerifyButtonUIShow runs first because it sets the buttons. Release notes are
                // only added when it returns true, meaning a newer build exists.
                if (VerifyButtonUIShow() && updateDataItem.LanguageList.Count > 0)
                {
                    List<LanguageModel> languageList = updateDataItem.LanguageList;
                    // Matches the cached culture case-insensitively, so zh-CN equals zh-cn, then
                    // falls back to en-us. If neither entry exists, the link and notes stay
                    // unchanged.
                    LanguageModel language = languageList.Find(l => l.Language.ToLower() == _cultureName.ToLower());
                    if (language == null)
                    {
                        language = updateDataItem.LanguageList.Find(l => l.Language.ToLower() == "en-us");
                    }
                    if (language != null)
                    {
                        // The per-language URL becomes the update button's target and is persisted
                        // by SetIsNeedUpdate.
                        UpdateNowURL = language.Url;
                        StringBuilder builder = new StringBuilder();
                        string title = LanguageResManager.GetResourceValue("text_id_298");
                        builder.Append(title + "\n");
                        if (language.TextList.Count > 0)
                        {
                            foreach (string text in language.TextList)
                            {
                                builder.Append(text + "\n");
                            }
                        }
                        UpdateText += builder.ToString();
                    }
                }
                // Runs whenever config data exists, even when no newer build is offered, so the
                // stored flag, link and config version follow the latest check.
                SetIsNeedUpdate();
            }
        }

        /// <summary>
        /// 判断是否跳过此版本
        /// </summary>
        public bool VerifyIsSkipVersion()
        {
            // Skips when the offered build matches the one saved by the skip button, or is
            // numerically not newer than the running build. As a side effect it reparses the local
            // config and sets updateDataItem, which ReadConfig relies on.
            bool isSkip = false;
            DownloadConfig downloadConfig = DownloadConfig.getInstence();
            AnalyzeConfig analyzeConfig = AnalyzeConfig.getInstence();
            analyzeConfig.PlistPath = downloadConfig.LocalConfigPath;
            analyzeConfig.InitAnalyzeConfig();
            analyzeConfig.AnalyzeUpdateContent();
            updateDataItem = analyzeConfig.UpdateModel;
            if (updateDataItem != null)
            {
                string skipBuild = GetSkipBuild();
                if (updateDataItem.Build == skipBuild)
                {
                    isSkip = true;
                }
                if (!isSkip)
                {
                    string currentBuild = LanguageResManager.GetResourceValue("PhoneClean_Build");
                    try
                    {
                        // E.g. offered 120 against running 120 is skipped. If either value is not
                        // a valid integer, the conversion throws and the version counts as not
                        // skipped.
                        if (Convert.ToInt32(updateDataItem.Build) <= Convert.ToInt32(currentBuild))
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

        private void UpdateNowMethod()
        {
            // The link stays empty until the failure branch or a matching language entry sets it;
            // until then the command does nothing.
            if (!string.IsNullOrEmpty(UpdateNowURL))
            {
                ToolsHelpeView.OpenURL_shellMethod(UpdateNowURL);
            }
        }

        private void SkipVersionMethod()
        {
            // Records a skip only once an offered build is known. The saved build is what
            // VerifyIsSkipVersion and VerifyButtonUIShow compare against on later checks; the
            // window then closes.
            if (!string.IsNullOrEmpty(_updateBuild))
            {
                SetSkipBuild(_updateBuild);
                CloseUpdateWindow();
            }
        }

        private void RemindUpdateMethod()
        {
            // Remind later only closes the window; nothing is persisted, so the same build is
            // offered on the next check.
            CloseUpdateWindow();
        }

        /// <summary>
        /// 根据版本判断按钮的显示
        /// </summary>
        private bool VerifyButtonUIShow()
        {
            // Chooses among three cases by comparing the running build with the config's minimum
            // supported build and its offered build.
            bool result = true;
            RegisterInfo.SoftwareInfo.getInstence();
            int updateBuild = 0;
            int minBuild = 0;
            string currentBuildText = LanguageResManager.GetResourceValue("PhoneClean_Build");
            // An empty build text counts as 0. These two conversions have no try block, so
            // non-numeric text throws, while a bad SupportMinVersion falls back to a fixed build
            // number.
            int currentBuild = !string.IsNullOrEmpty(currentBuildText) ? Convert.ToInt32(currentBuildText) : 0;
            if (!string.IsNullOrEmpty(updateDataItem.Build))
            {
                updateBuild = Convert.ToInt32(updateDataItem.Build);
            }
            if (!string.IsNullOrEmpty(updateDataItem.SupportMinVersion))
            {
                try
                {
                    minBuild = Convert.ToInt32(updateDataItem.SupportMinVersion);
                }
                catch (Exception)
                {
                    minBuild = 20130812;
                }
            }
            // E.g. minimum 100, running 90: the update is mandatory, so only the update button
            // shows and IsNeedUpdate becomes true.
            if (currentBuild < minBuild)
            {
                SkipBtnVisible = Visibility.Collapsed;
                RemindBtnVisible = Visibility.Collapsed;
                UpdateBtnVisible = Visibility.Visible;
                IsNeedUpdate = true;
            }
            else if (currentBuild < updateBuild)
            {
                // E.g. running 100, offered 120, minimum 90: the update is optional. Auto checks
                // always offer skip and remind. Manual checks hide them when the saved skip build
                // equals _updateBuild, which ReadConfig sets before calling here.
                bool showButtons = false;
                if (_autoUpdate)
                {
                    showButtons = true;
                }
                else
                {
                    string skipBuild = GetSkipBuild();
                    if (!string.IsNullOrEmpty(skipBuild))
                    {
                        if (skipBuild == _updateBuild)
                        {
                            showButtons = false;
                        }
                        else
                        {
                            showButtons = true;
                        }
                    }
                    else
                    {
                        showButtons = true;
                    }
                }
                if (showButtons)
                {
                    SkipBtnVisible = Visibility.Visible;
                    RemindBtnVisible = Visibility.Visible;
                }
                else
                {
                    SkipBtnVisible = Visibility.Collapsed;
                    RemindBtnVisible = Visibility.Collapsed;
                }
                UpdateBtnVisible = Visibility.Visible;
                IsNeedUpdate = false;
            }
            else
            {
                // Running build at or above the offered one: all buttons hide and the result is
                // false. UpdateText is replaced by a resource message, which drops the version
                // line ReadConfig wrote.
                UpdateBtnVisible = Visibility.Collapsed;
                SkipBtnVisible = Visibility.Collapsed;
                RemindBtnVisible = Visibility.Collapsed;
                IsNeedUpdate = false;
                result = false;
                UpdateText = LanguageResManager.GetResourceValue("text_id_299");
            }
            return result;
        }

        private string GetSkipBuild()
        {
            // An empty string is returned when the setting cannot be read; the error is logged,
            // not thrown.
            string skipBuild = "";
            try
            {
                skipBuild = Settings.Default.SkipBulid;
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return skipBuild;
        }

        private void SetSkipBuild(string skipBuild)
        {
            // Empty values are ignored, so a blank build never overwrites a saved skip.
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
                // Persists the check's outcome and passes the offered version string to
                // ActivateManager. Any failure is logged and does not stop the check.
                Settings.Default.IsNeedUpdate = IsNeedUpdate;
                Settings.Default.UpdateNowURL = UpdateNowURL;
                Settings.Default.Save();
                ActivateManager manager = ActivateManager.CreateInstence();
                manager.SetConfigVersion(VersionText);
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
        }

        private void CloseUpdateWindow()
        {
            // Invoke runs the close on the application dispatcher thread and blocks until it
            // finishes, so the window is closed on its own thread whichever thread calls this.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (windowObject != null)
                {
                    windowObject.Close();
                }
            }));
        }
    }
}
