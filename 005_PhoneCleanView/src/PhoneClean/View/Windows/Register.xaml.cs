/*
 * Minimal window that closes from its image button and drags from its border, swallowing any
 * DragMove exception.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace PhoneClean.View.Windows {
  public partial class Register : Window {
    public Register() {
      this.InitializeComponent();
    }

    private void ImageButton_Click(object sender, RoutedEventArgs e) {
      base.Close();
    }

    private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
      try {
        base.DragMove();
      } catch (Exception) {
      }
    }
  }
}
