/*
 * Loads thumbnails for photos as two wrap-panel lists scroll: one list holds photo items and the
 * other holds filter items. On each scroll event, once the view model reports the photos loaded, a
 * new thread reads the data contexts of the panel's current child containers on the UI thread. It
 * then finds the first of them in the view model's full list and requests a thumbnail for each
 * item in the range that starts there. The two field lists hold the items of the current pass and
 * also act as locks, so that threads from successive scroll events handle one pass per list at a
 * time. Checkbox and border clicks pass selection changes on to the view model.
 */
using PhoneCleanView.DataAccess;
using PhoneCleanView.Utilities;
using PhoneCleanView.VirutalPanel;
using PhoneCleanView.ViewModel.Control.Details;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PhoneCleanView.View.Control.Details
{
    /// <summary>
    /// PhotoDetailControl.xaml 的交互逻辑
    /// </summary>
    public partial class PhotoDetailControl : UserControl
    {
        /// <summary>
        /// Holds the photo items whose thumbnails are requested in the current pass. It is cleared
        /// and refilled on every pass and is also the lock for LoadPhotoThumbnail.
        /// </summary>
        List<PhotoItemViewModel> gridViewPhotoList = new List<PhotoItemViewModel>();
        /// <summary>
        /// The same as gridViewPhotoList, but for filter items and LoadWrapPhotoThumbnail.
        /// </summary>
        List<PhotoFilterItemViewModel> photoList = new List<PhotoFilterItemViewModel>();
        public PhotoDetailControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 窗口加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// 图片详细的滚动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PhotoListView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // No thumbnails are requested while the list is empty or before the view model sets
            // PhotosLoaded.
            if (PhotoListView.Items.Count == 0)
                return;
            PhotoDetailViewModel viewModel = this.DataContext as PhotoDetailViewModel;
            if (!viewModel.PhotosLoaded)
                return;
            var panel = UITools.FindVisualChild<VirtualWrapPanel>(PhotoListView);
            if (panel != null)
            {
                // Each scroll event starts its own thread, so the thumbnail requests run off the
                // UI thread.
                Thread thumbThread = new Thread(() =>
                {
                    List<PhotoItemViewModel> panelPhotoVM = new List<PhotoItemViewModel>();
                    // Dispatcher.Invoke blocks this thread until the UI thread has read the
                    // panel's children, because WPF elements may only be read on the thread that
                    // owns them.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        for (int i = 0; i < panel.Children.Count; i++)
                        {
                            var child = panel.Children[i] as System.Windows.Controls.ListViewItem;
                            var p = child.DataContext as PhotoItemViewModel;
                            panelPhotoVM.Add(p);
                        }
                    });
                    // The lock makes a later scroll's thread wait, so it cannot clear
                    // gridViewPhotoList while an earlier pass is still going through it.
                    lock (gridViewPhotoList) LoadPhotoThumbnail(viewModel, panelPhotoVM);
                });
                thumbThread.Start();
            }
        }

        /// <summary>
        /// 缩略图的滚动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PhotoThumbnailView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (PhotoThumbnailView.Items.Count == 0)
                return;
            PhotoDetailViewModel photoViewModel = this.DataContext as PhotoDetailViewModel;
            if (!photoViewModel.PhotosLoaded)
                return;
            var panel = UITools.FindVisualChild<VirtualWrapPanel>(PhotoThumbnailView);
            if (panel != null)
            {
                Thread wrapthumbThread = new Thread(() =>
                {
                    List<PhotoFilterItemViewModel> panelPhotoVM = new List<PhotoFilterItemViewModel>();
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        for (int i = 0; i < panel.Children.Count; i++)
                        {
                            var child = panel.Children[i] as System.Windows.Controls.ListViewItem;
                            var p = child.DataContext as PhotoFilterItemViewModel;
                            panelPhotoVM.Add(p);
                        }
                    });
                    // The same lock pattern as the photo list, here on photoList for the filter
                    // items.
                    lock (photoList) LoadWrapPhotoThumbnail(photoViewModel, panelPhotoVM);
                });
                wrapthumbThread.Start();
            }
        }

        /// <summary>
        /// 加载图片
        /// </summary>
        /// <param name="pdvm"></param>
        /// <param name="panelPhotoVM"></param>
        private void LoadPhotoThumbnail(PhotoDetailViewModel pdvm, List<PhotoItemViewModel> panelPhotoVM)
        {
            // Works out a range in ScanPhotoList from the position of the first visible item and
            // the number of visible items. For example, with 100 photos, the first visible one at
            // index 30 and 12 children, it requests 30 to 41; with 35 photos it requests 30 to 34.
            // If IndexOf finds nothing it returns -1, the i >= 0 test skips that step, and items 0
            // to loadCount - 2 are requested.
            if (panelPhotoVM == null)
                return;

            int index = 0;
            int loadCount = 0;
            if ((panelPhotoVM != null) && (panelPhotoVM.Count > 0))
            {
                var firstPhoto = panelPhotoVM[0];
                index = pdvm.ScanPhotoList.IndexOf(firstPhoto);
                loadCount = panelPhotoVM.Count;
            }
            // Drops the previous pass's items before this pass fills the list.
            gridViewPhotoList.Clear();
            // If the range runs past the end of the list, the else branch stops at the last photo
            // so that no index goes out of range.
            if (loadCount + index <= pdvm.ScanPhotoList.Count)
            {
                for (int i = index; i < loadCount + index; i++)
                {
                    if (i >= 0)
                    {
                        var t = pdvm.ScanPhotoList[i];
                        if (t != null)
                        {
                            gridViewPhotoList.Add(t);
                        }
                    }
                }
            }
            else
            {
                for (int i = index; i < pdvm.ScanPhotoList.Count; i++)
                {
                    if (i >= 0)
                    {
                        gridViewPhotoList.Add(pdvm.ScanPhotoList[i]);
                    }
                }
            }
            // Thumbnails are requested one by one on this background thread while the lock is
            // held.
            for (int i = 0; i < gridViewPhotoList.Count; i++)
            {
                pdvm.GetPhotoThumbnail(gridViewPhotoList[i]);
            }

            // Empties the caller's list of visible items once its range has been handled.
            panelPhotoVM.Clear();
        }

        /// <summary>
        /// 加载缩略图信息
        /// </summary>
        /// <param name="pdvm"></param>
        /// <param name="panelPhotoVM"></param>
        private void LoadWrapPhotoThumbnail(PhotoDetailViewModel pdvm, List<PhotoFilterItemViewModel> panelPhotoVM)
        {
            // Mirrors LoadPhotoThumbnail over ScanFilterPhotoList and GetPhotoFilterThumbnail. For
            // example, with 50 filter items, the first visible one at index 45 and 10 children, 45
            // + 10 > 50, so only 45 to 49 are requested.
            if (panelPhotoVM == null)
                return;
            int index = 0;
            int loadCount = 0;
            if ((panelPhotoVM != null) && (panelPhotoVM.Count > 0))
            {
                var firstPhoto = panelPhotoVM[0];
                index = pdvm.ScanFilterPhotoList.IndexOf(firstPhoto);
                loadCount = panelPhotoVM.Count;
            }
            photoList.Clear();
            if (loadCount + index <= pdvm.ScanFilterPhotoList.Count)
            {
                for (int i = index; i < loadCount + index; i++)
                {
                    if (i >= 0)
                    {
                        var t = pdvm.ScanFilterPhotoList[i];
                        if (t != null)
                        {
                            photoList.Add(t);
                        }
                    }
                }
            }
            else
            {
                for (int i = index; i < pdvm.ScanFilterPhotoList.Count; i++)
                {
                    if (i >= 0)
                    {
                        photoList.Add(pdvm.ScanFilterPhotoList[i]);
                    }
                }
            }
            for (int i = 0; i < photoList.Count; i++)
            {
                pdvm.GetPhotoFilterThumbnail(photoList[i]);
            }
            panelPhotoVM.Clear();
        }

        /// <summary>
        /// The checkbox's Tag picks the first argument: "0" passes false and any other tag passes
        /// true, along with the box's checked state.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.CheckBox current = sender as System.Windows.Controls.CheckBox;
            PhotoDetailViewModel viewModel = this.DataContext as PhotoDetailViewModel;
            if (current.Tag.ToString() == "0")
            {
                viewModel.SelectFilterPhotoItems(false, current.IsChecked.Value);
            }
            else
            {
                viewModel.SelectFilterPhotoItems(true, current.IsChecked.Value);
            }
        }

        /// <summary>
        /// Clicking a photo's border toggles its IsCheck, then passes its FileName to the view
        /// model so that related checkbox states can be updated there.
        /// </summary>
        private void InnerBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Controls.Border border = sender as System.Windows.Controls.Border;
            PhotoDetailViewModel viewModel = this.DataContext as PhotoDetailViewModel;
            PhotoItemViewModel currentVM = border.DataContext as PhotoItemViewModel;
            if (currentVM.IsCheck)
            {
                currentVM.IsCheck = false;
            }
            else
            {
                currentVM.IsCheck = true;
            }
           
            viewModel.ChangePhotoCheckBoxStatus(currentVM.FileName);
        }
    }
}
