/*
 * Code-behind for a list of large video files laid out in a virtualizing wrap panel and backed by
 * LargeVideoDetailViewModel. On load it registers itself in ProgramCaches and subscribes to the
 * language-update event to relabel header text blocks captured by their Loaded handlers. Each
 * scroll gathers the view models of the realized item containers on the UI thread. A background
 * thread then asks the view model for thumbnails of those items, following the list's current sort
 * order. Item clicks and checkboxes update check states and the parent item's clean count and
 * size, and a header button toggles sorting by FileSize.
 */
using PhoneCleanView.Controls;
using PhoneCleanView.Utilities;
using PhoneCleanView.VirutalPanel;
using PhoneCleanView.ViewModel.Control.Details;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows;
using System;
using System.Windows.Input;

namespace PhoneCleanView.View.Control.Details
{
    public partial class LargeVideoDetailControl : System.Windows.Controls.UserControl
    {
        private TextBlock txtName;
        private TextBlock txtDuration;
        private TextBlock txtStatus;
        private TextBlock txtSize;

        #region Construtor


        public LargeVideoDetailControl()
        {
            this.InitializeComponent();
        }
        #endregion

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Stores this control in the shared ProgramCaches instance so other code can reach it.
            ProgramCaches.CreateInstence().LargeVideoInstence = this;
            var viewModel = this.DataContext as LargeVideoDetailViewModel;
            viewModel.NoticeLangUpdateEvent += pdvm_NoticeLangUpdateEvent;
        }

        private void pdvm_NoticeLangUpdateEvent()
        {
            this.txtName.Text = LangResManager.GetResourceValue("header_id_40");
            this.txtDuration.Text = LangResManager.GetResourceValue("header_id_25");
            this.txtStatus.Text = LangResManager.GetResourceValue("header_id_44");
            this.txtSize.Text = LangResManager.GetResourceValue("header_id_5");
        }

