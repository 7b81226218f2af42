/*
 * Borderless main window code-behind that handles dragging, minimise/close, and a settings popup
 * menu. After Loaded, a one-shot 1.5-second timer hands the window and its native handle to the
 * MainWindowViewModel in DataContext. That handover must come before
 * CheckiTunesAndAddMonitorMethod is called. The settings menu either opens a guide URL, starts
 * email, or shows the About dialog modally.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PhoneClean.Model;
using PhoneClean.Utilities;
using PhoneClean.View.Windows;
using PhoneClean.ViewModel;
using System.Windows.Input;
using System.Windows.Interop;

namespace PhoneClean {
  public partial class MainWindow : Window {
    private DispatcherTimer timer = new DispatcherTimer();

    public MainWindow() {
      this.InitializeComponent();
    }

    private void HeadBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
      try {
        // Drag starts only when the press lands directly on HeadBorder or ImageLogo, so clicks on
        // other header elements keep their own behaviour.
        if (e.OriginalSource is Border) {
          Border border = (Border)e.OriginalSource;
          if (border.Name == "HeadBorder") {
            DragMove();
          }

        } else if (e.OriginalSource is Image) {
          Image img = (Image)e.OriginalSource;
          if (img.Name == "ImageLogo") {
            DragMove();
          }
        }
      } catch (Exception) {
      }
    }

    private void ImgClose_Click(object sender, RoutedEventArgs e) {
      base.Close();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e) {
      this.timer.Tick += new EventHandler(this.OnTick);
      this.timer.Interval = TimeSpan.FromSeconds(1.5);
      this.timer.Start();
    }

    private void OnTick(object sender, EventArgs e) {
      // Stopped on the first tick so the view model setup runs once.
      this.timer.Stop();
      // The handle is read after Loaded, when the native window exists.
      IntPtr handle = new WindowInteropHelper(this).Handle;
      MainWindowViewModel mainVMdl = base.DataContext as MainWindowViewModel;
      mainVMdl._windowIntPtr = handle;
      mainVMdl.WindowOwner = this;
      mainVMdl.CheckiTunesAndAddMonitorMethod();
    }

    private void ImageButton_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
      // Right-click collapses and closes the menu.
      this.SettingMenu.Width = 0.0;
      this.SettingMenu.IsOpen = false;
    }

    private void ImageButton_Click(object sender, RoutedEventArgs e) {
      this.SettingMenu.Width = 120.0;
      this.SettingMenu.IsOpen = true;
      this.SettingMenu.PlacementTarget = this.ImgSetting;
      this.SettingMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
    }

    /// <summary>
    /// Tags other than "1", "2" and "3" do nothing.
    /// </summary>
    private void MenuItem_Click(object sender, RoutedEventArgs e) {
      MenuItem mitem = sender as MenuItem;
      string Tag = mitem.Tag.ToString();
      Window newWindow;
      if (Tag == "1") {
        try {
          UrlEntity urlEntity = new UrlEntity();
          // Failures to open the guide URL are ignored.
          System.Diagnostics.Process.Start(urlEntity.GuideUrl);
        } catch (Exception) {
        }
      } else if (Tag == "2") {
        CommonTool.OpenEmailBox();
      } else if (Tag == "3") {
        newWindow = new About();
        newWindow.Owner = this;
        newWindow.ShowDialog();
      }
    }

    private void ImageMinimized_Click(object sender, RoutedEventArgs e) {
      base.WindowState = WindowState.Minimized;
    }
  }
}
