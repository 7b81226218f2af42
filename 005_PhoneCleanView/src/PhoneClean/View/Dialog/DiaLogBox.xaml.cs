using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace PhoneClean.View.Dialog {
  public partial class DiaLogBox : Window {
    public bool dialogResult;

    public DiaLogBox() {
      this.InitializeComponent();
    }

    public DiaLogBox(string TipMessage) {
      this.InitializeComponent();
      this.txtTips.Text = TipMessage;
    }

    private void ImageButton_Click(object sender, RoutedEventArgs e) {
      base.Close();
    }

    private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
      base.DragMove();
    }

    /// <summary>
    /// The flag is set before Close, so it is already true when the window closes.
    /// </summary>
    private void OkButton_Click(object sender, RoutedEventArgs e) {
      this.dialogResult = true;
      base.Close();
    }

    /// <summary>
    /// Closing by the close button or the window's own close leaves dialogResult false; only the
    /// OK button sets it.
    /// </summary>
    private void Window_Closing(object sender, CancelEventArgs e) {
    }
  }
}
