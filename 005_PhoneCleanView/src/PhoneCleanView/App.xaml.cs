/*
 * Runs the WPF application's startup: it installs crash handlers, prepares logging and analytics
 * identity, picks a UI culture, and shows the splash window as a modal dialog unless another
 * process with the same name is already running. OnStartup drives all of this in a fixed order.
 * Startup arguments are parsed before the tracking source is read, and the culture comes from
 * saved settings or from that tracking source. A duplicate instance calls Shutdown instead of
 * showing the splash. An unhandled exception on any thread is logged with version and domain
 * details, and then a bug report program beside the executable is started if one exists.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using ToolsHelper;
using ToolsHelper.SysLog;
using ToolsHelper.RegisterInfo;
using System.Diagnostics;
using PhoneCleanView;
using PhoneCleanView.Utilities;
using PhoneCleanView.Utilities.RegisterTools;
using System.Threading;
using PhoneCleanView.Utilities.GoogleSubmite;
using GoogleTracing;
using System.Security.Principal;
using System.Security.AccessControl;
using System.IO;
using System.Text;
using Core.Tracing.GA4;
using System.Diagnostics.Eventing;

namespace PhoneCleanView
{
    public partial class App : Application
    {
        /// <summary>
        /// Only InvalidOperationException is marked handled, so the UI keeps running after it. Any
        /// other dispatcher exception stays unhandled and ends up in the AppDomain handler
        /// registered in OnStartup.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            if (e.Exception is InvalidOperationException)
            {
                e.Handled = true;
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // This is registered before anything else, so a failure in any later startup step is
            // logged and starts the bug report.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionEventHandler);
            // The logger must be initialized before the first WriteInfo call below.
            ToolsHelper.SysLog.LogMessager.Init();
            // This is called before IsCustomTrack and trackSource are read, both here and in
            // GetLanguageByTrack.
            GoogleSubmitManager.GetInstance().AnalysisStartupArguments();
            CommonInfo commonInfo = CommonInfo.GetInstance();
            // With a custom track the analytics product name is the tracking source itself;
            // otherwise it is the localized product name.
            if (GoogleSubmitManager.IsCustomTrack)
            {
                commonInfo.ProductGAName = GoogleSubmitManager.trackSource;
            }
            else
            {
                commonInfo.ProductGAName = LangResManager.GetResourceValue("Product_Detail_Name");
            }
            commonInfo.ProductGAVersion = LangResManager.GetResourceValue("Product_Version_GA");
            commonInfo.ProductVersion = LangResManager.GetResourceValue("PhoneClean_Version");
            commonInfo.ProductName = "PhoneClean";
            // Version, name and CPU id are handed to the GA4 service before any tracing event is
            // raised below.
            Core.Tracing.GA4.GA4Service.Instance.SetTraceParameter(commonInfo.ProductGAVersion, commonInfo.ProductGAName, commonInfo.GetComputerCpuID());
            // IsFirstRun gates two one-time events: a startup count and the OS bitness as "64" or
            // "32". SplashWindow clears the flag only when IsDeAffiliate is true.
            if (PhoneCleanView.Properties.Settings.Default.IsFirstRun)
            {
                GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.App, ActionEnum.Startup, "1");
                GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.App, "SystemPlatform", Environment.Is64BitOperatingSystem ? "64" : "32");
            }
            // This reads the process bitness, not the OS bitness, so a 32-bit process on a 64-bit
            // OS logs the 32 bit banner.
            bool is64bitOS = Environment.Is64BitProcess;
            string isJpVersion = LangResManager.GetResourceValue("VersionLang");
            // The JP proxy build forces "ja-JP" whatever the resource says, which affects both the
            // log banner and the default culture.
            if (CustomizedVersionHelper.softwareVersion == EnumVersion.ProxyVersion_JP)
            {
                isJpVersion = "ja-JP";
            }
            if (is64bitOS)
            {
                if (isJpVersion == "ja-JP")
                {
                    LogMessager.WriteInfo("----------PhoneClean5 JP OnStartup 64 bit----------");
                }
                else
                {
                    LogMessager.WriteInfo("----------PhoneClean5 OnStartup 64 bit----------");
                }
            }
            else
            {
                if (isJpVersion == "ja-JP")
                {
                    LogMessager.WriteInfo("----------PhoneClean5 JP OnStartup 32 bit----------");
                }
                else
                {
                    LogMessager.WriteInfo("----------PhoneClean5 OnStartup 32 bit----------");
                }
            }
            ToolsHelper.SysLog.LogMessager.WriteInfo("Build Date:" + LangResManager.GetResourceValue("PhoneClean_Build"));
            SoftwareInfo.ProgramAppName = "PhoneClean";
            //if the track source is valid , make it special.
            string cultureName = GetLanguageByTrack(isJpVersion);
            LogMessager.WriteInfo("Default language:" + cultureName);
            LogMessager.WriteInfo("PhoneClean Version:" + LangResManager.GetResourceValue("PhoneClean_Version"));
            LogMessager.WriteInfo("PhoneClean Release Time:" + LangResManager.GetResourceValue("PhoneClean_Build"));
            LogMessager.WriteInfo("IsAffiliate:" + LangResManager.GetResourceValue("IsAffiliate"));
            // This check runs after the banner lines, so a second launch still leaves its banner
            // in the log before it shuts down.
            bool processHasBeenlaunched = ProcessHasBeenlaunched();
            if (!processHasBeenlaunched)
            {
                // The culture is set before any window is built, so resource lookups in the splash
                // and main window use the chosen language. Affiliate info and the registration
                // manager are initialized before the splash depends on them.
                WriteSystemLog();
                LangResManager.SetCurrCulture(cultureName);
                AgentsCustom agentsCustom = AgentsCustom.CreateInstence();
                agentsCustom.InitAgentsCustom();
                SoftwareInfo.IsAffiliate = agentsCustom.IsAffiliate;
                PhoneCleanView.Utilities.RegisterTools.RegisterManager.CreateInstence().Init();//注册器初始化
                SplashWindow splashWindow = new SplashWindow();
                // ShowDialog blocks OnStartup until the splash window closes.
                splashWindow.ShowDialog();
            }
            else
            {
                // A second instance exits without showing any window.
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Example: with an empty saved culture, a non-JP build, a first run and trackSource
        /// "pc_de_x", the result is "de-DE". Matches are substring tests tried in order ar, de, es,
        /// fr, jp, so a source containing both "ar" and "de" gets "ar-AR". Every path that leaves
        /// the name empty falls back to "en-US".
        /// </summary>
        private string GetLanguageByTrack(string isJpVersion)
        {
            bool firstUse = PhoneCleanView.Properties.Settings.Default.IsFirstRun;
            string cultureName = PhoneCleanView.Properties.Settings.Default.Culture.Trim();
            if (string.IsNullOrEmpty(cultureName))
            {
                if (isJpVersion == "ja-JP")
                {
                    cultureName = "ja-JP";
                }
                else if (firstUse)
                {
                    if (GoogleSubmitManager.trackSource.Contains("ar"))
                    {
                        cultureName = "ar-AR";
                    }
                    else if (GoogleSubmitManager.trackSource.Contains("de"))
                    {
                        cultureName = "de-DE";
                    }
                    else if (GoogleSubmitManager.trackSource.Contains("es"))
                    {
                        cultureName = "es-MX";
                    }
                    else if (GoogleSubmitManager.trackSource.Contains("fr"))
                    {
                        cultureName = "fr-FR";
                    }
                    else if (GoogleSubmitManager.trackSource.Contains("jp"))
                    {
                        cultureName = "ja-JP";
                    }
                }
            }
            if (string.IsNullOrEmpty(cultureName))
            {
                cultureName = "en-US";
            }
            return cultureName;
        }

        /// <summary>
        /// Copies recent error entries from the Windows Application event log into the program log.
        /// This runs on a background thread so reading the event log does not delay startup.
        /// </summary>
        private void WriteSystemLog()
        {
            try
            {
                Thread thread = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                    StringBuilder systemLog = new StringBuilder();
                    EventLog eventLog = new EventLog("Application");
                    EventLogEntryCollection eventEntries = eventLog.Entries;
                    systemLog.AppendLine();
                    // The walk goes from the newest entry backwards and stops at the first one
                    // older than two hours. Only Error entries inside that window are kept.
                    for (int i = eventEntries.Count - 1; i >= 0; i--)
                    {
                        if (eventEntries[i].TimeWritten.AddHours(2) >= DateTime.Now)
                        {
                            if (eventEntries[i].EntryType == System.Diagnostics.EventLogEntryType.Error)
                            {
                                systemLog.AppendLine("System log[" + eventEntries[i].TimeWritten.ToString("yyyy-MM-dd HH:mm:ss") + "]: " + eventEntries[i].Message);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    // The leading AppendLine makes the builder non-empty, so this write happens
                    // even when no errors matched.
                    if (systemLog.Length > 0)
                    {
                        LogMessager.WriteInfo(systemLog.ToString());
                    }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("WriteSystemLog Exception:" + ex.Message);
                    }
                }));
                // The outer catch only covers creating and starting the thread. Errors while
                // reading the log are caught inside the thread and logged.
                thread.Start();
            }
            catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// The current process is counted too, so more than one match means another copy is already
        /// running. If the process list cannot be read, the method returns true and startup is
        /// aborted.
        /// </summary>
        private bool ProcessHasBeenlaunched()
        {
            try
            {
                Process[] processes = Process.GetProcesses();
                string AppProcessName = Process.GetCurrentProcess().ProcessName;
                var procs = processes.Where(p => p.ProcessName == AppProcessName);
                if (procs != null && procs.Count() > 1)
                {
                    //This procee has been launched
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Check ProcessHasBeenlaunched Exception:" + ex.Message);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exception objects that are not System.Exception are ignored. Otherwise the report holds
        /// version, build date, the domain manager assembly, the application base directory, the
        /// message and the stack trace.
        /// </summary>
        private void UnhandledExceptionEventHandler(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception)
            {
                Exception exception = e.ExceptionObject as Exception;
                StringBuilder stringBuilder = new StringBuilder();
                AppDomainSetup appDomainSetup = (sender as AppDomain).SetupInformation;
                stringBuilder.Append("Version:" + LangResManager.GetResourceValue("PhoneClean_Version") + "    ReleaseDate:" + LangResManager.GetResourceValue("PhoneClean_Build") + "\r\n");
                stringBuilder.Append("====================================================\r\n");
                stringBuilder.Append(appDomainSetup.AppDomainManagerAssembly + "\r\n");
                stringBuilder.Append(appDomainSetup.ApplicationBase + "\r\n");
                stringBuilder.Append("Exception:" + exception.Message + "\r\n");
                stringBuilder.Append("StackTrace:" + exception.StackTrace + "\r\n");
                LogMessager.WriteInfo(stringBuilder.ToString());
                OnStartBugReport();
            }
        }

        /// <summary>
        /// BugReport.exe is looked up in the application base directory and started with no
        /// arguments, and only if the file exists.
        /// </summary>
        private void OnStartBugReport()
        {
            string bugreportPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BugReport.exe");
            if (File.Exists(bugreportPath))
            {
                Process.Start(new ProcessStartInfo(bugreportPath));
            }
        }
    }
}
