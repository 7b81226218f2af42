/*
 * Resolves per-device configuration paths under the roaming app-data folder and reads and writes
 * ini values in them through the Win32 profile-string wrappers. Binary plists are converted
 * through the connected IPhone and parsed or written with PListReadWrite. One shared plist keeps a
 * record per device serial: ReadRecordLastTimeFile loads or recreates it, and
 * CreateRecordDictionaryAndWritePlist adds an entry and saves the whole dictionary. VerifyAppInfo
 * narrows a scanned app list to apps the device reports, and needs InitAppIconSpringBoard to
 * succeed before display names and icons are fetched and the connection is closed. DeviceAppCaches
 * keeps app lists per device key, and JsonSerializer wraps DataContractJsonSerializer over UTF-8
 * text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Text;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;
using IPhoneConnector;

namespace PhoneCleanDaemon.Utilities
{
    /// <summary>
    /// Every member is static, and the ShellExecute binding and the show-window enum are private to
    /// this class.
    /// </summary>
    public static class ToolsHelpeView
    {
        /// <summary>
        /// Values for ShellExecute's nShowCmd argument; the shown code only passes
        /// SW_SHOWNOACTIVATE, and some names share one value, which C# enums allow.
        /// </summary>
        enum ShowWindowCommands
        {
            /// <summary>
            /// Hides the window and activates another window.
            /// </summary>
            SW_HIDE = 0,
            /// <summary>
            /// Activates and displays a window. If the window is minimized or 
            /// maximized, the system restores it to its original size and position.
            /// An application should specify this flag when displaying the window 
            /// for the first time.
            /// </summary>
            SW_SHOWNORMAL = 1,
            SW_NORMAL = 1,
            /// <summary>
            /// Activates the window and displays it as a minimized window.
            /// </summary>
            SW_SHOWMINIMIZED = 2,
            /// <summary>
            /// Maximizes the specified window.
            /// </summary>
            SW_SHOWMAXIMIZED = 3,
            /// <summary>
            /// Activates the window and displays it as a maximized window.
            /// </summary>       
            SW_MAXIMIZE = 3,
            /// <summary>
            /// Displays a window in its most recent size and position. This value 
            /// is similar to the SW_SHOWNORMAL, except the window is not activated.
            /// </summary>
            SW_SHOWNOACTIVATE = 4,
            /// <summary>
            /// Activates the window and displays it in its current size and position. 
            /// </summary>
            SW_SHOW = 5,
            /// <summary>
            /// Minimizes the specified window and activates the next top-level 
            /// window in the Z order.
            /// </summary>
            SW_MINIMIZE = 6,
            /// <summary>
            /// Displays the window as a minimized window. This value is similar to
            /// the SW_SHOWMINIMIZED, except the window is not activated.
            /// </summary>
            SW_SHOWMINNOACTIVE = 7,
            /// <summary>
            /// Displays the window in its current size and position. This value is 
            /// similar to the SW_SHOW, except the window is not activated.
            /// </summary>
            SW_SHOWNA = 8,
            /// <summary>
            /// Activates and displays the window. If the window is minimized or 
            /// maximized, the system restores it to its original size and position. 
            /// An application should specify this flag when restoring a minimized window.
            /// </summary>
            SW_RESTORE = 9,
            /// <summary>
            /// Sets the show state based on the SW_* value specified in the 
            /// STARTUPINFO structure passed to the CreateProcess function by the 
            /// program that started the application.
            /// </summary>
            SW_SHOWDEFAULT = 10,
            /// <summary>
            /// SW_MAX has the same value as the highest command, SW_SHOWDEFAULT.
            /// </summary>
            SW_MAX = 10
        }        
        /// <summary>
        /// Both callers discard the returned handle value, so their fallbacks react only to
        /// exceptions raised by the call itself.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "ShellExecute")]
        static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation,
           string lpFile, string lpParameters, string lpDirectory, int nShowCmd);

        /// <summary>
        /// Returns true only when exactly one running process has this name; zero matches or two or
        /// more give false.
        /// </summary>
        public static bool ProcessHasBeenlaunched()
        {
            try
            {
                Process[] processs = Process.GetProcesses();
                var AppProcessName = "PhoneClean";
                // ProcessName holds the name without the .exe extension, and == compares it
                // ordinally and case-sensitively.
                var thisProcess = processs.Where(p => p.ProcessName == AppProcessName);                
                if (thisProcess != null && thisProcess.Count() == 1)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("ProcessHasBeenlaunched Exception: {0}", ex.Message));
                // If listing processes throws, the process is reported as launched, so callers act
                // as if it were running.
                return true;
            }  
        }
        /// <summary>
        /// Reads isWifiEnable from the PhoneClean section of the device's WifiConfig.ini and
        /// returns true only when the text parses as boolean true; a missing file or key leaves the
        /// buffer empty and gives false, and text such as "yes" throws inside Convert and also
        /// gives false.
        /// </summary>
        public static bool WifiEnable(string seriaNum)
        {
            bool isenable = false;
            StringBuilder temp = new StringBuilder(2000);
            string AppName = "PhoneClean";
            string rootPath = CommonTools.GetRegisterIniFolderPath();
            string deviceDirPath = Path.Combine(rootPath, seriaNum);
            if (!String.IsNullOrEmpty(deviceDirPath))
            {
                string filepath = Path.Combine(deviceDirPath, "WifiConfig.ini");
                // Replace rewrites every case-sensitive occurrence in the path, so a register
                // folder such as ...\SilentCleanServer\ABC\WifiConfig.ini is read as
                // ...\PhoneClean\ABC\WifiConfig.ini.
                filepath = filepath.Replace("SilentCleanServer", "PhoneClean");
                Win32API.GetPrivateProfileString(AppName, "isWifiEnable", null, temp, 2000, filepath);
                try
                {
                    if (temp.Length > 0)
                    {
                        // Trim strips surrounding whitespace first; Convert.ToBoolean accepts
                        // "True" or "false" in any letter case.
                        isenable = Convert.ToBoolean(temp.ToString().Trim());
                    }
                }
                catch
                {
                    isenable = false;
                }
            }

            return isenable;
        }

        /// <summary>
        /// Builds the device's SilentClean.ini path the same way WifiEnable builds its path,
        /// including the SilentCleanServer-to-PhoneClean rewrite; it neither checks that the file
        /// exists nor creates folders.
        /// </summary>
        public static string GetPhoneCleanItemsConfigPath(string seriaNum)
        {
            var filepath = "";
            string rootPath = CommonTools.GetRegisterIniFolderPath();
            string deviceDirPath = Path.Combine(rootPath, seriaNum);
            if (!String.IsNullOrEmpty(deviceDirPath))
            {
                filepath = Path.Combine(deviceDirPath, "SilentClean.ini");
                filepath = filepath.Replace("SilentCleanServer", "PhoneClean");
            }
            return filepath;
        }
        /// <summary>
        /// Toggles the current user's iTunes DontAutomaticallySyncIPods value: "0" becomes "1", and
        /// any other stored value becomes "0". Nothing is written when the subkey or the value is
        /// absent, and exceptions are only logged.
        /// </summary>
        public static void UpdateiTunesRegistryValue()
        {
            string subKey = @"Software\Apple Computer, Inc.\iTunes\Preferences";
            string keyName = "DontAutomaticallySyncIPods";
            try
            {
                LogMessager.WriteInfo("-------Update iTunes AutomaticallySync Value-------");
                Register reg = new Register(subKey, RegDomain.CurrentUser);
                if (reg.IsSubKeyExist())
                {
                    if (reg.IsRegeditKeyExist(keyName))
                    {
                        var ret = reg.ReadRegeditKey(keyName);
                        // A null read becomes "", which takes the else branch and writes "0".
                        var retNum = ret != null ? ret.ToString() : "";
                        if (retNum == "0")
                        {
                            reg.WriteRegeditKey(keyName, "1");
                        }
                        else
                        {
                            reg.WriteRegeditKey(keyName, "0");
                        }
                    }
                }
                LogMessager.WriteInfo("-------Update iTunes AutomaticallySync Value End-------");
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

        }
        /// <summary>
        /// Every roaming-based path in this class starts from this value, so an empty result makes
        /// those helpers return "" or null.
        /// </summary>
        public static string GetRoamingCatalogue()
        {
            return CommonTools.GetAPPDATAPath();
        }
        /// <summary>
        /// Returns the TempFiles folder under the roaming folder and creates it when missing; an
        /// exception from CreateDirectory is not caught and reaches the caller.
        /// </summary>
        public static string GetTempFolderPath()
        {
            string roamingFolderPath = GetRoamingCatalogue();
            if (!string.IsNullOrEmpty(roamingFolderPath))
            {
                string tempFolderPath = Path.Combine(roamingFolderPath, "TempFiles");
                if (!Directory.Exists(tempFolderPath))
                    Directory.CreateDirectory(tempFolderPath);
                return tempFolderPath;
            }
            else
            {
                LogMessager.WriteInfo("Roaming Catalogue Path Is Null!Error: GetTempFolderPath.");
                return "";
            }
        }

        /// <summary>
        /// Returns the per-device BackupSettingConfig.plist path under calriVioConfig and creates
        /// any missing folders, including parents. Returns "" for an empty serial number or on any
        /// exception.
        /// </summary>
        public static string GetCalrivioBackupSettingConfigPath(string SerialNumber)
        {
            string retString = "";
            try
            {
                string calriVioConfigPath = Path.Combine(ToolsHelpeView.GetRoamingCatalogue(), "calriVioConfig");
                if (!string.IsNullOrEmpty(SerialNumber) && !string.IsNullOrEmpty(calriVioConfigPath))
                {
                    string deviceDirectoryPath = Path.Combine(calriVioConfigPath, SerialNumber);
                    if (!string.IsNullOrEmpty(deviceDirectoryPath))
                    {
                        if (!Directory.Exists(deviceDirectoryPath))
                        {
                            // CreateDirectory also creates calriVioConfig when it is missing.
                            Directory.CreateDirectory(deviceDirectoryPath);
                        }
                        retString = Path.Combine(deviceDirectoryPath, "BackupSettingConfig.plist");
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception, for instance from directory creation, is logged, and the result
                // stays "".
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return retString;
        }

        /// <summary>
        /// Reads the file's bytes, has the device connection convert them with
        /// FormatPlistToXMLData, then parses the result with readPlist. Returns null for a null
        /// iphone, an empty or missing path, a null conversion result, or an exception during
        /// conversion or parsing.
        /// </summary>
        public static object ReadBplistData(string filepath,IPhone iphone)
        {
            object objData = null;
            if (iphone == null)
            {
                return objData;
            }
            if (!String.IsNullOrEmpty(filepath) && File.Exists(filepath))
            {
                // The stream is opened for read-write access, so write permission on the file is
                // needed; exceptions while opening or reading are outside the try and reach the
                // caller.
                FileStream fileStream = new FileStream(filepath, FileMode.Open, FileAccess.ReadWrite);
                BinaryReader reader = new BinaryReader(fileStream);
                // Casting Length to int limits the read to files smaller than 2 GB.
                byte[] buff = reader.ReadBytes((int)fileStream.Length);
                reader.Close();
                fileStream.Close();
                if (iphone != null)
                {
                    try
                    {
                        var binaryBuf = iphone.FormatPlistToXMLData(buff);
                        if (binaryBuf != null)
                        {
                            objData = ToolsHelper.Plist.PListReadWrite.readPlist(binaryBuf);
                        }
                    }
                    catch (Exception ex)
                    {
                        objData = null;
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    }
                }
            }
            return objData;
        }

        /// <summary>
        /// Converts plist bytes with FormatPlistFromXMLData and replaces the file at filepath with
        /// the result. Returns false for a null iphone, null or empty data, or any exception, which
        /// is logged.
        /// </summary>
        public static bool WriteDataToBplist(string filepath,byte[] data,IPhone iphone)
        {
            bool isSuccess = false;
            if (iphone == null)
            {
                return isSuccess;
            }
            if (data == null || data.Length == 0)
            {
                return isSuccess;
            }
            try
            {
                // Conversion runs before the delete, so a conversion exception leaves the existing
                // file untouched, while a failure after the delete leaves no file.
                var writeData = iphone.FormatPlistFromXMLData(data);
                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                }
                FileStream fileStream2 = File.Create(filepath);
                BinaryWriter writer = new BinaryWriter(fileStream2);
                // Write(byte[]) stores the raw bytes with no length prefix; a null conversion
                // result throws here and is reported as false.
                writer.Write(writeData);
                writer.Close();
                fileStream2.Close();
                isSuccess = true;

            }
            catch (Exception ex)
            {
                isSuccess = false;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return isSuccess;
        }

        /// <summary>
        /// Unlike GetCalrivioBackupSettingConfigPath, this returns "" unless calriVioConfig already
        /// exists, and only the device subfolder is created.
        /// </summary>
        public static string GetAppSettingConfigFilePath(string SerialNumber)
        {
            string retString = "";
            try
            {
                string localphoneconfigpath = Path.Combine(ToolsHelpeView.GetRoamingCatalogue(), "calriVioConfig");
                if (Directory.Exists(localphoneconfigpath) && !String.IsNullOrEmpty(SerialNumber))
                {
                    string deviceDirpath = Path.Combine(localphoneconfigpath, SerialNumber);
                    if (!Directory.Exists(deviceDirpath))
                    {
                        // Only the device subfolder is created here; when calriVioConfig is absent
                        // this branch is skipped and "" is returned.
                        Directory.CreateDirectory(deviceDirpath);
                    }
                    retString = Path.Combine(deviceDirpath, "AppSettingConfig.plist");
                }
            }
            catch(Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return retString;
        }
        /// <summary>
        /// Returns the shared device-record dictionary keyed by serial number. A null iphone or a
        /// missing roaming folder gives null. A readable file returns its root cast to a
        /// dictionary. An unreadable or missing file is recreated empty, then written with a fresh
        /// dictionary holding only this device. A readable file that lacks this device gets no
        /// entry here.
        /// </summary>
        public static Dictionary<string, Object> ReadRecordLastTimeFile(IPhone iphone)
        {
            Dictionary<string, Object> RecordDictionary = null;
            if (iphone == null)
            {
                return null;
            }
            string localphoneconfigpath = GetRoamingCatalogue();
            if(!string.IsNullOrEmpty(localphoneconfigpath) && Directory.Exists(localphoneconfigpath))
            {
                string deviceInfoPlistPath = GetSilentCleanDeviceInfoPlistPath();
                if (!string.IsNullOrEmpty(deviceInfoPlistPath) && File.Exists(deviceInfoPlistPath))
                {
                    object objData = null;
                    try
                    {
                        objData = ToolsHelper.Plist.PListReadWrite.readPlist(deviceInfoPlistPath);
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        // The file is deleted on a parse failure; the else branch below deletes it
                        // again, which does nothing once it is gone, and recreates it empty.
                        File.Delete(deviceInfoPlistPath);
                    }
                    if(objData != null)
                    {
                        // as yields null when the plist root is not a Dictionary<string, Object>;
                        // the file is then left as it is and null is returned.
                        RecordDictionary = objData as Dictionary<string, Object>;
                    }
                    else
                    {
                        try
                        {
                            File.Delete(deviceInfoPlistPath);
                            // File.Create returns an open stream; closing it frees the handle so
                            // writeBinary can open the file.
                            File.Create(deviceInfoPlistPath).Close();
                        }
                        catch(Exception ex)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        }
                        // RecordDictionary is still null here, so the helper starts a new
                        // dictionary and any records in the unreadable file are not carried over.
                        RecordDictionary = CreateRecordDictionaryAndWritePlist(iphone, RecordDictionary, deviceInfoPlistPath);
                    }


                }
                else
                {
                    // Exceptions from creating the file here are not caught.
                    File.Create(deviceInfoPlistPath).Close();
                    RecordDictionary = CreateRecordDictionaryAndWritePlist(iphone, RecordDictionary, deviceInfoPlistPath);
                }
            }

            return RecordDictionary;
        }

        /// <summary>
        /// Adds an entry keyed by iphone.SerialNumber, holding device fields and IsDelete=false,
        /// then saves the whole dictionary as a binary plist. An empty input becomes {serial:
        /// {DeviceClass, DeviceName, SerialNumber, IsDelete, capacities}}. The dictionary is
        /// returned even when the write fails and is logged.
        /// </summary>
        private static Dictionary<string, Object> CreateRecordDictionaryAndWritePlist(IPhone iphone,Dictionary<string, Object> RecordDictionary,string filePath)
        {
            if(RecordDictionary == null)
            {
                RecordDictionary = new Dictionary<string, Object>();
            }
            var iphoneInfoDictionary = new Dictionary<string, Object>();
            // Fields are copied as DeviceBaseInfo returns them, so the capacities keep their own
            // numeric type in the plist.
            iphoneInfoDictionary.Add("DeviceClass", iphone.DeviceBaseInfo.DeviceClass);
            iphoneInfoDictionary.Add("DeviceName", iphone.DeviceBaseInfo.DeviceName);
            iphoneInfoDictionary.Add("SerialNumber", iphone.SerialNumber);            
            iphoneInfoDictionary.Add("IsDelete", false);
            iphoneInfoDictionary.Add("TotalDiskCapacity", (iphone.DeviceBaseInfo.TotalDiskCapacity));
            iphoneInfoDictionary.Add("TotalSystemCapacity", (iphone.DeviceBaseInfo.TotalSystemCapacity));
            iphoneInfoDictionary.Add("TotalDataAvailable", (iphone.DeviceBaseInfo.TotalDataAvailable));
            // Add throws ArgumentException when the serial is already a key, and this is outside
            // the try, so callers must remove the existing entry first.
            RecordDictionary.Add(iphone.SerialNumber, iphoneInfoDictionary);
            try
            {
                ToolsHelper.Plist.PListReadWrite.writeBinary(RecordDictionary, filePath);
            }
            catch(Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return RecordDictionary;
        }

        /// <summary>
        /// Refreshes this device's record. For example, a file holding devices A and B and a call
        /// for B removes B, adds a fresh B built from current device info, and keeps A. Nothing
        /// happens when the read returns null or an empty dictionary.
        /// </summary>
        public static void WriteRecordCleanInfoToPlist(IPhone iphone)
        {
            var dic = ReadRecordLastTimeFile(iphone);
            if(dic != null && dic.Count > 0 )
            {
                // The entry is removed first because CreateRecordDictionaryAndWritePlist uses Add,
                // which would throw on a duplicate key.
                if (dic.ContainsKey(iphone.SerialNumber))
                {
                    dic.Remove(iphone.SerialNumber);
                }
                string filepath = GetSilentCleanDeviceInfoPlistPath();
                if (!string.IsNullOrEmpty(filepath) && File.Exists(filepath))
                {
                    // The helper already writes the file once; the delete and writeBinary below
                    // store the same dictionary a second time.
                    dic = CreateRecordDictionaryAndWritePlist(iphone, dic, filepath);
                    try
                    {
                        File.Delete(filepath);
                        ToolsHelper.Plist.PListReadWrite.writeBinary(dic, filepath);
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    }
                }
            }
        }


        /// <summary>
        /// One file for all devices under calriVioConfig. The folder is created but the file is not.
        /// Returns "" when the roaming folder is missing.
        /// </summary>
        private static string GetSilentCleanDeviceInfoPlistPath()
        {
            var filepath = "";
            var roamingpath = GetRoamingCatalogue();
            if (!String.IsNullOrEmpty(roamingpath) && Directory.Exists(roamingpath))
            {
                string localphoneconfigpath = Path.Combine(roamingpath, "calriVioConfig");
                if (!Directory.Exists(localphoneconfigpath))
                {
                    // The folder is created each time the path is asked for, even by callers that
                    // only read.
                    Directory.CreateDirectory(localphoneconfigpath);
                }
                filepath = Path.Combine(localphoneconfigpath, "SilentCleanDeviceInfo.plist");
            }
            return filepath;
        }

        /// <summary>
        /// The device folder sits directly under the roaming folder, not under calriVioConfig, and
        /// is created on each call. serialNumber must not be null, since Path.Combine throws on
        /// null.
        /// </summary>
        public static string GetCleanSizeConfigPath(string serialNumber)
        {
            var filepath = "";
            var roamingpath = GetRoamingCatalogue();
            if (!string.IsNullOrEmpty(roamingpath) && Directory.Exists(roamingpath))
            {
                string deviceDirectory = Path.Combine(roamingpath, serialNumber);
                if (!Directory.Exists(deviceDirectory))
                {
                    Directory.CreateDirectory(deviceDirectory);
                }
                filepath = Path.Combine(deviceDirectory, "CleanSizeConfig.ini");
            }
            return filepath;
        }
        /// <summary>
        /// Reads CleanSize from the SilentCleanServer section of the device's CleanSizeConfig.ini
        /// as a long, so "1048576" gives 1048576. The result is 0 when the path is empty, the file
        /// or key is missing, or the text is not a valid Int64. Resolving the path creates the
        /// device folder even on this read.
        /// </summary>
        public static long GetCleanSize(string seriaNum)
        {
            long size = 0L;
            StringBuilder temp = new StringBuilder(2000);
            string AppName = "SilentCleanServer";
            string filepath = ToolsHelpeView.GetCleanSizeConfigPath(seriaNum);
            if (!String.IsNullOrEmpty(filepath) && File.Exists(filepath))
            {
                Win32API.GetPrivateProfileString(AppName, "CleanSize", null, temp, 2000, filepath);
                try
                {
                    if (temp != null && temp.Length > 0)
                    {
                        size = Convert.ToInt64(temp.ToString());
                    }
                }
                catch
                {
                    size = 0L;
                }
            }
            return size;
        }

        /// <summary>
        /// Stores dateTime under key iniName as whole seconds since the epoch used by
        /// GetTimeStampFromDate; a time one day after that epoch is written as "86400". Exceptions
        /// from the write are only logged.
        /// </summary>
        public static void WriteCDate(string seriaNum, string iniName, DateTime dateTime)
        {
            string appName = "SilentCleanServer";
            uint dt = GetTimeStampFromDate(dateTime);            
            string filepath = ToolsHelpeView.GetCleanSizeConfigPath(seriaNum);
            if (!string.IsNullOrEmpty(filepath))
            {
                try
                {
                    Win32API.WritePrivateProfileString(appName, iniName, dt.ToString(), filepath);
                }
                catch
                {
                    LogMessager.WriteInfo("record silent time error.");
                }
            }
        }

        /// <summary>
        /// Reverse of WriteCDate: parses the stored decimal text as a uint and converts it back to
        /// a date. Returns null when the path is empty, the file or key is missing, or parsing
        /// fails, for example on negative text or text above 4294967295.
        /// </summary>
        public static DateTime? GetCDate(string seriaNum, string iniName)
        {
            DateTime? dt = null;
            string AppName = "SilentCleanServer";
            string filepath = GetCleanSizeConfigPath(seriaNum);            
            if (!String.IsNullOrEmpty(filepath) && File.Exists(filepath))
            {
                try
                {
                    StringBuilder temp = new StringBuilder(2000);
                    Win32API.GetPrivateProfileString(AppName, iniName, null, temp, 2000, filepath);
                    if (temp.Length > 0)
                    {
                        uint dateTimeNumber = Convert.ToUInt32(temp.ToString());
                        dt = GetDateTimeFromTimeStamp(dateTimeNumber);                        
                    }
                }
                catch
                {
                    dt = null;
                    LogMessager.WriteInfo("record silent time error.");
                }
            }
            return dt;
        }
        


        /// <summary>
        /// Writes any string under iniName in the same section and file as CleanSize and the dates,
        /// so all these keys share one namespace per device.
        /// </summary>
        public static void WritIniConfigValue(string seriaNum, string iniName, string writeVal)
        {
            string appName = "SilentCleanServer";
            string filepath = GetCleanSizeConfigPath(seriaNum);
            if (!string.IsNullOrEmpty(filepath))
            {
                try
                {
                    Win32API.WritePrivateProfileString(appName, iniName, writeVal, filepath);
                }
                catch
                {
                    LogMessager.WriteInfo("record silent time error.");
                }
            }
        }
        /// <summary>
        /// Returns null when the file is missing, but "" when the file exists and the key does not,
        /// because the empty buffer is converted to a string.
        /// </summary>
        public static string GetIniConfigValue(string seriaNum, string iniName)
        {
            string desval = null;
            string AppName = "SilentCleanServer";
            string filepath = GetCleanSizeConfigPath(seriaNum);
            if (!String.IsNullOrEmpty(filepath) && File.Exists(filepath))
            {
                try
                {
                    StringBuilder temp = new StringBuilder(2000);
                    Win32API.GetPrivateProfileString(AppName, iniName, null, temp, 2000, filepath);
                    desval = temp.ToString();
                }
                catch
                {
                    desval = null;
                }
            }
            return desval;
        }
        /// <summary>
        /// Treats timestamp as seconds after the epoch; the largest uint, 4294967295 s, lands about
        /// 136 years after it, and the result has DateTimeKind.Unspecified.
        /// </summary>
        public static DateTime GetDateTimeFromTimeStamp(uint timestamp)
        {
            DateTime startTime = new DateTime(1904, 1, 1);
            return startTime.AddSeconds(timestamp);
        }
        public static uint GetTimeStampFromDate(DateTime date)
        {
            DateTime startTime = new DateTime(1904, 1, 1);
            // Ticks are subtracted directly, so a date's Kind is ignored and local and UTC values
            // are stored as given.
            TimeSpan ts = new TimeSpan(date.Ticks - startTime.Ticks);

            // The cast drops fractional seconds: 1.9 s after the epoch gives 1. Only dates from
            // the epoch up to about 136 years later round-trip through GetDateTimeFromTimeStamp.
            uint timestamp = (uint)ts.TotalSeconds;
            return timestamp;
        }

        /// <summary>
        /// Deletes a folder depth-first: each file is deleted on its own, other entries are
        /// recursed into, then the folder itself is removed non-recursively. Every failure is
        /// logged and skipped, so a locked file keeps its parent folders, and their
        /// Directory.Delete calls then fail and are logged. A missing folder does nothing.
        /// </summary>
        public static void DeleteFolder(string deleteDirectory)
        {
            if (Directory.Exists(deleteDirectory))
            {
                string[] strs = null ;
                try
                {
                    strs = Directory.GetFileSystemEntries(deleteDirectory);
                }
                catch
                {
                    // A listing failure is treated as an empty folder, and the folder delete below
                    // is still tried.
                    strs = null;
                }
                if (strs != null && strs.Length > 0)
                {
                    foreach (var temp in strs)
                    {
                        if (File.Exists(temp))
                        {
                            try
                            {
                                File.Delete(temp);
                            }
                            catch (Exception ex)
                            {
                                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                                            ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                            }

                        }
                        else
                        {
                            // Any entry that is not a file is treated as a subfolder.
                            DeleteFolder(temp);
                        }
                    }
                }
                try
                {
                    Directory.Delete(deleteDirectory);
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                                ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
            }
        }

        /// <summary>
        /// Opens url with the shell's open verb without activating a window; only when that call
        /// throws does it try Process.Start(url). A null or empty url is ignored, and failures of
        /// both attempts are logged.
        /// </summary>
        public static void OpenURL_shellMethod(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                bool openFailed = true;
                try
                {
                    ShellExecute(IntPtr.Zero, "open", url, null, null, (int)ShowWindowCommands.SW_SHOWNOACTIVATE);
                    openFailed = false;
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                                ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
                if (openFailed)
                {
                    try
                    {
                        Process.Start(url);
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                                    ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    }
                }
            }
        }
        /// <summary>
        /// Runs Path with parms through ShellExecute, with winIntPtr as the owner window. When that
        /// throws, Process.Start(Path) runs without parms, and any exception from that fallback
        /// reaches the caller.
        /// </summary>
        public static void Open_DriverInstall(IntPtr winIntPtr,string Path,string parms)
        {
            try
            {
                ShellExecute(winIntPtr, "open", Path, parms, null, (int)ShowWindowCommands.SW_SHOWNOACTIVATE);
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                            ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                System.Diagnostics.Process.Start(Path);
            }
        }
    }
    /// <summary>
    /// These are public mutable static fields, so an assignment anywhere changes the value seen by
    /// every reader.
    /// </summary>
    public static class ScanItemFontColor
    {
        public static string DefaultColor = "#000000";
        public static string HoverColor = "#2092c5";
        public static string DisabledColor = "#FFC4C4C4";
    }
    /// <summary>
    /// Checks scanned apps against the connected device, filling in icons and device display names.
    /// The display-name map is refreshed on each pass.
    /// </summary>
    public class VerifyAppInfo
    {
        private IPhone _iphone;
        /// <summary>
        /// Stays null until the first pass and holds the last map GetAppKeyAndDisplayName returned.
        /// </summary>
        private Dictionary<string, string> _deviceDisplayAppDict;
        public VerifyAppInfo(IPhone iphone)
        {
            _iphone = iphone;
        }

        /// <summary>
        /// Any exception is logged and gives null, while a pass with no matches gives an empty
        /// list, so callers can tell the two apart.
        /// </summary>
        public List<PhoneCleanDaemon.Model.ApplicationEntry> StartVerifyApp(List<PhoneCleanDaemon.Model.ApplicationEntry> scanAppList)
        {
            List<PhoneCleanDaemon.Model.ApplicationEntry> ret = null;
            try
            {
                ret = CheckScanUserAppIsExistDevice(scanAppList);
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                            ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                ret = null;

            }
            return ret;
        }
        /// <summary>
        /// The device is queried only when the list is non-empty and InitAppIconSpringBoard returns
        /// true; otherwise an empty list comes back. Items with the key com.apple.iBooks are always
        /// dropped. CloseAppIconconnect runs only when the loop completes without an exception.
        /// </summary>
        private List<PhoneCleanDaemon.Model.ApplicationEntry> CheckScanUserAppIsExistDevice(List<PhoneCleanDaemon.Model.ApplicationEntry> scanAppList)
        {
            List<PhoneCleanDaemon.Model.ApplicationEntry> retList = new List<PhoneCleanDaemon.Model.ApplicationEntry>();
            if (scanAppList != null && scanAppList.Count > 0 && _iphone.InitAppIconSpringBoard() == true)
            { 
                _deviceDisplayAppDict = _iphone.GetAppKeyAndDisplayName();
                foreach (var item in scanAppList)
                {
                    if (item.AppKey == "com.apple.iBooks")
                    {
                        continue;
                    }
                    CheckAppKeyIsExistAndToScanList(retList, item);
                }
                _iphone.CloseAppIconconnect();
            }
            return retList;
        }
        /// <summary>
        /// The icon is fetched and attached before the membership check, so items that are dropped
        /// still had their icons requested. With a null or empty name map every item is kept under
        /// its scanned name. Otherwise only items whose AppKey is a key in the map are kept,
        /// renamed in place: with map {"com.a.x": "X"}, items x and y leave only x, named "X".
        /// </summary>
        private void CheckAppKeyIsExistAndToScanList(List<PhoneCleanDaemon.Model.ApplicationEntry> CheckAppList, PhoneCleanDaemon.Model.ApplicationEntry item)
        {
            var iconData = GetAppIconData(item.AppKey);
            if(iconData != null && iconData.LongCount() > 0)
            {
                item.AppIcon = iconData;
            }
            if (_deviceDisplayAppDict == null || _deviceDisplayAppDict.Count == 0)
            {
                CheckAppList.Add(item);
                return;
            }
            if (_deviceDisplayAppDict.ContainsKey(item.AppKey))
            {
                item.AppName = _deviceDisplayAppDict[item.AppKey];
                CheckAppList.Add(item);
            }
        }

        /// <summary>
        /// Asks the device for the icon twice at most, retrying once when the first result is null
        /// or empty; an exception is logged and gives null.
        /// </summary>
        private byte[] GetAppIconData(string AppKey)
        {
            byte[] iconData = null;
            try
            {
                iconData = _iphone.GetAppIconDatas(AppKey);
                if (iconData == null || iconData.LongCount() ==0)
                {
                    iconData = _iphone.GetAppIconDatas(AppKey);
                }
            }
            catch(Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                            ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                iconData = null;
            }
            return iconData;
        }
    }
}

namespace PhoneCleanDaemon.ToolHelper
{
    /// <summary>
    /// A single shared cache of scanned app lists per device key, created by getInstence on its
    /// first call and returned on later calls.
    /// </summary>
    public class DeviceAppCaches
    {
        private static DeviceAppCaches _instence;
        public static DeviceAppCaches getInstence()
        {
            if (_instence == null)
            {
                _instence = new DeviceAppCaches();
                return _instence;
            }
            else
            {
                return _instence;
            }
        }

        /// <summary>
        /// Keys use the default string comparer, which is ordinal and case-sensitive; a null key
        /// throws in ContainsKey.
        /// </summary>
        private Dictionary<string, List<PhoneCleanDaemon.Model.ApplicationEntry>> _cachesApps = new Dictionary<string, List<PhoneCleanDaemon.Model.ApplicationEntry>>();

        public Dictionary<string, List<PhoneCleanDaemon.Model.ApplicationEntry>> CachesApps
        {
            get { return _cachesApps; }
            // Assigning the property replaces the whole map, and later Add, Remove and Find calls
            // work on the new one.
            set { _cachesApps = value; }
        }
        /// <summary>
        /// Adds or overwrites the entry and stores the caller's list reference, so later changes to
        /// that list show through FindAppEntry.
        /// </summary>
        public void AddAppEntry(string deviceKey, List<PhoneCleanDaemon.Model.ApplicationEntry> AppList)
        {
            if (!CachesApps.ContainsKey(deviceKey))
            {
                CachesApps.Add(deviceKey, AppList);
            }
            else
            {
                CachesApps[deviceKey] = AppList;
            }
        }
        public void RemoveAppEntry(string deviceKey)
        {
            if (CachesApps.ContainsKey(deviceKey))
            {
                CachesApps.Remove(deviceKey);
            }
        }
        /// <summary>
        /// Returns the stored list instance, or null when the key is absent.
        /// </summary>
        public List<PhoneCleanDaemon.Model.ApplicationEntry> FindAppEntry(string deviceKey)
        {
            if (CachesApps.ContainsKey(deviceKey))
            {
                return CachesApps[deviceKey];
            }
            else
            {
                return null;
            }
        }
    }
    /// <summary>
    /// Converts between JSON text and objects with DataContractJsonSerializer, encoding and
    /// decoding the text as UTF-8.
    /// </summary>
    public class JsonSerializer
    {
        /// <summary>
        /// Any failure, such as a null string, malformed JSON or a type mismatch, returns
        /// default(T), so a failure cannot be told apart from JSON that really holds the default
        /// value.
        /// </summary>
        public static T Parse<T>(string jsonString)
        {
            try
            {
                using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
                {
                    return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(ms);
                }
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Serializes by the object's runtime type and catches nothing; a null jsonObject throws at
        /// GetType.
        /// </summary>
        public static string Stringify(object jsonObject)
        {
            using (var ms = new MemoryStream())
            {
                new DataContractJsonSerializer(jsonObject.GetType()).WriteObject(ms, jsonObject);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }
    }
}
