/*
 * Holds the one shared instance that downloads news and prompt triggers and decides whether to
 * show a prompt window for a given occasion. CreateTriggerList must run first: it downloads the
 * news file, parses it for this application's name and version, and stores the result as
 * SoftwareInfomer and TriggerList. Until it succeeds, QueryTriggerItem finds nothing and
 * ControlWindowLoadMode does nothing. ControlWindowLoadMode shows a trigger only while
 * IsDialogInformer is true and ConfigReg.ini does not mark that news item as already shown.
 * StartTimeDialog sets IsDialogInformer back to true after a delay.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PhoneCleanUI.Model;
using ToolsHelper.RegisterInfo;
using System.IO;
using ToolsHelper.Tool;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using PhoneCleanUI.View.Information;
using System.Windows.Interop;
using ToolsHelper.SysLog;
using PhoneCleanUI.View;
using PhoneCleanUI.Controls.WebBrowseControl;
using System.Windows.Controls;

namespace PhoneCleanUI.Utilities
{
    public class SingletonInfomer
    {
        /// <summary>
        /// Created by the first CreateInstence call and returned unchanged by every later call.
        /// </summary>
        private static SingletonInfomer _instence = null;
        private SoftwareInfomer _softwareInfomer;
        /// <summary>
        /// Delay in seconds for StartTimeDialog's timer, so the default timer fires once after 60
        /// seconds.
        /// </summary>
        private int _waitDialog = 60;
        private List<TriggerInfo> _triggerList;
        /// <summary>
        /// Gates ControlWindowLoadMode: while false, no prompt window opens. It starts true, and
        /// OnTick sets it back to true.
        /// </summary>
        private bool _isDialogInformer = true;
        /// <summary>
        /// Result of the most recent CreateTriggerList call, whether that call succeeded or failed.
        /// </summary>
        private UpdateStatueEnum _statueEnum;
        private bool _isLoadOnFinished = false;

        /// <summary>
        /// 创建InformationData单例
        /// </summary>
        /// <returns></returns>
        public static SingletonInfomer CreateInstence()
        {
            if (_instence == null)
            {
                _instence = new SingletonInfomer();
                return _instence;
            }
            else
            {
                return _instence;
            }
        }
        /// <summary>
        /// 获取和设置SoftwareInfomer属性
        /// </summary>
        public SoftwareInfomer SoftwareInfomer
        {
            get { return _softwareInfomer; }
            set { _softwareInfomer = value; }
        }
        /// <summary>
        /// 获取和设置触发列表
        /// </summary>
        public List<TriggerInfo> TriggerList
        {
            get { return _triggerList; }
            set { _triggerList = value; }
        }
    
        /// <summary>
        /// 触发提示窗口
        /// </summary>
        public bool IsDialogInformer
        {
            get { return _isDialogInformer; }
            set { _isDialogInformer = value; }
        }
        /// <summary>
        /// 是否获取到新闻提示，true代表获取到了
        /// </summary>
        public UpdateStatueEnum StatueEnum
        {
            get { return _statueEnum; }
            set { _statueEnum = value; }
        }
        /// <summary>
        /// 是否MainWindowLoad加载界面完成然后弹出提醒窗口
        /// </summary>
        public bool IsLoadOnFinished
        {
            get { return _isLoadOnFinished; }
            set { _isLoadOnFinished = value; }
        }
        private void CheckPromptXML()
        {
        }
        /// <summary>
        /// 创建触发对象列表
        /// </summary>
        /// <returns></returns>
        public UpdateStatueEnum CreateTriggerList()
        {
            // The inputs to the download are the application name lowercased, the news file
            // location taken from the language resources, and the application version.
            AntoPrompt prompt = new AntoPrompt();
            SoftwareInfo softwareinfo = SoftwareInfo.getInstence();
            string softName = softwareinfo.ProgramBaseInfo.AppName.ToString().ToLower();
            string xmlFileName = LanguageResManager.GetResourceValue("Software_Infomer_Url");
            string appVersion = softwareinfo.ProgramBaseInfo.AppVersion;
            // The trigger list is replaced only when the download reports Success; otherwise
            // the previous list, possibly null, is kept.
            UpdateStatueEnum StatueEnum = prompt.DownLoadNewsFiles(xmlFileName);
            if (StatueEnum == UpdateStatueEnum.Success)
            {
                // The parsed content is filtered by the lowercased name and the version. A null
                // result leaves the previous SoftwareInfomer and TriggerList in place.
                _softwareInfomer = prompt.DownLoadXMlAnalyzeContent(softName, appVersion);
                if (_softwareInfomer != null)
                {
                    _triggerList = _softwareInfomer.TriggerList;
                }
            }
            // The status is both stored and returned, so StatueEnum reflects the last attempt even
            // when that attempt failed.
            this._statueEnum = StatueEnum;
            return StatueEnum;
        }
        /// <summary>
        /// Check PhoneClean.Trigger Id Is Skip
        /// </summary>
        /// <returns></returns>
        private bool CheckNewsIdIsSkip(string NewsId,TriggerInfo triggerItem)
        {
            bool status = false;
            SoftwareInfo sowinfo = SoftwareInfo.getInstence();
            string section = sowinfo.ProgramBaseInfo.AppName.ToString();
            StringBuilder sb = new StringBuilder(300);
            string configPath = Path.Combine(CommonTools.GetRoamingCatalogue(), "AppVendorConfig\\ConfigReg.ini");
            if (File.Exists(configPath))
            {
                // Because the default is null, a missing key leaves the buffer empty, which gives
                // false. Values longer than the 300-character buffer are cut off and then fail the
                // comparison.
                Win32API.GetPrivateProfileString(section, NewsId, null, sb, 300, configPath);
                if (sb != null && !string.IsNullOrEmpty(sb.ToString()))
                {
                    if (sb.ToString() == triggerItem.Display)
                    {
                        status = true;
                    }
                    else
                    {
                        status = false;
                    }
                }
                else
                {
                    status = false;
                }
            }
            return status;
        }
        /// <summary>
        /// MainWindow Control PhoneClean.Trigger Occasion
        /// </summary>
        /// <param name="triggerOccasion">TriggerOccasion Enum</param>
        /// <param name="IsShowDialog">Show Type</param>
        public void ControlWindowLoadMode(TriggerOccasion triggerOccasion, bool IsShowDialog)
        {
            TriggerInfo triggerItem = QueryTriggerItem(triggerOccasion);
            if (triggerItem != null)
            {
                if (IsDialogInformer)
                {
                    //检测这条新闻是否已经弹出而且这条新闻Display为全局
                    bool hasShow = CheckNewsIdIsSkip(triggerItem.NewsId, triggerItem);
                    if (!hasShow)
                    {
                        string loadMode = triggerItem.ModeItem.ModeName;
                        if (!string.IsNullOrEmpty(loadMode))
                        {
                            WindowLoadMode enumLoadMode;
                            switch (loadMode.ToLower())
                            {
                                case "text":
                                    enumLoadMode = WindowLoadMode.TextContent;
                                    break;
                                case "page":
                                    enumLoadMode = WindowLoadMode.WebPage;
                                    break;
                                default:
                                    enumLoadMode = WindowLoadMode.Other;
                                    break;
                            }
                            if (enumLoadMode != WindowLoadMode.Other)
                            {
                                InformationWindow informWindow = new InformationWindow(triggerItem, enumLoadMode);
                                MainWindow window = MainWindowManager.CreateInstence().MainWindowObject;
                                if (window != null)
                                {
                                    // With a main window, the prompt is owned by it. Without one,
                                    // the prompt is made topmost so it is not hidden behind other
                                    // windows.
                                    informWindow.Owner = window;
                                }
                                else
                                {
                                    informWindow.Topmost = true;
                                }
                                if (!IsShowDialog)
                                {
                                    informWindow.Show();
                                }
                                else
                                {
                                    // ShowDialog blocks the caller until the prompt closes, while
                                    // Show returns at once.
                                    informWindow.ShowDialog();
                                }
                            }
                        }
                        else
                        {
                            LogMessager.WriteInfo("[SingletonInfomer]Trigger ModeName Is Null!");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 依据展示时机获取TriggerInfo对象
        /// </summary>
        /// <param name="triggerOccasion"></param>
        /// <returns></returns>
        public TriggerInfo QueryTriggerItem(TriggerOccasion triggerOccasion)
        {           
            TriggerInfo triggerItem = null;
            if (this.CheckTriggerListIsNull())
            {
                triggerItem = this.TriggerList.Find(t => t.TriggerName == triggerOccasion.ToString());
            }
            return triggerItem;
        }
        /// <summary>
        /// Despite its name, this returns true when the list has at least one item.
        /// </summary>
        private bool CheckTriggerListIsNull()
        {
            if(this.TriggerList != null && this.TriggerList.Count > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 开启定时器1min后触发提示窗口
        /// </summary>
        public void StartTimeDialog()
        {

            DispatcherTimer dispWindowTimer = new DispatcherTimer();
            dispWindowTimer.Tick += new EventHandler(OnTick);
            dispWindowTimer.Interval = TimeSpan.FromSeconds(_waitDialog);
            dispWindowTimer.Start();
        }
        /// <summary>
        /// 定时器事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnTick(object sender, EventArgs e)
        {
            // The sender timer is stopped after its first tick, so each timer re-enables prompts
            // exactly once.
            IsDialogInformer = true;
            DispatcherTimer timer = sender as DispatcherTimer;
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
        }

    }
}
