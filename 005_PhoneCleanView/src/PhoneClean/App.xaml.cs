/*
 * Runs as a single instance, startup sets up the culture and app name, and then shows a splash
 * window. OnStartup first asks ProcessHasBeenlaunched whether another process with the same name
 * is running, and if so shuts down at once. Otherwise it fixes the UI culture to en-US and stores
 * it in AppDomain data under "Lang". It then derives SoftwareInfo.ProgramAppName before opening
 * SplashWindow.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Collections.Generic;
using PhoneClean.Utilities;
using System.Globalization;
using ToolsHelper.RegisterInfo;

namespace PhoneClean {
  public partial class App : Application {
    protected override void OnStartup(StartupEventArgs e) {
      if (!ProcessHasBeenlaunched()) {
        base.OnStartup(e);
        CultureInfo cinfo = new CultureInfo("en-US");
        AppDomain.CurrentDomain.SetData("Lang", cinfo);
        Thread.CurrentThread.CurrentUICulture = cinfo;
        // Keeps the friendly name up to its first dot, e.g. "PhoneClean.exe" becomes "PhoneClean".
        SoftwareInfo.ProgramAppName = AppDomain.CurrentDomain.FriendlyName.Split('.')[0];

        SplashWindow splashWindow = new SplashWindow();
        splashWindow.Show();
      } else {
        Shutdown();
      }
    }

    protected override void OnExit(ExitEventArgs e) {
      base.OnExit(e);
    }

    private bool ProcessHasBeenlaunched() {
      bool result;
      try {
        List<string> list = new List<string>();
        Process[] processes = Process.GetProcesses();
        for (int i = 0; i < processes.Length; i++) {
          Process process = processes[i];
          // The current process matches itself, so one match is normal and a count above one means
          // another copy is running.
          if (process.ProcessName == Process.GetCurrentProcess().ProcessName) {
            list.Add(process.ProcessName);
          }
        }
        if (list.Count > 1) {
          result = true;
          return result;
        }
        result = false;
        return result;
      } catch (Exception) {
      }
      // If enumerating or reading processes throws, startup goes ahead as if no other instance
      // were running.
      result = false;
      return result;
    }
  }
}
