/*
 * Builds the note detail list for the selected parent and keeps the note, parent and select-all
 * check states in step. CreateInitData reads the parent's NoteList when its JunkClassName is
 * NoteJunk. It wraps each note in a NoteDetailModel with a title, check state and attachment
 * thumbnails, and adds them to NoteDataList on the calling thread. Image attachments are decoded
 * from their backup files through GetAttachThumbnailData and GetThumbnailDataFromStream. A row
 * click recomputes the parent's count, size and tri-state check, while the override
 * ChangeCheckBoxState applies a parent-level check on a separate thread, and
 * ChangeDetailFileListData appends further notes in pages of pageSize.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using PhoneCleanView.DataAccess;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.NoteDB;
using PhoneCleanView.Utilities;
using PhoneCleanView.View.Control.Details;
using PhoneCleanView.Model;


namespace PhoneCleanView.ViewModel.Control.Details {
    public class NoteDetailViewModel : BaseDetailViewModel {
        /// <summary>
        /// Serializes parent-level check changes made from separate threads.
        /// </summary>
        private object lockParentChecked = new object();
        /// <summary>
        /// Source notes from the parent; NoteDataList holds the wrapped rows made from them, in the
        /// same order.
        /// </summary>
        private List<NoteModel> _noteList;
        public BitmapImage DefaultImage = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Message_NormalImage")));

        private ObservableCollection<NoteDetailModel> _noteDataList = new ObservableCollection<NoteDetailModel>();
        public CheckBox _allCheckBox;
        /// <summary>
        /// When set, CreateInitData resets its scroll position before rebuilding the list.
        /// </summary>
        public NoteControl DetailInstance;

        /// <summary>
        /// Number of notes ChangeDetailFileListData appends per call. ChangeCheckBoxState also uses
        /// it to decide whether to update the source notes directly.
        /// </summary>
        private int pageSize = 300;
        public ObservableCollection<NoteDetailModel> NoteDataList {
            get { return _noteDataList; }
            set { _noteDataList = value; OnPropertyChanged("NoteDataList"); }
        }

        public void CreateInitData() {

            if (ParentItemVM == null) return;

            if (NoteDataList != null && NoteDataList.Count > 0) {
                NoteDataList.Clear();
            }


            // Only a NoteJunk parent replaces _noteList; for any other class name it keeps the
            // list from an earlier call.
            if (ParentItemVM.JunkClassName == "NoteJunk") {
                _noteList = ParentItemVM.DeviceItemJunk.NoteList;
            }

            if (DetailInstance != null)
                DetailInstance.ResetVerticalOffset();

            // An exception while building ends the loop. Rows already added remain, and the
            // checkbox sync and count after the catch still run.
            try {

                if (_noteList != null && _noteList.Count > 0) {
                    SetShowNoDataBorder(ParentItemVM.ScanName, true);


                    foreach (var oneNote in _noteList) {
                        NoteDetailModel noteDataItem = new NoteDetailModel(oneNote);
                        noteDataItem.RowId = oneNote.RowId;
                        noteDataItem.Author = oneNote.Author;
                        noteDataItem.Content = oneNote.Content;
                        // A null parent check is the indeterminate state, where each note keeps
                        // its own flag; otherwise the parent's value overrides it.
                        noteDataItem.IsCheck = ParentItemVM.IsCheck == null ? oneNote.IsCheck : (bool)ParentItemVM.IsCheck;
                        noteDataItem.CreatDate = oneNote.CreatDate;
                        noteDataItem.IsDeleteData = oneNote.IsDeleteData;
                        noteDataItem.ModifyDate = oneNote.ModifyDate;

                        // With no title, the first 230 characters of the content stand in, so a
                        // 500-character body yields a 230-character title. With neither title nor
                        // content, Title is not set here.
                        if (string.IsNullOrEmpty(oneNote.Title)) {
                            if (!string.IsNullOrEmpty(oneNote.Content)) {
                                noteDataItem.Title = oneNote.Content.Length > 230 ? oneNote.Content.Substring(0, 230) : oneNote.Content;
                            }
                        } else {

                            noteDataItem.Title = oneNote.Title;
                        }

                        noteDataItem.NoteSize = oneNote.NoteSize;

                        noteDataItem.ClickCleanItemCheck = new RelayCommand(
                            parameter => {
                                // Overload resolution picks the private NoteDetailModel overload,
                                // which recomputes the totals from the whole list.
                                ChangeCheckBoxState(noteDataItem);
                            });




                        // AttachmentList is read without a null check, so NoteModel must supply a
                        // list even when it is empty.
                        if (oneNote.AttachmentList.Count > 0)// 有附件
                        {
                            foreach (var attachitem in oneNote.AttachmentList) {

                                NoteAttachmentModel noteAttachItem = new NoteAttachmentModel(attachitem);

                                // Loads or decodes the thumbnail before the attachment is added to
                                // the row.
                                ReadAttFileArtwork(noteAttachItem);

                                noteDataItem.AttachmentList.Add(noteAttachItem);
                            }
                        }


                        // Every note is added here rather than one page, so after a full build
                        // ChangeDetailFileListData has nothing left to add.
                        NoteDataList.Add(noteDataItem);
                    }

                } else {
                    SetShowNoDataBorder(ParentItemVM.ScanName, false);
                }
            } catch (Exception) {
            }




            // The select-all checkbox is a UI element, so it is updated through the dispatcher.
            Application.Current.Dispatcher.Invoke(() => {
                if (_allCheckBox != null)
                    _allCheckBox.IsChecked = ParentItemVM.IsCheck;

            });
            // CleanFileCount starts as the number of checked rows. For example, it is 3 of 10 when
            // the parent is indeterminate and three notes were flagged.
            var findModel = from p in NoteDataList where p.IsCheck == true select p;
            ParentItemVM.CleanFileCount = findModel.Count();
        }


        /// <summary>
        /// Only image file names are processed. Thumbnail data is read from disk only when the
        /// attachment has neither data nor a thumbnail, and the default image is used when no data
        /// results.
        /// </summary>
        private void ReadAttFileArtwork(NoteAttachmentModel attachItem) {
            if (CheckImage(attachItem.FileName)) {

                if (attachItem.AttachThumbnailData == null && attachItem.AttachmentThumbnail == null) {
                    attachItem.AttachThumbnailData = GetAttachThumbnailData(attachItem);

                }

                if (attachItem.AttachThumbnailData != null) {
                    Application.Current.Dispatcher.Invoke(() => {
                        try {
                            // Thumbnail generation runs on the UI thread. A failure is logged and
                            // the thumbnail is left as it was.
                            attachItem.AttachmentThumbnail = attachItem.AttachThumbnailData.GenerateThumbnail();


                        } catch (Exception ex) {
                            ToolsHelper.SysLog.LogMessager.WriteInfo("create thumbnail photo fail" + ex.ToString());
                        }
                    });
                } else {
                    attachItem.AttachmentThumbnail = this.DefaultImage;
                }
            }

        }

        /// <summary>
        /// Matches on the lower-cased extension: jpg, jpeg, png, gif, bmp and tiff return true,
        /// while null or any other name returns false.
        /// </summary>
        private bool CheckImage(string filename) {
            if (filename != null) {
                //Check if the format is supported by the default WIC codec
                if (filename.ToLower().EndsWith(".jpg") || filename.ToLower().EndsWith(".jpeg") || filename.ToLower().EndsWith(".png") || filename.ToLower().EndsWith(".gif") || filename.ToLower().EndsWith(".bmp") || filename.ToLower().EndsWith(".tiff")) {
                    return true;
                } else {
                    return false;
                }
            } else {
                return false;
            }
        }


        /// <summary>
        /// Returns null when there is no backup path, the file is missing or empty, or reading or
        /// decoding the file fails. Callers fall back to the default image.
        /// </summary>
        public ThumbnailData GetAttachThumbnailData(NoteAttachmentModel attachModel) {
            ThumbnailData thumbnailData = null;
            if (!string.IsNullOrEmpty(attachModel.BackUpFilePath)) {
                try {
                    if (File.Exists(attachModel.BackUpFilePath)) {
                        using (FileStream fs = File.OpenRead(attachModel.BackUpFilePath)) {
                            if (fs != null)
                                if (fs.Length > 0) {
                                    thumbnailData = GetThumbnailDataFromStream(fs);
                                }
                            fs.Close();
                        }
                    }
                } catch (Exception ex) {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("get backup attach thumbnail error" + ex.ToString());
                }

            }

            return thumbnailData;
        }

        /// <summary>
        /// Decodes with DecodePixelWidth set to ThumbnailData.ThumbnailWidth. If the decoded image
        /// still reports a wider PixelWidth, a second BitmapImage is built from the same stream
        /// without that limit, and IgnoreColorProfile applies only to the first decode.
        /// </summary>
        private ThumbnailData GetThumbnailDataFromStream(Stream fs) {
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = fs;
            bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
            bitmapImage.DecodePixelWidth = ThumbnailData.ThumbnailWidth;
            bitmapImage.EndInit();
            if (bitmapImage.PixelWidth > ThumbnailData.ThumbnailWidth) {
                bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = fs;
                bitmapImage.EndInit();
            }
            return new ThumbnailData(bitmapImage);
        }



        /// <summary>
        /// Returns at once and runs on its own thread; a null parent state counts as checked. Only
        /// a parent whose junk type name matches the one shown is handled, and other parents are
        /// left unchanged.
        /// </summary>
        public override void ChangeCheckBoxState(ParentItemViewModel parentState) {
            Thread changeCheckBoThread = new Thread(() => {

                lock (lockParentChecked) {
                    bool checkBoxStatus = parentState.IsCheck == null ? true : (bool)parentState.IsCheck;

                    if (parentState.DeviceJunkName == ParentItemVM.DeviceJunkName) {

                        Application.Current.Dispatcher.Invoke(() => {

                            // change file list data
                            if (NoteDataList.Count > pageSize) {
                                foreach (var noteData in _noteList) {
                                    noteData.IsCheck = checkBoxStatus;
                                }
                            }
                            // Each row is set inside the same dispatcher call as the select-all
                            // checkbox.
                            foreach (NoteDetailModel noteData in NoteDataList) {
                                noteData.IsCheck = checkBoxStatus;
                            }

                            if (_allCheckBox != null)
                                _allCheckBox.IsChecked = checkBoxStatus;

                        });


                    }



                }
            });
            changeCheckBoThread.Start();
        }


        /// <summary>
        /// Handles a single row click. Unlike the video list, count and size are recomputed from
        /// all checked rows rather than adjusted by one item, so checked notes of 2 KB and 5 KB
        /// give CleanFileCount 2 and CleanFileSize 7 KB.
        /// </summary>
        private void ChangeCheckBoxState(NoteDetailModel fileItemVM) {
            var list = NoteDataList != null ? NoteDataList.ToList().FindAll(m => m.IsCheck == true) : null;

            ParentItemVM.CleanFileCount = list != null ? list.Count : 0;
            ParentItemVM.CleanFileSize = list != null ? list.Sum(m => m.NoteSize) : 0;

            // Tri-state from the checked count: all rows gives true, none gives false, and some
            // gives null. In an empty list, 0 checked equals the count of 0, so it lands on true.
            var trueVs = NoteDataList != null ? NoteDataList.ToList().FindAll(itemFile => (bool)itemFile.IsCheck).Count() : 0;
            // All Check
            if (trueVs == NoteDataList.Count()) {
                if (_allCheckBox != null)
                    _allCheckBox.IsChecked = true;
                ParentItemVM.IsCheck = true;
            }

            // All uncheck
            else if (trueVs == 0) {
                if (_allCheckBox != null)
                    _allCheckBox.IsChecked = false;
                ParentItemVM.IsCheck = false;
            }

            // Indetermion
            else if (trueVs < NoteDataList.Count() && trueVs != 0) {
                if (_allCheckBox != null)
                    _allCheckBox.IsChecked = null;
                ParentItemVM.IsCheck = null;
            }
        }

        /// <summary>
        /// Appends up to pageSize more notes from where NoteDataList ends. With 250 of 1000 shown
        /// it adds indices 250 to 549, and it does nothing once all notes are shown.
        /// </summary>
        public void ChangeDetailFileListData() {

            if (NoteDataList.Count >= _noteList.Count) {
                return;
            }

            int minPage = NoteDataList.Count + pageSize;

            for (int i = NoteDataList.Count; i < minPage; i++) {
                // Stops adding past the end of _noteList, so the last page may be short.
                if (i < _noteList.Count) {
                    var orgItem = _noteList[i];

                    NoteDetailModel itemdata = new NoteDetailModel(orgItem);

                    // Check all or not for item file, if item check is null, then each item can be checked
                    if (ParentItemVM.IsCheck == null)
                        itemdata.IsCheck = orgItem.IsCheck;
                    else
                        itemdata.IsCheck = (bool)ParentItemVM.IsCheck;

                    itemdata.RowId = orgItem.RowId;
                    itemdata.Author = orgItem.Author;
                    itemdata.Content = orgItem.Content;
                    itemdata.CreatDate = orgItem.CreatDate;
                    itemdata.IsDeleteData = orgItem.IsDeleteData;
                    itemdata.ModifyDate = orgItem.ModifyDate;
                    // Unlike CreateInitData, the title is copied as is with no content fallback,
                    // and attachments are not loaded.
                    itemdata.Title = orgItem.Title;
                    itemdata.NoteSize = orgItem.NoteSize;

                    itemdata.ClickCleanItemCheck = new RelayCommand(
                        parameter => {
                            ChangeCheckBoxState(itemdata);
                        });

                    // Stops when Application.Current is null, since rows are only added through
                    // its dispatcher.
                    if (Application.Current == null) break;
                    Application.Current.Dispatcher.Invoke(() => {
                        NoteDataList.Add(itemdata);
                    });
                }
            }

        }
    }

}
