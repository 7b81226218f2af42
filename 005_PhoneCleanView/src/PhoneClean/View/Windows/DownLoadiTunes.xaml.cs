/*
 * Window telling the user to install or update iTunes, with a button that opens the iTunes
 * download URL. The DowniTunesType passed in picks the message on load. Closing the window
 * reactivates its owner when that owner is the MainWindow.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using PhoneClean.Model;
using PhoneClean.Utilities;
using ToolsHelper.RegisterInfo;

namespace PhoneClean.View.Windows {
  public partial class DownloadiTunes : Window {
    /// <summary>
    /// With the parameterless constructor this keeps the enum's default value.
    /// </summary>
    private DowniTunesType ResourceKey;

    public DownloadiTunes() {
      this.InitializeComponent();
    }

    public DownloadiTunes(DowniTunesType KeyName) {
      this.ResourceKey = KeyName;
      this.InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e) {
      SoftwareInfo softwareInfo = SoftwareInfo.getInstence();
      string strAppName = softwareInfo.ProductName;
      // The enum member name selects the text. "NeedUpdate" gives the too-old message. "NoInstall"
      // and "Phishing" both give the install message. Any other name keeps the text set in XAML.
      string uInfo = this.ResourceKey.ToString();
      if (uInfo != null) {
        if (!(uInfo == "NeedUpdate")) {
          if (!(uInfo == "NoInstall")) {
            if (!(uInfo == "Phishing")) {
              return;
            }
          } else {
            // For DowniTunesType.NoInstall with product name "X", this reads "X needs iTunes
            // driver…".
            this.txtTips.Text = string.Format("{0} needs iTunes driver to detect and connect your devices. So please download and install iTunes to continue.", strAppName);
            return;
          }
          this.txtTips.Text = string.Format("{0} needs iTunes driver to detect and connect your devices. So please download and install iTunes to continue.", strAppName);
          return;
        } else {
          this.txtTips.Text = string.Format("{0} needs iTunes driver to detect and connect your devices, but it seems your iTunes version is too old. So please download and install the latest iTunes to continue.", strAppName);
        }
      }
    }

    private void ImageButton_Click(object sender, RoutedEventArgs e) {
      base.Close();
    }

    private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
      base.DragMove();
    }

    private void ImgDliTunes_Click(object sender, RoutedEventArgs e) {
      try {
        UrlEntity urlEntity = new UrlEntity();
        string strGuideUrl = urlEntity.ITunesDownLoadUrl;
        // An empty or null URL is skipped, and any error from starting the browser is swallowed.
        if (!string.IsNullOrEmpty(strGuideUrl)) {
          Process.Start(strGuideUrl);
        }
      } catch (Exception) {
      }
    }

    private void Window_Closing(object sender, CancelEventArgs e) {
      try {
        // Only a MainWindow owner is brought back to the front, and errors while doing so are
        // ignored.
        if (this.Owner != null && this.Owner is MainWindow) {
          CommonTool.ActivateMainWindow(Owner);
        }
      } catch (Exception) {
      }
    }
  }
}
