/*
 * Code-behind for a WPF detail control that lists app notifications from a NotifacationViewModel.
 * Clicking an item's expand button or its inner border flips the item's IsExpand flag and its
 * button style name. The same click asks the view model to show or collapse that item's child
 * list. The header check box sets IsCheck on every notification and mirrors the result onto the
 * parent item, together with a recount of checked top-level notifications. List selection changes
 * are forwarded item by item to ChangeCheckBoxState. Header labels are captured on load and
 * relabelled when the view model raises NoticeLangUpdateEvent.
 */
namespace PhoneCleanView.View.Control.Details.SystemDetail
{
    using PhoneCleanView.Controls;
    using PhoneCleanView.Utilities;
    using PhoneCleanView.ViewModel.Control.Details;
    using PhoneCleanView.ViewModel.Control.Details.System;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for NotifacationControl.xaml
    /// </summary>
    public partial class NotifacationControl : UserControl
    {
        /// <summary>
        /// Header labels set by the txt*_Loaded handlers and written by the language handler. They
        /// are null until loaded.
        /// </summary>
        private TextBlock txtName;
        private TextBlock txtCount;
        private TextBlock txtSize;

        public NotifacationControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Toggles the notification bound to the clicked button. An expanded item collapses and
        /// gets DetailDownBtnStyle. A collapsed item expands and gets DetailUpBtnStyle. The view
        /// model receives the matching Visibility for its child list.
        /// </summary>
        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            NotifacationViewModel dataContext = base.DataContext as NotifacationViewModel;
            if (dataContext != null)
            {
                AppNotificationDetailModel model = (sender as Button).DataContext as AppNotificationDetailModel;
                if (model != null)
                {
                    if (model.IsExpand)
                    {
                        model.IsExpand = false;
                        model.BtnStyleName = "DetailDownBtnStyle";
                        dataContext.ControlChildListViewShow(model, Visibility.Collapsed);
                    }
                    else
                    {
                        model.IsExpand = true;
                        model.BtnStyleName = "DetailUpBtnStyle";
                        dataContext.ControlChildListViewShow(model, Visibility.Visible);
                    }
                }
            }
        }

        /// <summary>
        /// Performs the same toggle, started by a left click on the item's border. It is skipped
        /// when the notification's MessageVisible is Visible, and also when the border's
        /// DataContext is not an AppNotificationDetailModel.
        /// </summary>
        private void InnerBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            NotifacationViewModel dataContext = base.DataContext as NotifacationViewModel;
            Border border = sender as Border;
            if ((border.DataContext != null) && (dataContext != null))
            {
                AppNotificationDetailModel notificationDataContext = border.DataContext as AppNotificationDetailModel;
                if (((notificationDataContext != null) && notificationDataContext.MessageVisible != Visibility.Visible))
                {
                    if (notificationDataContext.IsExpand)
                    {
                        notificationDataContext.IsExpand = false;
                        notificationDataContext.BtnStyleName = "DetailDownBtnStyle";
                        dataContext.ControlChildListViewShow(notificationDataContext, Visibility.Collapsed);
                    }
                    else
                    {
                        notificationDataContext.IsExpand = true;
                        notificationDataContext.BtnStyleName = "DetailUpBtnStyle";
                        dataContext.ControlChildListViewShow(notificationDataContext, Visibility.Visible);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the header check box to every notification, then updates the parent item's
        /// IsCheck and CleanFileCount. A null or empty AppNotificationList leaves everything
        /// untouched.
        /// </summary>
        private void ItemCheckBox_Click(object sender, RoutedEventArgs e)
        {
            NotifacationViewModel dataContext = base.DataContext as NotifacationViewModel;
            if (((dataContext != null) && (dataContext.AppNotificationList != null)) && (dataContext.AppNotificationList.Count > 0))
            {
                CheckBox box = sender as CheckBox;
                foreach (AppNotificationDetailModel model in dataContext.AppNotificationList)
                {
                    model.IsCheck = new bool?(box.IsChecked.Value);
                }
                dataContext.ParentItemVM.IsCheck = box.IsChecked;
                // Counts checked notifications whose ParentFileKey is null or empty, which leaves
                // out child entries. IsCheck.Value can be read directly because the loop above has
                // just given every item a value. Example: three notifications where one has a
                // ParentFileKey, with the box checked, give CleanFileCount 2; unchecking gives 0.
                List<AppNotificationDetailModel> list = (from itemFile in (IEnumerable<AppNotificationDetailModel>)dataContext.AppNotificationList
                    where itemFile.IsCheck.Value && string.IsNullOrEmpty(itemFile.ParentFileKey)
                    select itemFile).ToList<AppNotificationDetailModel>();
                int num = (list != null) ? list.Count<AppNotificationDetailModel>() : 0;
                dataContext.ParentItemVM.CleanFileCount = num;
            }
        }

        private void ItemCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            NotifacationViewModel dataContext = base.DataContext as NotifacationViewModel;
            if (dataContext != null)
            {
                // The view model keeps the header check box. The box starts with the parent item's
                // check state.
                dataContext._allDetailCheckBox = sender as CheckBox;
                dataContext._allDetailCheckBox.IsChecked = dataContext.ParentItemVM.IsCheck;
            }
        }

        /// <summary>
        /// Relabels the headers from LangResManager. The count header here uses header_id_4, and
        /// all three text blocks must already be loaded.
        /// </summary>
        private void notificationvm_NoticeLangUpdateEvent()
        {
            this.txtSize.Text = LangResManager.GetResourceValue("header_id_5");
            this.txtName.Text = LangResManager.GetResourceValue("header_id_33");
            this.txtCount.Text = LangResManager.GetResourceValue("header_id_4");
        }

        private void txtCount_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtCount = sender as TextBlock;
        }

        private void txtName_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtName = sender as TextBlock;
        }

        private void txtSize_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtSize = sender as TextBlock;
        }

        /// <summary>
        /// Hooks the language handler to the view model's event each time the control loads.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (base.DataContext as NotifacationViewModel).NoticeLangUpdateEvent += new BaseDetailViewModel.NoticeLangUpdateHandler(this.notificationvm_NoticeLangUpdateEvent);
        }

        /// <summary>
        /// Forwards each selected and each deselected notification to the same ChangeCheckBoxState
        /// call. Items of other types are skipped, and nothing happens without a
        /// NotifacationViewModel.
        /// </summary>
        private void AppNotificationListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NotifacationViewModel dataContext = base.DataContext as NotifacationViewModel;
            if (dataContext != null)
            {
                foreach (object addedItem in e.AddedItems)
                {
                    AppNotificationDetailModel model = addedItem as AppNotificationDetailModel;
                    if (model != null)
                    {
                        dataContext.ChangeCheckBoxState(model);
                    }
                }
                foreach (object removedItem in e.RemovedItems)
                {
                    AppNotificationDetailModel removedModel = removedItem as AppNotificationDetailModel;
                    if (removedModel != null)
                    {
                        dataContext.ChangeCheckBoxState(removedModel);
                    }
                }
            }
        }
    }
}
