/*
 * Picks the SMS database handler for a device and exports chats as text files. CreateSMSDBClass
 * compares the device's product version with 6.0 to choose between the two handler classes.
 * ExportSMSDataContent builds an SMS folder with one subfolder per chat, each holding message.txt
 * and an Attachment folder, and WriteInMessageTxt appends the chat's messages to that file and
 * copies attachment backups beside it. IsInsideFolder checks each chat folder and attachment path
 * built from stored names so output stays below the export folders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IPhoneConnector;
using System.Windows;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using System.IO;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB
{
    public static class SMSHelperClass
    {
        public   static SMSDBAbstract CreateSMSDBClass(IPhone iphone,string deviceUUID,string dbPath)
        {
            SMSDBAbstract sMSDB=null;

            // System.Version compares component by component, so "10.3" counts as newer than "6.0"
            // and "5.1.1" as older; a string with a single component such as "7" makes this
            // constructor throw.
            Version deviceVerion = new Version(iphone.DeviceBaseInfo.ProductVersion);
            Version iosVersion6 = new Version("6.0");
            if (deviceVerion >= iosVersion6)
            {
                sMSDB = new SMSDataBase_6( iphone, deviceUUID,dbPath);
            }
            else
            {
                sMSDB = new SMSDataBase_5(iphone, deviceUUID,dbPath);
            }
            return sMSDB;

        }

        public static void ExportSMSDataContent(string ExportPath, List<SMSChatModel> Smschatlist)
        {
            string rootPath = Path.Combine(ExportPath, "SMS");
            if (!Directory.Exists(rootPath))
            {
                Directory.CreateDirectory(rootPath);
            }
            foreach (SMSChatModel Chatitem in Smschatlist)
            {
                StringBuilder builder = new StringBuilder();
                builder.Append(Chatitem.ChatIdentifier);
                string directory = Path.Combine(rootPath, builder.ToString());
                // A chat identifier such as "..\other" or an absolute path would resolve outside
                // the SMS folder; such chats are logged and skipped.
                if (!IsInsideFolder(rootPath, directory))
                {
                    LogMessager.Write(string.Format("Skipped export of chat with invalid identifier:{0}", Chatitem.ChatIdentifier), LogMessager.LogMessageType.ERROR);
                    continue;
                }
                // CreateFile ensures the chat folder and its message.txt exist; running the export
                // again appends to the same file.
                string recordPath=CreateFile(directory);

                string attachdir = Path.Combine(directory, "Attachment");
                if (!Directory.Exists(attachdir))
                {
                    Directory.CreateDirectory(attachdir);
                }
                WriteInMessageTxt(Chatitem, recordPath, attachdir);
            }
        }

        static void WriteInMessageTxt(SMSChatModel ChatItem, string RecordPath, string attachfolder)
        {
            // A chat with no messages writes nothing, leaving message.txt as it was.
            if (ChatItem.MsgModelList != null && ChatItem.MsgModelList.Count > 0)
            {

                // The writer opens in append mode, and each export run starts with a separator
                // line carrying the current time.
                StreamWriter sw = new StreamWriter(RecordPath, true);
                sw.WriteLine("--------------------------------" + DateTime.Now.ToString() + "--------------------------------");//写时间
                foreach (MessageModel item in ChatItem.MsgModelList)
                {
                    string ReviceType = "";
                    // Messages marked as read get the "from" header and all others the "Send to"
                    // header, both naming the chat identifier.
                    if (item.IsRead)
                    {
                        ReviceType = "from \"{0}\" message, Date:{1}";
                    }
                    else
                    {
                        ReviceType = "Send to \"{0}\" message, Date:{1}";
                    }
                    //写title
                    sw.WriteLine(string.Format(ReviceType, ChatItem.ChatIdentifier, item.MsgDateText));
                    //写信息
                    sw.WriteLine(item.MsgText);

                    //写附件

                    if (item.AttachmentList != null && item.AttachmentList.Count > 0)
                    {
                        StringBuilder builder = new StringBuilder();
                        foreach (SMSAttachment AttachModelitem in item.AttachmentList)
                        {
                            if (AttachModelitem.AttachDetailList != null && AttachModelitem.AttachDetailList.Count > 0)
                            {
                                foreach (AttachDetailModel AttachDetailItem in AttachModelitem.AttachDetailList)
                                {
                                    // Every file name is listed, including those whose backup is
                                    // missing or whose target path is rejected below.
                                    builder.Append(AttachDetailItem.FileName);
                                    builder.Append(", ");
                                    if (File.Exists(AttachDetailItem.BackUpFilePath))
                                    {
                                        // Only the file name part of the stored name is used, so
                                        // directory parts never reach the Attachment folder.
                                        string attachFilePath = Path.Combine(attachfolder, Path.GetFileName(AttachDetailItem.FileName));
                                        if (!IsInsideFolder(attachfolder, attachFilePath))
                                        {
                                            continue;
                                        }
                                        // An existing copy with the same name is deleted first
                                        // because File.Copy without overwrite would throw.
                                        if (File.Exists(attachFilePath))
                                        {
                                            File.Delete(attachFilePath);

                                        }
                                        File.Copy(AttachDetailItem.BackUpFilePath, attachFilePath);

                                    }

                                }
                            }

                        }
                        string abstractPath = builder.ToString();
                        if (!string.IsNullOrEmpty(abstractPath))
                        {
                            // Removes the comma of the trailing ", ", so "a.jpg, b.png, " becomes
                            // "a.jpg, b.png " with one trailing space.
                            abstractPath = abstractPath.Remove(abstractPath.Length - 2, 1);
                        }
                        sw.WriteLine("Attachment: " + abstractPath);
                    }

                    // Two blank lines separate one message from the next.
                    sw.WriteLine(" ");
                    sw.WriteLine(" ");
                }
                sw.Close();
            }
            
        }

        /// <summary>
        /// Returns true only for paths strictly below baseFolder, compared case-insensitively after
        /// full-path normalization.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // Ending the base with exactly one separator stops a sibling such as C:\out\SMS2 from
            // matching C:\out\SMS.
            string basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            // The length check rejects the base folder itself, and a path such as C:\out\SMS\..\x
            // normalizes to C:\out\x and fails the prefix test.
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) && fullPath.Length > basePath.Length;
        }

        static string CreateFile(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            path =Path.Combine(path, "message.txt");

            if (!File.Exists(path))
            {
                // The handle from File.Create is closed right away so the StreamWriter in
                // WriteInMessageTxt can open the file afterwards.
                File.Create(path).Close();
            }
            return path;
        }

    }
}
