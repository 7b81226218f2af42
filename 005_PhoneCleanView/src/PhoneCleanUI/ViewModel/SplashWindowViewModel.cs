/*
 * Drives the splash screen's fade-in and fade-out and the hand-off to the main window. The
 * constructor sets the device log path and splash image, creates the main window and its view
 * model, then fades ShadeBorder in over 1.3 seconds. When the fade-in ends with no device
 * connected yet, a one-second timer fires. If a device is still not connected, the splash fades
 * out over one second. After the fade-out, the splash is hidden, the main window is shown modally,
 * and the splash is closed once the main window returns.
 */
using System;
using System.Windows;
using PhoneCleanUI.Command;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Threading;
using PhoneCleanUI.View;
using System.Windows.Controls;
using System.Windows.Resources;
using System.IO;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View.ViewControl;
using PhoneCleanUI.Model;
using PhoneCleanUI.Animation;
using System.Diagnostics;
using ToolsHelper.RegisterInfo;
using ToolsHelper.Tool;
using ToolsHelper.SysLog;
using PhoneCleanUI.ViewModel.ViewControlViewModel;
using CommonTools = ToolsHelper.Tool.CommonTools;

namespace PhoneCleanUI.ViewModel
{
   public class SplashWindowViewModel : ViewModelBase
   {
	   /// <summary>
	   /// Public window reference, null-checked by the completion handlers before use.
	   /// </summary>
	   public View.SplashWindow _splashwindow;
       private MainWindowViewModel MainWindowVm;
       private MainWindow mainwindow;

