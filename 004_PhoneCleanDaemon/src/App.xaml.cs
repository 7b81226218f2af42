/*
 * Starts a single hidden daemon instance of the application and reports crashes. OnStartup
 * initialises logging and hooks the AppDomain crash handler. It then checks for another process
 * whose name contains "SilentCleanServer". If none is found, it marks the software as a daemon and
 * opens a MainWindow that never appears on screen or in the taskbar; otherwise it shuts down.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Text;

using ToolsHelper.SysLog;
using ToolsHelper.RegisterInfo;
using System.Collections.Generic;
using System.Collections;

namespace PhoneCleanDaemon
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Only InvalidOperationException is marked handled here. Any other exception stays
            // unhandled and can reach the AppDomain handler.
            if (e.Exception is InvalidOperationException)
            {
                e.Handled = true;
            }

        }

        protected override void OnStartup(StartupEventArgs e)
        {
            LogMessager.Init();
            LogMessager.WriteInfo("--------------silent clean startup-----------------");
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionEventHandler);

            // Showing and then hiding the window creates and loads it while leaving it invisible.
            if (!ProcessHasBeenlaunched())
            {
                // IsDaemon is set before getInstence is called.
                SoftwareInfo.IsDaemon = true;
                SoftwareInfo.getInstence();
                MainWindow window = new MainWindow();
                window.ShowInTaskbar = false;
                window.Show();
                window.Hide();
            }
            else
            {
                LogMessager.WriteInfo("Silent clean Has been launched!");
                System.Windows.Application.Current.Shutdown();
            }

        }

        private bool ProcessHasBeenlaunched()
        {
            try
            {
                int currentId = Process.GetCurrentProcess().Id;
                // The name is matched by substring, so any process whose name contains the text
                // counts. The current process is excluded by Id.
                IEnumerable<Process> processes = Process.GetProcesses().Where(p => p.Id != currentId && p.ProcessName.Contains("SilentCleanServer"));
                if (processes != null && processes.Count() >= 1)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Check ProcessHasBeenlaunched Exception:" + ex.Message);
                // A failed check counts as already launched, so startup takes the shutdown branch.
                return true;
            }
        }

        private void UnhandledExceptionEventHandler(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception)
            {
                Exception exception = e.ExceptionObject as Exception;
                StringBuilder stringBuilder = new StringBuilder();
                // Casts the sender to AppDomain to read its setup information.
                AppDomainSetup setup = (sender as System.AppDomain).SetupInformation;
                stringBuilder.Append("PhoneCleanDemon Error");
                stringBuilder.Append("====================================================\r\n");
                stringBuilder.Append(setup.AppDomainManagerAssembly + "\r\n");
                stringBuilder.Append(setup.ApplicationBase + "\r\n");
                stringBuilder.Append("Exception:" + exception.Message + "\r\n");
                stringBuilder.Append("StackTrace:" + exception.StackTrace + "\r\n");
                LogMessager.WriteInfo(stringBuilder.ToString());
                // Logs the crash details first, then launches the bug reporter.
                OnStartBugReport();
            }
        }

        private void OnStartBugReport()
        {
            // BugReport.exe is looked up in the application base directory and started only if it
            // exists there.
            string reportPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BugReport.exe");
            if (File.Exists(reportPath))
            {
                ProcessStartInfo info = new ProcessStartInfo(reportPath);
                Process.Start(info);
            }
        }
    }
}
