using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using IPhoneConnector;

namespace PhoneCleanView.Utilities
{
    /// <summary>
    /// Lists the scan child items that need the paid edition. It is a lazily created singleton
    /// without a lock.
    /// </summary>
    public class CleanPROConfig
    {
        /// <summary>
        /// 清理的PRO部分
        /// </summary>
        public List<string> CleanPROItems = new List<string>();
        //预定义PRO子项
        private Dictionary<string, string> ProItemDict = new Dictionary<string, string>();

        //实例化
        private static CleanPROConfig _instence;
        public static CleanPROConfig CreateInstence()
        {
            if (_instence == null)
            {
                _instence = new CleanPROConfig();
                return _instence;
            }
            return _instence;
        }


        /// <summary>
        /// Clears and rebuilds the fixed default list every time, so repeated calls do not add
        /// duplicates.
        /// </summary>
        public void GetWebPhoneCleanPROSettings()
        {
            if (CleanPROItems != null)
            {
                CleanPROItems.Clear();
            }
            CreatePROItemEnums();
            DefaultPROSetting();
        }

        private void DefaultPROSetting()
        {
            CleanPROItems.Add(IPhoneConnector.ScanChildItem.InvalidDataJunk.ToString());
            CleanPROItems.Add(IPhoneConnector.ScanChildItem.PhotoCachesJunk.ToString());
            CleanPROItems.Add(IPhoneConnector.ScanChildItem.OtherPhotoJunk.ToString());
            CleanPROItems.Add(IPhoneConnector.ScanChildItem.FilterPhotoJunk.ToString());
            CleanPROItems.Add(IPhoneConnector.ScanChildItem.ArtworkCachesJunk.ToString());
            
            CleanPROItems.Add(IPhoneConnector.ScanChildItem.SafariHistoryJunk.ToString());
            CleanPROItems.Add(IPhoneConnector.ScanChildItem.BrowsingHistoryJunk.ToString());
            
            CleanPROItems.Add(IPhoneConnector.ScanChildItem.WebEmailJunk.ToString());
            CleanPROItems.Add(IPhoneConnector.ScanChildItem.DeviceSMSJunk.ToString());
            CleanPROItems.Add(IPhoneConnector.ScanChildItem.SMSAttachmentsJunk.ToString());
            CleanPROItems.Add(IPhoneConnector.ScanChildItem.NoteAttachmentsJunk.ToString());
            CleanPROItems.Add(IPhoneConnector.ScanChildItem.VoiceMailJunk.ToString());
            CleanPROItems.Add(IPhoneConnector.ScanChildItem.CallHistorysDeleteJunk.ToString());
            CleanPROItems.Add(IPhoneConnector.ScanChildItem.SMSDeleteJunk.ToString());
            CleanPROItems.Add(IPhoneConnector.ScanChildItem.NoteDeleteJunk.ToString());
            CleanPROItems.Add(IPhoneConnector.ScanChildItem.ContactJunk.ToString());
            CleanPROItems.Add(IPhoneConnector.ScanChildItem.IOSNotificationJunk.ToString());
            CleanPROItems.Add(IPhoneConnector.ScanChildItem.AppRemainFilesJunk.ToString());
        }