        private void largeVideo_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (this.largeVideo.Items.Count == 0)
                return;
            LargeVideoDetailViewModel pdvm = this.DataContext as LargeVideoDetailViewModel;
            // A virtualizing panel holds containers only for realized items, so its children are
            // about the items in view.
            VirtualizingPanel panel = UITools.FindVisualChild<VirtualWrapPanel>(this.largeVideo);
            if (panel != null)
            {
                // Each scroll event starts a new thread; panel children and their DataContext are
                // read through Dispatcher.Invoke because they belong to the UI thread.
                Thread thread = new Thread(
                    delegate()
                    {
                        List<LargeVideoViewModel> panelPhotoVM = new List<LargeVideoViewModel>();
                        Application.Current.Dispatcher.Invoke(
                            new Action(
                                delegate()
                                {
                                    for (int j = 0; j < panel.Children.Count; j++)
                                    {
                                        // Expects each child to be a ListViewItem whose
                                        // DataContext is a LargeVideoViewModel.
                                        LargeVideoViewModel phototemp = (panel.Children[j] as ListViewItem).DataContext as LargeVideoViewModel;
                                        panelPhotoVM.Add(phototemp);
                                    }
                                }));
                        LoadPhotoThumbnail(pdvm, panelPhotoVM);
                    }
                    );
                thread.Start();
            }
        }

        /// <summary>
        /// Maps the first realized item to its index in the sorted Items and takes as many items
        /// from there as are realized. E.g. 8 realized, first at index 20 of 50, gives items 20–27;
        /// first at 45 gives 45–49.
        /// </summary>
        private void LoadPhotoThumbnail(LargeVideoDetailViewModel pdvm, List<LargeVideoViewModel> panelPhotoVM)
        {
            if (panelPhotoVM == null)
                return;
            int panelbeginindex = 0;
            int count = 0;
            // The items are read in the order the list view shows them, so a sort is respected.
            List<LargeVideoViewModel> sortedList = null;
            Application.Current.Dispatcher.Invoke(
                new Action(
                    delegate()
                    {
                        // Items is read on the UI thread because it reflects the view's sort and
                        // belongs to that thread.
                        sortedList = this.largeVideo.Items.Cast<LargeVideoViewModel>().ToList();
                    }));

            if (panelPhotoVM != null && panelPhotoVM.Count > 0)
            {
                LargeVideoViewModel photovm = panelPhotoVM[0];
                // IndexOf returns -1 when the item is not found; the loops below skip negative
                // indices, so -1 with 8 items takes indices 0–6.
                panelbeginindex = sortedList.IndexOf(photovm);
                count = panelPhotoVM.Count;
            }
            // Each call fills its own list, so overlapping scrolls do not share it.
            List<LargeVideoViewModel> gridViewPhotoList = new List<LargeVideoViewModel>();
            // The first branch runs when the whole range fits in the list; otherwise the range is
            // cut at the end of the list.
            if (count + panelbeginindex <= sortedList.Count)
            {
                for (int j = panelbeginindex; j < count + panelbeginindex; j++)
                {
                    if (j < 0)
                        continue;
                    LargeVideoViewModel photo = sortedList[j];
                    if (photo != null)
                        gridViewPhotoList.Add(photo);
                }
            }
            else
            {
                for (int j = panelbeginindex; j < sortedList.Count; j++)
                {
                    if (j < 0)
                        continue;

                    gridViewPhotoList.Add(sortedList[j]);
                }
            }

            for (int j = 0; j < gridViewPhotoList.Count; j++)
            {
                // Thumbnail requests are made on the background thread, one per item, in view
                // order.
                pdvm.GetPhotoThumbnail(gridViewPhotoList[j]);
            }

            // The list was built by this scroll's own thread, so clearing it affects no other
            // caller.
            panelPhotoVM.Clear();
        }

        /// <summary>
        /// Clicking an item's border flips its check state, then passes the file name to the view
        /// model so it can update related state.
        /// </summary>
        private void InnerBorder_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var border = sender as Border;
            LargeVideoDetailViewModel viewModel = this.DataContext as LargeVideoDetailViewModel;
            LargeVideoViewModel photoVM = border.DataContext as LargeVideoViewModel;
            if (photoVM.IsCheck)
                photoVM.IsCheck = false;
            else
                photoVM.IsCheck = true;
            viewModel.ChangeLargeVideoCheckBoxStatus(photoVM.FileName);

        }
        #region Event
        private void ItemCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as LargeVideoDetailViewModel;
            if (viewModel != null)
            {
                CheckBox allBox = sender as CheckBox;
                viewModel._allCheckBox = allBox;
                // Header checkbox, kept in the view model and started from the parent item's check
                // state.
                viewModel._allCheckBox.IsChecked = viewModel.ParentItemVM.IsCheck;
            }
        }

        /// <summary>
        /// Checks or unchecks every video. The parent's count and size become all or nothing, e.g.
        /// 3 videos give count 3 and size SourceSize.
        /// </summary>
        private void ItemCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as LargeVideoDetailViewModel;
            if (viewModel != null && viewModel.LargeVideoList != null && viewModel.LargeVideoList.Count > 0)
            {
                bool isCheck = (sender as CheckBox).IsChecked.Value;
                foreach (LargeVideoViewModel photoModel in viewModel.LargeVideoList)
                {
                    photoModel.IsCheck = isCheck;

                }
                viewModel.ParentItemVM.CleanFileCount = isCheck ? viewModel.LargeVideoList.Count : 0;
                viewModel.ParentItemVM.CleanFileSize = isCheck ? viewModel.ParentItemVM.SourceSize : 0;
                viewModel.ParentItemVM.IsCheck = (sender as CheckBox).IsChecked;
            }
        }

        private void txtName_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtName = sender as TextBlock;
        }

        private void txtDuration_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtDuration = sender as TextBlock;
        }

        private void txtStatus_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtStatus = sender as TextBlock;

        }

        private void txtSize_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtSize = sender as TextBlock;
        }

        /// <summary>
        /// Each click replaces any existing sort with a FileSize sort. A button showing Ascending
        /// switches to Descending, and any other value switches to Ascending. Thumbnail loading
        /// reads Items in this order.
        /// </summary>
        private void ListHeaderButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.largeVideo.Items != null && this.largeVideo.Items.Count > 0)
            {
                if (this.largeVideo.Items.SortDescriptions != null)
                    this.largeVideo.Items.SortDescriptions.Clear();
                ListHeaderButton btn = sender as ListHeaderButton;
                if (btn.SortDirectionVal == SortDirection.Ascending.ToString())
                {
                    btn.SortDirectionVal = SortDirection.Descending.ToString();
                    this.largeVideo.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("FileSize", System.ComponentModel.ListSortDirection.Descending));
                }
                else
                {
                    btn.SortDirectionVal = SortDirection.Ascending.ToString();

                    this.largeVideo.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("FileSize", System.ComponentModel.ListSortDirection.Ascending));
                }
            }

        }

        #endregion
    }
}
