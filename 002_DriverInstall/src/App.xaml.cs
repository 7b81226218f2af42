/*
 * Starts the installer window as a single instance and reports the result to the sender given by
 * the first command-line argument. The argument is parsed first, so both outcomes can be reported.
 * If no other process shares this process's name, the main window is built, bound to its view
 * model and shown, then "OpenSuccessful" is sent. Otherwise "OpenFailed" is sent and the app shuts
 * down.
 */
using DriverInstall.Utilities;
using DriverInstall.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Diagnostics;

namespace DriverInstall
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Stays 0 when no argument is given.
        /// </summary>
        long SenderWindowIntper = 0;
        protected override void OnStartup(StartupEventArgs e)
        {
            string[] args = e.Args;
            if (args != null && args.Count() > 0)
            {
                // long.Parse throws on a non-numeric argument, and nothing here catches it.
                SenderWindowIntper = long.Parse(args.First());
            }
            if (!ProcessHasBeenlaunched())
            {
                base.OnStartup(e);

                MainWindow = new MainWindow(args);
                MainWindowViewModel viewModel = new MainWindowViewModel(MainWindow);
                MainWindow.DataContext = viewModel;
                MainWindow.Show();
                // Sent only after Show, so success means the window is visible.
                SendMessageToWindow("OpenSuccessful");
            }
            else
            {
                SendMessageToWindow("OpenFailed");
                Shutdown();
            }
        }

        private void SendMessageToWindow(string message)
        {
            try
            {
                // Every exception is swallowed, so a failed report never blocks startup or
                // shutdown.
                ContactWithSender.SendMessage("", SenderWindowIntper,
                    message);
            }
            catch
            {

            }
        }

        private bool ProcessHasBeenlaunched()
        {
            try
            {
                Process[] Minstance = Process.GetProcesses();
                var AppProcessName = Process.GetCurrentProcess().ProcessName;
                IEnumerable<Process> ps = Minstance.Where(p => p.ProcessName == AppProcessName);
                // The list includes the current process, so two processes with the same name give
                // a count of 2 and this returns true.
                if (ps != null && ps.Count() > 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                //这里容易发生异常，从而导致系统启动失败，所以发生异常后也认为启动过
                return true;
            }
        }
    }
}
