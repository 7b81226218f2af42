/*
 * Shows calendar events in a list and lets the user expand rows and check them. When loading
 * finishes, the window passes itself and a new WaitViewModel to CalendarViewModel and then reads
 * the calendar content. Clicking a row's border expands or collapses that row and reports the
 * change back through UpdateNotesItemVisibleState. The header check box sets every row through
 * BaseCheckedMethod, and each row's check box calls UpdateBaseCheckbox so the header stays in
 * step. Clicking a text block opens its text as a web address.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.Window.ToolBoxViewModel;

namespace PhoneCleanUI.View.Window.ToolBoxWindow
{
    public partial class CalendarWindow : System.Windows.Window
    {
        /// <summary>
        /// One shadow object is shared by both the activated and deactivated handlers. Only its
        /// BlurRadius changes before it is reassigned to MainPanel.Effect.
        /// </summary>
        private DropShadowEffect shadowEffect;
        /// <summary>
        /// While a row toggle is running, this flag is true, so a nested call to
        /// itemBorder_MouseLeftButtonDown does nothing. This stops a row from being flipped twice.
        /// </summary>
        private bool _IsMouse;
        /// <summary>
        /// This flag guards CheckBox_Click in the same way, so BaseCheckedMethod is not entered
        /// again while it is already running.
        /// </summary>
        private bool _isClicked;

        public CalendarWindow()
        {
            InitializeComponent();
            shadowEffect = new DropShadowEffect();
            shadowEffect.Color = Colors.Black;
            shadowEffect.BlurRadius = 13d;
            shadowEffect.ShadowDepth = 0d;
        }

        /// <summary>
        /// The window reference and WaitVM are set before ReadCalendarContent runs, so both exist
        /// when that call starts.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CalendarViewModel viewModel = this.DataContext as CalendarViewModel;
            if (viewModel != null)
            {
                viewModel._calendarWindow = this;
                viewModel.WaitVM = new WaitViewModel(this);
                viewModel.ReadCalendarContent();
            }
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            shadowEffect.BlurRadius = 8d;
            MainPanel.Effect = shadowEffect;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            shadowEffect.BlurRadius = 13d;
            MainPanel.Effect = shadowEffect;
        }

        /// <summary>
        /// A press whose original source is an Image or a Grid does not start a drag. Presses on
        /// any other part of the header move the window.
        /// </summary>
        private void HeadPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            object source = e.OriginalSource;
            if (!(source is Image) && !(source is Grid))
            {
                DragMove();
            }
        }

        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            WindowObjectManage windowManage = WindowObjectManage.CreateInstence();
            if (windowManage.MainWindowObject != null)
            {
                windowManage.MainWindowObject.WindowState = WindowState.Minimized;
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            CalendarDataViewModel calendarDataVM = button.DataContext as CalendarDataViewModel;
            ControlRowShowHide(calendarDataVM);
        }

        /// <summary>
        /// A border whose DataContext is not a CalendarDataViewModel is ignored. The flag is
        /// cleared afterwards, so the next click works again.
        /// </summary>
        private void itemBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!_IsMouse)
            {
                _IsMouse = true;
                Border border = sender as Border;
                CalendarDataViewModel calendarDataVM = border.DataContext as CalendarDataViewModel;
                if (calendarDataVM != null)
                {
                    ControlRowShowHide(calendarDataVM);
                }
                _IsMouse = false;
            }
        }

        /// <summary>
        /// The new IsChecked state of the header box is passed to the view model. The box must be
        /// two-state, because IsChecked.Value throws when IsChecked is null.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (!_isClicked)
            {
                _isClicked = true;
                CalendarViewModel viewModel = this.DataContext as CalendarViewModel;
                if (viewModel != null)
                {
                    CheckBox checkBox = sender as CheckBox;
                    viewModel.BaseCheckedMethod(checkBox.IsChecked.Value);
                }
                _isClicked = false;
            }
        }

        /// <summary>
        /// After a single row is checked or unchecked, the view model recomputes the header check
        /// box.
        /// </summary>
        private void ChildCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CalendarViewModel viewModel = this.DataContext as CalendarViewModel;
            if (viewModel != null)
            {
                viewModel.UpdateBaseCheckbox();
            }
        }

        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            CalendarViewModel viewModel = this.DataContext as CalendarViewModel;
            if (viewModel != null)
            {
                viewModel.DeleteCheckedEvents();
            }
        }

        /// <summary>
        /// Rows with IsEnabledExpaned false are left unchanged. Example: a collapsed row becomes
        /// expanded, with DetailUpBtnStyle, visible content and the highlight colour #b6d7f1.
        /// Clicked again, it collapses back to DetailDownBtnStyle, with its content collapsed and
        /// its background returned to SourceColor. In both cases the view model is told afterwards.
        /// </summary>
        private void ControlRowShowHide(CalendarDataViewModel calendarDataVM)
        {
            if (calendarDataVM != null && calendarDataVM.IsEnabledExpaned)
            {
                CalendarViewModel viewModel = this.DataContext as CalendarViewModel;
                calendarDataVM.BgColorVal = "#b6d7f1";
                if (calendarDataVM.IsExpaned)
                {
                    calendarDataVM.IsExpaned = false;
                    calendarDataVM.ButtonStyleName = "DetailDownBtnStyle";
                    calendarDataVM.ContentVisibility = Visibility.Collapsed;
                    calendarDataVM.BgColorVal = calendarDataVM.SourceColor;
                }
                else
                {
                    calendarDataVM.IsExpaned = true;
                    calendarDataVM.ButtonStyleName = "DetailUpBtnStyle";
                    calendarDataVM.ContentVisibility = Visibility.Visible;
                }
                if (viewModel != null)
                {
                    viewModel.UpdateNotesItemVisibleState(calendarDataVM);
                }
            }
        }

        /// <summary>
        /// Attached to the text blocks inside the list items, so sender is the clicked text block.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            // The trimmed text is the URL. Only an absolute http or https address opens; any
            // other text opens nothing.
            string url = textBlock.Text.Trim();
            Uri uri;
            if (!string.IsNullOrEmpty(url) && Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                // The parsed AbsoluteUri is passed on, not the raw text.
                ToolsHelpeView.OpenURL_shellMethod(uri.AbsoluteUri);
            }
        }
    }
}
