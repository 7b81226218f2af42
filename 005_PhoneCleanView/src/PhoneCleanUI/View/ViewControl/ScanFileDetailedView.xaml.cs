/*
 * Code-behind for a scan result detail view whose check box click acts as select-all or clear-all.
 * The click reads the ScanFileDetailedViewModel from DataContext and chooses the application list
 * when AppListVisibility is Visible, otherwise the media list. It then copies the check box state
 * onto the IsChecked of every item in that collection.
 */
using PhoneCleanUI.Controls;
using PhoneCleanUI.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using ToolsHelper.SysLog;
using PhoneCleanUI.ViewModel.ViewControlViewModel;

namespace PhoneCleanUI.View.ViewControl
{
    /// <summary>
    /// ScanFileDetailedView.xaml 的交互逻辑
    /// </summary>
    public partial class ScanFileDetailedView : UserControl
    {
        public ScanFileDetailedView()
        {
            this.InitializeComponent();
        }

        #region UserControl Event For CheckBox Click

        /// <summary>
        /// Any exception is swallowed, including the NullReferenceException that occurs when
        /// DataContext is not a ScanFileDetailedViewModel, so the click then changes nothing.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                try
                {
                    ScanFileDetailedViewModel scanFileDetailvm = this.DataContext as ScanFileDetailedViewModel;
                    // Only the exact value Visible selects the application list; Hidden and
                    // Collapsed both select the media list.
                    if (scanFileDetailvm.AppListVisibility == Visibility.Visible)
                    {
                        UpdateAppListCheckBox(checkbox, scanFileDetailvm);
                    }
                    else
                    {
                        UpdateMediaListCheckBox(checkbox, scanFileDetailvm);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        //Update ApplicationList CheckBox
        private void UpdateAppListCheckBox(CheckBox checkbox, ScanFileDetailedViewModel scanFileDetailvm)
        {

            // A null view model or a null collection leaves everything unchanged. Otherwise every
            // application item gets the same checked state as the clicked check box.
            if (scanFileDetailvm != null && scanFileDetailvm.AppDetailCollection != null)
            {
                if (checkbox.IsChecked.Value)
                {
                    foreach (AppDetailViewModel appDetailvm in scanFileDetailvm.AppDetailCollection)
                    {
                        appDetailvm.IsChecked = true;
                    }
                }
                else
                {
                    foreach (AppDetailViewModel appDetailvm in scanFileDetailvm.AppDetailCollection)
                    {
                        appDetailvm.IsChecked = false;
                    }
                }
            }
        }

        //Update MediaList CheckBox
        private void UpdateMediaListCheckBox(CheckBox checkbox, ScanFileDetailedViewModel scanFileDetailvm)
        {
            // This works the same way as the application list, but on MediaDetailCollection; a
            // null collection means no change.
            if (scanFileDetailvm != null && scanFileDetailvm.MediaDetailCollection != null)
            {
                if (checkbox.IsChecked.Value)
                {
                    foreach (MediaDetailViewModel mediaDetailvm in scanFileDetailvm.MediaDetailCollection)
                    {
                        mediaDetailvm.IsChecked = true;
                    }
                }
                else
                {
                    foreach (MediaDetailViewModel mediaDetailvm in scanFileDetailvm.MediaDetailCollection)
                    {
                        mediaDetailvm.IsChecked = false;
                    }
                }
            }
        }
        #endregion

    }
}
