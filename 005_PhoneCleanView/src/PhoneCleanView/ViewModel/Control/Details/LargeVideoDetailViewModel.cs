/*
 * Builds the large-video detail list for the selected ParentItemVM and keeps the item, parent and
 * select-all check states in step. InitLoadScanFiles copies the parent's scan file list on a
 * background thread and sorts it by size. It wraps each file in a LargeVideoViewModel with its
 * check state, time text and progress text, and adds the rows to LargeVideoList through the
 * dispatcher. Each row's command calls ChangeLargeVideoCheckBoxStatus, which adjusts the parent's
 * CleanFileSize and recomputes its tri-state check. ChangeCheckBoxState applies a parent-level
 * check to this list or to another parent's scan files on its own thread, serialized by
 * lockChecked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using PhoneCleanView.DataAccess;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using System.Windows.Threading;

namespace PhoneCleanView.ViewModel.Control.Details {
    public class LargeVideoDetailViewModel : BaseDetailViewModel {
        /// <summary>
        /// Serializes ChangeCheckBoxState threads so two select-all changes do not interleave their
        /// item updates.
        /// </summary>
        private object lockChecked = new object();
        private object _styleName = "";
        private object _styleItemName = "";
        private ObservableCollection<LargeVideoViewModel> _largeVideoList = new ObservableCollection<LargeVideoViewModel>();
        private List<ScanFileInfo> _scanVideoFiles;
        /// <summary>
        /// Select-all checkbox of the view. When it is null at load time it is taken from
        /// ProgramCaches.userCacheCheckBox, and when it is set it is stored there if the cache
        /// holds none.
        /// </summary>
        public CheckBox _allCheckBox;
        /// <summary>
        /// Shared placeholder thumbnail given to every row before, or instead of, its decoded
        /// image.
        /// </summary>
        private BitmapImage _defaultImage;

        public object StyleName {
            get { return _styleName; }
            set { _styleName = value; OnPropertyChanged("StyleName"); }
        }

        public object StyleItemName {
            get { return _styleItemName; }
            set { _styleItemName = value; OnPropertyChanged("StyleItemName"); }
        }

        public BitmapImage DefaultImage {
            get { return _defaultImage; }
            set { _defaultImage = value; }
        }
        public ObservableCollection<LargeVideoViewModel> LargeVideoList {
            get { return _largeVideoList; }
            set { _largeVideoList = value; OnPropertyChanged("LargeVideoList"); }
        }


        public LargeVideoDetailViewModel() {
            // Loaded once per instance from the URI held under the IMG_Device_NormalImage resource
            // key.
            this.DefaultImage = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Device_NormalImage")));
        }

        /// <summary>
        /// Can be called again for a new parent. The list is cleared on the calling thread first
        /// and then refilled by a new LoadLVideoThread, so this method returns before any row is
        /// added.
        /// </summary>
        public void InitLoadScanFiles() {

            if (ParentItemVM == null) return;

            if (LargeVideoList != null && LargeVideoList.Count > 0) {
                LargeVideoList.Clear();
            }

            var videoThread = new Thread(() => {

                // ToList copies the scan list, so the sort and loop below work on a snapshot of
                // the parent's files.
                _scanVideoFiles = ParentItemVM.DeviceItemJunk.ScanFileList == null ? null : ParentItemVM.DeviceItemJunk.ScanFileList.ToList();

                if (_scanVideoFiles != null && _scanVideoFiles.Count > 0) {

                    // Passed true when there is at least one file, and false in the else branch
                    // when the list is null or empty.
                    SetShowNoDataBorder(ParentItemVM.ScanName, true);

                    // Largest first: files of 80 MB, 300 MB and 120 MB are listed as 300, 120, 80.
                    _scanVideoFiles = _scanVideoFiles.OrderByDescending(m => m.FileSize).ToList();

                    for (var i = 0; i < _scanVideoFiles.Count; i++) {

                        var itemFile = _scanVideoFiles[i];
                        LargeVideoViewModel itemdata = new LargeVideoViewModel(itemFile);

                        // Check all or not for item file, if item check is null, then each item can be checked 
                        if (ParentItemVM.IsCheck == null)
                            itemdata.IsCheck = itemFile.IsCheck;
                        else
                            itemdata.IsCheck = (bool)ParentItemVM.IsCheck;

                        // Every row starts with the placeholder; only the first six rows get a
                        // decoded thumbnail below.
                        itemdata.PhotoThumbnail = this.DefaultImage;

                        itemdata.ImgDataByte = itemFile.ImgDataByte;
                        itemdata.PlayTime = itemFile.PlayTime;

                        // TotalTime is rounded to a whole number before formatting, so 125.6
                        // becomes 126.
                        itemdata.TotalTimeText = ToolsHelperView.GetTimeString((long)Math.Round(itemFile.TotalTime));
                        if (itemFile.IsWatched) {
                            // A watched file whose play position equals its total time within
                            // 0.0001 counts as played to the end.
                            if (Math.Abs(itemFile.PlayTime - itemFile.TotalTime) < 0.0001) {
                                itemdata.PlayTimeText = LangResManager.GetResourceValue("IMB_Common_Text_id_34");
                            } else {
                                // Progress ratio scaled to a percent, then rounded. For example, 45
                                // s of 120 s gives 37.5, shown as 38%.
                                itemdata.PlayTimeText = LangResManager.GetResourceValue("IMB_Common_Text_id_32") + " " + (itemFile.TotalTime > 0 ? Math.Round(itemFile.PlayTime / itemFile.TotalTime * 100) : 0) + "%"; 
                            }

                        } else {
                            // Shown for files not marked as watched, whatever their PlayTime.
                            itemdata.PlayTimeText = LangResManager.GetResourceValue("IMB_Common_Text_id_33");
                        }

                        // Indices 0 to 5 of the sorted list, the six largest files, decode their
                        // ImgDataByte now; the rest keep DefaultImage.
                        if (i < 6)
                            GetPhotoThumbnail(itemdata);
                        // The closure captures this iteration's itemdata, so each row's click
                        // reports its own FileName.
                        itemdata.ClickCleanItemCheck = new RelayCommand(
                            parameter => {
                                ChangeLargeVideoCheckBoxStatus(itemdata.FileName);
                            });

                        // Rows are added one at a time on the UI thread, so the list grows while
                        // the loop runs.
                        Application.Current.Dispatcher.Invoke(() => {
                            LargeVideoList.Add(itemdata);

                        });

                    }

                    // After all rows exist, the select-all checkbox is set to the parent's
                    // tri-state IsCheck on the UI thread.
                    Application.Current.Dispatcher.Invoke(() => {
                        var pCache = ProgramCaches.CreateInstence();
                        if (_allCheckBox != null) {
                            if (pCache.userCacheCheckBox == null)
                                pCache.userCacheCheckBox = _allCheckBox;
                            _allCheckBox.IsChecked = ParentItemVM.IsCheck;

                        } else {
                            this._allCheckBox = pCache.userCacheCheckBox;
                            if (_allCheckBox != null)
                                _allCheckBox.IsChecked = ParentItemVM.IsCheck;
                        }

                    });


                } else {
                    SetShowNoDataBorder(ParentItemVM.ScanName, false);
                }


            }) { Name = "LoadLVideoThread" };

            videoThread.Start();


        }

        /// <summary>
        /// Called after a row's checkbox has changed, and reads IsCheck as the new state. An
        /// unchecked row subtracts its FileSize from the parent's CleanFileSize and a checked one
        /// adds it. A null key does nothing.
        /// </summary>
        public void ChangeLargeVideoCheckBoxStatus(string itemKey) {

            if (itemKey != null) {

                // Finds the first row with this FileName. When none matches, the size step is
                // skipped but the tri-state is still recomputed.
                var itemInfo = LargeVideoList.ToList().Find(m => m.FileName == itemKey);
                if (itemInfo != null) {
                    if (!itemInfo.IsCheck)
                        ParentItemVM.CleanFileSize -= itemInfo.FileSize;

                    else
                        ParentItemVM.CleanFileSize += itemInfo.FileSize;
                }

                // With 5 rows, 5 checked gives true, 0 checked gives false, and 2 checked gives
                // null (indeterminate).
                var trueVs = LargeVideoList.ToList().Where(itemFile => itemFile.IsCheck).Count();

                // All Check  
                if (trueVs == LargeVideoList.Count()) {
                    ParentItemVM.IsCheck = true;
                    if (_allCheckBox != null)
                        _allCheckBox.IsChecked = true;
                }

                // All uncheck
                else if (trueVs == 0) {
                    ParentItemVM.IsCheck = false;
                    if (_allCheckBox != null)
                        _allCheckBox.IsChecked = false;
                }

                // Indetermion
                else if (trueVs < LargeVideoList.Count() && trueVs != 0) {
                    ParentItemVM.IsCheck = null;
                    if (_allCheckBox != null)
                        _allCheckBox.IsChecked = null;
                }
            }
        }

        /// <summary>
        /// Runs on a CheckedCacheThread and returns at once; a null parent state is treated as
        /// checked.
        /// </summary>
        public override void ChangeCheckBoxState(ParentItemViewModel parentItemVM) {
            var changeCheckedVideoThread = new Thread(() => {
                lock (lockChecked) {
                    bool checkBoxStatus = parentItemVM.IsCheck == null ? true : (bool)parentItemVM.IsCheck;

                    // DeviceJunkName is the junk object's type name, so this branch handles a
                    // parent of the same kind as the one shown.
                    if (parentItemVM.DeviceJunkName == ParentItemVM.DeviceJunkName) {
                        List<LargeVideoViewModel> videoItems = null;
                        // The snapshot is taken on the UI thread because InitLoadScanFiles also
                        // changes LargeVideoList there.
                        Application.Current.Dispatcher.Invoke(() => { videoItems = LargeVideoList.ToList(); });
                        foreach (var itemData in videoItems) {
                            // Setting IsCheck also writes through to the wrapped ScanFileInfo.
                            itemData.IsCheck = checkBoxStatus;
                        }

                        Application.Current.Dispatcher.Invoke(() => {
                            if (_allCheckBox != null)
                                _allCheckBox.IsChecked = checkBoxStatus;
                        });

                    } else {
                        // Another parent has no rows loaded here, so its scan files are updated
                        // directly. A null DeviceItemJunk ends the thread.
                        if (parentItemVM.DeviceItemJunk == null) return;



						var deviceItemAmpList = parentItemVM.DeviceItemJunk.ScanFileList;



                        if (deviceItemAmpList != null) {
                            foreach (var fileItem in deviceItemAmpList) {
                                fileItem.IsCheck = checkBoxStatus;
                            }
                        }
                    }

                }
            }) { Name = "CheckedCacheThread" };
            changeCheckedVideoThread.Start();


        }

        /// <summary>
        /// Decodes on the UI thread. A failed decode is logged and the row keeps its current
        /// thumbnail, and rows with no image bytes are left unchanged.
        /// </summary>
        public void GetPhotoThumbnail(LargeVideoViewModel largeVideoVM) {

            if (largeVideoVM == null) return;

            if (largeVideoVM.ImgDataByte != null) {
                Application.Current.Dispatcher.Invoke(() => {
                    try {
                        largeVideoVM.PhotoThumbnail = ImageHelper.ConvertBytesToBitmapSource(largeVideoVM.ImgDataByte);


                    } catch (Exception ex) {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("create thumbnail photo fail" + ex.ToString());
                    }
                });

            }
        }
    }
}
