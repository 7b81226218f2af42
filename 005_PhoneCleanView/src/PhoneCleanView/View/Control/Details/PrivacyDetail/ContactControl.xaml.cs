/*
 * Shows a contact list with a detail pane for the selected contact. When the selection changes,
 * detail2Stack is cleared and rebuilt. The pane first gets the name, company and avatar, using a
 * default image when there is none. It then gets one group per kind of value: birthday, notes,
 * phones, emails, URLs, addresses, anniversaries, IM and relations. Each group is made of
 * label/value TextBlock pairs followed by a divider from AddLine. URL values are clickable and
 * open a web page. A language-update event from ContactDetailViewModel rewrites the header
 * TextBlock, which is captured in its Loaded handler, and deleted contacts are drawn in red with
 * strikethrough.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.ContactDB;
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control.Details;
using PhoneCleanView.ViewModel.Control.Details.Privacy;
using System.Windows.Input;

namespace PhoneCleanView.View.Control.Details.PrivacyDetail
{
    /// <summary>
    /// ContactControl.xaml 的交互逻辑
    /// </summary>
    public partial class ContactControl
    {
        public ContactControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// UserControl_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // 切换语言
            ((ContactDetailViewModel)DataContext).NoticeLangUpdateEvent += contactDeatailVM_NoticeLangUpdateEvent;
        }

        /// <summary>
        /// contactDeatailVM_NoticeLangUpdateEvent
        /// </summary>
        private void contactDeatailVM_NoticeLangUpdateEvent()
        {
            // TxtName is only set when its Loaded event fires, so an update that arrives earlier
            // is skipped.
            if (TxtName != null)
            {
                TxtName.Text = LangResManager.GetResourceValue("header_id_40");
            }
        }

        /// <summary>
        /// Listview SelectionChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection gives null and the pane is left unchanged, so the collapse
            // branch in GetContactDetail is not reached from here.
            var vm = listview.SelectedItem as ContactDetailModel;
            if (vm != null)
            {
                GetContactDetail(vm);
            }
        }

        /// <summary>
        /// Contact Detail
        /// </summary>
        /// <param name="viewModel"></param>
        private void GetContactDetail(ContactDetailModel viewModel)
        {
            // Every group appends to detail2Stack, so it is cleared first; without this, rows from
            // earlier contacts would pile up. The clear also runs when the model is null.
            detail2Stack.Children.Clear();
            
            if (viewModel != null)
            {
                detailStack.Visibility = Visibility.Visible;
                nameblock.Text = viewModel.FullName;
                // The tooltip repeats the full name shown in nameblock.
                nameblock.ToolTip = new ToolTip { Content = viewModel.FullName };

                if (!string.IsNullOrEmpty(viewModel.Company))
                {
                    companyblock.Visibility = Visibility.Visible;
                    companyblock.Text = viewModel.Company;
                }
                else
                {
                    companyblock.Visibility = Visibility.Collapsed;
                    // The text is still assigned while the block is collapsed, so the previous
                    // contact's company does not linger in the block.
                    companyblock.Text = viewModel.Company;
                }

                IEnumerable<ContactValueModel> currentList;
                // Image is treated as a sequence. When it is null or empty, or when ImageHelper
                // cannot build a bitmap from it, the default contact image named by a resource key
                // is used.
                if (viewModel.Image != null && viewModel.Image.Count() > 0)
                {
                    var imageSource = ImageHelper.GetIconBitMapSource(viewModel.Image);
                    if (imageSource != null)
                    {
                        headerImage.ImageSource = imageSource;
                    }
                    else
                    {
                        headerImage.ImageSource = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Message_ContactNormal")));
                    }
                }
                else
                {
                    headerImage.ImageSource = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Message_ContactNormal")));
                }

                #region 生日

                // Only the date part is shown, formatted yyyy-MM-dd; for example 5 March 1990 at
                // any time of day becomes 1990-03-05.
                if (viewModel.Birthdate != null)
                {
                    // The label is a fixed literal, not looked up through LangResManager.
                    string birth = "Geburtstagsdatum";
                    SetPanel(birth, viewModel.Birthdate.Value.Date.ToString("yyyy-MM-dd"), detail2Stack);
                    AddLine();
                }

                #endregion

                #region 备注

                if (!string.IsNullOrEmpty(viewModel.Notes))
                {
                    string note = "Notizen";
                    SetPanel(note, viewModel.Notes, detail2Stack);
                    AddLine();
                }

                #endregion

                #region 电话1

                // Each group filters ValueList by ContentType, so ValueList must not be null. The
                // lazy Where is enumerated twice, once by Count() and once by foreach.
                currentList = viewModel.ValueList.Where(a => a.ContentType == ContactContentType.Phone);
                if (currentList != null && currentList.Count() > 0)
                {
                    foreach (var item in currentList)
                    {
                        SetPanel(item.Label, item.Value, detail2Stack);
                    }
                    // AddLine runs once after each non-empty group, so dividers separate groups,
                    // not individual entries.
                    AddLine();
                }
                #endregion

                #region 邮箱1

                currentList = viewModel.ValueList.Where(a => a.ContentType == ContactContentType.Email);
                if (currentList != null && currentList.Count() > 0)
                {
                    foreach (var item in currentList)
                    {
                        SetPanel(item.Label, item.Value, detail2Stack);
                    }
                    AddLine();
                }
                #endregion

                #region 网址1

                currentList = viewModel.ValueList.Where(a => a.ContentType == ContactContentType.Url);
                if (currentList != null && currentList.Count() > 0)
                {
                    foreach (var item in currentList)
                    {
                        // URL entries are built inline instead of with SetPanel so that the value
                        // TextBlock can get the hyperlink style and a click handler.
                        var tb1 = new TextBlock { Text = item.Label, Margin = new Thickness(0, 8, 0, 0), FontSize = 14, Foreground = new SolidColorBrush(Color.FromRgb(195, 195, 195)) };
                        var tb2 = new TextBlock { FontSize = 12, Text = item.Value, Foreground = new SolidColorBrush(Color.FromRgb(195, 195, 195)), Margin = new Thickness(0, 4, 0, 8), TextWrapping = TextWrapping.Wrap, HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
                        // FindResource throws if no TextBlockStyle resource can be found from this
                        // control.
                        tb2.Style = (Style)this.FindResource("TextBlockStyle"); //超链接样式
                        tb2.MouseLeftButtonDown += block2_MouseLeftButtonDown;                        

                        detail2Stack.Children.Add(tb1);
                        detail2Stack.Children.Add(tb2);
                    }
                    AddLine();
                }
                #endregion

                #region 地址1

                currentList = viewModel.ValueList.Where(a => a.ContentType == ContactContentType.Address);
                if (currentList != null && currentList.Count() > 0)
                {
                    foreach (var item in currentList)
                    {
                        // An address is shown as a label followed by optional lines for street,
                        // city with postal code, state and country, and only non-empty parts get a
                        // line.
                        var tb1 = new TextBlock { Text = item.Label, Margin = new Thickness(0, 8, 0, 0), FontSize = 14, Foreground = new SolidColorBrush(Color.FromRgb(195, 195, 195)) };
                        detail2Stack.Children.Add(tb1);
                        // tb2 tracks the last TextBlock added for this address so that only that
                        // line gets the larger bottom margin. If every part is empty, the label
                        // itself gets it.
                        TextBlock tb2 = tb1;

                        if (!string.IsNullOrEmpty(item.Street))
                        {
                            var tb3 = new TextBlock { Text = item.Street, Foreground = new SolidColorBrush(Color.FromRgb(195, 195, 195)), Margin = new Thickness(0, 4, 0, 0), FontSize = 12, TextWrapping = TextWrapping.Wrap };
                            detail2Stack.Children.Add(tb3);
                            tb2 = tb3;
                        }

                        // City and postal code share one line, joined by a space only when both
                        // exist: "City" and "12345" give "City 12345", while a postal code alone
                        // gives "12345".
                        var s = "";
                        if (!string.IsNullOrEmpty(item.City))
                        {
                            s += item.City;
                        }
                        if (!string.IsNullOrEmpty(item.PostalCode))
                        {
                            if (!string.IsNullOrEmpty(s))
                            {
                                s += " ";
                                s += item.PostalCode;
                            }
                            else
                            {
                                s += item.PostalCode;
                            }
                        }

                        if (!string.IsNullOrEmpty(s))
                        {
                            var tb3 = new TextBlock { Text = s, Foreground = new SolidColorBrush(Color.FromRgb(195, 195, 195)), Margin = new Thickness(0, 4, 0, 0), FontSize = 12, TextWrapping = TextWrapping.Wrap };
                            detail2Stack.Children.Add(tb3);
                            tb2 = tb3;
                        }

                        if (!string.IsNullOrEmpty(item.State))
                        {
                            var tb3 = new TextBlock { Text = item.State, Foreground = new SolidColorBrush(Color.FromRgb(195, 195, 195)), Margin = new Thickness(0, 4, 0, 0), FontSize = 12, TextWrapping = TextWrapping.Wrap };
                            detail2Stack.Children.Add(tb3);
                            tb2 = tb3;
                        }

                        if (!string.IsNullOrEmpty(item.Country))
                        {
                            var tb3 = new TextBlock { Text = item.Country, Foreground = new SolidColorBrush(Color.FromRgb(195, 195, 195)), Margin = new Thickness(0, 4, 0, 0), FontSize = 12, TextWrapping = TextWrapping.Wrap };
                            detail2Stack.Children.Add(tb3);
                            tb2 = tb3;
                        }

                        if (tb2 != null)
                        {
                            // The 8-unit bottom margin spaces this address from the next entry,
                            // matching the value blocks made by SetPanel.
                            tb2.Margin = new Thickness(0, 4, 0, 8);
                        }
                    }
                    AddLine();
                }

                #endregion

                #region 纪念日1
                currentList = viewModel.ValueList.Where(a => a.ContentType == ContactContentType.Anniversary);
                if (currentList != null && currentList.Count() > 0)
                {
                    foreach (var item in currentList)
                    {
                        // Date.Value throws if an Anniversary entry has no Date, so such entries
                        // must always carry one.
                        SetPanel(item.Label, item.Date.Value.Date.ToString("yyyy-MM-dd"), detail2Stack);
                    }
                    AddLine();
                }
                #endregion

                #region IM1

                currentList = viewModel.ValueList.Where(a => a.ContentType == ContactContentType.IM);
                if (currentList != null && currentList.Count() > 0)
                {
                    foreach (var item in currentList)
                    {
                        // IM entries use Service, not Label, as their caption.
                        SetPanel(item.Service, item.Value, detail2Stack);
                    }                    
                    AddLine();
                }
                #endregion

                #region 其他

                currentList = viewModel.ValueList.Where(a => a.ContentType == ContactContentType.Relation);
                if (currentList != null && currentList.Count() > 0)
                {
                    foreach (var item in currentList)
                    {
                        SetPanel(item.Label, item.Value, detail2Stack);
                    }
                    AddLine();
                }
                #endregion
            }
            else
            {
                // A null model hides the whole detail area. detail2Stack has already been cleared
                // above.
                detailStack.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 设置Panle
        /// </summary>
        /// <param name="label"></param>
        /// <param name="value"></param>
        /// <param name="panel"></param>
        private void SetPanel(string label, string value, StackPanel panel)
        {
            // Builds one entry from two TextBlocks in the same grey: a 14pt label with an 8-unit
            // top gap, and a 12pt wrapping value with a 4-unit top gap and an 8-unit bottom gap.
            var tb1 = new TextBlock { Text = label, Margin = new Thickness(0, 8, 0, 0), FontSize = 14, Foreground = new SolidColorBrush(Color.FromRgb(195, 195, 195)) };
            var tb2 = new TextBlock { Text = value, Foreground = new SolidColorBrush(Color.FromRgb(195, 195, 195)), Margin = new Thickness(0, 4, 0, 8), FontSize = 12, TextWrapping = TextWrapping.Wrap };
            panel.Children.Add(tb1);
            panel.Children.Add(tb2);

        }

        /// <summary>
        ///  加载行
        /// </summary>
        private void AddLine()
        {
            // A Border with only a 1-unit top edge draws a thin light horizontal rule across the
            // stack.
            var border = new Border { BorderThickness = new Thickness(0, 1, 0, 0), BorderBrush = new SolidColorBrush(Color.FromRgb(240, 240, 240)) };
            detail2Stack.Children.Add(border);
        }

        /// <summary>
        /// 处理单击文本框事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void block2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var tb = sender as TextBlock;
            // The clicked text is passed straight to OpenWebPage as the address, and empty text is
            // ignored.
            if (tb != null && !String.IsNullOrEmpty(tb.Text))
            {
                ToolsHelperView.OpenWebPage(tb.Text);
            }
        }

        #region 日期时间显示

        /// <summary>
        /// 加载时，当数据是已删除数据时，字体为红色，显示删除线
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            var txtBlock = sender as TextBlock;
            // The row's DataContext must be a ContactDetailModel with IsDeleteData set for the red
            // strikethrough to apply. Because the sender is dereferenced without a check, the
            // handler may only be attached to TextBlocks.
            var viewModel = txtBlock.DataContext as ContactDetailModel;
            if (viewModel != null && viewModel.IsDeleteData)
            {
                // 设置字体为红色
                txtBlock.Foreground = new SolidColorBrush(Colors.Red);

                // 显示删除线
                txtBlock.TextDecorations = TextDecorations.Strikethrough;
            }
        }

        #endregion

        #region 标头

        /// <summary>
        /// 标头
        /// </summary>
        private TextBlock TxtName;

        /// <summary>
        /// 标头
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtName_Loaded(object sender, RoutedEventArgs e)
        {
            // contactDeatailVM_NoticeLangUpdateEvent writes to this captured header TextBlock.
            TxtName = sender as TextBlock;
        }
        #endregion
    }
}
