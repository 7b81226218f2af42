/*
 * Shared base for version-specific handlers of a device SMS database. Subclasses implement trigger
 * handling, queries and deletions, and this class supplies helpers they can call to format dates
 * and byte data, total attachment sizes, size message text, match contact names and look up a
 * message subject. RecordDeleteSMSAttachment passes each attachment's backup file name and
 * ConfigureTool's BackupPath to CopyFileToDevicesDirectory, then adds a delete entry for that file
 * to the config plist. Attachment lists reach listeners through SMSAttachmentEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PhoneCleanView.Model;
using IPhoneConnector;
using System.Windows.Threading;
using System.Windows;
using PhoneCleanView.Utilities;
using System.Diagnostics;
using ToolsHelper.SysLog;
using PhoneCleanView.DataAccess.Parsers;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.CallHistoryDB;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB
{
    /// <summary>
    /// SMSHelperClass.CreateSMSDBClass returns SMSDataBase_5 and SMSDataBase_6 instances as this
    /// type, so those classes supply the abstract members declared here.
    /// </summary>
    public abstract class SMSDBAbstract : AbstractDataDB
    {
        public bool IsQuerydelete = true;
        public bool IsQueryAtta = true;

        public IPhone _iphone;
        public SMSDBAbstract(string DataBasePath)
            : base(DataBasePath)
        {
            // The path is passed to the base constructor and also stored in the inherited dbPath
            // field, which SMSDBPath returns.
            this.dbPath = DataBasePath;
        }

        public string SMSDBPath
        {
            get { return dbPath; }
        }

        public abstract void RemoveTrigger();

        public abstract void CreateTrigger();

        public abstract List<SMSChatModel> QuerySMSTableContent();

        public abstract List<SMSChatModel> QuerySMSSafeDeleteContent();

        public abstract List<SMSAttachment> QuerySMSAttachmentContent();

        public abstract void DeleteSelectedAttachment(List<SMSAttachment> smsAttachmentList);

        /// <summary>
        /// 直接删除
        /// </summary>
        /// <param name="smsAttachmentList"></param>
        public abstract void DeleteAttachment(List<SMSAttachment> smsAttachmentList);

        /// <summary>
        /// 删除非安全状态（当前开机状态已备份的数据）
        /// </summary>
        /// <param name="RemoveChatList"></param>
        public abstract void DeleteSelectChatSet(List<SMSChatModel> RemoveChatList);

        /// <summary>
        /// 删除安全状态
        /// </summary>
        /// <param name="RemoveChatList"></param>
        public abstract void DeleteSafeSMSDBContent(List<SMSChatModel> RemoveChatList,bool isDelete);

        
        /// <summary>
        /// 将字节数组转换为十六进制字符串
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public string bytesToHexString(byte[] src)
        {
            StringBuilder stringBuilder = new StringBuilder("");

            // A null or empty array yields null rather than an empty string, so callers must
            // handle null.
            if (src == null ||src.Length == 0)
            {
                return null;
            }
            for (int i = 0; i < src.Length; i++)
            {
                // Each byte becomes two lowercase hex digits, e.g. 0x0A gives "0a", 0x00 gives
                // "00" and 0xFF gives "ff".
                var subStr = src[i].ToString("x2");
                if(subStr!="0"){
                  stringBuilder.Append(subStr);
                }
            }
            // For the bytes 0x0A, 0xFF the result is "0aff".
            return stringBuilder.ToString();

        }

        /// <summary>
        /// Formats the date.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns></returns>
        public string FormatDate(long date)
        {
            string result = "";
            try
            {
                long timeZoneOffSet = 0;

                // A zero timestamp is treated as no date and gives an empty string.
                if (date != 0)
                {
                    date = date + timeZoneOffSet;
                    // The value is cast to uint before conversion, so the helper receives a 32-bit
                    // unsigned timestamp.
                    DateTime tmpTime = PhoneCleanView.DataAccess.Parsers.Helpers.GetDateTimeFromTimeStamp2001((uint)date);
                    result = tmpTime.ToShortDateString() + " " + tmpTime.ToLongTimeString();
                }
               
            }
            catch (Exception ex)
            {
                // On any exception the error is logged and the method still returns, giving an
                // empty string because result is only set after a successful conversion.
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
            }

            return result;
        }


        /// <summary>
        /// Fills both each attachment's own totals and the message's grand totals; for attachments
        /// whose files are 100 and 50 bytes and 30 bytes, they get 150/2 and 30/1 and the message
        /// gets 180 bytes over 3 files.
        /// </summary>
        public void StatisticsAttachemnt(List<SMSAttachment> AttchamentList, MessageModel MessageItem)
        {
            long AttchamentSize = 0;
            int AttachmentCount = 0;
            if (AttchamentList != null && AttchamentList.Count > 0)
            {
                foreach (SMSAttachment AttachmentItem in AttchamentList)
                {
                    // Attachments with no detail entries add nothing and keep whatever size and
                    // count they already had.
                    if (AttachmentItem.AttachDetailList != null && AttachmentItem.AttachDetailList.Count > 0)
                    {


                        AttchamentSize += AttachmentItem.AttachDetailList.Sum(a => a.FileSize);
                        AttachmentCount += AttachmentItem.AttachDetailList.Count;
                        // Each attachment gets its own sum and count.
                        AttachmentItem.AttachmentSize = AttachmentItem.AttachDetailList.Sum(a => a.FileSize);
                        AttachmentItem.AttachmentCount = AttachmentItem.AttachDetailList.Count;
                    }
                }
            }

            // The message totals are written even when the list is null or empty, which resets
            // them to 0 size and 0 count.
            MessageItem.AttachmentSize = AttchamentSize;
            MessageItem.AttachmentCount = AttachmentCount;
        }

        /// <summary>
        /// Per-attachment variant of the method above: it sets only each attachment's own size and
        /// count and touches no message.
        /// </summary>
        public void StatisticsAttachemnt(List<SMSAttachment> AttchamentList)
        {

            if (AttchamentList != null && AttchamentList.Count > 0)
            {
                foreach (SMSAttachment AttachmentItem in AttchamentList)
                {
                    long AttchamentSize = 0;
                    int AttachmentCount = 0;
                    if (AttachmentItem.AttachDetailList != null && AttachmentItem.AttachDetailList.Count > 0)
                    {

                        AttchamentSize = AttachmentItem.AttachDetailList.Sum(a => a.FileSize);
                        AttachmentCount = AttachmentItem.AttachDetailList.Count;
                        AttachmentItem.AttachmentSize = AttchamentSize;
                        AttachmentItem.AttachmentCount = AttachmentCount;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the byte length under Encoding.Default, not the character count; null or empty
        /// text gives 0, and "abc" gives 3 under a single-byte or UTF-8 encoding.
        /// </summary>
        public long ComputeMsgTextSize(string msgText)
        {
            long textSize = 0;
            if (!string.IsNullOrEmpty(msgText))
            {
                byte[] msgTextB = System.Text.Encoding.Default.GetBytes(msgText);

                if (msgTextB != null && msgTextB.Length > 0)
                {
                    textSize = msgTextB.Length;
                }
                msgTextB = null;

            }

            return textSize;
        }
        
        public delegate void SMSAttachmentHandler(List<SMSAttachment> attachments);

        public event SMSAttachmentHandler SMSAttachmentEvent;

        /// <summary>
        /// Raises SMSAttachmentEvent with the given list; with no subscribers the call does
        /// nothing.
        /// </summary>
        public void SMSAttachment(List<SMSAttachment> attachments)
        {
            if (SMSAttachmentEvent != null)
            {
                SMSAttachmentEvent(attachments);
            }
        }

        public void RecordDeleteSMSAttachment(List<SMSAttachment> AttachmentList)
        {
            // The ConfigureTool instance is obtained even when the list is empty.
            ConfigureTool configureTool = ConfigureTool.CreateInstence();
            
            
            if (AttachmentList != null && AttachmentList.Count > 0)
            {


                foreach (SMSAttachment Attachmentitem in AttachmentList)
                {
                    if (Attachmentitem.AttachDetailList != null && Attachmentitem.AttachDetailList.Count > 0)
                    {
                        foreach (AttachDetailModel AttachDetailItem in Attachmentitem.AttachDetailList)
                        {
                            // For each file the copy runs first and the delete entry is recorded
                            // second.
                            configureTool.CopyFileToDevicesDirectory(AttachDetailItem.BackFileName, configureTool.BackupPath, true);
                            CreateConfigFileModel(AttachDetailItem, configureTool);
                        }
                    }


                }
            }

        }

        /// <summary>
        /// Builds a delete entry in the "MediaDomain" domain that pairs the backup file name with
        /// the attachment's full file name, and appends it to the config plist.
        /// </summary>
        private void CreateConfigFileModel(AttachDetailModel AttachDetailItem, ConfigureTool configureTool)
        {
            ConfigFileModel cmodel = new ConfigFileModel();
            cmodel.ExecuteType = Convert.ToInt32(ExecuteType.Delete);
            cmodel.FileName = AttachDetailItem.BackFileName;
            cmodel.DomainName = "MediaDomain";
            cmodel.RealFullName = AttachDetailItem.FileName;
            configureTool.AddContentToConfigPlist(cmodel);

        }


        /// <summary>
        /// A null or empty list returns at once without creating the contact manager.
        /// </summary>
        public void QueryContactDisplayName(List<SMSChatModel> SMSMessageList)
        {
            if (SMSMessageList != null && SMSMessageList.Count > 0)
            {
                CallHistoryContactManage CHM = CallHistoryContactManage.CreateCreateInstence();   //联系人
                // The contact database is read only when the manager's cached contact list is
                // empty, so later calls reuse it; QueryImage still runs on every call.
                if (CHM.tempContacts.Count <= 0)
                {
                    CHM.ReadContactDB();
                }

                //查询头像
                CHM.QueryImage();
               
                foreach (SMSChatModel rowHistory in SMSMessageList)
                {
                    //对象连接联系人，查询联系人信息
                    CHM.MatchContactPersonReturnDisplayName(rowHistory);
                }
            }
        }


        /// <summary>
        /// whereContent is taken as a comma-separated row id list; only the first id is used, so
        /// "12,15,20" returns the subject of the message whose RowId is 12, and "" if there is
        /// none.
        /// </summary>
        public string GetFristMsgSubject(string whereContent, List<MessageModel> RemoveMsgList)
        {
            string Subject = "";
            string rowidStr = "";
            if (whereContent.Contains(","))
            {
               int position= whereContent.IndexOf(",");
               // A comma at position 0 leaves rowidStr empty, so the method returns an empty
               // subject.
               if (position > 0)
               {
                   rowidStr = whereContent.Substring(0, position);
                   
               }
            }
            else
            {
                rowidStr = whereContent;
            }
            if (!string.IsNullOrEmpty(rowidStr))
            {
                try
                {
                    // A first id that is not a number or is outside the int range throws here; the
                    // catch logs it and the empty subject is returned.
                    int rowID = Convert.ToInt32(rowidStr);
                    if (RemoveMsgList != null&& RemoveMsgList.Count>0)
                    {
                        MessageModel msgModel=RemoveMsgList.Find(r => r.RowId == rowID);
                        if (msgModel != null)
                        {
                            Subject = msgModel.Subject;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                }
            }
            return Subject;
           
        }

    }
}
