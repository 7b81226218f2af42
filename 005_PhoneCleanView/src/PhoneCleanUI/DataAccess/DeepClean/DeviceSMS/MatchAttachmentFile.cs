/*
 * Fills SMS attachment records with the backup files that belong to them by matching each
 * attachment's GUID against backup manifest entries. A single shared instance keeps the manifest
 * dictionary between calls, so the manifest is read only when that cache is null or empty.
 * MatchAttachmentManifestDB first loads the dictionary if needed, then narrows it to existing
 * MediaDomain entries under SMS/Attachments, and finally builds one detail record per matching
 * entry for each attachment.
 */
using ImobiePodLib;
using PhoneCleanUI.DataAccess.ManifestMBDB;
using PhoneCleanUI.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using ToolsHelper.SysLog;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB;
using AttachmentModel = PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB.SMSAttachment;

namespace PhoneCleanUI.DataAccess.DeepClean.DeviceSMS
{
    public class MatchAttachmentFile
    {
        private static MatchAttachmentFile _instence;
        private Dictionary<string, List<ManifestDataModel>> MDInfoDic;
        /// <summary>
        /// Lazily creates the shared instance and returns it on every later call, so the manifest
        /// cache in MDInfoDic is shared by all callers.
        /// </summary>
        public static MatchAttachmentFile CreateInstence()
        {
            if (_instence==null)
            {
                _instence = new MatchAttachmentFile();
                return _instence;
            }
            return _instence;
        }
        /// <summary>
        /// 匹配Attachment附件文件
        /// </summary>
        public void MatchAttachmentManifestDB(IPod ipod, string deviceUUID, List<AttachmentModel> AttachmentList)
        {
            // A null result from a failed or skipped read leaves the cache empty, so the next call
            // tries to read the manifest again.
            if (MDInfoDic == null || MDInfoDic.Count == 0)
            {
                //读取Manifest.db等文件
                MDInfoDic = ReadManifestDB(ipod, deviceUUID);
            }
            //获取所有MediaDomain已知域文件
            List<ManifestDataModel> MediaDomainList = GetMediaDomainContent(MDInfoDic);
            //匹配文件
            MatchAndReadFileContent(MediaDomainList, AttachmentList);

        }
        /// <summary>
        /// 匹配文件
        /// </summary>
        private void MatchAndReadFileContent(List<ManifestDataModel> MediaDomainList, List<AttachmentModel> AttachmentList)
        {
            if (MediaDomainList == null || MediaDomainList.Count == 0)
            {
                return;
            }
            if (AttachmentList == null || AttachmentList.Count() == 0)
            {
                return;
            }
            foreach (var item in AttachmentList)
            {
                if (item != null)
                {
                    //查出guider类似的附件文件
                    List<ManifestDataModel> matchList = MediaDomainList.FindAll(f => f.FilePath.Contains(item.AttGUID));
                    // When nothing matches, the attachment's existing AttachDetailList is left as
                    // it was.
                    if (matchList!=null && matchList.Count>0)
                    {
                        //对临时列表赋值
                        List<AttachDetailModel> attdetailList = new List<AttachDetailModel>();
                        foreach (var m in matchList)
                        {
                            AttachDetailModel attdetail = new AttachDetailModel();
                            string[] filenameArray = m.FilePath.Split('/');
                            // Takes the text after the last '/', so
                            // "Library/SMS/Attachments/ab/01/GUID/IMG_1-preview.jpg" gives
                            // "IMG_1-preview.jpg".
                            attdetail.FileName = filenameArray[filenameArray.Length - 1];
                            attdetail.FileSize = m.FileSize;
                            attdetail.BackUpFilePath = m.FileBackUpPath;
                            attdetail.BackFileName = m.Filekey;

                            //默认全部为非预览图
                            if (!string.IsNullOrEmpty(attdetail.FileName) && attdetail.FileName.Contains("preview"))
                            {
                                // The check is case-sensitive, so a name containing "Preview" is
                                // not flagged.
                                attdetail.IsPerviewImage = true;
                            }
                            else
                            {
                                attdetail.IsPerviewImage = false;
                            }
                            attdetailList.Add(attdetail);
                        }
                        // Replaces the attachment's whole list, not merged with earlier details.
                        item.AttachDetailList = attdetailList;
                    }
                }
            }
        }
        /// <summary>
        /// 查找出MediaDomain类型的已知域文件
        /// </summary>
        private List<ManifestDataModel> GetMediaDomainContent(Dictionary<string, List<ManifestDataModel>> MDInfoDic)
        {
            List<ManifestDataModel> resultList = new List<ManifestDataModel>();
            // Only the "MediaDomain" key is used, and a missing key gives an empty list rather
            // than null.
            if (MDInfoDic != null && MDInfoDic.Count > 0 && MDInfoDic.ContainsKey("MediaDomain"))
            {
                var filelist = MDInfoDic["MediaDomain"];
                if (filelist != null && filelist.Count > 0)
                {
                    // Keeps only entries whose path contains "SMS/Attachments" and that are
                    // flagged as present in the backup.
                    resultList = filelist.FindAll(m => m.FilePath.Contains("SMS/Attachments") && m.IsFileExist == true);
                }
            }
            return resultList;
        }

        /// <summary>
        /// 读取域信息
        /// </summary>
        private Dictionary<string, List<ManifestDataModel>> ReadManifestDB(IPod ipod, string deviceUUID)
        {
            Dictionary<string, List<ManifestDataModel>> dicResult = null;
            // ipod and deviceUUID only gate the read, because the manifest itself comes from the
            // ConfigureTool instance.
            if (ipod != null && !string.IsNullOrEmpty(deviceUUID))
            {
                try
                {
                    ConfigureTool configureTool = ConfigureTool.CreateInstence();
                    ManifestDataManage manifest = configureTool.ManifestData;
                    if (manifest!=null)
                    {
                        dicResult = manifest.ReadManifestDataBase();
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and swallowed, and the method returns null.
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                        ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
            }
            return dicResult;
        }
    }
}
