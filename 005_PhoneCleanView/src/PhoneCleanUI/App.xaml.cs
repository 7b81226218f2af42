/*
 * Starts the WPF application: it names the program, starts logging, picks a UI culture and
 * language flags, then refuses to open a second running copy before showing the splash window.
 * OnStartup resolves the culture from the VersionLang resource and the saved Culture setting. It
 * stores the language flags on the shared WindowObjectManage instance and sets the culture before
 * the single-instance check. The dispatcher handler logs each exception that reaches it but
 * swallows only InvalidOperationException.
 */
using System;
using System.Linq;
using System.Windows;
using PhoneCleanUI.Utilities;
using ToolsHelper.RegisterInfo;
using ToolsHelper.SysLog;
using System.Diagnostics;
using System.Windows.Threading;

namespace PhoneCleanUI
{
    public partial class App : Application
    {
        /// <summary>
        /// Only InvalidOperationException is marked handled; other exceptions are logged and then
        /// left unhandled.
        /// </summary>
        private void Application_DispatcherUnhandledException(
            object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            LogMessager.WriteInfo(e.Exception.Message);
            if (e.Exception is System.InvalidOperationException)
            {
                e.Handled = true;
            }

        }
        protected override void OnStartup(StartupEventArgs e)
        {
            String appName = "PhoneClean";
            SoftwareInfo.ProgramAppName = appName;

            LogMessager.Init();
            WindowObjectManage wins = WindowObjectManage.CreateInstence();

            String versionLang = "";
            try 
            {
                // ja-JP and de-DE builds turn off language selection; ja-JP also sets the Japanese
                // flag, while de-DE leaves IsJpVersion as it was.
                versionLang = LanguageResManager.GetResourceValue("VersionLang");
                if (versionLang == "ja-JP")
                {
                    wins.IsSelLang = false;
                    wins.IsJpVersion = true;
                }
                else if (versionLang == "de-DE")
                {
                    wins.IsSelLang = false;
                }
                else
                {
                    wins.IsSelLang = true;
                    wins.IsJpVersion = false;
                }
                // With no VersionLang, the saved Culture setting is used, then en-US. For any
                // other value besides ja-JP and de-DE, the saved setting replaces it when the two
                // differ, so VersionLang fr-FR with saved es-ES yields es-ES.
                if (String.IsNullOrEmpty(versionLang))
                {
                    versionLang = PhoneCleanUI.Properties.Settings.Default.Culture.Trim();
                    if (String.IsNullOrEmpty(versionLang))
                    {
                        versionLang = "en-US";
                    }
                }
                else if (versionLang != "ja-JP" && versionLang != "de-DE")
                {
                    String lang = PhoneCleanUI.Properties.Settings.Default.Culture.Trim();
                    if (lang != versionLang)
                    {
                        versionLang = lang;
                    }
                }
            }
            catch
            {
                // A failed lookup turns language selection back on and uses en-US.
                wins.IsSelLang = true;
                versionLang = "en-US";
            }
            LanguageResManager.SetCurrCulture(versionLang);

            // The culture is set even for a second instance that then shuts down at once.
            if (!ProcessHasBeenlaunched())
            {
                LogMessager.WriteInfo("----------------------PhoneClean - 3 X64 Startup--------------------------");
                LogMessager.WriteInfo("Is VersionLang:" + versionLang);
                LogMessager.WriteInfo("PhoneClean Version:" + LanguageResManager.GetResourceValue("PhoneClean_Version"));
                LogMessager.WriteInfo("PhoneClean Build:" + LanguageResManager.GetResourceValue("PhoneClean_Build"));
                base.OnStartup(e);
                // With OnExplicitShutdown, closing the splash does not end the app; Shutdown must
                // be called explicitly.
                this.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
                // The edition (SoftwareData beside the exe, else Free) is set before the splash
                // reads it.
                ConfigDataManage.CreateInstence().OnStartupInitData();
                SplashWindow splsh = null;
                
                splsh = new SplashWindow();

                // ShowDialog blocks OnStartup here until the splash closes.
                splsh.ShowDialog();
            }
            else
            {
                this.Shutdown();
            }
        }
        private Boolean ProcessHasBeenlaunched()
        {
            try
            {
                System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
                string AppProcessName = Process.GetCurrentProcess().ProcessName;
                var AppProcess = from p in processes where p.ProcessName == AppProcessName select p;
                // The count includes this process, so more than one match means another copy with
                // the same process name is running.
                if (AppProcess != null && AppProcess.Count() > 1)
                { 
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                // If the process list cannot be read, startup treats the app as already running
                // and shuts down.
                return true;
            }
        }
    }
}
