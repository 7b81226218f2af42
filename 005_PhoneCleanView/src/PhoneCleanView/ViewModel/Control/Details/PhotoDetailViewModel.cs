/*
 * Drives the photo-cleaning detail pane. It turns the scanned junk of the selected parent item
 * into bindable rows, loads thumbnails, and keeps the parent's tri-state check flag and
 * CleanFileSize in step with row selections. InitLoadPhotos starts a worker thread that picks one
 * of two loaders by the junk's runtime type name. The common loader fills ScanPhotoList from
 * ScanFileInfo lists, and the filter loader fills ScanFilterPhotoList from PhotoCleanData, where
 * each row has separate source and edited checkboxes. Rows are built on the worker and added
 * through the dispatcher, and ChangeCheckBoxState applies a parent-level select-all on its own
 * thread under a lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using PhoneCleanView.Model;
using System.Windows.Media.Imaging;
using System.Threading;
using PhoneCleanView.Utilities;
using ToolsHelper.SysLog;
using PhoneCleanView.DataAccess.QuickClean.PhotoClean;


namespace PhoneCleanView.ViewModel.Control.Details
{
    public class PhotoDetailViewModel : BaseDetailViewModel
    {
        /// <summary>
        /// Serializes ChangeCheckBoxState worker threads so two select-all requests cannot
        /// interleave their updates.
        /// </summary>
        object lockChecked = new object();
        /// <summary>
        /// The file list taken from the current junk by LoadCommonPhotoList, which replaces it with
        /// a copy sorted largest first; it is only assigned when the junk is one of the three
        /// common junk types.
        /// </summary>
        private List<ScanFileInfo> _scanFilesCaches;

        /// <summary>
        /// IsSourceChecked and IsFilterChecked are the header states of the source and edited
        /// columns in the filter view; ChangeCheckBoxState sets both to the same value.
        /// </summary>
        private bool _isSourceChecked = true;
        public bool IsSourceChecked
        {
            get { return _isSourceChecked; }
            set
            {
                _isSourceChecked = value;
                this.OnPropertyChanged("IsSourceChecked");
            }
        }

        private bool _isFilterChecked = false;
        public bool IsFilterChecked
        {
            get { return _isFilterChecked; }
            set
            {
                _isFilterChecked = value;
                this.OnPropertyChanged("IsFilterChecked");
            }
        }

        /// <summary>
        /// Set to true on the loader thread after the chosen loader returns, even when that loader
        /// stopped early; it raises no notification and is never reset to false here.
        /// </summary>
        private bool _photosLoaded = false;
        public bool PhotosLoaded
        {
            get
            {
                return _photosLoaded;
            }
            set
            {
                _photosLoaded = value;
            }
        }

        /// <summary>
        /// Visible only in the filter view: LoadFilterPhotoList shows it and LoadCommonPhotoList
        /// collapses it.
        /// </summary>
        private Visibility _checkBorderVisual = Visibility.Collapsed;
        public Visibility CheckBorderVisual
        {
            get { return _checkBorderVisual; }
            set
            {
                _checkBorderVisual = value;
                this.OnPropertyChanged("CheckBorderVisual");
            }
        }
        
        /// <summary>
        /// Placeholder loaded in the constructor; every new row starts with it, and rows after the
        /// 30th keep it until a thumbnail method is called for them.
        /// </summary>
        private BitmapImage _defaultImage;
        public BitmapImage DefaultImage
        {
            get
            {
                return _defaultImage;
            }
            set { _defaultImage = value; }
        }

        /// <summary>
        /// Each loader shows one panel and collapses the other: PhotoCachesVisual belongs to the
        /// common list, PhotoThumbnailVisual to the filter list.
        /// </summary>
        private Visibility _photoCachesVisual = Visibility.Collapsed;
        public Visibility PhotoCachesVisual
        {
            get { return _photoCachesVisual; }
            set
            {
                _photoCachesVisual = value;
                this.OnPropertyChanged("PhotoCachesVisual");
            }
        }

        private Visibility _photoThumbnailVisual = Visibility.Collapsed;
        public Visibility PhotoThumbnailVisual
        {
            get { return _photoThumbnailVisual; }
            set
            {
                _photoThumbnailVisual = value;
                this.OnPropertyChanged("PhotoThumbnailVisual");
            }
        }

        /// <summary>
        /// Rows of the common view; they are added only on the UI thread through the dispatcher,
        /// and the check handlers read them to derive the parent state.
        /// </summary>
        private ObservableCollection<PhotoItemViewModel> _scanPhotoList = new ObservableCollection<PhotoItemViewModel>();
        public ObservableCollection<PhotoItemViewModel> ScanPhotoList
        {
            get
            {
                return _scanPhotoList;
            }
            set
            {
                _scanPhotoList = value;
                this.OnPropertyChanged("ScanPhotoList");
            }
        }

        private ObservableCollection<PhotoFilterItemViewModel> _scanFilterPhotoList = new ObservableCollection<PhotoFilterItemViewModel>();
        public ObservableCollection<PhotoFilterItemViewModel> ScanFilterPhotoList
        {
            get
            {
                return _scanFilterPhotoList;
            }
            set
            {
                _scanFilterPhotoList = value;
                this.OnPropertyChanged("ScanFilterPhotoList");
            }
        }

        /// <summary>
        /// The resource value must form an absolute URI, because the Uri constructor throws on
        /// anything else and construction would fail.
        /// </summary>
        public PhotoDetailViewModel()
            : base()
        {
            this.DefaultImage = new BitmapImage(new Uri(Utilities.LangResManager.GetResourceValue("IMG_Device_NormalImage")));
        }

        #region 加载方法

        /// <summary>
        /// Without a ParentItemVM and its junk, nothing is cleared or loaded and PhotosLoaded stays
        /// as it was.
        /// </summary>
        public void InitLoadPhotos()
        {
            if (this.ParentItemVM == null || this.ParentItemVM.DeviceItemJunk == null)
                return;
            // Clearing both lists first lets a repeated call rebuild the view instead of appending
            // duplicate rows.
            if (this.ScanPhotoList != null && this.ScanPhotoList.Count > 0)
            {
                this.ScanPhotoList.Clear();
            }
            if (this.ScanFilterPhotoList != null && this.ScanFilterPhotoList.Count > 0)
            {
                this.ScanFilterPhotoList.Clear();
            }
            // Loading runs off the UI thread; rows reach the collections only through
            // Dispatcher.Invoke inside the loaders.
            Thread thread = new Thread(() =>
            {
                Thread.Sleep(200);
                // The loader is chosen by matching the junk's runtime class name to ScanChildItem
                // member names, so a junk class must be named exactly after its enum member. Any
                // other junk type loads nothing but still sets PhotosLoaded.
                string junkName = this.ParentItemVM.DeviceItemJunk.GetType().Name;
                if (junkName == ScanChildItem.ArtworkCachesJunk.ToString() ||
                    junkName == ScanChildItem.OtherPhotoJunk.ToString() ||
                    junkName == ScanChildItem.PhotosTrashJunk.ToString())
                {
                    LoadCommonPhotoList();
                }
                else if (junkName == ScanChildItem.FilterPhotoJunk.ToString())
                {
                    LoadFilterPhotoList();
                }
                this.PhotosLoaded = true;
            });
            thread.Name = "PhotoDetailThread";
            thread.Start();
        }

        /// <summary>
        /// Builds one filter row per PhotoCleanData, copying both check flags and both sizes. The
        /// source box's command calls ChangePhotosCheckBoxState with isFilter false, and the edited
        /// box's command calls it with true.
        /// </summary>
        private void LoadFilterPhotoList()
        {
            this.CheckBorderVisual = Visibility.Visible;
            this.PhotoCachesVisual = Visibility.Collapsed;
            this.PhotoThumbnailVisual = Visibility.Visible;
            List<PhotoCleanData> photosData = this.ParentItemVM.DeviceItemJunk.PhotoCleanDatas;
            if (photosData != null && photosData.Count > 0)
            {
                // The flag passed to SetShowNoDataBorder is true when there are rows to show and
                // false when the list is null or empty.
                this.SetShowNoDataBorder(this.ParentItemVM.ScanName, true);
                int tempCount = 0;
                foreach (var pItem in photosData)
                {
                    PhotoFilterItemViewModel photoItemVM = new PhotoFilterItemViewModel();
                    photoItemVM.PhotoFilter = pItem;
                    photoItemVM.IsSourceCheck = pItem.IsSourceCheck;
                    photoItemVM.IsFilterCheck = pItem.IsThumCheck;
                    photoItemVM.FileName = pItem.FileName;
                    photoItemVM.FilePath = pItem.FilePath;
                    photoItemVM.FileSize = pItem.FileSize;
                    photoItemVM.FileEditerSize = pItem.EditerFileSize;
                    photoItemVM.SourcePhotoThumbnail = DefaultImage;
                    photoItemVM.PhotoThumbnail = DefaultImage;
                    // Only rows 0 to 29 read thumbnails now; with 100 photos, rows 30 to 99 show
                    // DefaultImage for both images.
                    if (tempCount < 30)
                    {
                        this.GetPhotoFilterThumbnail(photoItemVM);
                    }
                    // photoItemVM is declared inside the loop, so each command captures its own
                    // row.
                    photoItemVM.ClickSourceCheckBox = new RelayCommand(parameter =>
                    {
                        ChangePhotosCheckBoxState(photoItemVM, false);
                    });

                    photoItemVM.ClickThumCheckBox = new RelayCommand(parameter =>
                    {
                        ChangePhotosCheckBoxState(photoItemVM, true);
                    });
                    // If the application is gone, the loop stops, but the CleanFileSize total
                    // below is still assigned.
                    if (Application.Current == null)
                        break;
                    // Invoke blocks the worker until the row is added, so rows appear in source
                    // order.
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        this.ScanFilterPhotoList.Add(photoItemVM);
                    }));
                    tempCount++;
                }
                // The starting total is the source FileSize of every item, whatever its check
                // flags; edited sizes are not included.
                this.ParentItemVM.CleanFileSize = photosData.Sum(p => p.FileSize);
            }
            else
            {
                this.SetShowNoDataBorder(this.ParentItemVM.ScanName, false);
            }
        }

        /// <summary>
        /// Builds one row per ScanFileInfo from whichever of ArtworkCachesJunk, OtherPhotoJunk or
        /// PhotosTrashJunk is current.
        /// </summary>
        private void LoadCommonPhotoList()
        {
            this.CheckBorderVisual = Visibility.Collapsed;
            this.PhotoThumbnailVisual = Visibility.Collapsed;
            this.PhotoCachesVisual = Visibility.Visible;
            if (this.ParentItemVM.DeviceItemJunk is ArtworkCachesJunk)
            {
                ArtworkCachesJunk junk = this.ParentItemVM.DeviceItemJunk as ArtworkCachesJunk;
                this._scanFilesCaches = junk.ScanFileList;
            }
            else if (this.ParentItemVM.DeviceItemJunk is OtherPhotoJunk)
            {
                OtherPhotoJunk junk = this.ParentItemVM.DeviceItemJunk as OtherPhotoJunk;
                this._scanFilesCaches = junk.ScanFileList;
            }
            else if (this.ParentItemVM.DeviceItemJunk is PhotosTrashJunk)
            {
                PhotosTrashJunk junk = this.ParentItemVM.DeviceItemJunk as PhotosTrashJunk;
                this._scanFilesCaches = junk.ScanFileList;
            }
            //UI 展示
            if (this._scanFilesCaches != null && this._scanFilesCaches.Count > 0)
            {
                this.SetShowNoDataBorder(this.ParentItemVM.ScanName, true);
                // Sorting largest first means the 30 rows that get thumbnails at load are the 30
                // biggest files.
                this._scanFilesCaches = this._scanFilesCaches.OrderByDescending(m => m.FileSize).ToList();
                int tempCount = 0;//滚动缩略图加载功能
                foreach (ScanFileInfo fileInfo in this._scanFilesCaches)
                {
                    PhotoItemViewModel photoItemVM = new PhotoItemViewModel(fileInfo);
                    photoItemVM.FileName = fileInfo.FileName;
                    // An indeterminate (null) parent keeps each file's own flag; a definite parent
                    // state overrides every row, so a parent of true checks all rows.
                    if (this.ParentItemVM.IsCheck == null)
                    {
                        photoItemVM.IsCheck = fileInfo.IsCheck;
                    }
                    else
                    {
                        //父节点的状态信息
                        photoItemVM.IsCheck = this.ParentItemVM.IsCheck.Value;
                    }
                    long fileSize = fileInfo.FileSize;
                    // A zero size is stored on the row as -1; every other size is copied
                    // unchanged.
                    if (fileSize == 0)
                    {
                        fileSize = -1;
                    }
                    photoItemVM.FileSize = fileSize;
                    photoItemVM.FilePath = fileInfo.FilePath;
                    photoItemVM.PhotoThumbnail = DefaultImage;
                    photoItemVM.ImgDataByte = fileInfo.ImgDataByte;
                    if (tempCount < 30)
                    {
                        this.GetPhotoThumbnail(photoItemVM);
                    }
                    // The command parameter is the file name, which ChangePhotoCheckBoxStatus uses
                    // to find the row.
                    photoItemVM.ClickCleanItemCheck = new RelayCommand(parameter =>
                    {
                        ChangePhotoCheckBoxStatus((string)parameter);
                    });
                    // Unlike the filter loader, this path returns; InitLoadPhotos still sets
                    // PhotosLoaded afterwards.
                    if (Application.Current == null)
                    {
                        return;
                    }
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        this.ScanPhotoList.Add(photoItemVM);
                    }));
                    tempCount++;

                }
            }
            else
            {
                this.SetShowNoDataBorder(this.ParentItemVM.ScanName, false);
            }
        }

        /// <summary>
        /// Converts the row's in-memory bytes on the UI thread and does nothing when there are no
        /// bytes. LoadImgThumbnail is set before converting, so each row is converted at most once,
        /// even when the conversion throws and is only logged.
        /// </summary>
        public void GetPhotoThumbnail(PhotoItemViewModel photoVM)
        {
            if (photoVM == null)
            {
                return;
            }
            if (photoVM.ImgDataByte != null && !photoVM.LoadImgThumbnail)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    try
                    {
                        photoVM.LoadImgThumbnail = true;
                        photoVM.PhotoThumbnail = ImageHelper.ConvertBytesToBitmapSource(photoVM.ImgDataByte);
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("create thumbnail photo fail" + ex.ToString());
                    }
                }));
            }
        }

        /// <summary>
        /// Reads the source and edited thumbnail bytes through the FilterPhotoJunk only when they
        /// are not already cached on the row, then converts each non-null buffer on the UI thread.
        /// A failure while reading the source also skips the edited read. There is no loaded flag,
        /// so every call rebuilds both bitmaps from the cached bytes.
        /// </summary>
        public void GetPhotoFilterThumbnail(PhotoFilterItemViewModel photoVM)
        {
            if (photoVM == null)
            {
                return;
            }
            try
            {
                if (photoVM.ImgSourceDataByte == null)
                {
                    // The cast relies on the current junk being a FilterPhotoJunk, which holds for
                    // rows built by LoadFilterPhotoList.
                    FilterPhotoJunk junk = this.ParentItemVM.DeviceItemJunk as FilterPhotoJunk;
                    photoVM.ImgSourceDataByte = junk.ReadPhotoThumbnial(photoVM.PhotoFilter.FilePath);
                }
                if (photoVM.ImgDataByte == null)
                {
                    FilterPhotoJunk junk = this.ParentItemVM.DeviceItemJunk as FilterPhotoJunk;
                    photoVM.ImgDataByte = junk.ReadPhotoThumbnial(photoVM.PhotoFilter.EditerThumImgDirectory);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("GetPhotoFilterThumbnail method,Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
            }

            if (photoVM.ImgSourceDataByte != null)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    try
                    {
                        photoVM.SourcePhotoThumbnail = ImageHelper.ConvertBytesToBitmapSource(photoVM.ImgSourceDataByte);
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("create thumbnail photo fail" + ex.ToString());
                    }
                }));
            }
            if (photoVM.ImgDataByte != null)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    try
                    {
                        photoVM.PhotoThumbnail = ImageHelper.ConvertBytesToBitmapSource(photoVM.ImgDataByte);
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("create thumbnail photo fail" + ex.ToString());
                    }
                }));
            }
        }

        #endregion


        #region 全选方法
        /// <summary>
        /// Applies a parent-level toggle. isChecked is true when the parent is null or true, so an
        /// indeterminate parent becomes fully checked. When parentItemVM is the item shown in this
        /// pane, the row view models are updated; otherwise its junk data is updated directly.
        /// CleanFileSize is not recalculated here.
        /// </summary>
        public override void ChangeCheckBoxState(ParentItemViewModel parentItemVM)
        {
            Thread changeThread = new Thread(() =>
            {
                lock (lockChecked)
                {
                    bool isChecked = !parentItemVM.IsCheck.HasValue || parentItemVM.IsCheck.Value;
                    // This junk-name check ignores case, while the comparisons with
                    // this.ParentItemVM below are exact.
                    if (parentItemVM.DeviceJunkName.ToLower() == ScanChildItem.FilterPhotoJunk.ToString().ToLower())
                    {
                        this.IsFilterChecked = isChecked;
                        this.IsSourceChecked = isChecked;
                        if (this.ParentItemVM.DeviceJunkName == parentItemVM.DeviceJunkName)
                        {
                            List<PhotoFilterItemViewModel> filterRows = null;
                            // The snapshot is taken on the UI thread, so the worker never
                            // enumerates the collection while the dispatcher may be adding rows.
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {
                                filterRows = this.ScanFilterPhotoList.ToList();
                            }));
                            foreach (PhotoFilterItemViewModel fileVM in filterRows)
                            {
                                fileVM.IsSourceCheck = isChecked;
                                fileVM.IsFilterCheck = isChecked;
                                // Copies the row flags back to the PhotoCleanData, which
                                // LoadFilterPhotoList reads its flags from on the next load.
                                if (fileVM.PhotoFilter != null)
                                {
                                    fileVM.PhotoFilter.IsSourceCheck = fileVM.IsSourceCheck;
                                    fileVM.PhotoFilter.IsThumCheck = fileVM.IsFilterCheck;
                                }
                            }
                        }
                        else
                        {
                            if (parentItemVM.DeviceItemJunk == null)
                                return;
                            List<PhotoCleanData> photoDatas = parentItemVM.DeviceItemJunk.PhotoCleanDatas;
                            if (photoDatas != null && photoDatas.Count > 0)
                            {
                                foreach (var fileInfo in photoDatas)
                                {
                                    fileInfo.IsSourceCheck = isChecked;
                                    fileInfo.IsThumCheck = isChecked;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (this.ParentItemVM.DeviceJunkName == parentItemVM.DeviceJunkName)
                        {
                            List<PhotoItemViewModel> photoRows = null;
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {
                                photoRows = this.ScanPhotoList.ToList();
                            }));
                            foreach (PhotoItemViewModel fileVM in photoRows)
                            {
                                fileVM.IsCheck = isChecked;
                            }
                        }
                        else
                        {
                            if (parentItemVM.DeviceItemJunk == null)
                                return;
                            List<ScanFileInfo> fileInfos = parentItemVM.DeviceItemJunk.ScanFileList;
                            if (fileInfos != null && fileInfos.Count > 0)
                            {
                                foreach (var fileInfo in fileInfos)
                                {
                                    fileInfo.IsCheck = isChecked;
                                }
                            }
                        }
                    }
                }
            });
            changeThread.Name = "CheckedCacheThread";
            changeThread.Start();
        }

        /// <summary>
        /// Treats the row's current IsCheck as the state just chosen: unchecked subtracts its
        /// FileSize from the parent's CleanFileSize, and checked adds it. Find returns the first
        /// row with that file name, so with duplicate names only the first match is adjusted.
        /// </summary>
        public void ChangePhotoCheckBoxStatus(string itemKey)
        {
            if (itemKey != null)
            {
                PhotoItemViewModel photoVM = this.ScanPhotoList.ToList().Find(m => m.FileName == itemKey);
                if (photoVM != null)
                {
                    if (!photoVM.IsCheck)
                    {
                        this.ParentItemVM.CleanFileSize -= photoVM.FileSize;
                    }
                    else
                    {
                        this.ParentItemVM.CleanFileSize += photoVM.FileSize;
                    }
                }
                // All rows checked sets the parent to true, none sets false, and anything else
                // sets null; 3 of 5 checked gives null. An empty list counts 0 of 0 and sets true.
                // This runs even when no row matched the key.
                var countCheck = this.ScanPhotoList.Where(itemFile => itemFile.IsCheck).Count();
                if (countCheck == this.ScanPhotoList.Count())
                {
                    this.ParentItemVM.IsCheck = true;
                }
                else if (countCheck == 0)
                {
                    this.ParentItemVM.IsCheck = false;
                }
                else if (countCheck < this.ScanPhotoList.Count() && countCheck != 0)
                {
                    this.ParentItemVM.IsCheck = null;
                }
            }
        }

        /// <summary>
        /// Each box moves CleanFileSize by its own size in the direction of its current state: the
        /// edited box by FileEditerSize, the source box by FileSize.
        /// </summary>
        private void ChangePhotosCheckBoxState(PhotoFilterItemViewModel photoItemVM, bool isFilter)
        {
            if (isFilter)
            {
                if (photoItemVM.IsFilterCheck)
                {
                    this.ParentItemVM.CleanFileSize += photoItemVM.FileEditerSize;
                }
                else
                {
                    this.ParentItemVM.CleanFileSize -= photoItemVM.FileEditerSize;
                }
            }
            else
            {
                if (photoItemVM.IsSourceCheck)
                {
                    this.ParentItemVM.CleanFileSize += photoItemVM.FileSize;
                }
                else
                {
                    this.ParentItemVM.CleanFileSize -= photoItemVM.FileSize;
                }
            }
            // Each row has two boxes, so the count is compared with twice the row count. With 4
            // rows, 3 source and 2 edited boxes checked gives 5 of 8, so the parent becomes null.
            // An empty list gives 0 of 0 and sets true.
            var countSourceCheck = this.ScanFilterPhotoList.Where(itemFile => itemFile.IsSourceCheck);
            var countFilterCheck = this.ScanFilterPhotoList.Where(itemFile => itemFile.IsFilterCheck);
            int countCheck = countSourceCheck == null ? 0 : countSourceCheck.Count();
            countCheck += countFilterCheck == null ? 0 : countFilterCheck.Count();
            if (countCheck == this.ScanFilterPhotoList.Count() * 2)
            {
                this.ParentItemVM.IsCheck = true;
            }
            else if (countCheck == 0)
            {
                this.ParentItemVM.IsCheck = false;
            }
            else if (countCheck < this.ScanFilterPhotoList.Count() * 2 && countCheck != 0)
            {
                this.ParentItemVM.IsCheck = null;
            }
        }

        /// <summary>
        /// Sets one column on every row (edited when isFilter is true, otherwise source). It then
        /// recomputes the parent state and CleanFileSize from all rows instead of adjusting the
        /// running total. It enumerates the collection directly, so it belongs on the UI thread.
        /// </summary>
        public void SelectFilterPhotoItems(bool isFilter, bool isChecked)
        {
            foreach (PhotoFilterItemViewModel fileVM in this.ScanFilterPhotoList)
            {
                if(isFilter)
                {
                    fileVM.IsFilterCheck = isChecked;
                }
                else
                {
                    fileVM.IsSourceCheck = isChecked;
                }
            }
            int filterCount = this.ScanFilterPhotoList.Count(s => s.IsFilterCheck);
            int sourceCount = this.ScanFilterPhotoList.Count(s => s.IsSourceCheck);
            int countCheck = filterCount +sourceCount;
            if (countCheck > 0)
            {
                // Fully checked: the total is every edited size plus every source size; rows with
                // source sizes 100 and 50 and edited sizes 20 and 10 give 180.
                if (countCheck == this.ScanFilterPhotoList.Count * 2)
                {
                    this.ParentItemVM.IsCheck = true;
                    long editerFileLentgh = this.ScanFilterPhotoList.Sum(p => p.FileEditerSize);
                    long fileLentgh = this.ScanFilterPhotoList.Sum(p => p.FileSize);
                    this.ParentItemVM.CleanFileSize = editerFileLentgh + fileLentgh;
                }
                else
                {
                    // Partial: only checked boxes count. With the rows above, checking just the
                    // first source box and the second edited box gives 100 + 10 = 110, and the
                    // parent becomes null.
                    var countFilter = this.ScanFilterPhotoList.Where(s => s.IsFilterCheck);
                    var countSource = this.ScanFilterPhotoList.Where(s => s.IsSourceCheck);
                    long size = 0;
                    if (countFilter != null && countFilter.Count() > 0)
                    {
                        size += countFilter.Sum(f => f.FileEditerSize);
                    }
                    if (countSource != null && countSource.Count() > 0)
                    {
                        size += countSource.Sum(f => f.FileSize);
                    }
                    this.ParentItemVM.IsCheck = null;
                    this.ParentItemVM.CleanFileSize = size;
                }
            }
            else
            {
                // With no box checked, including an empty list, the size is 0 and the parent
                // false, whereas the two per-row handlers set true for an empty list.
                this.ParentItemVM.CleanFileSize = 0;
                this.ParentItemVM.IsCheck = false;
            }
        }
        #endregion
    }
}
