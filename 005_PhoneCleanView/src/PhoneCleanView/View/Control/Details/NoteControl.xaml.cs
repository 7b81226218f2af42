/*
 * Shows the details of notes: a list of notes and, for the selected note, a panel built in code
 * from its date, a divider line, its text and its attachment thumbnails. On load the control
 * subscribes to the view model's language update event, hands the view model a reference to itself
 * and selects the first row, which raises SelectionChanged and fills the panel. The title
 * TextBlock is captured by its own Loaded handler so that the language handler can set its text
 * later. The header checkbox selects or clears every note and updates the parent item's count.
 * Scrolling the list to its bottom asks the view model for more data.
 */
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control.Details;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace PhoneCleanView.View.Control.Details
{
    /// <summary>
    /// NoteControl.xaml 的交互逻辑
    /// </summary>
    public partial class NoteControl : UserControl
    {
        //标题的控件
        private System.Windows.Controls.TextBlock textTitle = null;
        /// <summary>
        /// The title TextBlock is not created here; txtTitle_Loaded stores it in textTitle once it
        /// loads.
        /// </summary>
        public NoteControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 标题加载方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs once for each row TextBlock as it loads, so the style is set from the note's
            // state at that moment.
            TextBlock textblock = sender as TextBlock;
            NoteDetailModel noteModel = textblock.DataContext as NoteDetailModel;
            if (noteModel != null)
            {
                // A note flagged as deleted is drawn in red with a strikethrough; a note that is
                // not deleted keeps the template's look.
                if (noteModel.IsDeleteData)
                {
                    textblock.Foreground = new SolidColorBrush(Colors.Red);
                    textblock.TextDecorations = TextDecorations.Strikethrough;
                }
            }
        }

        /// <summary>
        /// 窗口加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            NoteDetailViewModel viewModel = this.DataContext as NoteDetailViewModel;
            if (viewModel == null)
                return;
            // Language changes reach viewModel_NoticeLangUpdateEvent through this subscription.
            viewModel.NoticeLangUpdateEvent += new BaseDetailViewModel.NoticeLangUpdateHandler(viewModel_NoticeLangUpdateEvent);

            // Gives the view model a reference to this control instance.
            viewModel.DetailInstance = this;

            // Selecting the first row raises ListView_SelectionChanged, so the detail panel shows
            // the first note without a click.
            listview.SelectedIndex = 0;
        }

        /// <summary>
        /// 语言修改
        /// </summary>
        void viewModel_NoticeLangUpdateEvent()
        {
            // Uses the TextBlock stored by txtTitle_Loaded, so this handler relies on the title
            // having loaded before the event is raised.
            textTitle.Text = LangResManager.GetResourceValue("header_id_12");
        }

        /// <summary>
        /// ListView的选择事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = this.DataContext;
            if (listview.SelectedItem != null)
            {
                // The panel is shown whenever a row is selected and collapsed when nothing is
                // selected.
                this.detailPanel.Visibility = Visibility.Visible;

                NoteDetailModel selectedData = listview.SelectedItem as NoteDetailModel;
                if (selectedData != null)
                {
                    #region 单行细节显示
                    // Removes the previous note's date, divider, text and images so that they
                    // don't pile up under the new note's.
                    if ((this.detailPanel != null) && (this.detailPanel.Children.Count > 0))
                    {
                        this.detailPanel.Children.Clear();
                    }

                    string content = selectedData.Content;
                    // U+FFFC is the Unicode object replacement character, which marks where an
                    // embedded object sat in the text; it is removed so that only readable text is
                    // shown, with the attachments listed as images below.
                    if (content.Contains("\xFFFC"))
                    {
                        content = content.Replace("\xFFFC", "");
                    }

                    #region 日期
                    TextBlock dateTxt = new TextBlock();
                    dateTxt.Margin = new Thickness(0.0, 22, 0, 0);
                    dateTxt.Foreground = new SolidColorBrush(Color.FromRgb(163, 163, 163));
                    // A binding with a Source and no Path binds to the ModifyDate value itself.
                    Binding dateTxtBinding = new Binding();
                    dateTxtBinding.Source = selectedData.ModifyDate;
                    // The resource keyed "Converter" formats the date; FindResource throws if no
                    // such resource is in scope.
                    dateTxtBinding.Converter = (IValueConverter)FindResource("Converter");
                    dateTxt.SetBinding(TextBlock.TextProperty, dateTxtBinding);
                    this.detailPanel.Children.Add(dateTxt);
                    #endregion

                    #region 分割线
                    Border border = new Border();
                    border.Margin = new Thickness(0, 10, 0, 10);
                    border.BorderThickness = new Thickness(0, 1, 0, 0);
                    border.BorderBrush = new SolidColorBrush(Color.FromRgb(240, 240, 240));
                    this.detailPanel.Children.Add(border);
                    #endregion

                    #region 内容
                    // Long note text wraps and is cut off at a height of 360.
                    TextBlock contentTxt = new TextBlock();
                    contentTxt.TextWrapping = TextWrapping.Wrap;
                    contentTxt.MaxHeight = 360;
                    contentTxt.Foreground = new SolidColorBrush(Color.FromRgb(163, 163, 163));

                    Binding contentTxtBinding = new Binding();
                    contentTxtBinding.Source = content;
                    contentTxt.SetBinding(TextBlock.TextProperty, contentTxtBinding);
                    this.detailPanel.Children.Add(contentTxt);
                    #endregion

                    #region 附件
                    // Each attachment thumbnail is added under the text, in list order, at most
                    // 200 by 200 and aligned left.
                    if (selectedData.AttachmentList.Count > 0)
                    {
                        foreach (var attachment in selectedData.AttachmentList)
                        {
                            Image img = new Image();
                            img.Source = attachment.AttachmentThumbnail;
                            img.MaxWidth = 200;
                            img.MaxHeight = 200;
                            img.Margin = new Thickness(0);
                            img.HorizontalAlignment = HorizontalAlignment.Left;
                            detailPanel.Children.Add(img);
                        }
                    }
                    #endregion

                    #endregion
                }
                else
                {
                    // A selected item that is not a NoteDetailModel leaves the panel empty but
                    // visible.
                    if ((this.detailPanel != null) && (this.detailPanel.Children.Count > 0))
                    {
                        this.detailPanel.Children.Clear();
                        return;
                    }
                }
            }
            else
            {
                // Nothing selected, for example after the list was emptied, hides the whole detail
                // panel.
                this.detailPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 单个选择事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Handles the header checkbox: every note takes the box's state, and the parent item's
            // count becomes the number of notes or 0. For example, with 25 notes, checking it sets
            // CleanFileCount to 25 and clearing it sets 0.
            NoteDetailViewModel viewModel = this.DataContext as NoteDetailViewModel;
            if (viewModel != null)
            {
                // With no notes loaded, the click changes neither the notes nor the parent item.
                if (viewModel.NoteDataList != null && viewModel.NoteDataList.Count > 0)
                {
                    CheckBox checkbox = sender as CheckBox;
                    bool flag = checkbox.IsChecked.Value;
                    foreach (var item in viewModel.NoteDataList)
                    {
                        item.IsCheck = flag;
                    }

                    viewModel.ParentItemVM.CleanFileCount = flag ? viewModel.NoteDataList.Count : 0;
                    viewModel.ParentItemVM.IsCheck = checkbox.IsChecked;
                }
            }
        }

        /// <summary>
        /// 全选Loaded的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Stores the header checkbox in the view model so that it can be reached from there,
            // and starts it in the parent item's checked state.
            NoteDetailViewModel viewModel = this.DataContext as NoteDetailViewModel;
            if (viewModel != null)
            {
                CheckBox checkbox = sender as CheckBox;
                viewModel._allCheckBox = checkbox;
                viewModel._allCheckBox.IsChecked = viewModel.ParentItemVM.IsCheck;
            }
        }

        /// <summary>
        /// listview滚动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listview_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Asks for more data once the list is scrolled to its bottom. For example, an offset
            // of 600, a viewport of 400 and an extent of 1000 give 600 + 400 >= 1000, so
            // ChangeDetailFileListData is called.
            if (listview.Items.Count == 0)
                return;
            double verticalOffset = e.VerticalOffset;
            double viewportHeight = e.ViewportHeight;
            double extentHeight = e.ExtentHeight;

            // An offset of 0 is skipped, so a list shorter than its viewport (offset 0, viewport
            // 400, extent 300) does not count as reaching the bottom.
            if (verticalOffset != 0)
            {
                if (verticalOffset + viewportHeight >= extentHeight)
                {
                    NoteDetailViewModel viewModel = this.DataContext as NoteDetailViewModel;
                    if (viewModel != null)
                    {
                        viewModel.ChangeDetailFileListData();
                    }
                }
            }
        }

        /// <summary>
        /// 将滚动条的位置设置为初始值
        /// </summary>
        public void ResetVerticalOffset()
        {
            // The ScrollViewer sits inside the ListView's template; it is null until the template
            // is applied, and then nothing is scrolled.
            var verticalOffset = UITools.FindVisualChild<ScrollViewer>(listview);
            if (verticalOffset != null)
            {
                verticalOffset.ScrollToTop();
            }
        }
        /// <summary>
        /// 标题TextBlock的Loaded方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtTitle_Loaded(object sender, RoutedEventArgs e)
        {
            // Keeps the title TextBlock for viewModel_NoticeLangUpdateEvent.
            textTitle = sender as TextBlock;
        }
    }
}
