/*
 * Builds the attachment rows of a detail pane from the parent item's SMS or note attachment list
 * and keeps their checkboxes in step with the parent. CreatInitData picks the source list by the
 * parent's junk class name. A worker thread then turns each attachment into an AttachmentModel,
 * picks its thumbnail and adds it to DataList through the UI dispatcher, dropping rows once a
 * newer call supersedes the load. Each row's command adjusts the parent's clean size and tri-state
 * checkbox, and ChangeCheckBoxState pushes a parent's value down to every row.
 */
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.NoteDB;
using PhoneCleanView.Utilities;
using System.Windows;
using System.Windows.Media.Imaging;
using ToolsHelper.SysLog;
using System;
using System.IO;
namespace PhoneCleanView.ViewModel.Control.Details {
    public class AttachmentDetailViewModel : BaseDetailViewModel {

        /// <summary>
        /// Held by each ChangeCheckBoxState worker, so overlapping checkbox pushes run one at a
        /// time.
        /// </summary>
        private object lockParentChecked = new object();

        /// <summary>
        /// Fallback for image files without readable backup data. It is built from a resource URI
        /// when the view model is created.
        /// </summary>
        public BitmapImage DefaultImage = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Message_NormalImage")));

        /// <summary>
        /// Given to every .mov attachment without reading its file.
        /// </summary>
        public BitmapImage DefaultVideo = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Message_NormalVideo")));

        private List<NoteAttachment> _noteAttachList;

        /// <summary>
        /// Counts the loads; a worker thread adds its rows only while its load is the latest.
        /// </summary>
        private int _loadCount;

        private ObservableCollection<AttachmentModel> _dataList = new ObservableCollection<AttachmentModel>();

        public ObservableCollection<AttachmentModel> DataList {
            get { return _dataList; }
            set {
                _dataList = value;
                base.OnPropertyChanged("DataList");
            }
        }
        /// <summary>
        /// Points at the parent's own SMS list, not a copy; one entry can yield several rows.
        /// </summary>
        private List<SMSAttachment> _attachViewModelList = new List<SMSAttachment>();

        public List<SMSAttachment> AttachViewModelList {
            get { return _attachViewModelList; }
            set { _attachViewModelList = value; }
        }


        /// <summary>
        /// ParentItemVM must already be set, as SetItemDetailInfo does; otherwise the call returns
        /// without loading.
        /// </summary>
        public void CreatInitData() {
            if (this.ParentItemVM == null)
                return;
            // Each call captures its own number. Example: two calls give loadNumbers 1 and 2; once
            // _loadCount is 2, rows from the first worker fail the check and are built but never
            // shown.
            int loadNumber = ++_loadCount;

            // Only the first non-empty list is emptied; the source lists are the parent's own, so
            // they are swapped for empty ones, not cleared.
            if (DataList != null && DataList.Count > 0) {
                DataList.Clear();
            } else if (AttachViewModelList != null && AttachViewModelList.Count > 0) {
                AttachViewModelList = new List<SMSAttachment>();
            } else if (_noteAttachList != null && _noteAttachList.Count > 0) {
                _noteAttachList = new List<NoteAttachment>();
            }
            // The name must match exactly and by case. For any other name, neither list field is
            // reassigned here.
            if (ParentItemVM.JunkClassName.Equals("SMSAttachmentsJunk")) {
                AttachViewModelList = this.ParentItemVM.DeviceItemJunk.SmsAttachmentList;
            } else if (ParentItemVM.JunkClassName.Equals("NoteAttachmentsJunk")) {
                _noteAttachList = this.ParentItemVM.DeviceItemJunk.NoteAttachmentList;
            }

            // Each Dispatcher.Invoke blocks the worker until its row is added, so DataList keeps
            // the source order.
            Thread threadAtt = new Thread(delegate () {
                // A non-null note list takes priority over the SMS list.
                if (_noteAttachList != null) {
                    SetShowNoDataBorder(ParentItemVM.ScanName, true);
                    foreach (NoteAttachment noteAttach in _noteAttachList) {
                        AttachmentModel attachItem = new AttachmentModel();

                        attachItem._noteAttach = noteAttach;
                        attachItem.RowID = noteAttach.RowID;
                        attachItem.FileName = noteAttach.FileName;
                        attachItem.BackUpFilePath = noteAttach.BackUpFilePath;
                        attachItem.ModifyDate = noteAttach.ModifyDate;
                        // A null parent checkbox means a partial selection, so each row keeps its
                        // stored flag; true or false overrides every row. Example: with a parent
                        // of false, every row starts unchecked and false is written back to each
                        // note attachment.
                        attachItem.IsCheck = (ParentItemVM.IsCheck == null) ? noteAttach.IsCheck : ParentItemVM.IsCheck.Value;
                        attachItem.FileSize = noteAttach.FileSize;
                        ReadSMS_AttFileArtwork(attachItem);

                        attachItem.ClickCleanItemCheck = new RelayCommand(
                        delegate (object parameter) {
                            ChangePhotoCheckBoxStatus(attachItem);
                        });

                        Application.Current.Dispatcher.Invoke(new Action(delegate {
                            if (loadNumber == _loadCount)
                                DataList.Add(attachItem);

                        }));
                    }
                } else if (AttachViewModelList != null) {
                    SetShowNoDataBorder(ParentItemVM.ScanName, true);
                    foreach (SMSAttachment smsAttach in AttachViewModelList) {
                        // Messages without attachment details add no rows; each detail of a
                        // message becomes its own row.
                        if (smsAttach.AttachDetailList == null || smsAttach.AttachDetailList.Count == 0)
                            continue;

                        foreach (AttachDetailModel attachDetail in smsAttach.AttachDetailList) {
                            AttachmentModel attachItem = new AttachmentModel();

                            attachItem._smsAttach = smsAttach;
                            // All attachments of one message share that message's RowID.
                            attachItem.RowID = smsAttach.RowID;
                            attachItem.FileName = attachDetail.FileName;
                            attachItem.BackUpFilePath = attachDetail.BackUpFilePath;
                            attachItem.IsPerviewImage = attachDetail.IsPerviewImage;
                            attachItem.CreateDate = smsAttach.CreateDate;
                            attachItem.IsCheck = (ParentItemVM.IsCheck == null) ? smsAttach.IsChecked : ParentItemVM.IsCheck.Value;
                            attachItem.FileSize = attachDetail.FileSize;
                            ReadSMS_AttFileArtwork(attachItem);

                            attachItem.ClickCleanItemCheck = new RelayCommand(
                            delegate (object parameter) {
                                ChangePhotoCheckBoxStatus(attachItem);
                            });

                            Application.Current.Dispatcher.Invoke(new Action(delegate {
                                if (loadNumber == _loadCount)
                                    DataList.Add(attachItem);

                            }));
                        }
                    }
                } else
                    SetShowNoDataBorder(ParentItemVM.ScanName, false);
            });
            threadAtt.Start();
        }

