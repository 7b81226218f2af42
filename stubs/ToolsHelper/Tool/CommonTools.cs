// Stand-in for ToolsHelper.Tool.CommonTools of the maker's ToolsHelper library (not available):
// the program's folders, file helpers, system facts and time-stamp conversions.
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using ToolsHelper.NameTransform;
using ToolsHelper.RegisterInfo;

namespace ToolsHelper.Tool
{
    public static class CommonTools
    {
        private static readonly DateTime Epoch1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly DateTime Epoch2001 = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>The name of the program's own folders: the program name SoftwareInfo holds.</summary>
        internal static string ProgramFolderName
        {
            get { return SoftwareInfo.ProgramAppName; }
        }

        /// <summary>The program's per-user data folder, %APPDATA%\&lt;program name&gt;, created when missing.</summary>
        public static string GetAPPDATAPath()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ProgramFolderName);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>The folder of the program's registration files (ConfigReg.plist, ConfigReg.ini).</summary>
        public static string GetRegisterFolderPath()
        {
            return Path.Combine(GetAPPDATAPath(), ProgramContains.ConfigDireName);
        }

        /// <summary>The folder under which each device has its folder of INI settings (WifiConfig.ini,
        /// the scan-item INIs): the program's config folder, where PhoneClean writes them.</summary>
        public static string GetRegisterIniFolderPath()
        {
            return GetRegisterFolderPath();
        }

        public static void DeleteFolder(string folderPath)
        {
            try
            {
                if (!string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath))
                {
                    foreach (string file in Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories))
                    {
                        File.SetAttributes(file, FileAttributes.Normal);
                    }
                    Directory.Delete(folderPath, true);
                }
            }
            catch (Exception ex)
            {
                SysLog.LogMessager.WriteInfo("DeleteFolder " + folderPath + ": " + ex.Message);
            }
        }

        public static bool TryDeleteFile(string filePath)
        {
            try
            {
                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    File.SetAttributes(filePath, FileAttributes.Normal);
                    File.Delete(filePath);
                }
                return true;
            }
            catch (Exception ex)
            {
                SysLog.LogMessager.WriteInfo("TryDeleteFile " + filePath + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>The file's extension with its dot, or "" when the path has none or is not valid.</summary>
        public static string TryGetExtension(string filePath)
        {
            try
            {
                return Path.GetExtension(filePath) ?? "";
            }
            catch (ArgumentException)
            {
                return "";
            }
        }

        /// <summary>A property of Win32_OperatingSystem (e.g. "Version", "Caption"), or "" when WMI can't tell.</summary>
        public static string GetOSInfo(string propertyName)
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + propertyName + " FROM Win32_OperatingSystem"))
                {
                    foreach (ManagementBaseObject mo in searcher.Get())
                    {
                        object value = mo[propertyName];
                        if (value != null)
                            return value.ToString();
                    }
                }
            }
            catch (Exception)
            {
                if (propertyName == "Version")
                    return Environment.OSVersion.Version.ToString();
            }
            return "";
        }

        /// <summary>Installed memory in bytes, or 0 when WMI can't tell.</summary>
        public static long GetTotalPhysicalMemory()
        {
            long total = 0;
            try
            {
                using (ManagementClass mc = new ManagementClass("Win32_ComputerSystem"))
                {
                    foreach (ManagementBaseObject mo in mc.GetInstances())
                    {
                        total = Convert.ToInt64(mo["TotalPhysicalMemory"]);
                    }
                }
            }
            catch (Exception)
            {
                total = 0;
            }
            return total;
        }

        /// <summary>Caps the process working set (bytes), which makes Windows trim it now.</summary>
        public static void SetMaxWorkingSpace(long maxBytes)
        {
            try
            {
                Process process = Process.GetCurrentProcess();
                if (maxBytes > (long)process.MinWorkingSet)
                    process.MaxWorkingSet = new IntPtr(maxBytes);
            }
            catch (Exception ex)
            {
                SysLog.LogMessager.WriteInfo("SetMaxWorkingSpace: " + ex.Message);
            }
        }

        /// <summary>Whether the file carries an Authenticode signature whose subject names signerName.</summary>
        public static bool GetNameOfSigner(string filePath, string signerName)
        {
            try
            {
                if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath) || string.IsNullOrEmpty(signerName))
                    return false;
                X509Certificate2 cert = new X509Certificate2(X509Certificate.CreateFromSignedFile(filePath));
                string name = cert.GetNameInfo(X509NameType.SimpleName, false);
                return string.Equals(name, signerName, StringComparison.OrdinalIgnoreCase)
                    || cert.Subject.IndexOf(signerName, StringComparison.OrdinalIgnoreCase) >= 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Seconds since 1970-01-01 UTC, as local time.</summary>
        public static DateTime GetDateTimeFromTimeStamp1970(double seconds)
        {
            return Epoch1970.AddSeconds(seconds).ToLocalTime();
        }

        public static DateTime GetDateTimeFromTimeStamp1970(uint seconds)
        {
            return GetDateTimeFromTimeStamp1970((double)seconds);
        }

        /// <summary>Seconds since 2001-01-01 UTC (Apple's reference date), as local time; values too
        /// large for seconds are nanoseconds, as newer message databases store them.</summary>
        public static DateTime GetDateTimeFromTimeStamp2001(double seconds)
        {
            if (Math.Abs(seconds) > 1e11)
                seconds = seconds / 1e9;
            return Epoch2001.AddSeconds(seconds).ToLocalTime();
        }

        public static DateTime GetDateTimeFromTimeStamp2001(uint seconds)
        {
            return GetDateTimeFromTimeStamp2001((double)seconds);
        }
    }
}
