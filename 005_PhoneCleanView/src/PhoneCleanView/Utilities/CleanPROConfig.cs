/*
 * Keeps, in one shared instance, the list of scan item names treated as PRO. CheckCleanItemIsPRO
 * tests a selected item against this list. GetWebPhoneCleanPROSettings must run first: it clears
 * the list, fills the setting-key lookup once, and appends the fixed default PRO items. The nested
 * ProItemContent is a data contract that carries a name and a value pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using IPhoneConnector;

namespace PhoneCleanView.Utilities
{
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
        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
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
        /// Clearing first means calling this again rebuilds the list without duplicates, while the
        /// lookup dictionary keeps its first fill.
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

        /// <summary>
        /// Items are stored as ScanChildItem enum names through ToString, so callers must pass the
        /// same text, for example SafariHistoryJunk. It appends without clearing and relies on the
        /// caller to clear the list beforehand.
        /// </summary>
        private void DefaultPROSetting()
        {
            CleanPROItems.Add(ScanChildItem.InvalidDataJunk.ToString());
            CleanPROItems.Add(ScanChildItem.PhotoCachesJunk.ToString());
            CleanPROItems.Add(ScanChildItem.OtherPhotoJunk.ToString());
            CleanPROItems.Add(ScanChildItem.FilterPhotoJunk.ToString());
            CleanPROItems.Add(ScanChildItem.ArtworkCachesJunk.ToString());
            
            CleanPROItems.Add(ScanChildItem.SafariHistoryJunk.ToString());
            CleanPROItems.Add(ScanChildItem.BrowsingHistoryJunk.ToString());
            
            CleanPROItems.Add(ScanChildItem.WebEmailJunk.ToString());
            CleanPROItems.Add(ScanChildItem.DeviceSMSJunk.ToString());
            CleanPROItems.Add(ScanChildItem.SMSAttachmentsJunk.ToString());
            CleanPROItems.Add(ScanChildItem.NoteAttachmentsJunk.ToString());
            CleanPROItems.Add(ScanChildItem.VoiceMailJunk.ToString());
            CleanPROItems.Add(ScanChildItem.CallHistorysDeleteJunk.ToString());
            CleanPROItems.Add(ScanChildItem.SMSDeleteJunk.ToString());
            CleanPROItems.Add(ScanChildItem.NoteDeleteJunk.ToString());
            CleanPROItems.Add(ScanChildItem.ContactJunk.ToString());
            CleanPROItems.Add(ScanChildItem.IOSNotificationJunk.ToString());
            CleanPROItems.Add(ScanChildItem.AppRemainFilesJunk.ToString());
        }

        /// <summary>
        /// 用户选择的项如果是PRO则清理操作在没有激活的情况下不允许清理
        /// </summary>
        /// <param name="scanChildItem"></param>
        /// <returns></returns>
        public bool CheckCleanItemIsPRO(string scanChildItem)
        {
            // The match is exact and case-sensitive. Before GetWebPhoneCleanPROSettings has filled
            // the list, every item counts as not PRO. Find returns null for an absent item, which
            // gives false.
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
        /// Maps scan setting keys to ScanChildItem names. The Count check fills it only once;
        /// running the Add calls again would throw on the repeated keys. Several keys share one
        /// item: the four invalid-file keys all map to InvalidDataJunk, and both message attachment
        /// keys map to SMSAttachmentsJunk.
        /// </summary>
        private void CreatePROItemEnums()
        {
            if (ProItemDict.Count() == 0)
            {
                ProItemDict.Add("ScanAppCachesFile", ScanChildItem.AppCachesJunk.ToString());
                ProItemDict.Add("ScanAppCookiesFile", ScanChildItem.AppCookiesJunk.ToString());
                ProItemDict.Add("ScanAppTempFile", ScanChildItem.AppTempJunk.ToString());
                ProItemDict.Add("ScanCrashLogsFile", ScanChildItem.CrashLogJunk.ToString());
                ProItemDict.Add("ScanPhotoCachesFile", ScanChildItem.PhotoCachesJunk.ToString());
                ProItemDict.Add("ScanDownloadsTemp", ScanChildItem.DownloadTempJunk.ToString());
                ProItemDict.Add("ScanGeneralStorage", ScanChildItem.StorageJunk.ToString());
                ProItemDict.Add("ScanRadioTemp", ScanChildItem.RadioTempJunk.ToString());
                ProItemDict.Add("ScanArtworkCaches", ScanChildItem.ArtworkCachesJunk.ToString());
                ProItemDict.Add("ScanInvalidPhotoFile", ScanChildItem.InvalidDataJunk.ToString());
                ProItemDict.Add("ScanInvalidBooksFile", ScanChildItem.InvalidDataJunk.ToString());
                ProItemDict.Add("ScanInvalidMediaFile", ScanChildItem.InvalidDataJunk.ToString());
                ProItemDict.Add("ScanInvalidFile", ScanChildItem.InvalidDataJunk.ToString());
                ProItemDict.Add("ScanOthersPhotoFile", ScanChildItem.OtherPhotoJunk.ToString());
                ProItemDict.Add("ScanEditedPhotoFile", ScanChildItem.FilterPhotoJunk.ToString());
                ProItemDict.Add("ScanPhotoTrashFile", ScanChildItem.PhotosTrashJunk.ToString());
                ProItemDict.Add("ScanPhotoLargeFile", ScanChildItem.LargePhotoJunk.ToString());
                ProItemDict.Add("ScanMediaLargeFile", ScanChildItem.LargeMediaJunk.ToString());
                ProItemDict.Add("ScanBackgroundRunningAppFile", ScanChildItem.RunningAppJunk.ToString());

                ProItemDict.Add("ScanBrowsingHistoryFile", ScanChildItem.BrowsingHistoryJunk.ToString());
                ProItemDict.Add("ScanCallingHistoryFile", ScanChildItem.CallHistoryJunk.ToString());
                ProItemDict.Add("ScanSafariCookiesFile", ScanChildItem.SafariCookieJunk.ToString());
                ProItemDict.Add("ScanMessageAndAttachmentFile", ScanChildItem.SMSAttachmentsJunk.ToString());
                ProItemDict.Add("ScanNotificationsFile", ScanChildItem.IOSNotificationJunk.ToString());
                ProItemDict.Add("ScanSafariHistoryFile", ScanChildItem.SafariHistoryJunk.ToString());
                ProItemDict.Add("ScanWebAppCookiesFile", ScanChildItem.SafariCookieJunk.ToString());
                ProItemDict.Add("ScanWebmailCachesFile", ScanChildItem.WebEmailJunk.ToString());
                ProItemDict.Add("ScanAppResidualFile", ScanChildItem.AppRemainFilesJunk.ToString());
                ProItemDict.Add("ScanNoteFile", ScanChildItem.NoteJunk.ToString());
                ProItemDict.Add("ScanVoicemailFile", ScanChildItem.VoiceMailJunk.ToString());
                ProItemDict.Add("ScanContactFile", ScanChildItem.ContactJunk.ToString());
                ProItemDict.Add("ScanMessageFile", ScanChildItem.DeviceSMSJunk.ToString());
                ProItemDict.Add("ScanMessageAttachmentFile", ScanChildItem.SMSAttachmentsJunk.ToString());
                ProItemDict.Add("ScanDeleteMessageFile", ScanChildItem.SMSDeleteJunk.ToString());
                ProItemDict.Add("ScanNoteAttachmentFile", ScanChildItem.NoteAttachmentsJunk.ToString());
                ProItemDict.Add("ScanDeleteNoteFile", ScanChildItem.NoteDeleteJunk.ToString());
                ProItemDict.Add("ScanDeleteCallingHistoryFile", ScanChildItem.CallHistorysDeleteJunk.ToString());
            }
        }

        //PRO Contents Data Contract
        [DataContract]
        public class ProItemContent
        {
            /// <summary>
            /// The DataMember names map the serialized fields name and value onto ProName and
            /// ProValue. Both default to empty strings when absent.
            /// </summary>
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
