/*
 * Code-behind for a WPF detail control that shows app leftovers held by an AppLeftOversViewModel.
 * Clicking an item's expand button or its inner border flips the item's IsExpand flag. The same
 * click swaps the item's BtnStyleName between DetailDownBtnStyle and DetailUpBtnStyle and asks the
 * view model to show or collapse that item's child list. A header check box copies its state to
 * every item and is handed to the view model when it loads. Three header text blocks are captured
 * as they load. They are relabelled from LangResManager whenever the view model raises
 * NoticeLangUpdateEvent, which the control subscribes to when it loads.
 */
namespace PhoneCleanView.View.Control.Details.SystemDetail
{
    using PhoneCleanView.Controls;
    using PhoneCleanView.Utilities;
    using PhoneCleanView.ViewModel.Control.Details;
    using PhoneCleanView.ViewModel.Control.Details.System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for AppLeftOversControl.xaml
    /// </summary>
    public partial class AppLeftOversControl : UserControl
    {
        /// <summary>
        /// Header labels captured by the txt*_Loaded handlers. They stay null until those Loaded
        /// events fire, and the language handler writes to all three.
        /// </summary>
        private TextBlock txtName;
        private TextBlock txtCount;
        private TextBlock txtSize;

        public AppLeftOversControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Finds the item through the clicked button's DataContext and flips it. An expanded item
        /// is collapsed and gets DetailDownBtnStyle. A collapsed item is expanded and gets
        /// DetailUpBtnStyle. In each case the view model gets the matching Visibility for the
        /// item's child list.
        /// </summary>
        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            AppLeftOversViewModel dataContext = base.DataContext as AppLeftOversViewModel;
            if (dataContext != null)
            {
                AppLeftOverDetailModel model = (sender as Button).DataContext as AppLeftOverDetailModel;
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
        /// Performs the same toggle as ImageButton_Click, but is started by a left click on an
        /// item's border. The toggle is skipped when the item's IsVisibleExpand is Visible, and
        /// also when the border's DataContext is not an AppLeftOverDetailModel.
        /// </summary>
        private void InnerBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AppLeftOversViewModel dataContext = base.DataContext as AppLeftOversViewModel;
            Border border = sender as Border;
            if ((border.DataContext != null) && (dataContext != null))
            {
                AppLeftOverDetailModel differentDataContext = border.DataContext as AppLeftOverDetailModel;
                if (((differentDataContext != null) && differentDataContext.IsVisibleExpand != Visibility.Visible))
                {
                    if (differentDataContext.IsExpand)
                    {
                        differentDataContext.IsExpand = false;
                        differentDataContext.BtnStyleName = "DetailDownBtnStyle";
                        dataContext.ControlChildListViewShow(differentDataContext, Visibility.Collapsed);
                    }
                    else
                    {
                        differentDataContext.IsExpand = true;
                        differentDataContext.BtnStyleName = "DetailUpBtnStyle";
                        dataContext.ControlChildListViewShow(differentDataContext, Visibility.Visible);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the header check box's state onto every item in AppRemainVMList. A null or empty
        /// list leaves everything unchanged.
        /// </summary>
        private void ItemCheckBox_Click(object sender, RoutedEventArgs e)
        {
            AppLeftOversViewModel dataContext = base.DataContext as AppLeftOversViewModel;
            if (((dataContext != null) && (dataContext.AppRemainVMList != null)) && (dataContext.AppRemainVMList.Count > 0))
            {
                CheckBox box = sender as CheckBox;
                foreach (AppLeftOverDetailModel model in dataContext.AppRemainVMList)
                {
                    model.IsCheck = new bool?(box.IsChecked.Value);
                }
            }
        }

        private void ItemCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            AppLeftOversViewModel dataContext = base.DataContext as AppLeftOversViewModel;
            if (dataContext != null)
            {
                // The view model keeps a reference to the header check box. The box starts with
                // the parent item's check state, so the header matches the parent whenever the
                // template loads.
                dataContext._allDetailCheckBox = sender as CheckBox;
                dataContext._allDetailCheckBox.IsChecked = dataContext.ParentItemVM.IsCheck;
            }
        }

        /// <summary>
        /// Reloads the three header labels for the current language. It runs only after
        /// UserControl_Loaded has subscribed it, and it dereferences all three text blocks.
        /// </summary>
        private void notificationvm_NoticeLangUpdateEvent()
        {
            this.txtSize.Text = LangResManager.GetResourceValue("header_id_5");
            this.txtName.Text = LangResManager.GetResourceValue("header_id_33");
            this.txtCount.Text = LangResManager.GetResourceValue("header_id_62");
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
        /// Subscribes the language handler to the view model's NoticeLangUpdateEvent. The handler
        /// is added on each Loaded event.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (base.DataContext as AppLeftOversViewModel).NoticeLangUpdateEvent += new BaseDetailViewModel.NoticeLangUpdateHandler(this.notificationvm_NoticeLangUpdateEvent);
        }
    }
}
