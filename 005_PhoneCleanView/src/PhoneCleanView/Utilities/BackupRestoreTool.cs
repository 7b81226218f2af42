/*
 * Static helpers for backup folders: recursive deletion that logs errors instead of throwing,
 * reading a backup's device identifiers from its Info.plist, and checking whether a device reports
 * an iOS major version of 5 or lower.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Diagnostics;
using IPhoneConnector;

namespace PhoneCleanView.Utilities
{
    public class BackupRestoreTool
    {
        public static void DeleteBackupFiles(string folderPath)
        {
            // Null, empty or missing paths are ignored; anything else goes to DeleteFolder.
            if (!string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath))
            {
                DeleteFolder(folderPath);
            }
        }

        //Delete Folder
        public static void DeleteFolder(string deleteDirectory)
        {
            if (Directory.Exists(deleteDirectory))
            {
                try
                {
                    // Deletes recursively. Errors such as locked files or denied access are
                    // logged, not thrown, so a failed delete can leave part of the folder behind.
                    Directory.Delete(deleteDirectory, true);
                }
                catch (Exception ex)
                {
                    ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                }
            }
        }

        /// <summary>
        /// 获取当前备份设备的UUID
        /// </summary>
        /// <param name="folderPath">备份路径</param>
        /// <param name="DeviceUUID">Device UUID</param>
        /// <param name="GUID">Device GUID</param>
        private static void GetBackupDeviceUUIDOrGUID(string folderPath,ref string DeviceUUID, ref string GUID)
        {
            // Reads Unique Identifier and GUID from the backup's Info.plist. Each ref value stays
            // unchanged when the file or its key is missing, and a key whose value is null sets it
            // to an empty string. Both values are logged whenever the plist parsed to an object.
            if (!string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath))
            {
                string xmlPath = System.IO.Path.Combine(folderPath, "Info.plist");
                if (File.Exists(xmlPath))
                {
                    object obj = null;
                    try
                    {
                        obj = ToolsHelper.Plist.PListReadWrite.readPlist(xmlPath); 
                    }
                    catch (Exception ex)
                    {
                        ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                    }
                    if (obj != null)
                    {
                        Dictionary<string, object> d = obj as Dictionary<string, object>;
                        if (d != null)
                        {
                            if (d.Count > 0)
                            {
                                if (d.ContainsKey("Unique Identifier"))
                                {
                                    DeviceUUID = d["Unique Identifier"] != null ? d["Unique Identifier"].ToString() : "";
                                }
                                if (d.ContainsKey("GUID"))
                                {
                                    GUID = d["GUID"] != null ? d["GUID"].ToString() : "";
                                }
                            }
                        }
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Device UUID:" + DeviceUUID);
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Device GUID:" + GUID);
                    }
                }
                else
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Info.plist File Not Exist!");
                }
            }
            else
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Backup Device Directory Not Exist!");
            }
        }

        /// <summary>
        /// Iphone设备连接是否是IOS5以下版本
        /// </summary>
        /// <param name="iphone"></param>
        public static bool CheckDeviceIosVersionIsIos5(IPhone iphone)
        {
            // Compares the part before the first dot with 5. For example, 5.1.1 gives 5 and
            // returns true, and 6.0 returns false. An unparsable first part leaves 0 and also
            // returns true. A null phone or an empty version returns false.
            bool isIos5 = false;
            if (iphone == null)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("CheckDeviceIosVersionIsIos5 iPod Object Is Null.");
                return false;
            }
            string productVersion = iphone.ProductVersion;
            if (!string.IsNullOrEmpty(productVersion))
            {
                int majorVersion = 0;
                int.TryParse(productVersion.Split('.')[0], out majorVersion);
                if (majorVersion > 5)
                {
                    isIos5 = false;
                }
                else
                {
                    isIos5 = true;
                }
            }
            return isIos5;
        }
    }
}
