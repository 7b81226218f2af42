using IPhoneConnector;
using PhoneCleanView.DataAccess.ManifestMBDB;
using PhoneCleanView.Utilities;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB
{
    /// <summary>
    /// Finds the backed-up files of message attachments: the files under SMS/Attachments of the
    /// backup's MediaDomain whose path holds the attachment's GUID.
    /// </summary>
    public class MatchAttachmentFile
    {
        private static MatchAttachmentFile _instence;

        /// <summary>
        /// One shared instance, created on the first call.
        /// </summary>
        public static MatchAttachmentFile CreateInstence()
        {
            if (_instence == null)
            {
                _instence = new MatchAttachmentFile();
            }
            return _instence;
        }

        /// <summary>
        /// Returns without changes when there is no manifest or no attachments. An attachment's
        /// AttachDetailList is replaced only when at least one record matches its GUID; otherwise
        /// it keeps its current list.
        /// </summary>
        public void MatchAttachmentManifestDB(IPhone iphone, string deviceUUID, List<SMSAttachment> attachmentList)
        {
            ManifestDataManage manifest = ConfigureTool.CreateInstence().ManifestData;
            if (manifest == null || attachmentList == null || attachmentList.Count == 0)
            {
                return;
            }
            // Filtered once, so each attachment only searches the message attachment records.
            List<MBFileRecord> mediaList = manifest.FindRecords("MediaDomain", "").FindAll(r => r.Path.Contains("SMS/Attachments"));
            foreach (SMSAttachment item in attachmentList)
            {
                if (item == null || string.IsNullOrEmpty(item.AttGUID))
                {
                    continue;
                }
                // The GUID may appear anywhere in the path, and the match is case-sensitive.
                List<MBFileRecord> matchList = mediaList.FindAll(r => r.Path.Contains(item.AttGUID));
                if (matchList.Count == 0)
                {
                    continue;
                }
                List<AttachDetailModel> detailList = new List<AttachDetailModel>();
                foreach (MBFileRecord record in matchList)
                {
                    string backupFilePath = manifest.GetBackupFilePathByKey(record.key);
                    // Records whose backup file is missing are skipped. If every match is missing,
                    // an empty list is still assigned.
                    if (!File.Exists(backupFilePath))
                    {
                        continue;
                    }
                    AttachDetailModel detail = new AttachDetailModel();
                    detail.FileName = record.Path.Split('/').Last();
                    detail.FileSize = new FileInfo(backupFilePath).Length;
                    detail.BackUpFilePath = backupFilePath;
                    detail.BackFileName = record.key;
                    detail.IsPerviewImage = detail.FileName.Contains("preview");
                    detailList.Add(detail);
                }
                item.AttachDetailList = detailList;
            }
        }
    }
}