        /// <summary>
        /// 预览影像
        /// </summary>
        /// <param name="attachItem"></param>
        private void ReadSMS_AttFileArtwork(AttachmentModel attachItem) {
            // Lowercasing makes the suffix tests case-insensitive; for example, CLIP.MOV gets
            // DefaultVideo.
            if (attachItem.FileName != null && attachItem.FileName.ToLower().EndsWith(".mov")) {
                attachItem.AttachmentThumbnail = DefaultVideo;
            } else {
                if (CheckImage(attachItem.FileName)) {
                    // The backup file is read only once per row; a row that already has data or a
                    // thumbnail skips the read.
                    if (attachItem.AttachThumbnailData == null && attachItem.AttachmentThumbnail == null) {
                        attachItem.AttachThumbnailData = GetAttachThumbnailData(attachItem);
                    }
                    if (attachItem.AttachThumbnailData != null) {
                        // If thumbnail creation throws on the UI thread, the error is logged and
                        // the row keeps no thumbnail rather than DefaultImage.
                        Application.Current.Dispatcher.Invoke(new Action(delegate {
                            try {
                                attachItem.AttachmentThumbnail = attachItem.AttachThumbnailData.GenerateThumbnail();
                            } catch (Exception ex) {
                                LogMessager.WriteInfo("create thumbnail photo fail" + ex.ToString());
                            }
                        }));
                    } else
                        attachItem.AttachmentThumbnail = DefaultImage;
                } else
                    MatchFileImage(attachItem);
            }

        }

        /// <summary>
        /// Picks a resource icon by suffix: .amr and .vcf each have their own, and anything else
        /// gets the generic file icon. A null or empty name leaves no thumbnail. Each image is
        /// created inside Dispatcher.Invoke, so it belongs to the UI thread.
        /// </summary>
        private void MatchFileImage(AttachmentModel attachItem) {
            string fileNameWithExtension = attachItem.FileName;
            if (string.IsNullOrEmpty(fileNameWithExtension)) {
                attachItem.AttachmentThumbnail = null;
                return;
            }

            if (fileNameWithExtension.ToLower().EndsWith(".amr")) {
                Application.Current.Dispatcher.Invoke(new Action(delegate {
                    attachItem.AttachmentThumbnail = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Message_NormalVoice")));
                }));
                return;
            }
            if (fileNameWithExtension.ToLower().EndsWith(".vcf")) {
                Application.Current.Dispatcher.Invoke(new Action(delegate {
                    attachItem.AttachmentThumbnail = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Message_NormalShaMap")));
                }));
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action(delegate {
                attachItem.AttachmentThumbnail = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Message_NormalFile")));
            }));
        }

