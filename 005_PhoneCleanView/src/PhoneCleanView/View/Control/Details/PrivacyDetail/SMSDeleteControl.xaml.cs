/*
 * Code-behind for the SMS detail view. On load it subscribes to the view model's language notice
 * and binds the contact list sorted by CategoryVal and grouped by SortCategory. It then selects
 * the first row, whose selection handler asks the view model for that contact's messages. Contacts
 * flagged as deleted data are drawn red with a strikethrough as their text blocks load.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using PhoneCleanView.ViewModel.Control.Details;
using PhoneCleanView.ViewModel.Control.Details.Privacy;

namespace PhoneCleanView.View.Control.Details.PrivacyDetail
{
    /// <summary>
    /// SMSDeleteControl.xaml 的交互逻辑
    /// </summary>
    public partial class SMSDeleteControl : System.Windows.Controls.UserControl
    {
        TextBlock txtName;
        public SMSDeleteControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only a real SMSContactModel selection requests messages; clearing the selection does
        /// nothing.
        /// </summary>
        private void listview_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listview.SelectedItem != null)
            {
                SMSDeleteViewModel smsVM = this.DataContext as SMSDeleteViewModel;
                SMSContactModel contact = listview.SelectedItem as SMSContactModel;
                if (smsVM != null && contact != null)
                {
                    smsVM.GetContactMessages(contact);
                }
            }
        }

        /// <summary>
        /// Relies on txtName having been captured by txtName_Loaded before the notice arrives.
        /// </summary>
        void smsVM_NoticeLangUpdateEvent()
        {
            txtName.Text = Utilities.LangResManager.GetResourceValue("header_id_40");
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SMSDeleteViewModel smsVM = this.DataContext as SMSDeleteViewModel;
            // Without an SMSDeleteViewModel, nothing is subscribed or bound.
            if (smsVM == null)
            {
                return;
            }
            smsVM.NoticeLangUpdateEvent += new BaseDetailViewModel.NoticeLangUpdateHandler(smsVM_NoticeLangUpdateEvent);

            // Alternating row styling is switched on only from 17 contacts upward. For example, 16
            // contacts give AlternationCount 0 and 17 give 2.
            if (smsVM.SmsDataList.Count < 17)
            {
                listview.AlternationCount = 0;
            }
            else
            {
                listview.AlternationCount = 2;
            }
            listview.ItemsSource = smsVM.SmsDataList;


            // GetDefaultView returns the view shared for this collection, so the sort and grouping
            // set below apply wherever that default view is used. Clearing first keeps repeated
            // loads from stacking descriptions.
            ICollectionView view = CollectionViewSource.GetDefaultView(listview.ItemsSource);

            view.SortDescriptions.Clear();
            view.GroupDescriptions.Clear();
            view.SortDescriptions.Add(new SortDescription("CategoryVal", ListSortDirection.Ascending));
            view.GroupDescriptions.Add(new PropertyGroupDescription("SortCategory"));

            // Changing the selection raises listview_SelectionChanged, so the first contact's
            // messages are requested as soon as the control loads.
            listview.SelectedIndex = 0;
        }

        /// <summary>
        /// Applies deleted-data styling once, when each contact text block loads.
        /// </summary>
        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock text = sender as TextBlock;
            SMSContactModel model = text.DataContext as SMSContactModel;
            if (model != null && model.IsDeleteData)
            {
                text.Foreground = new SolidColorBrush(Colors.Red);
                text.TextDecorations = TextDecorations.Strikethrough;
            }
        }

        private void txtName_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtName = sender as TextBlock;
        }
    }
}
