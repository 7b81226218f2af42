/*
 * Code-behind for an update window: a button closes it, pressing the left mouse button on a border
 * drags it, and on closing it clears its UpdateViewModel's reference to it and reactivates a
 * MainWindow owner.
 */
using PhoneClean.Model;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace PhoneClean.View.Windows
{
    /// <summary>
    /// UpdateFrm.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateFrm : Window
    {
        public UpdateFrm()
        {
            InitializeComponent();
        }

        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws unless the left button is still pressed, so the empty catch
                // makes a too-brief click do nothing.
                this.DragMove();
            }
            catch (Exception message)
            {
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                var viewModel = this.DataContext as ViewModel.UpdateViewModel;
                if(viewModel!=null)
                {
                    // Clears the view model's reference so it no longer points at this closing
                    // window.
                    viewModel.updateFrm = null;
                }
                // Focus is handed back only when the owner is a MainWindow.
                if (this.Owner!=null&&this.Owner is MainWindow)
                {
                    Utilities.CommonTool.ActivateMainWindow(this.Owner);
                }
            }
            catch (Exception message)
            {
            }
        }
    }
}
