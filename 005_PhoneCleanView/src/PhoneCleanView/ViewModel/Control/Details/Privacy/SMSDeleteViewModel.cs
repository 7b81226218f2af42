/*
 * Fills the SMS detail panel of a cleaning view. CreateInitData turns the parent item's chat list
 * into contact rows on a worker thread. GetContactMessages loads one contact's messages on another
 * worker thread, styles each one as a left or right bubble with an avatar and attachment artwork,
 * and then publishes them to MessageList. Changes to the bound collections and per-contact images
 * go through Application.Current.Dispatcher, while the bubble and icon images built in the
 * constructor are shared by all messages. A version counter lets only the most recent message load
 * publish its list, and ChangeCheckBoxState copies the parent's check state onto the junk item's
 * delete flag.
 */
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using ToolsHelper.Tool;
using ToolsHelper.SysLog;
using System.IO;
using System.Windows.Controls;

namespace PhoneCleanView.ViewModel.Control.Details.Privacy
{
    public class SMSDeleteViewModel : BaseDetailViewModel
    {
        /// <summary>
        /// Serializes the worker threads that ChangeCheckBoxState starts, so rapid toggles apply
        /// one at a time.
        /// </summary>
        private object lockParentChecked = new object();
        private ObservableCollection<SMSContactModel> _smsDataList = new ObservableCollection<SMSContactModel>();

        private ObservableCollection<MessageModel> _messageList = new ObservableCollection<MessageModel>();

        /// <summary>
        /// Loaded once in the constructor and assigned to many messages: the left image for
        /// received bubbles, the two right images for sent bubbles, and the others for attachment
        /// artwork.
        /// </summary>
        private BitmapImage _leftImage;
        private BitmapImage _msgrightImage;
        private BitmapImage _imsgrightImage;
        private BitmapImage _videoImage;
        private BitmapImage _voiceImage;
        private BitmapImage _fileImage;

        /// <summary>
        /// Created lazily on the dispatcher thread in GetContactMessages and shared as the avatar
        /// of sent messages and of contacts that have no photo.
        /// </summary>
        private BitmapSource defaultImage;
        /// <summary>
        /// Assigned only when the parent's JunkClassName is "SMSDeleteJunk"; otherwise it keeps
        /// whatever list an earlier call left in it.
        /// </summary>
        public List<SMSChatModel> _smsChatList;
        /// <summary>
        /// Bumped with Interlocked.Increment on each GetContactMessages call; a load publishes only
        /// if its captured value is still current.
        /// </summary>
        private int _messageLoadVersion;

        /// <summary>
        /// Each resource value is passed straight to the Uri constructor, so a value that is not an
        /// absolute URI throws here and the view model is never built.
        /// </summary>
        public SMSDeleteViewModel()
        {
            this._leftImage = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Message_Left")));
            this._imsgrightImage = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Message_RightBlue")));
            this._msgrightImage = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Message_RightGreen")));
            this._videoImage = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Message_NormalVideo")));
            this._voiceImage = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Message_NormalVoice")));
            this._fileImage = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Message_NormalFile")));
        }

        public ObservableCollection<SMSContactModel> SmsDataList
        {
            get
            {
                return _smsDataList;
            }

            set
            {
                _smsDataList = value;
                this.OnPropertyChanged("SmsDataList");
            }
        }

        /// <summary>
        /// The setter raises no change notification, so the code keeps one instance and clears and
        /// refills it instead of replacing it.
        /// </summary>
        public ObservableCollection<MessageModel> MessageList
        {
            get
            {
                return _messageList;
            }

            set
            {
                _messageList = value;
            }
        }

