using System.IO;
using System.Text;
using ImobiePodLib;
using IPhoneConnector;
using ToolsHelper.NameTransform;
using ToolsHelper.Tool;

namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// The state of a restore kept per device in an ini file (section "Restore"), so that a restore
    /// broken off by the device restarting can be checked at the next connection.
    /// </summary>
    public static class RestoreTools
    {
        private const string Section = "Restore";

        public static string GetProcedureIniPath(IPod ipod)
        {
            string folderPath = Path.Combine(ToolsHelpeView.GetRoamingCatalogue(), ProgramContains.ConfigDireName, ipod.DeviceInfo.SerialNumber);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            return Path.Combine(folderPath, "RestoreProcedure.ini");
        }

        public static void RecordRunningResult(string iniPath, string keyName, string value)
        {
            Win32API.WritePrivateProfileString(Section, keyName, value, iniPath);
        }

        public static string ReadRunningResult(string iniPath, string keyName)
        {
            StringBuilder sb = new StringBuilder(500);
            if (File.Exists(iniPath))
            {
                Win32API.GetPrivateProfileString(Section, keyName, "", sb, 500, iniPath);
            }
            return sb.ToString();
        }

        public static IPhone GetiPhoneObject(IPod ipod)
        {
            return ipod != null ? ipod.FileSystem.GetProvider() as IPhone : null;
        }

        /// <summary>
        /// "iPad", "iPhone" or "iPod" from the product type.
        /// </summary>
        public static string GetDeviceType(IPod ipod)
        {
            string proType = ipod.DeviceInfo.ProType ?? "";
            if (proType.Contains("iPad"))
            {
                return "iPad";
            }
            if (proType.Contains("iPod"))
            {
                return "iPod";
            }
            return "iPhone";
        }

        /// <summary>
        /// Whether the user asked not to see the note before a restore again.
        /// </summary>
        public static bool IsOpenBeforeRestorePrompt()
        {
            string configPath = Path.Combine(ToolsHelpeView.GetRoamingCatalogue(), @"calriVioConfig\ConfigReg.ini");
            return ReadRunningResult(configPath, "NoRestorePrompt") == "true";
        }
    }
}
