/*
 * Code-behind for a borderless window that lists jailbreak-related files. On load it gives its
 * JailbreakCleanViewModel a back-reference and a WaitViewModel, then starts reading the content.
 * The window handles the same shadow, drag and minimize behavior as the other tool windows. It
 * also toggles the list's sort on FileSize when the size header is clicked. Header and item
 * checkbox clicks go to the view model, and closing the window, by any route, sets the view
 * model's IsCancel.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.ComponentModel;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.Window.ToolBoxViewModel;
using PhoneCleanUI.Controls;

namespace PhoneCleanUI.View.Window.ToolBoxWindow
{
    /// <summary>
    /// JailbreakCleanWindow.xaml 的交互逻辑
    /// </summary>

    public partial class JailbreakCleanWindow : System.Windows.Window
    {

        private System.Windows.Media.Effects.DropShadowEffect shadowEffect;

        /// <summary>
        /// Re-entry guard, set only for the duration of one BaseCheckBox_Click call.
        /// </summary>
        private bool _isClicked;//true表示当前正在执行BaseCheckBox按钮点击事件

        public JailbreakCleanWindow()
        {
            InitializeComponent();

            shadowEffect = new DropShadowEffect();
            shadowEffect.Color = Colors.Black;
            shadowEffect.BlurRadius = 13;
            shadowEffect.ShadowDepth = 0;;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var jailbreakViewModel = this.DataContext as JailbreakCleanViewModel;
            if (jailbreakViewModel != null)
            {
                // The back-reference and WaitVM are assigned before
                // StartReadJailbreakSystemContent runs.
                jailbreakViewModel._jailbreakWindow = this;
                jailbreakViewModel.WaitVM = new WaitViewModel(this);
                jailbreakViewModel.StartReadJailbreakSystemContent();
            }
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            shadowEffect.BlurRadius = 8;
            MainPanel.Effect = shadowEffect;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            shadowEffect.BlurRadius = 13;
            MainPanel.Effect = shadowEffect;
        }

        private void HeadPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var originalSource = e.OriginalSource;
            if (!(originalSource is Image)
                && !(originalSource is System.Windows.Controls.Grid))
            {
                DragMove();
            }
        }
         
        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            WindowObjectManage windowObjectManage = WindowObjectManage.CreateInstence();
            if (windowObjectManage.MainWindowObject != null)
            {
                windowObjectManage.MainWindowObject.WindowState = WindowState.Minimized;
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SizeSort_Click(object sender, RoutedEventArgs e)
        {
            ListHeaderButton listheaderbutton = sender as ListHeaderButton;
            // Only the size column is wired up here; FileListSortDirection takes the bound
            // property name, so it works for other columns too.
            FileListSortDirection(listheaderbutton, "FileSize");
        }

        /// <summary>
        /// Toggles the sort stored on the header button. If SortDirectionVal is "Ascending", it
        /// becomes "Descending" and the list sorts descending; any other value, including the
        /// initial one, gives ascending. An empty list leaves both the sort and the stored
        /// direction untouched.
        /// </summary>
        private void FileListSortDirection(ListHeaderButton listheaderbutton, string BindingName)
        {
            if (this.AppFileListView.Items != null && this.AppFileListView.Items.Count > 0)
            {
                if (this.AppFileListView.Items.SortDescriptions != null)
                {
                    // Clearing first keeps a single active sort key instead of stacking one per
                    // click.
                    this.AppFileListView.Items.SortDescriptions.Clear();
                }
                if (listheaderbutton.SortDirectionVal == SortDirection.Ascending.ToString() )
                {
                    listheaderbutton.SortDirectionVal = SortDirection.Descending.ToString();
                    this.AppFileListView.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription(BindingName, System.ComponentModel.ListSortDirection.Descending));
                }
                else
                {
                    listheaderbutton.SortDirectionVal = SortDirection.Ascending.ToString();
                    this.AppFileListView.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription(BindingName, System.ComponentModel.ListSortDirection.Ascending));
                }
            }
        }
        

        private void BaseCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // A click that arrives while an earlier BaseCheckBox_Click is still inside the view
            // model call is skipped.
            if (_isClicked == false)
            {
                _isClicked = true;
                CheckBox basecheckbox = sender as CheckBox;

                JailbreakCleanViewModel jailbreakViewModel = this.DataContext as JailbreakCleanViewModel;
                if (jailbreakViewModel != null)
                {
                    jailbreakViewModel.BaseCheckBoxMethod((bool)basecheckbox.IsChecked);
                }

                _isClicked = false;
            }
        }

        /// <summary>
        /// Any item checkbox click asks the view model to bring the header checkbox back in line.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            JailbreakCleanViewModel jailbreakViewModel = this.DataContext as JailbreakCleanViewModel;
            if (jailbreakViewModel != null)
            {
                jailbreakViewModel.UpdateBaseCheckBoxState();
            }
        }

        /// <summary>
        /// CloseBtn_Click only calls Close, so this handler is where cancellation is signalled.
        /// IsCancel is set whether the window is closed by the button or by other means.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            JailbreakCleanViewModel jailbreakViewModel = this.DataContext as JailbreakCleanViewModel;
            if (jailbreakViewModel != null)
            {
                jailbreakViewModel.IsCancel = true;
            }
        }
    }
}