	   private string _splashImagePath = "";
	   public string SplashImagePath {
		   get {
			   return this._splashImagePath;
		   }
		   set {
			   this._splashImagePath = value;
               this.OnPropertyChanged("SplashImagePath");
		   }
	   }
       public SplashWindowViewModel(View.SplashWindow splashwindow)
       {
		   // With a null window nothing is set up: no main window, no view model and no animation.
		   if (splashwindow != null)
           {
               try
               {
                   LogMessager.WriteInfo("Get Imobile Device Log Path");
                   string appDataPath = CommonTools.GetAPPDATAPath();
                   if (!string.IsNullOrEmpty(appDataPath))
                   {
                       string logDir = Path.Combine(appDataPath, "ErrorLog");
                       // The device log path is set only when the application data path is not
                       // empty.
                       SoftwareInfo.ImobieDevicePath = Path.Combine(logDir, "imobiledevice.log");
                   }
                   LogMessager.WriteInfo("Get Imobile Device Log Path Complete!");
                   this._splashwindow = splashwindow;
                   this.SplashImagePath = LanguageResManager.GetResourceValue("SplashWindow_Image");
                   // The main window and its view model are created before the fade starts, so
                   // they exist when the completion handlers check them.
                   InitMainWindowRgEvent();

                   _splashwindow.ShadeBorder.RegisterName("ShadeKs", _splashwindow.ShadeBorder);
                   _splashwindow.ShadeBorder.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                   DoubleAnimation opacityAnimation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(1.3)));
                   Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(System.Windows.Window.OpacityProperty));                              
                   Storyboard storyboard1 = new Storyboard();
                   storyboard1.Children.Add(opacityAnimation);
                   storyboard1.Completed += new EventHandler(OpacityAnimation_Completed);
                   // SnapshotAndReplace makes a later opacity storyboard on ShadeBorder, such as
                   // the fade-out, take over from one still running.
                   storyboard1.Begin(_splashwindow.ShadeBorder, HandoffBehavior.SnapshotAndReplace, true);
                   _splashwindow.ShadeBorder.UnregisterName("ShadeKs");
               }
               catch (Exception exp)
               {
                   // Any failure during setup is logged and swallowed, so the splash can remain
                   // without its fade-in.
                   LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exp.StackTrace, exp.Message), LogMessager.LogMessageType.Error);
               
               }
           }
       }

        private void InitMainWindowRgEvent()
        {
            mainwindow = new MainWindow();
            MainWindowManager.CreateInstence().MainWindowObject = mainwindow;
            MainWindowVm = new MainWindowViewModel(mainwindow, this);
            MainWindowVm.MonitorMethod();
            MainWindowVm.SetInitShowView();
        }

       private void OpacityAnimation_Completed(object sender, EventArgs e)
       {
           // If a device connected during the fade-in, no timer starts, and the splash stays until
           // OpacityUpdateToZero is called from elsewhere.
           if (MainWindowVm != null && !MainWindowVm.IsInitConnectedDevice) {           
               StartTimer(1);
           }
       }
       public void StartTimer(double TimerValues)
       {
           // Each call creates a new timer; OnTick stops it on its first tick, so it fires once.
           DispatcherTimer _Timer = new DispatcherTimer();
           _Timer.Tick += new EventHandler(OnTick);
           _Timer.Interval = TimeSpan.FromSeconds(TimerValues);
           _Timer.Start();
       }
       private void OnTick(object sender, EventArgs e)
       {
           DispatcherTimer _Timer = sender as DispatcherTimer;
           if (_Timer != null)
           {
               _Timer.Stop();             
           }
           // The connection state is checked again because a device may have connected during the
           // delay.
           if (MainWindowVm != null && !MainWindowVm.IsInitConnectedDevice)
           {
               OpacityUpdateToZero(true);              
           }
       }

		public void OpacityUpdateToZero(bool IsNotConnect)
		{
			// With IsNotConnect false and a main window present, the view panel is shifted left by
			// the slider width, for example a left margin of -800 when SliderValues is 800. With
			// true, "splash" is added to the connection message list instead.
			if (mainwindow != null && !IsNotConnect) {
                mainwindow.ViewControlPanel.Margin = new Thickness(-PhoneCleanUI.Animation.SliderAnimation.SliderValues, 0, 0, 0);
			} else {              
				if (IsNotConnect) {
                    // MainWindowVm is not null-checked on this path.
                    MainWindowVm.ConnMegList.Add("splash");
				}
			}
			this._splashwindow.ShadeBorder.RegisterName("Shade", this._splashwindow.ShadeBorder);
			this._splashwindow.ShadeBorder.VerticalAlignment = System.Windows.VerticalAlignment.Top;
			DoubleAnimation opacityAnimation = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(1)));
			Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(System.Windows.Window.OpacityProperty));
			Storyboard storyboard1 = new Storyboard();
			storyboard1.Children.Add(opacityAnimation);
			storyboard1.Completed += new EventHandler(HiddenAnimation_Completed);
			// The fade-out always runs, whichever branch was taken above.
			storyboard1.Begin(this._splashwindow.ShadeBorder, HandoffBehavior.SnapshotAndReplace, true);
			this._splashwindow.ShadeBorder.UnregisterName("Shade");
		}

       private void HiddenAnimation_Completed(object sender,EventArgs e)
       {
           try
           {
               LogMessager.WriteDebug("HiddenAnimation Completed");
               // Both windows must exist; otherwise nothing is hidden or shown.
               if (this._splashwindow != null && mainwindow != null)
               {
                    this._splashwindow.IsAnimated = false;
                   _splashwindow.Hide();
                   LogMessager.WriteDebug("Splashwindow Hide");
                   if (MainWindowVm != null)
                   {
                       mainwindow.DataContext = MainWindowVm;
                       // EjectDownLoadiTunes runs on a background thread so showing the main
                       // window does not wait for it.
                       Thread thread = new Thread(() => { MainWindowVm.EjectDownLoadiTunes(); });
                       thread.Start();
                   }

                   LogMessager.WriteDebug("MainWindow ShowDialog Start");
                   // ShowDialog blocks until the main window closes, and only then is the splash
                   // closed.
                   mainwindow.ShowDialog();
                   _splashwindow.Close();
               }             
           }
           catch (Exception exp)
           {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exp.StackTrace, exp.Message), LogMessager.LogMessageType.Error);
                // On failure, a new main window is shown. It reuses the existing view model as its
                // DataContext when there is one; otherwise a new view model is built on the new
                // window.
                mainwindow = new MainWindow();
                if (MainWindowVm != null)
                    mainwindow.DataContext = MainWindowVm;
                else
                    MainWindowVm = new MainWindowViewModel(mainwindow, this);
                mainwindow.ShowDialog();
                if (this._splashwindow != null)
                    this._splashwindow.Close();
           }
       }
    }
}