        /// <summary>
        /// Does nothing without a parent item. Otherwise it clears the old rows and then either
        /// starts the loading thread or shows the no-data state when the chat list is null or
        /// empty.
        /// </summary>
        public void CreateInitData()
        {
            if (this.ParentItemVM == null)
            {
                return;
            }

            // The clear runs on the calling thread before the worker starts, so rows from a
            // previous call never mix with the new ones.
            if (this.SmsDataList != null && this.SmsDataList.Count>0)
            {
                this.SmsDataList.Clear();
            }

            if (ParentItemVM.JunkClassName == "SMSDeleteJunk")
            {
                _smsChatList = this.ParentItemVM.DeviceItemJunk.SmsSafeDeleteChatList;
            }

            if (_smsChatList!=null && _smsChatList.Count > 0)
            {

                // The conversion runs off the UI thread, and each finished row is handed to the
                // dispatcher one at a time, so the list fills in progressively.
                Thread smsThread = new Thread(new ThreadStart(() =>
                {
                    // Passing true marks that data exists; the else branch passes false to show
                    // the empty-state border.
                    SetShowNoDataBorder(ParentItemVM.ScanName, true);
                    int rowIndex = 0;

                    foreach (SMSChatModel smsChat in _smsChatList)
                    {
                        SMSContactModel SMSDataItem = new SMSContactModel(smsChat);
                        // A device product version starting with "5" (for example "5.1.1") forces
                        // the 1970-based timestamp conversion. Any other first character leaves
                        // IsNewDate as SMSContactModel set it.
                        if (ProgramCaches.CreateInstence().MainWindowVM.MenuTabControlVM.CurrDeviceData._iphone.ProductVersion.Substring(0, 1) == "5")
                        {
                            SMSDataItem.IsNewDate = false;
                        }

                        DateTime lastDate = DateTime.Now;
                        SMSDataItem.Date = smsChat.LastMsgDate;
                        // IsNewDate selects the epoch: false reads Date as seconds since 1970,
                        // true as seconds since 2001. The same raw number therefore gives dates
                        // about 31 years apart.
                        if (!SMSDataItem.IsNewDate)
                        {
                            lastDate = CommonTools.GetDateTimeFromTimeStamp1970((double)SMSDataItem.Date);
                        }
                        else
                        {
                            lastDate = CommonTools.GetDateTimeFromTimeStamp2001((double)SMSDataItem.Date);
                        }

                        // An indeterminate (null) parent keeps each chat's own stored check; a
                        // definite true or false from the parent overrides every row.
                        if (!this.ParentItemVM.IsCheck.HasValue)
                        {
                            SMSDataItem.IsCheck = smsChat.IsChecked;
                        }
                        else
                        {
                            SMSDataItem.IsCheck = this.ParentItemVM.IsCheck;
                        }
                        
                        SMSDataItem.DateText = ToolsHelperView.VerifyTime(lastDate);
                        SMSDataItem.TotalMsgSize = smsChat.TotalMsgSize;
                        SMSDataItem.TotalMsgCount = smsChat.TotalMsgCount;

                        if (smsChat.ImageBytes != null)
                        {
                            SMSDataItem.ContactImageData = smsChat.ImageBytes;
                        }
                        // Invoke blocks until the row is added, so rows appear in the same order
                        // as _smsChatList.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            SmsDataList.Add(SMSDataItem);
                        }));
                        rowIndex++;
                    }
                }));
                smsThread.Name = "SMSThread";
                smsThread.Start();
            }
            else
            {
                SetShowNoDataBorder(ParentItemVM.ScanName, false);
            }
        }

        /// <summary>
        /// Clears the visible messages right away and then loads the new contact's messages on a
        /// worker thread. The finished list is added to MessageList only if no newer call has
        /// started in the meantime.
        /// </summary>
        public void GetContactMessages(SMSContactModel contactItem)
        {
            if (contactItem == null)
            {
                return;
            }

            if (this.MessageList.Count != 0)
            {
                MessageList.Clear();
            }

            // The captured value identifies this load. The later check against _messageLoadVersion
            // discards results from loads that have been overtaken.
            int loadVersion = Interlocked.Increment(ref _messageLoadVersion);
            Thread getMessageThread;
            getMessageThread = new Thread(new ThreadStart(() =>
            {
                bool isIMessage = false;
                // ServiceName is lowercased and tested for a leading "i": "iMessage" gives true,
                // "SMS" gives false, and null or empty becomes "" and gives false. The result
                // picks the right-bubble colour and image.
                if ((!string.IsNullOrEmpty(contactItem.ServiceName) ? contactItem.ServiceName.ToLower() : "").StartsWith("i"))
                {
                    isIMessage = true;
                }

                List<MessageModel> smsMessageList = contactItem.GetMessages(contactItem.IsNewDate);
                BitmapSource contactImage = null;

                // The avatar BitmapSource is built on the dispatcher thread so the UI can bind to
                // it. A contact without ContactImageData falls back to the shared defaultImage.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (defaultImage == null)
                        defaultImage = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Message_ContactNormal")));

                    if (contactItem.ContactImageData != null)
                    {
                        contactImage = ImageHelper.ConvertBytesToBitmapSource(contactItem.ContactImageData);
                    }
                    else
                    {
                        contactImage = defaultImage;
                    }
                }));
                if (smsMessageList != null && smsMessageList.Count > 0)
                {
                    int rowIndex = 0;
                    foreach (MessageModel message in smsMessageList)
                    {
                        // Only messages at indexes 0 to 100, 101 in all, get bubble styling and
                        // attachment artwork; the loop stops after that. The full list is still
                        // published at the end.
                        if (rowIndex > 100)
                        {
                            break;
                        }
                        // Stops styling once the application is shutting down and
                        // Application.Current is null, because every later step needs the
                        // dispatcher.
                        if (Application.Current == null)
                        {
                            break;
                        }

                        // Order matters: IsRead is tested first, so a message flagged both read
                        // and sent is drawn as a received left bubble with the contact's avatar.
                        // IsSent and IsFromMe get the same right-bubble treatment.
                        if (message.IsRead)
                        {
                            message.IsReadVisibility = Visibility.Visible;
                            message.MessageImage = this._leftImage;

                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                message.ContacctImage = contactImage;
                            }));
                        }
                        else if (message.IsSent)
                        {
                            message.IsSentVisibility = Visibility.Visible;
                            if (isIMessage)
                            {
                                message.BgColor = LangResManager.GetResourceValue("IMB_iMessage_Background");
                                message.MessageImage = this._imsgrightImage;
                            }
                            else
                            {
                                message.BgColor = LangResManager.GetResourceValue("IMB_iMessage_Background_1");
                                message.MessageImage = this._msgrightImage;
                            }

                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                message.ContacctImage = defaultImage;
                            }));
                        }
                        else if (message.IsFromMe)
                        {
                            message.IsSentVisibility = Visibility.Visible;
                            if (isIMessage)
                            {
                                message.BgColor = LangResManager.GetResourceValue("IMB_iMessage_Background");
                                message.MessageImage = this._imsgrightImage;
                            }
                            else
                            {
                                message.BgColor = LangResManager.GetResourceValue("IMB_iMessage_Background_1");
                                message.MessageImage = this._msgrightImage;
                            }

                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                message.ContacctImage = defaultImage;
                            }));
                        }
                        else
                        {
                            // Messages that are neither read, sent nor from me get the left image
                            // and the border background colour.
                            message.BgColor = LangResManager.GetResourceValue("IMB_Border_Background"); 
                            message.IsReadVisibility = Visibility.Visible;
                            message.MessageImage = this._leftImage;

                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                message.ContacctImage = contactImage;
                            }));
                        }

                        // A message containing this placeholder character loses its text row
                        // entirely, and its bubble shows artwork chosen from its attachment
                        // details instead.
                        if (message.MsgText.Contains("￼")) //have attachment
                        {
                            message.MsgText = "";
                            message.IsTextVisibility = Visibility.Collapsed;
                            List<SMSAttachment> atts = null;
                            if (message.IsAttachments)
                            {
                                atts = message.AttachmentList;
                                if (atts != null)
                                {
                                    // Each attachment detail is passed in turn, so when there are
                                    // several attachments the last one to set ImagePath decides
                                    // the picture.
                                    foreach (SMSAttachment att in atts)
                                    {
                                        foreach (AttachDetailModel attachItem in att.AttachDetailList)
                                        {
                                            this.ReadSMS_AttFileArtwork(attachItem, message);
                                        }
                                    }
                                }
                            }
                        }
                        rowIndex++;
                    }
                }
                // A null message list publishes nothing, but an empty list still reaches the
                // version check and adds nothing.
                if (smsMessageList != null)
                {
                    if (Application.Current == null)
                    {
                        return;
                    }
                    Application.Current.Dispatcher.Invoke(new Action(() => 
                    {
                        // Example: the user opens contact A (version 1) and then contact B
                        // (version 2) before A finishes. A's callback sees 1 ≠ 2 and returns, so
                        // only B's messages appear.
                        if (loadVersion != _messageLoadVersion)
                        {
                            return;
                        }
                        foreach (MessageModel d in smsMessageList)
                        {
                            this.MessageList.Add(d);
                        }
                    }));
                }
            }));
            getMessageThread.Start();
        }

        /// <summary>
        /// Chooses the message picture for one attachment detail: a video icon for .mov, a
        /// thumbnail for image extensions, and a type icon for anything else. Extension tests are
        /// case-insensitive because the name is lowercased first.
        /// </summary>
        private void ReadSMS_AttFileArtwork(AttachDetailModel attachItem, MessageModel message)
        {
            if (attachItem.FileName != null && attachItem.FileName.ToLower().EndsWith(".mov"))
            {
                message.ImagePath = _videoImage;
            }
            else
            {
                if (this.CheckImage(attachItem.FileName))
                {
                    // A thumbnail is read from the backup file only while the message has no
                    // picture yet, which limits file reads when a message has several image
                    // attachments.
                    if (message.ImagePath == null && message.ImagePath == null)
                    {
                        attachItem.AttachThumbnailData = GetAttachThumbnailData(attachItem);                      
                    }

                    if (attachItem.AttachThumbnailData != null)
                    {
                        // The thumbnail image is generated on the dispatcher thread. If generation
                        // throws, the error is logged and ImagePath keeps its previous value.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                message.ImagePath = attachItem.AttachThumbnailData.GenerateThumbnail();
                            }
                            catch (Exception e)
                            {
                                LogMessager.WriteInfo("create thumbnail photo fail"+e);
                            }
                        }));

                    }
                    else
                    {
                        // With no readable backup data, the generic file icon stands in for the
                        // image.
                        message.ImagePath = _fileImage;
                    }
                }
                else
                {
                    this.MatchFileImage(attachItem, message);
                }
            }
        }

        /// <summary>
        /// Sets an icon by extension: .amr gets the voice icon and .vcf gets its own icon, while
        /// anything else gets the file icon. Each icon is a new BitmapImage created on the
        /// dispatcher thread. A null or empty name clears ImagePath.
        /// </summary>
        private void MatchFileImage(AttachDetailModel attachItem, MessageModel mssage)
        {
            string filename = attachItem.FileName;
            if (string.IsNullOrEmpty(filename))
            {
                mssage.ImagePath = null;
                return;
            }

            if (filename.ToLower().EndsWith(".amr"))
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    mssage.ImagePath = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Message_NormalVoice")));
                }));
            }
            else if (filename.ToLower().EndsWith(".vcf"))
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    mssage.ImagePath = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Message_NormalShaMap")));
                }));
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    mssage.ImagePath = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Message_NormalFile")));
                }));
            }
        }

        /// <summary>
        /// Returns true only for names ending in .jpg, .jpeg, .png, .gif, .bmp or .tiff, in any
        /// letter case. A null name returns false.
        /// </summary>
        private bool CheckImage(string filename)
        {
            if (filename != null)
            {
                if (filename.ToLower().EndsWith(".jpg") || filename.ToLower().EndsWith(".jpeg") || filename.ToLower().EndsWith(".png")
                    || filename.ToLower().EndsWith(".gif") || filename.ToLower().EndsWith(".bmp") || filename.ToLower().EndsWith(".tiff"))
                {
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null when the backup path is empty, the file is missing or empty, or reading
        /// or decoding the file fails.
        /// </summary>
        public ThumbnailData GetAttachThumbnailData(AttachDetailModel attachModel)
        {
            ThumbnailData thumbnailData = null;
            if (!string.IsNullOrEmpty(attachModel.BackUpFilePath))
            {
                try
                {
                    //read data from backup file
                    if (File.Exists(attachModel.BackUpFilePath))
                    {
                        // The using block closes the stream even when decoding throws, and the
                        // catch below then logs the error and leaves the result null.
                        using (FileStream fs = File.OpenRead(attachModel.BackUpFilePath))
                        {
                            if (fs != null && fs.Length > 0)
                            {
                                thumbnailData = GetThumbnailDataFromStream(fs);
                            }

                            fs.Close();
                        }
                    }
                }
                catch (Exception e)
                {
                    LogMessager.WriteInfo("get backup attach thumbnail error" + e);
                }
            }

            return thumbnailData;
        }

        /// <summary>
        /// First decodes the stream with DecodePixelWidth set to ThumbnailData.ThumbnailWidth and
        /// colour profiles ignored. If the decoded PixelWidth still exceeds that width, it builds a
        /// second BitmapImage from the same stream without a decode width, and that image is
        /// wrapped.
        /// </summary>
        private ThumbnailData GetThumbnailDataFromStream(Stream fs)
        {
            BitmapImage startupImage = new BitmapImage();
            startupImage.BeginInit();
            startupImage.StreamSource = fs;
            startupImage.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
            startupImage.DecodePixelWidth = ThumbnailData.ThumbnailWidth;
            startupImage.EndInit();

            if (startupImage.PixelWidth > ThumbnailData.ThumbnailWidth)
            {
                startupImage = new BitmapImage();
                startupImage.BeginInit();
                startupImage.StreamSource = fs;
                startupImage.EndInit();
            }

            return new ThumbnailData(startupImage);
        }

        /// <summary>
        /// Reads the whole file into memory and converts the bytes to a BitmapSource. It returns
        /// null when the file is missing or when reading or converting throws.
        /// </summary>
        private BitmapSource ReadAttachmentImage(string filePath)
        {
            BitmapSource imageSource = null;
            if (File.Exists(filePath))
            {
                try
                {
                    FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite);
                    byte[] bytes = new byte[fs.Length];
                    fs.Read(bytes, 0, bytes.Length);
                    fs.Close();
                    if (bytes != null)
                    {
                       imageSource= ImageHelper.ConvertBytesToBitmapSource(bytes);
                    }
                }
                catch(Exception)
                {
                    imageSource = null;
                }
            }

            return imageSource;
        }

        /// <summary>
        /// Runs on its own thread under lockParentChecked. Only the panel whose DeviceJunkName
        /// matches the sender reacts.
        /// </summary>
        public override void ChangeCheckBoxState(ParentItemViewModel parentState)
        {
            Thread refreshCheckboxThread = new Thread(new ThreadStart(() =>
            {
                lock (this.lockParentChecked)
                {
                    // An indeterminate parent (null) counts as checked: null gives true, true
                    // gives true, and false gives false. The value is written to IsCleanDeleteData
                    // on the dispatcher thread.
                    bool checkBoxStatus = !parentState.IsCheck.HasValue || parentState.IsCheck.Value;
                    if (parentState.DeviceJunkName == this.ParentItemVM.DeviceJunkName)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            this.ParentItemVM.DeviceItemJunk.IsCleanDeleteData = checkBoxStatus;
                        }));
                    }
                }
            }));
            refreshCheckboxThread.Start();
        }
    }
}