        /// <summary>
        /// 用户选择的项如果是PRO则清理操作在没有激活的情况下不允许清理
        /// </summary>
        /// <param name="scanChildItem"></param>
        /// <returns></returns>
        public bool CheckCleanItemIsPRO(string scanChildItem)
        {
            if (CleanPROItems != null && CleanPROItems.Count > 0)
            {
                string childItem = CleanPROItems.Find(c => c == scanChildItem);
                if (!string.IsNullOrEmpty(childItem))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }





        /// <summary>
        /// Filled only once, since Add throws on a duplicate key. Several keys map to the same enum
        /// value, for example the four invalid-file keys all map to InvalidDataJunk.
        /// </summary>
        private void CreatePROItemEnums()
        {
            if (ProItemDict.Count() == 0)
            {
                ProItemDict.Add("ScanAppCachesFile", IPhoneConnector.ScanChildItem.AppCachesJunk.ToString());
                ProItemDict.Add("ScanAppCookiesFile", IPhoneConnector.ScanChildItem.AppCookiesJunk.ToString());
                ProItemDict.Add("ScanAppTempFile", IPhoneConnector.ScanChildItem.AppTempJunk.ToString());
                ProItemDict.Add("ScanCrashLogsFile", IPhoneConnector.ScanChildItem.CrashLogJunk.ToString());
                ProItemDict.Add("ScanPhotoCachesFile", IPhoneConnector.ScanChildItem.PhotoCachesJunk.ToString());
                ProItemDict.Add("ScanDownloadsTemp", IPhoneConnector.ScanChildItem.DownloadTempJunk.ToString());
                ProItemDict.Add("ScanGeneralStorage", IPhoneConnector.ScanChildItem.StorageJunk.ToString());
                ProItemDict.Add("ScanRadioTemp", IPhoneConnector.ScanChildItem.RadioTempJunk.ToString());
                ProItemDict.Add("ScanArtworkCaches", IPhoneConnector.ScanChildItem.ArtworkCachesJunk.ToString());
                ProItemDict.Add("ScanInvalidPhotoFile", IPhoneConnector.ScanChildItem.InvalidDataJunk.ToString());
                ProItemDict.Add("ScanInvalidBooksFile", IPhoneConnector.ScanChildItem.InvalidDataJunk.ToString());
                ProItemDict.Add("ScanInvalidMediaFile", IPhoneConnector.ScanChildItem.InvalidDataJunk.ToString());
                ProItemDict.Add("ScanInvalidFile", IPhoneConnector.ScanChildItem.InvalidDataJunk.ToString());
                ProItemDict.Add("ScanOthersPhotoFile", IPhoneConnector.ScanChildItem.OtherPhotoJunk.ToString());
                ProItemDict.Add("ScanEditedPhotoFile", IPhoneConnector.ScanChildItem.FilterPhotoJunk.ToString());
                ProItemDict.Add("ScanPhotoTrashFile", IPhoneConnector.ScanChildItem.PhotosTrashJunk.ToString());
                ProItemDict.Add("ScanPhotoLargeFile", IPhoneConnector.ScanChildItem.LargePhotoJunk.ToString());
                ProItemDict.Add("ScanMediaLargeFile", IPhoneConnector.ScanChildItem.LargeMediaJunk.ToString());
                ProItemDict.Add("ScanBackgroundRunningAppFile", IPhoneConnector.ScanChildItem.RunningAppJunk.ToString());

                ProItemDict.Add("ScanBrowsingHistoryFile", IPhoneConnector.ScanChildItem.BrowsingHistoryJunk.ToString());
                ProItemDict.Add("ScanCallingHistoryFile", IPhoneConnector.ScanChildItem.CallHistoryJunk.ToString());
                ProItemDict.Add("ScanSafariCookiesFile", IPhoneConnector.ScanChildItem.SafariCookieJunk.ToString());
                ProItemDict.Add("ScanMessageAndAttachmentFile", IPhoneConnector.ScanChildItem.SMSAttachmentsJunk.ToString());
                ProItemDict.Add("ScanNotificationsFile", IPhoneConnector.ScanChildItem.IOSNotificationJunk.ToString());
                ProItemDict.Add("ScanSafariHistoryFile", IPhoneConnector.ScanChildItem.SafariHistoryJunk.ToString());
                ProItemDict.Add("ScanWebAppCookiesFile", IPhoneConnector.ScanChildItem.SafariCookieJunk.ToString());
                ProItemDict.Add("ScanWebmailCachesFile", IPhoneConnector.ScanChildItem.WebEmailJunk.ToString());
                ProItemDict.Add("ScanAppResidualFile", IPhoneConnector.ScanChildItem.AppRemainFilesJunk.ToString());
                ProItemDict.Add("ScanNoteFile", IPhoneConnector.ScanChildItem.NoteJunk.ToString());
                ProItemDict.Add("ScanVoicemailFile", IPhoneConnector.ScanChildItem.VoiceMailJunk.ToString());
                ProItemDict.Add("ScanContactFile", IPhoneConnector.ScanChildItem.ContactJunk.ToString());
                ProItemDict.Add("ScanMessageFile", IPhoneConnector.ScanChildItem.DeviceSMSJunk.ToString());
                ProItemDict.Add("ScanMessageAttachmentFile", IPhoneConnector.ScanChildItem.SMSAttachmentsJunk.ToString());
                ProItemDict.Add("ScanDeleteMessageFile", IPhoneConnector.ScanChildItem.SMSDeleteJunk.ToString());
                ProItemDict.Add("ScanNoteAttachmentFile", IPhoneConnector.ScanChildItem.NoteAttachmentsJunk.ToString());
                ProItemDict.Add("ScanDeleteNoteFile", IPhoneConnector.ScanChildItem.NoteDeleteJunk.ToString());
                ProItemDict.Add("ScanDeleteCallingHistoryFile", IPhoneConnector.ScanChildItem.CallHistorysDeleteJunk.ToString());
            }
        }

        //PRO Contents Data Contract
        [DataContract]
        public class ProItemContent
        {
            string _proName = "";
            [DataMember(Name = "name")]
            public string ProName
            {
                get { return _proName; }
                set { _proName = value; }
            }

            string _proValue = "";
            [DataMember(Name = "value")]
            public string ProValue
            {
                get { return _proValue; }
                set { _proValue = value; }
            }
        }
    }
}