        /// <summary>
        /// Only these six suffixes count as images: photo.JPEG is true, photo.webp is false, and a
        /// null name is false.
        /// </summary>
        private bool CheckImage(string filename) {
            if (filename != null && (filename.ToLower().EndsWith(".jpg") || filename.ToLower().EndsWith(".jpeg") || filename.ToLower().EndsWith(".png") ||
                filename.ToLower().EndsWith(".gif") || filename.ToLower().EndsWith(".bmp") || filename.ToLower().EndsWith(".tiff"))) {
                return true;
            } else
                return false;
        }

        /// <summary>
        /// Returns null when there is no backup path, the file is missing or empty, or reading or
        /// decoding the file fails.
        /// </summary>
        public Model.ThumbnailData GetAttachThumbnailData(AttachmentModel attachModel) {
            Model.ThumbnailData thumbnailData = null;
            if (string.IsNullOrEmpty(attachModel.BackUpFilePath))
                return thumbnailData;

            try {
                // A missing file or a zero-length file gives null, which ReadSMS_AttFileArtwork
                // turns into DefaultImage.
                if (File.Exists(attachModel.BackUpFilePath)) {
                    using (FileStream fileStream = File.OpenRead(attachModel.BackUpFilePath)) {
                        if (fileStream != null && fileStream.Length > 0) {
                            thumbnailData = GetThumbnailDataFromStream(fileStream);
                        }
                        fileStream.Close();
                    }
                }
            } catch (Exception ex) {
                LogMessager.WriteInfo("get backup attach thumbnail error" + ex.ToString());
            }
            return thumbnailData;
        }

        /// <summary>
        /// Asks the decoder for an image ThumbnailData.ThumbnailWidth pixels wide; since no height
        /// is set, the aspect ratio is kept. IgnoreColorProfile skips embedded colour profiles. If
        /// the decoded width still exceeds that width, the image is decoded again from the same
        /// stream without the size request.
        /// </summary>
        private Model.ThumbnailData GetThumbnailDataFromStream(Stream fs) {
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = fs;
            bitmap.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
            bitmap.DecodePixelWidth = Model.ThumbnailData.ThumbnailWidth;
            bitmap.EndInit();

            if (bitmap.PixelWidth > Model.ThumbnailData.ThumbnailWidth) {
                bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.StreamSource = fs;
                bitmap.EndInit();
            }
            return new Model.ThumbnailData(bitmap);
        }

        /// <summary>
        /// 刷新父项的复选框状态
        /// </summary>
        /// <param name="parentState"></param>
        public override void ChangeCheckBoxState(ParentItemViewModel parentState) {
            // Acts only when the given parent has this pane's DeviceJunkName. A null or true
            // parent state checks every row and false unchecks all of them. The loop runs on the
            // dispatcher, the same thread that fills DataList.
            Thread checkThread = new Thread(delegate () {
                lock (lockParentChecked) {
                    bool checkBoxStatus = (parentState.IsCheck == null || parentState.IsCheck.Value);
                    if (parentState.DeviceJunkName == ParentItemVM.DeviceJunkName) {
                        Application.Current.Dispatcher.Invoke(new Action(delegate {
                            foreach (AttachmentModel smsItem in DataList) {
                                smsItem.IsCheck = checkBoxStatus;
                            }
                        }));
                    }
                }
            });
            checkThread.Start();
        }

        /// <summary>
        /// Run by a row's command after that row's IsCheck has changed. A checked row adds its
        /// FileSize to the parent's CleanFileSize and an unchecked row subtracts it; a null row
        /// skips this step.
        /// </summary>
        public void ChangePhotoCheckBoxStatus(AttachmentModel itemModel) {
            if (itemModel!=null) {
                if (!itemModel.IsCheck) {
                    ParentItemVM.CleanFileSize -= itemModel.FileSize;
                } else {
                    ParentItemVM.CleanFileSize += itemModel.FileSize;
                }
            }

            // The parent follows the count of checked rows. Example: with 3 rows, 2 checked gives
            // null, 3 gives true and 0 gives false. An empty DataList passes the first test and
            // sets true.
            int selectFileCount = DataList.Where(itemFile => itemFile.IsCheck).Count();
            if (selectFileCount == DataList.Count())
                ParentItemVM.IsCheck = true;
            else if (selectFileCount == 0)
                ParentItemVM.IsCheck = false;
            else if (selectFileCount < DataList.Count() && selectFileCount != 0)
                ParentItemVM.IsCheck = null;
        }
    }
}
