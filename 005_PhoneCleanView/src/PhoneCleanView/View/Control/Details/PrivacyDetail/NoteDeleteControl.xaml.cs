/*
 * Code-behind for the notes detail view. Selecting a note shows a detail panel with the note's
 * converted modify date and its content, and clearing the selection hides the panel. Rows flagged
 * as deleted data are drawn red with a strikethrough when they load. The title header is captured
 * on load and relabelled whenever the view model raises its language notice.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using PhoneCleanView.ViewModel.Control.Details;
using PhoneCleanView.ViewModel.Control.Details.Privacy;
using System.Windows.Media.Effects;
using PhoneCleanView.ViewModel;

namespace PhoneCleanView.View.Control.Details.PrivacyDetail
{
    /// <summary>
    /// NoteDeleteControl.xaml 的交互逻辑
    /// </summary>
    public partial class NoteDeleteControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Captured by txtTitle_Loaded; the language handler writes to it.
        /// </summary>
        TextBlock textTitle;

        public NoteDeleteControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The cast result is used without a check, so DataContext must already be a
            // NoteDeleteViewModel when the control loads.
            NoteDeleteViewModel noteDeleteVM = (this.DataContext as NoteDeleteViewModel);
            noteDeleteVM.NoticeLangUpdateEvent += new BaseDetailViewModel.NoticeLangUpdateHandler(viewModel_NoticeLangUpdateEvent);
        }

        void viewModel_NoticeLangUpdateEvent()
        {
            textTitle.Text = Utilities.LangResManager.GetResourceValue("header_id_12");
        }

        /// <summary>
        /// Rebuilds the date and content bindings from the selected note each time the selection
        /// changes.
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NoteDeleteViewModel noteDeleteVM = this.DataContext as NoteDeleteViewModel;
            if (listview.SelectedItem != null)
            {
                detailPanel.Visibility = Visibility.Visible;
                NoteDetailModel note = listview.SelectedItem as NoteDetailModel;
                if (note != null)
                {
                    // The binding source is the value itself with no path, so the text is a
                    // snapshot of ModifyDate, passed through the control's "Converter" resource.
                    // It does not follow later changes to the note.
                    Binding bindDate = new Binding();
                    bindDate.Source = note.ModifyDate;
                    bindDate.Converter = (IValueConverter)this.FindResource("Converter");
                    dateBlock.SetBinding(TextBlock.TextProperty, bindDate);

                    Binding bindContent = new Binding();
                    bindContent.Source = note.Content;
                    contentBlock.SetBinding(TextBlock.TextProperty, bindContent);
                }
                else
                {
                    // A selected item that is not a NoteDetailModel clears both texts but leaves
                    // the panel visible.
                    dateBlock.Text = "";
                    contentBlock.Text = "";
                }
            }
            else
            {
                detailPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Runs once per row text block as it loads, so the deleted-data styling reflects
        /// IsDeleteData at load time and is never reverted here.
        /// </summary>
        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock text = sender as TextBlock;
            NoteDetailModel model = text.DataContext as NoteDetailModel;
            if (model != null && model.IsDeleteData)
            {
                text.Foreground = new SolidColorBrush(Colors.Red);
                text.TextDecorations = TextDecorations.Strikethrough;
            }
        }

        private void txtTitle_Loaded(object sender, RoutedEventArgs e)
        {
            this.textTitle = sender as TextBlock;
        }
    }
}
