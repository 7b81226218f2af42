/*
 * Static helpers that build and create folders under the roaming application-data path and the
 * system temp path, format byte sizes, durations and dates for display, check registry entries and
 * file signatures for device-support components, query a connected IPhone, and keep small binary
 * plists for backup settings and per-serial last scan, clean and backup records. The plist code
 * pairs a path helper, a reader that rebuilds a missing or unreadable file with defaults, and a
 * writer that edits the read dictionary, deletes the file and writes it again. Many failures are
 * logged through LogMessager and returned as empty strings, null, zero or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Management;
using System.Diagnostics;

using ToolsHelper.RegisterInfo;
using ToolsHelper.Plist;
using ToolsHelper.Tool;
using ToolsHelper.NameTransform;
using ToolsHelper.SysLog;
using PhoneCleanView.ViewModel.Control.Setting;
using PhoneCleanView.ViewModel.Windows;
using PhoneCleanView.View.Windows;
using IPhoneConnector;

namespace PhoneCleanView.Utilities
{
    /// <summary>
    /// View辅助类
    /// </summary>
    public static class ToolsHelperView
    {
        private const long limitSize = 524288000;

        #region PlatInvoke函数定义
        /// <summary>
        /// Raw shell32 entry point, reached only from OpenWebPage, which passes the "open" verb and
        /// a URL. Its IntPtr return value is not inspected anywhere in this class, so a shell error
        /// that is reported as a return code rather than an exception goes unnoticed by callers.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "ShellExecute")]
        private static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, int nShowCmd);
        #endregion

        #region sam common helper
        /// <summary>
        /// 查询APP数据文件存放路径
        /// </summary>
        /// <returns></returns>
        public static string GetRoamingCatalogue()
        {
            //获取不到配置文件存放路径,返回空
            return CommonTools.GetAPPDATAPath();
        }

        /// <summary>
        /// 获取软件工作目录
        /// </summary>
        /// <returns></returns>
        public static string GetStartupPath()
        {
            string WorkPath = "";
            // Two sources are tried in order. The WinForms startup path comes first. If reading it
            // throws, or if it yields an empty string, the AppDomain base directory is used
            // instead. The result is therefore an empty string only when both sources fail or both
            // come back empty, and each failure is logged separately.
            try
            {
                WorkPath = System.Windows.Forms.Application.StartupPath;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Application.StartupPath Exception:" + ex.Message);
            }

            // An exception in the first attempt leaves WorkPath at its initial empty string, so
            // this fallback covers both the thrown case and the case where the first source
            // returned an empty value.
            if (string.IsNullOrEmpty(WorkPath))
            {
                try
                {
                    WorkPath = AppDomain.CurrentDomain.BaseDirectory;
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("AppDomain.CurrentDomain.BaseDirectory Exception:" + ex.Message);
                }
            }
            return WorkPath;
        }

        /// <summary>
        /// Returns &lt;roaming&gt;\TempFiles and creates the folder on demand. It returns an empty
        /// string, and creates nothing, when the roaming path is null or empty. CreateDirectory is
        /// not wrapped in a try, so a permission or I/O failure propagates to the caller.
        /// </summary>
        public static string GetTempFolderPath()
        {
            string TempFileFolderPath = CommonTools.GetAPPDATAPath();
            if (string.IsNullOrEmpty(TempFileFolderPath))
            {
                LogMessager.WriteInfo("Roaming Catalogue Path Is Null!Error: GetTempFolderPath.");
                return "";
            }

            TempFileFolderPath = System.IO.Path.Combine(TempFileFolderPath, "TempFiles");
            if (!System.IO.Directory.Exists(TempFileFolderPath))
                System.IO.Directory.CreateDirectory(TempFileFolderPath);

            return TempFileFolderPath;
        }

        /// <summary>
        /// 程序运行过程中,删除系统系统temp目录下创建的文件夹及文件
        /// </summary>
        public static void ClearTempFolder()
        {
            // Any exception from the recursive delete, such as a file still open in another
            // process, is swallowed, so this call does not throw and a partial delete can leave
            // some files behind. The folder removed here differs from the Temp\calriVio tree that
            // CreateLargeDataTempForder builds; that tree is not touched by this method.
            try
            {
                // Only the "calriVio Temp" subfolder under the system temp path is removed, never
                // the temp root itself.
                string TemoFilesPath = System.IO.Path.GetTempPath();
                if (!string.IsNullOrEmpty(TemoFilesPath))
                {
                    TemoFilesPath = Path.Combine(TemoFilesPath, "calriVio Temp");
                    if (System.IO.Directory.Exists(TemoFilesPath))
                    {
                        System.IO.Directory.Delete(TemoFilesPath, true);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 创建路径连接后的大视频文件存放路径
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <param name="folderName"></param>
        public static string CreateLargeDataTempForder(string serialNumber, string folderName)
        {
            // A null or empty serial number returns null rather than an empty string, so callers
            // must null-check the result. A missing folder name is replaced by the local time in
            // yyyyMMddHHmmss form. For example, a call made at 14:05:09 produces a name ending in
            // 140509.
            if (string.IsNullOrEmpty(serialNumber))
                return null;
            if (string.IsNullOrEmpty(folderName))
                folderName = DateTime.Now.ToString("yyyyMMddHHmmss");

            //TEMP
            string folderPath = System.IO.Path.GetTempPath();

            //Temp/calriVio
            folderPath = Path.Combine(folderPath, "calriVio");
            // Each level is created in turn: Temp/calriVio/AppName/serial/folderName. An existing
            // folder is reused and its contents are left as they are.
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            //Temp/calriVio/PhoneClean
            folderPath = Path.Combine(folderPath, ProgramContains.AppName);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            //Temp/calriVio/PhoneClean/SerialNumber
            folderPath = Path.Combine(folderPath, serialNumber);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            //Temp/calriVio/PhoneClean/SerialNumber/TimePoint
            folderPath = Path.Combine(folderPath, folderName);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            // The innermost folder is returned. None of the CreateDirectory calls are guarded, so
            // invalid path characters in serialNumber or folderName throw to the caller instead of
            // producing a null or empty result.
            return folderPath;
        }
        
        /// <summary>
        /// 验证是否是大视频文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="fileSize">文件大小</param>
        /// <returns></returns>
        public static bool VerifyFileIsLargeVideo(string filePath, long fileSize)
        {
            bool result = false;
            // The extension, including its leading dot, is lower-cased before being matched
            // against the FileExtension constants. A null filePath makes GetExtension return null,
            // and the ToLower call then throws a NullReferenceException.
            string fileExtension = System.IO.Path.GetExtension(filePath).ToLower();
            // GetLargeVideoSize returns 0. Because the test below is a strict greater-than, any
            // file with one of the listed video extensions and a positive size counts as large.
            // For example, a 1-byte .mp4 returns true, while a 0-byte .mp4 returns false.
            long limitValue = GetLargeVideoSize();
            switch (fileExtension)
            {
                // The audio extensions are listed explicitly, but they give the same false result
                // as the default branch. Every extension that is not matched here or in the video
                // group is never classified as large.
                case FileExtension.Mp3:
                case FileExtension.M4a:
                    result = false;
                    break;

                case FileExtension.Mov:
                case FileExtension.MP4:
                case FileExtension.M4v:
                case FileExtension.M4p:
                    if (fileSize > limitValue)
                        result = true;
                    else
                        result = false;
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }

        /// <summary>
        /// 收集标题显示
        /// </summary>
        /// <returns></returns>
        public static string GetWindowTitle()
        {
            // IsFreeProduct is checked before IsRegister. A free product therefore shows the plain
            // title even when IsRegister is false. Only a product that is neither free nor
            // registered gets the " - Unregistered" suffix appended to ProgramContains.AppTitle.
            SoftwareInfo si = SoftwareInfo.getInstence();
            if (si.IsFreeProduct)
            {
                return ProgramContains.AppTitle;
            }
            else if (si.IsRegister)
            {
                return ProgramContains.AppTitle;
            }
            else
            {
                return ProgramContains.AppTitle + " - Unregistered";
            }
        }

        /// <summary>
        /// Turns a timestamp into a short label for display. It returns the localized IMB_Day_1 or
        /// IMB_Day_2 text when the calendar day matches today or yesterday. It returns the English
        /// DayOfWeek enum name when the timestamp is less than seven days old, and otherwise the
        /// short date in the current culture.
        /// </summary>
        public static string VerifyTime(DateTime verifyTime)
        {
            DateTime nowDateTime = DateTime.Now;
            // The offset is now minus verifyTime in ticks. A verifyTime in the future therefore
            // gives a negative offset, which passes the under-seven-days test and produces a
            // weekday name unless the day itself matches today.
            TimeSpan span = new TimeSpan(nowDateTime.Ticks - verifyTime.Ticks);
            double offsetSecond = span.TotalSeconds;
            string resultString = "";

            // Days are compared as two-digit-year "yy-MM-dd" strings, which ignores the time of
            // day. Yesterday is detected by adding one day to verifyTime and comparing the result
            // with today, so 23:59 yesterday still counts as yesterday. For the weekday case, 3
            // days and 2 hours ago is 266400 seconds, which is below 7*24*3600 = 604800, so the
            // weekday name is returned.
            if (nowDateTime.ToString("yy-MM-dd").Equals(verifyTime.ToString("yy-MM-dd")))
                resultString = LangResManager.GetResourceValue("IMB_Day_1");//Today
            else if (nowDateTime.ToString("yy-MM-dd").Equals(verifyTime.AddDays(1).ToString("yy-MM-dd")))
                resultString = LangResManager.GetResourceValue("IMB_Day_2");//Yesterday
            else if (offsetSecond < 7 * 24 * 3600)
                resultString = verifyTime.DayOfWeek.ToString();
            else
                resultString = verifyTime.ToShortDateString();
            return resultString;
        }

        /// <summary>
        /// Wraps SizeConvert with two decimals. A "-" result, which SizeConvert gives for zero,
        /// negative sizes other than -1, or a formatting failure, is mapped to "0" followed by the
        /// IMB_Unit_1 text. A size of -1 already comes back from SizeConvert as a bare "0" with no
        /// unit, and that value is passed through unchanged.
        /// </summary>
        public static string GetConvertSizeText(long totalSize)
        {
            //get convert size
            string sizeConvert = ToolsHelperView.SizeConvert(totalSize, 2);

            //size 0
            if (sizeConvert == "-")
            {
                sizeConvert = "0" + " " + LangResManager.GetResourceValue("IMB_Unit_1");
            }
            return sizeConvert;
        }

        /// <summary>
        /// 获取一个时间的字符串
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public static string GetTimeString(long seconds)
        {
            // Values above 1000 are divided by 1000 with integer truncation, so 1001 becomes 1 and
            // 125500 becomes 125. Values of 1000 or less are used as a seconds count as they are.
            if (seconds > 1000)
            {
                seconds /= 1000;
            }
            //分钟数
            long min = seconds / 60;
            //总时数
            long hours = min / 60;
            min = min - hours * 60;
            //秒数
            seconds = seconds - (min * 60) - (hours * 3600);
            String ta = "";
            // The hours field appears only when it is non-zero. The minutes field always appears,
            // because a zero minute count is written as "00:" by the check that follows. So 3725
            // gives "01:02:05", 125 gives "02:05", and 45 gives "00:45". The ':' inside the
            // numeric format is emitted literally after the two-digit number.
            if (hours != 0)
                ta += hours.ToString("00:");
            if (min != 0)
                ta += min.ToString("00:");
            if (min == 0) ta += ("00:");

            ta += seconds.ToString("00");
            return ta;
        }

        /// <summary>
        /// Formats a byte count with a unit suffix taken from the language resources IMB_Unit_1 to
        /// IMB_Unit_5. The key is chosen by magnitude, stepping by 1024. A size of -1 returns "0"
        /// with no unit. Zero and other negative sizes return "-" with no unit.
        /// </summary>
        public static string SizeConvert(long fileSize, int decimalPoints = 2)
        {
            string resultValue = "";
            string compileFlag = "";
            if (fileSize > 0)
            {
                try
                {
                    // Math.Round gets one more digit than requested, but the "F2" format then
                    // prints exactly two decimals. The decimalPoints argument therefore only
                    // changes the rounding step. For example, 1536 bytes gives dk = 1.5, which
                    // stays 1.5 after rounding and prints as "1.50" with the IMB_Unit_2 text.
                    decimalPoints = decimalPoints + 1;
                    double dm = fileSize / (1024.0 * 1024);
                    double dk = fileSize / 1024.0;
                    // The tests run from bytes to the largest unit, then down, and each one is
                    // strict. Exact powers of 1024 therefore stay in the smaller unit. For
                    // example, 1024 bytes gives dk = 1 and "1.00" with IMB_Unit_2, while exactly
                    // 1048576 bytes has dk = 1024, which is not above 1024, so it prints "1024.00"
                    // with IMB_Unit_2.
                    if (fileSize < 1024)
                    {
                        resultValue = fileSize.ToString();
                        compileFlag = " " + LangResManager.GetResourceValue("IMB_Unit_1");
                    }
                    else if (dm > 1024)
                    {
                        double dg = fileSize / (1024.0 * 1024 * 1024);
                        // A value already above 1024 in the IMB_Unit_4 magnitude is divided once
                        // more and labelled with IMB_Unit_5. No further scaling happens beyond
                        // that, so very large sizes print as big numbers in the IMB_Unit_5 unit.
                        if (dg > 1024)
                        {
                            dg = dg / 1024;
                            compileFlag = " " + LangResManager.GetResourceValue("IMB_Unit_5");
                        }
                        else
                        {
                            compileFlag = " " + LangResManager.GetResourceValue("IMB_Unit_4");
                        }
                        resultValue = string.Format("{0:F2}", (Math.Round(dg, decimalPoints)));
                    }
                    else if (dk > 1024)
                    {
                        resultValue = string.Format("{0:F2}", (Math.Round(dm, decimalPoints)));
                        compileFlag = " " + LangResManager.GetResourceValue("IMB_Unit_3");
                    }
                    else
                    {
                        resultValue = string.Format("{0:F2}", (Math.Round(dk, decimalPoints)));
                        compileFlag = " " + LangResManager.GetResourceValue("IMB_Unit_2");
                    }
                }
                catch
                {
                    // A failure in the resource lookup or in formatting turns into "-" with no
                    // unit. GetConvertSizeText then shows that result the same way as a zero size.
                    resultValue = "-";
                    compileFlag = "";
                }
            }
            else if (fileSize == -1)
            {
                resultValue = "0";
            }
            else
            {
                resultValue = "-";
                compileFlag = "";
            }
            return resultValue + compileFlag;
        }

        /// <summary>
        /// Returns true only when three stages pass in order. First, an install directory read from
        /// the 32-bit registry key, or otherwise from the 64-bit key, must contain the core library
        /// file. Second, both DLL paths must be readable from either registry view. Third, all
        /// three files must pass CommonTools.GetNameOfSigner against the expected signer name. Each
        /// stage runs only after the previous one succeeds, and the final result is logged.
        /// </summary>
        public static bool VerifyIsiTunesDriverInstall()
        {
            LogMessager.WriteInfo("-------Verify Is iTunes Driver Install--------");
            //是否已安装
            bool result = false;
            //CoreFoundation.dll文件路径
            string corefoundationPath = "";
            string iTunesMobileDeviceDLLPath = "";
            string iTunesAirTrafficHostDLLPath = "";
            // The 64-bit support key is read only when the 32-bit key yields no install directory.
            // If the 32-bit directory exists but lacks the core file, the 64-bit key is not tried
            // at all, and result stays false.
            string appleAppPath = ToolsHelperView.ReadRegisterLocalMachineValue(RegisterPath.iTunes_32bite_AppSupport, RegisterPath.KeyName.InstallDir);
            if (!string.IsNullOrEmpty(appleAppPath))
            {
                corefoundationPath = Path.Combine(appleAppPath, RegisterPath.AppleAppFileName.coreFoundationFile);
                if (File.Exists(corefoundationPath))
                {
                    result = true;
                }
                LogMessager.WriteInfo("Apple Application Support 32bit");
            }
            else
            {
                appleAppPath = ToolsHelperView.ReadRegisterLocalMachineValue(RegisterPath.iTunes_64bite_AppSupport, RegisterPath.KeyName.InstallDir);
                if (!string.IsNullOrEmpty(appleAppPath))
                {
                    corefoundationPath = Path.Combine(appleAppPath, RegisterPath.AppleAppFileName.coreFoundationFile);
                    if (System.IO.File.Exists(corefoundationPath))
                    {
                        result = true;
                    }
                }
                LogMessager.WriteInfo("Apple Application Support 64bit");
            }
            if (result)
            {
                // For each DLL, the 32-bit mobile-support key is read first. The 64-bit key is
                // read only when that first value is empty. The paths found here are kept for the
                // signature checks further down, and an empty value at either stage stops the
                // chain with false.
                iTunesMobileDeviceDLLPath = ToolsHelperView.ReadRegisterLocalMachineValue(RegisterPath.iTunes_32bite_MobileSupport, RegisterPath.KeyName.iTunesMobileDeviceDLL);
                if (string.IsNullOrEmpty(iTunesMobileDeviceDLLPath))
                {
                    iTunesMobileDeviceDLLPath = ToolsHelperView.ReadRegisterLocalMachineValue(RegisterPath.iTunes_64bite_MobileSupport, RegisterPath.KeyName.iTunesMobileDeviceDLL);
                    if (!string.IsNullOrEmpty(iTunesMobileDeviceDLLPath))
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                        LogMessager.WriteInfo("iTunesMobileDeviceDLL not found");
                    }
                }
                else
                {
                    result = true;
                }

                if (result)
                {
                    iTunesAirTrafficHostDLLPath = ToolsHelperView.ReadRegisterLocalMachineValue(RegisterPath.iTunes_32bite_MobileSupport, RegisterPath.KeyName.ATHostDLL);
                    if (string.IsNullOrEmpty(iTunesAirTrafficHostDLLPath))
                    {
                        iTunesAirTrafficHostDLLPath = ToolsHelperView.ReadRegisterLocalMachineValue(RegisterPath.iTunes_64bite_MobileSupport, RegisterPath.KeyName.ATHostDLL);
                        if (!string.IsNullOrEmpty(iTunesAirTrafficHostDLLPath))
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                            LogMessager.WriteInfo("AirTrafficHostDLL not found");
                        }
                    }
                    else
                    {
                        result = true;
                    }
                }
                else
                {
                    result = false;
                }

                if (result)
                {
                    #region 验证数字签名
                    // The signatures are checked in this order: the core library, then the
                    // air-traffic-host DLL, then the mobile-device DLL. The chain stops at the
                    // first failure. The DLL paths are used exactly as the registry stored them,
                    // without a File.Exists test in this method.
                    string signerName = "Apple Inc.";
                    if (ToolsHelper.Tool.CommonTools.GetNameOfSigner(corefoundationPath, signerName))
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    if (result)
                    {
                        if (ToolsHelper.Tool.CommonTools.GetNameOfSigner(iTunesAirTrafficHostDLLPath, signerName))
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    if (result)
                    {
                        if (ToolsHelper.Tool.CommonTools.GetNameOfSigner(iTunesMobileDeviceDLLPath, signerName))
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    #endregion
                }
            }
            LogMessager.WriteInfo("Verify Result:" + result.ToString());
            return result;
        }

        /// <summary>
        /// Starts filePath with the given argument string through Process.Start, using default
        /// ProcessStartInfo settings. A failure to start is logged and swallowed, so the caller
        /// gets no result or exception to react to. The log text names a daemon process whatever
        /// filePath actually is.
        /// </summary>
        public static void OpenStartProcessS(string filePath, string Arguments)
        {
            ProcessStartInfo ProcessInfo = new ProcessStartInfo();
            ProcessInfo.FileName = filePath;
            ProcessInfo.Arguments = Arguments;
            try
            {
                Process.Start(ProcessInfo);
            }
            catch(Exception ex)
            {
                LogMessager.WriteInfo("Start PhonecleanDeamon Error, Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// 读取注册表中值
        /// </summary>
        /// <param name="RegisterPath"></param>
        /// <param name="KeyName"></param>
        /// <returns></returns>
        public static string ReadRegisterLocalMachineValue(string RegisterPath, string KeyName)
        {
            // Returns the value's string form. It returns an empty string when the subkey or value
            // is missing, when the stored value is null, or when the Register wrapper throws.
            // Exceptions are logged together with the path and key name.
            // VerifyIsiTunesDriverInstall treats the empty string as "not found".
            string desValue = "";
            try
            {
                Register reg = new Register(RegisterPath, RegDomain.LocalMachien);
                // Both the subkey and the value name are checked before reading. A missing entry
                // therefore returns an empty string without ever reaching ReadRegeditKey.
                if (reg.IsSubKeyExist() && reg.IsRegeditKeyExist(KeyName))
                {
                    object obj = reg.ReadRegeditKey(KeyName);
                    desValue = (obj) != null ? obj.ToString() : "";
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Read Register LocalMachine Exception:" + ex.Message);
                LogMessager.WriteInfo("Register Path:" + RegisterPath);
                LogMessager.WriteInfo("Register Key Name:" + KeyName);
            }
            return desValue;
        }
        
        /// <summary>
        /// 删除文件夹及文件(物理)
        /// </summary>
        /// <param name="deleteDirectory">要删除的文件夹及文件路径(物理)</param>
        public static void DeleteFolder(string deleteDirectory)
        {
            // Deletes depth-first. Files are removed one by one and each subfolder is handled by a
            // recursive call. Only after that is the folder itself removed, with the non-recursive
            // Directory.Delete. Each failure is logged and skipped, so one locked file stays in
            // place together with every ancestor folder, because a non-empty folder cannot be
            // deleted this way. A path that does not exist is a no-op.
            if (Directory.Exists(deleteDirectory))
            {
                //获取文件夹下的所有文件和文件夹的全路径
                String[] str = null;
                try
                {
                    // If listing the entries fails, the folder is treated as empty. The method
                    // still attempts the final Directory.Delete, which fails and is logged if the
                    // folder actually has content.
                    str = Directory.GetFileSystemEntries(deleteDirectory);
                }
                catch (Exception ex)
                {
                    str = null;
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }

                if (str != null && str.Length > 0)
                {
                    //遍历folderPath制定的该文件夹下 面的所有文档
                    foreach (String path in str)
                    {
                        //使用IO操作的File类中的Exists判断该路径是否为文件格式     
                        if (File.Exists(path))
                        {
                            //是就直接调用File类中的Delete方法将其删除掉       
                            try
                            {
                                File.Delete(path);
                            }
                            catch (Exception ex)
                            {
                                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                            }
                        }
                        else
                        {
                            //如果是文件夹就再次调用Del 方法，将这个文件夹下所有文件遍历一遍并删除这些文件    
                            DeleteFolder(path);
                        }
                    }
                }
                try
                {
                    Directory.Delete(deleteDirectory);
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
            }
        }

        /// <summary>
        /// 删除文件夹及文件(苹果设备)
        /// </summary>
        /// <param name="deleteDirectory">设备文件路径</param>
        public static void DeleteNullFolder(string folderpath, IPhone _iphone)
        {
            if (_iphone == null)
                return;
            // Deletes a folder on the device only when it is empty. The device path is mapped with
            // GetFullPath and its listing is opened. The scan stops at the first entry other than
            // "." and ".." for which GetItemsInDirectoryInfo returns an item with a non-empty
            // Path. If such an entry is found the folder is kept; otherwise it is deleted. A null
            // device is a no-op.
            bool isDeleteEmpty = true;
            string AFCFolder = _iphone.GetFullPath(folderpath);
            IntPtr fileHandle = _iphone.GetDirectoryHandle(AFCFolder);
            //目录句柄不为空
            if (fileHandle != System.IntPtr.Zero)
            {
                try
                {
                    List<IPhoneFileInfo> fileInfoList = new List<IPhoneFileInfo>();
                    //获得文件夹缓存
                    string s = _iphone.GetDirectoryBuffer(AFCFolder, fileHandle);
                    // If the first buffer read is null or empty, the loop is skipped and
                    // isDeleteEmpty stays true. The folder is then deleted without any entry
                    // having been examined.
                    if (!string.IsNullOrEmpty(s))
                    {
                        while (s != null)
                        {
                            //处理目录
                            if (s != "." && s != "..")
                            {
                                IPhoneFileInfo iPHoneFileInfo = (IPhoneFileInfo)_iphone.GetItemsInDirectoryInfo(AFCFolder, fileHandle, s);
                                if (iPHoneFileInfo != null && !string.IsNullOrEmpty(iPHoneFileInfo.Path))
                                {
                                    fileInfoList.Add(iPHoneFileInfo);
                                    // One real entry is enough to show the folder is not empty, so
                                    // scanning stops here. Otherwise ReadBuffer is called with the
                                    // previous name to get the next one, and the loop ends when it
                                    // returns null.
                                    break;
                                }
                            }
                            s = _iphone.ReadBuffer(fileHandle, s, AFCFolder);
                        }

                        if (fileInfoList.Count == 0)
                        {
                            isDeleteEmpty = true;
                        }
                        else
                        {
                            isDeleteEmpty = false;
                            fileInfoList.Clear();
                            fileInfoList = null;
                        }
                    }
                    // CloseDirectory runs before DeleteFolder, but only on the normal path. An
                    // exception from any of the listing calls skips both the close and the delete,
                    // and the exception is only logged.
                    _iphone.CloseDirectory(fileHandle);
                    if (isDeleteEmpty)
                    {
                        _iphone.DeleteFolder(AFCFolder);
                    }
                }
                catch(Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
            }
        }

        /// <summary>
        /// Reads a local plist file. The raw bytes are converted by the device's
        /// FormatPlistToXMLData, and the result is parsed with PListReadWrite.readPlist. Null is
        /// returned when the device is null, the path is empty or missing, the conversion returns
        /// null, or the conversion or parsing throws.
        /// </summary>
        public static object ReadBplistData(string filepath, IPhone iphone)
        {
            object desObj = null;
            if (iphone == null)
                return desObj;

            if (!string.IsNullOrEmpty(filepath) && File.Exists(filepath))
            {
                // The file is opened with FileAccess.ReadWrite, so a read-only file, or one held
                // open elsewhere without write sharing, makes the constructor throw. The open and
                // the read sit outside the try, so such exceptions reach the caller rather than
                // producing null.
                FileStream fs = new FileStream(filepath, FileMode.Open, FileAccess.ReadWrite);
                // 新建 BinaryReader,从当前stream中读入数据           
                BinaryReader fReader = new BinaryReader(fs);
                // 读入整个文件           
                byte[] sourceData = fReader.ReadBytes((int)fs.Length);
                //关闭文件读取            
                fReader.Close();
                //关闭文件流          
                fs.Close();
                if (iphone != null)
                {
                    try
                    {
                        byte[] targetData = iphone.FormatPlistToXMLData(sourceData);
                        if (targetData != null)
                            desObj = PListReadWrite.readPlist(targetData);
                    }
                    catch (Exception ex)
                    {
                        desObj = null;
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    }
                }

            }
            return desObj;
        }

        #endregion

        /// <summary>
        /// 获取设备配置文件
        /// </summary>
        /// <param name="SerialNumber"></param>
        public static string GetConfigFilePath(string SerialNumber)
        {
            // Returns <roaming>\calriVioConfig\<serial>\<settings file name> and creates only the
            // serial folder. If the calriVioConfig parent does not exist, or the serial number is
            // empty, it returns an empty string and creates nothing. This layout differs from
            // GetSettingConfigPath, which uses ConfigDireName and an upper-cased serial.
            string configFilePath = "";
            try
            {
                string configParentFolderPath = Path.Combine(CommonTools.GetAPPDATAPath(), "calriVioConfig");
                if (Directory.Exists(configParentFolderPath) && !string.IsNullOrEmpty(SerialNumber))
                {
                    string configFolderPath = Path.Combine(configParentFolderPath, SerialNumber);
                    if (!Directory.Exists(configFolderPath))
                        Directory.CreateDirectory(configFolderPath);

                    configFilePath = Path.Combine(configFolderPath, ProgramContains.AppSettingConfigFileName);
                }
            }
            catch(Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return configFilePath;
        }

        /// <summary>
        /// 连接断开时再次确认连接状态
        /// </summary>
        /// <param name="iphone"></param>
        /// <returns>true:连接 false:未连接</returns>
        public static bool AgainCheckDeviceConnection(IPhone iphone)
        {
            // Probes the device by asking whether its root "/" exists. A null device gives false.
            // An exception during the probe gives true, so the device is reported as disconnected
            // only when it is null or when ItemExists answers false without throwing.
            bool result = false;
            if (iphone != null)
            {
                try
                {
                    string folder = "/";
                    if (iphone.ItemExists(folder))
                    {
                        result = true;
                    }
                    else
                        result = false;
                }
                catch(Exception ex)
                {
                    LogMessager.WriteInfo("Error message:" + ex.ToString());
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// 获取配置文件存储目录路径
        /// </summary>
        /// <param name="_serialnumber"></param>
        /// <returns></returns>
        public static string GetSettingConfigPath(string _serialnumber)
        {
            // Returns <roaming>\<ConfigDireName>\<SERIAL> and creates both folders when missing.
            // The serial is upper-cased, so "abc123" and "ABC123" map to the same folder. An empty
            // serial number or an empty roaming path returns an empty string before anything is
            // created.
            if (string.IsNullOrEmpty(_serialnumber))
            {
                LogMessager.WriteInfo("device serialnumber null, GetSettingDirectoryPath() return;");
                return "";
            }

            string parentPath = CommonTools.GetAPPDATAPath();
            if (string.IsNullOrEmpty(parentPath))
            {
                LogMessager.WriteInfo("config directory path null.");
                return "";
            }

            parentPath = Path.Combine(parentPath, ProgramContains.ConfigDireName);
            if (!Directory.Exists(parentPath))
                Directory.CreateDirectory(parentPath);

            try
            {
                // If Combine throws, for example on invalid characters in the serial, the
                // exception is logged and parentPath still names the config folder. That
                // already-existing folder is then returned instead of a per-device one.
                parentPath = Path.Combine(parentPath, _serialnumber.ToUpper());
            }
            catch(Exception ex)
            {
                LogMessager.WriteInfo("config path combine exception:" + ex.Message);
            }
            if (!Directory.Exists(parentPath))
                Directory.CreateDirectory(parentPath);

            return parentPath;
        }

        /// <summary>
        /// Shows a modal confirmation dialog and returns the value the view model recorded. The
        /// dialog is built and shown inside Dispatcher.Invoke, which blocks the calling thread
        /// until the dialog closes, so result is set before it is returned. Without a running WPF
        /// Application, false is returned and nothing is shown.
        /// </summary>
        public static bool OpenConfirmWindow(string message,ButtonType buttonType, bool isStop = false)
        {
            bool result = false;

            if (System.Windows.Application.Current == null)
                return false;

            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ProgramCaches programCaches = ProgramCaches.CreateInstence();
                    ConfirmViewModel confirmViewModel = new ConfirmViewModel(message, buttonType, isStop);
                    ConfirmWindow window = new ConfirmWindow();
                    window.DataContext = confirmViewModel;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    // The main window becomes the owner only when the cached main view model and
                    // its window both exist. Otherwise the dialog has no owner, and the
                    // CenterOwner startup location has no window to center on.
                    if (programCaches.MainWindowVM != null && programCaches.MainWindowVM.MainWindowInstence != null)
                        window.Owner = programCaches.MainWindowVM.MainWindowInstence;
                    window.ShowDialog();
                    result = confirmViewModel.ConfirmResult;
                }));
            return result;
        }

        /// <summary>
        /// 获取大视频设置文件配置路径
        /// </summary>
        /// <returns></returns>
        public static string GetLargeVideoSizeConfigPath()
        {
            // Returns the large-video settings file path inside <roaming>\<ConfigDireName> and
            // creates that folder if needed. The file itself is neither created nor checked here.
            // An empty roaming path returns an empty string.
            string parentPath = CommonTools.GetAPPDATAPath();
            if (string.IsNullOrEmpty(parentPath))
            {
                LogMessager.WriteInfo("config directory path null.");
                return "";
            }

            parentPath = Path.Combine(parentPath, ProgramContains.ConfigDireName);
            if (!Directory.Exists(parentPath))
                Directory.CreateDirectory(parentPath);

            try
            {
                parentPath = Path.Combine(parentPath, LargeVideoConfigContains.LargeVideoConfigFileName);
            }
            catch(Exception ex)
            {
                LogMessager.WriteInfo("config path combine exception:" + ex.Message);
            }

            return parentPath;
        }

        /// <summary>
        /// 获取大视频文件大小，暂时不设置视频大小
        /// </summary>
        /// <returns></returns>
        public static long GetLargeVideoSize()
        {
            // The threshold is a fixed 0. VerifyFileIsLargeVideo compares with a strict
            // greater-than, so every listed video type with a positive size is classified as
            // large.
            return 0;
        }

        /// <summary>
        /// 获取自定义备份路径及备份文件数量配置文件
        /// <returns></returns>
        /// </summary>
        public static string GetBackupConfigPath()
        {
            // Returns the single settings file that holds both the BackupPath and the BackupCount
            // entries, inside <roaming>\<ConfigDireName>. The folder is created if missing, but
            // not the file. An empty roaming path returns an empty string.
            string parentPath = CommonTools.GetAPPDATAPath();
            if (string.IsNullOrEmpty(parentPath))
            {
                LogMessager.WriteInfo("config directory path null.");
                return "";
            }

            parentPath = Path.Combine(parentPath, ProgramContains.ConfigDireName);
            if (!Directory.Exists(parentPath))
                Directory.CreateDirectory(parentPath);
            try
            {
                parentPath = Path.Combine(parentPath, ProgramContains.BackupConfigFileName);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("config path combine exception:" + ex.Message);
            }
            return parentPath;
        }

        /// <summary>
        /// 读取备份数量或备份路径记录文件
        /// </summary>
        /// <param name="backupModel"></param>
        /// <param name="type"></param>
        public static Dictionary<string, object> ReadBackupInfoFile(BackupSaveType backupModel, string type)
        {
            // Loads the backup settings plist as a string-keyed dictionary. When the file is
            // missing or cannot be parsed, it is recreated by CreateBackupPlist holding only the
            // backupModel entry set to type. Null is returned when the roaming folder is missing,
            // or when the plist parses to something other than Dictionary<string, object>.
            Dictionary<string, object> RecordDictionary = null;
            string parentPath = GetRoamingCatalogue();

            if (!string.IsNullOrEmpty(parentPath) && Directory.Exists(parentPath))
            {
                string BackupConfigFilePath = GetBackupConfigPath();
                if (!string.IsNullOrEmpty(BackupConfigFilePath) && File.Exists(BackupConfigFilePath))
                {
                    object dic = null;
                    try
                    {
                        dic = PListReadWrite.readPlist(BackupConfigFilePath);
                    }
                    catch(Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        // A parse failure deletes the file here and leaves dic null. The else
                        // branch below then deletes again, which is a no-op for a missing file,
                        // creates an empty file, and writes the default dictionary into it.
                        File.Delete(BackupConfigFilePath);
                    }
                    if (dic != null)
                    {
                        RecordDictionary = dic as Dictionary<string, object>;
                    }
                    else
                    {
                        try
                        {
                            File.Delete(BackupConfigFilePath);
                            File.Create(BackupConfigFilePath).Close();
                        }
                        catch(Exception ex)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        }
                        RecordDictionary = CreateBackupPlist(backupModel, type, RecordDictionary, BackupConfigFilePath);
                    }
                }
                else
                {
                    // The empty file is created before the binary write. The File.Exists check in
                    // WriteBackupConfigInfoToPlist therefore passes even if the write inside
                    // CreateBackupPlist fails and is only logged.
                    File.Create(BackupConfigFilePath).Close();
                    RecordDictionary = CreateBackupPlist(backupModel, type, RecordDictionary, BackupConfigFilePath);
                }
            }
            return RecordDictionary;
        }

        /// <summary>
        /// 创建备份数量或备份路径文件
        /// </summary>
        /// <param name="backupModel"></param>
        /// <param name="type"></param>
        /// <param name="RecordDictionary"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private static Dictionary<string, object> CreateBackupPlist(BackupSaveType backupModel, string type, Dictionary<string, object> RecordDictionary, string filePath)
        {
            // Adds the backupModel entry to the given dictionary, or to a new one when it is null,
            // then writes the whole dictionary as a binary plist. Dictionary.Add throws on an
            // existing key, and it sits outside the try, which is why WriteBackupConfigInfoToPlist
            // removes the old entry first. Any other BackupSaveType adds nothing but still writes.
            // Write failures are logged.
            if (RecordDictionary == null)
                RecordDictionary = new Dictionary<string, object>();
            if (backupModel == BackupSaveType.BackupCount)
            {
                RecordDictionary.Add(BackupSaveType.BackupCount.ToString(), type);
            }
            else if (backupModel == BackupSaveType.BackupPath)
            {
                RecordDictionary.Add(BackupSaveType.BackupPath.ToString(), type);
            }

            try
            {
                PListReadWrite.writeBinary(RecordDictionary, filePath);
            }
            catch(Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return RecordDictionary;
        }

        /// <summary>
        /// 写入备份路经或数量记录到文件中
        /// </summary>
        /// <param name="backupModel"></param>
        /// <param name="type"></param>
        public static void WriteBackupConfigInfoToPlist(BackupSaveType backupModel, string type)
        {
            // For example, if the file holds a BackupPath entry and a BackupCount entry, writing
            // BackupCount "5" keeps the path, replaces the count, and rewrites the file. When the
            // read returns null or an empty dictionary, nothing is written, so an existing plist
            // with an empty dictionary does not receive the new value.
            Dictionary<string, object> RecordDictionary = ReadBackupInfoFile(backupModel, type);
            // The old value of the key being written is removed before the new value is added;
            // the other key is kept.
            if (RecordDictionary != null && RecordDictionary.Count > 0)
            {
                if (backupModel == BackupSaveType.BackupPath && RecordDictionary.ContainsKey(BackupSaveType.BackupPath.ToString()))
                    RecordDictionary.Remove(BackupSaveType.BackupPath.ToString());
                else if (backupModel == BackupSaveType.BackupCount && RecordDictionary.ContainsKey(BackupSaveType.BackupCount.ToString()))
                    RecordDictionary.Remove(BackupSaveType.BackupCount.ToString());

                string BackupConfigFilePath = GetBackupConfigPath();
                if (!string.IsNullOrEmpty(BackupConfigFilePath) && File.Exists(BackupConfigFilePath))
                {
                    // CreateBackupPlist writes the file once. The file is then deleted and written
                    // again with the same dictionary. A failure in either write is only logged,
                    // and the method reports nothing back to the caller.
                    RecordDictionary = CreateBackupPlist(backupModel, type, RecordDictionary, BackupConfigFilePath);
                    try
                    {
                        File.Delete(BackupConfigFilePath);
                        PListReadWrite.writeBinary(RecordDictionary, BackupConfigFilePath);
                    }
                    catch(Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    }
                }
            }
        }

        /// <summary>
        /// 获取自定义备份路径
        /// </summary>
        /// <returns></returns>
        public static string GetBackupPath()
        {
            // Reads the settings plist without creating it and returns the BackupPath value's
            // string form. It returns an empty string when the file is missing, cannot be parsed,
            // is not a dictionary, or lacks the key. A file that fails to parse is deleted.
            string resultValue = "";

            Dictionary<string, object> RecordDictionary = null;
            string BackupConfigFilePath = GetBackupConfigPath();
            if (!string.IsNullOrEmpty(BackupConfigFilePath) && File.Exists(BackupConfigFilePath))
            {
                object dic = null;
                try
                {
                    dic = PListReadWrite.readPlist(BackupConfigFilePath);
                }
                catch(Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    File.Delete(BackupConfigFilePath);
                }
                if (dic != null)
                {
                    RecordDictionary = dic as Dictionary<string, object>;
                    if (RecordDictionary != null && RecordDictionary.Count > 0)
                    {
                        foreach (var item in RecordDictionary)
                        {
                            if (!string.IsNullOrEmpty(item.Key))
                            {
                                if (item.Key.Equals(BackupSaveType.BackupPath.ToString()))
                                {
                                    resultValue = item.Value.ToString();
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                LogMessager.WriteInfo("no silentclean device");
            }

            LogMessager.WriteInfo("Get custorm set backup path:" + resultValue);
            return resultValue;
        }
        
        /// <summary>
        /// 获取自定义备份文件数量设置
        /// </summary>
        /// <returns></returns>
        public static string GetTopLimitBackupCount()
        {
            // Looks up the BackupCount entry the same way GetBackupPath looks up the path, and
            // returns it as a string for the caller to parse. Here the whole read and search sit
            // inside the try. Any failure in them, including a null value under the key, therefore
            // deletes the settings file and returns an empty string.
            string resultValue = "";

            Dictionary<string, object> RecordDictionary = null;
            string BackupConfigFilePath = GetBackupConfigPath();
            if (!string.IsNullOrEmpty(BackupConfigFilePath) && File.Exists(BackupConfigFilePath))
            {
                object dic = null;
                try
                {
                    dic = PListReadWrite.readPlist(BackupConfigFilePath);
                    if (dic != null)
                    {
                        RecordDictionary = dic as Dictionary<string, object>;
                        if (RecordDictionary != null && RecordDictionary.Count > 0)
                        {
                            foreach (var item in RecordDictionary)
                            {
                                if (!string.IsNullOrEmpty(item.Key))
                                {
                                    if (item.Key.Equals(BackupSaveType.BackupCount.ToString()))
                                    {
                                        resultValue = item.Value.ToString();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    File.Delete(BackupConfigFilePath);
                }
            }
            return resultValue;
        }

        /// <summary>
        /// 获取iTunes默认备份路径
        /// </summary>
        /// <returns></returns>
        public static string GetiTunesBackupPath()
        {
            // Builds
            // <ApplicationData>\<AppleComputerFolderName>\<MobileSyncFolderName>\<BackupFolderName>
            // under the current user's roaming profile, creating each level in turn. Any failure
            // is logged and gives an empty string.
            string backupPath = "";
            try
            {
                string applicationPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                if (!string.IsNullOrEmpty(applicationPath))
                {
                    applicationPath = Path.Combine(applicationPath, CommonContains.AppleComputerFolderName);
                    if (!Directory.Exists(applicationPath))
                    {
                        Directory.CreateDirectory(applicationPath);
                    }
                    applicationPath = Path.Combine(applicationPath, CommonContains.MobileSyncFolderName);
                    if (!Directory.Exists(applicationPath))
                    {
                        Directory.CreateDirectory(applicationPath);
                    }
                    backupPath = Path.Combine(applicationPath, CommonContains.BackupFolderName);
                }
                // When the ApplicationData path is empty, backupPath stays empty. CreateDirectory
                // then throws on it, and the catch turns that into an empty result.
                if (!Directory.Exists(backupPath))
                {
                    Directory.CreateDirectory(backupPath);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("SHGetSpecialFolderPath Error," + ex.Message);
                backupPath = "";
            }
            return backupPath;
        }

        /// <summary>
        /// 获取静默清理服务端数据保存目录
        /// </summary>
        /// <returns></returns>
        public static string GetSilentCleanDBPath()
        {
            // The service folder is derived by text replacement. Every occurrence of
            // ProgramContains.AppName anywhere in the roaming path is replaced with
            // ProgramContains.SilentCleanServer, not just the last segment. A null roaming path
            // throws at Replace, before the empty check below is reached.
            string resultPath = GetRoamingCatalogue().Replace(ProgramContains.AppName, ProgramContains.SilentCleanServer);
           
            // An empty or missing path is only logged. The path is returned either way, and no
            // folder is created.
            if (string.IsNullOrEmpty(resultPath))
            {
                LogMessager.WriteInfo("SlientClean database path null.");
            }
            if (!Directory.Exists(resultPath))
            {
                LogMessager.WriteInfo("SlientClean database path not exist.");
            }

            return resultPath;
        }

        /// <summary>
        /// 根据当前备份路径获取最近备份地点
        /// </summary>
        /// <param name="iTunesBackupPath">备份路径</param>
        /// <returns></returns>
        public static string AccordingiTunesPathGetLastLoseFile(string iTunesBackupPath, string serialNumber)
        {
            // Maps a backup folder's name into the lost-files folder under roaming data. If the
            // name contains BackupUDIDTag, the text before the first occurrence of the tag's first
            // character is treated as the old identifier, and every occurrence of it in the name
            // is replaced with serialNumber. A name without the tag becomes just serialNumber. The
            // resulting folder is neither created nor checked.
            string resultPath = "";
            if (!string.IsNullOrEmpty(iTunesBackupPath))
            {
                string currentName = new DirectoryInfo(iTunesBackupPath).Name;
                string loseFilePath = Path.Combine(GetRoamingCatalogue(), PathContains.LoseFileFolderName);
                if (string.IsNullOrEmpty(currentName))
                {
                    currentName = System.IO.Path.GetFileName(iTunesBackupPath);
                }
                if (!string.IsNullOrEmpty(currentName))
                {
                    if (currentName.Contains(ProgramContains.BackupUDIDTag))
                    {
                        string preUdid = currentName.Split(ProgramContains.BackupUDIDTag.ToCharArray()[0])[0];
                        currentName = currentName.Replace(preUdid, serialNumber);
                    }
                    else
                        currentName = serialNumber;

                    resultPath = Path.Combine(loseFilePath, currentName);
                }
            } 
            return resultPath;
        }

        /// <summary>
        /// 获取丢失文件文件夹路径
        /// </summary>
        /// <param name="deviceUUID"></param>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        public static string GetLoseFilesPath(string deviceUUID, string serialNumber)
        {
            // Ensures the lost-files root exists and returns <root>\<serialNumber>. If a folder
            // named after deviceUUID still exists, it is first moved to ConfigureTool's FolderName
            // with the UUID replaced by the serial number, after removing any folder already at
            // that target. An empty FolderName leaves the UUID folder where it is.
            String filesPath = Path.Combine(GetRoamingCatalogue(), PathContains.LoseFileFolderName);
            if (!Directory.Exists(filesPath))
            {
                Directory.CreateDirectory(filesPath);
            }

            string deviceBackupPath = Path.Combine(filesPath, deviceUUID);
            if (Directory.Exists(deviceBackupPath))
            {
                string newFolderName = ConfigureTool.CreateInstence().FolderName;
                if (!string.IsNullOrEmpty(newFolderName))
                {
                    newFolderName = newFolderName.Replace(deviceUUID, serialNumber);
                    string newFolderPath = Path.Combine(filesPath, newFolderName);

                    if (Directory.Exists(newFolderPath))
                    {
                        //delete old save folder
                        DeleteFolder(newFolderPath);
                    }

                    //Move deivice's old file to old folder
                    try
                    {
                        DirectoryInfo dsti = new DirectoryInfo(deviceBackupPath);
                        // DeleteFolder logs its failures instead of throwing, so a target it could
                        // not fully remove makes MoveTo fail here. That failure is logged too, and
                        // the UUID folder stays where it was.
                        dsti.MoveTo(newFolderPath);
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    }
                }
            }

            // Only the lost-files root is checked and created again at this point. The returned
            // serial-number folder is not created by this method.
            string seaNumFilePath = Path.Combine(filesPath, serialNumber);
            if (!Directory.Exists(filesPath))
                Directory.CreateDirectory(filesPath);

            return seaNumFilePath;
        }

        /// <summary>
        /// 验证设备是否是6.0.0系统
        /// 安装iTunes备份时+6操作,所以此新版本固件默认为支持
        /// </summary>
        /// <returns></returns>
        public static bool VerifyDeviceIsRestorePhotos(IPhone ipone)
        {
            // Returns false only when ProductVersion parses as a Version below 6.0. A null device,
            // an empty version, or an unparsable version all give true. For example, "5.1.1" gives
            // false, and "6.0" and "7.1.2" give true. A single-part "6" cannot be parsed by
            // Version, so the catch also makes it true.
            bool result = true;
            if (ipone == null)
                return result;
            if (!string.IsNullOrEmpty(ipone.ProductVersion))
            {
                try
                {
                    Version deviceVersion = new Version(ipone.ProductVersion);
                    if (deviceVersion < new Version("6.0"))
                        result = false;
                    else
                        result = true;
                }
                catch(Exception ex)
                {
                    LogMessager.WriteInfo("Error message:" + ex.ToString());
                    result = true;
                }
            }
            else
                result = true;

            return result;
        }

        /// <summary>
        /// Returns the backup time stored in the backup folder's Info plist. When that plist is
        /// missing, it returns the LastWriteTime that FileInfo reports for backPath. When the plist
        /// exists but holds no usable DateTime under the backup-time key, the current local time is
        /// returned.
        /// </summary>
        public static DateTime GetDeviceBackupDate(string backPath, long timeZone)
        {
            DateTime lastBackupTime = DateTime.Now;
            string infoplist = Path.Combine(backPath, FileNameFileExtension.Info);
            if(File.Exists(infoplist))
            {
                object dic = null;
                try
                {
                    LogMessager.WriteInfo("Read Device Backup Info.plist [ToolsHelpeView.GetDeviceBackupDate()]");
                    dic = PListReadWrite.readPlist(infoplist);
                }
                catch(Exception ex)
                {
                    dic = null;
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
                if (dic != null && dic is Dictionary<string, object>)
                {
                    LogMessager.WriteInfo("Convert Info.plist Object To Dictionary<string, object>[ToolsHelpeView.GetDeviceBackupDate()]");
                    Dictionary<string, object> BackupInfoRoot = dic as Dictionary<string, object>;
                    if (BackupInfoRoot != null && BackupInfoRoot.Count>0)
                    {
                        string lastBackupName = DevicePreferencesKey.BackupInfoTime;
                        if(BackupInfoRoot.ContainsKey(lastBackupName))
                        {
                            try
                            {
                                object _objectValue = BackupInfoRoot[lastBackupName];
                                // Only a value already typed as DateTime is used. A string date,
                                // or any other type under the same key, is ignored and the current
                                // time remains the result.
                                if (_objectValue != null && _objectValue is DateTime)
                                {
                                    DateTime backuptime = Convert.ToDateTime(_objectValue);
                                    // timeZone is added as seconds. For example, 28800 moves the
                                    // stored time forward by 28800 / 3600 = 8 hours, and a
                                    // negative value moves it back.
                                    backuptime = backuptime.AddSeconds(timeZone);
									lastBackupTime = backuptime;
                                }

                            }
                            catch(Exception ex)
                            {
                                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                            }
                        }
                    }
                }
            }
            else
            {
                try
                {
                    FileInfo dir = new FileInfo(backPath);
                    lastBackupTime = dir.LastWriteTime;
                }
                catch(Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
            }
            return lastBackupTime;
        }
        
        /// <summary>
        /// 获取MobieBackup备份路径
        /// </summary>
        /// <param name="deviceUUID"></param>
        /// <param name="BackupType"></param>
        /// <returns></returns>
        public static string GetMobieBackupPath(string deviceUUID, string BackupType)
        {
            // Builds <roaming>\<DeviceBackupFolderName>\<BackupType>\<deviceUUID>, creating every
            // level, and returns the innermost folder. There is no try, so a null roaming path or
            // invalid characters in BackupType or deviceUUID throw to the caller.
            String filesPath = Path.Combine(GetRoamingCatalogue(), PathContains.DeviceBackupFolderName);
            if (!Directory.Exists(filesPath))
            {
                Directory.CreateDirectory(filesPath);
            }
            filesPath = Path.Combine(filesPath, BackupType);
            if (!Directory.Exists(filesPath))
            {
                Directory.CreateDirectory(filesPath);
            }
            string deviceBackupPath = Path.Combine(filesPath, deviceUUID);
            if (!Directory.Exists(deviceBackupPath))
            {
                Directory.CreateDirectory(deviceBackupPath);
            }
            return deviceBackupPath;
        }

        /// <summary>
        /// 打开web页
        /// </summary>
        /// <param name="url"></param>
        public static void OpenWebPage(string url)
        {
            // A null or empty url is ignored. The IntPtr result of ShellExecute is not examined,
            // so only an exception from the call itself triggers the Process.Start fallback. That
            // fallback runs outside any try and can throw to the caller.
            if (!string.IsNullOrEmpty(url))
            {
                try
                {
                    ShellExecute(System.IntPtr.Zero, "open", url, null, null, (int)ShowWindowCommands.SW_SHOW);
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo(ex.Message.ToString());
                    System.Diagnostics.Process.Start(url);
                }
            }
        }

        /// <summary>
        /// 读取记录最近操作时间的文件
        /// </summary>
        /// <param name="seriaNum"></param>
        public static Dictionary<string, object> ReadRecordLastTimeFile(string seriaNum)
        {
            // Loads the per-device record plist, which holds the last scan, clean and backup
            // entries. A missing or unreadable file is replaced by a default dictionary whose
            // three dates are "Unknow". A null or empty serial, or a missing roaming folder,
            // returns null. A dictionary that comes back non-null also carries its file path under
            // DataTrackKey.FilePath.
            Dictionary<string, object> RecordDictionary = null;
            if (string.IsNullOrEmpty(seriaNum))
            {
                return null;
            }

            string parentPath = GetRoamingCatalogue();
            if (!string.IsNullOrEmpty(parentPath) && Directory.Exists(parentPath))
            {
                string filePath = GetRecordPlistPath(seriaNum);
                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    object dic = null;
                    try
                    {
                        dic = PListReadWrite.readPlist(filePath);
                    }
                    catch(Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        File.Delete(filePath);
                    }
                    if (dic != null)
                    {
                        RecordDictionary = dic as Dictionary<string, object>;
                    }
                    else
                    {
                        try
                        {
                            File.Delete(filePath);
                            File.Create(filePath).Close();
                        }
                        catch(Exception ex)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        }

                        RecordDictionary = CreateRecordDictionaryAndWritePlist(seriaNum, RecordDictionary, filePath);
                        
                    }
                }
                else
                {
                    try
                    {
                        // A missing file is not pre-created here, because
                        // CreateRecordDictionaryAndWritePlist writes it directly. That helper logs
                        // its own write failures, so the in-memory defaults are still returned
                        // even if nothing reached the disk.
                        RecordDictionary = CreateRecordDictionaryAndWritePlist(seriaNum, RecordDictionary, filePath);
                    }
                    catch
                    {
                    }
                }

                // The FilePath key is added to the returned dictionary so that WriteRecordToPlist
                // knows where to save. Both writers in this class remove it before writing, so it
                // does not reach the stored plist through them. A plist that already holds this
                // key keeps its stored value.
                if (RecordDictionary != null && !RecordDictionary.ContainsKey(PhoneDataAnalysis.Contains.DataTrackKey.FilePath))
                    RecordDictionary.Add(PhoneDataAnalysis.Contains.DataTrackKey.FilePath, filePath);
            }
            return RecordDictionary;
        }

        #region last scan time

        /// <summary>
        /// 创建记录配置文件字典，并写入到plist文件中
        /// </summary>
        /// <returns></returns>
        private static Dictionary<string, object> CreateRecordDictionaryAndWritePlist(string seriaNum, Dictionary<string, object> RecordDictionary, string filePath)
        {
            // The incoming dictionary argument is not read; a new one replaces it. The new
            // dictionary holds the serial number and "Unknow" for LastScan, LastClean and
            // LastBackup. A write failure is logged, and the in-memory defaults are still
            // returned.
            string _unknowtime = "Unknow";
            RecordDictionary = new Dictionary<string, object>();
            RecordDictionary.Add("SerialNumber", seriaNum);
            RecordDictionary.Add(RecordType.LastScan.ToString(), _unknowtime);
            RecordDictionary.Add(RecordType.LastClean.ToString(), _unknowtime);
            RecordDictionary.Add(RecordType.LastBackup.ToString(), _unknowtime);
            try
            {
                PListReadWrite.writeBinary(RecordDictionary, filePath);
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return RecordDictionary;
        }

        /// <summary>
        /// 写入记录到plist中
        /// </summary>
        /// <param name="recordType"></param>
        public static string WriteRecordToPlist(RecordType recordType, string seriaNum)
        {
            // Writes the current date, in the culture's short-date form, into the recordType entry
            // and returns that string. An empty string is returned when the entry is absent, and
            // in that case the file is still rewritten without the change. The save path is taken
            // from the in-memory FilePath key, which is removed before writing.
            string nowTimeString = "";
            Dictionary<string, object> RecordDictionary = ReadRecordLastTimeFile(seriaNum);
            if (RecordDictionary != null && RecordDictionary.Count > 0)
            {
                if (RecordDictionary.ContainsKey(recordType.ToString()))
                {
                    nowTimeString = DateTime.Now.ToShortDateString();
                    RecordDictionary[recordType.ToString()] = nowTimeString;
                }
                if (RecordDictionary.ContainsKey(PhoneDataAnalysis.Contains.DataTrackKey.FilePath))
                {
                    object filepath_obj = RecordDictionary[PhoneDataAnalysis.Contains.DataTrackKey.FilePath];
                    if (filepath_obj != null && !string.IsNullOrEmpty(filepath_obj.ToString()))
                    {
                        string filepath = filepath_obj.ToString();
                        if (File.Exists(filepath))
                        {
                            // The old file is deleted before writeBinary runs. If the write then
                            // throws, the record file is gone, and the next ReadRecordLastTimeFile
                            // call recreates it with "Unknow" defaults.
                            File.Delete(filepath);
                        }
                        RecordDictionary.Remove(PhoneDataAnalysis.Contains.DataTrackKey.FilePath);
                        try
                        {
                            PListReadWrite.writeBinary(RecordDictionary, filepath);
                        }
                        catch (Exception ex)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                        }
                    }
                }
            }

            return nowTimeString;
        }

        /// <summary>
        /// Stores the last clean's file count as an int and its size as a long, adding each key or
        /// overwriting it. The file is rewritten at the path recomputed by GetRecordPlistPath,
        /// after dropping the in-memory FilePath key. Nothing is written when the record dictionary
        /// is null or empty, or when the file does not exist.
        /// </summary>
        public static void WriteRecordCleanInfoToPlist(string seriaNum, int CleanFileCount, long CleanSize)
        {
            Dictionary<string, object> RecordDictionary = ReadRecordLastTimeFile(seriaNum);
            if (RecordDictionary != null && RecordDictionary.Count > 0)
            {
                if (RecordDictionary.ContainsKey(PhoneDataAnalysis.Contains.DataTrackKey.LastCleanFile))
                {
                    RecordDictionary[PhoneDataAnalysis.Contains.DataTrackKey.LastCleanFile] = CleanFileCount;
                }
                else
                {
                    RecordDictionary.Add(PhoneDataAnalysis.Contains.DataTrackKey.LastCleanFile, CleanFileCount);
                }
                if (RecordDictionary.ContainsKey(PhoneDataAnalysis.Contains.DataTrackKey.LastCleanSize))
                {
                    RecordDictionary[PhoneDataAnalysis.Contains.DataTrackKey.LastCleanSize] = CleanSize;
                }
                else
                {
                    RecordDictionary.Add(PhoneDataAnalysis.Contains.DataTrackKey.LastCleanSize, CleanSize);
                }

                string filePath = GetRecordPlistPath(seriaNum);
                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    try
                    {
                        if(RecordDictionary.ContainsKey(PhoneDataAnalysis.Contains.DataTrackKey.FilePath))
                        {
                            RecordDictionary.Remove(PhoneDataAnalysis.Contains.DataTrackKey.FilePath);
                        }
                        File.Delete(filePath);
                        PListReadWrite.writeBinary(RecordDictionary, filePath);
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Copies only the two last-clean entries, when they are present, into a new dictionary.
        /// The result is never null. It is empty for a null serial, a missing record, or a device
        /// with no clean stored yet.
        /// </summary>
        public static Dictionary<string, object> GetRecordCleanInfo(string seriaNum)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            Dictionary<string, object> RecordDictionary = ReadRecordLastTimeFile(seriaNum);
            if (RecordDictionary!=null && RecordDictionary.Count>0)
            {
                if(RecordDictionary.ContainsKey(PhoneDataAnalysis.Contains.DataTrackKey.LastCleanFile))
                {
                    result.Add(PhoneDataAnalysis.Contains.DataTrackKey.LastCleanFile, RecordDictionary[PhoneDataAnalysis.Contains.DataTrackKey.LastCleanFile]);
                }
                if (RecordDictionary.ContainsKey(PhoneDataAnalysis.Contains.DataTrackKey.LastCleanSize))
                {
                    result.Add(PhoneDataAnalysis.Contains.DataTrackKey.LastCleanSize, RecordDictionary[PhoneDataAnalysis.Contains.DataTrackKey.LastCleanSize]);
                }
            }

            return result;
        }

        /// <summary>
        /// 获取记录plist文件路径，如果没有创建并且新增关键字SerialNumber
        /// </summary>
        /// <param name="seriaNum"></param>
        /// <returns></returns>
        private static string GetRecordPlistPath(string seriaNum)
        {
            // Returns <roaming>\<ConfigDireName>\<serial>\<record file name>, creating the two
            // folders but not the file. The serial is used as given, without the upper-casing that
            // GetSettingConfigPath applies. An empty string is returned when the roaming folder
            // does not exist.
            string recordPlistPath = "";

            string parentPath = GetRoamingCatalogue();
            if (!string.IsNullOrEmpty(parentPath) && Directory.Exists(parentPath))
            {
                parentPath = Path.Combine(parentPath, ProgramContains.ConfigDireName);
                if (!Directory.Exists(parentPath))
                    Directory.CreateDirectory(parentPath);

                parentPath = Path.Combine(parentPath, seriaNum);
                if (!Directory.Exists(parentPath))
                    Directory.CreateDirectory(parentPath);

                recordPlistPath = Path.Combine(parentPath, ProgramContains.RecordLastTimePlistFileName);
            }

            return recordPlistPath;
        }
        /// <summary>
        /// Reads the silent-clean service's device-info plist and returns it as a dictionary. Null
        /// is returned when the file is missing, when it cannot be parsed (it is then deleted), or
        /// when it is not a string-keyed dictionary. Unlike the per-serial overload, this method
        /// creates nothing.
        /// </summary>
        public static Dictionary<string, object> GetRecordCleanInfo()
        {
            Dictionary<string, object> RecordDictionary = null;

            string readPlistPath = GetSilentCleanDeviceInfoPlistPath();
            if (!string.IsNullOrEmpty(readPlistPath) && File.Exists(readPlistPath))
            {
                object dic = null;
                try
                {
                    dic = PListReadWrite.readPlist(readPlistPath);
                }
                catch(Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    File.Delete(readPlistPath);
                }
                if (dic != null)
                {
                    RecordDictionary = dic as Dictionary<string, object>;
                }
            }
            else
            {
                LogMessager.WriteInfo("no silentclean device");
            }

            return RecordDictionary;
        }

        /// <summary>
        /// Applies the same AppName-to-SilentCleanServer text replacement as GetSilentCleanDBPath,
        /// then appends &lt;ConfigDireName&gt;\&lt;device-info file&gt;. The config folder is
        /// created only when the service folder already exists; otherwise an empty string is
        /// returned. A null roaming path throws at Replace.
        /// </summary>
        public static string GetSilentCleanDeviceInfoPlistPath()
        {
            string recordPlistPath = "";

            string parentPath = GetRoamingCatalogue();
            parentPath = parentPath.Replace(ProgramContains.AppName, ProgramContains.SilentCleanServer);

            if (!string.IsNullOrEmpty(parentPath) && Directory.Exists(parentPath))
            {
                parentPath = Path.Combine(parentPath, ProgramContains.ConfigDireName);
                if (!Directory.Exists(parentPath))
                {
                    Directory.CreateDirectory(parentPath);
                }

                recordPlistPath = Path.Combine(parentPath, ProgramContains.SilentCleanDeviceInfoPlistFileName);
            }

            return recordPlistPath;
        }

        #endregion

        /// <summary>
        /// Reads the CleanSizeKey value with GetPrivateProfileString from the service's per-serial
        /// file and parses it as a long. A missing serial folder, a missing file, an empty value,
        /// or unparsable text all give 0.
        /// </summary>
        public static long GetCleanSize(string serialNumber)
        {
            if (string.IsNullOrEmpty(serialNumber))
            {
                return 0;
            }

            long resultValue = 0;
            StringBuilder temp = new StringBuilder(SettingContains.lenth);
            // The service name is used as the section name when the file is read below.
            string appName = ProgramContains.SilentCleanServer;
            string fileFolder = GetRoamingCatalogue();

            fileFolder = fileFolder.Replace(ProgramContains.AppName, ProgramContains.SilentCleanServer);
            fileFolder = System.IO.Path.Combine(fileFolder, serialNumber);

            // If the serial folder does not exist, fileFolder still names that folder. The
            // File.Exists check below then fails, and 0 is returned without any read.
            if (!string.IsNullOrEmpty(fileFolder) && Directory.Exists(fileFolder))
            {
                fileFolder = System.IO.Path.Combine(fileFolder, SilentCleanContains.SilentCleanFileName);
            }

            if (!string.IsNullOrEmpty(fileFolder) && File.Exists(fileFolder))
            {
                // The value is read into a buffer of SettingContains.lenth characters, so a longer
                // stored value is truncated before Convert.ToInt64 sees it.
                ToolsHelper.Tool.Win32API.GetPrivateProfileString(appName, SilentCleanContains.CleanSizeKey, null, temp, SettingContains.lenth, fileFolder);
                try
                {
                    if (temp != null && temp.Length > 0)
                    {
                        resultValue = Convert.ToInt64(temp.ToString());
                    }
                }
                catch
                {
                    resultValue = 0;
                }
            }

            return resultValue;
        }

        //Wifi状态mark
        public static bool WifiEnable(string serianumber)
        {
            // Reads the WifiEnable key from the per-serial wifi config file, using
            // SoftwareInfo.ProgramAppName as the section, and parses it with Convert.ToBoolean.
            // Only "true" or "false" are accepted, in any letter case. Any other text, a missing
            // entry, a missing file, or a missing serial folder gives false.
            bool value = false;

            if (string.IsNullOrEmpty(serianumber))
            {
                return value;
            }

            StringBuilder temp = new StringBuilder(SettingContains.lenth);
            string appName = SoftwareInfo.ProgramAppName;
            string fileFolder = CommonTools.GetRegisterIniFolderPath();

            fileFolder = Path.Combine(fileFolder, serianumber);

            if (!string.IsNullOrEmpty(fileFolder) && Directory.Exists(fileFolder))
            {
                string wifiConfigPath = System.IO.Path.Combine(fileFolder, ProgramContains.WifiConfigFileName);
                ToolsHelper.Tool.Win32API.GetPrivateProfileString(appName, SettingContains.WifiEnable, null, temp, SettingContains.lenth, wifiConfigPath);
                try
                {
                    if (temp != null && temp.Length > 0)
                    {
                        value = Convert.ToBoolean(temp.ToString());
                    }
                }
                catch
                {
                    value = false;
                }
            }
            else
            {
                value = false;
            }
           
            return value;
        }

        /// <summary>
        /// 获取设备储存空间
        /// </summary>
        /// <returns></returns>
        public static long GetDiskFreeSpace(string diskPath)
        {
            // Returns the free bytes of the first fixed disk whose device ID, such as "C:",
            // appears anywhere in diskPath. It returns 0 when no disk matches or when the disk
            // list is null. The match is a case-sensitive substring test, so "D:\data" matches
            // "D:" but "d:\data" does not. Removable and network drives are never matched.
            long resultValue = 0;
            List<HardDiskPartition> diskList = GetDiskListInfo();
            if (diskList != null && diskList.Count > 0)
            {
                foreach (var item in diskList)
                {
                    if (diskPath.Contains(item.PartitionName))
                    {
                        resultValue = (long)item.FreeSpace;
                        break;
                    }
                }
            }
            return resultValue;
        }

        /// <summary>
        /// 获取本地硬盘的信息
        /// </summary>
        /// <returns></returns>
        private static List<HardDiskPartition> GetDiskListInfo()
        {
            // Queries WMI win32_logicaldisk and keeps only drives whose DriveType equals
            // DriveType.Fixed, recording free space, total size and device ID. It returns null
            // when the query yields no disks or anything throws, because the exception is
            // swallowed. It returns an empty list when disks exist but none are fixed. The loop
            // runs the query a second time through m.Get().
            List<HardDiskPartition> DiskList = null;
            try
            {
                ManagementObjectSearcher m = new ManagementObjectSearcher(new SelectQuery("select * from win32_logicaldisk"));
                ManagementObjectCollection moc = m.Get();
                if (moc != null && moc.Count > 0)
                {
                    DiskList = new List<HardDiskPartition>();
                    HardDiskPartition DInfo = null;
                    foreach (ManagementObject mo in m.Get())
                    {
                        if (Convert.ToInt32(mo["DriveType"]) == Convert.ToInt32(DriveType.Fixed))
                        {
                            DInfo = new HardDiskPartition();
                            DInfo.FreeSpace = Convert.ToDouble(mo["FreeSpace"]);
                            DInfo.SumSpace = Convert.ToDouble(mo["Size"]);
                            DInfo.PartitionName = mo["DeviceID"].ToString();
                            DiskList.Add(DInfo);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return DiskList;
        }

        /// <summary>
        /// Show-state values passed to ShellExecute as nShowCmd; OpenWebPage uses SW_SHOW. Several
        /// names share a value: SW_NORMAL with SW_SHOWNORMAL, SW_MAXIMIZE with SW_SHOWMAXIMIZED,
        /// and SW_MAX with SW_SHOWDEFAULT. Converting one of those values back to a name may
        /// therefore give either alias.
        /// </summary>
        private enum ShowWindowCommands : int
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
            /// <summary>
            /// Activates and displays a window. If the window is minimized or 
            /// maximized, the system restores it to its original size and position.
            /// An application should specify this flag when displaying the window 
            /// for the first time.
            /// </summary>
            SW_NORMAL = 1,
            /// <summary>
            /// Activates the window and displays it as a minimized window.
            /// </summary>
            SW_SHOWMINIMIZED = 2,
            /// <summary>
            /// Activates the window and displays it as a maximized window.
            /// </summary>       
            SW_SHOWMAXIMIZED = 3,
            /// <summary>
            /// Maximizes the specified window.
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
            /// SW_SHOWMINIMIZED, except the window is not activated.
            /// </summary>
            SW_SHOWMINNOACTIVE = 7,
            /// <summary>
            /// Displays the window in its current size and position. This value is 
            /// similar to SW_SHOW, except that the window is not activated.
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
            ///  <b>Windows 2000/XP:</b> Minimizes a window, even if the thread 
            /// that owns the window is not responding. This flag should only be 
            /// used when minimizing windows from a different thread.
            /// </summary>
            SW_MAX = 10
        }
    }
}
